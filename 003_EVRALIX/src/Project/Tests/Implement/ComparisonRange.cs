/*
 * Tests whether a numeric reading falls between Lower and Upper limits held as text, with
 * Inclusive choosing closed or open bounds. Read and Write store the same settings in the binary
 * project format, and their field order must agree. Import and WriteXml carry them in XML:
 * WriteXml wraps them in a Range element, and Import handles each child node by name.
 */
using System;
using System.Xml;
using EVRALIX.Xml;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests.Implement
{
    public class ComparisonRange : LimitComparison, IXmlReader
    {
        private static readonly Int16 FILEVER = 100;

        public override ComparisonType Type => ComparisonType.Range;

        public Boolean Inclusive { get; set; }
        public Int32 SignificantDigits { get; set; }
        public String Lower { get; set; }
        public String Upper { get; set; }

        public String Units { get; set; }

        public ComparisonRange() 
        { 
            Inclusive = true;
            SignificantDigits = 0;
            Lower = String.Empty;
            Upper = String.Empty;
            Units = string.Empty;
        }

        #region EVRALIXSerialization
        public override void Read(ProjectReader reader)
        {
            // The version is read but not branched on; the order below mirrors Write.
            Int16 ver = reader.ReadInt16();

            Lower = reader.ReadString();
            Upper = reader.ReadString();
            Inclusive = reader.ReadBoolean();
            SignificantDigits = reader.ReadInt32();
        
            Units = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            Int32 size;
            writer.Write(FILEVER);

            size = writer.WriteString(Lower);
            size += writer.WriteString(Upper);

            writer.Write(Inclusive);
            writer.Write(SignificantDigits);

            size += writer.WriteString(Units);

            // 7 is 2 for the version, 1 for the boolean and 4 for the Int32 written between the
            // strings; the three string sizes are in size.
            return 7 + size;
        }
        #endregion

        #region XML Support
        /// <summary>
        /// Returns false for any node name it does not handle so the caller can treat it elsewhere.
        /// </summary>
        public Boolean Import(MlReader reader, String NodeName)
        {
            if (NodeName.Equals("Lower"))
            {
                this.Lower = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Upper"))
            {
                this.Upper = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Inclusive"))
            {
                this.Inclusive = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("SignificantDigits"))
            {
                this.SignificantDigits = reader.ReadIntNodeValue(NodeName);
            }
            else if(NodeName.Equals("Units"))
            {
                this.Units = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }

        public override void WriteXml( XmlWriter writer)
        {
            writer.WriteStartElement("Range");
            writer.WriteElementString("Lower", this.Lower);
            writer.WriteElementString("Upper", this.Upper);
            writer.WriteElementString("Inclusive", this.Inclusive.ToString());
            writer.WriteElementString("SignificantDigits", this.SignificantDigits.ToString());
            writer.WriteElementString("Units", this.Units);
            writer.WriteEndElement();
        }
        #endregion
        public override Boolean Evaluate(String value, out Boolean unknown)
        {
            unknown = true;
            // An empty value returns false with unknown true; every later parse failure throws
            // ArithmeticException instead.
            if (String.IsNullOrWhiteSpace(value)) return false;
            if (!double.TryParse(value, out double CV))
            {
                throw new ArithmeticException("The measured value cannot be parsed.");
            }
            // CV is reused for each parse, so each result is copied out before the next TryParse
            // overwrites it.
            double MEASURED_VALUE = CV;
            if (!double.TryParse(this.Upper, out CV))
            {
#pragma warning disable CA1863 // Use 'CompositeFormat'
                throw new ArithmeticException(String.Format("The upper limit supplied [{0}] cannot be parsed.", Upper));
#pragma warning restore CA1863 // Use 'CompositeFormat'
            }
            double UPPER = CV;
            if (!double.TryParse(this.Lower, out CV))
            {
#pragma warning disable CA1863 // Use 'CompositeFormat'
                throw new ArithmeticException(String.Format("The lower limit supplied [{0}] cannot be parsed.", Lower));
#pragma warning restore CA1863 // Use 'CompositeFormat'
            }
            double LOWER = CV;
            // The limits are not rounded or reordered: if Lower exceeds Upper, no reading passes.
            unknown = false;
            // With Lower 1 and Upper 5, a reading of 5 passes when Inclusive and fails when not; 3
            // passes either way.
            if (Inclusive)
            {
                return MEASURED_VALUE >= LOWER
                    && MEASURED_VALUE <= UPPER;
            }
            else
            {
                return MEASURED_VALUE > LOWER
                  && MEASURED_VALUE < UPPER;
            }
        }
    }
}
