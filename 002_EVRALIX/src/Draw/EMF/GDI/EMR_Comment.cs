/*
 * Parses comment records, classifies them by the identifier that follows the data size, and leaves
 * Render with nothing to draw. Spool and public comments read one more 32-bit identifier. EMF+
 * comments are handed to BitmapRecord.GetRecord, which advances nLength by reference. Any other
 * identifier has its payload copied into PrivateData. In every branch the rest of the record is
 * then skipped by comparing nLength with Length, so the reader ends at the next record.
 */
using System;
using SkiaSharp;

namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Container for the comment type
    /// </summary>
    public class EMR_Comment : EMFRecord
    {
        #region Constants

        // Comment Type Constants.
        public static readonly uint EMR_COMMENT_EMFSPOOL = 0x00000000;
        public static readonly uint EMR_COMMENT_EMFPLUS = 0x2B464D45; //"EMF+";
        public static readonly uint EMR_COMMENT_PUBLIC = 0x43494447;

        #endregion 

        #region Properties

        public override RecordType RecordType => RecordType.EMR_COMMENT;
        public CommentType CommentType { get; set; }
        public EVRALIX.Draw.EMF.GDI.RecordIdentifier RecordIdentifier { get; set; }
        public EVRALIX.Draw.EMF.GDI.BitmapRecords.BitmapRecord BitmapRecord { get; set; }
        public byte[] PrivateData { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Reads an EMR_COMMENT from the input stream.
        /// </summary>
        /// <param name="reader">Binary reader for EMF Stream.</param>
        public EMR_Comment(EMFReader reader, int Length)
        {
            // These defaults stand when a branch does not set the field: only the spool and public
            // cases set RecordIdentifier, and only the private case fills PrivateData.
            PrivateData = null;
            RecordIdentifier = RecordIdentifier.Unspecified;
            uint DataSize = reader.ReadUInt32();
            this.CommentType = EMR_Comment.GetCommentType(reader.ReadUInt32());
            int nLength = 16;  // header plus the DataSize and the CommentType.

            // A zero DataSize reads no payload and marks the comment Private, whatever its
            // identifier was.
            if (DataSize > 0)
            {
                switch (this.CommentType)
                {
                    case CommentType.EMFSpool:
                        // Spool and public comments keep only this identifier; the rest of their
                        // payload is skipped after the switch.
                        RecordIdentifier = (EVRALIX.Draw.EMF.GDI.RecordIdentifier)reader.ReadUInt32();
                        nLength += 4; // 32 bits was read
                        break;
                    case CommentType.EMFPlus:
                        // GetRecord reads the EMF+ data and adds the bytes it consumed to nLength.
                        this.BitmapRecord = EVRALIX.Draw.EMF.GDI.BitmapRecords.BitmapRecord.GetRecord(reader, ref nLength);
                        break;
                    case CommentType.Public:
                        this.RecordIdentifier = (EVRALIX.Draw.EMF.GDI.RecordIdentifier)reader.ReadUInt32();
                        nLength += 4; // 32 bits was read
                        break;
                    default:
                        // Store the PrivateComment
                        // The comment data cannot extend past the end of the record.
                        int dataSize = (int)Math.Min(DataSize, (uint)Math.Max(Length - 12, 4));
                        // The copy is clamped to Length - 12 and is at least 4 bytes long, so
                        // DataSize 100 in a 40-byte record gives 28. The first four bytes hold the
                        // CommentType enum value, low byte first; the raw identifier is not kept.
                        PrivateData = new byte[Math.Max(dataSize, 4)];
                        PrivateData[0] = (byte)(((uint)CommentType) & 0x000000ff);
                        PrivateData[1] = (byte)((((uint)CommentType) & 0x0000ff00) >> 8);
                        PrivateData[2] = (byte)((((uint)CommentType) & 0x00ff0000) >> 16);
                        PrivateData[3] = (byte)((((uint)CommentType) & 0xff000000) >> 24);

                        // Reading goes up to dataSize rounded up to a multiple of 4: 10 gives 12 and
                        // 4 gives 4.
                        int totalDataSize = (dataSize + 3) & ~3;
                        // The loop starts at 4 because those first slots are already filled, and
                        // it reads totalDataSize - 4 bytes. Padding past the end of the array is
                        // read and dropped: with dataSize 10, indices 4 to 11 are read and 4 to 9
                        // are kept.
                        for (int i = 4; i < totalDataSize; i++)
                        {
                            byte value = reader.ReadByte();
                            if (i < PrivateData.Length) PrivateData[i] = value;
                        }

                        nLength += totalDataSize;
                        break;
                }

            }
            else
            {
                CommentType = CommentType.Private;
            }
            
            // Any bytes not counted in nLength are skipped here; if nLength already reaches
            // Length, nothing more is read.
            if(nLength < Length) reader.ReadBytes(Length - nLength);
            
        } // EMR_Comment

        #endregion Constructor

        #region EMFRecord Overides

       /// <summary>
        /// Gets the comment type.
        /// </summary>
        /// <param name="CommentIdentifier">The comment identifier.</param>
        /// <returns>The comment type</returns>
        private static CommentType GetCommentType(uint CommentIdentifier)
        {
            // Each of the three constants maps to its own type; any other value becomes Private.
            if (CommentIdentifier == EMR_Comment.EMR_COMMENT_EMFSPOOL) return EVRALIX.Draw.EMF.GDI.CommentType.EMFSpool;
            if (CommentIdentifier == EMR_Comment.EMR_COMMENT_EMFPLUS) return CommentType.EMFPlus;
            if (CommentIdentifier == EMR_Comment.EMR_COMMENT_PUBLIC) return CommentType.Public;
            return CommentType.Private;
        } // GetCommentType

        /// <summary>
        /// Write Render Code
        /// </summary>
        /// <param name="emf">EMF Stream Object.</param>
        public override void Render(EMFImage emf)
        {
            // No draw, Metedata Object
        } // Render

        public override string ToString()
        {
            // Public comments add the name of their RecordIdentifier, and unlisted identifiers
            // show as Unspecified. Private and unlisted comment types share one text.
            switch (CommentType)
            {
                case CommentType.EMFSpool:
                    return "EMF Spool Comment";
                case CommentType.EMFPlus:
                    return "EMF Plus Comment";
                case CommentType.Public:
                    string _out = "EMF Public Comment of type";
                    switch (this.RecordIdentifier)
                    {
                        case RecordIdentifier.BeginGroup:
                            return _out + " BeginGroup";
                        case RecordIdentifier.EndGroup:
                            return _out + " EndGroup";
                        case RecordIdentifier.MultiFormats:
                            return _out + " MultiFormats";
                        case RecordIdentifier.UnicodeEnd:
                            return _out + " Unicode End";
                        case RecordIdentifier.UnicodeString:
                            return _out + " Unicode String";
                        case RecordIdentifier.WindowsMetaFile:
                            return _out + " Windows MetaFile";
                        default:
                            return _out + " Unspecified";

                    }
                case CommentType.Private:
                default:
                    return "EMF Private Record";
            }
        } // ToString

        #endregion EMFRecord Overides

    } // class EMR_Comment
} // namespace
