using EVRALIX.Collections;

namespace EVRALIX.Serialization
{
    /// <summary>
    /// Reading and writing SortedIntList in the binary project files (a count, then the IDs).
    /// </summary>
    public static class SortedIntListSerialization
    {
        public static SortedIntList ReadSortedIntList(this ProjectReader reader)
        {
            var list = new SortedIntList();
            list.Read(reader);
            return list;
        }

        /// <summary>
        /// Replaces the contents of an existing list.
        /// </summary>
        public static void ReadSortedIntList(this ProjectReader reader, SortedIntList list)
        {
            list.Read(reader);
        }

        /// <summary>
        /// Replaces the contents of an existing list.
        /// </summary>
        public static void ReadToSortedIntList(this ProjectReader reader, SortedIntList list)
        {
            list.Read(reader);
        }

        /// <summary>
        /// A null list is written as an empty one. Returns the byte count.
        /// </summary>
        public static int WriteSortedIntList(this ProjectWriter writer, SortedIntList list)
        {
            return (list ?? new SortedIntList()).Write(writer);
        }
    }
}
