/*
 * Byte-backed moments when an action fires, relative to a test, an operation, the test outcome or
 * a condition.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Tests.Implement
{
    public enum TriggeredType : byte
    {
        /// <summary>
        /// Unlike the other members, the stored string here keeps the angle brackets, matching the
        /// display label.
        /// </summary>
        [StringValue("<Unspecified>")]
        [DisplayValue("<Unspecified>")]
        Unspecified = 0,
        [StringValue("before test")]
        [DisplayValue("before test")]
        BeforeTest = 1,
        [StringValue("by test")]
        [DisplayValue("by test")]
        ByTest = 2,
        [StringValue("after test")]
        [DisplayValue("after test")]
        AfterTest = 3,
        /// <summary>
        /// AfterPass and AfterFail split the after-test moment by the test outcome.
        /// </summary>
        [StringValue("after pass")]
        [DisplayValue("after pass")]
        AfterPass = 4,
        [StringValue("after fail")]
        [DisplayValue("after fail")]
        AfterFail = 5,
        [StringValue("before operation")]
        [DisplayValue("before operation")]
        BeforeOperation = 6,
        [StringValue("by operation")]
        [DisplayValue("by operation")]
        ByOperation = 7,
        [StringValue("after operation")]
        [DisplayValue("after operation")]
        AfterOperation = 8,
        [StringValue("by condition")]
        [DisplayValue("by condition")]
        ByCondition = 9,
    }
}
