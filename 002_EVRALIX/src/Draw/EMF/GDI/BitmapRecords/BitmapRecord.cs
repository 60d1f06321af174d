namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{
    /// <summary>
    /// Base for bitmap records. TypeID exposes the BMRType as its numeric value.
    /// </summary>
    public abstract class BitmapRecord
    {
        public abstract BMRType BMRType { get; }
        public int TypeID
        {
            get
            {
                return (int)this.BMRType;
            }
        }

        public abstract void PlayRecord(EMFImage emf);

        /// <summary>
        /// Reads 8 bytes, a type and an id, and adds them to BytesRead. Callers must pass in the
        /// running count.
        /// </summary>
        public static BitmapRecord GetRecord(EMFReader reader, ref int BytesRead)
        {
            BitmapRecord record = null;

            // Bitmap Records all start with a raster operation to indicate
            // how to handle the bitmap if there is already something written
            // to the target. Read this in and see what you get.
            BMRType type = (BMRType)((int)reader.ReadUInt32());

            // Read in the Image ID and not sure what it is, but don't
            // need it since there will be only one image in the file.
            reader.ReadUInt32();
            // Keeps the caller's byte count in step with the two 4-byte reads above.
            BytesRead += 8;

            switch (type)
            {
                case BMRType.BitBlt:
                    break;
                case BMRType.StretchBlt:
                    break;
                case BMRType.MaskBlt:
                    break;
                case BMRType.PlgBlt:
                    break;
                case BMRType.SetDiBitsToDevice:
                    break;
                case BMRType.StretchDiBits:
                    break;
                case BMRType.AlphaBlend:
                    break;
            }

            return record;
        }
    }
}
