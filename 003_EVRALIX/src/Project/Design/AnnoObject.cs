/*
 * Loads and saves an annotation design object in the XML project format and in two binary formats,
 * a full one and an embedded one. Each path runs the DesignObject base first and then handles the
 * annotation's own values: the external ID string, and in the binary formats also Instance_ID.
 * Each binary Write emits an Int16 format number after the base data, and the matching Read uses
 * that number to decide which trailing strings follow. The two must stay in step.
 */
using System;
using System.Xml;
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Xml;


namespace EVRALIX.Project.Design
{
    /// <summary>
    /// A class defining a visual anno Item. Changed from an interface 1.15.2018
    /// </summary>
    public sealed class AnnoObject : DesignObject, IID, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        #region Public Properties
        /// <summary>
        /// Raw external ID as read or written; on XML import it is also where eXpressID is parsed
        /// from.
        /// </summary>
        public string AnnoOjbect_Ext_ID { get; set; } = "";
        #endregion Public Properties

        #region Internal Methods
        //------------------------

        public override ObjectType ObjectType => ObjectType.Annotation;
        #endregion Internal Methods


        #region Public Methods
        //---------------------
        public AnnoObject() : base()
        {

        }
        /// <summary>
        /// Only handles nodes the base import rejects. It returns false for any other node name, so
        /// the caller knows the node went unread.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (!base.Import(reader, NodeName))
            {
                if (NodeName.Equals("AnnoObject_ID"))
                {
                    // The text is mapped to a numeric ID through the main loader's sorted anno ID
                    // list; with no main loader the ID becomes 0.
                    ID = ProjectLoader.MainLoader?.SortedAnnoObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
                }
                else if (NodeName.Equals("AnnoOjbect_Ext_ID"))
                {
                    AnnoOjbect_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                    // Colons count as dashes, so the number after the last separator becomes
                    // eXpressID: "AB:17" gives "AB-17", with the dash at index 2, and so 17.
                    string cStr = AnnoOjbect_Ext_ID.Replace(':', '-');
                    int lastDashIndex = cStr.LastIndexOf('-');
                    // With no dash, or a dash as the last character, the whole string is parsed
                    // instead: "42" gives 42, while "AB-" fails and eXpressID keeps its old value.
                    if (lastDashIndex < 0 || lastDashIndex >= cStr.Length - 1)
                    {
                        if (int.TryParse(cStr, out int val))
                        {
                            eXpressID = val;
                        }
                    }
                    else
                    {
                        if (int.TryParse(cStr.Substring(lastDashIndex + 1), out int val))
                        {
                            eXpressID = val;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            writer.WriteElementString("AnnoObject_ID", ID.ToString());
            writer.WriteElementString("AnnoOjbect_Ext_ID", AnnoOjbect_Ext_ID);
            writer.WriteElementString("Parent_Item_ID", Parent_Item_ID.ToString());
            writer.WriteElementString("Parent_Object_ID", Parent_Object_ID.ToString());
            writer.WriteElementString("Name", Name);
            writer.WriteNonEmptyStringValue("MultiLine_Name", MultiLine_Name);
            Version?.WriteXml(writer, "Version", false);
            Appearance?.WriteXml(writer, "Appearance");
            writer.WriteEndElement();
        }

        /// <summary>
        /// method to read the object from the binary project file
        /// </summary>
        public override void Read(ProjectReader reader)
        {
            base.Read(reader);
            Int16 cFileVer = reader.ReadInt16();
            // Below format 101 neither string is read, and below 102 Instance_ID is not read, so
            // those properties keep their current values.
            if (cFileVer >= 101)
            {
                AnnoOjbect_Ext_ID = reader.ReadString();
            }
            if (cFileVer >= 102)
            {
                Instance_ID = reader.ReadString();
            }
        }

        public override int Write(ProjectWriter writer)
        {
            Int32 cDataCount = base.Write(writer);
            writer.Write(FILEVER);
            cDataCount += writer.WriteString(AnnoOjbect_Ext_ID);
            cDataCount += writer.WriteString(Instance_ID);
            // Adds 2 for the Int16 format number written above.
            return cDataCount + 2;
        }


        /// <summary>
        /// method to read an embedded object from the binary project file
        /// </summary>
        public override void ReadEmbeddedFormat(ProjectReader reader)
        {
            base.ReadEmbeddedFormat(reader);

            Int16 cFileVer = reader.ReadInt16();
            // Embedded data always carries the external ID; Instance_ID follows only from embedded
            // format 101.
            AnnoOjbect_Ext_ID = reader.ReadString();
            if (cFileVer >= 101)
            {
                Instance_ID = reader.ReadString();
            }
        }

        public override int WriteEmbeddedFormat(ProjectWriter writer)
        {
            Int32 cDataCount = base.WriteEmbeddedFormat(writer);
            writer.Write(EmbeddedFILEVER);
            cDataCount += writer.WriteString(AnnoOjbect_Ext_ID);
            cDataCount += writer.WriteString(Instance_ID);
            return cDataCount + 2;
        }

        //-------------------------
        #endregion Public Methods
        //-------------------------
        static readonly Int16 FILEVER = 102;
        static readonly Int16 EmbeddedFILEVER = 101;
    }
}
