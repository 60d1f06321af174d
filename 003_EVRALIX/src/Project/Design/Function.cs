/*
 * Reads and writes a function design item in a versioned binary form, a shorter embedded binary
 * form and an XML import. Binary reads branch on the stored version so that older layouts still
 * load, and Write always emits version 103. XML import appends parent and failure mode IDs
 * unsorted, mapping them to integers through the main loader's ID tables, and ReaderPostProcessing
 * sorts them afterwards. Dependency nodes are handed to ReadPortDependences as a callback.
 */
using EVRALIX.Collections;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design;
public sealed class Function : FailureItem, IXmlReader, IXmlReaderPostProcessing, IDSISerializer, IDSIEmbeddedSerializer
{
    public SortedIntList Parent_IDs { get; set; } = new SortedIntList();
    public SortedIntList FailureMode_IDs { get; set; } = new SortedIntList();
    public List<DepPortID> DepPortIDs { get; set; } = new List<DepPortID>();
    /// <summary>
    /// Version numbers written after the base data; Read accepts older values, but Write always
    /// uses these.
    /// </summary>
    private static readonly short FILEVER = 103;
    private static readonly short EmbeddedFILEVER = 101;
    internal static readonly string Error_PortDependencies = "Error - Port Dependencies Read Error";

    public Function() : base()
    { }

    #region IDSISerializer implementation
    public override void Read(ProjectReader reader)
    {
        base.Read(reader);
        var filever = reader.ReadInt16();
        Parent_IDs = reader.ReadSortedIntList();
        FailureMode_IDs = reader.ReadSortedIntList();
        // Version 101 stored dependent ports as bare IDs, so each one becomes a DepPortID with no
        // output ports and no ID table; version 100 has no dependency data.
        if(filever == 101)
        {
            var list = reader.ReadSortedIntList();
            foreach(var item in list)
                DepPortIDs.Add(new DepPortID(item, null, null));
        }
        if(filever >= 102)
            reader.ReadList(DepPortIDs);
        if(filever >= 103)  //2021-12-20
            eXpressID = reader.ReadInt32();
        // Data older than version 103 carries no eXpressID, so it is derived from Ext_ID while it
        // is still zero.
        if(eXpressID == 0)
            ParseeXpressID();
    }

    public override int Write(ProjectWriter writer)
    {
        var bytes = base.Write(writer);
        writer.Write(FILEVER);
        bytes += writer.WriteSortedIntList(Parent_IDs);
        bytes += writer.WriteSortedIntList(FailureMode_IDs);
        bytes += writer.WriteList(DepPortIDs);
        writer.Write(eXpressID);
        // 2 bytes for the short version and 4 for the Int32 eXpressID, plus the sizes the base and
        // list writers report.
        return 2 + bytes + 4;  //3dec2022 (add eXpressID)
    }

    public override void ReadEmbeddedFormat(ProjectReader reader)
    {
        base.ReadEmbeddedFormat(reader);
        var filever = reader.ReadInt16();
        reader.ReadToSortedIntList(FailureMode_IDs);
        if(filever >= 101)  //2021-12-20
            eXpressID = reader.ReadInt32();
        if(eXpressID == 0)
            ParseeXpressID();
    }

    public override int WriteEmbeddedFormat(ProjectWriter writer)
    {
        var bytes = base.WriteEmbeddedFormat(writer);
        writer.Write(EmbeddedFILEVER);
        bytes += writer.WriteSortedIntList(FailureMode_IDs);
        writer.Write(eXpressID);
        return 2 + bytes + 4;   //3dec2022 (add eXpressID)
    }
    #endregion

    #region IXmlReader Implementation
    public override bool Import(MlReader reader, string NodeName)
    {
        if(!base.Import(reader, NodeName))
        {
            // FindorAddID turns each ID text into an integer; without a main loader the ID becomes
            // 0.
            if(NodeName.Equals("Function_ID"))
                ID = ProjectLoader.MainLoader?.SortedFunctionIDs.FindorAddID(reader.ReadTextNodeValue(NodeName)??string.Empty)??0;
            else if(NodeName.Equals("Function_Ext_ID"))
            {
                Ext_ID = reader.ReadTextNodeValue(NodeName)??string.Empty;
                ParseeXpressID();
            }
            else if(NodeName.Equals("Parent_ID"))
                Parent_IDs.AddNonSorted(ProjectLoader.MainLoader?.SortedFunctionIDs.FindorAddID(reader.ReadTextNodeValue(NodeName)??string.Empty)??0);
            else if(NodeName.Equals("FailureMode_ID"))
                FailureMode_IDs.AddNonSorted(ProjectLoader.MainLoader?.SortedFailureModeIDs.FindorAddID(reader.ReadTextNodeValue(NodeName)??string.Empty)??0);
            else if(NodeName.Equals("Function_Attribute"))
                Attributes.Add(reader.ReadClassData<Types.Attr>(NodeName));
            else if(NodeName.Equals("Dependencies")) //2022-03-02
            {
                reader.ReadData(ReadPortDependences, NodeName, Error_PortDependencies);
            }
            else 
                return false;
        }
        return true;
    }
    #endregion

    #region Optional eXpressID value from Design_Record.
    // Accomodate eXpress ID's or if the ids have not been assigned, parse 
    // the External ID to generate a numeric identifier.
    private void ParseeXpressID()
    {
        // Colons count as dashes, and the digits after the last dash become the ID: "FN:12" gives
        // 12, "42" gives 42, and a trailing dash or non-numeric text gives 0.
        var text = Ext_ID.Replace(':', '-');
        var pos = text.LastIndexOf('-');
        int id;
        if(pos >= 0 && pos < text.Length-1)
        {
            if(!int.TryParse(text.Substring(pos+1), out id))
                id = 0;
        }
        else
        {
            if(!int.TryParse(text, out id))
                id = 0;
        }
        eXpressID = id;
    }
    #endregion

    #region DepPortID
    /// <summary>
    /// Handles one child node of Dependencies: a DepPort_ID node's text is mapped to a port ID, and
    /// its OutPort_IDs attribute text is passed to DepPortID together with the port ID table. Other
    /// names return false.
    /// </summary>
    public bool ReadPortDependences(MlReader reader, string NodeName)
    {
        try
        {
            if(NodeName.Equals("DepPort_ID"))
            {
                var ports = reader.ReadAttributeTextValue("OutPort_IDs");
                var newId = ProjectLoader.MainLoader?.SortedPortIDs.FindorAddID(reader.ReadTextNodeValue(NodeName)??string.Empty)??0;
                DepPortIDs.Add(new DepPortID(newId, ports, ProjectLoader.MainLoader?.SortedPortIDs));
            }
            else
                return false;
            return true;
        }
        catch(Exception e)
        {
            // Errors are logged and true is returned, so the node counts as handled.
            ErrorLog.Report(e);
            return true;
        }
    }
    #endregion

    /// <summary>
    /// Restores the order that AddNonSorted skipped during import.
    /// </summary>
    void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
    {
        Parent_IDs.Sort();
        FailureMode_IDs.Sort();
    }



}
