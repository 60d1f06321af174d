/*
 * Reads a signature, an axis count and that many 32-bit axis values. Size totals the bytes
 * consumed, so three axes give 4 + 4 + 12 = 20.
 */
namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    public class DesignVector
    {
        public int Size { get; set; }
        public uint Signature { get; set; }
        public int[] Axis { get; set; }

        public DesignVector(EMFReader reader)
        {
            this.Signature = reader.ReadUInt32();
            uint NumAxis = reader.ReadUInt32();
            this.Axis = new int[NumAxis];
            for (uint Axis = 0; Axis < NumAxis; Axis++)
            {
                this.Axis[Axis] = reader.ReadInt32();
            }

            this.Size = 4 + 4 + ((int)NumAxis * 4);
        }

    }
}
