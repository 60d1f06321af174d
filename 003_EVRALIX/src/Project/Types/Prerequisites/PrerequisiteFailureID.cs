/*
 * Pairs a FailureIDType with an integer ID and stores them in binary: a version short, the type as
 * one byte, and the ID as a 32-bit integer, a fixed 7 bytes in all.
 */
using EVRALIX.Serialization;

namespace EVRALIX.Project.Types.Prerequisites
{
    public class PrerequisiteFailureID : IDSISerializer
    {
        private readonly static short FILEVER = 100;

        public FailureIDType IDType { get; set; }
        public int ID { get; set; }

        public PrerequisiteFailureID()
        {
            this.IDType = FailureIDType.Function;
            this.ID = 0;
        }

        public PrerequisiteFailureID(FailureIDType failureIDType, int ID)
        {
            this.IDType = failureIDType;
            this.ID = ID;
        }

        public virtual void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            // The stored byte is cast straight to the enum, so any byte value converts, named
            // member or not.
            this.IDType = (FailureIDType)reader.ReadByte();
            this.ID = reader.ReadInt32();
        }

        public virtual int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)this.IDType);
            writer.Write(this.ID);
            // 2 for the version, 1 for the type byte, 4 for the ID.
            return(2+1+4);
        }
    }
}
