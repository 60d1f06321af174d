using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Implement
{
	/// <summary>
	/// Class used to compare specific bit masked values.
	/// </summary>
	public class ComparisonBinaryCompare : LimitComparison, IDSISerializer, IXmlReader
	{
		/// <summary>
		/// Version tag written ahead of the fields; Read consumes it but does not branch on it.
		/// </summary>
		static readonly Int16 FILEVER = 100;

		/// <summary>
		/// Gets the Type.
		/// </summary>
		public override ComparisonType Type { get { return ComparisonType.BinaryCompare; } }

		/// <summary>
		/// Constructor.
		/// </summary>
		public ComparisonBinaryCompare()
		{
			Comparison = ArithmeticComparisonType.Unspecified;
			CompareWith = string.Empty;
			MaskType = MaskType.Unspecified;
			StringMask = string.Empty;
			MeasurementIntID = 0;
			Mask = 0;
			MatchAll = true;
			Measurement = null;
		}

		/// <summary>
		/// The comparison type used in comparison.
		/// </summary>
		public ArithmeticComparisonType Comparison { get; set; }

		/// <summary>
		/// String to compare with.
		/// </summary>
		public string CompareWith { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets the mask type used for binary comparison
		/// </summary>
		public MaskType MaskType { get; set; }

		/// <summary>
		/// Gets or sets the string mask.
		/// 
		/// 06/02/2023 - Save as parsed string instead of Uint32, this
		/// protects leading zeros from converting to 32 bits from parsing.
		/// </summary>
		public string StringMask { get; set; } = string.Empty;

		/// <summary>
		/// Integer representation of the measurement ID.
		/// * Only used when ComparisonType = Measurement
		/// </summary>
		public int MeasurementIntID {  get; set; }

		/// <summary>
		/// Gets or sets the mask.
		/// </summary>
		public uint Mask { get; set; }

		/// <summary>
		/// Gets or sets a value only required to match all ON bits.
		/// </summary>
		public bool MatchAll { get; set; }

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
			Comparison = (ArithmeticComparisonType)reader.ReadByte();
			CompareWith = reader.ReadString();
			// MaskType is stored as one byte, so it relies on a stable member order.
			MaskType = (MaskType)reader.ReadByte();
			StringMask = reader.ReadString();
			MeasurementIntID = reader.ReadInt32();
			// StringMask and the parsed Mask are both stored, so leading zeros in the text survive
			// a round trip.
			Mask = reader.ReadUInt32();
			MatchAll = reader.ReadBoolean();
		}

		/// <summary>
		/// Write comparison object to binary file
		/// </summary>
		/// <param name="writer"></param>
		public override int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			writer.Write((byte)Comparison);
			var l = writer.WriteString(CompareWith);
			writer.Write((byte)MaskType);
			l += writer.WriteString(StringMask);
			writer.Write(MeasurementIntID);
			writer.Write(Mask);
			writer.Write(MatchAll);
			// 8 = 2 (version) + 1 + 1 (enum bytes) + 4 (MeasurementIntID); Mask and MatchAll are
			// not included in this count.
			return 8 + l;
		}

		/// <summary>
		/// Import Method 
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="NodeName"></param>
		/// <returns></returns>
		public bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("CompareWith"))
			{
				ArithmeticComparisonType cType;
				if (ArithmeticComparisonTypeClass.TryParseString(reader.ReadAttributeTextValue("content_type"), out cType))
				{
					Comparison = cType;
				}
				CompareWith = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				if (Comparison == ArithmeticComparisonType.Measurement)
				{
					MeasurementIntID = ProjectLoader.MainLoader?.SortedMeasurementIDs.FindorAddID(CompareWith, null) ?? 0;
				}
			}
			else if (NodeName.Equals("Mask"))
			{
				var m = reader.ReadAttributeTextValue("mask_type");
				MaskType mtype;
				// If the attribute does not parse, mtype is still assigned by TryParseString and
				// the mask text is then read as hexadecimal unless that value is Binary.
				if (MaskTypeClass.TryParseString(m, out mtype))
				{
					this.MaskType = mtype;
				}
				this.StringMask = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				m = StringMask;
				uint parsedMask = 0;
				try
				{
					if (mtype == MaskType.Binary)
					{
						// Convert.ToUInt32 in base 2 takes up to 32 digits, for example "1010"
						// gives 10.
						parsedMask = Convert.ToUInt32(m, 2);
					}
					else
					{
						parsedMask = Convert.ToUInt32(m, 16);
					}

				}
				catch { }
				this.Mask = parsedMask;
			}
			else if (NodeName.Equals("MatchAll"))
			{
				MatchAll = reader.ReadBooleanNodeValue(NodeName);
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
			writer.WriteStartElement("BinaryCompare");
			writer.WriteStartElement("CompareWith");
			writer.WriteAttributeString("content_type", Comparison.ToXmlString());
			if (!string.IsNullOrWhiteSpace(CompareWith))
				writer.WriteValue(CompareWith);
			writer.WriteEndElement();
			if (!string.IsNullOrWhiteSpace(StringMask) && (MaskType != MaskType.Unspecified))
			{
				writer.WriteStartElement("Mask");
				// The attribute is named mask_type and holds the mask type string, matching what
				// Import reads.
				writer.WriteAttributeString("mask_type", MaskType.ToXmlString());
				writer.WriteValue(StringMask);
				writer.WriteEndElement();
			}
			writer.WriteElementString("MatchAll", MatchAll.ToString());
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
			unknown = true;

			if (String.IsNullOrWhiteSpace(value))
				return false;

			uint cBin, vBin, tBin;
			string s, t;

			// With no compare value, only the input is tested against Mask: all masked bits must
			// be set when MatchAll is true, otherwise any one of them. For example, Mask 0b0110
			// with input 0b0100 fails under MatchAll but passes otherwise.
			if (CompareWith == string.Empty)
			{
				s = value;
				if (this.MaskType == MaskType.Binary)
				{
					// A prefix is added and then stripped two lines later, so input with or
					// without 0b/0x is accepted alike. An input of "0x" alone parses as 0.
					if (!s.StartsWith("0b"))
					{
						s = "0b" + s;
					}
				}
				else
				{
					if (!s.StartsWith("0x"))
					{
						s = "0x" + s;
					}
				}

				try
				{
					t = (s.Length > 2) ? s.Substring(2) : string.Empty;
					// Anything that is not Binary, including Unspecified, is parsed as
					// hexadecimal.
					vBin = string.IsNullOrWhiteSpace(t) ? 0 : Convert.ToUInt32(t, (this.MaskType == MaskType.Binary) ? 2 : 16);
					unknown = false;
				}
				catch
				{
					if (this.MaskType == MaskType.Binary)
					{
						throw new ArgumentException($"The value [{value}] is not a binary value and cannot be parsed.");
					}
					else
					{
						throw new ArgumentException($"The value [{value}] is not a hexadecimal value and cannot be parsed.");
					}
				}

				tBin = vBin;
				if (MatchAll)
					return ((tBin & Mask) == Mask);

				return ((tBin & Mask) != 0);
			}

			if (Comparison == ArithmeticComparisonType.Measurement)
			{
				if (Measurement == null)
				{
					throw new InvalidOperationException("The measured compare value does not exist.");
				}

				s = Measurement.MeasuredValue;
				if (this.MaskType == MaskType.Binary)
				{
					if (!s.StartsWith("0b"))
					{
						s = "0b" + s;
					}
				}
				else
				{
					if (!s.StartsWith("0x"))
					{
						s = "0x" + s;
					}
				}

				try
				{
					t = (s.Length > 2) ? s.Substring(2) : string.Empty;
					vBin = string.IsNullOrWhiteSpace(t) ? 0 : Convert.ToUInt32(t, (this.MaskType == MaskType.Binary) ? 2 : 16);
				}
				catch
				{
					if (this.MaskType == MaskType.Binary)
					{
						throw new ArgumentException($"The value [{value}] is not a binary value and cannot be parsed.");
					}
					else
					{
						throw new ArgumentException($"The value [{value}] is not a hexadecimal value and cannot be parsed.");
					}
				}

				cBin = vBin;
			}
			else
			{
				s = CompareWith;
				if (this.MaskType == MaskType.Binary)
				{
					if (!s.StartsWith("0b"))
					{
						s = "0b" + s;
					}
				}
				else
				{
					if (!s.StartsWith("0x"))
					{
						s = "0x" + s;
					}
				}

				try
				{
					t = (s.Length > 2) ? s.Substring(2) : string.Empty;
					vBin = string.IsNullOrWhiteSpace(t) ? 0 : Convert.ToUInt32(t, (this.MaskType == MaskType.Binary) ? 2 : 16);
				}
				catch
				{
					if (this.MaskType == MaskType.Binary)
					{
						throw new ArgumentException($"The value [{value}] is not a binary value and cannot be parsed.");
					}
					else
					{
						throw new ArgumentException($"The value [{value}] is not a hexadecimal value and cannot be parsed.");
					}
				}

				cBin = vBin;
			}

			s = value;
			if (this.MaskType == MaskType.Binary)
			{
				if (!s.StartsWith("0b"))
				{
					s = "0b" + s;
				}
			}
			else
			{
				if (!s.StartsWith("0x"))
				{
					s = "0x" + s;
				}
			}

			try
			{
				t = (s.Length > 2) ? s.Substring(2) : string.Empty;
				vBin = string.IsNullOrWhiteSpace(t) ? 0 : Convert.ToUInt32(t, (this.MaskType == MaskType.Binary) ? 2 : 16);
			}
			catch
			{
				if (this.MaskType == MaskType.Binary)
				{
					throw new ArgumentException($"The value [{value}] is not a binary value and cannot be parsed.");
				}
				else
				{
					throw new ArgumentException($"The value [{value}] is not a hexadecimal value and cannot be parsed.");
				}
			}

			tBin = vBin;

			unknown = false;

			// Under MatchAll, the compare value and the input must agree on every bit selected by
			// Mask.
			if (MatchAll)
				return ((cBin & Mask) == (tBin & Mask));

			#region Match any, the position of mask does matter

			// The loop tests every bit value from 1 up to and including the top bit, so all
			// 32 bits are checked in this match-any path.
			UInt32 mask = 0x80000000;
			UInt32 bit = 1;
			do
			{
				if (MaskType != MaskType.Unspecified)
				{
					// With a mask type set, it passes if any bit set in Mask has the same state in
					// both values.
					if (((Mask & bit) > 0) && ((cBin & bit) == (tBin & bit)))
					{
						return true;
					}
				}
				else
				{
					// With no mask type, it passes if any bit is set in both values, and Mask is
					// ignored.
					if (((cBin & bit) > 0) && ((tBin & bit) > 0))
					{
						return true;
					}
				}

				if (bit == mask)
					break;

				bit *= 2;

			} while (bit <= mask);

			return false;

			#endregion
		}
	}
}
