namespace EVRALIX.Project.Forms
{
    /// <summary>
    /// Holds one data type's tally for display; it starts with a count of 0 and Pending status.
    /// </summary>
    public class DatumTypeItem
    {
        /// <summary>Accesses the underlying DatumType object</summary>
        public DatumType DatumType { get; set; }

        /// <summary>Accesses the underlying Count property</summary>
        public int Count { get; set; }

        /// <summary>Accesses the underlying DatumStatus property</summary>
        public DatumStatus Status { get; set; }

        /// <summary>Accesses the flag that indicates that this object is a subtype / valuetype for Text and DateAndTime types.</summary>
        public bool IsSubType { get; private set; }

        /// <summary>Constructor</summary>
        public DatumTypeItem(DatumType datumType, bool isSubType)
        {
            DatumType = datumType;
            Count = 0;
            // New items always start as Pending, before any counting has been done.
            Status = DatumStatus.Pending;
            IsSubType = isSubType;
        }
    }
}
