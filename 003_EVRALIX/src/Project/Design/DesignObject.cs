/*
 * Holds the shared identity, hierarchy, naming and appearance data of design objects and moves it
 * between three forms: a versioned binary project stream (Read/Write), a compact embedded binary
 * form (ReadEmbeddedFormat/WriteEmbeddedFormat), and XML child elements handed to Import one at a
 * time. Each read method must consume the fields its matching write produced, in the same order,
 * and the leading version short lets Read skip fields absent from older streams. Parent links are
 * kept as integer IDs, resolved through the global project loader during XML import. Subclasses
 * supply ObjectType and may extend the virtual serialization methods.
 */
using EVRALIX.Project;
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Collections;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Design;

/// <summary>
/// Base class for the Design objects managed by the ProjectData.
/// Includes InputDataModel ItemObjects, FaultTreeModel nodes and ItemList metadata.
/// </summary>
public abstract class DesignObject : IDSISerializer, IXmlReader, IID, IDSIEmbeddedSerializer
{
    public int ID { get; set; }
    public int eXpressID { get; set; }                                               // The ID of the corresponding eXpress object
    public virtual string Instance_ID { get; set; } = string.Empty;                 // The XML element ID
    /// <summary>
    /// Starts at 1000 unless a constructor, Read or Import sets it; HierID returns this value
    /// whenever Parent_Object_ID is 0.
    /// </summary>
    public int Parent_Item_ID { get; set; } = 1000;                                 // The parent Item for this object
    public int Parent_Object_ID { get; set; }                                       // The Parent ItemObject for this object
    public string Name { get; set; } = string.Empty;                                // Name(25)
    public string MultiLine_Name { get; set; } = string.Empty;                      // MultiLine_Name(40)
    /// <summary>
    /// Whitespace-only counts as missing: MultiLine_Name "  " with Name "Pump" gives "Pump", while
    /// MultiLine_Name "Pump A" gives "Pump A".
    /// </summary>
    public string Abbreviation => string.IsNullOrWhiteSpace(MultiLine_Name) ? Name : MultiLine_Name;
    public DiagMLVersion Version { get; set; }                                      // Version(1)
    public ObjectAppearance Appearance { get; set; }                                // Appearance(2)
    public bool IsAssembly { get; set; }                                            // Replaced with ObjectType.Color
    public bool InScope { get; set; } = true;
    /// <summary>
    /// Zero means no parent object: Parent_Object_ID 0 with Parent_Item_ID 1000 gives 1000, while
    /// Parent_Object_ID 57 gives 57 whatever the item is.
    /// </summary>
    public int HierID => Parent_Object_ID == 0 ? Parent_Item_ID : Parent_Object_ID; // Used for ItemObjects
    public abstract ObjectType ObjectType { get; }

    public DesignObject() { }

    /// <summary>
    /// Sets every stored field except Instance_ID and MultiLine_Name, which keep their empty
    /// defaults.
    /// </summary>
    public DesignObject(int iD, int eXpressID, int parentItemID, int parentObjectID, string name,
        DiagMLVersion version, ObjectAppearance appearance, bool isAssembly, bool inScope)
    {
        ID = iD;
        this.eXpressID = eXpressID;
        Parent_Item_ID = parentItemID;
        Parent_Object_ID = parentObjectID;
        Name = name;
        Version = version;
        Appearance = appearance;
        IsAssembly = isAssembly;        // Replaced with ObjectType.Color
        InScope = inScope;
    }

    #region IDSISerializer

    /*  FILEVER = 100 : initial release version

        FILEVER = 101 :
        > DesignObject.MultiLine_Name serialized
     */

    private static readonly short FILEVER = 101;
    private static readonly short EmbeddedFILEVER = 100;

    public virtual void Read(ProjectReader reader)
    {
        // fileVersion holds the version found in the stream, so older files written at 100 skip
        // the MultiLine_Name read below.
        short fileVersion = reader.ReadInt16();

        ID = reader.ReadInt32();
        eXpressID = reader.ReadInt32();
        Parent_Item_ID = reader.ReadInt32();
        Parent_Object_ID = reader.ReadInt32();
        Name = reader.ReadString();
        Version = reader.ReadObject<DiagMLVersion>();
        // The reader's context points at this object only while Appearance is read and is then
        // restored, so the appearance data is read with its owner as context and later reads see
        // the caller's context again.
        object objref = reader.Context;
        reader.Context = this;
        Appearance = new ObjectAppearance() { ParentObject = this };
        // An object saved without an appearance comes back without one, so nothing is drawn for it.
        if (!reader.ReadClassData(Appearance))
            Appearance = null;
        reader.Context = objref;
        if (fileVersion >= 101)
        {
            MultiLine_Name = reader.ReadString();
        }

        // Neither flag is stored in this format, so both are reset to their defaults on every read
        // rather than kept from an earlier state.
        IsAssembly = false;                                         // IsAssembly has been replaced with ObjectType.Color
        InScope = true;
    }

