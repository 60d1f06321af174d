/*
 * Stands in for a record type the reader does not handle: it keeps the type it was read as, skips
 * the record's remaining bytes so the next read begins past them, and draws nothing.
 */
namespace EVRALIX.Draw.EMF
{
    public class EMFUndefinedRecord : EMFRecord
    {
        public override RecordType RecordType { get { return RecordType.Undefined; } }
        public RecordType ShouldBe { get; set; }
        public EMFUndefinedRecord(RecordType type, EMFReader reader, int Length)
        {
            ShouldBe = type;
            // Eight bytes of Length count as already consumed, so nothing is skipped when Length
            // is 8 or less.
            int size = 8;
            if (size < Length)
                reader.ReadBytes(Length - size);
        }

        public override void Render(EMFImage emf)
        {
            ;
        }

        public override string ToString()
        {
            return $"-----Should Be: {ShouldBe}-----";
        }
    }
}
