/*
 * Holds a rate parameter as text and serialises it two ways: to the binary project format after a
 * version short, and to an Exponential XML element. Import handles only the RateParam child.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;

namespace EVRALIX.Project.Types.DistributionCurves

{
    [Serializable]
    public class ExponentialDistribution : DistributionCurve, IDSISerializer, IXmlReader
    {
        private readonly static short FILEVER = 100;

        public override DistributionType type
        {
            get
            {
                return DistributionType.Exponential;
            }
        }

        public string RateParam { get; set; } = string.Empty;

        public ExponentialDistribution() : base()
        {
            this.Initialize();
        }

        public void Initialize()
        {
            this.RateParam = "";
        }

        public override void Read(ProjectReader reader)
        {
            // The version is discarded, so Read assumes the exact layout Write emits.
            reader.ReadInt16();
            this.RateParam = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int result = writer.WriteString(this.RateParam);
            // Byte count is 2 for the version short plus what WriteString reported.
            return 2 + result;
        }

        /// <summary>
        /// Returns false for any other element name, signalling it was not handled. Null text is
        /// stored as empty.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("RateParam"))
            {
                this.RateParam = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Exponential");
            writer.WriteElementString("RateParam", this.RateParam);
            writer.WriteEndElement();
        }
    }
}
