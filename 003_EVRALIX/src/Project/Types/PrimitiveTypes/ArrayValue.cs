using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.Project.Types.PrimitiveTypes
{
    public class ArrayValue : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer

    {
        private readonly static short FILEVER = 100;
        private readonly static short EmbeddedFILEVER = 100;

        /// <summary>
        /// Message passed to ReadData when reading the elements block.
        /// </summary>
        internal readonly string Error_ElementError = "Error - Element Read Error";

        public string Dimensions { get; set; } = string.Empty;

        public List<string> Elements { get; set; } = new List<string>();

        public ArrayValue()
        {
           
        }

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); // read version and disregard

            Dimensions = reader.ReadString();

            // The count written by Write tells how many element strings follow.
            int count = reader.ReadInt32();
            // Replaces the list rather than appending, so a repeated Read does not accumulate
            // elements.
            Elements = new List<string>();
            for (int i = 0; i < count; i++)
            {
                Elements.Add(reader.ReadString());
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int len = writer.WriteString(Dimensions);

            int count = Elements.Count;

            writer.Write(count);

            for (int i = 0; i < count; i++)
            {
                len += writer.WriteString(Elements[i]);
            }
            // 2 for the version, 4 for the element count, plus WriteString's totals for the
            // dimensions and every element. For example, strings totalling 10 bytes give 16.
            return 2 + 4 + len;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16(); // read version and disregard

            Dimensions = reader.ReadString();

            int count = reader.ReadInt32();
            Elements = new List<string>();
            for (int i = 0; i < count; i++)
            {
                Elements.Add(reader.ReadString());
            }
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // EmbeddedFILEVER and FILEVER both hold 100, so this method emits the same sequence of
            // values as Write.
            writer.Write(EmbeddedFILEVER);

            int len = writer.WriteString(Dimensions);

            int count = Elements.Count;

            writer.Write(count);

            for (int i = 0; i < count; i++)
            {
                len += writer.WriteString(Elements[i]);
            }
            return 2 + 4 + len;
        }

        /// <summary>
        /// Sums the elements of the ArrayValue that can be parsed as double
        /// </summary>
        /// <returns>The sum of the parsable elements</returns>
        public double ToDouble()
        {
            double result = 0;
            
            // read from the end of the list to the start... 
            int i = Elements.Count;
            // Non-numeric elements are skipped: ["1.5", "x", "2"] gives 3.5, and an empty list
            // gives 0. Parsing follows the current culture.
            while (--i >= 0)
            {
                double tmp;
                if (double.TryParse(Elements[i], out tmp))
                {
                    result += tmp;
                }
            }
            return result;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("dimensions"))
            {
                Dimensions = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("elements"))
            {
                // ImportValue is the handler for the children, with Error_ElementError as the
                // message passed along with it.
                reader.ReadData(ImportValue, NodeName, this.Error_ElementError);
            }
            else
            {
                return false;
            }
            return true;
        }

        private bool ImportValue(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("value"))
            {
                // Appends, so importing into a list that already holds elements adds to them.
                Elements.Add(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                return false;
            }
            return true;
        }
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString("dimensions", Dimensions);

            writer.WriteStartElement("elements");

            foreach (string s in this.Elements)
            {
                writer.WriteElementString("value", s);
            }

            writer.WriteEndElement();
            // The second end tag closes an element opened before this call, so the caller must
            // have one open.
            writer.WriteEndElement();
        }
    }
}
