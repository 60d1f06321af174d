namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// The execution of a step that ends the procedure; it runs no test and carries no data.
    /// </summary>
    public class EndExecution : StepExecution
    {
        public override ExecutionType ExecutionType => ExecutionType.End;

        public override int TestID { get { return -1; } set { } }
    }
}
