/*
 * Keeps DiagnosticProcedure objects in a list sorted by ascending ID, with at most one entry per
 * ID. Add and Find(int) share the same binary search, and the indexer setter reuses Add so that a
 * replacement keeps that order. The collection serializes as a short version number followed by
 * the list. It forwards a procedure's suspects notification through SuspectsChanged, and on
 * disposal detaches subscribers and disposes every procedure it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Diagnostics
{
    public class DiagnosticProcedureCollection : IDSISerializer, IDisposable, IEnumerable<DiagnosticProcedure>
    {
        #region Events
        /// <summary>
        /// Raised with the originating procedure as sender rather than this collection.
        /// </summary>
        public event EventHandler SuspectsChanged;
        protected virtual void OnSuspectschanged(object sender, EventArgs e)
        {
            SuspectsChanged?.Invoke(sender, e);
        }
        private void Procedure_SuspectsCalculated(object sender, EventArgs e)
        {
            OnSuspectschanged(sender, e);
        }
        #endregion
        #region Fields
        private readonly List<DiagnosticProcedure> _list = new List<DiagnosticProcedure>();
        /// <summary>
        /// Written as a two-byte Int16, which Write counts in the size it returns.
        /// </summary>
        private static readonly short FILEVER = 100;
        #endregion 
        #region Constructors
        public DiagnosticProcedureCollection() { }
        #endregion
        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Detaches every subscriber, then disposes each held procedure and empties the list;
        /// called with false it does nothing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (SuspectsChanged != null)
                {
                    foreach (EventHandler item in from item in SuspectsChanged.GetInvocationList().Cast<EventHandler>() where item != null select item)
                    {
                        SuspectsChanged -= item;
                    }
                }
                foreach (DiagnosticProcedure procedure in _list)
                {
                    procedure.Dispose();
                }
                _list.Clear();
            }
        }
        #endregion
        #region Properties
        public int Count { get { return _list.Count; } }
        #endregion
        #region Methods
        /// <summary>
        /// Binary search for the first index whose ID is not below the new one; for example, IDs
        /// 3,7,9 and new ID 8 end with min 2, giving 3,7,8,9. Returns false for null or for the
        /// very instance already stored.
        /// </summary>
        public bool Add(DiagnosticProcedure procedure)
        {
            if (procedure == null)
                return false;
            int min = 0;
            int count = _list.Count;
            int max = count;
            while (min < max)
            {
                var mid = min + (max - min) / 2;
                if (_list[mid].ID < procedure.ID)
                {
                    min = mid + 1;
                }
                else
                {
                    max = mid;
                }
            }
            if (min < count && _list[min].ID == procedure.ID)
            {
                // A different object with an equal ID replaces the stored one, which is then
                // disposed, so the list never holds two procedures with one ID.
                if (_list[min] != procedure)
                {
                    var p = _list[min];
                    _list[min] = procedure;
                    p.Dispose();
                    return true;
                }
                else
                    return false;
            }
            else if (min == count)
                _list.Add((procedure));
            else
                _list.Insert(min, procedure);
            return true;
        }
        public DiagnosticProcedure this[int index]
        {
            get { return _list[index]; }
            set
            {
                // Assigning null or the instance already at that index is ignored.
                if (_list[index] == value || value == null)
                    return;
                // Add places the new procedure by its ID, so the list stays sorted with unique IDs.
                _list.RemoveAt(index);
                // If value's ID matches a different remaining entry, that entry is replaced and
                // disposed, so Count drops by one.
                Add(value);
            }
        }
        /// <summary>
        /// Same lower-bound search as Add; returns null when the ID is absent, including on an
        /// empty list.
        /// </summary>
        public DiagnosticProcedure Find(int ID)
        {
            int min = 0;
            int max = Count;
            while (min < max)
            {
                var mid = min + (max - min) / 2;
                if (_list[mid].ID < ID)
                {
                    min = mid + 1;
                }
                else
                {
                    max = mid;
                }
            }
            if (min < Count && _list[min].ID == ID)
            {
                return _list[min];
            }

            return null;
        }
        /// <summary>
        /// Scans in list order, so among several matches the one with the lowest ID is returned.
        /// </summary>
        public DiagnosticProcedure Find(Predicate<DiagnosticProcedure> match)
        {
            return _list.Find(match);
        }
        public void ForEach(Action<DiagnosticProcedure> action)
        {
            _list.ForEach(action);
        }
        #endregion Methods
        #region IDSISerializer
        public void Read(ProjectReader reader)
        {
            var ver = reader.ReadInt16();
            reader.ReadList(_list);
        }
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            var size = writer.WriteList(_list);
            // Adds 2 bytes for the Int16 version to the byte count that WriteList reports.
            return 2 + size;
        }
        #endregion
        #region IEnumerable
        public IEnumerator<DiagnosticProcedure> GetEnumerator() =>_list.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _list.GetEnumerator();
        IEnumerator<DiagnosticProcedure> IEnumerable<DiagnosticProcedure>.GetEnumerator() => _list.GetEnumerator();
        #endregion
    }
}
