using System.Collections.Generic;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Suspected port connections on one side (upstream or downstream) of a suspect.
    /// </summary>
    public class SuspectedConnectionCollection : List<SuspectedConnection>, IDSISerializer, IDSIEmbeddedSerializer
    {
        static readonly short FILEVER = 100;

        /// <summary>
        /// Orders the connections by the item they belong to.
        /// </summary>
        public void SortByItem()
        {
            Sort((a, b) => a.FG_Item_ID.CompareTo(b.FG_Item_ID));
        }

        /// <summary>
        /// The connections that belong to the given item.
        /// </summary>
        public SuspectedConnectionCollection FindByFaultGroupID(int itemID)
        {
            var found = new SuspectedConnectionCollection();
            found.AddRange(FindAll(c => c.FG_Item_ID == itemID));
            return found;
        }

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); // file version
            reader.ReadList(this);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            return 2 + writer.WriteList(this);
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16(); // embedded version
            reader.ReadEmbeddedList(this);
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            return 2 + writer.WriteEmbeddedList(this);
        }
    }
}
