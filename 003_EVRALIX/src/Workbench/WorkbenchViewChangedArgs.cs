/*
 * Event arguments carrying the WorkbenchView involved in a view change, stored in a private field
 * and exposed only through a getter.
 */
using System;

namespace EVRALIX.Workbench {
    public class WorkbenchViewChangedArgs : EventArgs {
        private WorkbenchView workbenchView;

        public WorkbenchView WorkbenchView 
        { 
            get { 
                return workbenchView; 
            }
        }
        public WorkbenchViewChangedArgs (WorkbenchView workbenchView) {
            this.workbenchView = workbenchView;
        }
    }
}
