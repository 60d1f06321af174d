/*
 * Event data that carries one WorkbenchDiagnostic, set by the constructor and not changeable from
 * outside.
 */
using System;

namespace EVRALIX.Workbench {
    public class DiagnosticChangedArgs : EventArgs {

        public DiagnosticChangedArgs(WorkbenchDiagnostic diagnostic) {
            Diagnostic = diagnostic;
        }
        public WorkbenchDiagnostic? Diagnostic { get; private set; }
    }
}
