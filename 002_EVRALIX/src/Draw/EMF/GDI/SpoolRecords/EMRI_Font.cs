/*
 * Abstract base for spool font records, each exposing its record type.
 */
namespace EVRALIX.Draw.EMF.GDI.SpoolRecords
{
    public abstract class EMRI_Font
    {
        public abstract EMRI_RecordType RecordType { get;  }
    }
}
