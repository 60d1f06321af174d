/*
 * Reads the extended font records, each built by first running the LogFont reader constructor and
 * then reading its own trailing fields. LogFontEx reads three fixed-width name strings.
 * LogFontExDv builds on that and adds a design vector. LogFontPanose reads its names, six 32-bit
 * fields, a Panose block and two padding bytes. Each finally adds a fixed amount to Height.
 */
using System;

namespace EVRALIX.Draw.EMF.GDI.BitmapRecords
{

    public class LogFontEx : LogFont
    {
        public string FullName { get; set; }
        public string Style { get; set; }
        public string Script { get; set; }

        public LogFontEx(EMFReader reader) : 
            base(reader)
        {
            // The three strings are read in stream order with fixed widths of 64, 32 and 32
            // characters.
            FullName = reader.ReadWChars(64);
            Style = reader.ReadWChars(32);
            Script = reader.ReadWChars(32);
            // The base constructor leaves Height at 92, so a LogFontEx ends with 92 + 256 = 348.
            Height += 256;
        }
    }

    public class LogFontExDv : LogFontEx
    {
        public DesignVector DesignVector { get; set; }

        public LogFontExDv(EMFReader reader) :
            base(reader)
        {
            DesignVector = new DesignVector(reader);
            // This adds to the 348 set by LogFontEx. For example, a design vector whose Size is 8
            // gives 356.
            Height += DesignVector.Size;
        }
    }

    public class LogFontPanose : LogFont
    {
        public string FullName { get; set; }
        public string Style { get; set; }
        public int Version { get; set; }
        public int StyleSize { get; set; }
        public int Match { get; set; }
        public int Reserved { get; set; }
        public int VendorID { get; set; }
        public int Culture { get; set; }
        public Panose Panose { get; set; }
        public LogFontPanose(EMFReader reader) :
            base(reader)
        {
            FullName = reader.ReadWChars(64);
            Style = reader.ReadWChars(32);

            Version = reader.ReadInt32();
            StyleSize = reader.ReadInt32();
            Match = reader.ReadInt32();
            Reserved = reader.ReadInt32();
            VendorID = reader.ReadInt32();
            Culture = reader.ReadInt32();
            Panose = new Panose(reader);

            // Skip the padding after the structure.
            reader.ReadBytes(2);

            // Starting from the base value of 92, this gives 320.
            Height += 228;
        }
    }
}
