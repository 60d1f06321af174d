/*
 * A test result reported by fault code: the fault code ID goes into Test_ID, the comment starts
 * empty and start and end are both stamped now.
 */
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Tests.Results
{
    public class FaultCode : TestResult
    {


        public override ResultBy ResultBy
        {
            get { return ResultBy.FaultCodes; }
        }

        public FaultCode(Test test, string faultCodeID, Result result)
        {
            Test = test;
            Test_ID = faultCodeID;
            Result = result;
            Comment = string.Empty;
            StartDateTime = EndDateTime = DateTime.Now;
        }
    }
}
