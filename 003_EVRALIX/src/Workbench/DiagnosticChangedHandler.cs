/*
 * Handler signature for events that report a change to the diagnostic.
 */
namespace EVRALIX.Workbench
{
	public delegate void DiagnosticChangedHandler(object sender, DiagnosticChangedArgs e);
}
