/*
 * Maps two enums to and from their XML and display strings through attributes on the enum fields.
 * It also defines the object and test variants of InfoDesign, each adding a few display flags and
 * locations. For each variant, Read and Write handle the binary project format in a fixed field
 * order after the base class's data, while Import and WriteXml handle the XML form, letting the
 * base class go first. Property setters flag UpdateRequired only when the value changes; Read and
 * Import set the fields directly and do not.
 */
using System;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Reflection;
using System.Xml;
using System.Resources;

namespace EVRALIX.Project.Info
{
    public static class ItemContextExtensions
    {
        /// <summary>
        /// Looks up the enum field named after the value and returns its StringValueAttribute text;
        /// a value with no matching field, such as an undefined number, or a field without the
        /// attribute yields an empty string.
        /// </summary>
        public static string ToXmlString(this ItemContext val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }
        public static string ToDisplayString(this ItemContext val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].DisplayValue;
        }
    }

    public class ItemContextClass
    {
        /// <summary>
        /// Linear search over every ItemContext value using exact, case-sensitive comparison;
        /// unknown text falls back to ItemContext.Object rather than failing.
        /// </summary>
        public static ItemContext ParseString(string val)
        {
            foreach (ItemContext XX in Enum.GetValues(typeof(ItemContext)))
                if (XX.ToXmlString().Equals(val))
                    return XX;
            return ItemContext.Object;
        }
        /// <summary>
        /// Same search against the display strings, with the same fallback.
        /// </summary>
        public static ItemContext ParseDisplayString(string val)
        {
            foreach (ItemContext XX in Enum.GetValues(typeof(ItemContext)))
                if (XX.ToDisplayString().Equals(val))
                    return XX;
            return ItemContext.Object;
        }
    }

    public class ObjectInfoDesign : InfoDesign
    {
        public ObjectInfoDesign()
            : base()
        {
        }
        public ObjectInfoDesign(bool setupEvents)
            : base(setupEvents)
        {
        }
        /// <summary>
        /// Version number written ahead of this class's fields; Read skips it without checking it.
        /// </summary>
        private static readonly short FILEVER = 100;
        /// <summary>
        /// Both display flags start true; both locations start at the enum's default value.
        /// </summary>
        private bool displayRepairItem = true;
        private DisplayLocation repairItemLocation;
        private bool displayContext = true;
        private DisplayLocation contextLocation;
        public override InfoType InfoType
        {
            get { return InfoType.Objects; }
        }
        public bool DisplayRepairItem
        {
            get
            {
                return displayRepairItem;
            }
            set
            {
                // Only a real change marks the design as needing an update; the other setters
                // follow the same rule.
                if (displayRepairItem != value)
                {
                    displayRepairItem = value;
                    UpdateRequired = true;
                }
                return;
            }
        }
        public DisplayLocation RepairItemLocation
        {
            get
            {
                return repairItemLocation;
            }
            set
            {
                if (repairItemLocation != value)
                {
                    repairItemLocation = value;
                    UpdateRequired = true;
                }
                return;
            }
        }
        public bool DisplayContext
        {
            get
            {
                return displayContext;
            }
            set
            {
                if (displayContext != value)
                {
                    displayContext = value;
                    UpdateRequired = true;
                }
                return;
            }
        }
        public DisplayLocation ContextLocation
        {
            get
            {
                return contextLocation;
            }
            set
            {
                if (contextLocation != value)
                {
                    contextLocation = value;
                    UpdateRequired = true;
                }
                return;
            }
        }

        /// <summary>
        /// Must read in the same order Write writes: base data, the Int16 version, then flag,
        /// location byte, flag, location byte.
        /// </summary>
        public override void Read(ProjectReader reader)
        {
            base.Read(reader);
            reader.ReadInt16();
            displayRepairItem = reader.ReadBoolean();
            repairItemLocation = (DisplayLocation)reader.ReadByte();
            displayContext = reader.ReadBoolean();
            contextLocation = (DisplayLocation)reader.ReadByte();
        }
        public override int Write(ProjectWriter writer)
        {
            int iret = base.Write(writer);
            writer.Write(FILEVER);
            writer.Write(displayRepairItem);
            writer.Write((byte)repairItemLocation);
            writer.Write(displayContext);
            writer.Write((byte)contextLocation);
            // Counts this class's bytes: 2 for the Int16 version plus 1 each for two bools and two
            // location bytes, 6 in all, added to the base count.
            return 6 + iret;
        }
        /// <summary>
        /// The base class gets the first chance at each element; only names it does not handle are
        /// tried here, and false tells the caller that nothing matched.
        /// </summary>
        public override bool Import(MlReader reader, string NodeName)
        {
            if (base.Import(reader, NodeName))
                return true;

            if (NodeName.Equals("DisplayRepairItem"))
                displayRepairItem = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("RepairItemLocation"))
                repairItemLocation = DisplayLocationClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else if (NodeName.Equals("DisplayContext"))
                displayContext = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("ContextLocation"))
                contextLocation = DisplayLocationClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else
                return false;
            return true;
        }
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ObjectInfoDesign");

            // Base content is written inside this element before the four fields, using the same
            // element names Import reads.
            base.WriteXml(writer);
            writer.WriteElementString("DisplayRepairItem", displayRepairItem.ToString());
            writer.WriteElementString("RepairItemLocation", repairItemLocation.ToXmlString());
            writer.WriteElementString("DisplayContext", displayContext.ToString());
            writer.WriteElementString("ContextLocation", contextLocation.ToXmlString());
            writer.WriteEndElement();
        }

    }

    public static class SourceTypeExtensions
    {
        /// <summary>
        /// Same reflection lookup as for ItemContext, returning an empty string when no field or
        /// attribute is found.
        /// </summary>
        public static string ToXmlString(this SourceType val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            StringValueAttribute[] attributes =
                (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return "";
            return attributes[0].StringValue;
        }
    }

    public class SourceTypeClass
    {
        /// <summary>
        /// Linear search like ItemContextClass.ParseString; unmatched text falls back to
        /// SourceType.Attribute.
        /// </summary>
        public static SourceType ParseString(string val)
        {
            foreach (SourceType XX in Enum.GetValues(typeof(SourceType)))
            {
                if (XX.ToXmlString().Equals(val))
                    return XX;
            }
            return SourceType.Attribute;
        }
    }

    /// <summary>
    /// Test variant of InfoDesign that adds a test-group flag and location.
    /// </summary>
    public class TestInfoDesign : InfoDesign
    {
        private static readonly short FILEVER = 100;
        
        public TestInfoDesign()
            : base()
        {
            // Both constructors set the inherited displayDescription field to true after the base
            // constructor runs.
            displayDescription = true;
        }
        public TestInfoDesign(bool setupEvents)
            : base(setupEvents)
        {
            displayDescription = true;
        }

        private bool displayTestGroup;
        private DisplayLocation testGroupLocation;
        public override InfoType InfoType
        {
            get { return InfoType.Tests; }
        }

        public bool DisplayTestGroup
        {
            get
            {
                return displayTestGroup;
            }
            set
            {
                if (displayTestGroup != value)
                {
                    displayTestGroup = value;
                    UpdateRequired = true;
                }
                return;
            }
        }
        public DisplayLocation TestGroupLocation
        {
            get
            {
                return testGroupLocation;
            }
            set
            {
                if (testGroupLocation != value)
                {
                    testGroupLocation = value;
                    UpdateRequired = true;
                }
                return;
            }
        }

        /// <summary>
        /// Reads base data, skips the Int16 version, then reads the flag and the location byte in
        /// the order Write uses.
        /// </summary>
        public override void Read(ProjectReader reader)
        {
            base.Read(reader);
            reader.ReadInt16();
            displayTestGroup = reader.ReadBoolean();
            testGroupLocation = (DisplayLocation)reader.ReadByte();
        }
        public override int Write(ProjectWriter writer)
        {
            int iret = base.Write(writer);
            writer.Write(FILEVER);
            writer.Write(displayTestGroup);
            writer.Write((byte)testGroupLocation);
            // 2 bytes for the version, plus 1 for the flag and 1 for the location, give 4.
            return 4 + iret;
        }
        public override bool Import(MlReader reader, string NodeName)
        {
            if (base.Import(reader, NodeName))
                return true;

            // The test-group values use the element names DisplayRepairItem and
            // RepairItemLocation, the same ones WriteXml writes, so a written file reads back into
            // the same fields.
            if (NodeName.Equals("DisplayRepairItem"))
                displayTestGroup = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("RepairItemLocation"))
                testGroupLocation = DisplayLocationClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else
                return false;
            return true;
        }
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TestInfoDesign");

            base.WriteXml(writer);
            writer.WriteElementString("DisplayRepairItem", displayTestGroup.ToString());
            writer.WriteElementString("RepairItemLocation", testGroupLocation.ToXmlString());
            writer.WriteEndElement();
        }
    }
}
