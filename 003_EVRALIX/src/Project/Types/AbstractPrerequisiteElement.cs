/*
 * Base for prerequisite elements: each subclass reports its PrerequisiteElementType, reads and
 * writes itself through the project's binary reader and writer, and imports and exports itself as
 * XML.
 */
using EVRALIX.Project.Types.Prerequisites;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Types
{
   public abstract class AbstractPrerequisiteElement : IDSISerializer, IXmlReader
   {
      abstract public PrerequisiteElementType ElementType { get; }
      abstract public void Read(ProjectReader reader);
      abstract public int Write(ProjectWriter writer);
      abstract public bool Import(MlReader reader, string NodeName);
      abstract public void WriteXml(XmlWriter writer, string localName);
   }
}
