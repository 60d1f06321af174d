/*
 * Handler signature for events that report a change of workbench view.
 */
namespace EVRALIX.Workbench
{
   public delegate void WorkbenchViewChangedHandler(object sender, WorkbenchViewChangedArgs e);
}
