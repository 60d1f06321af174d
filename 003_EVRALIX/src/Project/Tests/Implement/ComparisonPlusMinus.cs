/*
 * Checks whether a measured value lies within a tolerance or percentage band around a reference.
 * The reference is either a literal in CompareWith or the value of a linked Measurement. Read and
 * Write handle the binary project format with matching field order, while Import and WriteXml
 * handle the XML form. Evaluate parses the incoming value and the reference, rounds both to
 * SignificantDigits, then tests the band. Its unknown flag reports whether a verdict was reached.
 */
using System;
using System.Xml;
using EVRALIX.Xml;
using EVRALIX.Enums;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests.Implement
{
    public class ComparisonPlusMinus : LimitComparison, IXmlReader
    {
        /// <summary>
        /// Version tag written first by Write; Read consumes it without branching on it.
        /// </summary>
        private static readonly Int16 FILEVER = 100;

        public override ComparisonType Type => ComparisonType.PlusMinus;
        public ArithmeticComparisonType Comparison { get; set; }
        public PlusMinusType PlusMinusType { get; set; }
        /// <summary>
        /// Neither serializer reads or writes this property, so when Comparison is Measurement it
        /// must be assigned before Evaluate, or Evaluate reports an error and returns false.
        /// </summary>
        public Measurement? Measurement { get; set; }

        /// <summary>
        /// Integer ID of the reference measurement, resolved from CompareWith during XML import; -1
        /// means none was resolved.
        /// </summary>
        public int MeasurementIntID { get; set; } = -1;
        public String CompareWith { get; set; } = String.Empty;
        public String PlusMinus { get; set; } = String.Empty; //Negative Tolerance to Positive Tolerance or negative percentage to positive percentage
        public Boolean Inclusive { get; set; } = true;
        public Int32 SignificantDigits { get; set; } = 2;

        public String Units { get; set; } = String.Empty;

        public ComparisonPlusMinus() { }

        #region EVRALIXSerialization
        public override void Read(ProjectReader reader)
        {
            // The fields below must be read in exactly the order Write emits them; a mismatch
            // would shift every later value.
            Int16 ver = reader.ReadInt16();

            Comparison = (ArithmeticComparisonType)reader.ReadByte();

            CompareWith = reader.ReadString();

            PlusMinusType = (PlusMinusType)reader.ReadByte();
            PlusMinus = reader.ReadString();
            Inclusive = reader.ReadBoolean();
            MeasurementIntID = reader.ReadInt32();
            SignificantDigits = reader.ReadInt32();

            Units = reader.ReadString();
        }

        public override int Write(ProjectWriter writer)
        {
            Int32 size = 0;
            writer.Write(FILEVER);

            writer.Write((byte)Comparison);
            // WriteString returns the bytes it used, which are summed because strings vary in
            // length.
            size = writer.WriteString(CompareWith);


            writer.Write((byte)PlusMinusType);
            size += writer.WriteString(PlusMinus);

            writer.Write(Inclusive);

            writer.Write(MeasurementIntID);
            writer.Write(SignificantDigits);

            size += writer.WriteString(Units);

            // 13 covers the fixed-width fields written around the three strings, whose sizes are
            // already in size.
            return 13 + size;
        }
        #endregion

        #region XML Support
        public Boolean Import(MlReader reader, String NodeName)
        {
            if (NodeName.Equals("CompareWith"))
            {
                // The content_type attribute selects the comparison kind; if it is absent or
                // unrecognised, Comparison keeps its previous value.
                if (reader.ReadAttributeTextValue("content_type") is String s && ArithmeticComparisonTypeClass.TryParseString(s, out ArithmeticComparisonType test))
                {
                    this.Comparison = test;
                }
                this.CompareWith = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                if (this.Comparison == ArithmeticComparisonType.Measurement)
                {
                    // The reference name is turned into an integer ID through the main loader's
                    // sorted measurement list, which adds it if new; with no main loader the ID
                    // becomes -1.
                    this.MeasurementIntID = ProjectLoader.MainLoader?.SortedMeasurementIDs.FindorAddID(this.CompareWith) ?? -1;
                }
            }
            else if (NodeName.Equals("Tolerance"))
            {
                // The element name alone sets the band type, so Tolerance and Percentage share the
                // PlusMinus text.
                this.PlusMinusType = PlusMinusType.Tolerance;
                this.PlusMinus = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Percentage"))
            {
                this.PlusMinusType = PlusMinusType.Percentage;
                this.PlusMinus = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Inclusive"))
            {
                // Text that is not a valid Boolean leaves Inclusive unchanged.
                if (Boolean.TryParse(reader.ReadTextNodeValue(NodeName), out Boolean inc))
                {
                    this.Inclusive = inc;
                }
            }
            else if (NodeName.Equals("SignificantDigits"))
            {
                this.SignificantDigits = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Units"))
            {
                this.Units = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                // False tells the caller this node is not one the class handles.
                return false;
            }
            return true;
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("PlusMinus");
            writer.WriteStartElement("CompareWith");
            writer.WriteAttributeString("content_type",this.Comparison.ToXmlString());
            if (!string.IsNullOrWhiteSpace(this.CompareWith))
                writer.WriteValue(this.CompareWith);
            writer.WriteEndElement();
            // An empty band is omitted entirely, so on reimport PlusMinusType keeps whatever value
            // it already had.
            if (!string.IsNullOrWhiteSpace(this.PlusMinus))
            {
                if (this.PlusMinusType == PlusMinusType.Tolerance)
                {
                    writer.WriteElementString("Tolerance", this.PlusMinus);
                }
                else
                {
                    writer.WriteElementString("Percentage", this.PlusMinus);
                }
            }
            writer.WriteElementString("Inclusive", this.Inclusive.ToString());
            writer.WriteElementString("SignificantDigits", this.SignificantDigits.ToString());
            writer.WriteElementString("Units", this.Units);
            writer.WriteEndElement();
        }
        #endregion
        /// <summary>
        /// Parses a number with an optional k or m suffix, case-insensitive: "2.5k" gives 2500 and
        /// "3M" gives 3000000; without a suffix the multiplier stays 1.
        /// </summary>
        private static Boolean TryParseValueWithMultiplier(String svalue, out double dvalue)
        {
            double multiplier = 1.0;
            String strvalue = svalue.ToLower();
            if (strvalue.EndsWith('k'))
            {
                multiplier = 1000.0;
                strvalue = strvalue.Trim('k');
            }
            else if (strvalue.EndsWith('m'))
            {
                multiplier = 1000000.0;
                strvalue = strvalue.Trim('m');
            }
            if (!double.TryParse(strvalue, out dvalue))
            {
                return false;
            }
            dvalue = dvalue * multiplier;
            return true;
        }
        public override bool Evaluate(String value, out Boolean unknown)
        {
            // unknown stays true on every early false return and becomes false only once the
            // value, the reference and the band have all parsed.
            unknown = true;
            if (String.IsNullOrWhiteSpace(value)) return false;

            // A value that is not a number is reported as a plain failure with unknown true, not
            // as an exception.
            if (!double.TryParse(value, out double UKV))
            {
                return false;
            }
            double CV;
            if (this.Comparison == ArithmeticComparisonType.Measurement)
            {
                if(Measurement== null)
                {
                    ErrorMessages.ErrorMessage($"The measured compare value with ID = [{this.MeasurementIntID}] does not exist.", "Measure Error");
                    return false;
                }
                // On a parse failure a message is shown and the result is reported as unknown.
                if (!Double.TryParse(Measurement.MeasuredValue, out CV))
                {
#pragma warning disable CA1863 // Use 'CompositeFormat'
                    ErrorMessages.ErrorMessage($"The measured compare value [{Measurement.Label}={Measurement.MeasuredValue}] cannot be parsed.", "Measurement Parse Error");
#pragma warning restore CA1863 // Use 'CompositeFormat'
                    return false;
                }
            }
            else
            {
                // Unlike the measurement path, a literal reference that cannot be parsed throws
                // instead of returning false.
                if(!TryParseValueWithMultiplier(this.CompareWith, out CV))
                {
                    throw new ArithmeticException($"The compare value [{this.CompareWith}] cannot be parsed.");
                }
            }
            // Both sides are rounded before the band test: with SignificantDigits 2, 4.996 becomes
            // 5.00, so a reading just outside the band can land on its edge.
            double SV = Math.Round(CV, this.SignificantDigits);
            UKV = Math.Round(UKV, this.SignificantDigits);
            // On a parse failure a message is shown and the result is reported as unknown.
            if(!Double.TryParse(this.PlusMinus, out double pm))
            {
                ErrorMessages.ErrorMessage($"The [{this.PlusMinusType.ToDisplayValue()}={this.PlusMinus}] cannot be parsed.", "The Tolerance Type Parse Error");
                return false;
            }
            // From here a verdict is always returned; the half-width pm was parsed without k or m
            // suffix support and is not rounded.
            unknown = false;
            switch (this.PlusMinusType)
            {
                // Fixed band: with SV 10 and pm 0.5 the limits are 9.5 and 10.5, and a reading of
                // 10.5 passes when Inclusive and fails otherwise.
                case PlusMinusType.Tolerance:
                    if (this.Inclusive)
                    {
                        return UKV >= (SV - pm)
                            && UKV <= (SV + pm);
                    }
                    else
                    {
                        return UKV > (SV - pm)
                          && UKV < (SV + pm);
                    }
                case PlusMinusType.Percentage:
                    // The band scales with the reference: SV 5.0 and pm 0.1 give 4.5 to 5.5. The
                    // magnitude of SV is used so a negative reference gets the same band width.
                    double dpct = Math.Abs(SV) * pm;
                    if (Inclusive)
                    {
                        return UKV >= (SV - dpct)
                            && UKV <= (SV + dpct);
                    }
                    else
                    {
                        return UKV > (SV - dpct)
                          && UKV < (SV + dpct);
                    }
            }
            // Reached only for a PlusMinusType outside the two cases, returning false with unknown
            // already false.
            return false;
        }
    }
}
