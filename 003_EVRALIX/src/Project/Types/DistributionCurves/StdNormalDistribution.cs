/*
 * Holds a single Mean text value for the standard normal kind. It is written after a version short
 * in binary and inside a StdNormal element in XML. Import recognises only the Mean child.
 */
using EVRALIX.Serialization;
using System;
using EVRALIX.Xml;

namespace EVRALIX.Project.Types.DistributionCurves
{
    [Serializable]
    internal class StdNormalDistribution : DistributionCurve, IDSISerializer, IXmlReader
    {
         private readonly static short FILEVER = 100;

        public override DistributionType type
        {
            get
            {
                return DistributionType.StdNormal;
            }
        }

        public string Mean { get; set; } = string.Empty;

        public StdNormalDistribution():base()
        {
             this.Initialize();
        }

        public void Initialize()
        {
            this.Mean = "";
        }

        public override void Read(ProjectReader reader)
        {
            // The version is discarded; the next read must be the Mean string that Write put after
            // it.
            reader.ReadInt16();
            this.Mean = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int result = writer.WriteString(this.Mean);
            // The 2 is the version short; the rest is what WriteString reported for Mean.
            return 2 + result;
        }

        /// <summary>
        /// Returns false for any other name, leaving Mean as it was. Null text becomes empty.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Mean"))
            {
                this.Mean = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("StdNormal");
            writer.WriteElementString("Mean", this.Mean);
            writer.WriteEndElement();
        }
    }
}
