/*
 * Base data for a failure entry: name, context, owning item ID, attributes, distribution, relative
 * failure probability and a link to its parent item or object. It has a versioned binary form, a
 * compact embedded form, XML import through Import and XML export through WriteXml and
 * WriteXmlFields. The plain binary form stores only Item_ID and leaves ParentItemObject null,
 * while the embedded form stores item and object IDs and resolves the parent at once through the
 * ProjectData held as the reader's PrimeContext.
 */
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Design;

public abstract class FailureItem : IParentItemObject, IID, IDSISerializer, IXmlReader, IAttr, IAspectObject, IDSIEmbeddedSerializer
{
    public int ID { get; set; }
    public string Name { get; set; } = string.Empty;                            // Name
    public string Context { get; set; } = string.Empty;                         // Context
    public int Item_ID { get; set; }
    public DiagMLVersion Version { get; set; }                                  // Version
    public AttributeCollection Attributes { get; set; } = new AttributeCollection();                // Attributes
    public Distribution Distribution { get; set; }                              // Distribution
    public List<ItemAspect> Aspects { get; private set; } = new List<ItemAspect>();
    /// <summary>
    /// A zero read from either binary form is replaced with this same default; XML import takes the
    /// value as given.
    /// </summary>
    public double RelativeFailProb { get; set; } = 0.0000001;                   // ProbabilityClass

    public IItemObject? ParentItemObject { get; set; }
    public int eXpressID { get; set; }
    public ProjectTreeNode? TreeNode { get; set; }
    public bool FaultGroupMessage { get; set; }                                 // Indicates that the fault has/is a group fault message
    public string Ext_ID { get; set; } = string.Empty;                          // InternalID

    public FailureItem() : base() { }

    /// <summary>
    /// Version 101 added FaultGroupMessage and 102 added Ext_ID; a version 100 stream leaves both
    /// as they were before the call.
    /// </summary>
    public virtual void Read(ProjectReader reader)
    {
        short fileVersion = reader.ReadInt16();
        ID = reader.ReadInt32();
        Name = reader.ReadString();
        Context = reader.ReadString();
        Item_ID = reader.ReadInt32();
        Version = reader.ReadObject<DiagMLVersion>();
        // Attributes are read into the existing collection instance rather than replaced.
        reader.ReadClassData<AttributeCollection>(Attributes);
        Distribution = reader.ReadObject<Distribution>();
        RelativeFailProb = reader.ReadDouble();
        if (RelativeFailProb == 0) RelativeFailProb = 0.0000001;
        if (fileVersion >= 101) FaultGroupMessage = reader.ReadBoolean();
        if (fileVersion >= 102) Ext_ID = reader.ReadString();

        ParentItemObject = null;                                            // ParentItemObject is set later
    }

    /// <summary>
    /// Reads in the order WriteEmbeddedFormat writes, including Ext_ID before FaultGroupMessage,
    /// the reverse of the plain format. Context, Item_ID, Version and Distribution are not in this
    /// form and keep their current values.
    /// </summary>
    public virtual void ReadEmbeddedFormat(ProjectReader reader)
    {
        short fileVersion = reader.ReadInt16();
        ID = reader.ReadInt32();
        Name = reader.ReadString();

        int iItemID = reader.ReadInt32();
        int iObjectID = reader.ReadInt32();
        // When PrimeContext is not a ProjectData, both IDs are still consumed but ParentItemObject
        // keeps its previous value.
        if (reader.PrimeContext is ProjectData prjData)
        {
            ParentItemObject = prjData.FindItemOrObjectByID(iItemID, iObjectID);
        }

        reader.ReadEmbeddedClassData(Attributes);
        RelativeFailProb = reader.ReadDouble();
        if (RelativeFailProb == 0) RelativeFailProb = 0.0000001;
        Ext_ID = reader.ReadString();
        FaultGroupMessage = reader.ReadBoolean();
    }

    private static readonly short FILEVER = 102;
    private static readonly short EmbeddedFILEVER = 100;

