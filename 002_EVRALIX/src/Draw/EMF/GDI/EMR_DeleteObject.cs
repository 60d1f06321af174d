using SkiaSharp;


    namespace EVRALIX.Draw.EMF.GDI
{
    /// <summary>
    /// Delete and object from the object table.
    /// </summary>
    public class EMR_DeleteObject : EMFRecord
    {
        #region EMFRecord Overrides

        public override RecordType RecordType => RecordType.EMR_DELETEOBJECT;

        #endregion EMRecord Overrides

        #region Properties

        public int ObjectIndex { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Reads an EMR_DELETEOBJECT from the input stream.
        /// </summary>
        /// <remarks>
        /// Obtains the object index from the reader.
        /// </remarks>
        public EMR_DeleteObject(EMFReader reader, int Length)
        {
            // Only the object index is read; removal from the object table happens elsewhere.
            ObjectIndex = reader.ReadInt32();
            // 12 is the 8-byte header plus the index.
            int nLength = 12;
            if (nLength < Length) reader.ReadBytes(Length - nLength);
        } // EMR_DeleteObject

        #endregion Constructors

        #region Public Methods

        public override void Render(EMFImage emf)
        {
            // Not drawing, removing object from the object table
        } // end Render

        public override string ToString()
        {
            return string.Format("Delete Object {0}", ObjectIndex);
        }

        #endregion Public Methods

    } // class EMR_DeleteObject
} // namespace
