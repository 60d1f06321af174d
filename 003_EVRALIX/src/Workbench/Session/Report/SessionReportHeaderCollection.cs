/*
 * Keeps the ordered list of header options for a session report and sets UpdateRequired whenever a
 * header it holds reports a change. Headers added through Add, FillWithDefaultHeaders or
 * ReaderPostProcessing are subscribed to Header_UpdateStateChanged, and headers removed through
 * Remove, RemoveAt, Dispose, FillWithDefaultHeaders or InitializeReader are unsubscribed and
 * disposed, so the list owns its entries. Loading runs InitializeReader to empty the list, then
 * Import for each "Header" node, then ReaderPostProcessing to append any of the eleven standard
 * headers still missing. GetCustomerHeaders and AdditionDetailsToReportArray turn displayed
 * headers into report records for output.
 */
using EVRALIX.Project.Tests.Results;
using EVRALIX.Workbench.Reports;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.Workbench.Session.Report
{
    public class SessionReportHeaderCollection : IEnumerable<SessionHeaderOption>, IXmlReader, IDisposable, IXmlReaderPreProcess, IXmlReaderPostProcessing
    {

        #region Events

        /// <summary>
        /// Raised on every assignment to UpdateRequired, even when the new value equals the old
        /// one; ResetUpdateRequired clears the flag without raising it.
        /// </summary>
        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged()
        {
            UpdateStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler? CollectionChanged;

        private void OnCollectionChanged()
        {
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Backing flag for UpdateRequired; a header change sets it to true through
        /// Header_UpdateStateChanged.
        /// </summary>
        private bool updateRequired;

        /// <summary>
        /// Headers in display and write order; while an entry is in the list it is subscribed to
        /// Header_UpdateStateChanged, and it is disposed when it leaves.
        /// </summary>
        private readonly List<SessionHeaderOption> _list = new();

        #endregion

        #region Constructors

        #endregion Constructors

        #region Update Properties

        public bool UpdateRequired
        {
            get
            {
                return updateRequired;
            }
            set
            {
                updateRequired = value;
                OnUpdateStateChanged();
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged, so listeners are not told of the
        /// reset.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        #endregion Update Properties

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes every external subscriber from both events, then detaches and disposes each
        /// header before clearing the list; a second call finds no subscribers and an empty list
        /// and does nothing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged is not null)
                {
                    foreach (var d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= d;
                    }
                }

                if (CollectionChanged is not null)
                {
                    foreach (var d in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CollectionChanged -= d;
                    }
                }

                foreach (var header in _list)
                {
                    header.UpdateStateChanged -= Header_UpdateStateChanged;
                    header.Dispose();
                }
                _list.Clear();
            }
        }

        /// <summary>
        /// Disposes and drops any current headers, then installs the eleven standard headers in a
        /// fixed order; UUTLocation, OperatorPosition and Custom1 to Custom3 get false as their
        /// second argument, the rest true. UpdateRequired is not touched.
        /// </summary>
        public void FillWithDefaultHeaders()
        {
            foreach (var e in _list)
            {
                e.UpdateStateChanged -= Header_UpdateStateChanged;
                e.Dispose();
            }
            _list.Clear();
            _list.Add(new SessionHeaderOption("UUTModel", true, "Part Number", "Design", ""));
            _list.Add(new SessionHeaderOption("UUTVersion", true, "Version", "Design", ""));
            _list.Add(new SessionHeaderOption("UUTUnitID", true, "Serial Number", "Design", ""));
            _list.Add(new SessionHeaderOption("UUTLocation", false, "Location", "Design", ""));
            _list.Add(new SessionHeaderOption("UUTComment", true, "Comment", "Design", ""));
            _list.Add(new SessionHeaderOption("OperatorID", true, "Operator ID", "Design", ""));
            _list.Add(new SessionHeaderOption("Operator", true, "Operator", "Design", ""));
            _list.Add(new SessionHeaderOption("OperatorPosition", false, "Position", "Design", ""));
            _list.Add(new SessionHeaderOption("Custom1", false, "Custom1", "Design", ""));
            _list.Add(new SessionHeaderOption("Custom2", false, "Custom2", "Design", ""));
            _list.Add(new SessionHeaderOption("Custom3", false, "Custom3", "Design", ""));
            // The headers went straight into _list rather than through Add, so they are subscribed
            // here in a separate pass.
            foreach (var e in _list)
            {
                e.UpdateStateChanged += Header_UpdateStateChanged;
            }
        }

        /// <summary>
        /// Adds only when no header with the same name exists (case-sensitive match), so the first
        /// header of a name wins; a rejected duplicate is not subscribed, and adding does not set
        /// UpdateRequired.
        /// </summary>
        public void Add(SessionHeaderOption header)
        {
            if (_list is null)
            {
                return;
            }

            if (FindHeaderByName(header.Name) is null)
            {
                _list.Add(header);
                header.UpdateStateChanged += Header_UpdateStateChanged;
            }
        }


        /// <summary>
        /// The header is unsubscribed and disposed whether or not it was found in the list, so the
        /// caller must not use it afterwards.
        /// </summary>
        public void Remove(SessionHeaderOption header)
        {
            if (_list is null)
            {
                return;
            }

            _list.Remove(header);
            header.UpdateStateChanged -= Header_UpdateStateChanged;
            header.Dispose();
        }

        /// <summary>
        /// An out-of-range index such as -1 or Count returns silently; the item is read before
        /// removal so it can still be unsubscribed and disposed.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (_list is null || index < 0 || index > _list.Count - 1)
                return;

            var h = _list[index];
            _list.RemoveAt(index);
            h.UpdateStateChanged -= Header_UpdateStateChanged;
            h.Dispose();
        }

        /// <summary>
        /// Case-sensitive match on Name; returns the first match or null when none exists.
        /// </summary>
        public SessionHeaderOption? FindHeaderByName(string name)
        {
            return _list.Find(h => h.Name.Equals(name));
        }


        /// <summary>
        /// A change in any single header marks the whole collection as needing an update and,
        /// through the setter, raises UpdateStateChanged.
        /// </summary>
        private void Header_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }


        #region IXmlReaderInterface

        /// <summary>
        /// Handles only "Header" nodes, deserialising each and passing it through Add so duplicate
        /// names are dropped; any other node name returns false.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Header"))
            {
                Add(reader.ReadClassData<SessionHeaderOption>(NodeName));
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps each header's own XML in a "Headers" element, keeping list order.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Headers");
            foreach (SessionHeaderOption header in _list)
            {
                header.WriteXml(writer);
            }
            writer.WriteEndElement();
        }

        #endregion

        #region IXmlReaderPreProcess Members

        /// <summary>
        /// Runs before import; emptying the list makes the loaded headers replace the current ones
        /// instead of adding to them.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            foreach (var e in _list)
            {
                e.UpdateStateChanged -= Header_UpdateStateChanged;
                e.Dispose();
            }
            _list.Clear();
        }

        #endregion

        #region IXmlReaderPostProcessing Members

        /// <summary>
        /// Runs after import and appends, through Add, each standard header that the loaded data
        /// lacked; for example, a file holding only Operator and UUTModel keeps those two first and
        /// gets the nine others after them in standard order.
        /// </summary>
        public void ReaderPostProcessing(MlReader reader)
        {
            if (_list.Find(h => h.Name.Equals("UUTModel")) is null)
            {
                Add(new SessionHeaderOption("UUTModel", true, "Part Number", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("UUTVersion")) is null)
            {
                Add(new SessionHeaderOption("UUTVersion", true, "Version", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("UUTUnitID")) is null)
            {
                Add(new SessionHeaderOption("UUTUnitID", true, "Serial Number", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("UUTLocation")) is null)
            {
                Add(new SessionHeaderOption("UUTLocation", false, "Location", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("UUTComment")) is null)
            {
                Add(new SessionHeaderOption("UUTComment", true, "Comment", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("OperatorID")) is null)
            {
                Add(new SessionHeaderOption("OperatorID", true, "Operator ID", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("Operator")) is null)
            {
                Add(new SessionHeaderOption("Operator", true, "Operator", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("OperatorPosition")) is null)
            {
                Add(new SessionHeaderOption("OperatorPosition", false, "Position", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("Custom1")) is null)
            {
                Add(new SessionHeaderOption("Custom1", false, "Custom1", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("Custom2")) is null)
            {
                Add(new SessionHeaderOption("Custom2", false, "Custom2", "Design", ""));
            }

            if (_list.Find(h => h.Name.Equals("Custom3")) is null)
            {
                Add(new SessionHeaderOption("Custom3", false, "Custom3", "Design", ""));
            }

        }

        #endregion






        /// <summary>
        /// Collects records only for displayed headers whose names are not among the eleven
        /// standard ones, so only extra headers reach the result. Inside the switch, continue moves
        /// to the next header rather than leaving the switch. Each record is built by the session's
        /// collected test results from the header and its caption.
        /// </summary>
        public ReportRecord[] GetCustomerHeaders(WorkbenchSession session)
        {
            var l = new List<ReportRecord>();
            foreach (SessionHeaderOption h in _list)
            {
                if (!h.Display) { continue; }
                switch (h.Name)
                {
                    case "UUTModel": continue;
                    case "Operator": continue;
                    case "UUTVersion": continue;
                    case "UUTComment": continue;
                    case "OperatorID": continue;
                    case "UUTUnitID": continue;
                    case "UUTLocation": continue;
                    case "OperatorPosition": continue;
                    case "Custom1": continue;
                    case "Custom2": continue;
                    case "Custom3": continue;
                }
                ReportRecord r = session.CollectedTestResults.GetReportRecord(h, h.Caption, string.Empty);
                l.Add(r);

            }
            return l.ToArray();
        }

        /// <summary>
        /// Returns records for Custom1, Custom2 and Custom3 in that order, each only when present
        /// with Display true, using the fixed name rather than the caption as label; the array is
        /// empty when none qualify.
        /// </summary>
        public ReportRecord[] AdditionDetailsToReportArray(TestResultsCollection results)
        {
            List<ReportRecord> l = new();
            SessionHeaderOption? h = FindHeaderByName("Custom1");
            if (h is not null && h.Display)
            {
                l.Add(results.GetReportRecord(h, "Custom1", string.Empty));
            }
            h = FindHeaderByName("Custom2");
            if (h is not null && h.Display)
            {
                l.Add(results.GetReportRecord(h, "Custom2", string.Empty));
            }
            h = FindHeaderByName("Custom3");
            if (h is not null && h.Display)
            {
                l.Add(results.GetReportRecord(h, "Custom3", string.Empty));
            }
            return l.ToArray();
        }




        #region IEnumerator<t> Interface Members

        /// <summary>
        /// Each enumerator comes straight from the List, so adding or removing headers during a
        /// foreach makes the enumeration throw InvalidOperationException.
        /// </summary>
        public IEnumerator<SessionHeaderOption> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator<SessionHeaderOption> IEnumerable<SessionHeaderOption>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion


    }
}
