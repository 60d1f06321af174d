/*
 * Holds one dependency port number and a list of parent port numbers, and moves them to and from
 * the project binary stream. The parent list is built either from a comma-separated string
 * resolved through a SortedIDHashList or from the stream.
 */
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design
{
    public class DepPortID : IDSISerializer
    {
        private static readonly short FILEVER = 100;

        public int DependencyPortID { get; set; }

        public List<int> ParentPortIDs { get; set; }

        public DepPortID(int depPortID, string parentPortIDs, SortedIDHashList hashList)
        {
            DependencyPortID = depPortID;
            // A blank string or a missing hash list gives an empty parent list rather than null.
            // Empty tokens are dropped, so "A,,B" yields two parent IDs, each the integer
            // FindorAddID returns for its text.
            if (!string.IsNullOrWhiteSpace(parentPortIDs) && hashList != null)
            {
                string[] IDs = parentPortIDs.Split([','], StringSplitOptions.RemoveEmptyEntries);
                ParentPortIDs = new List<int>(IDs.Length);
                foreach (string ID in IDs)
                {
                    ParentPortIDs.Add(hashList.FindorAddID(ID));
                }
            }
            else
            {
                ParentPortIDs = [];
            }
        }

        public DepPortID()
        {
            DependencyPortID = 0;
            ParentPortIDs = [];
        }

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); //File Version
            DependencyPortID = reader.ReadInt32();
            int parentCount = reader.ReadInt32();
            // Capacity is grown once for the incoming count; entries are appended to whatever the
            // list already holds.
            if (ParentPortIDs.Capacity < parentCount)
            {
                ParentPortIDs.Capacity = parentCount;
            }

            for (int i = 0; i < parentCount; i++)
            {
                ParentPortIDs.Add(reader.ReadInt32());
            }
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(DependencyPortID);
            writer.Write(ParentPortIDs.Count);
            foreach (int ID in ParentPortIDs)
            {
                writer.Write(ID);
            }

            // This is 2 bytes of version plus 4 each for the port ID and the count, then 4 per
            // parent, so three parents give 22.
            return 8 + (ParentPortIDs.Count * 4) + 2;
        }
    }
}
