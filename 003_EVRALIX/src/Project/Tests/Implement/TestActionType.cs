/*
 * Kinds of action a test step runs, stored as one byte.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum TestActionType : byte
    {
        [StringValue("Unspecified")]
        [DisplayValue("<Unspecified>")]
        Unspecified = 0,
        /// <summary>
        /// Stored strings are lowercase while display labels are capitalized, so parse and show
        /// with the matching attribute.
        /// </summary>
        [StringValue("message")]
        [DisplayValue("Message")]
        Message = 1,
        [StringValue("prompt")]
        [DisplayValue("Prompt")]
        Prompt = 2,
        [StringValue("delay")]
        [DisplayValue("Delay")]
        Delay = 3,
        [StringValue("timer")]
        [DisplayValue("Timer")]
        Timer = 4,
        [StringValue("custom")]
        [DisplayValue("Custom")]
        Custom = 5,        
    }
}
