/*
 * Int enum of expression value types, fixed 0 to 4; String is 0.
 */
using System;

namespace EVRALIX.Project.Tests
{
    public enum ExpressionValueType : int
    {
        String = 0,
        Integer = 1,
        Boolean = 2,
        Double = 3,
        Array = 4,
    }
}
