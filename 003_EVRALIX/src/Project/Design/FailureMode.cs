using EVRALIX.Collections;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Design;
public sealed class FailureMode : FailureItem, IID, IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
{
    public double Rate { get; set; } = 0;
    public double RawRate { get; set; } = 0;
    public string UnitDesignation { get; set; } = "";
    public RateUnit UnitType { get; set; } = RateUnit.Percent;
    public double SeverityValue { get; set; }
    public EndItemSeverity? Severity { get; set; }
    public SortedIntList Function_IDs { get; set; } = new SortedIntList(); //2022-06-02

    private static readonly short FILEVER = 101;
    private static readonly short EmbeddedFILEVER = 101;

    public FailureMode() : base()
    { }
    #region IDSISerializer implementation
    public override void Read(ProjectReader reader)
    {
        base.Read(reader);
        // The fields that follow must be read in exactly the order Write emits them.
        var filever = reader.ReadInt16();
        //2022-07-18 (fix order error in original code)
        Rate = reader.ReadDouble();
        RawRate = reader.ReadDouble();
        UnitType = (RateUnit) reader.ReadByte();
        UnitDesignation = reader.ReadString();
        SeverityValue = reader.ReadDouble();
        //Implement severity shared saving
        if(reader.PrimeContext is ProjectData data)
            Severity = data.FindSeverityByValue(SeverityValue);
        // Files older than version 101 hold no eXpress ID, so it is derived from Ext_ID below.
        if(filever >= 101)  //2021-12-20
            eXpressID = reader.ReadInt32();
        // A stored zero also triggers parsing, so an ID of 0 written to the file is never kept.
        if(eXpressID == 0)
            ParseeXpressID();
    }

    /// <summary>
    /// This method calls the base read, then reads the rate,
    /// raw rate and severity values, the function IDs and
    /// the eXpress ID. If a severity value is found, all the existing
    /// severitie values are checked against it, and the first
    /// one matched becomes the severity shared with this 
    /// failure mode.
    /// </summary>
    public override void ReadEmbeddedFormat(ProjectReader reader)
    {
        base.ReadEmbeddedFormat(reader);
        var filever = reader.ReadInt16();
        //2022-07-18 (fix order error in original code)
        Rate = reader.ReadDouble();
        RawRate = reader.ReadDouble();
        // The embedded format stores no unit type or designation, so those keep their current
        // values.
        SeverityValue = reader.ReadDouble();
        //Implement severity shared saving
        if(reader.PrimeContext is ProjectData data)
            Severity = data.FindSeverityByValue(SeverityValue);
        // Function_IDs only travel in the embedded format; Write does not save them.
        reader.ReadToSortedIntList(Function_IDs);
        if(filever >= 101)  //2021-12-20
            eXpressID = reader.ReadInt32();
        if(eXpressID == 0)
            ParseeXpressID();
    }
    public override int Write(ProjectWriter writer)
    {
        var bytes = base.Write(writer);
        writer.Write(FILEVER);
        writer.Write(Rate);
        writer.Write(RawRate);
        writer.Write((byte)UnitType);
        bytes += writer.WriteString(UnitDesignation);
        // Writes 0.0 when no shared severity is set, and reading looks the severity up again by
        // that value.
        writer.Write(Severity?.Value ?? 0.0);
        writer.Write(eXpressID);
        // The sum counts the version (2), Rate and RawRate (8 each), unit byte (1), severity (8)
        // and ID (4) plus the string and base bytes.
        return 2 + 8 + 8 + 1 + bytes + 8 + 4; //3dec2022 (add version and ID[exceeding 32768])
    }

    /// <summary>
    /// This method calls the base write, then writes the rate,
    /// raw rate and severity values, the function IDs and
    /// the eXpress ID.
    /// </summary>
    public override int WriteEmbeddedFormat(ProjectWriter writer)
    {
        var bytes = base.WriteEmbeddedFormat(writer);
        writer.Write(EmbeddedFILEVER);
        writer.Write(Rate);
        writer.Write(RawRate);
        writer.Write(Severity?.Value ?? 0.0);
        bytes += writer.WriteSortedIntList(Function_IDs);
        writer.Write(eXpressID);
        return 2 + 8 + 8 + 8 + bytes + 4;
    }
    #endregion

    #region IXmlReader Implementation
        
    public override bool Import(MlReader reader, string NodeName)
    {
        if(!base.Import(reader, NodeName))
        {
            if(NodeName.Equals("FailureMode_ID"))
                ID = ProjectLoader.MainLoader?.SortedFailureModeIDs.FindorAddID(reader.ReadTextNodeValue(NodeName)??string.Empty)??0;
            else if(NodeName.Equals("FailureMode_Ext_ID"))
            {
                Ext_ID = reader.ReadTextNodeValue(NodeName)??string.Empty;
                ParseeXpressID();
            }
            else if(NodeName.Equals("Rate"))
                Rate = reader.ReadDoubleNodeValue(NodeName);
            else if(NodeName.Equals("RawRate"))
                RawRate = reader.ReadDoubleNodeValue(NodeName);
            else if(NodeName.Equals("Unit"))
            {
                var value = reader.ReadTextNodeValue(NodeName)??string.Empty;
                UnitType = RateUnitClass.ParseString(value);
                // The designation is kept only for units other than Percent, so a Percent unit
                // leaves any earlier designation unchanged.
                if(UnitType != RateUnit.Percent)
                    UnitDesignation = value;
            }
            else if(NodeName.Equals("FailureMode_Attribute"))
                Attributes.Add(reader.ReadClassData<Attr>(NodeName));
            else if(NodeName.Equals("EndItemSeverity"))
            {
                var dummy = reader.ReadClassData<EndItemSeverity>(NodeName); //This was a dummy, used only to save the value
                //Implement severity shared saving
                var data = reader.LoadedObject as ProjectData;
                // Severity is shared: the parsed object is used only for its value to find the
                // project's instance, and it ends up null when no ProjectData is loaded.
                Severity = data?.FindSeverityByValue(dummy.Value);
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
        // Treats ':' like '-' and takes the digits after the last separator; for example
        // "AB:12-34" gives 34. A value that is not an integer gives 0.
        var text = Ext_ID.Replace(':', '-');
        var pos = text.LastIndexOf('-');
        int id;
        // A trailing separator such as "12-" falls through to parsing the whole text, which fails
        // and gives 0.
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

}
