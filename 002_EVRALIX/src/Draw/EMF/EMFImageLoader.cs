/*
 * Rebuilds bitmaps embedded in EMF records as an in-memory BMP file and decodes them with
 * SkiaSharp. The record-level GetImage skips to the header offset and reads the header size. A
 * header that is not 40 bytes goes to GetPackedImage, which copies header, palette and pixels as
 * one block. A 40-byte info header is parsed and passed to the lower GetImage, which reads
 * palette, gap and pixels. Both builders put a BMP file header in front, decode the result and
 * return a copy, while the caller's ref byte counter is advanced past what was consumed.
 */
using SkiaSharp;
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace EVRALIX.Draw.EMF
{
    public class EMFImageLoader
    {

        /// <summary>
        /// Sequential layout with Pack 2 matches the 40-byte header: nine ints and two shorts give
        /// 36 + 4 = 40 bytes, so RawSerializeInto can write it straight into the BMP buffer; the
        /// static size field is not marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public class BitmapInfoHeader
        {
            public static int size = 40;
            public BitmapInfoHeader(int biSize, int biWidth, int biHeight, short biPlanes, short biBitCount, int biCompression, int biSizeImage, int biXPelsPerMeter, int biYPelsPerMeter, int biClrUsed, int biClrImportant)
            {
                this.biSize = biSize;
                this.biWidth = biWidth;
                this.biHeight = biHeight;
                this.biPlanes = biPlanes;
                this.biBitCount = biBitCount;
                this.biCompression = biCompression;
                this.biSizeImage = biSizeImage;
                this.biXPelsPerMeter = biXPelsPerMeter;
                this.biYPelsPerMeter = biYPelsPerMeter;
                this.biClrUsed = biClrUsed;
                this.biClrImportant = biClrImportant;

            }
            /// <summary>
            /// For callers that have already consumed the four size bytes: it reads only the
            /// remaining 36 bytes and takes biSize from the argument.
            /// </summary>
            public BitmapInfoHeader(EMFReader reader, int biSize)
            {
                this.biSize = biSize;
                biWidth = reader.ReadInt32();
                biHeight = reader.ReadInt32();
                biPlanes = reader.ReadInt16();
                biBitCount = reader.ReadInt16();

                biCompression = reader.ReadInt32();
                biSizeImage = reader.ReadInt32();
                if (biSizeImage == 0)
                {
                    // When the header leaves the image size as zero, it is computed from the row
                    // stride, rounded up to 4 bytes per row; e.g. width 10 at 24 bits gives 240
                    // bits, rounded to 256, which is 32 bytes per row, times the unsigned biHeight.
                    biSizeImage = (((biWidth * biBitCount) + 31) & ~31) >> 3;
                    biSizeImage *= Math.Abs(biHeight);
                }
                biXPelsPerMeter = reader.ReadInt32();
                biYPelsPerMeter = reader.ReadInt32();

                biClrUsed = reader.ReadInt32();
                biClrImportant = reader.ReadInt32();
            }

            /// <summary>
            /// Reads all 40 bytes, including the leading size field, from the current position.
            /// </summary>
            public BitmapInfoHeader(EMFReader reader)
            {
                biSize = reader.ReadInt32();
                biWidth = reader.ReadInt32();
                biHeight = reader.ReadInt32();
                biPlanes = reader.ReadInt16();
                biBitCount = reader.ReadInt16();

                biCompression = reader.ReadInt32();
                biSizeImage = reader.ReadInt32();
                if (biSizeImage == 0)
                {
                    biSizeImage = (((biWidth * biBitCount) + 31) & ~31) >> 3;
                    biSizeImage *= biHeight;
                }
                biXPelsPerMeter = reader.ReadInt32();
                biYPelsPerMeter = reader.ReadInt32();

                biClrUsed = reader.ReadInt32();
                biClrImportant = reader.ReadInt32();
            }
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int biClrImportant;

            /// <summary>
            /// The copy is a separate object, so changing a field on it, such as biClrUsed, leaves
            /// this header untouched.
            /// </summary>
            public BitmapInfoHeader Clone()
            {
                return new BitmapInfoHeader(biSize,
                   biWidth, biHeight,
                   biPlanes, biBitCount,
                   biCompression, biSizeImage,
                   biXPelsPerMeter, biYPelsPerMeter,
                   biClrUsed, biClrImportant);
            }

        }

        /// <summary>
        /// Twelve-byte header with 16-bit width and height; its size constant identifies this
        /// header form in PackedPaletteSize, and the reader constructor reads the 8 bytes that
        /// follow the size field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct BitmapCoreHeader
        {
            public static readonly int size = 12;
            public BitmapCoreHeader(int biSize, short biWidth, short biHeight, short biPlanes, short biBitCount)
            {
                this.biSize = biSize;
                this.biWidth = biWidth;
                this.biHeight = biHeight;
                this.biPlanes = biPlanes;
                this.biBitCount = biBitCount;
            }
            public BitmapCoreHeader(EMFReader reader, int biSize)
            {
                this.biSize = biSize;
                biWidth = reader.ReadInt16();
                biHeight = reader.ReadInt16();
                biPlanes = reader.ReadInt16();
                biBitCount = reader.ReadInt16();
            }
            public int biSize;
            public short biWidth;
            public short biHeight;
            public short biPlanes;
            public short biBitCount;
        }

        /// <summary>
        /// BytesRead counts bytes of the record already consumed and bitLength is the record
        /// length, so offbmi and offbits are compared in the same record-relative terms; once the
        /// counter reaches bitLength, null is returned without reading further.
        /// </summary>
        public static SKBitmap GetImage(EMFReader reader, int offbmi, int cbbmi, int offbits, int cbbits, int bitLength, ref int BytesRead)
        {
            if (bitLength <= BytesRead)
            {
                return null;
            }

            // Skips the bytes before the header offset so the next read is the header's size
            // field.
            if (BytesRead < offbmi)
            {
                reader.ReadBytes(offbmi - BytesRead);
                BytesRead = offbmi;
            }

            SKBitmap retVal;
            int bmiHeaderSize = reader.ReadInt32();
            if (bitLength <= BytesRead)
            {
                return null;
            }

            // A header size other than 40 is handled as a packed block; cbbmi + cbbits includes
            // the 4 size bytes just read, so adding it leaves BytesRead at the end of the pixel
            // data.
            if (bmiHeaderSize != BitmapInfoHeader.size)
            {
                retVal = GetPackedImage(reader, bmiHeaderSize, cbbmi + cbbits);
                BytesRead += cbbmi + cbbits;
                return retVal;
            }

            var bmi = new BitmapInfoHeader(reader, bmiHeaderSize);
            // Adding the full 40 covers both the size field read above and the 36 bytes the
            // constructor reads.
            BytesRead += BitmapInfoHeader.size;
            if (bmi.biClrUsed != 0)
            {
                // Padding between the palette end and offbits is passed in as ColorSize, so it is
                // read after the palette and before the pixels.
                int n = 0;
                // Example: the header ends at BytesRead 116 and biClrUsed is 2, an 8-byte palette,
                // so the palette ends at 124; with offbits 128, n is 4 and those 4 bytes are read
                // as the gap.
                if ((BytesRead + (bmi.biClrUsed * 4)) < offbits)
                {
                    n = offbits - (BytesRead + (bmi.biClrUsed * 4));
                }
                retVal = GetImage(reader, bmi, n);

                BytesRead += (bmi.biClrUsed * 4 + bmi.biSizeImage + n);
            }
            else
            {
                // With biClrUsed zero, the whole span from the header end to offbits is passed as
                // ColorSize; at 8 bits with a 1024-byte span, the data read is 1024 + biSizeImage,
                // biClrUsed becomes 256 and the palette fills those 1024 bytes exactly, leaving no
                // gap.
                retVal = GetImage(reader, bmi, (offbits - (BytesRead + (bmi.biClrUsed * 4))));
                // The biClrUsed terms cancel, so although the lower GetImage may have changed
                // bmi.biClrUsed, the counter ends at offbits + biSizeImage.
                BytesRead += (bmi.biClrUsed * 4 + bmi.biSizeImage + (offbits - (BytesRead + (bmi.biClrUsed * 4))));
            }

            return retVal;
        }

        /// <summary>
        /// Pack 1 lays out the two type chars, size, two reserved shorts and pixel offset with no
        /// padding; its marshaled size is the offset at which the DIB header starts in the built
        /// buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct BitmapFileHeader
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public char[] Type;
            public int Size;
            public short reserved1;
            public short reserved2;
            public int OffBits;
        }

        /// <summary>
        /// Reads palette, gap and pixels as one block of biClrUsed * 4 + biSizeImage + ColorSize
        /// bytes, then assembles file header, serialized bmi and that block for SKBitmap.Decode;
        /// computing in long keeps a large product from wrapping before the range checks.
        /// </summary>
        public static SKBitmap GetImage(EMFReader reader, BitmapInfoHeader bmi, int ColorSize)
        {
            long dataLength = (long)bmi.biClrUsed * 4 + bmi.biSizeImage + ColorSize;
            if (dataLength < 0 || !FitsInStream(reader, dataLength))
            {
                return null;
            }
            byte[] datas = reader.ReadBytes((int)dataLength);

            BitmapFileHeader bmHeader = new BitmapFileHeader();
            // A zero colour count below 16 bits per pixel means a full palette of 2 to the bit
            // count entries, e.g. 256 for 8 bits; this happens after the read, and the changed
            // value is what gets serialized into the header.
            if (bmi.biClrUsed == 0 && bmi.biBitCount < 16)
            {
                bmi.biClrUsed = 1 << bmi.biBitCount;
            }
            int sizeOfBmHeader = System.Runtime.InteropServices.Marshal.SizeOf(typeof(BitmapFileHeader));
            if (bmi.biClrUsed < 0 || bmi.biSize < 0)
            {
                return null;
            }
            // Bytes read beyond the palette and pixels, such as padding before the pixels, stay
            // between them.
            long gapSize = Math.Max(0L, datas.Length - ((long)bmi.biClrUsed * 4 + bmi.biSizeImage));
            // The buffer holds file header, DIB header, palette, gap and pixels; the second test
            // makes sure all of datas fits after the two headers. When datas is shorter than the
            // defaulted palette plus pixels, the gap is zero and the unfilled tail of the buffer
            // stays zero.
            long bufferLength = (long)sizeOfBmHeader + bmi.biSize + (long)bmi.biClrUsed * 4 + gapSize + bmi.biSizeImage;
            if (bufferLength > int.MaxValue || (long)sizeOfBmHeader + bmi.biSize + datas.Length > bufferLength)
            {
                return null;
            }
            int sizeOfBmi = bmi.biSize + bmi.biClrUsed * 4 + (int)gapSize + bmi.biSizeImage;

            bmHeader.Type = new char[2];
            bmHeader.Type[0] = 'B';
            bmHeader.Type[1] = 'M';
            bmHeader.Size = sizeOfBmHeader + sizeOfBmi;
            // Pointing past the gap makes the decoder skip padding that sits before the pixels.
            bmHeader.OffBits = sizeOfBmHeader + bmi.biSize + bmi.biClrUsed * 4 + (int)gapSize;

            byte[] buffer = new byte[bmHeader.Size];
            // The file header goes at offset 0 and datas right after the DIB header; the regions
            // do not overlap, so the order of these writes does not matter.
            RawSerializeInto(bmHeader, buffer);

            Array.Copy(datas, 0, buffer, sizeOfBmHeader + bmi.biSize, datas.Length);

            // bmi is marshaled into a biSize-byte array, which RawSerializeInto rejects if it is
            // smaller than the 40 marshaled bytes, then copied in between the file header and the
            // data.
            byte[] bmiBytes = new byte[bmi.biSize];
            RawSerializeInto(bmi, bmiBytes);
            for (int i = 0; i < bmi.biSize; i++)
            {
                buffer[sizeOfBmHeader + i] = bmiBytes[i];
            }

            MemoryStream ms = new MemoryStream(buffer);
            // The using declaration disposes the decoded bitmap when the method returns, so a copy
            // is returned instead.
            using var tempBitmap = SKBitmap.Decode(ms);
            if (tempBitmap == null)
            {
                return null;
            }
            var retVal = tempBitmap.Copy();
            ms.Close();
            ms.Dispose();

            return retVal;
        }

        /// <summary>
        /// Here byteCount is the total length of header, palette and pixels; the 4 size bytes
        /// already read are put back in front so the whole block is copied intact.
        /// </summary>
        public static SKBitmap GetPackedImage(EMFReader reader, int biSize, int byteCount)
        {
            // Rejects counts too small to hold the size field, counts whose sum with the file
            // header size would overflow int, and counts larger than what remains of a seekable
            // stream after the 4 bytes already read.
            if (byteCount < 4 || byteCount > int.MaxValue - Marshal.SizeOf(typeof(BitmapFileHeader)) || !FitsInStream(reader, byteCount - 4L))
            {
                return null;
            }
            byte[] datas = new byte[byteCount];
            // The size field is restored little-endian, the byte order ReadInt32 read it in; e.g.
            // 12 becomes 0C 00 00 00.
            datas[3] = (byte)((biSize & 0xff000000) >> 24);
            datas[2] = (byte)((biSize & 0x00ff0000) >> 16);
            datas[1] = (byte)((biSize & 0x0000ff00) >> 8);
            datas[0] = (byte)((biSize & 0x000000ff));
            for (int i = 4; i < byteCount; i++)
            {
                datas[i] = reader.ReadByte();
            }
            BitmapFileHeader bmHeader = new BitmapFileHeader();
            int sizeOfBmHeader = System.Runtime.InteropServices.Marshal.SizeOf(typeof(BitmapFileHeader));

            bmHeader.Type = new char[2];
            bmHeader.Type[0] = 'B';
            bmHeader.Type[1] = 'M';
            bmHeader.Size = sizeOfBmHeader + byteCount;
            // Pixel offset lands after the header and any colour table that follows it.
            bmHeader.OffBits = sizeOfBmHeader + biSize + PackedPaletteSize(datas, biSize);

            byte[] buffer = new byte[bmHeader.Size];
            RawSerializeInto(bmHeader, buffer);

            // The block starts with the DIB header itself, so unlike the other GetImage no header
            // is serialized here.
            Array.Copy(datas, 0, buffer, sizeOfBmHeader, datas.Length);

            MemoryStream ms = new MemoryStream(buffer);
            using var tempBitmap = SKBitmap.Decode(ms);
            if (tempBitmap == null)
            {
                return null;
            }
            // Copied for the same reason as in GetImage: tempBitmap is disposed when the method
            // returns.
            var retVal = tempBitmap.Copy();
            ms.Close();
            return retVal;
        }

        /// <summary>
        /// Returns the byte length of the colour table that follows a packed header of the given size.
        /// </summary>
        private static int PackedPaletteSize(byte[] datas, int biSize)
        {
            // Core header: the bit count is at byte 10, after the 4-byte size and the 2-byte
            // width, height and planes. At up to 8 bits the palette holds 3-byte entries, e.g. 8
            // bits gives 256 * 3 = 768 bytes.
            if (biSize == BitmapCoreHeader.size && datas.Length >= 12)
            {
                int coreBitCount = datas[10] | (datas[11] << 8);
                return (coreBitCount >= 1 && coreBitCount <= 8) ? (1 << coreBitCount) * 3 : 0;
            }
            // Headers of 36 bytes or more hold the bit count at byte 14 and the colour count at
            // byte 32, both little-endian. A zero count at up to 8 bits means 2 to the bit count
            // entries of 4 bytes, e.g. 4 bits gives 64; other header sizes get no palette.
            if (biSize >= 36 && datas.Length >= 36)
            {
                int infoBitCount = datas[14] | (datas[15] << 8);
                int clrUsed = datas[32] | (datas[33] << 8) | (datas[34] << 16) | (datas[35] << 24);
                if (clrUsed == 0 && infoBitCount >= 1 && infoBitCount <= 8)
                {
                    clrUsed = 1 << infoBitCount;
                }
                return clrUsed * 4;
            }
            return 0;
        }

        /// <summary>
        /// A non-seekable stream cannot report its length, so it always passes; otherwise count
        /// must not exceed the bytes left after the current position.
        /// </summary>
        private static bool FitsInStream(EMFReader reader, long count)
        {
            Stream stream = reader.BaseStream;
            return !stream.CanSeek || count <= stream.Length - stream.Position;
        }

        private static void RawSerializeInto(object anything, byte[] datas)
        {
            int rawsize = Marshal.SizeOf(anything);
            if (rawsize > datas.Length)
            {
                throw new ArgumentException("buffer too small", "datas");
            }
            // The array is pinned so StructureToPtr writes at a fixed address; false skips freeing
            // old contents, which a new array does not have.
            GCHandle handle = GCHandle.Alloc(datas, GCHandleType.Pinned);
            IntPtr buffer = handle.AddrOfPinnedObject();
            Marshal.StructureToPtr(anything, buffer, false);
            handle.Free();
            return;
        }
    }
}
