/*
 * Tracks which test results in a workbench session differ from a saved snapshot, and writes those
 * results to an XML file or reads them back. Setting Session subscribes to the session's
 * main-diagnosis change event. That handler moves a CurrentStepChanged subscription to the current
 * diagnosis, and each step change rebuilds Results by comparing the session's compiled results
 * with OriginalResults by test ID. SaveXml rebuilds Results and writes a SessionUpdates element
 * with one child per result. LoadXml checks the first element's name, then reads with the session
 * passed in reader.Parameters, which InitializeReader picks up while Import resolves each
 * TestResult against the session's design.
 */
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Events;
using EVRALIX.Project.Tests.Results;
using EVRALIX.Xml;
using System;
using System.Diagnostics.Contracts;
using System.Text;
using System.Xml;
using static System.Net.Mime.MediaTypeNames;


//--------------------------------------------------
//  SessionUpdates
//--------------------------------------------------
//  Data Structure to hold workbench session updates.
//--------------------------------------------------

namespace EVRALIX.Workbench.Session
{
    public class SessionUpdates : IDisposable, IXmlReader, IXmlReaderPreProcess
    {
        //--------------------------------------------------
        public WorkbenchSession Session
        {
            get => _session;
            set
            {
                // Returning early for the same instance avoids removing and re-adding the handler
                // and re-reading the diagnosis.
                if (_session == value)
                    return;
                // The old session is detached first, so a replaced session no longer drives
                // updates on this object.
                if (_session != null)
                    _session.CurrentMainDiagnosisChanged -= Session_CurrentMainDiagnosisChanged;

                _session = value;

                if(_session!=null)
                {
                    _session.CurrentMainDiagnosisChanged += Session_CurrentMainDiagnosisChanged;
                    // Assigning through the CurrentDiagnosis setter moves the step subscription as
                    // well; with no session it is cleared, so no stale diagnosis keeps calling
                    // UpdateResults.
                    CurrentDiagnosis = _session.CurrentMainDiagnosis;
                }
                else
                {
                    CurrentDiagnosis = null;
                }
            }
        }
        private WorkbenchSession _session=null;

        //----------------------------------------
        private void Session_CurrentMainDiagnosisChanged(object? sender, EventArgs e)
        {
            // Re-reading the session's current main diagnosis moves the step subscription to the
            // new diagnosis, or clears it when no session is set.
            CurrentDiagnosis = _session?.CurrentMainDiagnosis;
        }

        public DiagnosticProcedureDiagnosis CurrentDiagnosis
        {
            get => currentDiagnosis;
            set
            {
                if(currentDiagnosis == value) return;
                // The previous diagnosis is detached before the new one is attached, so only the
                // current diagnosis triggers UpdateResults.
                if (currentDiagnosis != null)
                {
                    currentDiagnosis.CurrentStepChanged -= CurrentDiagnosis_CurrentStepChanged;
                }
                currentDiagnosis = value;
                if (currentDiagnosis != null)
                {
                    currentDiagnosis.CurrentStepChanged += CurrentDiagnosis_CurrentStepChanged;
                }
            }
        }
        private DiagnosticProcedureDiagnosis currentDiagnosis;

        
        //-----------------------------------------------------
        public string Filename { get; set; }

        /// <summary>
        /// This is the baseline that UpdateResults compares against. Only the constructor replaces
        /// it.
        /// </summary>
        public TestResults OriginalResults { get; private set; } = new TestResults();

        /// <summary>
        /// Holds only results that are new or changed compared with OriginalResults. UpdateResults
        /// rebuilds it, and Import fills it while loading.
        /// </summary>
        public TestResults Results { get; private set; } = new TestResults();

        /// <summary>
        /// Written as the SessionState attribute on save and overwritten from that attribute on
        /// load.
        /// </summary>
        public string SessionState { get; set; } = "Running";

        /// <summary>
        /// Leaves Session unset, so UpdateResults only clears Results until a session with a
        /// current diagnosis is assigned.
        /// </summary>
        public SessionUpdates()
        {

        }

        public SessionUpdates(string filename, TestResults originalResults, WorkbenchSession session)
        {
            Filename = filename;
            // A fresh collection is filled from the given results instead of keeping the caller's
            // collection as the baseline. A null originalResults throws here.
            OriginalResults = new TestResults();
            OriginalResults.AddRange(originalResults.Results);
            // Session is set before UpdateResults so the diagnosis is in place and the first
            // comparison can produce results.
            Session = session;

            UpdateResults();
        }

        //------------------------------------------------------
        //  Makes sure the event handlers that are registered on the Workbench Session are deregistered.
        public void Dispose()
        {
            // Dispose(true) removes both handlers. Calling Dispose(false) does nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_session != null)
                {
                    _session.CurrentMainDiagnosisChanged -= Session_CurrentMainDiagnosisChanged;
                }
                if (currentDiagnosis != null)
                {
                    currentDiagnosis.CurrentStepChanged -= CurrentDiagnosis_CurrentStepChanged;
                }
            }
        }


        //------------------------------------------------------
        private void CurrentDiagnosis_CurrentStepChanged(object sender, CurrentStepChangedArgs e)
        {
            UpdateResults();
        }

