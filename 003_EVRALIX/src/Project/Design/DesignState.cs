/*
 * Holds one named design state with its list of enabled object-state IDs and reads or writes it
 * either as a versioned binary record or from XML elements handled one by one in Import. Read
 * consumes fields in the order Write produces them, with Instance_ID last so a stream written at
 * version 100 simply ends before it.
 */
using System;
using EVRALIX.Collections;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design;

public class DesignState : IDSISerializer, IXmlReader
{
    public int ID { get; set; }
    public int DesignState_Ext_ID { get; set; }                                  // External ID field
    public string Instance_ID { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;                              // Name
    public string Description { get; set; } = string.Empty;                       // Description
    public string Context { get; set; } = string.Empty;                           // Context
    /// <summary>
    /// Read replaces this list with a new one from the stream, while Import appends to the existing
    /// one, so XML import onto a populated state keeps its earlier IDs.
    /// </summary>
    public SortedIntList EnabledObjectState_IDs { get; private set; } = new SortedIntList();

    #region IDSISerializer

    private static readonly short FILEVER = 101;

    public DesignState() { }

    public void Read(ProjectReader reader)
    {
        short fileVersion = reader.ReadInt16();

        ID = reader.ReadInt32();
        DesignState_Ext_ID = reader.ReadInt32();

        Name = reader.ReadString();
        Description = reader.ReadString();
        Context = reader.ReadString();
        EnabledObjectState_IDs = reader.ReadSortedIntList();
        if (fileVersion >= 101) Instance_ID = reader.ReadString();
    }

    /// <summary>
    /// Returns the reported string and list sizes plus 10 fixed bytes for the version short and the
    /// two ints.
    /// </summary>
    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.Write(ID);
        writer.Write(DesignState_Ext_ID);

        int size = writer.WriteString(Name);
        size += writer.WriteString(Description);
        size += writer.WriteString(Context);
        size += writer.WriteSortedIntList(EnabledObjectState_IDs);
        size += writer.WriteString(Instance_ID);
        return size + sizeof(short) + (sizeof(int) * 2);
    }
    #endregion

    #region IXmlSerializer
    public bool Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("Instance_ID")) { Instance_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty; return true; }
        if (NodeName.Equals("DesignState_ID")) { ID = reader.ReadIntNodeValue(NodeName); return true; }
        if (NodeName.Equals("DesignState_Ext_ID")) { DesignState_Ext_ID = reader.ReadIntNodeValue(NodeName); return true; }
        if (NodeName.Equals("Name")) { Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty; return true; }
        if (NodeName.Equals("Item_ID")) { Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty; return true; }
        if (NodeName.Equals("Object_ID")) { Context = reader.ReadTextNodeValue(NodeName) ?? string.Empty; return true; }
        // Each EnabledObjectState_ID element adds one ID, so a state with three enabled object
        // states arrives as three separate elements.
        if (NodeName.Equals("EnabledObjectState_ID"))
        {
            int oID = reader.ReadIntNodeValue(NodeName);
            EnabledObjectState_IDs.Add(oID);
            return true;
        }
        return false;
    }
    #endregion
}
