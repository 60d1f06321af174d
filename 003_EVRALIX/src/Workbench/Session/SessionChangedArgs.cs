/*
 * Event arguments pairing the previous and the new WorkbenchSession, both set once in the
 * constructor so handlers can compare them.
 */
using System;

namespace EVRALIX.Workbench.Session
{
    public class SessionChangedArgs : EventArgs {

        public SessionChangedArgs (WorkbenchSession oldSession, WorkbenchSession newSession) {
            OldSession = oldSession;
            NewSession = newSession;
        }
        public WorkbenchSession OldSession { get; private set; }
        public WorkbenchSession NewSession { get; private set; }
    }
}
