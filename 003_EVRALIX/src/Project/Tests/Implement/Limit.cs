using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// The Limit basic project element identifies a named evaluation criterion for which a pass/fail 
    /// result is determined when a Binary or String Compare operation is executed.  
    /// The Limit element is comprised of a Limit_ID, optional Limit_Ext_ID, optional Lable value, 
    /// optional description value, a Measurement_ID element (which contains the identifier for the 
    /// Measurement that will be used to supply the value for the Left Hand Side of the comparison operation), 
    /// an optional NOT element (which, if present and equal to "::not::" will cause the evaluation of 
    /// the Binary or String compare operation to be inverted), and a Binary or String Compare child element.
    /// </summary>
    public class Limit : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// The identifier for the limit evaluation element.  Abstract test limits can be assigned into a 
        /// Concrete Test Case with a different Extended limit ID by assigning an Extended Limit ID 
        /// value into the "Limit_ext_id" element in the MeasLimOperationRef element of the Concrete test Case.
        /// <br/>
        /// Measurement collections will assign measurement values to this limit using the limit identifier 
        /// when creating concrete test cases from the tests in the collection.
        /// </summary>
        public string Limit_ID { get; set; }
        /// <summary>
        /// An extended identifier for a limit.  This value is assigned by the Test Engineer on a 
        /// per-concrete-test-case basis, allowing a different limit for anabstract test limit.
        /// </summary>
        public string Limit_Ext_ID { get; set; }
        /// <summary>
        /// An optional short string value intended for assignment into a visual label in a software 
        /// system as a display name
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// An optional longer string intended to contain a description of the limit or details 
        /// about the limit.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// The Identifier for the Measurement that defines the Left Hand Side (LHS) value for 
        /// the evaluation of the limit.
        /// </summary>
        public int MeasurementIntID { get; set; }
        /// <summary>
        /// Text form of the measurement reference. XML import fills MeasurementIntID from it, but
        /// the binary format stores both values independently.
        /// </summary>
        public string Measurement_ID { get; set; }
        /// <summary>
        /// An operation that NOT this operation evaluats the operation as if a "::not::" operation 
        /// encapsulated it.  Does not apply to some limit operations (like NotEqualTo)
        /// </summary>
        public bool NOT { get; set; }
        /// <summary>
        /// A Binary or String compare operation to be applied to the limit to determine if the 
        /// measurement has Passed the limit or not.  If the result is Passed the Process element 
        /// chosen during execution of a concrete test case for the given outcome will be executed.  
        /// If the result is not Passed, the process element chosen during execution of a concrete 
        /// test case for the oppaosite outcome will be executed.
        /// </summary>
        public LimitComparison Comparison { get; set; }

        /// <summary>
        /// A cache of the measurement associated with this limit, if cached
        /// </summary>
        public Measurement Measurement { get; set; }

        /// <summary>
        /// Every string starts empty rather than null, so Write and WriteXml can always emit each
        /// field. A new limit has no comparison and no cached measurement.
        /// </summary>
        public Limit()
        {
            Limit_ID = string.Empty;
            Limit_Ext_ID = string.Empty;
            Label = string.Empty;
            Description = string.Empty;
            MeasurementIntID = 0;
            Measurement_ID = string.Empty;
            NOT = false;
            Comparison = null;
            Measurement = null;
        }

        public void Read(ProjectReader reader)
        {
            // The version is read only to advance past it. Every limit is parsed with one field
            // layout, so adding a field here needs a version check like the one in
            // Measurement.Read.
            short ver = reader.ReadInt16();  // ignore for backward compatibility
            Limit_ID = reader.ReadString();
            Limit_Ext_ID = reader.ReadString();
            Label = reader.ReadString();
            Description = reader.ReadString();
            MeasurementIntID = reader.ReadInt32();
            Measurement_ID = reader.ReadString();
            NOT = reader.ReadBoolean();
            // The type byte decides which concrete comparison follows. Write emits 0 when there is
            // no comparison, so 0 and any unknown value land in the default case with no object
            // read.
            ComparisonType type = (ComparisonType)reader.ReadByte();
            switch (type)
            {
                case ComparisonType.Arithmetic:
                    Comparison = reader.ReadObject<ComparisonArithmetic>();
                    break;
                case ComparisonType.Range:
                    Comparison = reader.ReadObject<ComparisonRange>();
                    break;
                case ComparisonType.PlusMinus:
                    Comparison = reader.ReadObject<ComparisonPlusMinus>();
                    break;
                case ComparisonType.BinaryCompare:
                    Comparison = reader.ReadObject<ComparisonBinaryCompare>();
                    break;
                case ComparisonType.StringCompare:
                    Comparison = reader.ReadObject<ComparisonStringCompare>();
                    break;
                case ComparisonType.Expression:
                    Comparison = reader.ReadObject<ComparisonExpression>();
                    break;
                case ComparisonType.Exists:
                    Comparison = reader.ReadObject<ComparisonExists>();
                    break;
                // Comparison keeps whatever value it had before, which for a new Limit is null.
                // Evaluate then returns false, or true when NOT is set.
                default:
                    break;
            }
        }

        /// <summary>
        /// Version tag written ahead of every binary Limit. Read does not check it.
        /// </summary>
        private static readonly Int16 FILEVER = 100;

        /// <summary>
        /// Write must emit fields in exactly the order Read consumes them. The returned length
        /// counts the strings and the comparison, plus 8 for the fixed fields.
        /// </summary>
        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            Int32 len = writer.WriteString(Limit_ID);
            len += writer.WriteString(Limit_Ext_ID);
            len += writer.WriteString(Label);
            len += writer.WriteString(Description);
            writer.Write(MeasurementIntID);
            len += writer.WriteString(Measurement_ID);
            writer.Write(NOT);
            if (Comparison != null)
            {
                writer.Write((Byte)Comparison.Type);
                len += writer.WriteObject(Comparison);
            }
            else
                writer.Write((Byte)0);
            // 8 is 2 for the version, 4 for MeasurementIntID, 1 for NOT and 1 for the type byte.
            // For example, strings totalling 20 and no comparison return 28.
            return (8 + len);
        }

        #region --- XmlReader implementation ---
        /// <summary>
        /// Called once per child element. Returning false tells the reader this limit does not
        /// handle the node.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Limit_ID"))
                Limit_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Limit_Ext_ID"))
                Limit_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Label"))
                Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Measurement_ID"))
            {
                Measurement_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // Resolves the text ID to the session integer ID. When no loader is active the ID
                // falls back to 0. Null is passed because a limit only refers to a measurement and
                // does not define one.
                MeasurementIntID = ProjectLoader.MainLoader?.SortedMeasurementIDs.FindorAddID(Measurement_ID, null) ?? 0;
            }
            else if (NodeName.Equals("NOT"))
                NOT = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("Arithmetic"))
                Comparison = reader.ReadClassData<ComparisonArithmetic>(NodeName);
            else if (NodeName.Equals("Range"))
                Comparison = reader.ReadClassData<ComparisonRange>(NodeName);
            else if (NodeName.Equals("PlusMinus"))
                Comparison = reader.ReadClassData<ComparisonPlusMinus>(NodeName);
            else if (NodeName.Equals("BinaryCompare"))
                Comparison = reader.ReadClassData<ComparisonBinaryCompare>(NodeName);
            else if (NodeName.Equals("StringCompare"))
                Comparison = reader.ReadClassData<ComparisonStringCompare>(NodeName);
            else if (NodeName.Equals("Expression"))
                Comparison = reader.ReadClassData<ComparisonExpression>(NodeName);
            else if (NodeName.Equals("Exists"))
                Comparison = reader.ReadClassData<ComparisonExists>(NodeName);
            else
                return false;
            // Only the last comparison element read is kept, because each one overwrites
            // Comparison.
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Limit");
            writer.WriteElementString("Limit_ID", Limit_ID);
            writer.WriteElementString("Limit_Ext_ID", Limit_Ext_ID);
            writer.WriteElementString("Label", Label);
            writer.WriteElementString("Description", Description);
            writer.WriteElementString("Measurement_ID", Measurement_ID);
            // bool.ToString writes "True" or "False" here, unlike Measurement, which lowercases
            // its flag.
            writer.WriteElementString("NOT", NOT.ToString());
            // When there is no comparison, no comparison element is written. Re-import then leaves
            // Comparison null.
            Comparison?.WriteXml(writer);
            writer.WriteEndElement();
        }
        #endregion

        /// <summary>
        /// A boolean method to test a string value argument against a pass range for a limit
        /// </summary>
        /// <param name="value">The value to test if it falls within the limit range</param>
        /// <param name="isUnknown">Flag is set to indicate if it could not be determined for any reason</param>
        /// <returns>True if the value falls within the passing range of the limits in the comparison</returns>
        public bool Evaluate(string value, out bool isUnknown)
        {
            // Set before the try block so the out value is defined on every path.
            isUnknown = false;
            try
            {
                // With NOT set, a missing comparison yields !true, which is false. So both
                // branches fail when no comparison exists.
                if (NOT)
                    return !(Comparison?.Evaluate(value, out isUnknown) ?? true);
                return Comparison?.Evaluate(value, out isUnknown) ?? false;
            }
            catch (Exception exc)
            {
                // Any exception raised by a comparison is reported and treated as an unknown
                // failure. It is not passed on to the caller.
                EVRALIX.Xml.ErrorMessages.ErrorMessage(exc, "Limit Evaluation Error");
                isUnknown = true;
                return false;
            }
        } 

    }

    /// <summary>
    /// An operator class to extend the LimitCombine enumeration with methods to support 
    /// the Enumeration.
    /// </summary>
    public static class LimitCombineClass
    {
        /// <summary>
        /// A trivial converter to convert the value back to a string that is used 
        /// for writing the value into Xml
        /// </summary>
        /// <param name="val">The LimitCombine value to convert to string</param>
        /// <returns>The Xml value as a string</returns>
        public static string ToXmlString(this LimitCombine val)
        {
            // Looks up the enum member by name so its attribute can be read. A value with no named
            // member has no field and maps to an empty string.
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;
            var attributes = (Enums.StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(Enums.StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }

        /// <summary>
        /// A Trivial converter to convert the value into a different string that 
        /// is used for display purposes.
        /// </summary>
        /// <param name="val">The LimitCombine value to convert to display</param>
        /// <returns>The Xml value as a display string</returns>
        public static string ToDisplayValue(this LimitCombine val)
        {
            System.Reflection.FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null)
                return string.Empty;
            var attributes = (Enums.DisplayValueAttribute[])fieldInfo.GetCustomAttributes(typeof(Enums.DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }

        /// <summary>
        /// A Trivial converter to convert the persisted string value back to the enumeration
        /// </summary>
        /// <param name="val">The input string to convert</param>
        /// <param name="limitCombine">The limit Combine version of the input string</param>
        /// <returns>True if the comparison type was found in the enumeration</returns>
        public static bool TryParseString(string val, out LimitCombine limitCombine)
        {
            // Matching is exact and case-sensitive on the XML string. Members without a
            // StringValue attribute match only an empty input.
            foreach (LimitCombine cType in Enum.GetValues(typeof(LimitCombine)))
            {
                if (cType.ToXmlString().Equals(val))
                {
                    limitCombine = cType;
                    return true;
                }
            }
            limitCombine = LimitCombine.Unspecified;
            return false;
        }
    }

}
