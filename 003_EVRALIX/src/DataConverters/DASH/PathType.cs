using System;
using System.Linq;
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// An enumerated and flagged type indicating the destination of data or completion of a function call..
    /// </summary>
    [Flags]
    public enum PathType
    {
        /// <summary>
        /// No path destination has been specified thus far.
        /// </summary>
        [StringValue("None")]
        None = 0,

        /// <summary>
        /// Continue on to the destination when exiting a subfunction place holder, step, or test.
        /// </summary>
        [StringValue("on_exit")]
        OnExit = 1,

        /// <summary>
        /// Continue on to the destination if an error occurrs from the execution of a subfunction.
        /// </summary>
        [StringValue("on_error")]
        OnError = 2,

        /// <summary>
        /// Continue on to the destination upon completion of every action.
        /// </summary>
        [StringValue("next")]
       Next = 4,

        /// <summary>
        /// Continue on to the destination when a test has completed and evaluated the specified
        /// pass criteria.
        /// </summary>
        [StringValue("pass")]
        Pass = 8,

        /// <summary>
        /// Continue on to the destination when a test has completed and evaluated the specified
        /// fail criteria.
        /// </summary>
        [StringValue("fail")]
        Fail = 16,
    
        /// <summary>
        /// Continue on to the destination in the specified decision order when a test has completed and evaluated all decisions.
        /// </summary>
        [StringValue("ordered")]
        Ordered = 17,

        /// <summary>
        /// Continue on to the destination in the specified data decision path.
        /// </summary>
        [StringValue("decision")]
        Decision = 18,
    }
}
