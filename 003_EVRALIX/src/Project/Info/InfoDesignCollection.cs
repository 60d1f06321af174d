/*
 * Keeps an ordered list of InfoDesign objects and persists them in binary and XML form, recreating
 * the concrete kinds ObjectInfoDesign, TestInfoDesign and FaultGroupInfoDesign on load. Each
 * design that is added or inserted is subscribed so its updates set this collection's dirty flag,
 * which raises UpdateStateChanged only when the flag actually changes; removal unsubscribes it.
 * The binary format is a version, an item count, and then for each design a one-byte InfoType tag
 * followed by the design itself, and Read uses that tag to choose the type. Loading goes through
 * Add with notify false, so it raises no CollectionChanged and does not itself set the flag.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace EVRALIX.Project.Info
{
    /// <summary>
    /// A collection of InfoDesigns
    /// </summary>
    public sealed class InfoDesignCollection : IDSISerializer, IEnumerable<InfoDesign>, IDisposable
    {

        #region Events and Event handlers
        #region UpdateStateChanged
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion UpdateStateChanged

        #region CollectionChanged
        public event EventHandler CollectionChanged;

        private void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
        #endregion CollectionChanged

        #region InfoDesign_UpdateStateChanged
        private void InfoDesign_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }
        #endregion InfoDesign_UpdateStateChanged
        #endregion Events and Event handlers

        #region Members
        /// <summary>
        /// Version tag written first by Write; Read reads and ignores it.
        /// </summary>
        private static readonly Int16 FILEVER = 100;

        #region updateRequired
        private bool updateRequired;

        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }
        #endregion updateRequired

        public void ResetUpdateRequired()
        {
            updateRequired = false;
            // Counts down from the last index, resetting each design together with its description
            // list; the collection's own flag is cleared without an event.
            int i = infoDesigns.Count;
            while (--i >= 0)
            {
                infoDesigns[i].ResetUpdateRequired();
            }
        }
        #endregion Members

		#region Object Implementation
		/// <summary>
		/// The list is empty at this point, so this only clears the flag.
		/// </summary>
		public InfoDesignCollection() => ResetUpdateRequired();

		#endregion Object Implementation

		#region IDisposable Members
		public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Remove all the event handlers.
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList())
                    {
                        UpdateStateChanged -= d;
                    }
                }

                if (CollectionChanged != null)
                {
                    foreach (EventHandler d in CollectionChanged.GetInvocationList())
                    {
                        CollectionChanged -= d;
                    }
                }
                // Each design is disposed and the list emptied, so the collection holds no designs
                // afterward.
                foreach (InfoDesign design in infoDesigns)
                {
                    design.Dispose();
                }
                infoDesigns.Clear();
            }
        }
        #endregion IDisposable Members

        #region Properties
        public InfoDesign this[int index]
        {
            get { return infoDesigns[index]; }
        }
        #endregion Properties

        #region Methods

        #region AddFromXml
        public void AddObjectDesignFromXml(MlReader reader, string NodeName)
        {
            // Imported designs are added with notify false, so XML loading raises no
            // CollectionChanged and does not set the dirty flag here.
            ObjectInfoDesign ind = reader.ReadClassData<ObjectInfoDesign>(NodeName);
			Add(ind, false);
        }

		public void AddTestDesignFromXml(MlReader reader, string NodeName)
		{
			TestInfoDesign ind = reader.ReadClassData<TestInfoDesign>(NodeName);
			Add(ind, false);
		}

		public void AddFaultGroupDesignFromXml(MlReader reader, string NodeName)
		{
			FaultGroupInfoDesign ind = reader.ReadClassData<FaultGroupInfoDesign>(NodeName);
			Add(ind, false);
		}
		#endregion AddFromXml

        #region WriteXml
        public void WriteXml(XmlWriter writer)
        {

            int Count = infoDesigns.Count;

            for (int i = 0; i < Count; i++)
            {
                infoDesigns[i].WriteXml(writer);
            }
        }
        #endregion WriteXml

        #region Read
        public void Read(ProjectReader reader)
        {
            // First, the FileVersion
            _ = reader.ReadInt16();

            // Layout after the version is an Int32 count and then the tagged designs; items are
            // appended to any already in the list.
            int count = reader.ReadInt32();
            // Preallocates for the stored count; a count of zero skips the loop entirely.
            infoDesigns.Capacity = count;
            for (int i = 0; i < count; i++)
            {
                // Each design is preceded by a one-byte InfoType tag. InfoType.Objects reads an
                // ObjectInfoDesign, InfoType.FaultGroups reads a FaultGroupInfoDesign, and every
                // other tag reads a TestInfoDesign.
                InfoType type = (InfoType)reader.ReadByte();
                InfoDesign design;
                if (type == InfoType.Objects) {
                    design = reader.ReadObject<ObjectInfoDesign>();
                }
                else if (type == InfoType.FaultGroups) {
                    design = reader.ReadObject<FaultGroupInfoDesign>();
                }
                else {
                    design = reader.ReadObject<TestInfoDesign>();
                }
                // A null result from ReadObject is skipped, so the loaded count can be smaller
                // than the stored one.
                if (design != null) {
                    Add(design, false);
                }
            }
        }
        #endregion Read

        #region Write
        public int Write(ProjectWriter writer)
        {
            int nBytes = 0;

            writer.Write(FILEVER);

            int Count = infoDesigns.Count;
            writer.Write(Count);

            for (int i = 0; i < Count; i++)
            {
                InfoDesign n = infoDesigns[i];

                // The tag must precede each design, because Read chooses the concrete type from it
                // before reading the design.
                writer.Write((byte)n.InfoType);
                nBytes += sizeof(byte);

                nBytes += writer.WriteObject(n);
            }
            // 2 covers the version and sizeof(int) the count, while nBytes already holds one byte
            // per tag plus what WriteObject reports; two designs reporting 40 and 50 give 2 + 4 +
            // 41 + 51 = 98.
            return 2 + sizeof(int) + nBytes ;
        }
        #endregion Write
        #endregion Methods

        #region IList, IEnumerable
        #region Capacity
        public int Capacity
        {
            get { return infoDesigns.Capacity ; }
            set { infoDesigns.Capacity = value ; }
        }
        #endregion Capacity

        #region Count
        public int Count => infoDesigns.Count;

		#endregion Count

        #region Add
        public void Add(InfoDesign infoDesign)
        {
            Add(infoDesign, true);
        }

        public void Add(InfoDesign infoDesign, bool notify)
        {
            infoDesigns.Add(infoDesign);
            infoDesign.UpdateStateChanged += InfoDesign_UpdateStateChanged;

            if (notify)
            {
                OnCollectionChanged(EventArgs.Empty);
                // CollectionChanged fires before the flag is set, and UpdateStateChanged follows
                // only if the flag was clear.
                UpdateRequired = true;
            }
        }
        #endregion Add

        #region Remove
        public bool Remove(InfoDesign infoDesign)
        {
            bool result = infoDesigns.Remove(infoDesign);

            // The handler is removed and both notifications fire even when the design was not in
            // the list; in that case the result is false.
            infoDesign.UpdateStateChanged -= InfoDesign_UpdateStateChanged;

            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;

            return result;
        }
        #endregion Remove

        #region RemoveAt
        public void RemoveAt(int index)
        {
            // The design is fetched first so it can be unsubscribed after removal; an out-of-range
            // index throws before anything changes.
            InfoDesign infoDesign = infoDesigns[index];
            infoDesigns.RemoveAt(index);

            infoDesign.UpdateStateChanged -= InfoDesign_UpdateStateChanged;

            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }
        #endregion RemoveAt

        #region Find
        /// <summary>
        /// Locates an InfoDesign by name if it exists in the list
        /// </summary>
        /// <param name="name">The name to search for</param>
        /// <returns>A matching InfoDesign if it exists or null</returns>
        public InfoDesign FindInfoDesignByName( string name )
        {
            // Searches from the end, so with duplicate names the last match is returned; == on
            // strings is ordinal and case-sensitive.
            for( int i = infoDesigns.Count - 1 ; i >= 0; i-- ) 
            {
                if( infoDesigns[i].Name == name )
                {
                    return infoDesigns[i] ;
                }
            }
            return null ;
        }
        #endregion Find

        #region IndexOf
        public int IndexOf(InfoDesign infoDesign)
        {
            return infoDesigns.IndexOf(infoDesign);
        }
        #endregion IndexOf
        #region Insert
        public void Insert(int index, InfoDesign infoDesign)
        {
            infoDesigns.Insert(index, infoDesign);
            // Unlike the notify-false Add used while loading, Insert always raises
            // CollectionChanged and marks the collection dirty.
            infoDesign.UpdateStateChanged += InfoDesign_UpdateStateChanged;

            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }
        #endregion Insert

        #region IEnumerable Members
        public IEnumerator<InfoDesign> GetEnumerator()
        {
            return infoDesigns.GetEnumerator();
        }

        IEnumerator<InfoDesign> IEnumerable<InfoDesign>.GetEnumerator()
        {
            return infoDesigns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return infoDesigns.GetEnumerator();
        }

        #endregion IEnumerable members
        #endregion IList members

        #region Member variables
        readonly List<InfoDesign> infoDesigns = new List<InfoDesign>();
        #endregion Member variables
    }
}
