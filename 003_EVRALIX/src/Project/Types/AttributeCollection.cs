/*
 * Holds a list of Attr entries and reads or writes it in two binary layouts: the standard one
 * through ReadObject/WriteObject and the embedded one through
 * ReadEmbeddedObject/WriteEmbeddedObject. Each layout starts with a version short and an int
 * count. Each read method has to consume the fields in the order its matching write method
 * produced them. The lookup methods scan the list from the start, skip entries whose Template is
 * null, and return the first match or null.
 */
using EVRALIX.Serialization;
using System.Collections.Generic;

namespace EVRALIX.Project.Types
{
    public class AttributeCollection : List<Attr>, IDSISerializer, IDSIEmbeddedSerializer
    {
        public AttributeCollection() { }

        private static readonly short FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            var ver = reader.ReadInt16();
            var count = reader.ReadInt32();
            // Capacity is presized from the stored count. Entries that read back as null are
            // dropped, so Count after reading can be lower than the stored count.
            Capacity = count;
            for (var i = 0; i < count; i++)
            {
                var attr = reader.ReadObject<Attr>();
                if (attr != null)
                    Add(attr);
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            var count = Count;
            writer.Write(count);
            var Bytes = 0;
            for (var i = 0; i < count; i++)
            {
                Bytes += writer.WriteObject(this[i]);
            }
            // The 6 covers the 2-byte version and the 4-byte count. For example, two attributes
            // that WriteObject reports as 10 bytes each give 6 + 20 = 26.
            return 6 + Bytes;
        }

        private static readonly short EmbeddedFILEVER = 100;
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // The embedded layout has the same version-and-count header as Read, so the same count
            // and null-skipping rules apply.
            var ver = reader.ReadInt16();
            var count = reader.ReadInt32();
            Capacity = count;
            for (var i = 0; i < count; i++)
            {
                var attr = reader.ReadEmbeddedObject<Attr>();
                if (attr != null)
                    Add(attr);
            }
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            var count = Count;
            writer.Write(count);
            var Bytes = 0;
            for (var i = 0; i < count; i++)
            {
                Bytes += writer.WriteEmbeddedObject(this[i]);
            }
            // This uses the same 6-byte header accounting as Write, summed over the sizes returned
            // by WriteEmbeddedObject.
            return 6 + Bytes;
        }

        public Attr? FindAttibuteByID(int ID)
        {
            foreach (var attr in this)
            {
                if (attr.Template != null)
                {
                    if (attr.Template.ID.Equals(ID))
                        return attr;
                }
            }
            return null;
        }

        public object? FindAttributeValueByName(string Name)
        {
            // A null, empty or whitespace name returns null at once, without scanning.
            if (string.IsNullOrWhiteSpace(Name)) return null;

            foreach (var attr in this)
            {
                // The name test is an ordinal, case-sensitive string.Equals. A matching attribute
                // whose Value is null also yields null, which cannot be told apart from no match.
                if (attr.Template != null && attr.Template.Name.Equals(Name))
                    return attr.Value?.AttrValue;
            }
            return null;
        }

        public Attr? FindAttibuteByName(string Name)
        {
            if (string.IsNullOrWhiteSpace(Name)) return null;

            foreach (var attr in this)
            {
                if (attr.Template != null && attr.Template.Name.Equals(Name))
                    return attr;
            }
            return null;
        }

        public Attr? FindAttibuteByIDandName(int ID, string Name)
        {
            if (string.IsNullOrWhiteSpace(Name)) return null;

            foreach (var attr in this)
            {
                if (attr.Template != null)
                {
                    // Both the ID and the name must match on the same attribute; matching only one
                    // of them is not enough.
                    if (attr.Template.ID.Equals(ID) && attr.Template.Name.Equals(Name))
                        return attr;
                }
            }
            return null;
        }
    }
}
