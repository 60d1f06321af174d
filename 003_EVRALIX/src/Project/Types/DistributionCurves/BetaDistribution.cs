/*
 * Holds a beta distribution's two shape parameters as text and moves them through the binary
 * project format and XML. Read must consume the version short and then the strings in the same
 * order Write emits them. Import accepts one child element per call, and WriteXml emits a Beta
 * element containing both.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Types.DistributionCurves
{
    public class BetaDistribution : DistributionCurve, IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Version written ahead of the fields; Read skips it without checking it.
        /// </summary>
        private readonly static short FILEVER = 100;

        public override DistributionType type
        {
            get
            {
                return DistributionType.Beta;
            }
        }

        public string ShapeParamAlpha { get; set; } = string.Empty;
        public string ShapeParamBeta { get; set; } = string.Empty;

        public BetaDistribution() : base()
        {
            this.Initialize();
        }

        public void Initialize()
        {
            this.ShapeParamAlpha = "";
            this.ShapeParamBeta = "";
        }

        public override void Read(ProjectReader reader)
        {
            // The version is read and discarded, so the layout that follows is assumed to be
            // exactly what Write produces.
            reader.ReadInt16();
            this.ShapeParamAlpha = reader.ReadString();
            this.ShapeParamBeta = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int result = writer.WriteString(this.ShapeParamAlpha);
            result += writer.WriteString(this.ShapeParamBeta);
            // The 2 counts the version short; result holds what WriteString reported for both
            // strings.
            return 2 + result;
        }

        /// <summary>
        /// Returns true only for the two recognised element names. A missing text value becomes an
        /// empty string rather than null.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ShapeParamAlpha"))
            {
                this.ShapeParamAlpha = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("ShapeParamBeta"))
            {
                this.ShapeParamBeta = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Beta");
            writer.WriteElementString("ShapeParamAlpha", this.ShapeParamAlpha);
            writer.WriteElementString("ShapeParamBeta", this.ShapeParamBeta);
            writer.WriteEndElement();
        }
    }
}
