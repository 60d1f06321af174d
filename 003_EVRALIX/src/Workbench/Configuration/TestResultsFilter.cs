using EVRALIX.Project.Tests.Results;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Workbench.Configuration
{
    /// <summary>
    /// Which test results the test-result table shows at startup; every result is shown until
    /// hidden.
    /// </summary>
    public class TestResultsFilter : IDSISerializer, IXmlReader
    {
        private static readonly short FILEVER = 100;

        private readonly HashSet<Result> _hidden = new HashSet<Result>();

        /// <summary>
        /// The version, the count of hidden results, then each as a byte.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            _ = reader.ReadInt16();
            _hidden.Clear();
            int count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                _hidden.Add((Result)reader.ReadByte());
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)_hidden.Count);
            foreach (Result result in _hidden)
            {
                writer.Write((byte)result);
            }
            return 3 + _hidden.Count;
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Hide"))
            {
                if (Enum.TryParse(reader.ReadTextNodeValue(NodeName), out Result result))
                {
                    _hidden.Add(result);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A TestResultsFilter element with one Hide element per hidden result.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TestResultsFilter");
            foreach (Result result in _hidden)
            {
                writer.WriteElementString("Hide", result.ToString());
            }
            writer.WriteEndElement();
        }
    }
}
