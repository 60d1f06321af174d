using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Implement
{
	/// <summary>
	/// Class used to compare an arithmetic measurement.
	/// </summary>
	public class ComparisonArithmetic : LimitComparison, IDSISerializer, IXmlReader
	{
		/// <summary>
		/// Version tag written ahead of the fields; Read consumes it but does not branch on it.
		/// </summary>
		static readonly Int16 FILEVER = 100;

		/// <summary>
		/// Gets the Type.
		/// </summary>
		public override ComparisonType Type { get { return ComparisonType.Arithmetic; } }

		/// <summary>
		/// Constructor.
		/// </summary>
		public ComparisonArithmetic()
		{
			Operator = ComparisonOperator.Unspecified;
			Comparison = ArithmeticComparisonType.Unspecified;
			CompareWith = string.Empty;
			MeasurementIntID = 0;
			SignificantDigits = 0;
			Units = string.Empty;
			Measurement = null;
		}

		/// <summary>
		/// The comparison operator used to compare against.
		/// </summary>
		public ComparisonOperator Operator { get; set; }

		/// <summary>
		/// The arthmetic comparison used.
		/// </summary>
		public ArithmeticComparisonType Comparison { get; set; }

		/// <summary>
		/// String to compare with.
		/// </summary>
		public string CompareWith { get; set; } = string.Empty;

		/// <summary>
		/// Integer representation of the measurement ID.
		/// * Only used when ComparisonType = Measurement
		/// </summary>
		public int MeasurementIntID {  get; set; }

		/// <summary>
		/// Significant digits to use in the arithmetic comparison.
		/// </summary>
		public int SignificantDigits { get; set; }

		/// <summary>
		/// Units to use in the arithmetic comparison.
		/// </summary>
		public string Units { get; set; } = string.Empty;

		/// <summary>
		/// Measurement object for use only in arithmetic comparison when comparing against a measurement.
		/// </summary>
		public Measurement? Measurement { get; set; }

		/// <summary>
		/// Read comparison object from binary file
		/// </summary>
		/// <param name="reader"></param>
		public override void Read(ProjectReader reader)
		{
			Int16 FileFormatVersion = reader.ReadInt16();
			// Enums are stored as single bytes, so each enum must keep fewer than 256 members and
			// a stable order.
			Operator = (ComparisonOperator)reader.ReadByte();
			Comparison = (ArithmeticComparisonType)reader.ReadByte();
			// Measurement is not stored in the binary form; only MeasurementIntID is saved.
			CompareWith = reader.ReadString();
			MeasurementIntID = reader.ReadInt32();
			SignificantDigits = reader.ReadInt32();
			Units = reader.ReadString();
		}

		/// <summary>
		/// Write comparison object to binary file
		/// </summary>
		/// <param name="writer"></param>
		public override int Write(ProjectWriter writer)
		{
			// The write order must mirror Read field for field.
			writer.Write(FILEVER);
			writer.Write((byte)Operator);
			writer.Write((byte)Comparison);
			var l = writer.WriteString(CompareWith);
			writer.Write(MeasurementIntID);
			writer.Write(SignificantDigits);
			l += writer.WriteString(Units);
			// 12 = 2 (version) + 1 + 1 (enum bytes) + 4 + 4 (two Int32 fields); string byte counts
			// are added from WriteString.
			return 12 + l;
		}

				/// <summary>
		/// Import Method 
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="NodeName"></param>
		/// <returns></returns>
		public bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("Operator"))
			{
				ComparisonOperator cOp;
				if (ComparisonOperatoreClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out cOp))
				{
					Operator = cOp;
				}
			}
			else if (NodeName.Equals("CompareWith"))
			{
				ArithmeticComparisonType cType;
				// content_type must be read before the element text, because Comparison decides
				// whether the text is looked up as a measurement ID.
				if (ArithmeticComparisonTypeClass.TryParseString(reader.ReadAttributeTextValue("content_type"), out cType))
				{
					Comparison = cType;
				}
				CompareWith = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if (Comparison == ArithmeticComparisonType.Measurement)
				{
					// Without a loader the ID stays 0.
					MeasurementIntID = ProjectLoader.MainLoader?.SortedMeasurementIDs.FindorAddID(CompareWith, null) ?? 0;
				}
			}
			else if (NodeName.Equals("SignificantDigits"))
			{
				SignificantDigits = reader.ReadIntNodeValue(NodeName);
			}
			else if (NodeName.Equals("Units"))
			{
				Units = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else
				return false;

			return true;
		}

		/// <summary>
		/// Write comparison object to XML file
		/// </summary>
		/// <param name="writer"></param>
		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Arithmetic");
			writer.WriteElementString("Operator", Operator.ToXmlString());
			writer.WriteStartElement("CompareWith");
			writer.WriteAttributeString("content_type", Comparison.ToXmlString());
			// Blank CompareWith is written as an empty element so the content_type attribute is
			// still kept.
			if (!string.IsNullOrWhiteSpace(CompareWith))
				writer.WriteValue(CompareWith);
			writer.WriteEndElement();
			writer.WriteElementString("SignificantDigits", SignificantDigits.ToString());
			writer.WriteElementString("Units", Units);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Evaluate value based on criteria defined in the comparison object
		/// </summary>
		/// <param name="value">Value to be evaluated</param>
		/// <param name="unknown">Set to false</param>
		/// <returns></returns>
		public override bool Evaluate(string value, out bool unknown)
		{
			// unknown stays true on every early exit and only becomes false once both sides have
			// parsed.
			unknown = true;

			// Empty input fails quietly instead of throwing, unlike unparseable input.
			if (string.IsNullOrWhiteSpace(value))
				return false;

			double cmp;

			if (Comparison == ArithmeticComparisonType.Measurement)
			{
				if (Measurement == null)
				{
					throw new InvalidOperationException("The measured compare value does not exist.");
				}
				if (!double.TryParse(Measurement.MeasuredValue, out cmp))
				{
					throw new ArithmeticException($"The measured compare value [{Measurement.Label}={Measurement.MeasuredValue}] cannot be parsed.");
				}
			}
			else
			{
				if (!double.TryParse(CompareWith, out cmp))
				{
					throw new ArithmeticException($"The compare value supplied [{CompareWith}] cannot be parsed.");
				}
			}

			// Both sides are rounded to the same number of decimal places before comparing. For
			// example, with SignificantDigits 2, 3.14159 and 3.1449 both become 3.14 and compare
			// equal under EQ. Math.Round throws if the value is outside 0 to 15.
			double c = Math.Round(cmp, SignificantDigits);

			if (!double.TryParse(value, out cmp))
				throw new ArithmeticException("The measured value cannot be parsed.");

			double v = Math.Round(cmp, SignificantDigits);

			unknown = false;
			// An Unspecified operator leaves unknown false and returns false.
			switch (Operator)
			{
				case ComparisonOperator.EQ:
					return (v == c);
				case ComparisonOperator.LT:
					return (v < c);
				case ComparisonOperator.GT:
					return (v > c);
				case ComparisonOperator.LTE:
					return (v <= c);
				case ComparisonOperator.GTE:
					return (v >= c);
				default:
					break;
			}

			return false;
		}
	}
}
