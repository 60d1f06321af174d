namespace EVRALIX.Workbench.Session;

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using EVRALIX.Project.Tests.Results;
using EVRALIX.Reports;
using EVRALIX.Serialization;
using EVRALIX.Workbench.Customer;
using EVRALIX.Workbench.Reports;
using EVRALIX.Workbench.Session.Report;
using EVRALIX.Xml;

/// <summary>
/// Stores technician information
/// </summary>
public class Technician : IXmlReader, IDSISerializer
{
    /// <summary>
    /// File version
    /// </summary>
    private static readonly short FILEVER = 100;

    /// <summary>
    /// Gets or sets the technician's ID
    /// </summary>
    public string ID { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the technician's detailed name information
    /// </summary>
    public ContactNameDetails NameDetails { get; set; } = new ContactNameDetails();

    /// <summary>
    /// Gets or sets the technician's position within his/her work environment
    /// </summary>
    public string Position { get; set; } = string.Empty;

    /// <summary>
    /// Clones this technician
    /// </summary>
    public Technician Clone()
    {
        // NameDetails is copied into a new ContactNameDetails object, so the clone and the
        // original do not share one.
        return new Technician
        {
            ID = this.ID,
            NameDetails = this.NameDetails.Clone(),
            Position = this.Position,
        };
    }

    /// <summary>
    /// Imports a node with a matching name
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
        // Get the node Name
        if (NodeName.Equals("ID"))
        {
            this.ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;;
        }
        else if (NodeName.Equals("Name"))
        {
            // The older single Name node is parsed into the existing NameDetails instead of
            // replacing it.
            this.NameDetails.ParseName(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
        }
        else if (NodeName.Equals("ContactNameDetails"))
        {
            // Fills the existing NameDetails in place.
            reader.ReadObjectData<ContactNameDetails>(this.NameDetails, NodeName);
        }
        else if (NodeName.Equals("Position"))
        {
            this.Position = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Write technician to xml
    /// </summary>
    public void WriteXml(XmlWriter writer, string nodeName)
    {
        writer.WriteStartElement(nodeName);

        writer.WriteElementString("ID", this.ID);
        // Written under the name "Name", so on reload Import takes the Name branch and not
        // ContactNameDetails.
        this.NameDetails.WriteSparseXml(writer, "Name");
        writer.WriteElementString("Position", this.Position);

        writer.WriteEndElement();
    }

    /// <summary>
    /// Gets the technician as a report array
    /// </summary>
    public ReportRecord[] ToReportArray(SessionReportOptions options, TestResultsCollection results)
    {
        List<ReportRecord> list = [];

        // Each header appears only when found in the options and marked for display; order is ID,
        // name, position.
        SessionHeaderOption id = options.Headers.FindHeaderByName("OperatorID");
        if (id != null && id.Display)
        {
            list.Add(results.GetReportRecord(id, "Operator ID", this.ID));
        }

        SessionHeaderOption technician = options.Headers.FindHeaderByName("Operator");
        if (technician != null && technician.Display)
        {
            list.Add(results.GetReportRecord(technician, "Operator", this.NameDetails.FullName));
        }

        SessionHeaderOption position = options.Headers.FindHeaderByName("OperatorPosition");
        if (position != null && position.Display)
        {
            list.Add(results.GetReportRecord(position, "Position", this.Position));
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns operator as a ListRecord array in order to simplify report generation
    /// </summary>
    public ListRecord[] ToReportRecordArray(SessionReportOptions options, TestResultsCollection results)
    {
        List<ListRecord> list = [];

        SessionHeaderOption id = options.Headers.FindHeaderByName("OperatorID");
        if (id != null && id.Display)
        {
            list.Add(results.GetListRecord(id, "Operator ID", this.ID));
        }

        SessionHeaderOption technician = options.Headers.FindHeaderByName("Operator");
        if (technician != null && technician.Display)
        {
            list.Add(results.GetListRecord(technician, "Operator", this.NameDetails.FullName));
        }

        SessionHeaderOption position = options.Headers.FindHeaderByName("OperatorPosition");
        if (position != null && position.Display)
        {
            list.Add(results.GetListRecord(position, "Position", this.Position));
        }

        return list.ToArray();
    }

    /// <summary>
    /// Get a technician instance from the current window user
    /// </summary>
    public static Technician GetTechnicianFromCurrentUser()
    {
        Technician technician = new Technician();

        // Any failure reading the user name is swallowed, leaving the ID empty.
        try
        {
            technician.ID = Environment.UserName;
        }
        catch
        {
        }

        return technician;
    }

    /// <summary>
    /// Reads the data into memory
    /// </summary>
    public void Read(ProjectReader reader)
    {
        // The file version is read and ignored; the layout must stay ID, name details, position.
        _ = reader.ReadInt16();

        this.ID = reader.ReadString();
        reader.ReadClassData<ContactNameDetails>(this.NameDetails);
        this.Position = reader.ReadString();
    }

    /// <summary>
    /// Writes the data to the file
    /// </summary>
    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);

        int bytes = writer.WriteString(this.ID);
        bytes += writer.WriteObject(this.NameDetails);
        bytes += writer.WriteString(this.Position);

        // The 2 counts the Int16 file version ahead of the fields.
        return 2 + bytes;
    }
}

public static class TechnicianDisplayExtensions
{
    public static bool DoNotDisplay(this TechnicianDisplay options)
    {
        // True only when no flag at all is set.
        return options == TechnicianDisplay.None;
    }
    
    public static bool DisplayTechnician(this TechnicianDisplay options)
    {
        return (options & TechnicianDisplay.Technician) == TechnicianDisplay.Technician;
    }

    public static bool DisplayPosition(this TechnicianDisplay options)
    {
        return (options & TechnicianDisplay.Position) == TechnicianDisplay.Position;
    }

    public static bool DisplayID(this TechnicianDisplay options)
    {
        return (options & TechnicianDisplay.ID) == TechnicianDisplay.ID;
    }

    public static bool DisplayAll(this TechnicianDisplay options)
    {
        // True only when every flag in All is set, not when any one is.
        return (options & TechnicianDisplay.All) == TechnicianDisplay.All;
    }

    public static string ToXmlString(this TechnicianDisplay options)
    {
        // Flag names joined by ", " become "|"-separated, which is the form ParseXml splits on.
        return options.ToString().Replace(", ", "|");
    }
}

public static class TechnicianDisplayClass
{
    public static TechnicianDisplay ParseXml(string value)
    {
        // Each part must match an enum name exactly; unknown or empty parts add nothing, so bad
        // input yields None.
        string[] strings = value.Split('|');
        TechnicianDisplay options = TechnicianDisplay.None;

        foreach (string text in strings)
        {
            foreach (TechnicianDisplay result in Enum.GetValues(typeof(TechnicianDisplay)))
            {
                if (result.ToString().Equals(text))
                {
                    options |= result;
                }
            }
        }

        return options;
    }
}
