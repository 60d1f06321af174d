/*
 * Abstract base for a limit comparison, where each subclass supplies persistence, XML output and
 * the evaluation that Limit calls.
 */
using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public abstract class LimitComparison : IDSISerializer
    {
        /// <summary>
        /// Limit writes this as a byte and switches on it to pick the subclass when reading.
        /// </summary>
        public abstract ComparisonType Type { get; }
        public abstract void Read(ProjectReader reader);
        public abstract Int32 Write(ProjectWriter writer);
        public abstract void WriteXml(XmlWriter writer);

        public LimitComparison()
        {

        }

        public abstract bool Evaluate(string value, out bool unknown);
    }
}
