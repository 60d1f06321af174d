/*
 * A variant of ItemReference that writes its XML under the element name ItemAspectReference. It
 * writes the same ItemType attribute and child elements as the base. Its private copy constructor
 * backs Clone, so a copy keeps this subtype.
 */
namespace EVRALIX.Project.Design;

public class ItemAspectReference : ItemReference
{
    public ItemAspectReference(){}

    public ItemAspectReference(IReferenceObject referenceObject, bool isRelative):base(referenceObject, isRelative){}

    /// <summary>
    /// The child element names match the ones the base Import recognises, so only the wrapping
    /// element name tells the two kinds apart.
    /// </summary>
    public override void WriteXml(System.Xml.XmlWriter writer)
    {
        writer.WriteStartElement("ItemAspectReference");
        writer.WriteAttributeString("ItemType", base.ItemType.ToString());
        writer.WriteElementString("Hier_Ext_ItemID", Hier_Ext_ItemID);
        writer.WriteElementString("express_ID", eXpress_ID.ToString());
        writer.WriteElementString("express_Object_ID", eXpress_Object_ID.ToString());
        writer.WriteElementString("IsRelative", base.IsRelative.ToString());
        writer.WriteEndElement();
    }

    /// <summary>
    /// The copy holds the same ReferenceObject instance as the source. ItemType is not among the
    /// values assigned here.
    /// </summary>
    private ItemAspectReference(ItemAspectReference reference)
    {
        ReferenceObject	    = reference.ReferenceObject;
        Hier_Ext_ItemID		= reference.Hier_Ext_ItemID;
        eXpress_ID		    = reference.eXpress_ID;
        eXpress_Object_ID	= reference.eXpress_Object_ID;
        IsRelative          = reference.IsRelative;
    }

    public override ItemReference Clone() => new ItemAspectReference(this);
}
