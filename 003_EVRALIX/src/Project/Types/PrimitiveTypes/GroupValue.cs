using EVRALIX.Serialization;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Xml;

namespace EVRALIX.Project.Types.PrimitiveTypes
{
    public class GroupValue : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        private readonly static short FILEVER = 100;
        private readonly static short EmbeddedFILEVER = 100;

        public List<string> Values { get; set; } = new List<string>();

        public GroupValue()
        {
           
        }

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); // read version and disregard

            int count = reader.ReadInt32();
            // Replaces the list so a repeated Read starts fresh rather than accumulating.
            Values = new List<string>();
            for (int i = 0; i < count; i++)
            {
                Values.Add(reader.ReadString());
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int len = 0;

            int count = Values.Count;

            writer.Write(count);

            for (int i = 0; i < count; i++)
            {
                len += writer.WriteString(Values[i]);
            }
            // 2 for the version, 4 for the count, plus WriteString's totals; an empty list gives
            // exactly 6.
            return 2 + 4 + len;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16(); // read version and disregard

            int count = reader.ReadInt32();
            Values = new List<string>();
            for (int i = 0; i < count; i++)
            {
                Values.Add(reader.ReadString());
            }
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // EmbeddedFILEVER and FILEVER both hold 100, so both write methods emit the same
            // sequence.
            writer.Write(EmbeddedFILEVER);

            int len = 0;

            int count = Values.Count;

            writer.Write(count);

            for (int i = 0; i < count; i++)
            {
                len += writer.WriteString(Values[i]);
            }
            return 2 + 4 + len;
        }

        public double ToDouble()
        {
            double result = 0;

            // read from the end of the list to the start... 
            int i = Values.Count;
            // Entries that do not parse are skipped: ["3", "", "4.5"] gives 7.5, and an empty list
            // gives 0. Parsing follows the current culture.
            while(--i >= 0)
            {
                double tmp;
                if (double.TryParse(Values[i], out tmp))
                {
                    result += tmp;
                }
            }
            return result;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("value"))
            {
                // Each value node is appended, so Import adds to existing entries rather than
                // replacing them.
                Values.Add(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                return false;
            }
            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            foreach (string s in this.Values)
            {
                writer.WriteElementString("value", s);
            }

            // No element is opened here, so this closes the one the caller opened around the
            // values.
            writer.WriteEndElement();
        }
    }
}