        private void UpdateResults()
        {
            // Results is cleared first, so it ends up empty when there is no diagnosis or session.
            Results.Clear();
            if (currentDiagnosis == null || _session == null)
                return;

            foreach(var result in _session.CollectedTestResults.CompiledResults)
            {
                // A result with no test is looked up as ID -1. Example: compiled test 5 is Pass
                // and original test 5 is Fail, so it is added; if the original is also Pass, it is
                // skipped; test 7 with no original is added.
                TestResult? orgResult = OriginalResults.FindTestResultByTestID(result.Test?.ID??-1);
                if (orgResult == null || orgResult.Result != result.Result)
                    Results.AddTestResult(result);
            }        
        }

        //------------------------------------------
        //  Save function to call when you don't have the filename
        //------------------------------------------
        public void SaveXml()
        {
            // Rebuilding first makes the file reflect the latest compiled results.
            UpdateResults();
            SaveXml(Filename);
        }
        //------------------------------------------
        //  Save function.
        //------------------------------------------
        public void SaveXml(string filename)
        {
            // The given name becomes Filename even when it is blank, and in that case nothing is
            // written.
            if (Filename != filename)
                Filename = filename;

            if (String.IsNullOrWhiteSpace(filename))
                return;

            // Any IO or XML error is swallowed, so a failed save gives no signal beyond a missing
            // or incomplete file.
            try
            {
                // An existing file is deleted first; if it is still there after Delete, the save
                // stops silently.
                if (System.IO.File.Exists(filename))
                {
                    System.IO.File.Delete(filename);
                    if (System.IO.File.Exists(filename))
                        return;
                }

                // Encoding.Default is the runtime's default encoding, so the bytes written depend
                // on the platform.
                XmlWriterSettings settings = new XmlWriterSettings()
                {
                    Encoding = Encoding.Default
                };

                using (XmlWriter writer = XmlWriter.Create(filename, settings))
                {
                    writer.WriteStartDocument();

                    WriteXml(writer);

                    writer.WriteEndDocument();
                    writer.Close();
                }
            }
            catch
            {
            }
        }

        //----------------------------------------
        private void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("SessionUpdates");
            writer.WriteAttributeString("SessionState", SessionState);

            ResultsPubOptions options = new ResultsPubOptions(false, false, true);

            // Each result writes its own element through TestResult.WriteXml with the same
            // options.
            foreach(TestResult result in Results)
            {
                result.WriteXml(writer, options);
            }

            writer.WriteEndElement();
        }


        //------------------------------------------------------
        public static SessionUpdates LoadXml(Uri URI, WorkbenchSession session)
        {
            // The URI's LocalPath turns a file URI into a path for the string overload.
            return LoadXml(URI.LocalPath, session);
        }

        //------------------------------------------------------
        //  Load function to read the data from the given file.
        //------------------------------------------------------
        public static SessionUpdates LoadXml(string filename, WorkbenchSession session)
        {
            // Stays null when the file is missing, when the first element is not SessionUpdates,
            // or when reading throws.
            SessionUpdates? rst = null;
            try
            {
                if (System.IO.File.Exists(filename))
                {
                    // Fragment conformance also accepts content without an XML declaration.
                    XmlReaderSettings set = new XmlReaderSettings()
                    {
                        ConformanceLevel = ConformanceLevel.Fragment,
                        IgnoreWhitespace = false,
                        IgnoreComments = true,
                    };

                    MlReader reader = new MlReader(XmlReader.Create(filename, set));

                    if (reader != null)
                    {
                        // Checking the name before ReadClassData keeps other XML files from being
                        // read as session updates.
                        if (IsSessionUpdates(reader))
                        {
                            // The session travels to InitializeReader through Parameters and is
                            // cleared again after the read.
                            reader.Parameters = new object[] { session };
                            rst = reader.ReadClassData<SessionUpdates>("SessionUpdates");
                            reader.Parameters = null;
                        }
                        reader.Dispose();
                    }
                }
            }
            catch
            {
                //  Some error in the file.
            }
            return rst;
        }

        //---------------------------------------------
        private static bool IsSessionUpdates(MlReader reader)
        {
            try
            {
                // Advances past the declaration, comments and whitespace until the first start
                // element or the end of the file.
                while (!reader.EOF && !reader.IsStartElement())
                {
                    reader.Read();
                }

                if (!reader.EOF && reader.LocalName.Equals("SessionUpdates"))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Only TestResult elements are handled, and the method returns false for any other
            // name. A TestResult returns true even when it is dropped.
            if (NodeName.Equals("TestResult"))
            {
                TestResult? result = reader.ReadClassData<TestResult>(NodeName);
                if (result == null)
                    return true;

                // Without a session design the test ID cannot be resolved, so the result is
                // dropped.
                if (Session==null || Session.Diagnostic == null || Session.Diagnostic.Design == null)
                    return true;

                int? TestID = null;

                // Test_ID must parse as an integer: "12" goes on to the lookup, while "abc" or an
                // empty value drops the result.
                if (!int.TryParse(result.Test_ID, out int tid))
                    return true;
                TestID = tid;
                var project = Session.Diagnostic.Design;

                // Results whose test is not in the design are dropped rather than added without a
                // test.
                result.Test = project?.Tests.FindTestByID(TestID ?? -1);
                if(result.Test == null)
                    return true;

                Results.AddTestResult(result);
            }
            else
                return false;
            return true;
        }

        public void InitializeReader(MlReader reader)
        {
            // When Parameters holds a WorkbenchSession, assigning it through the Session setter
            // subscribes to its events and sets CurrentDiagnosis. Any other first parameter sets
            // Session to null.
            SessionState = reader.ReadAttributeTextValue("SessionState");

            if (reader.Parameters is { Length: > 0 })
            {
                Session = reader.Parameters[0] as WorkbenchSession;
            }
        }
    }
}
