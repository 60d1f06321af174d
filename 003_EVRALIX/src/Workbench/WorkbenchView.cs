/*
 * Identifies the two top-level workbench screens.
 */
namespace EVRALIX.Workbench
{
   public enum WorkbenchView
   {
      ProjectListView = 0,
      DiagnosticView = 1
   }
}
