/*
 * Describes a remediation step: target item and object IDs, a remediation type, and expected cost
 * and time. Setters flag UpdateRequired only on change, yet the public backing fields can also be
 * written directly without that flag. The binary Read/Write pair stores the fields after the base
 * data behind a version number, while XML import goes through an explicit IXmlReader
 * implementation that uses the setters. The type travels in XML as its StringValue text and is
 * parsed back by RemediationTypeClass, which accepts either that text or the member name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Instructions
{
    public class RemediationInstructions : AbstractInstructions, IXmlReader
    {
        public override InstructionType InstructionType { get => InstructionType.Remediation; }

        /// <summary>
        /// Defaults to 1000; the other remediation fields start at zero or their type's default.
        /// </summary>
        public int remediation_Item_ID = 1000;
        public int Remediation_Item_ID
        {
            get => remediation_Item_ID;
            set
            {
                if (remediation_Item_ID != value)
                {
                    remediation_Item_ID = value;
                    UpdateRequired = true;
                }
            }
        }

        public int remediation_Object_ID;
        public int Remediation_Object_ID
        {
            get => remediation_Object_ID;
            set
            {
                if (remediation_Object_ID != value)
                {
                    remediation_Object_ID = value;
                    UpdateRequired = true;
                }
            }
        }

        public RemediationType remediationType;
        public RemediationType RemediationType
        {
            get => remediationType;
            set
            {
                if (remediationType != value)
                {
                    remediationType = value;
                    UpdateRequired = true;
                }
            }
        }

        public double expectedCost;
        public double ExpectedCost
        {
            get => expectedCost;
            set
            {
                if (expectedCost != value)
                {
                    expectedCost = value;
                    UpdateRequired = true;
                }
            }
        }

        public double expectedTime;
        public double ExpectedTime
        {
            get => expectedTime;
            set
            {
                if (expectedTime != value)
                {
                    expectedTime = value;
                    UpdateRequired = true;
                }
            }
        }

        public override void Read(ProjectReader reader)
        {
            base.Read(reader);

            // The version number is read and discarded, so only the single current layout is
            // understood.
            reader.ReadInt16();
            remediation_Item_ID = reader.ReadInt32();
            remediation_Object_ID = reader.ReadInt32();
            // The type occupies a single byte in both directions.
            remediationType = (RemediationType)reader.ReadByte();
            expectedCost = reader.ReadDouble();
            expectedTime = reader.ReadDouble();
        }


        private static readonly short FILEVER = 100;
        public override int Write(ProjectWriter writer)
        {
            int count = base.Write(writer);
            writer.Write(FILEVER);
            writer.Write(remediation_Item_ID);
            writer.Write(remediation_Object_ID);
            writer.Write((byte)remediationType);
            writer.Write(expectedCost);
            writer.Write(expectedTime);

            // 2 bytes for the version plus 4 + 4 + 1 + 8 + 8 = 25 for the two IDs, the type byte
            // and the two doubles, added to the base count.
            return 2 + 25 + count;
        }

        /// <summary>Read node value from XML input and return the value.</summary>
        /// <param name="reader">XML Reader</param>
        /// <param name="NodeName">Name of XML node</param>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Reached only through an IXmlReader reference. Unlike Read, it assigns through the
            // properties, so importing a changed value sets UpdateRequired.
            if (!base.Import(reader, NodeName))
            {
                // Remediation_ID fills the inherited ID, matching the element WriteXml emits
                // before the base output.
                if (NodeName.Equals("Remediation_ID"))
                    ID = reader.ReadIntNodeValue(NodeName);
                else if (NodeName.Equals("Remediation_Item_ID"))
                    Remediation_Item_ID = reader.ReadIntNodeValue(NodeName);
                else if (NodeName.Equals("Remediation_Object_ID"))
                    Remediation_Object_ID = reader.ReadIntNodeValue(NodeName);
                else if (NodeName.Equals("RemediationType"))
                    RemediationType = RemediationTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
                else if (NodeName.Equals("ExpectedCost"))
                    ExpectedCost = reader.ReadDoubleNodeValue(NodeName);
                else if (NodeName.Equals("ExpectedTime"))
                    ExpectedTime = reader.ReadDoubleNodeValue(NodeName);
                else
                    return false;
            }

            return true;
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("RemediationInstructions");

            writer.WriteElementString("Remediation_ID", id.ToString());
            base.WriteXml(writer);

            writer.WriteElementString("Remediation_Item_ID", remediation_Item_ID.ToString());
            writer.WriteElementString("Remediation_Object_ID", remediation_Object_ID.ToString());
            // Exports the StringValue attribute text, which ParseString accepts as well as the enum
            // member name.
            writer.WriteElementString("RemediationType", remediationType.ToXmlString());
            // double.ToString uses the current culture, so the decimal separator in the output
            // depends on the machine's settings.
            writer.WriteElementString("ExpectedCost", expectedCost.ToString());
            writer.WriteElementString("ExpectedTime", expectedTime.ToString());

            writer.WriteEndElement();
        }
    }

    public static class RemediationTypeExtensions
    {
        /// <summary>
        /// Returns the attribute text, or empty when the member has none or the value is not a
        /// named member. For example, a cast value with no name gives a ToString of digits,
        /// GetField finds no such field, and the result is empty.
        /// </summary>
        public static string ToXmlString(this RemediationType val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            Enums.StringValueAttribute[]? attributes = (Enums.StringValueAttribute[])fi.GetCustomAttributes(typeof(Enums.StringValueAttribute), false);
            if (attributes.Length > 0)
                return attributes[0].StringValue;

            return "";
        }
    }

    public class RemediationTypeClass
    {
        /// <summary>
        /// Case-sensitive comparison against enum member names, then StringValue attribute text.
        /// Input that matches no member yields Replace.
        /// </summary>
        public static RemediationType ParseString(string val)
        {
            RemediationType[] vals = (RemediationType[])Enum.GetValues(typeof(RemediationType));
            // Member names are tried first, across every member, before any attribute text is
            // compared.
            foreach (RemediationType rt in vals)
            {
                if (rt.ToString().Equals(val))
                    return rt;
            }
            foreach (RemediationType rt in vals)
            {
                // The length check keeps an empty input from matching a member without attribute
                // text, so that input falls through to the default.
                if (val.Length > 0 && rt.ToXmlString().Equals(val))
                    return rt;
            }

            return RemediationType.Replace;
        }
    }
}
