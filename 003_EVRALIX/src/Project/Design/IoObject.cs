/*
 * Represents an input/output flag object, derived from FunctionalObject, whose direction is
 * computed from the types of its ports. It adds a context string, an external ID and the instance
 * ID to the base object's data. It persists these in two versioned binary formats, each writing
 * the base data first and then its own version short and strings, so each read must consume them
 * in that same order. XML import fills the ID, external ID and context, and WriteXml writes those
 * together with the base object's name, description, version, ports and appearance.
 */
namespace EVRALIX.Project.Design;

using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

public class IoObject : FunctionalObject, IID, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
{
    #region File Version

    private static readonly short FILEVER = 102;

    private static readonly short EmbeddedFILEVER = 101;

    #endregion 

    #region Attributes

    /// <summary>
    /// Gets the associated input/output flag type
    /// </summary>
    public FlagType FlagType
    {
        get
        {
            // Combines one flag per port, starting from Unknown: input and control ports add
            // Output, output ports add Input, and bidirectional ports add Bidirectional. The loop
            // stops early once the combined value equals Bidirectional. An object with no ports,
            // or only ports of other types, reports Unknown.
            FlagType ioFlagType = FlagType.Unknown;
            int Count = Ports.Count;
            for (int Index = 0; (Index < Count) &&
                (ioFlagType != FlagType.Bidirectional); Index++)
            {
                switch (Ports[Index].PortType)
                {
                    case EVRALIX.Project.Design.ports.PortType.Input:
                    case EVRALIX.Project.Design.ports.PortType.Control:
                        ioFlagType |= FlagType.Output;
                        break;
                    case EVRALIX.Project.Design.ports.PortType.Output:
                        ioFlagType |= FlagType.Input;
                        break;
                    case EVRALIX.Project.Design.ports.PortType.Bidirectional:
                        ioFlagType |= FlagType.Bidirectional;
                        break;
                }
            }

            return ioFlagType;
        }
    }

    public string IoObject_Ext_ID
    {
        get;
        set;
    } = "";


    public string Context
    {
        get;
        set;
    } = "";

    #endregion Attributes

    public override ObjectType ObjectType
    {
        get
        {
            return ObjectType.IOFlag;
        }
    }

    #region Parsing 

    public IoObject() : base()
    {

    }

    #region IDSISerializer Members

    public override void Read(EVRALIX.Serialization.ProjectReader reader)
    {
        base.Read(reader);

        #region Read in file version

        // The checks below skip fields that older versions did not write, leaving those properties
        // at their current values.
        short FileVersion = reader.ReadInt16();
        #endregion

        Context = reader.ReadString();

        // Files before version 101 lack the external ID, and files before version 102 lack the
        // instance ID.
        if (FileVersion >= 101)
        {
            IoObject_Ext_ID = reader.ReadString();
        }

        if (FileVersion >= 102)
        {
            Instance_ID = reader.ReadString();
        }
    }

    public override int Write(EVRALIX.Serialization.ProjectWriter writer)
    {
        int len = base.Write(writer);

        #region Write in file version
        // Always writes the current FILEVER with all three strings, so Read of this output takes
        // every version branch.
        writer.Write(FILEVER);
        #endregion

        len += writer.WriteString(Context);
        len += writer.WriteString(IoObject_Ext_ID);
        len += writer.WriteString(Instance_ID);

        // The extra 2 counts the version short, whose length writer.Write does not report.
        return (2 + len);
    }


    #endregion


    /// <summary>
    /// In the embedded layout the external ID is present in every version; only the instance ID
    /// depends on version 101 or later.
    /// </summary>
    public override void ReadEmbeddedFormat(EVRALIX.Serialization.ProjectReader reader)
    {
        base.ReadEmbeddedFormat(reader);

        #region Read in file version

        short FileVersion = reader.ReadInt16();
        #endregion

        Context = reader.ReadString();
        IoObject_Ext_ID = reader.ReadString();  // a short string

        if (FileVersion >= 101)
        {
            Instance_ID = reader.ReadString();
        }
    }

    public override int WriteEmbeddedFormat(EVRALIX.Serialization.ProjectWriter writer)
    {
        int len = base.WriteEmbeddedFormat(writer);

        #region Write in file version
        writer.Write(EmbeddedFILEVER);
        #endregion

        len += writer.WriteString(Context);
        len += writer.WriteString(IoObject_Ext_ID);
        len += writer.WriteString(Instance_ID);


        return (2 + len);
    }


    #endregion Parsing


    #region IXmlReader Members

    /// <summary>
    /// The base class gets the first chance at each node, and the IoObject-specific names are tried
    /// only when it declines. Returns false only when neither recognises the node name.
    /// </summary>
    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        if (!base.Import(reader, NodeName))
        {
            if (NodeName.Equals("IoObject_ID"))
            {
                // Maps the text ID to a numeric ID through the main loader's I/O object ID list,
                // adding it there if it is new. With no main loader the ID becomes 0, and missing
                // text is passed as an empty string.
                ID = ProjectLoader.MainLoader?.SortedIoObjectIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null) ?? 0;
            }
            else if (NodeName.Equals("IoObject_Ext_ID"))
            {
                IoObject_Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Context"))
            {
                Context = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    #endregion IXmlReader Member


    #region IXmlWriter

    public void WriteXml(XmlWriter writer, string localName)
    {
        writer.WriteStartElement(localName);
        // The three names this class imports itself (IoObject_ID, IoObject_Ext_ID, Context) match
        // the element names written here.
        writer.WriteElementString("IoObject_ID", ID.ToString());
        // Writes the IoObject_Ext_ID string read on import under this element.
        writer.WriteElementString("IoObject_Ext_ID", IoObject_Ext_ID);
        writer.WriteElementString("Parent_Item_ID", Parent_Item_ID.ToString());
        writer.WriteElementString("Parent_Object_ID", Parent_Object_ID.ToString());

        writer.WriteNonEmptyStringValue("Context", Context);
        writer.WriteElementString("Name", Name);
        writer.WriteNonEmptyStringValue("MultiLine_Name", MultiLine_Name);
        writer.WriteNonEmptyStringValue("Description", Description);

        // Version and Appearance are skipped when null, and one Port element is written per port.
        Version?.WriteXml(writer, "Version", false);

        foreach (var port in Ports)
        {
            port.WriteXml(writer, "Port");
        }

        Appearance?.WriteXml(writer, "Appearance");


        writer.WriteEndElement();
    }

    #endregion IXmlWriter
}
