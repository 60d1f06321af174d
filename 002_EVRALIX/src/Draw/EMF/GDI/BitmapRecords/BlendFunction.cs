/*
 * Reads four one-byte blend fields in order, and size records those 4 bytes. UseConstantAlpha is
 * true only when the fourth byte is zero.
 */
namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    public class BlendFunction
    {
        public static readonly int size = 4;

        public BlendFunction(EMFReader reader)
        {
            this.BlendOperation = reader.ReadByte();
            this.BlendFlags = reader.ReadByte();
            this.SourceConstantAlpha = reader.ReadByte();
            this.UseConstantAlpha = reader.ReadByte() == 0;
        }

        public byte BlendOperation { get; set; }
        public byte BlendFlags { get; set; }
        public byte SourceConstantAlpha { get; set; }
        public bool UseConstantAlpha { get; set; }


    }
}
