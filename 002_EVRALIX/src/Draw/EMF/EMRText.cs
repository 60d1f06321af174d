/*
 * Parses the text part of an extended text-output record, keeping BytesRead in step with every
 * byte consumed so the caller knows how far into the record it got. It reads a fixed header, skips
 * forward to the string and then to the spacing array, and drains any remainder up to Length.
 */
namespace EVRALIX.Draw.EMF
{
    using SkiaSharp;
    using System.Text;
    using System.Collections.Generic;

    public class EMRText
    {
        public SKPointI Reference { get; set; }
        public ExtTextOutOptions Options { get; set; }
        public SKRectI Clip { get; set; }
        public string Text { get; set; }
        public List<int> OutputDX { get; set; }

        public EMRText(EMFReader reader, int Length, ref int BytesRead, EncodingType encoding)
        {
            Reference = reader.ReadPointL();
            int charCount = reader.ReadInt32();
            int offString = reader.ReadInt32();
            Options = (ExtTextOutOptions)reader.ReadInt32();
            Clip = reader.ReadRectangle();
            int offDx = reader.ReadInt32();

            // The six fields read above take 40 bytes: point 8, three ints 12, rectangle 16, one
            // int 4.
            BytesRead += 40;

            // Offsets share BytesRead's frame, so any gap before the string is skipped; an offset
            // already behind BytesRead is ignored and the string is read from here.
            if (BytesRead < offString)
            {
                int stringStart = System.Math.Min(offString, Length);
                if (BytesRead < stringStart)
                {
                    reader.ReadBytes(stringStart - BytesRead);
                    BytesRead = stringStart;
                }
            }

            int bytesPerChar = encoding == EncodingType.ASCII ? 1 : 2;
            int maxChars = System.Math.Max(0, Length - BytesRead) / bytesPerChar;
            // The count is clamped to what fits before Length: with 10 bytes left in UTF-16, at
            // most 5 characters are read, and a negative count becomes 0.
            charCount = System.Math.Clamp(charCount, 0, maxChars);

            char[] characters = new char[charCount];

            if (encoding == EncodingType.ASCII)
            {
                Encoding ie = Encoding.GetEncoding(28591);  //28591 - iso-8859-1 -- 1252 windows-1252.
                Text = ie.GetString(reader.ReadBytes(charCount));
                BytesRead += charCount;
            }
            else
            {
                Text = Encoding.Unicode.GetString(reader.ReadBytes(charCount * 2));
                BytesRead += charCount * 2;
            }

            if (offDx > 0 && BytesRead < offDx)
            {
                int dxStart = System.Math.Min(offDx, Length);
                if (BytesRead < dxStart)
                {
                    reader.ReadBytes(dxStart - BytesRead);
                    BytesRead = dxStart;
                }
            }

            OutputDX = new List<int>();
            // Every whole 4-byte value left before Length becomes a spacing entry, whether or not
            // offDx was set.
            while (BytesRead + 4 <= Length)
            {
                OutputDX.Add(reader.ReadInt32());
                BytesRead += 4;
            }
            if (BytesRead < Length)
            {
                reader.ReadBytes(Length - BytesRead);
                BytesRead = Length;
            }
        }
    }
}