    /// <summary>
    /// Returns the reported sizes of the name, version, appearance and multiline name plus 18 fixed
    /// bytes for the version short and four ints; MultiLine_Name is always written, matching
    /// FILEVER 101.
    /// </summary>
    public virtual int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.Write(ID);
        writer.Write(eXpressID);
        writer.Write(Parent_Item_ID);
        writer.Write(Parent_Object_ID);
        int size = writer.WriteString(Name);
        size += writer.WriteObject(Version);
        size += writer.WriteObject(Appearance);
        size += writer.WriteString(MultiLine_Name);

        return size + sizeof(short) + (sizeof(int) * 4);
    }

    /// <summary>
    /// Unlike Read, this always reads MultiLine_Name and InScope, and it leaves Version and
    /// IsAssembly untouched.
    /// </summary>
    public virtual void ReadEmbeddedFormat(ProjectReader reader)
    {
        short fileVersion = reader.ReadInt16();     // possibly unused

        ID = reader.ReadInt32();
        eXpressID = reader.ReadInt32();
        Parent_Item_ID = reader.ReadInt32();
        Parent_Object_ID = reader.ReadInt32();
        Name = reader.ReadString();
        MultiLine_Name = reader.ReadString();
        // Consumes the ObjectType byte written by WriteEmbeddedFormat so the appearance data that
        // follows is read from the right position; ObjectType itself still comes from the
        // subclass.
        byte b = reader.ReadByte();
        Appearance = new ObjectAppearance() { ParentObject = this };
        // Unlike Read, a false result here keeps the new Appearance instance attached.
        reader.ReadClassData(Appearance);
        InScope = reader.ReadBoolean();
    }

    public virtual int WriteEmbeddedFormat(ProjectWriter writer)
    {
        writer.Write(EmbeddedFILEVER);
        writer.Write(ID);
        writer.Write(eXpressID);
        writer.Write(Parent_Item_ID);
        writer.Write(Parent_Object_ID);
        int size = writer.WriteString(Name);
        size += writer.WriteString(MultiLine_Name);
        writer.Write((byte)ObjectType);
        size += writer.WriteEmbeddedObject(Appearance);
        writer.Write(InScope);
        // Fixed bytes total 20: the version short, four ints, the ObjectType byte and the InScope
        // bool counted as one byte.
        return size + sizeof(short) + (sizeof(int) * 4) + (sizeof(byte) * 2);
    }
    #endregion

    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// Handles one XML child element per call and returns false for names it does not recognize, so
    /// the caller can tell the element was not consumed. Parent_ID and Parent_Item_ID are treated
    /// alike; with no loader the parent becomes 0, not the 1000 default.
    /// </summary>
    public virtual bool Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("Instance_ID"))
        {
            Instance_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            return true;
        }
        if (NodeName.Equals("Parent_ID"))
        {
            Parent_Item_ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            return true;
        }
        if (NodeName.Equals("Parent_Item_ID"))
        {
            Parent_Item_ID = ProjectLoader.MainLoader?.GetItemID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
            return true;
        }
        if (NodeName.Equals("Parent_Object_ID"))
        {
            // Object parents go through SortedObjectIDs rather than GetItemID, so the two parent
            // fields use separate ID mappings.
            Parent_Object_ID = ProjectLoader.MainLoader?.SortedObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null) ?? 0;
            return true;
        }
        if (NodeName.Equals("Name"))
        {
            Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            return true;
        }
        if (NodeName.Equals("MultiLine_Name"))
        {
            MultiLine_Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            return true;
        }
        if (NodeName.Equals("Version"))
        {
            Version = reader.ReadClassData<DiagMLVersion>(NodeName);
            return true;
        }
        if (NodeName.Equals("Appearance"))
        {
            // Any existing appearance is replaced, and the new one gets its ParentObject before
            // the child data is read into it.
            Appearance = new ObjectAppearance() { ParentObject = this };
            reader.ReadObjectData(Appearance, NodeName);
            return true;
        }

        return false;
    }
}
