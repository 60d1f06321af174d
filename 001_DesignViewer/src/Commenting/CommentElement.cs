/*
 * Identifies the design entity a comment is attached to, as a 64-bit ID plus an ID kind and an
 * entity kind. The typed constructors capture an entity's internal ID and fix the ID kind to Name.
 * InitializeReader and Import fill the same three values from XML attributes and text.
 * WriteeXpressML turns the internal ID into the entity's external identifier by looking it up in
 * the given ProjectData according to the entity kind. WriteXml writes the raw ID unchanged.
 */
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Tests;
using EVRALIX.Xml;
using System.Xml;

namespace DesignViewer.Commenting
{
    public class CommentElement : IXmlReaderPreProcess
    {
        public long ElementID { get; set; }
        public eXpressIDType IdType { get; set; }

        public eXpressCommentEntityType ElementType { get; set; }

        public CommentElement() { }

        /// <summary>
        /// Takes an int, so IDs built here never use the high 32 bits that the DesignObject
        /// constructor can fill.
        /// </summary>
        public CommentElement(int elementID, eXpressIDType idType, eXpressCommentEntityType elementType)
        {
            ElementID = elementID;
            IdType = idType;
            ElementType = elementType;
        }

        /// <summary>
        /// Example: parent ID 3 and item ID 5 give (3 &lt;&lt; 32) | 5 = 12884901893. Casting the
        /// item ID to uint before it is widened keeps a negative ID from sign-extending into the
        /// parent's bits. Every DesignObject is recorded as a Component, whatever its actual kind.
        /// </summary>
        public CommentElement(DesignObject designObject)
        {
            // The parent ID is placed in the high 32 bits and the item's ID in the low 32 bits. With
            // no parent the high bits are 0, so ElementID is just io.ID.
            if(designObject is ItemObject io)
                ElementID = ((long)(io.ParentItemObject?.ID ?? 0) << 32) | (uint)io.ID;
            else
                ElementID = designObject.ID;
            IdType = eXpressIDType.Name;
            ElementType= eXpressCommentEntityType.Component;
        }

        public CommentElement(Test test)
        {
            ElementID = test.ID;
            IdType = eXpressIDType.Name;
            ElementType = eXpressCommentEntityType.Test;
        }

        public CommentElement(DesignComments designComments)
        {
            ElementID = designComments.ID;
            IdType = eXpressIDType.Name;
            ElementType = eXpressCommentEntityType.Design;
        }

        public CommentElement(Port port)
        {
            ElementID = port.ID;
            IdType = eXpressIDType.Name;
            ElementType = eXpressCommentEntityType.Port;
        }

        public CommentElement(Function function)
        {
            ElementID = function.ID;
            IdType = eXpressIDType.Name;
            ElementType = eXpressCommentEntityType.Function;
        }

        public CommentElement(FailureMode failureMode)
        {
            ElementID = failureMode.ID;
            IdType = eXpressIDType.Name;
            ElementType = eXpressCommentEntityType.FailureMode;
        }

        /// <summary>
        /// An IItemObject is also recorded as a Component. Unlike the DesignObject constructor,
        /// this one stores the plain ID with no parent packed in.
        /// </summary>
        public CommentElement(IItemObject iItemObject)
        {
            ElementID = iItemObject.ID;
            IdType = eXpressIDType.Name;
            ElementType = eXpressCommentEntityType.Component;
        }

        public CommentElement(Net net)
        {
            ElementID = net.ID;
            IdType = eXpressIDType.Name;
            ElementType = eXpressCommentEntityType.Net;
        }

        /// <summary>
        /// Reads only the id_type attribute and the element_type or type attribute, and skips any
        /// others. A value that fails to parse leaves the property as it was.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            if (reader.Reader.HasAttributes)
            {
                while (reader.Reader.MoveToNextAttribute())
                {
                    string attributeName = reader.Reader.Name;
                    if (attributeName.Equals("id_type"))
                    {
                        if (eXpressIDTypeClass.TryParseString(reader.Reader.Value, out eXpressIDType value))
                            IdType = value;
                    }
                    else if (attributeName.Equals("element_type") || attributeName.Equals("type"))
                    {
                        // Both attribute names are accepted because the writers choose one or the
                        // other depending on the element name.
                        if (RedlineEntityTypeClass.TryParseString(reader.Reader.Value, out eXpressCommentEntityType value))
                            ElementType = value;
                    }
                }
                // Returns the reader from the last attribute to the element node so the caller can
                // go on to read the element's content.
                reader.Reader.MoveToElement();
            }
        }

        /// <summary>
        /// Parses the current node's value as the ID. Text that is not a whole number, or that
        /// overflows a long, leaves ElementID unchanged. It returns false after calling
        /// MoveToContent.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (long.TryParse(reader.Reader.Value, out long value))
                ElementID = value;

