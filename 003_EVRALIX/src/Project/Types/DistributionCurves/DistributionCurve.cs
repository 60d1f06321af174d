/*
 * Abstract base for the distribution kinds. Each kind reports its type and supplies binary
 * read/write and XML output.
 */
using EVRALIX.Serialization;
namespace EVRALIX.Project.Types.DistributionCurves
{
    public abstract class DistributionCurve : IDSISerializer
    {
        public abstract DistributionType type { get; }

        public abstract void Read(ProjectReader reader);

        public abstract int Write(ProjectWriter writer);

        public abstract void WriteXml(System.Xml.XmlWriter writer);
    }

}