    /// <summary>
    /// Returns the reported string and object sizes plus 19 fixed bytes: the version short, the ID
    /// and Item_ID ints, the double and the bool.
    /// </summary>
    public virtual int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.Write(ID);
        int size = writer.WriteString(Name);
        size += writer.WriteString(Context);
        writer.Write(Item_ID);
        size += writer.WriteObject(Version);
        size += writer.WriteObject(Attributes);
        size += writer.WriteObject(Distribution);
        writer.Write(RelativeFailProb);
        writer.Write(FaultGroupMessage);                                    // FILEVER == 101
        size += writer.WriteString(Ext_ID);                                 // FILEVER == 102

        return size + sizeof(short) + (sizeof(int) * 2) + sizeof(double) + sizeof(bool);
    }

    public virtual int WriteEmbeddedFormat(ProjectWriter writer)
    {
        writer.Write(EmbeddedFILEVER);
        writer.Write(ID);
        int size = writer.WriteString(Name);

        // Write both the item and the object IDs, if available
        if (ParentItemObject is Item parentItem)
        {
            // An Item parent is its own item, so its ID fills both slots; for ID 12 the stream
            // holds 12 and 12.
            writer.Write(parentItem.ID);
            writer.Write(parentItem.ID);
        }
        else if (ParentItemObject is ItemObject parentObj)
        {
            // An object with no parent item writes 0 in the item slot.
            writer.Write(parentObj.ParentItem?.ID ?? 0);
            writer.Write(parentObj.ID);
        }
        else
        {
            // Without a parent link, Item_ID fills both slots, so a later embedded read looks the
            // parent up with those values.
            writer.Write(Item_ID);
            writer.Write(Item_ID);
        }

        size += writer.WriteEmbeddedObject(Attributes);
        writer.Write(RelativeFailProb);
        size += writer.WriteString(Ext_ID);
        writer.Write(FaultGroupMessage);

        // Fixed part is the version short, the ID and the two parent ints, counted as three ints,
        // plus the double and the bool.
        return size + sizeof(short) + (sizeof(int) * 3) + sizeof(double) + sizeof(bool);
    }

    public override string ToString()
    {
        return Name;
    }

    public virtual bool Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("Name")) { Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty; return true; }
        if (NodeName.Equals("Context")) { Context = reader.ReadTextNodeValue(NodeName) ?? string.Empty; return true; }
        // Empty text leaves Item_ID unchanged; other text is resolved through the loader and
        // becomes 0 when no loader exists.
        if (NodeName.Equals("Item_ID"))
        {
            string id = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            if (!string.IsNullOrEmpty(id))
                Item_ID = ProjectLoader.MainLoader?.GetItemID(id) ?? 0;
            return true;
        }
        if (NodeName.Equals("Version")) { Version = reader.ReadClassData<DiagMLVersion>(NodeName); return true; }
        if (NodeName.Equals("Distribution")) { Distribution = reader.ReadClassData<Distribution>(NodeName); return true; }
        if (NodeName.Equals("RelativeFailProb")) { RelativeFailProb = reader.ReadDoubleNodeValue(NodeName); return true; }

        return false;
    }

    /// <summary>
    /// Wraps WriteXmlFields in an element named localName, so overriding WriteXmlFields changes the
    /// element's content.
    /// </summary>
    public void WriteXml(XmlWriter writer, string localName)
    {
        writer.WriteStartElement(localName);
        WriteXmlFields(writer);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Context is omitted when empty, Version when null or without data and Distribution when null,
    /// while Name, Item_ID and RelativeFailProb are always written. XmlConvert formats the
    /// probability independent of culture, giving 1E-07 for the default.
    /// </summary>
    public virtual void WriteXmlFields(XmlWriter writer)
    {
        if (!string.IsNullOrEmpty(Context)) writer.WriteElementString("Context", Context);
        writer.WriteElementString("Name", Name);
        writer.WriteElementString("Item_ID", Item_ID.ToString());
        if ((Version != null) && (Version.HasData)) Version?.WriteXml(writer, "Version", false);
        Distribution?.WriteXml(writer, "Distribution");
        writer.WriteElementString("RelativeFailProb", XmlConvert.ToString(RelativeFailProb));
    }

    public string GetNameWithItemContext()
    {
        // A null ParentItemObject adds nothing to the concatenation, so a failure named Leak
        // yields ":Leak".
        return ParentItemObject?.GetContextName() + ":" + Name;
    }
}
