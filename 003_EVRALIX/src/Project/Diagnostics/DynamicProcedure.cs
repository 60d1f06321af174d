namespace EVRALIX.Project.Diagnostics
{
    public class DynamicProcedure : DiagnosticProcedure
    {
    }
}
