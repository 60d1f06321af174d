/*
 * Holds a net's identity, parent links, name, appearance and ports, and moves it between XML
 * import and two binary formats. Import maps each recognized XML element to a property and turns
 * text IDs into integers through the project loader. Read/Write and their embedded counterparts
 * store the same fields in the same order, and version checks on read decide whether the trailing
 * strings are present. HierID chooses which parent ID the net belongs to.
 */
using EVRALIX.Project.Design.nets;
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design;

public sealed class Net : IID, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
{
    private static readonly short FILEVER = 102;
    private static readonly short EmbeddedFILEVER = 102;

    public int ID { get; set; } = 0; public int Parent_Object_ID { get; set; } = 0;
    public string Instance_ID { get; set; } = "";
    public string Net_Ext_ID { get; set; } = "";

    /// <summary>
    /// Defaults to 1000 until Import or Read sets it.
    /// </summary>
    public int Parent_Item_ID { get; set; } = 1000;

    public int HierID
    {
        get
        {
            // A nonzero Parent_Object_ID wins; otherwise the item ID is used, so a net with parent
            // object 0 and item 1000 reports 1000.
            return (Parent_Object_ID == 0) ? Parent_Item_ID : Parent_Object_ID;
        }
    }

    public string Name { get; set; } = "";    
    public NetAppearance Appearance { get; set; } = new NetAppearance();
    public List<Port> Ports { get; set; } = new List<Port>();
    
    
    public Net()
    {
        // Gives the default appearance a link back to its owning net.
        Appearance.ParentNet = this;
    }

    #region Xml interface
    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("Instance_ID"))
        {
            Instance_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else if (NodeName.Equals("Net_ID"))
        {
            // Text IDs are registered in the loader's sorted net ID list; without a loader the ID
            // becomes 0.
            ID = ProjectLoader.MainLoader?.SortedNetIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
        }
        else if (NodeName.Equals("Net_Ext_ID"))
        {
            Net_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else if (NodeName.Equals("Parent_Item_ID"))
        {
            Parent_Item_ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
        }
        else if (NodeName.Equals("Parent_Object_ID"))
        {
            Parent_Object_ID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
        }
        else if (NodeName.Equals("Name"))
        {
            Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else if (NodeName.Equals("Appearance"))
        {
            reader.ReadObjectData<NetAppearance>(Appearance, NodeName);
        }
        else
            return false;

        // Returning false tells the caller this net did not handle the element.
        return true;
    }
    #endregion

    #region IDSISerializer
    public void Read(ProjectReader reader)
    {
        // Fields must be read in the order Write emits them.
        short ver = reader.ReadInt16();
        ID = reader.ReadInt32();
        Parent_Item_ID = reader.ReadInt32();
        Parent_Object_ID = reader.ReadInt32();
        Name = reader.ReadString();
        reader.ReadClassData(Appearance);
       
        // Files older than version 102 stop after the appearance and keep the default empty
        // strings.
        if (ver >= 102)
            Net_Ext_ID = reader.ReadString();
        if (ver >= 102)
            Instance_ID = reader.ReadString();
    }

    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.Write(ID);
        writer.Write(Parent_Item_ID);
        writer.Write(Parent_Object_ID);
        int byteCount = writer.WriteString(Name);
        byteCount += writer.WriteObject(Appearance);
        
        byteCount += writer.WriteString(Net_Ext_ID);
        byteCount += writer.WriteString(Instance_ID);
        // 14 counts the 2-byte version and the three 4-byte integers, which the writer calls here
        // do not report.
        return 14 + byteCount;

    }
    #endregion

    public override string ToString()
    {
        return Name;
    }

    #region IDSIEmbeddedSerializer Members

    public void ReadEmbeddedFormat(ProjectReader reader)
    {
        short ver = reader.ReadInt16();
        ID = reader.ReadInt32();
        Parent_Item_ID = reader.ReadInt32();
        Parent_Object_ID = reader.ReadInt32();
        Name = reader.ReadString();
        reader.ReadEmbeddedClassData<NetAppearance>(Appearance);
      
        // Unlike Read, the embedded format already carried Net_Ext_ID from version 101.
        if (ver >= 101)
            Net_Ext_ID = reader.ReadString();
        if (ver >= 102)
            Instance_ID = reader.ReadString();
    }

    public int WriteEmbeddedFormat(ProjectWriter writer)
    {
        writer.Write(EmbeddedFILEVER);
        writer.Write(ID);
        writer.Write(Parent_Item_ID);
        writer.Write(Parent_Object_ID);
        int byteCount = writer.WriteString(Name);
        byteCount += writer.WriteEmbeddedObject(Appearance);
       
        byteCount += writer.WriteString(Net_Ext_ID);
        byteCount += writer.WriteString(Instance_ID);
        return 14 + byteCount;

    }
    #endregion

}
