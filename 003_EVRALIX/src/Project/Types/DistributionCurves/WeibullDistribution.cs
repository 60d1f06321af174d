/*
 * Holds a Weibull distribution's shape and scale as text. In binary they are stored as version
 * short, shape, scale; in XML as a Weibull element with ShapeParameter and ScaleParam children.
 * Import maps each recognised child name to its field, and Read relies on Write's field order.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
namespace EVRALIX.Project.Types.DistributionCurves
{
    [Serializable]
    internal class WeibullDistribution : DistributionCurve, IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Version stamped by Write; Read reads and drops it.
        /// </summary>
        private readonly static short FILEVER = 100;

        public override DistributionType type
        {
            get
            {
                return DistributionType.Weibull;
            }
        }

        public string ShapeParameter { get; set; } = string.Empty;
        public string ScaleParam { get; set; } = string.Empty;

        public WeibullDistribution() : base()
        {
            this.Initialize();
        }

        public void Initialize()
        {
            this.ShapeParameter = "";
            this.ScaleParam = "";
        }

        public override void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            this.ShapeParameter = reader.ReadString();
            // Scale must be read second because Write emits it after the shape.
            this.ScaleParam = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int result = writer.WriteString(this.ShapeParameter);
            result += writer.WriteString(this.ScaleParam);
            // Total is 2 bytes for the version plus the two WriteString results.
            return 2 + result;
        }

        /// <summary>
        /// Name matching is exact and case-sensitive. Null text becomes empty, and unmatched names
        /// return false.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ShapeParameter"))
            {
                this.ShapeParameter = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("ScaleParam"))
            {
                this.ScaleParam = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Weibull");
            writer.WriteElementString("ShapeParameter", this.ShapeParameter);
            writer.WriteElementString("ScaleParam", this.ScaleParam);
            writer.WriteEndElement();
        }
    }
}
