/*
 * Records a function ID with its item and object IDs, all zero at construction and settable only
 * within this class, plus a Used flag that callers may change.
 */
using EVRALIX.Project.Design;

namespace EVRALIX.Project.Diagnostics.Dynamic
{
    public class ResourceFunc : ExpressHierID
    {
        #region Properties
        public int FunctionID { get; private set;}
        public int ItemID { get; private set; }
        public int ObjectID { get; private set; }
        public bool Used {get; set;}
        #endregion Properties

    #region Constructor
        public ResourceFunc()
        {
            FunctionID = 0;     //initialize variables 
            ItemID = 0;
            ObjectID = 0;
            Used = false;
        }
        #endregion Constructor
    }
}
