/*
 * Stores a log-normal distribution's mean and deviation as text. They are written after a version
 * short in the binary format and inside a Lognormal element in XML. Import fills one field per
 * recognised child element, and Read expects the order Write produces: version, Mean, Deviation.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;

namespace EVRALIX.Project.Types.DistributionCurves
{
    [Serializable]
    internal class LogNormalDistribution : DistributionCurve, IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Written by Write; Read skips the stored version without comparing it.
        /// </summary>
        private readonly static short FILEVER = 100;

        public override DistributionType type
        {
            get
            {
                return DistributionType.LogNormal;
            }
        }

        public string Mean { get; set; } = string.Empty;
        public string Deviation { get; set; } = string.Empty;

        public LogNormalDistribution() : base()
        {
            this.Initialize();
        }

        public void Initialize()
        {
            this.Mean = "";
            this.Deviation = "";
        }

        public override void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            this.Mean = reader.ReadString();
            this.Deviation = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int result = writer.WriteString(this.Mean);
            result += writer.WriteString(this.Deviation);
            // 2 bytes for the version plus the lengths WriteString reported for both strings.
            return 2 + result;
        }

        /// <summary>
        /// Returns true only for Mean and Deviation, matched case-sensitively. Other names return
        /// false and leave the object unchanged.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Mean"))
            {
                this.Mean = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Deviation"))
            {
                this.Deviation = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            // The element name differs in case from the LogNormal class and enum member, and XML
            // names are case-sensitive, so it must be matched exactly.
            writer.WriteStartElement("Lognormal");
            writer.WriteElementString("Mean", this.Mean);
            writer.WriteElementString("Deviation", this.Deviation);
            writer.WriteEndElement();
        }
    }
}
