using System;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Object stats determines the color of items, nets, and ports on the screen.
    /// </summary>
    /// <remarks>
    /// These do not change the color of lines, boxes or connectors on the screen.
    /// </remarks>
    public enum ObjectStatus : byte
    {
        /// <summary>
        /// The object being checked does work within other elements of the same item.
        /// </summary>
        IsolatedWithin,

        /// <summary>
        /// The object has been isolated and probably does not work.
        /// </summary>
        Isolated,

        /// <summary>
        /// This level isolation of the object makes it very likely the cause of the test failures.
        /// </summary>
        PrimarySuspect,

        /// <summary>
        /// This level of isolation of the object makes it possible that is the cause of the test failures.
        /// </summary>
        SecondarySuspect,

        /// <summary>
        /// The object is good within itself but there is a chance that problems exist within the item using the ojbect.
        /// </summary>
        PartiallyGood,

        /// <summary>
        /// The object and its connections where tested and verified good.
        /// </summary>
        Good,

        /// <summary>
        /// The state of the object is not specified and should be the default appearance.
        /// </summary>
        Default,

        /// <summary>
        /// The status of the item is not known as the result of performing a test. 
        /// </summary>
        Unknown,

        /// <summary>
        /// The object has been flagged as a test point defining the start or end of a diagnostic path.
        /// </summary>
        TestLocation,

        /// <summary>
        /// The object is a stimuli signal used to control the test environment or setup.
        /// </summary>
        Stimuli,

        /// <summary>
        /// The object is not within the scope of testing performed on the unit-under-test.
        /// </summary>
        /// <desc>
        /// The NotInScope status added when the PDEL file format was included in EVRALIX for the expression in test results
        /// which defined items that were not tested at all.
        /// </desc>
        NotInScope,
    }
}
