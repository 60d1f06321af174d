/*
 * Holds an item ID paired with a status and moves it between binary project streams and XML. Each
 * binary writer emits a version short, the int ID and the status as one byte. The matching readers
 * read and discard the version, then read the ID and the status. XML loading can set the fields
 * from attributes on the element through InitializeReader, or from child nodes through Import.
 */
using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
    public class ItemStatus : IDSISerializer, IXmlReader, IXmlReaderPreProcess, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// Written ahead of the fields by Write; Read consumes this slot without comparing it.
        /// </summary>
        private static readonly short FILEVER = 100;
        private static readonly short EmbeddedFILEVER = 100;

        public int Item_ID { get; set; } = default!;
        public Status Status { get; set; } = default!;

        public ItemStatus()
        {
            Initialize();
        }

        public void Initialize()
        {
            this.Item_ID = 0;
            this.Status = Status.Unknown;
        }

        #region Read

        public void Read(ProjectReader reader)
        {
            // Consumes the version short so the next read lands on the ID.
            _ = reader.ReadInt16();

            this.Item_ID = reader.ReadInt32();
            // Reads must follow the write order exactly: short, int, then byte.
            this.Status = (Status)reader.ReadByte();
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            _ = reader.ReadInt16();

            this.Item_ID = reader.ReadInt32();
            this.Status = (Status)reader.ReadByte();
        }

        #endregion
        #region Write

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(this.Item_ID);
            writer.Write((byte)this.Status);

            // Bytes written: 2 + 4 + 1 = 7.
            return sizeof(short) + sizeof(int) + sizeof(byte);
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            writer.Write(this.Item_ID);
            writer.Write((byte)this.Status);

            return sizeof(short) + sizeof(int) + sizeof(byte);
        }

        #endregion
        #region Xml

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Item_ID"))
            {
                // Node text is resolved through the main loader, not parsed as a number; with no
                // main loader set, Item_ID becomes 0.
                Item_ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("Status"))
            {
                Status = StatusClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                // False tells the caller this node name was not handled here.
                return false;
            }

            return true;
        }

        public void InitializeReader(MlReader reader)
        {
            XmlReader nodeReader = reader.Reader;

            string attrValue = nodeReader.GetAttribute("ID");

            if (!string.IsNullOrWhiteSpace(attrValue))
            {
                // Unlike Import, the attribute is parsed directly; a non-integer value leaves
                // Item_ID unchanged.
                if (int.TryParse(attrValue, out int loadedValue))
                {
                    Item_ID = loadedValue;
                }
            }

            attrValue = nodeReader.GetAttribute("Status");

            // A missing or blank Status attribute keeps the current status.
            if (!string.IsNullOrWhiteSpace(attrValue))
            {
                Status = StatusClass.ParseString(attrValue);
            }
        }

        #endregion
    }
}
