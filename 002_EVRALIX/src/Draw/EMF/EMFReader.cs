/*
 * Extends BinaryReader with little-endian readers for EMF record field types, turning them into
 * SkiaSharp points, rectangles, colours, sizes and matrices, plus readers for byte and UTF-16
 * strings. Each array and string reader first checks the requested count against the bytes left in
 * a seekable stream, so a corrupt count raises EndOfStreamException before a large array is
 * allocated. The EMFImage property carries the image being built alongside the reader.
 */
using SkiaSharp;
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace EVRALIX.Draw.EMF
{
    public class EMFReader(Stream InputStream, EMFImage image) : BinaryReader(InputStream)
    {
        public EMFImage EMFImage { get; set; } = image;

        public SKPointI ReadPoint()
        {
            return new SKPointI(ReadInt32(), ReadInt32());
        }

        /// <summary>
        /// The count times element size is widened to long so it cannot overflow. On a non-seekable
        /// stream the count is returned unchecked.
        /// </summary>
        private int CheckCount(int count, int elementSize)
        {
            if (BaseStream.CanSeek && (long)count * elementSize > BaseStream.Length - BaseStream.Position)
            {
                throw new EndOfStreamException();
            }
            return count;
        }

        public SKPointI[] ReadPointArray(int Size)
        {
            SKPointI[] nPoints = new SKPointI[CheckCount(Size, 8)];
            for (int i = 0; i < Size; i++)
            {
                // C# evaluates arguments left to right, so the first int read becomes x; each
                // point takes 8 bytes.
                nPoints[i] = new SKPointI(ReadInt32(), ReadInt32());
            }

            return nPoints;
        }

        public SKPointI ReadPointS()
        {
            return new SKPointI(ReadInt16(), ReadInt16());
        }

        /// <summary>
        /// Each point is two 16-bit values, 4 bytes in all, widened to int coordinates.
        /// </summary>
        public SKPointI[] ReadPointSArray(int Size)
        {
            SKPointI[] nPoints = new SKPointI[CheckCount(Size, 4)];
            for (int i = 0; i < Size; i++)
            {
                nPoints[i] = new SKPointI(ReadInt16(), ReadInt16());
            }

            return nPoints;
        }

        public SKPointI ReadPointL()
        {
            return new SKPointI(ReadInt32(), ReadInt32());
        }

        /// <summary>
        /// Returns Size + 1 points, with StartPoint at index 0; e.g. Size 3 gives 4 points. Only
        /// the points actually read are checked against the stream.
        /// </summary>
        public SKPointI[] ReadPointLArray(SKPointI StartPoint, int Size)
        {
            int nPointsSize = CheckCount(Size, 8) + 1;
            SKPointI[] nPoints = new SKPointI[nPointsSize];
            nPoints[0] = StartPoint;
            for (int i = 1; i < nPointsSize; i++)
            {
                nPoints[i] = new SKPointI(ReadInt32(), ReadInt32());
            }

            return nPoints;
        }

        public SKPointI[] ReadPointLArray(int Size)
        {
            SKPointI[] nPoints = new SKPointI[CheckCount(Size, 8)];
            for (int i = 0; i < Size; i++)
            {
                nPoints[i] = new SKPointI(ReadInt32(), ReadInt32());
            }

            return nPoints;
        }

        /// <summary>
        /// Byte order is red, green, blue, reserved; the reserved byte is discarded and alpha is
        /// set to 255.
        /// </summary>
        public SKColor ReadColorRef()
        {
            byte nRed = ReadByte();
            byte nGreen = ReadByte();
            byte nBlue = ReadByte();
            byte Reserved = ReadByte();
            return new SKColor(nRed, nGreen, nBlue, 255);
        }


        /// <summary>
        /// Byte order is blue, green, red, reserved, the reverse of ReadColorRef; alpha is again
        /// 255.
        /// </summary>
        public SKColor ReadRGBQuad()
        {
            byte nBlue = ReadByte();
            byte nGreen = ReadByte();
            byte nRed = ReadByte();
            byte Reserved = ReadByte();

            return new SKColor(nRed, nGreen, nBlue, 255);

        }

        public SKColor ReadColorBGR()
        {
            byte nBlue = ReadByte();
            byte nGreen = ReadByte();
            byte nRed = ReadByte();
            byte Reserved = ReadByte();

            return new SKColor(nRed, nGreen, nBlue, 255); 
        }

        /// <summary>
        /// The third and fourth ints become SKRectI's right and bottom, so the record stores edges
        /// rather than width and height.
        /// </summary>
        public SKRectI ReadRectangle()
        {
            int nLeft = ReadInt32();
            int nTop = ReadInt32();
            return new SKRectI(nLeft, nTop, ReadInt32(), ReadInt32());
        }


        public char[] ReadByteChars(int Count)
        {
            char[] strRetVal = new char[CheckCount(Count, 1)];
            for (int i = 0; i < Count; i++)
            {
                // Each byte becomes the char with the same code, so values 128 to 255 map to the
                // matching Latin-1 characters.
                strRetVal[i] = Convert.ToChar(ReadByte());
            }
            return strRetVal;
        }

        public string ReadByteString(int Count)
        {
            return new string(ReadByteChars(Count));
        }

        public SKSizeI ReadSize()
        {
            return new SKSizeI(ReadInt32(), ReadInt32());
        }

        public SKMatrix ReadMatrix()
        {
            //Read as Row first
            float n11 = ReadSingle();
            float n12 = ReadSingle();

            float n21 = ReadSingle();
            float n22 = ReadSingle();

            float dx = ReadSingle();
            float dy = ReadSingle();

            // In the row form, x' = n11*x + n21*y + dx and y' = n12*x + n22*y + dy. n21 therefore
            // becomes Skia's SkewX and n12 its SkewY, and the perspective row is set to identity.
            SKMatrix nXForm = new()
            {
                ScaleX = n11,
                SkewX = n21,
                TransX = dx,

                SkewY = n12,
                ScaleY = n22,
                TransY = dy,

                Persp0 = 0.0f,
                Persp1 = 0.0f,
                Persp2 = 1.0f
            };

            return nXForm;
        }

        /// <summary>
        /// Reads CharCount UTF-16 little-endian units and cuts the string at the first NUL, so a
        /// leading NUL gives an empty string. If fewer bytes arrive, the remaining chars stay NUL
        /// and are cut off as well.
        /// </summary>
        public string ReadWChars(int CharCount)
        {
            byte[] bytes = ReadBytes(CheckCount(CharCount, 2) * 2);

            char[] chars = new char[CharCount];
            System.Text.Decoder theDecoder = Encoding.Unicode.GetDecoder();
            theDecoder.Convert(bytes, 0, bytes.Length, chars, 0, CharCount, true, out int bytesUsed, out int charsUsed, out bool completed);
            var retVal = new string(chars);
            int idx = retVal.IndexOf('\0');
            if (idx == 0)
            {
                return String.Empty;
            }

            if (idx > 0)
            {
                return retVal.Substring(0, idx);
            }

            return retVal;
        }
    }
}
