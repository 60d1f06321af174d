/*
 * Checks whether a returned string equals a reference, with MatchCase choosing exact or
 * case-insensitive matching. The reference comes either from CompareWith or from a linked
 * Measurement's measured value. Read and Write keep the binary field order in step. Import and
 * WriteXml carry the same settings in XML, where the comparison kind travels as the content_type
 * attribute of CompareWith.
 */
using System;
using System.Xml;
using EVRALIX.Xml;
using EVRALIX.Enums;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests.Implement
{
    public class ComparisonStringCompare : LimitComparison, IXmlReader
    {
        private static readonly Int16 FILEVER = 100;

        public override ComparisonType Type => ComparisonType.StringCompare;
        public ArithmeticComparisonType Comparison { get; set; }
        public int MeasurementIntID { get; set; }
        /// <summary>
        /// Not serialized here; when Comparison is Measurement it must be assigned before Evaluate,
        /// or Evaluate throws.
        /// </summary>
        public Measurement? Measurement { get; set; }
        public String CompareWith { get; set; } = String.Empty; 
        public Boolean MatchCase { get; set; } = true;

        public ComparisonStringCompare()
        {
        }

        #region EVRALIXSerialization
        public override void Read(ProjectReader reader)
        {
            // Version is read but unused; the order below must match Write.
            Int16 ver = reader.ReadInt16();

            Comparison = (ArithmeticComparisonType)reader.ReadByte();
            MeasurementIntID = reader.ReadInt32();
            CompareWith = reader.ReadString();
            MatchCase = reader.ReadBoolean();
        }

        public override int Write(ProjectWriter writer)
        {
            Int32 size = 0;
            writer.Write(FILEVER);

            writer.Write((byte)Comparison);
            writer.Write(MeasurementIntID);
            size = writer.WriteString(CompareWith);

            writer.Write(MatchCase);

            return 3 + size;
        }
        #endregion

        #region XML Support
        public Boolean Import(MlReader reader, String NodeName)
        {
            if (NodeName.Equals("CompareWith"))
            {
                if (reader.ReadAttributeTextValue("content_type") is String s && 
                    ArithmeticComparisonTypeClass.TryParseString(s, out ArithmeticComparisonType test))
                {
                    this.Comparison = test;
                }
                this.CompareWith = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                if(this.Comparison == ArithmeticComparisonType.Measurement)
                {
                    // Resolves the reference name to an ID through the main loader, adding it if
                    // new; with no main loader the ID is 0, unlike the -1 used by the plus-minus
                    // comparison.
                    this.MeasurementIntID = ProjectLoader.MainLoader?.SortedMeasurementIDs.FindorAddID(this.CompareWith)??0;
                }
            }
            else if (NodeName.Equals("MatchCase"))
            {
                this.MatchCase = reader.ReadBooleanNodeValue(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("BinaryCompare");
            writer.WriteStartElement("CompareWith");
            writer.WriteAttributeString("content_type", this.Comparison.ToXmlString());
            if(!string.IsNullOrWhiteSpace(this.CompareWith))
                writer.WriteValue(this.CompareWith);
            writer.WriteEndElement();
            writer.WriteElementString("MatchCase", this.MatchCase.ToString());
            writer.WriteEndElement();
        }
        #endregion
        public override bool Evaluate(String value, out Boolean unknown)
        {
            unknown = true;
            if (String.IsNullOrWhiteSpace(value)) return false;
            string search;
            if (this.Comparison == ArithmeticComparisonType.Measurement)
            {
                // A missing measurement throws here, whereas an empty input value only returns
                // false with unknown true.
                if (this.Measurement == null) throw new InvalidOperationException("The measured compare value does not exist.");
                search = this.Measurement.MeasuredValue;
            }
            else
            {
                search = this.CompareWith;
            }
            unknown = false;
            // With search "OK" and value "ok", the MatchCase branch gives false and the invariant
            // ignore-case branch gives true.
            if (MatchCase)
            {
                // == on strings compares ordinally, character by character.
                return search == value;
            }
            else
            {
                return search.Equals(value, StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
