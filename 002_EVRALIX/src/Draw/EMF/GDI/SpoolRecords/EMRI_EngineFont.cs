using EVRALIX.Draw.EMF.GDI.BitmapRecords;
using System;
using System.Collections.Generic;
using System.IO;

namespace EVRALIX.Draw.EMF.GDI.SpoolRecords
{
    /// <summary>
    /// Embedded font data. All the lengths come first, then padding, then each font's bytes in the
    /// same order.
    /// </summary>
    public class EMRI_EngineFont : EMRI_Font
    {
        public override EMRI_RecordType RecordType => EMRI_RecordType.EMRI_ENGINE_FONT_EXT;
        public uint Type1ID { get; set; }
        public byte[][] Fonts { get; set; }

        public EMRI_EngineFont(EMFReader reader) : base()
        {
            // Read in the Type1ID and then the Length of the Fonts Array
            Type1ID = reader.ReadUInt32();
            // Fonts gets one entry per length read, in the order read.
            uint numFonts = reader.ReadUInt32();

            List<uint> FontLengths = new List<uint>();
            uint totalBytes = 0;

            // Read the length for each font and then calculate the total
            // bytes required for all fonts
            for (uint font = 0; font < numFonts; font++)
            {
                uint fontLength = reader.ReadUInt32();
                FontLengths.Add(fontLength);
                totalBytes += fontLength;
            }

            Fonts = new byte[FontLengths.Count][];

            // Each font will need to have the length of a multiple of 8, so
            // calculate the padding and arbitrarily read those bytes
            int padding = (int)((8 - (totalBytes % 8)) % 8);
            if (padding > 0)
            {
                reader.ReadBytes(padding);
            }

            // Read the data for each font and store it in its own 
            // byte array
            for (int font = 0; font < FontLengths.Count; font++)
            {
                Fonts[font] = ReadFontData(reader, FontLengths[font]);
            }
        }

        /// <summary>
        /// Lengths up to the chunk size are read in one call, so the int cast there cannot
        /// overflow.
        /// </summary>
        private static byte[] ReadFontData(EMFReader reader, uint length)
        {
            const int ChunkSize = 81920;
            if (length <= ChunkSize)
            {
                return reader.ReadBytes((int)length);
            }

            using MemoryStream data = new MemoryStream();
            uint remaining = length;
            while (remaining > 0)
            {
                int count = (int)Math.Min(remaining, (uint)ChunkSize);
                byte[] chunk = reader.ReadBytes(count);
                data.Write(chunk, 0, chunk.Length);
                // A short read ends the loop, so the returned array can be shorter than length.
                if (chunk.Length < count)
                {
                    break;
                }
                remaining -= (uint)count;
            }
            return data.ToArray();
        }
    }
}