            reader.Reader.MoveToContent();
            return false;
        }

        /// <summary>
        /// Writes the element with its attributes, then writes as text the external ID of the
        /// entity found in design. When the lookup fails, or the kind has no case below, the
        /// element gets its attributes only.
        /// </summary>
        public void WriteeXpressML(XmlWriter writer, string elementName, ProjectData design)
        {
            writer.WriteStartElement(elementName);

            if (IdType != eXpressIDType.Unknown)
                writer.WriteAttributeString("id_type", eXpressIDTypeClass.ToXmlString(IdType));

            if (ElementType != eXpressCommentEntityType.Unknown)
            {
                // Only an element named PrimaryElement gets element_type; every other element name
                // gets type.
                string attribName = (elementName.Equals("PrimaryElement")) ? "element_type" : "type";
                writer.WriteAttributeString(attribName, RedlineEntityTypeClass.ToXmlString(ElementType));
            }

            
            // Each lookup casts ElementID to int. In an unchecked context this keeps only the low
            // 32 bits, so a packed ItemObject ID is looked up by the item's own ID.
            switch (ElementType)
            {
                case eXpressCommentEntityType.Design: // CommentElement.ElementID should be the DesignComments.ID
                    // Resolves in two steps: the comments record supplies an Instance_ID, and the
                    // DesignInstance with that Instance_ID supplies Model_Ext_ID.
                    DesignComments? designComments = design.FindDesignCommentsByID((int)ElementID);
                    if (designComments != null)
                    {
                        DesignInstance? di = design.DesignInstances.Find(di => di.Instance_ID == designComments.Instance_ID);
                        if (di != null)
                            writer.WriteValue(di.Model_Ext_ID);
                    }


                    break;
                case eXpressCommentEntityType.Component: // CommentElement.ElementID should be the Item.ID or ItemObject.ID
                    IItemObject? iObject = design.FindItemOrObjectByID((int)ElementID);

                    // Item and ItemObject are matched as separate types, each writing its own
                    // eXpressID; any other IItemObject implementation writes no value.
                    if (iObject is Item item)
                        writer.WriteValue(item.eXpressID);
                    else if (iObject is ItemObject itemObject)
                        writer.WriteValue(itemObject.eXpressID);
                    break;
                
                case eXpressCommentEntityType.Port: // CommentElement.ElementID should be the Port.ID
                    // The port is reached through its PortReference, and the referenced Port's
                    // Port_Ext_ID is written.
                    PortReference? pr = design.PortReferences.FindByPortID((int)ElementID);
                    if (pr != null)
                        writer.WriteValue(pr.Port.Port_Ext_ID);
                    break;
                case eXpressCommentEntityType.Net: // CommentElement.ElementID should be the Net.ID
                    Net? net = design.Nets.Find((int)ElementID);
                    if (net != null)
                        writer.WriteValue(net.Net_Ext_ID);
                    break;
                case eXpressCommentEntityType.ObjectState: // CommentElement.ElementID should be the ObjectState.ID
                    ObjectState? oState = design.ObjectStates.Find((int)ElementID);
                    // An object state writes its internal ID back, not an external one.
                    if (oState != null)
                        writer.WriteValue(oState.ID);
                    break;
                case eXpressCommentEntityType.FailureMode: // CommentElement.ElementID should be the FailureMode.ID
                    FailureMode? fm = design.FailureModes.Find((int)ElementID);
                    if (fm != null)
                        writer.WriteValue(fm.eXpressID);
                    break;
                case eXpressCommentEntityType.IOFlag: // CommentElement.ElementID should be the IoObject.ID
                    IoObject? ioFlag = design.IoObjects.Find((int)ElementID);
                    if (ioFlag != null)
                        writer.WriteValue(ioFlag.eXpressID);
                    break;
                case eXpressCommentEntityType.Annotation: // CommentElement.ElementID should be the AnnoObject.ID
                    AnnoObject? ao = design.AnnoObjects.Find((int)ElementID);
                    if (ao != null)
                        writer.WriteValue(ao.eXpressID);
                    break;
                case eXpressCommentEntityType.Test: // CommentElement.ElementID should be the Test.ID
                    Test? test = design.Tests.FindTestByID((int)ElementID);
                    // A test writes its procedure's Ext_ID, so a test with no procedure gets no
                    // value.
                    if (test?.Procedure != null)
                        writer.WriteValue(test.Procedure.Ext_ID);
                    break;
                // These kinds, and any value not listed, have no lookup and produce an element
                // with no text.
                case eXpressCommentEntityType.Unknown:
                case eXpressCommentEntityType.Prognosis:
                case eXpressCommentEntityType.Class:
                case eXpressCommentEntityType.Subset:
                case eXpressCommentEntityType.DutyCycleList:
                case eXpressCommentEntityType.OperatingMode:
                case eXpressCommentEntityType.SignalDefinition:
                case eXpressCommentEntityType.FaultTemplate:
                case eXpressCommentEntityType.MaintenancePlan:
                case eXpressCommentEntityType.AttributeDefinition:
                case eXpressCommentEntityType.Symbol:
                default:
                    break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the stored ID without touching any design data. When ElementType is Unknown, both
        /// the ID and the type attribute are left out, leaving at most the id_type attribute.
        /// </summary>
        public void WriteXml(XmlWriter writer, string elementName)
        {
            writer.WriteStartElement(elementName);

            if (IdType != eXpressIDType.Unknown)
                writer.WriteAttributeString("id_type", eXpressIDTypeClass.ToXmlString(IdType));

            if (ElementType != eXpressCommentEntityType.Unknown)
            {
                string attribName = (elementName.Equals("PrimaryElement")) ? "element_type" : "type";
                writer.WriteAttributeString(attribName, RedlineEntityTypeClass.ToXmlString(ElementType));
                writer.WriteValue(ElementID);
            }            

            writer.WriteEndElement();
        }
    }
}
