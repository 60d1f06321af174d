using System.Text;

namespace EVRALIX.Draw.EMF
{
    using SkiaSharp;
    using System;

    /// <summary>
    /// The file header present at the beginning of EMF files.
    /// </summary>
    public class EMFHeader : EMFRecord
    {
        public override RecordType RecordType => RecordType.EMR_HEADER;

        /// <summary>
        /// Gets or sets the inclusive-inclusive bounds in device units.
        /// </summary>
        public SKRectI Bounds { get; set; }

        /// <summary>
        /// Gets or sets the inclusive-inclusive Picture Frame of the enhanced metafile in .01 millimeter units.
        /// </summary>
        public SKRectI Frame { get; set; }
        /// <summary>
        /// Gets or sets the signature of an enhanced metafile record. 
        /// This field MUST be set to 0x464D4520 (ENHMETA_SIGNATURE).
        /// </summary>
        public FormatSignature Signature { get; set; }

        /// <summary>
        /// Gets or sets the EMF record version.
        /// </summary>
        public uint Version { get; set; }

        /// <summary>
        /// Gets or sets the size of the enhanced metafile, in bytes.
        /// </summary>
        public uint DataSize { get; set; }

        /// <summary>
        /// Gets or sets the number of records in the enhanced metafile.
        /// </summary>
        public int RecordCount { get; set; }

        /// <summary>
        /// Gets or sets the number of handles in the enhanced metafile handle table.
        /// </summary>
        public ushort Handles { get; set; }

        /// <summary>
        /// Gets or sets the number of palette entries in the optional palette defined 
        /// in the EMRI_METAFILE format.
        /// </summary>
        public uint PaletteEntries { get; set; } = 0;

        /// <summary>
        /// Gets or sets the size of the reference device in pixels.
        /// </summary>
        public SKSizeI DevicePixelSize { get; set; }

        /// <summary>
        /// Gets or sets the size of the reference device in millimeters.
        /// </summary>
        public SKSizeI DeviceMillimeters { get; set; }

        public SKSize AdjustedSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the metafile was recorded over an OpenGL device context.
        /// </summary>
        public bool IsOpenGL { get; set; } = false;

        /// <summary>
        /// Gets the size of the reference device in micrometers, if supported.
        /// </summary>
        public SKSizeI DeviceMicrometers { get; set; }

        /// <summary>
        /// Gets or sets an optional description/comments in file
        /// The description string is a sequence of Unicode characters that is terminated by two null characters.
        /// </summary>
        public string Description { get; set; } = String.Empty;


        public EMFHeader(EMFReader reader, int Length)
        {
            this.Bounds = reader.ReadRectangle();
            this.Frame = reader.ReadRectangle();
            this.Signature = (FormatSignature)reader.ReadUInt32();
            this.Version = reader.ReadUInt32();
            this.DataSize = reader.ReadUInt32();
            this.RecordCount = (int)reader.ReadUInt32();
            this.Handles = reader.ReadUInt16();
            reader.ReadUInt16(); // padding
            uint nDescriptionLength = reader.ReadUInt32();
            uint nDescriptionOffset = reader.ReadUInt32();
            this.PaletteEntries = reader.ReadUInt32();
            this.DevicePixelSize = reader.ReadSize();
            this.DeviceMillimeters = reader.ReadSize();


            // Converts the frame from 0.01 mm units into reference-device pixels, e.g. 2000 units
            // on a 1920 px / 320 mm device gives 120 px.
            float adjustX = Frame.Width * 0.01f * DevicePixelSize.Width / DeviceMillimeters.Width;
            float adjustY = Frame.Height * 0.01f * DevicePixelSize.Height / DeviceMillimeters.Height;
            AdjustedSize = new SKSize(adjustX, adjustY);
            // read EMRI_METAFILE extension 1 & 2
            int headerSize = 88;
            uint dataOffset = 88;
            // The description is UTF-16, so 2 bytes per character; the value is kept as a long so
            // a huge count cannot overflow.
            long descriptionBytes = (long)nDescriptionLength * 2L;

            // The description offset is only used as the data start when it lies past the base
            // 88-byte header and the text fits inside the record.
            if (nDescriptionOffset >= dataOffset &&
                (nDescriptionOffset + descriptionBytes) <= Length)
                dataOffset = nDescriptionOffset;

            // Record size 100 or more means extension 1 is present: 12 more bytes, the last being
            // the OpenGL flag.
            if (dataOffset >= 100)
            {
                reader.ReadUInt32(); // padding
                reader.ReadUInt32();
                IsOpenGL = (reader.ReadUInt32() != 0U);
                headerSize += 12;
            }
            else
            {
                IsOpenGL = false;
            }

            // Record size 108 or more means extension 2 is present, with the device size in
            // micrometers; otherwise it is derived from millimeters × 1000.
            if (dataOffset >= 108)
            {
                DeviceMicrometers = reader.ReadSize();
                headerSize += 8;
            }
            else
            {
                DeviceMicrometers = new SKSizeI((int)((uint)DeviceMillimeters.Width * 1000U), (int)((uint)DeviceMillimeters.Height * 1000U));
            }

            // Skips any gap between the fields already read and the description.
            if (headerSize < nDescriptionOffset && nDescriptionOffset <= Length)
            {
                // skip ahead to description begin
                reader.ReadBytes((int)nDescriptionOffset - headerSize);
                headerSize = (int)nDescriptionOffset;
            }

            // The description is only decoded when it ends inside the record length; the decoder
            // writes at most nDescriptionLength characters.
            if (nDescriptionLength > 0 && headerSize + descriptionBytes <= Length)
            {
                // Not in struct... Description is "\0" separated.
                var buf = reader.ReadBytes((int)descriptionBytes);
                char[] cbuf = new char[(int)nDescriptionLength];
                int bytesUsed;
                int charsUsed;
                bool completed;
                var decoder = Encoding.Unicode.GetDecoder();
                decoder.Convert(buf, 0, buf.Length, cbuf, 0, (int)nDescriptionLength, flush: true, out bytesUsed, out charsUsed, out completed);

                this.Description = new string(cbuf);
                // NUL separators and terminators are trimmed only at the ends; inner NULs stay in
                // the string.
                Description = Description.Trim('\0');
                headerSize = headerSize + (int)descriptionBytes;
            }

            // Consumes the rest of the record, so the reader stops exactly at the next record.
            if (headerSize < Length)
            {
                // skip unread rest of header
                reader.ReadBytes(Length - headerSize);

            }
        }

        private void InitExt1()
        {
            this.IsOpenGL = false;
            InitExt2();
        }

        private void InitExt2()
        {
            this.DeviceMicrometers = new SKSizeI((int)((uint)DeviceMillimeters.Width * 1000U), (int)((uint)DeviceMillimeters.Height * 1000U));
        }

        public override void Render(EMFImage emf)
        {
        }
    }
}
