using System;
using EVRALIX.Project.Tests;
using EVRALIX.Xml;

namespace EVRALIX.Project.References
{
    /// <summary>
    /// An older form of document reference, read from workbench files: it names one design object
    /// (by type and IDs) and the document file and page that describe it. After loading, the
    /// workbench turns each resolved one into a DocumentReference with a DesignReference.
    /// </summary>
    public class ObjectReference : IXmlReader, IDisposable
    {
        public ReferenceObject ReferenceType { get; set; } = ReferenceObject.Unspecified;
        public string Hier_Ext_ItemID { get; set; } = string.Empty;
        public int eXpress_ID { get; set; }
        public int eXpress_Object_ID { get; set; }
        public string Name { get; set; } = string.Empty;
        public string PageTopic { get; set; } = string.Empty;
        public string Filename { get; set; } = string.Empty;
        public string DocumentType { get; set; } = string.Empty;
        public bool IsLink { get; set; }

        /// <summary>The test, item, object or design found by SetReferencedObject; null if none.</summary>
        public object ReferencedObject { get; set; }

        /// <summary>
        /// Finds the referenced object in the design: an item or object by its IDs, a test by its
        /// procedure's Ext_ID, or the design itself. Anything else is left unresolved.
        /// </summary>
        public void SetReferencedObject(ProjectData design)
        {
            ReferencedObject = null;
            if (design == null)
                return;
            switch (ReferenceType)
            {
                case ReferenceObject.Item:
                    ReferencedObject = design.FindItemOrObjectByObjectReference(this);
                    break;
                case ReferenceObject.Test:
                    foreach (Test test in design.Tests)
                    {
                        if (test.Procedure?.Ext_ID == eXpress_ID)
                        {
                            ReferencedObject = test;
                            break;
                        }
                    }
                    break;
                case ReferenceObject.Design:
                    ReferencedObject = design;
                    break;
            }
        }

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ReferenceObject")) ReferenceType = Enum.TryParse(reader.ReadTextNodeValue(NodeName), out ReferenceObject type) ? type : ReferenceObject.Unspecified;
            else if (NodeName.Equals("Hier_Ext_ItemID")) Hier_Ext_ItemID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("express_ID")) eXpress_ID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("express_Object_ID")) eXpress_Object_ID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("ReferenceName")) Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("PageTopic") || NodeName.Equals("Page")) PageTopic = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Filename")) Filename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("DocumentType")) DocumentType = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("IsLink")) IsLink = reader.ReadBooleanNodeValue(NodeName);
            else return false;
            return true;
        }

        public void Dispose()
        {
            ReferencedObject = null;
        }
    }
}
