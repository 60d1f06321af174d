/*
 * Describes a statistical distribution as a name plus a list of curves. It writes that description
 * to the binary project file and reads it back, and it also imports from XML and writes XML. In
 * the binary form each curve is preceded by a byte holding its DistributionType, which Read
 * switches on to rebuild the right subclass. XML import runs node by node through Import, which
 * sends each DistributionCurve node to ImportCurve, where the child element name picks the curve
 * class. WriteXml wraps every curve in its own DistributionCurve element, matching what Import
 * reads.
 */
using EVRALIX.Project.Types.DistributionCurves;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;
using System.Xml.Serialization;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Speciifcation for a statistical distribution event
    /// </summary>
    public class Distribution : IDSISerializer, IXmlReader
    {
        private static readonly short FILEVER = 100;
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Combination of multiple distribution curves
        /// </summary>
        public List<DistributionCurve> Curves { get; set; } = [];
        /// <summary>
        /// Error message for a failed distribution curve read
        /// </summary>
        internal readonly string Error_DistributionCurve = "Error - Read DistributionCurve Error";

        /// <summary>
        /// Default Constructo
        /// </summary>
        public Distribution()
        {

        }

        #region Read / Write

        /// <summary>
        /// Read
        /// </summary>
        /// <param name="reader"></param>
        public void Read(ProjectReader reader)
        {
            // The version is read and ignored.
            reader.ReadInt16();
            Name = reader.ReadString();
            // Number of curves that Write stored; it also sets the list's starting capacity.
            int Size = reader.ReadInt32();
            Curves = new List<DistributionCurve>(Size);
            for (int i = 0; i < Size; i++)
            {
                DistributionType dt = (DistributionType)reader.ReadByte();
                switch (dt)
                {
                    // A type byte not matched below adds no curve and reads nothing further for
                    // that entry.
                    default:
                        break;
                    case DistributionType.Normal:
                        // A null result is replaced with a default curve of the same type, so the
                        // list still gets one entry for that stored curve.
                        Curves.Add(reader.ReadObject<NormalDistribution>() ?? new NormalDistribution());
                        break;
                    case DistributionType.StdNormal:
                        Curves.Add(reader.ReadObject<StdNormalDistribution>() ?? new StdNormalDistribution());
                        break;
                    case DistributionType.LogNormal:
                        Curves.Add(reader.ReadObject<LogNormalDistribution>() ?? new LogNormalDistribution());
                        break;
                    case DistributionType.Exponential:
                        Curves.Add(reader.ReadObject<ExponentialDistribution>() ?? new ExponentialDistribution());
                        break;
                    case DistributionType.Weibull:
                        Curves.Add(reader.ReadObject<WeibullDistribution>() ?? new WeibullDistribution());
                        break;
                    case DistributionType.Beta:
                        Curves.Add(reader.ReadObject<BetaDistribution>() ?? new BetaDistribution());
                        break;
                }
            }
        }


        /// <summary>
        /// Write
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // Size starts with the bytes reported for the name.
            int Size = writer.WriteString(Name);
            int Count = Curves.Count;
            writer.Write(Count);
            for (int i = 0; i < Count; i++)
            {
                // One type byte per curve, counted into Size, lets Read choose the subclass.
                writer.Write((byte)Curves[i].type);
                Size++;
                //Switch on Curve type is not needed.  Is automatically intgerated with serialization
                Size += writer.WriteObject(Curves[i]);
            }
            // The 6 covers the fixed fields: 2 bytes of version and 4 of curve count. For example,
            // with two curves Size already includes 2 type bytes plus the name and both curve
            // sizes.
            return 6 + Size;
        }

        #endregion

        #region Xml

        /// <summary>
        /// Returns false for any node name other than Name and DistributionCurve.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name"))            //  Distribution Name
            {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("DistributionCurve"))         // Read Valid DistributionCurves 
            {
                // ImportCurve appends, and Curves is not cleared first, so curves already in the
                // list stay ahead of the imported ones.
                reader.ReadData(ImportCurve, NodeName, Error_DistributionCurve);
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Each recognized element adds one curve of the matching class; an unknown name returns
        /// false and adds nothing.
        /// </summary>
        private bool ImportCurve(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Normal"))            //  NormalDistribution
            {
                Curves.Add(reader.ReadClassData<NormalDistribution>(NodeName));
            }
            else if (NodeName.Equals("StdNormal"))         // StdNormalDistribution
            {
                Curves.Add(reader.ReadClassData<StdNormalDistribution>(NodeName));
            }
            else if (NodeName.Equals("LogNormal"))            //  LogNormalDistribution
            {
                Curves.Add(reader.ReadClassData<LogNormalDistribution>(NodeName));
            }
            else if (NodeName.Equals("Exponential"))         // ExponentialDistribution
            {
                Curves.Add(reader.ReadClassData<ExponentialDistribution>(NodeName));
            }
            else if (NodeName.Equals("Weibull"))            //  WeibullDistribution
            {
                Curves.Add(reader.ReadClassData<WeibullDistribution>(NodeName));
            }
            else if (NodeName.Equals("Beta"))         // BetaDistribution
            {
                Curves.Add(reader.ReadClassData<BetaDistribution>(NodeName));
            }
            else
                return false;

            return true;

        }
        /// <summary>
        /// Write To Xml
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="localName"></param>
        public void WriteXml(XmlWriter writer, string localName)
        {
            // localName lets the caller choose the outer element name.
            writer.WriteStartElement(localName);
            writer.WriteElementString("Name", Name);
            foreach (var curve in Curves)
            {
                writer.WriteStartElement("DistributionCurve");
                // The curve writes its own content inside the wrapper element.
                curve.WriteXml(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        #endregion
    }

}
