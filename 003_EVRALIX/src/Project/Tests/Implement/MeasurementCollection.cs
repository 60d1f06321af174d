using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// A collection of the measurements used within a sequence.
    /// <br/>
    /// To support the inclusion of a type of measurement many times within a sequence, measurements 
    /// can only be located using the combination of the "Measurement_ID" element and optional 
    /// Measurement_Ext_ID element.  To enforce uniqueness, sequences are validated to ensure uniqueness 
    /// of each Measurement_ID element as they are stored.  During model execution, each 
    /// measurement is executed only once per run of the sequence.  If a measurement has been 
    /// executed in a previous outcome and outcome limits are being selected based on the 
    /// measurement, the stored value is used to evaluate the comparison operation used to 
    /// select an outome of the test process within the sequence.
    /// </summary>
    public class MeasurementCollection : IEnumerable<Measurement>, IDSISerializer, IXmlReader
    {
        /// <summary>
        /// The vector holding the list of all the measurements
        /// </summary>
        private readonly List<Measurement> _list = [];
        /// <summary>
        /// The number of measurements held in the sequence
        /// </summary>
        public int Count => _list.Count;
        /// <summary>
        /// An index operator to access measurements within a sequence
        /// </summary>
        public Measurement this[int index] => _list[index];

        /// <summary>
        /// A constructor to create a sequence containing an empty 
        /// measurement vector.
        /// </summary>
        public MeasurementCollection()
        {

        }
        /// <summary>
        /// Finds a measurement by its ID using a binary search; the collection 
        /// must be sorted by ID.
        /// </summary>
        /// <param name="ID">The measurement ID to locate</param>
        /// <returns>The measurement, or null if not found</returns>
        public Measurement? Find(int ID)
        {
            // Lower-bound binary search. It is correct only if Sort ran after the last ID change
            // or Add.
            int lo = 0;
            int hi = Count;
            int md;
            while (lo < hi)
            {
                // Written this way so that lo + hi cannot overflow. For example, lo 0 and hi 7
                // give md 3.
                md = lo + ((hi - lo) / 2);
                if (this[md].ID < ID) lo = md + 1;
                else hi = md;
            }
            // lo is the first index whose ID is not below the target, so its ID must still match
            // exactly. With duplicate IDs the first one is returned.
            if (lo < Count && this[lo].ID == ID) return this[lo];
            return null;
        }
        /// <summary>
        /// A method to add a measurement to the sequence.  
        /// </summary>
        /// <param name="measurement"></param>
        public void Add(Measurement measurement)
        {
            _list.Add(measurement);
        }
        /// <summary>
        /// An enumerator to enumerate the contents of the 
        /// sequence conveniently using the foreach operator.
        /// </summary>
        /// <value></value>
        public IEnumerator<Measurement> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #region --- IEnumerable implementation ---
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
        #endregion

        #region --- IXmlReader implementation ---
        /// <summary>
        /// Always false, so this collection handles no child XML nodes itself.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            return false;
        }
        #endregion

        private static readonly Int16 FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            short ver = reader.ReadInt16(); // ignore for backwards compatibility
            int count = reader.ReadInt32();
            // The loop body runs count times. Null measurements are skipped.
            for (int i = 0; i++ < count;)
            {
                var measurement = reader.ReadObject<Measurement>();
                if (measurement != null)
                    _list.Add(measurement);
            }

        }

        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int cnt = _list.Count;
            writer.Write(cnt);
            // Starts at 0, so the 6 bytes of version and count are not included, unlike the other
            // collections.
            Int32 len = 0;
            for (int i = 0; i < cnt; ++i)
            {
                len += writer.WriteObject(_list[i]);
            }
            return len;
        }

        /// <summary>
        /// A simple method to sort the measurements by their ID.  This will replace 
        /// the user's ordering of the measurements, and has no effect on operations 
        /// that find measurements by unique comparison.
        /// </summary>
        public void Sort()
        {
            // Reorders by integer ID, which Find requires. Equal IDs keep no guaranteed relative
            // order.
            _list.Sort((m1, m2) => m1.ID.CompareTo(m2.ID));
        }
    }
}
