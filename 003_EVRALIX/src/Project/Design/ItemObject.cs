/*
 * Models an object that sits inside an Item. It holds attributes, an optional distribution, the
 * IDs of the functions and failure modes it refers to, and a link back to its parent Item.
 * Instances are built from explicit values, from an Item, or by reading binary, embedded or XML
 * data. Binary and embedded writes put an Int16 version after the base data, and the readers read
 * that value and discard it. XML import appends IDs unsorted, so ReaderPostProcessing must run
 * after import to sort them and point each port back at this object.
 */
using EVRALIX.Collections;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Info;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design;

public class ItemObject :FunctionalObject, IItemObject
{
    public AttributeCollection  Attributes          { get; set; } = [];
    public Distribution?        Distribution        { get; set;}

    public SortedIntList        FunctionIDs         { get; set; } = [];
    public SortedIntList        FailureModeIDs      { get; set; } = [];
    public Item?                ParentItem          { get; set; }

    public ScriptedObjectObjectScriptCollection   Scripts {get; private set;} = [];

    /// <summary>
    /// Reports Assembly when IsAssembly is true, otherwise Component.
    /// </summary>
    public override ObjectType ObjectType       => IsAssembly ? ObjectType.Assembly : ObjectType.Component;
    /// <summary>
    /// Takes the instance ID from the parent Item, or an empty string when no parent is set.
    /// </summary>
    public override string Instance_ID          => ParentItem?.Instance_ID ?? string.Empty;

    public EVRALIX.AvaloniaTreeNodes.ProjectTreeNode?     TreeNode { get; set; }

    public string ItemReference => ParentItem?.Name ?? string.Empty;

    /// <summary>
    /// These version stamps are written as Int16 values, and Read and ReadEmbeddedFormat skip them
    /// without checking.
    /// </summary>
    private static readonly short FILEVER = 100, EmbeddedFILEVER = 100;

    public ItemObject(int iD, int eXpressID, int parentItemID, int parentObjectID, string name, DiagMLVersion version, ObjectAppearance appearance, bool isAssembly, bool inScope,
        EVRALIX.Project.IDs.SortedIIDList<Port> ports, string description, Item? item, AttributeCollection attributes, Distribution? distribution, ScriptedObjectObjectScriptCollection scripts) 
        : base(iD, eXpressID, parentItemID, parentObjectID, name, version, appearance, isAssembly, inScope, ports, description)
    {
        Attributes = attributes;
        Distribution = distribution;
        ParentItem = item;
        Scripts = scripts;
    }

    /// <summary>
    /// Assigns the parent's Ports, Attributes, Appearance and Scripts directly. Only the failure
    /// mode and function IDs are gathered into this object's own lists, by walking the parent's
    /// collections.
    /// </summary>
    public ItemObject(Item parent)
    {
        ID				    = parent.ID;
        eXpressID           = parent.eXpressID;
        Parent_Item_ID		= parent.Parent_Item_ID;
        Parent_Object_ID	= parent.Parent_Object_ID;
        Name                = parent.Name;
        Version             = parent.Version;
        Appearance		    = parent.Appearance;
        IsAssembly			= parent.IsAssembly;
        InScope			    = parent.InScope;
        Ports               = parent.Ports;
        Description         = parent.Description;
        Attributes          = parent.Attributes;
        Distribution		= parent.Distribution;

        foreach(FailureMode failureMode in parent.FailureModes)
            FailureModeIDs.Add(failureMode.ID);

        foreach(Function function in parent.Functions)
            FunctionIDs.Add(function.ID);

        ParentItem = parent;
        // Sets the base-class parent link as well, so both links refer to the same Item.
        ParentItemObject = parent;
        Scripts = parent.Scripts;
    }

    public ItemObject()
    { }

    #region Read and Write
    /// <summary>
    /// Reads in the same order Write writes: base data, version, attributes, distribution, function
    /// IDs, then failure mode IDs. SetParents then points every port at this object.
    /// </summary>
    public override void Read(ProjectReader reader)
    {
        base.Read(reader);
        reader.ReadInt16();

        // Fills the existing Attributes collection in place rather than replacing it.
        reader.ReadClassData<AttributeCollection>(Attributes);
        Distribution	= reader.ReadObject<Distribution>();
        FunctionIDs     = reader.ReadSortedIntList();
        FailureModeIDs  = reader.ReadSortedIntList();
        SetParents();
    }

    /// <summary>
    /// Returns the byte count. The extra 2 covers the Int16 version written directly, which the
    /// calls above do not count.
    /// </summary>
    public override int Write(ProjectWriter writer)
    {
        int bytes = base.Write(writer);
        writer.Write(FILEVER);

        bytes += writer.WriteObject(Attributes);
        bytes += writer.WriteObject(Distribution);
        bytes += writer.WriteSortedIntList(FunctionIDs);
        bytes += writer.WriteSortedIntList(FailureModeIDs);

        return bytes+2;
    }

