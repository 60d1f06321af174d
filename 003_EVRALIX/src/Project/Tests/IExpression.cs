/*
 * Contract for evaluating against a list of strings, also reporting an unknown outcome.
 */
using System;
using System.Collections.Generic;

namespace EVRALIX.Project.Tests
{
    public interface IExpression
    {
        bool Evaluate(List<String> values, out bool isUnknown);
    }
}
