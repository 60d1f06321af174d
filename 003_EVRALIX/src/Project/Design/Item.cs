/*
 * Models a design item that reports itself as an assembly or a component. It carries attributes, a
 * failure distribution, failure rates, function and failure-mode lists, scripts and a collection
 * of object instances. It persists these in two versioned binary formats and in XML, and each
 * binary reader consumes fields in exactly the order its writer produced them, after the base
 * object's data. After binary Read, and after XML import through ReaderPostProcessing, the item
 * makes sure its object collection holds at least one entry, wrapping itself when none were
 * loaded. It then points its ports and objects back at itself. Import also splits the external ID
 * into a hierarchy part and a numeric part, which IsSame compares.
 */
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Info;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace EVRALIX.Project.Design;

#region Item

public sealed class Item : FunctionalObject, IID, IXmlReader, IReferenceObject, IScriptedObject, IXmlReaderPostProcessing, IAspectObject, IItemObject, IInfoObject, IAttr
{
    #region File Version

    private static readonly short FILEVER = 103;

    private static readonly short EmbeddedFILEVER = 102;

    #endregion 

    #region Attributes

    /// Gets/Sets the attribute collection
    public AttributeCollection Attributes { get; set; } = new AttributeCollection();

    /// Gets/Sets the distribution type
    public Distribution? Distribution { get; set; }

    /// Returns/Sets the failure rate of the item
    public double FailureRate { get; set; }

    /// Returns/Sets the relative failure contribution (probability) of the item
    public double RelativeFailProb { get; set; }

    /// <summary>
    /// Decided on each access from IsAssembly rather than stored.
    /// </summary>
    public override ObjectType ObjectType => IsAssembly ? ObjectType.Assembly : ObjectType.Component;

    public ProjectTreeNode? TreeNode { get; set; }

    /// <summary>
    /// Gets the collection of object instances associated with the item
    /// </summary>
    public ItemObjectCollection Objects { get; set; } = new ItemObjectCollection();



    public RepairItemVisibility RepairItemVisibility { get; set; }

    /// <summary>
    /// When MultiLine_Name is blank, yields Name only if the item has more than one object.
    /// Otherwise the non-empty lines of MultiLine_Name are trimmed and joined with single spaces,
    /// and Name is returned only when it differs from that joined text. For lines Main and Pump
    /// with Name "Main Pump", the joined text equals Name, so the result is empty. With Name
    /// "P-101" the result is "P-101".
    /// </summary>
    public string ItemReference
    {
        get
        {
            if (string.IsNullOrWhiteSpace(MultiLine_Name))
            {
                if (Objects.Count > 1)
                    return Name;
                return string.Empty;
            }
            // Splitting on both '\r' and '\n' and removing empty entries treats CRLF, LF and blank
            // lines alike.
            var lines = MultiLine_Name.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries);
            StringBuilder sb = new();
            foreach (var line in lines)
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                sb.Append(line.Trim());
            }

