/*
 * Links a numeric group ID and a fault code to a sorted list of suspect numbers. All three are
 * stored in binary as version, ID and fault code, followed by the suspect list.
 */
using System;
using EVRALIX.Serialization;
using EVRALIX.Collections;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    public class DASH_FaultGroup : IDSISerializer
    {
        public int ID
        {
            get;
            set;
        }

        public SortedIntList Suspects
        {
            get;
            set;
        } = new SortedIntList();

        public string FaultCode
        {
            get;
            set;
        } = string.Empty;

        public DASH_FaultGroup()
        {
        }

        public DASH_FaultGroup(int id, string faultCode)
        { 
            ID = id;
            FaultCode = faultCode;
        }

        #region IDSISerializer Members
        private static readonly Int16 FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();

            ID = reader.ReadInt32();
            FaultCode = reader.ReadString();
            // Suspects is filled in place rather than replaced, so reading relies on the list
            // already existing.
            reader.ReadClassData<SortedIntList>(this.Suspects);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            writer.Write(ID);
            // 6 is 2 for the version plus 4 for the Int32 ID.
            return writer.WriteString(FaultCode) + writer.WriteObject(this.Suspects) + 6;
        }
        #endregion
    }
}
