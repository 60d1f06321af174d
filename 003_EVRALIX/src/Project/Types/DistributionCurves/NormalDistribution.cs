/*
 * Keeps a normal distribution's location and scale as text, serialised in binary after a version
 * short and in XML inside a Normal element. The two fields always travel in the same order,
 * location then scale, so Read and Write must change together. Import assigns one field per
 * matching child name.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;

namespace EVRALIX.Project.Types.DistributionCurves
{
    [Serializable]
    internal class NormalDistribution : DistributionCurve, IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Version number emitted first by Write; Read consumes and ignores it.
        /// </summary>
        private readonly static short FILEVER = 100;

        public override DistributionType type
        {
            get
            {
                return DistributionType.Normal;
            }
        }

        #region Properties
        /// <summary>
        /// Nothing here parses or validates these strings; any text, including empty, is stored as
        /// given.
        /// </summary>
        public string LocationParam { get; set; } = string.Empty;
        public string ScaleParam { get; set; } = string.Empty;
        #endregion

        #region Public and Internal Methods
        public NormalDistribution()
            : base()
        {
            this.Initialize();
        }

        public void Initialize()
        {
            this.LocationParam = "";
            this.ScaleParam = "";
        }

        public override void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            this.LocationParam = reader.ReadString();
            this.ScaleParam = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int result = writer.WriteString(this.LocationParam);
            result += writer.WriteString(this.ScaleParam);
            // The 2 is the version short, added to whatever WriteString reported for location and
            // scale.
            return 2 + result;
        }

        /// <summary>
        /// Null text from the reader is stored as an empty string. Unknown names return false
        /// without touching either field.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("LocationParam"))
            {
                this.LocationParam = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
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
            writer.WriteStartElement("Normal");
            writer.WriteElementString("LocationParam", this.LocationParam);
            writer.WriteElementString("ScaleParam", this.ScaleParam);
            writer.WriteEndElement();
        }
        #endregion
    }
}
