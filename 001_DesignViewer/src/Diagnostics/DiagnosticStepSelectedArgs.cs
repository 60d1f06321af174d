/*
 * Carries the diagnosis, troubleshooting procedure and step of a step-selection event to its
 * handlers; all three are set once by the constructor and exposed read-only.
 */
using EVRALIX.Project.Diagnostics;
using System;

namespace DesignViewer.Diagnostics
{
	public class DiagnosticStepSelectedArgs : EventArgs
	{
		private ITroubleshootingProcedure _procedure;
		private AbstractStep _step;
		private AbstractDiagnosis _diagnosis;
        public ITroubleshootingProcedure Procedure => _procedure;
        public AbstractStep Step => _step;
        public AbstractDiagnosis Diagnosis { get { return _diagnosis; } }
        /// <summary>
        /// Arguments are stored as given, with no null checks, so any property may return null.
        /// </summary>
        public DiagnosticStepSelectedArgs(AbstractDiagnosis diagnosis, ITroubleshootingProcedure procedure, AbstractStep step)
		{
            _diagnosis = diagnosis;
			_procedure = procedure;
			_step = step;
		}
	}
}
