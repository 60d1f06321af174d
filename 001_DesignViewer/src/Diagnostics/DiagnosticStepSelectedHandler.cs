/*
 * Declares the handler signature for diagnostic step selection, receiving
 * DiagnosticStepSelectedArgs.
 */
namespace DesignViewer.Diagnostics
{
   public delegate void DiagnosticStepSelectedHandler(object sender, DiagnosticStepSelectedArgs e);
}
