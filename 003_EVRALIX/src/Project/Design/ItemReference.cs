/*
 * Identifies an Item, an ItemObject or an ItemAspect by a hierarchical text ID and two numeric
 * IDs. It can also hold the resolved object in ReferenceObject. The identifiers come from an
 * object at construction or through UpdateReference, and they are stored through binary Read/Write
 * and XML Import/WriteXml. ReferenceObject is resolved afterwards by SetDesignReferences against a
 * design, and the IsRelative flag selects lookups and comparisons that ignore Hier_Ext_ItemID.
 * Equals, IsObject and IsRelativeObject compare stored identifiers. GetObjectNameWithContext turns
 * the reference into display text and a color.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Design;

public class ItemReference : IDSISerializer, IXmlReader, IXmlReaderPreProcess
{
    /// <summary>
    /// Written as an Int16 before the fields. Read skips it without checking.
    /// </summary>
    private static readonly short FILEVER = 100;
    public ItemReferenceType ItemType       { get; set;}
    public string Hier_Ext_ItemID           { get; set; } = string.Empty;
    /// <summary>
    /// Outside subclasses, these change only through the constructors, UpdateReference, Initialize,
    /// Read and Import.
    /// </summary>
    public int eXpress_ID                   { get; protected set;}
    public int eXpress_Object_ID            { get; protected set;}
    public bool IsRelative                  { get; set; }

    /// <summary>
    /// Puts the object ID in the high 32 bits and the item ID in the low 32. For example, object 2
    /// and item 5 give 0x0000000200000005. The uint casts keep a negative eXpress_ID from
    /// sign-extending into the high half.
    /// </summary>
    public ulong ID => ((ulong)(uint)eXpress_Object_ID << 32) | (uint)eXpress_ID;

    public IReferenceObject? ReferenceObject {get; set; } = null;

    /// <summary>
    /// For an Item, the object ID is 0. For an ItemObject, the item fields come from its ParentItem
    /// (empty or 0 when it has none), plus the object's own eXpressID. Any other object, or null,
    /// leaves the fields at their initial values.
    /// </summary>
    public ItemReference(IReferenceObject? referenceObject, bool isRelative)
    {
        ReferenceObject = referenceObject;
        IsRelative      = isRelative;

        if(referenceObject is Item item)
        {
            ItemType            = ItemReferenceType.Item;
            Hier_Ext_ItemID     = item.Hier_Ext_ID;
            eXpress_ID          = item.eXpressID;
            eXpress_Object_ID   = 0;
        }
        else if (referenceObject is ItemObject itemObject)
        {
            ItemType    = ItemReferenceType.ItemObject;
            Item? tItem = itemObject.ParentItem;
            Hier_Ext_ItemID     = tItem?.Hier_Ext_ID ?? string.Empty;
            eXpress_ID          = tItem?.eXpressID ?? 0;
            eXpress_Object_ID   = itemObject.eXpressID;
        }
        else if(referenceObject is ItemAspect itemAspect)
        {
            ItemType    = ItemReferenceType.ItemAspect;
            // Only the type and eXpress_ID are set, from the aspect's ID. Hier_Ext_ItemID and
            // eXpress_Object_ID keep their earlier values.
            eXpress_ID  = itemAspect.ID;
        }
    }

    /// <summary>
    /// Uses the same mapping as the constructor, but anything unrecognised, including null, resets
    /// the identifiers to Unknown, empty and 0. IsRelative is never changed here.
    /// </summary>
    public void UpdateReference(IReferenceObject? referenceObject)
    {
        ReferenceObject = referenceObject;

        if(referenceObject is Item item)
        {
            ItemType            = ItemReferenceType.Item;
            Hier_Ext_ItemID     = item.Hier_Ext_ID;
            eXpress_ID          = item.eXpressID;
            eXpress_Object_ID   = 0;
        }
        else if (referenceObject is ItemObject itemObject)
        {
            ItemType            = ItemReferenceType.ItemObject;
            Item? tItem         = itemObject.ParentItem;
            Hier_Ext_ItemID     = tItem?.Hier_Ext_ID ?? string.Empty;
            eXpress_ID          = tItem?.eXpressID ?? 0;
            eXpress_Object_ID   = itemObject.eXpressID;
        }
        else if(referenceObject is ItemAspect itemAspect)
        {
            ItemType    = ItemReferenceType.ItemAspect;
            eXpress_ID  = itemAspect.ID;
        }
        else
        {
            ItemType            = ItemReferenceType.Unknown;
            Hier_Ext_ItemID     = string.Empty;
            eXpress_ID          = 0;
            eXpress_Object_ID   = 0;
        }
    }

    public ItemReference()
    {
        Initialize();
    }

    /// <summary>
    /// Resets everything except IsRelative.
    /// </summary>
    public void Initialize()
    {
        ItemType            = ItemReferenceType.Unknown;
        Hier_Ext_ItemID     = string.Empty;
        eXpress_ID          = 0;
        eXpress_Object_ID   = 0;
        ReferenceObject     = null;
    }

    #region Read and Write

    /// <summary>
    /// Reads fields in Write's order. ItemType and ReferenceObject are not stored in the binary
    /// form, so SetDesignReferences must run afterwards to fill them.
    /// </summary>
    public void Read(ProjectReader reader)
    {
        reader.ReadInt16();
        Hier_Ext_ItemID     = reader.ReadString();
        eXpress_ID          = reader.ReadInt32();
        eXpress_Object_ID   = reader.ReadInt32();
        IsRelative          = reader.ReadBoolean();
    }

    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        int bytes = writer.WriteString(Hier_Ext_ItemID);
        writer.Write(eXpress_ID);
        writer.Write(eXpress_Object_ID);
        writer.Write(IsRelative);

        // Adds the 2-byte version, two 4-byte ints and 1 byte for the boolean to the string's own
        // byte count.
        return bytes + 2 + 4 + 4 + 1;
    }
    #endregion

    #region Xml Methods

    /// <summary>
    /// A missing ItemType attribute leaves the current ItemType in place.
    /// </summary>
    public void InitializeReader(MlReader reader)
    {
        string? type = reader.ReadAttributeTextValue("ItemType");
        if (type != null)
            ItemType = ItemReferenceTypeClass.ParseString(type);
    }

    /// <summary>
    /// Element names match WriteXml. Unknown names return false so the caller can deal with them.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("Hier_Ext_ItemID"))
            Hier_Ext_ItemID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("express_ID"))
            eXpress_ID = reader.ReadIntNodeValue(NodeName);
        else if (NodeName.Equals("express_Object_ID"))
            eXpress_Object_ID = reader.ReadIntNodeValue(NodeName);
        else if (NodeName.Equals("IsRelative"))
            IsRelative = reader.ReadBooleanNodeValue(NodeName);
        else return false;

        return true;
    }

    public virtual void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement("ItemReference");
        writer.WriteAttributeString("ItemType", ItemType.ToString());
        writer.WriteElementString("Hier_Ext_ItemID", Hier_Ext_ItemID);
        writer.WriteElementString("express_ID", eXpress_ID.ToString());
        writer.WriteElementString("express_Object_ID", eXpress_Object_ID.ToString());
        writer.WriteElementString("IsRelative", IsRelative.ToString());
        writer.WriteEndElement();
    }

    /// <summary>
    /// Compares only the four stored identifier fields. ItemType and ReferenceObject are ignored,
    /// and other must not be null.
    /// </summary>
    public bool Equals(ItemReference other)
    {
        if (Hier_Ext_ItemID.Equals(other.Hier_Ext_ItemID))
            if(eXpress_ID.Equals(other.eXpress_ID))
                if (eXpress_Object_ID.Equals(other.eXpress_Object_ID))
                    if (IsRelative.Equals(other.IsRelative))
                        return true;
        return false;
    }

    /// <summary>
    /// Use IsRelativeObject for relative checks.
    /// </summary>
    /// <param name="fobject"></param>
    public bool IsObject(FunctionalObject? fobject)
    {
        // Absolute match. An Item needs the same hierarchical ID and item ID. An ItemObject is
        // matched on its parent's two IDs plus its own eXpressID. Any other type returns false.
        if (fobject is Item item)
            return Hier_Ext_ItemID == item.Hier_Ext_ID
                && eXpress_ID == item.eXpressID;

        if(fobject is ItemObject itemObject)
            return Hier_Ext_ItemID == itemObject.ParentItem?.Hier_Ext_ID
                && eXpress_ID == itemObject.ParentItem?.eXpressID
                && eXpress_Object_ID == itemObject.eXpressID;

        return false;
    }

    /// <summary>
    /// Same as IsObject but without the Hier_Ext_ItemID test, so only the numeric IDs must agree.
    /// </summary>
    public bool IsRelativeObject(FunctionalObject? fobject)
    {
        if (fobject is Item item)
            return eXpress_ID == item.eXpressID;

        if (fobject is ItemObject itemObject)
            return eXpress_ID == itemObject.ParentItem?.eXpressID
                && eXpress_Object_ID == itemObject.eXpressID;

        return false;
    }

    #endregion

    #region Copy

    /// <summary>
    /// The copy holds the same ReferenceObject instance as the source.
    /// </summary>
    private ItemReference(ItemReference reference)
    {
        ReferenceObject     = reference.ReferenceObject;
        ItemType            = reference.ItemType;
        Hier_Ext_ItemID     = reference.Hier_Ext_ItemID;
        eXpress_ID          = reference.eXpress_ID;
        eXpress_Object_ID   = reference.eXpress_Object_ID;
        IsRelative          = reference.IsRelative;
    }

    public virtual ItemReference Clone() => new(this);
    #endregion

    #region Specific to GUI toolkit

    /// <summary>
    /// Returns the name of the connected object (with a tree path prefix if not relative)
    /// and the color based on connecting to an active node,
    /// to a deleted or reused node, 
    /// or to a deleted or reused node in the relative case. 
    /// </summary>
    public string GetObjectNameWithContext(bool hasRelatedViews, out System.Drawing.Color foreColor)
    {
        // A relative reference with no related views is shown in red. An eXpress_Object_ID of 0
        // marks an item, as in "Item 5 has no related view."; otherwise it reads "Object 5-3 has
        // no related view.".
        if(!hasRelatedViews && IsRelative)
        {
            foreColor = System.Drawing.Color.Red;
            if (eXpress_Object_ID == 0)
                return $"Item {eXpress_ID} has no related view.";
            else return $"Object {eXpress_ID}-{eXpress_Object_ID} has no related view.";
        }
        else 
        {
            IReferenceObject? tempReferenceObject = ReferenceObject;

            // A relative reference that has views is shown in green with the bare name.
            if(IsRelative)
            {
                foreColor = System.Drawing.Color.Green;
                return tempReferenceObject?.Name ?? "<Unknown Object>";
            }

            // An absolute reference is black and prefixed with context. For an ItemObject the
            // prefix is the parent's context, its name and a colon, so "A/" plus "Pump" plus
            // "Seal" gives "A/Pump:Seal". For an Item it is the trimmed context. Other kinds get
            // no prefix.
            foreColor = System.Drawing.Color.Black;
            string context = string.Empty;
            if (tempReferenceObject is ItemObject tempItemObject)
            {
                string? tempContext = tempItemObject.ParentItem?.Context;
                if ((tempContext != null) && (tempContext.Trim().Length > 0))
                    context = tempContext + tempItemObject.ParentItem?.Name + ":";
            }
            else if (tempReferenceObject is Item tempItem)
                if ((tempItem.Context != null) && (tempItem.Context.Trim().Length > 0))
                    context = tempItem.Context.Trim();
            
            if(tempReferenceObject != null)
            {
                if(context.Length > 0)
                    return context + tempReferenceObject.Name;
                return tempReferenceObject.Name;
            }
            else return "<Unknown Object>";
        }
    }

    // Requires the design so placed here rather then constructor
    public void SetDesignReferences(Collections.SortedIntList statusItemIDs, ProjectData design, ItemAspectCollection itemAspects, int hierID)
    {
        // Resolves through the design: absolute references by their stored IDs, relative ones with
        // hierID.
        if(!IsRelative)
            ReferenceObject = design.FindItemOrObjectByItemReference(this);
        else
            ReferenceObject = design.FindItemOrObjectByRelativeReference(this, hierID);
        
        // If the design has no match, falls back to the aspect with eXpress_ID. ItemType changes
        // only if an aspect is found, so otherwise ItemType is kept and ReferenceObject stays
        // null.
        if(ReferenceObject == null)
        {
            ReferenceObject = itemAspects.Find(eXpress_ID);
            if(ReferenceObject is ItemAspect)
                ItemType = ItemReferenceType.ItemAspect;
        }
        else
        {
            if(ReferenceObject is Item item)
            {
                ItemType = ItemReferenceType.Item;
                statusItemIDs.Add(item.ID);
            }
            else if(ReferenceObject is ItemObject item_object)
            {
                ItemType = ItemReferenceType.ItemObject;
                // Records the owning item's ID. An object without a parent adds 0.
                statusItemIDs.Add(item_object.ParentItem?.ID ?? 0);
            }
        }
    }
    #endregion
}