    /// <summary>
    /// The embedded format holds only the base data, a version and the attributes. Distribution and
    /// both ID lists keep whatever values they already had.
    /// </summary>
    public override void ReadEmbeddedFormat(ProjectReader reader)
    {
        base.ReadEmbeddedFormat(reader);
        reader.ReadInt16();
        
        reader.ReadEmbeddedClassData<AttributeCollection>(Attributes);
    }

    public override int WriteEmbeddedFormat(ProjectWriter writer)
    {
        int bytes = base.WriteEmbeddedFormat(writer);
        writer.Write(EmbeddedFILEVER);
        bytes += writer.WriteEmbeddedObject(Attributes);

        return bytes+2;
    }

    #endregion

    public override string ToString() => Name;

    #region Xml Read and Write

    /// <summary>
    /// Parameters[0] and Parameters[1] must both be ints, for example {5, 12}, which gives
    /// Parent_Item_ID 5 and Parent_Object_ID 12. A missing or non-int value throws
    /// InvalidOperationException.
    /// </summary>
    public void InitializeReader(MlReader reader)
    {
        if(reader.Parameters != null && reader.Parameters.Length >= 2 
            && reader.Parameters[0] is int item_id && reader.Parameters[1] is int item_object_id)
        {
            Parent_Item_ID    = item_id;
            Parent_Object_ID  = item_object_id;
            return;
        }
        throw new System.InvalidOperationException("ItemObject requires 2 parameters to read XML: Parent_Item_ID and Parent_Object_ID.");
    }

    /// <summary>
    /// The base class gets the first chance at each node. A name handled by neither the base nor
    /// this method returns false, leaving the node to the caller.
    /// </summary>
    public override bool Import(MlReader reader, string NodeName)
    {
        if(!base.Import(reader, NodeName))
        {
            // The text ID is mapped to an int through the main loader's sorted object ID table.
            // With no loader the ID becomes 0.
            if (NodeName.Equals("Object_ID"))
                ID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null) ?? 0;
            else if (NodeName.Equals("Object_Ext_ID"))
            {
                // Parses only the text after the last dash, so "7-42" and "42" both yield 42. Text
                // that does not parse leaves eXpressID unchanged.
                string value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                int dashIndex = value.LastIndexOf('-');
                if (int.TryParse(dashIndex >= 0 ? value.Substring(dashIndex + 1) : value, out var parsedId))
                    eXpressID = parsedId;
            }
            else if (NodeName.Equals("Object_Attribute"))
                Attributes.Add(reader.ReadClassData<Attr>(NodeName));
            else if (NodeName.Equals("Distribution"))
                Distribution = reader.ReadClassData<Distribution>(NodeName);
            else if (NodeName.Equals("Function_ID"))
                FunctionIDs.AddNonSorted(reader.ReadIntNodeValue(NodeName));
            else if (NodeName.Equals("FailureMode_ID"))
                FailureModeIDs.AddNonSorted(reader.ReadIntNodeValue(NodeName));
            else return false;
        }
        return true;
    }
    /// <summary>
    /// Each function and failure mode ID goes out as its own element, matching Import, which
    /// appends one ID per element. Object_Ext_ID is written as the plain number, which Import reads
    /// through its no-dash path.
    /// </summary>
    public void WriteXml(System.Xml.XmlWriter writer, string localName)
    {
        writer.WriteStartElement(localName);

        writer.WriteElementString("Object_ID", ID.ToString());
        writer.WriteElementString("Object_Ext_ID", eXpressID.ToString());
        writer.WriteElementString("Name", Name);
        writer.WriteNonEmptyStringValue("MultiLine_Name", MultiLine_Name);
        writer.WriteNonEmptyStringValue("Description", Description);
        
        foreach(var item in Attributes)
            item.WriteXml(writer, "Object_Attribute");
        Distribution?.WriteXml(writer, "Distribution");
        foreach (var item in Ports)
            item.WriteXml(writer, "Port");
        Appearance?.WriteXml(writer, "Appearance");
        foreach(var item in FunctionIDs)
            writer.WriteElementString("Function_ID", item.ToString());
        foreach(var item in FailureModeIDs)
            writer.WriteElementString("FailureMode_ID", item.ToString());

        writer.WriteEndElement();
    }

    /// <summary>
    /// Needed after XML import because AddNonSorted leaves both ID lists unsorted.
    /// </summary>
    public void ReaderPostProcessing(MlReader reader) => PostProcessing();

    private void PostProcessing()
    {
        SetParents();
        FunctionIDs.Sort();
        FailureModeIDs.Sort();
    }

    /// <summary>
    /// An empty Ports collection leaves nothing to do.
    /// </summary>
    private void SetParents()
    {
        int count = Ports.Count;
        for(int i = 0; i < count; i++)
            Ports[i].ParentObject = this;
    }

    #endregion
}
