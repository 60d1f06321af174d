/*
 * Holds one test operation (identifier, label, description, condition matches, resource references
 * and prompt) and moves it between the binary project format through Read/Write and XML through
 * Import/WriteXml. ResourceIDs and ResourceIntIDs are parallel lists: Read and Import each append
 * one entry to both for every resource, and Write pairs them by index. Write must emit fields in
 * exactly the order Read consumes them. Import handles one element name per call and returns false
 * for names it does not recognise.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    public class Operation : IDSISerializer, IXmlReader
    {
        //File format
        private static readonly short FILEVER = 100;

        public string Opeartion_ID {get; set;}
        public string Label {get; set;}
        public string Description {get; set;}
        /// <summary>
        /// The setter is private, so the collection object stays the same and Read and Import fill
        /// it in place.
        /// </summary>
        public ConditionMatchCollection Conditions { get; private set; }
        /// <summary>
        /// Parallel to ResourceIntIDs: entry i here is the string form of the resource whose
        /// integer form is ResourceIntIDs[i].
        /// </summary>
        public List<string> ResourceIDs { get; private set; }
        public List<int> ResourceIntIDs { get; private set; }
        public string Prompt {get; set;}

        /// <summary>
        /// Every string starts empty and every collection is allocated, so Read and Import can
        /// append without null checks.
        /// </summary>
        public Operation()
        {
            this.Opeartion_ID = string.Empty;
            this.Label = string.Empty;
            this.Description = string.Empty;
            this.Conditions = new ConditionMatchCollection();
            this.ResourceIDs = new List<string>();
            this.ResourceIntIDs = new List<int>();
            this.Prompt = string.Empty;
        }

        //
        //  Reads Data from file
        //
        public void Read(ProjectReader reader)
        {
            short ver = reader.ReadInt16();

            Opeartion_ID = reader.ReadString();
            Label = reader.ReadString();
            Description = reader.ReadString();
            // Conditions is filled in place rather than replaced.
            reader.ReadClassData(Conditions);

            // Each iteration reads a string and then an int, mirroring the pair Write emits per
            // resource.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ResourceIDs.Add(reader.ReadString());
                ResourceIntIDs.Add(reader.ReadInt32());
            }
            // Neither list is cleared first, so reading into an instance that already holds
            // resources appends to them.
            Prompt = reader.ReadString();
        }

        //
        //  Writes to file
        //
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // byteCount sums the sizes that WriteString and WriteObject return; fixed-width writes
            // do not return a size and are added separately.
            int byteCount = writer.WriteString(Opeartion_ID);
            byteCount += writer.WriteString(Label);
            byteCount += writer.WriteString(Description);
            byteCount += writer.WriteObject(Conditions);

            // The count comes from ResourceIDs alone, so ResourceIntIDs must have at least as many
            // entries or indexing it throws.
            int count = ResourceIDs.Count;
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                byteCount += writer.WriteString(ResourceIDs[i]);
                writer.Write(ResourceIntIDs[i]);
                // Adds the 4 bytes of the int just written, since Write returns no size.
                byteCount += 4;
            }
           
            byteCount += writer.WriteString(Prompt);
          
            return byteCount + 10;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {

            // Both spellings of the element name set the same property.
            if (NodeName.Equals("Operation_ID") || NodeName.Equals("Opeartion_ID"))
                Opeartion_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Label"))
                Label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Condition_ID"))
            {
                // Precondition is used when the element has no type attribute or its value does
                // not parse.
                ConditionType conditionType = ConditionType.Precondition;
                if (reader.Reader.HasAttributes)
                {
                    // Every attribute is visited; if several are named type, the last one decides.
                    while (reader.Reader.MoveToNextAttribute()) // Read the attributes.
                    {
                        if (reader.Reader.Name.Equals("type"))
                        {
                            if (!ConditionTypeClass.TryParseString(reader.Reader.Value, out conditionType))
                            {
                                conditionType = ConditionType.Precondition;
                            }
                        }
                    }
                    // Returns the reader from the attribute to the element node so
                    // ReadIntNodeValue reads the element's content.
                    reader.Reader.MoveToElement();
                }
                // The element's integer text becomes the condition's ID, paired with the parsed
                // type.
                ConditionMatch cm = new ConditionMatch(conditionType, reader.ReadIntNodeValue(NodeName));
                Conditions.Add(cm);
            }
            else if (NodeName.Equals("Resource_ID"))
            {
                string resource = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                ResourceIDs.Add(resource);
                // With a loader, the string is mapped to an integer through its sorted measurement
                // ID table, which adds the string if it is absent.
                if (ProjectLoader.MainLoader != null)
                {
                    ResourceIntIDs.Add(ProjectLoader.MainLoader.SortedMeasurementIDs.FindorAddID(resource, null));
                }
                else
                {
                    // Keep both lists the same length so Write can pair them by index.
                    ResourceIntIDs.Add(default(int));
                }
            }
            else if (NodeName.Equals("Prompt"))
                Prompt = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else
                return false;

            // True tells the caller this element was consumed.
            return true;
        }

        /// <summary>
        /// Only the string resource IDs are written; the integer IDs are rebuilt through the loader
        /// when the XML is imported again.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Opeartion");
            writer.WriteElementString("Opeartion_ID", Opeartion_ID);
            writer.WriteElementString("Label", Label);
            writer.WriteElementString("Description", Description);

            foreach(ConditionMatch cm in Conditions) 
            {
                cm.WriteXml(writer);
            }

            // One Resource_ID element per entry, which Import reads back one at a time.
            foreach (string id in ResourceIDs)
            {
                writer.WriteElementString("Resource_ID", id);
            }

            writer.WriteElementString("Prompt", Prompt);

            writer.WriteEndElement();
        }
    }
}
