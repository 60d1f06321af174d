/*
 * Represents a message sent between applications: a type, content, destination and a
 * wait-for-response flag. The class moves the message between the binary project file and XML. The
 * constructor calls Initialize, which sets the defaults of a Log message with empty text that does
 * not wait. MessageTypeExtensions maps each MessageType to the text in its StringValue attribute.
 * MessageTypeClass.ParseString maps XML text back by trying every enum member in turn, and the XML
 * Type node uses it.
 */
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Reflection;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Interapplication Messaging
    /// </summary>
    public class Message : IDSISerializer, IXmlReader
    {
        private static readonly short FILEVER = 100;
        /// <summary>
        /// Message Type
        /// </summary>
        public MessageType MessageType { get; set; }
        /// <summary>
        /// Wait For Response
        /// </summary>
        public bool WaitForResponse { get; set; } = false;
        /// <summary>
        /// Message Content
        /// </summary>
        public string Content { get; set; } = string.Empty;
        /// <summary>
        /// Destination
        /// </summary>
        public string Destination { get; set; } = string.Empty;

        #region Constructer

        /// <summary>
        /// Default constructor
        /// </summary>
        public Message()
        {
            Initialize();
        }

        /// <summary>
        /// Reset
        /// </summary>
        public void Initialize()
        {
            // Log is also the type ParseString falls back to, so a reset message and an unparsed
            // type look the same.
            MessageType = MessageType.Log;
            Content = "";
            Destination = "";
            WaitForResponse = false;
        }

        #endregion

        #region Read / Write

        /// <summary>
        /// Read
        /// </summary>
        /// <param name="reader"></param>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            // Field order here must match Write: version, type byte, content, destination, flag.
            MessageType = (MessageType)reader.ReadByte();
            Content = reader.ReadString();
            Destination = reader.ReadString();
            WaitForResponse = reader.ReadBoolean();
        }

        /// <summary>
        /// Write
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)MessageType);
            int size = writer.WriteString(Content);
            size += writer.WriteString(Destination);
            writer.Write(WaitForResponse);
            // The 4 covers the fixed bytes: 2 for the version, 1 for the type and 1 for the flag.
            // The size variable adds the bytes reported for the two strings.
            return 4 + size;
        }

        #endregion

        #region Override

        /// <summary>
        /// To String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, a Log message to "Logger" that waits gives "Log Message to Logger :
            // Wait For Response", with two spaces because the literal starts with a space; Content
            // is not shown.
            return MessageType.ToString() + " Message to " + Destination + " : " + (WaitForResponse ? " Wait For Response" : " No Response");
        }
        #endregion

        #region Xml Read

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Type"))
            {
                MessageType = MessageTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? String.Empty);

            }
            else if (NodeName.Equals("Content"))
            {
                // Content and Destination use the WithWhiteSpace read, unlike Type.
                Content = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? String.Empty;

            }
            else if (NodeName.Equals("Destination"))
            {
                Destination = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? String.Empty;

            }
            else if (NodeName.Equals("WaitForResponse"))
            {
                WaitForResponse = reader.ReadBooleanNodeValue(NodeName);
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion


    }

    /// <summary>
    /// Extensions for Enum MessageType
    /// </summary>
    public static class MessageTypeExtensions
    {
        /// <summary>
        /// To Xml String
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToXmlString(this MessageType val)
        {
            // Looks up the enum field by its name; a value that is not a single named member has
            // no such field and gives an empty string.
            FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            StringValueAttribute[]? stringValues = (StringValueAttribute[]?)fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

            // A member without a StringValue attribute also gives an empty string.
            if (stringValues == null || stringValues.Length == 0) return "";

            return stringValues[0].StringValue;
        }
    }

    /// <summary>
    /// Class for parsing String/Enum conversions for MessageType
    /// </summary>
    public class MessageTypeClass
    {
        /// <summary>
        /// Parse String
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static MessageType ParseString(string val)
        {
            foreach (MessageType el in Enum.GetValues(typeof(MessageType)))
            {
                // The first member whose attribute text equals val exactly, case-sensitively, is
                // returned.
                if (el.ToXmlString().Equals(val)) return el;
            }
            // Text that matches no member becomes Log rather than failing.
            return MessageType.Log;
        }
    }
}
