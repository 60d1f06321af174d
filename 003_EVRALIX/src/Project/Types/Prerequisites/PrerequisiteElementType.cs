/*
 * Kinds of prerequisite element: test, coverage or group; None is zero.
 */
using EVRALIX.Enums;

namespace EVRALIX.Project.Types.Prerequisites
{
    public enum PrerequisiteElementType
    {
        None = 0,

        TestPrequisite = 1,

        CoveragePrequiste = 2,

        PrerequisiteGroup = 3,

    }
}
