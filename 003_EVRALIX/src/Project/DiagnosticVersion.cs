using EVRALIX.Enums;
using EVRALIX.Serialization;

namespace EVRALIX.Project;

/// <summary>
/// Version of a Diagnostic File.
/// </summary>
public class DiagnosticVersion : ProjectVersion, IDSISerializer, Xml.IXmlReader, IDSIEmbeddedSerializer
{
    /// <summary>
    /// Version number written after the base data in plain binary; Read skips it without checking.
    /// </summary>
    private static readonly short FILEVER = 100;
    private static readonly short EmbeddedFILEVER = 100;

    private Types.Tool exportTool = new();

    /// <summary>
    /// Tool that the user exports this diagnostic using.
    /// </summary>
    public Types.Tool ExportTool
    {
        get => exportTool;
        set 
        {
            // The handler moves only when the tool really changes, so the same instance is never
            // subscribed twice.
            if(exportTool != value)
            {
                if (exportTool != null)
                    exportTool.UpdateStateChanged -= Object_UpdateStateChanged;
                exportTool = value;
                // Replacing the tool marks the version as needing an update even when the new tool
                // holds the same data.
                UpdateRequired = true;
                if (exportTool != null)
                    exportTool.UpdateStateChanged += Object_UpdateStateChanged;
            }
        }
    }

    public DiagnosticVersion() : base()
    {
        // The default tool is created with the field, so its handler is wired here, not through
        // the ExportTool setter.
        exportTool.UpdateStateChanged += Object_UpdateStateChanged;
    }

    /// <summary>
    /// Read the version from binary (unencoded).
    /// </summary>
    /// <param name="reader">Reader to read from.</param>
    public override void Read(ProjectReader reader)
    {
        base.Read(reader);
        // Skips the version number that Write put after the base data; Read must keep this order
        // in step with Write.
        reader.ReadInt16();
        reader.ReadClassData(ExportTool);
    }

    /// <summary>
    /// Read the version from binary in encoded format.
    /// </summary>
    /// <param name="reader">Reader to read from.</param>
    public override void ReadEmbeddedFormat(ProjectReader reader)
    {
        base.ReadEmbeddedFormat(reader);
        reader.ReadInt16();
        reader.ReadEmbeddedClassData(ExportTool);
    }

    /// <summary>
    /// Write the version to binary.
    /// </summary>
    /// <param name="writer">Writer to write to.</param>
    public override int Write(ProjectWriter writer)
    {
        int count = base.Write(writer);
        writer.Write(FILEVER);
        count += writer.WriteObject(ExportTool);
        // The 2 counts the Int16 version number, which the writer call does not report.
        return 2 + count ;
    }

    /// <summary>
    /// Write the version to binary in encoded format.
    /// </summary>
    /// <param name="writer">Writer to write to.</param>
    public override int WriteEmbeddedFormat(ProjectWriter writer)
    {
        int count = base.WriteEmbeddedFormat(writer);
        writer.Write(EmbeddedFILEVER);
        count += writer.WriteEmbeddedObject(ExportTool);
        return 2 + count ;
    }

    bool Xml.IXmlReader.Import(Xml.MlReader reader, string NodeName)
    {
        if (!base.Import(reader, NodeName))
        {
            // Both "Tool" and "ExportTool" come in as the export tool, matching the two names
            // WriteXml can write.
            if (NodeName.Equals("Tool") || NodeName.Equals("ExportTool"))
            {
                // A missing Name or Version attribute becomes an empty string rather than null.
                ExportTool = new Types.Tool(reader.Reader.GetAttribute("Name") ?? string.Empty,
                    reader.Reader.GetAttribute("Version") ?? string.Empty);
                reader.ReadToEndElement(NodeName);
            }
            else
                return false;
        }
        return true;
    }

    /// <summary>
    /// Write the version to XML MultiLanguage format.
    /// </summary>
    /// <param name="writer">Writer to write to.</param>
    /// <param name="localName">Name of the version.</param>
    public override void WriteXml(System.Xml.XmlWriter writer, string localName)
    {
        WriteXml(writer, localName, false);
    }

    public void WriteXml(System.Xml.XmlWriter writer, string localName, bool strictDiagML)
    {
        writer.WriteStartElement(localName);
        // The date written is the current local date at write time, not a stored value.
        writer.WriteElementString("Date", string.Format("{0:yyyy-MM-dd}", DateTime.Now));
        writer.WriteElementString("Revision", Revision.ToString());

        if (Implementer.Trim().Length > 0)
            writer.WriteElementString("Implementer", Implementer);
        // Strict output writes the export tool as "Tool" and leaves out the publisher tool.
        if (strictDiagML)
        {
            if (exportTool != null && exportTool.HasData)
                exportTool.WriteXml(writer, "Tool");
        }
        else
        {
            if (exportTool != null && exportTool.Name != null && exportTool.Name.Length > 0)
                exportTool.WriteXml(writer, "ExportTool");
            if (publishTool != null && publishTool.Name != null && publishTool.Name.Length > 0)
                publishTool.WriteXml(writer, "PublisherTool");
        }
        if (Purpose.Trim().Length > 0)
            writer.WriteElementString("Purpose", Purpose);
        if (History.Trim().Length > 0)
            writer.WriteElementString("History", History);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Does this version have any data to write on the Diagnostic element?
    /// </summary>
    public bool HasData
    {
        get
        {
            // Unlike WriteXml, whitespace-only text still counts as data here.
            return !string.IsNullOrEmpty(Revision) || !string.IsNullOrEmpty(Implementer) ||
                !string.IsNullOrEmpty(Purpose) || !string.IsNullOrEmpty(History) || exportTool.HasData;
        }
    }
}