            if (sb.ToString() == Name)
                return string.Empty;
            return Name;
        }
    }

    public string Item_Ext_ID { get; set; } = string.Empty;

    public string Hier_Ext_ID { get; set; } = string.Empty;

    /// Gets/Sets the function collection
    public SortedIIDList<Function> Functions { get; set; } = new SortedIIDList<Function>();

    /// Gets/Sets the failure mode collection
    public SortedIIDList<FailureMode> FailureModes { get; set; } = new SortedIIDList<FailureMode>();

    /// Gets/Sets the ObjectScript reference list
    public ScriptedObjectObjectScriptCollection Scripts { get; private set; } = new ScriptedObjectObjectScriptCollection();

    public string Context { get; set; } = string.Empty;

    /// gets/sets the global ID of the item
    public string GlobalID { get; set; } = string.Empty;

    #endregion

    #region Parsing 

    public Item() : base()
    {

    }



    #region IDSISerializer Members

    /// <summary>
    /// Field order must mirror Write exactly: base data, version, hierarchy ID, context,
    /// attributes, distribution, the two rates, the object collection, and then the version-gated
    /// fields.
    /// </summary>
    public override void Read(ProjectReader reader)
    {
        base.Read(reader);

        #region Read in file version

        short FileVersion = reader.ReadInt16();
        #endregion

        Hier_Ext_ID = reader.ReadString();
        Context = reader.ReadString();

        reader.ReadClassData(Attributes);
        Distribution = reader.ReadObject<Distribution>();
        FailureRate = reader.ReadDouble();
        RelativeFailProb = reader.ReadDouble();


        Objects.Read(reader);
        // An item with no stored objects gets itself wrapped as its only object, so Objects is not
        // left empty after a read. Otherwise each loaded object is pointed at this item.
        if (Objects.Count == 0)
        {
            Objects.AddItemAsItemObject(this);
        }
        else
        {
            int Index = Objects.Count;
            while (--Index >= 0)
            {
                Objects[Index].ParentItemObject = this;
            }
        }


        // Version 101 added the repair visibility byte, 102 the global ID, and 103 the external
        // and instance IDs. Older files leave those properties as they were.
        if (FileVersion >= 101)
        {
            RepairItemVisibility = (RepairItemVisibility)reader.ReadByte();
        }

        if (FileVersion >= 102)
        {
            GlobalID = reader.ReadString();
        }

        if (FileVersion >= 103)
        {
            Item_Ext_ID = reader.ReadString();  // a short string
            Instance_ID = reader.ReadString();
        }


        // Runs after the objects are loaded and any self-wrapping object is added, so all of them,
        // plus every port, get this item as parent.
        SetParents();
    }

    public override int Write(ProjectWriter writer)
    {
        int len = base.Write(writer);

        #region Write in file version
        writer.Write(FILEVER);
        #endregion

        len += writer.WriteString(Hier_Ext_ID);


        len += writer.WriteString(Context);
        len += writer.WriteObject(Attributes);
        len += writer.WriteObject(Distribution);
        writer.Write(FailureRate);
        writer.Write(RelativeFailProb);

        len += this.Objects.Write(writer);

        // Only a single byte is stored, matching the ReadByte and cast in Read.
        writer.Write((byte)RepairItemVisibility);

        len += writer.WriteString(GlobalID);

        len += writer.WriteString(Item_Ext_ID);
        len += writer.WriteString(Instance_ID);

        // The 2 counts the version short and the 16 counts the two doubles (8 bytes each);
        // writer.Write reports neither.
        return (2 + 16 + len);
    }


    #endregion


    /// <summary>
    /// The embedded layout omits Context, Distribution and the repair visibility byte, and its
    /// version numbering differs: 101 adds the global ID, and 102 adds the external and instance
    /// IDs.
    /// </summary>
    public override void ReadEmbeddedFormat(ProjectReader reader)
    {
        base.ReadEmbeddedFormat(reader);

        #region Read in file version

        short FileVersion = reader.ReadInt16();
        #endregion

        Hier_Ext_ID = reader.ReadString();

        reader.ReadEmbeddedClassData(Attributes);
        FailureRate = reader.ReadDouble();
        RelativeFailProb = reader.ReadDouble();


        reader.ReadEmbeddedClassData(this.Objects);
        // As in Read, an empty collection is filled with the item wrapped as its only object.
        if (Objects.Count == 0)
        {
            Objects.AddItemAsItemObject(this);
        }
        else
        {
            int Index = Objects.Count;
            while (--Index >= 0)
            {
                Objects[Index].ParentItemObject = this;
            }
        }

        if (FileVersion >= 101)
        {
            GlobalID = reader.ReadString();
        }

        if (FileVersion >= 102)
        {
            Item_Ext_ID = reader.ReadString(); // a short string
            Instance_ID = reader.ReadString();
        }
    }

    public override int WriteEmbeddedFormat(ProjectWriter writer)
    {
        int len = base.WriteEmbeddedFormat(writer);

        #region Write in file version
        writer.Write(EmbeddedFILEVER);
        #endregion

        len += writer.WriteString(Hier_Ext_ID);

        len += writer.WriteEmbeddedObject(Attributes);
        writer.Write(FailureRate);
        writer.Write(RelativeFailProb);

        len += writer.WriteEmbeddedObject(this.Objects);

        len += writer.WriteString(GlobalID);

        len += writer.WriteString(Item_Ext_ID);
        len += writer.WriteString(Instance_ID);

        // Same 2 + 16 accounting as Write.
        return (2 + 16 + len);
    }


    #endregion Parsing 

    #region Other

    /// <summary>
    /// Returns a string represenation of the item
    /// </summary>
    public override string ToString()
    {
        // Prefers GetContext() followed by a colon; when that is blank, the Context property is
        // used unchanged. With GetContext() returning "Sys" and Name "Pump", the result is
        // "Sys:Pump". When both contexts are blank, only Name is returned.
        string context = this.GetContext();
        if (string.IsNullOrWhiteSpace(context))
            context = Context;
        else
            context = context + ":";

        if (string.IsNullOrWhiteSpace(context))
        {
            return Name;   // Return item path and name
        }
        else
        {
            return context + Name;   // Return item path and name
        }
    }

    #endregion Other

    #region IXmlReader Members

    public override bool Import(MlReader reader, string NodeName)
    {
        // The base class gets the first chance at each node. Returns false only for names that
        // neither the base nor this class handles.
        if (!base.Import(reader, NodeName))
        {
            if (NodeName.Equals("Item_ID"))
            {
                // Converts the text ID through the main loader; with no main loader the ID is 0.
                ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            }
            else if (NodeName.Equals("Item_Ext_ID"))
            {
                Item_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // Colons become dashes so that the last dash separates the hierarchy part from the
                // trailing number. For "A:B-42" the text becomes "A-B-42", eXpressID becomes 42
                // and Hier_Ext_ID becomes "A-B" in dashed form. "17" with no dash gives eXpressID
                // 17 and an empty Hier_Ext_ID. A failed parse leaves eXpressID unchanged, while
                // Item_Ext_ID keeps the original text.
                var temp = Item_Ext_ID.Replace(':', '-');
                int index = temp.LastIndexOf('-');
                // A dash as the last character leaves nothing to parse after it, so that case is
                // handled like having no dash at all.
                if (index < 0 || index >= temp.Length - 1)
                {
                    if (int.TryParse(temp, out int id))
                    {
                        eXpressID = id;
                    }
                    Hier_Ext_ID = string.Empty;
                }
                else
                {
                    //the following must be a number if it was exported by eXpress
                    if (int.TryParse((temp[(index + 1)..]), out int id))
                    {
                        eXpressID = id;
                    }
                    Hier_Ext_ID = temp[..index];
                }
            }
            else if (NodeName.Equals("Item_Global_ID"))
            {
                GlobalID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Context"))
            {
                Context = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Item_Attribute"))
            {
                // Each Item_Attribute node adds one attribute, so repeated nodes accumulate.
                Attributes.Add(reader.ReadClassData<Types.Attr>(NodeName));
            }
            else if (NodeName.Equals("Distribution"))
            {
                Distribution = reader.ReadClassData<Distribution>(NodeName);
            }
            else if (NodeName.Equals("FailureRate"))
            {
                FailureRate = reader.ReadDoubleNodeValue(NodeName);
            }
            else if (NodeName.Equals("RelativeFailProb"))
            {
                RelativeFailProb = reader.ReadDoubleNodeValue(NodeName);
            }
            else if (NodeName.Equals("Object"))
            {
                reader.Parameters = [Parent_Item_ID, Parent_Object_ID];
                Objects.Add(reader.ReadClassData<ItemObject>(NodeName));
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// This function is called after all object are read in that are referenced by this object via an ID
    /// </summary>
    /// <param name="reader"></param>
    public void ReaderPostProcessing(MlReader reader)
    {
        PostProcessing();
    }

    #endregion IXmlReader Member

    #region IXmlWriter

    public void WriteXml(XmlWriter writer, string localName)
    {
        writer.WriteStartElement(localName);
        writer.WriteElementString("Item_ID", ID.ToString());
        writer.WriteElementString("Item_Ext_ID", Item_Ext_ID);
        // GlobalID is optional in XML and written only when not blank, unlike the binary formats,
        // which always store it.
        if (!string.IsNullOrWhiteSpace(GlobalID))
        {
            writer.WriteElementString("Item_Global_ID", GlobalID);
        }
        writer.WriteElementString("Parent_ID", Parent_Item_ID.ToString());
        writer.WriteElementString("Parent_Object_ID", Parent_Object_ID.ToString());


        writer.WriteNonEmptyStringValue("Context", Context);
        writer.WriteElementString("Name", Name);
        writer.WriteNonEmptyStringValue("MultiLine_Name", MultiLine_Name);
        writer.WriteNonEmptyStringValue("Description", Description);

        Version?.WriteXml(writer, "Version", false);

        foreach (var attr in Attributes)
        {
            attr.WriteXml(writer, "Item_Attribute");
        }
        Distribution?.WriteXml(writer, "Distribution");
        // Invariant culture keeps the decimal separator as '.' whatever the machine's locale.
        writer.WriteElementString("FailureRate", FailureRate.ToString(CultureInfo.InvariantCulture));
        writer.WriteElementString("RelativeFailProb", RelativeFailProb.ToString(CultureInfo.InvariantCulture));

        foreach (var port in Ports)
        {
            port.WriteXml(writer, "Port");
        }

        Appearance?.WriteXml(writer, "Appearance");


        // Walk all Objects - only when there is more than the one ItemObject that duplicates the Item data
        if (Objects.Count > 1)
        {
            foreach (var obj in Objects)
            {
                obj.WriteXml(writer, "Object");
            }
        }

        writer.WriteEndElement();
    }

    #endregion IXmlWriter

    #region Post Processing

    /// <summary>
    /// An XML export of an item holding only one object writes no Object nodes, so an import can
    /// finish with an empty collection, which is filled here before the parent links are set.
    /// </summary>
    void PostProcessing()
    {
        if (Objects.Count == 0)
        {
            Objects.AddItemAsItemObject(this);
        }

        SetParents();
    }

    void SetParents()
    {
        // Walks ports and then objects from the end. The order does not matter, since each step
        // only assigns a parent.
        int Index = Ports.Count;
        while (--Index >= 0)
        {
            Ports[Index].ParentObject = this;
        }

        Index = Objects.Count;
        while (--Index >= 0)
        {
            Objects[Index].ParentItem = this;
        }
    }

    public bool IsSame(string hier_Ext_ID, int express_ID)
    {
        // Uses ordinal string comparison and exact ID equality. A Hier_Ext_ID set by Import has
        // had its colons replaced with dashes, so a colon-separated argument does not match it.
        return Hier_Ext_ID.Equals(hier_Ext_ID) && eXpressID.Equals(express_ID);
    }

    #endregion Post Processing

}
#endregion Item
