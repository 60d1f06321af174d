/*
 * Holds a system condition (integer ID, string identifiers, label, description and exclusion IDs
 * kept both as strings and as integers) and converts it to and from the binary project format and
 * XML. Version 101 writes an empty single-string slot followed by counted lists of string and
 * integer exclusion IDs. Read also accepts version 100 data, where that slot alone can carry one
 * exclusion ID. In XML only the strings are written, and Import looks each one up in the loader to
 * fill the integer set.
 */
using EVRALIX.Collections;

using EVRALIX.Serialization;
using EVRALIX.Xml;

using System.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class SystemCondition : IDSISerializer, IXmlReader
    {
        //file format
        private static readonly short FILEVER = 101;

        public int ID { get; set; }

        public string Condition_ID {get; set; } = string.Empty;
        public string Condition_Ext_ID { get; set; } = string.Empty;
        public string Label {get; set; } = string.Empty;
        public string Description {get; set; } = string.Empty;

        public List<string> Exclusion_IDs {get; set; } = new List<string>();

        /// <summary>
        /// The integer forms of the exclusion IDs, filled by Read from the stream and by Import
        /// through loader lookups.
        /// </summary>
        public SortedIntList Int_Exclusion_IDs { get; set; } = new SortedIntList();

        public SystemCondition()
        {
        }

        //
        //  Reads Data from file
        //
        public void Read(ProjectReader reader)
        {
            short fileVer = reader.ReadInt16();
            ID = reader.ReadInt32();
            Condition_ID = reader.ReadString();
            Condition_Ext_ID = reader.ReadString();
            Label = reader.ReadString();
            Description = reader.ReadString();
            // The single-string slot: Write always stores an empty string here, so it adds nothing
            // for version 101 data, while version 100 data may carry one exclusion ID.
            string v = reader.ReadString();
            if (!string.IsNullOrWhiteSpace(v))
                Exclusion_IDs.Add(v); // only a non-empty string is added

            // The counted lists exist only from version 101; version 100 data ends after the
            // single-string slot.
            if (fileVer >= 101)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    Exclusion_IDs.Add(reader.ReadString());
                }
                count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    Int_Exclusion_IDs.Add(reader.ReadInt32());
                }
            }
        }

        //
        //  Writes to file
        //
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);

            int byteCount = writer.WriteString(Condition_ID);
            byteCount += writer.WriteString(Condition_Ext_ID);
            byteCount += writer.WriteString(Label);
            byteCount += writer.WriteString(Description);
            // The empty string keeps the slot in place so Read's fixed field order stays aligned.
            byteCount += writer.WriteString(string.Empty);

            int count = Exclusion_IDs.Count;
            // The string list and the integer list each get their own count, so they may differ in
            // length.
            writer.Write(count);
            foreach (string s in Exclusion_IDs)
            {
                byteCount += writer.WriteString(s);
            }

            count = Int_Exclusion_IDs.Count;
            writer.Write(count);
            foreach (int i in Int_Exclusion_IDs)
            {
                writer.Write(i);
            }
            // Adds 4 bytes per integer written, since those writes return no size.
            byteCount += count*4;

            return byteCount + 10;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Condition_ID"))
            {
                Condition_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // FindorAddID registers this condition under its string ID; without a loader the
                // ID is 0.
                ID = ProjectLoader.MainLoader?.SortedResourceIDs.FindorAddID(Condition_ID, this) ?? 0;
            }
            else if (NodeName.Equals("Condition_Ext_ID"))
                Condition_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Label"))
                Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Exclusion_ID"))
            {
                // Each Exclusion_ID element appends one string, so repeated elements build the
                // list.
                string v = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                Exclusion_IDs.Add(v);
                if (ProjectLoader.MainLoader != null)
                {
                    // LocateID is given only the string and its result is added to the integer
                    // set; without a loader only the string is kept, so the two collections can
                    // differ in size.
                    Int_Exclusion_IDs.Add(ProjectLoader.MainLoader.SortedResourceIDs.LocateID(v));
                }
            }
            else
                return false;

            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Condition");
            writer.WriteElementString("Condition_ID", Condition_ID);
            writer.WriteElementString("Condition_Ext_ID", Condition_Ext_ID);
            writer.WriteElementString("Label", Label);
            writer.WriteElementString("Description", Description);

            // Only string exclusion IDs are written; the integer set is rebuilt on import.
            foreach(string s in Exclusion_IDs)
            {
                writer.WriteElementString("Exclusion_ID", s);
            }

            writer.WriteEndElement();
        }
    }
}
