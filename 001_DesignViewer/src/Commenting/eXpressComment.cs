using System.Text;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Tests;
using EVRALIX.Xml;

namespace DesignViewer.Commenting;

/// <summary>
/// A review comment on a design element. Every tracked property setter marks it as needing an
/// update when its value changes, and it can be read from and written to both XML formats.
/// </summary>
public class eXpressComment : IXmlReaderPreProcess, IXmlReader, IDisposable
{
    public event EventHandler UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    private Guid globalID = Guid.Empty;

    /// <summary>
    /// Unique identifier for this comment.
    /// </summary>
    public Guid GlobalID
    {
        get => globalID;
        set
        {
            if (globalID != value)
            {
                globalID = value;
                UpdateRequired = true;
            }
        }
    }

    private string label = "";

    /// <summary>
    /// Label for this comment.
    /// </summary>
    public string Label
    {
        get => label;
        set
        {
            if (label != value)
            {
                label = value;
                UpdateRequired = true;
            }
        }
    }

    private string commentText = "";

    /// <summary>
    /// Comment text for this comment.
    /// </summary>
    public string CommentText
    {
        get => commentText;
        set
        {
            if (commentText != value)
            {
                commentText = value;
                UpdateRequired = true;
            }
        }
    }

    private CommentElement primaryElement;

    /// <summary>
    /// Primary element commented on.
    /// </summary>
    public CommentElement PrimaryElement
    {
        get => primaryElement;
        set
        {
            if (primaryElement != value)
            {
                primaryElement = value;
                UpdateRequired = true;
            }
        }
    }

    private CommentElement secondaryElement;

    /// <summary>
    /// Optional secondary element commented on.
    /// </summary>
    public CommentElement SecondaryElement
    {
        get => secondaryElement;
        set
        {
            if (secondaryElement != value)
            {
                secondaryElement = value;
                UpdateRequired = true;
            }
        }
    }

    private ProposedValue proposedValue;

    /// <summary>
    /// Proposed value for this comment.
    /// </summary>
    public ProposedValue ProposedValue
    {
        get => proposedValue;
        set
        {
            if (proposedValue != value)
            {
                proposedValue = value;
                UpdateRequired = true;
            }
        }
    }

    /// <summary>
    /// Optional ID of another comment to which this comment is a response.
    /// </summary>
    private Guid responseTo = Guid.Empty;

    public Guid ResponseTo
    {
        get => responseTo;
        set
        {
            if (responseTo != value)
            {
                responseTo = value;
                UpdateRequired = true;
            }
        }
    }

    private CommentSource source;

    /// <summary>
    /// Source of the comment. Will be the default if not set.
    /// </summary>
    public CommentSource Source
    {
        get => source;
        set
        {
            if (source != value)
            {
                source = value;
                UpdateRequired = true;
            }
        }
    }

    private CommentType type;
    private CommentStatus status;

    public CommentType Type
    {
        get => type;
        set
        {
            if (type != value)
            {
                type = value;
                UpdateRequired = true;
            }
        }
    }

    public CommentStatus Status
    {
        get => status;
        set
        {
            if (status != value)
            {
                status = value;
                UpdateRequired = true;
            }
        }
    }

    /// <summary>
    /// Plain auto-properties: changing these does not set UpdateRequired.
    /// </summary>
    public string ModelFilename { get; set; } = string.Empty;
    public string ForModelID { get; set; } = string.Empty;

    /// <summary>
    /// Indicates that this comment has been found (is on the current model).
    /// </summary>
    internal bool FoundComment { get; set; }
    private bool updateRequired;

    /// <summary>
    /// Indicates that this comment has been updated.
    /// </summary>
    public bool UpdateRequired
    {
        get => updateRequired;
        set
        {
            // Raises UpdateStateChanged only on a real transition, so setting true twice notifies
            // once.
            if (updateRequired != value)
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Writes the backing field, so clearing the flag never raises UpdateStateChanged; listeners
    /// see only the change to true, and a later edit will raise it again.
    /// </summary>
    public void ResetUpdateRequired()
    {
        updateRequired = false;
    }

    /// <summary>
    /// Instantiate a default object.
    /// </summary>
    public eXpressComment()
    {
    }

    /// <summary>
    /// Instantiate a comment object from a design object.
    /// </summary>
    /// <param name="designObject">Design object to use for instantiation.</param>
    public eXpressComment(DesignObject designObject)
    {
        // Assigned through the property, so every comment built from an element starts with
        // UpdateRequired true. No handler can be attached yet, so the change raises no visible
        // event.
        GlobalID = Guid.NewGuid();

        if (designObject != null)
            PrimaryElement = new CommentElement(designObject);
    }

    /// <summary>
    /// Instantiate a comment object from a design comments object.
    /// </summary>
    /// <param name="designComments">Design comments object to use for instantiation.</param>
    public eXpressComment(DesignComments designComments)
    {
        GlobalID = Guid.NewGuid();

        if (designComments != null)
            PrimaryElement = new CommentElement(designComments);
    }

    /// <summary>
    /// Instantiate a comment object from a test object.
    /// </summary>
    /// <param name="test">Test object to use for instantiation.</param>
    public eXpressComment(Test test)
    {
        GlobalID = Guid.NewGuid();

        if (test != null)
            PrimaryElement = new CommentElement(test);
    }

    /// <summary>
    /// Instantiate a comment object from a port object.
    /// </summary>
    /// <param name="port">Port object to use for instantiation.</param>
    public eXpressComment(Port port)
    {
        GlobalID = Guid.NewGuid();

        // Both the port and its parent must be present. Otherwise neither element is set and
        // PrimaryElement stays null, even though the port itself was given.
        if (port != null && port.ParentObject != null)
        {
            PrimaryElement = new CommentElement(port);
            SecondaryElement = new CommentElement(port.ParentObject);
        }
    }

    /// <summary>
    /// Instantiate a comment object from a function object.
    /// </summary>
    /// <param name="function">Function object to use for instantiation.</param>
    public eXpressComment(Function function)
    {
        GlobalID = Guid.NewGuid();

        // As with ports, a function without a parent item gets no primary or secondary element.
        if (function != null && function.ParentItemObject != null)
        {
            PrimaryElement = new CommentElement(function);
            SecondaryElement = new CommentElement(function.ParentItemObject);
        }
    }

    /// <summary>
    /// Instantiate a comment object from a failure mode object.
    /// </summary>
    /// <param name="failureMode">Failure Mode object to use for instantiation.</param>
    public eXpressComment(FailureMode failureMode)
    {
        GlobalID = Guid.NewGuid();

        if (failureMode != null && failureMode.ParentItemObject != null)
        {
            PrimaryElement = new CommentElement(failureMode);
            SecondaryElement = new CommentElement(failureMode.ParentItemObject);
        }
    }

    /// <summary>
    /// Instantiate a comment object from a net object.
    /// </summary>
    /// <param name="net">Net object to use for instantiation.</param>
    public eXpressComment(Net net)
    {
        GlobalID = Guid.NewGuid();

        if (net != null)
        {
            PrimaryElement = new CommentElement(net);
        }
    }

    /// <summary>
    /// Initialize the MLReader.
    /// </summary>
    /// <param name="reader">MLReader object</param>
    public void InitializeReader(MlReader reader)
    {
        //	read attributes from current node

        if (reader.Reader.HasAttributes)
        {
            while (reader.Reader.MoveToNextAttribute())
            {
                var attrib = reader.Reader.Name;

                if (attrib.Equals("type"))
                {
                    // An unrecognised type or status string is ignored, and the field keeps its
                    // current value.
                    if (CommentTypeClass.TryParseString(reader.Reader.Value, out var outType))
                    {
                        type = outType;
                    }
                }
                else if (attrib.Equals("status"))
                {
                    if (CommentStatusClass.TryParseString(reader.Reader.Value, out var outStatus))
                    {
                        status = outStatus;
                    }
                }
            }

            // Moves the reader from the last attribute back to the element so that reading of the
            // child nodes starts from the element.
            reader.Reader.MoveToElement();
        }
    }

    /// <summary>
    /// Import comment data into this comment object.
    /// </summary>
    /// <param name="reader">XML reader object.</param>
    /// <param name="NodeName">Name of node to read in.</param>
    /// <returns>True if node was imported successfully. False if not.</returns>
    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("Global_ID"))
        {
            if (Guid.TryParse(reader.ReadTextNodeValue(NodeName), out var id))
            {
                globalID = id;
            }
        }
        else if (NodeName.Equals("Label"))
        {
            label = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else if (NodeName.Equals("CommentText"))
        {
            commentText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else if (NodeName.Equals("PrimaryElement"))
        {
            var outPrimaryElement = reader.ReadClassData<CommentElement>(NodeName);

            if (outPrimaryElement != null)
            {
                primaryElement = outPrimaryElement;
            }
        }
        else if (NodeName.Equals("SecondaryElement"))
        {
            var outSecondaryElement =
                reader.ReadClassData<CommentElement>(NodeName);

            if (outSecondaryElement != null)
            {
                secondaryElement = outSecondaryElement;
            }
        }
        else if (NodeName.Equals("ProposedValue"))
        {
            var outProposedValue = reader.ReadClassData<ProposedValue>(NodeName);

            if (outProposedValue != null)
            {
                proposedValue = outProposedValue;
            }
        }
        else if (NodeName.Equals("ResponseTo"))
        {
            if (Guid.TryParse(reader.ReadTextNodeValue(NodeName), out var id))
            {
                responseTo = id;
            }
        }
        else if (NodeName.Equals("For_Model"))
        {
            // Only the id attribute is read here. The method then returns false even though the
            // node was handled, unlike the other known nodes.
            ForModelID = reader.ReadAttributeTextValue("id");
            reader.Reader.MoveToContent();
            return false;
        }
        else if (NodeName.Equals("Source"))
        {
            var outSource = reader.ReadClassData<CommentSource>(NodeName);

            if (outSource != null)
            {
                source = outSource;
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Write out xml to file.
    /// </summary>
    /// <param name="writer">The output reference</param>
    /// <param name="designComments">The design comments object in-progress, used to write out title and revision information.</param>
    public void WriteXml(System.Xml.XmlWriter writer, DesignComments designComments)
    {
        writer.WriteStartElement("Comment");

        // Attributes must be written before any child element. A default type or status is left
        // out and not written as an attribute.
        if (Type != CommentType.Default)
        {
            writer.WriteAttributeString("type", CommentTypeClass.ToXmlString(Type));
        }

        if (Status != CommentStatus.Default)
        {
            writer.WriteAttributeString("status", CommentStatusClass.ToXmlString(Status));
        }

        if (GlobalID != Guid.Empty)
        {
            writer.WriteElementString("Global_ID", GlobalID.ToString());
        }

        // A whitespace-only label or text is not written, so it reads back as an empty string.
        if (!string.IsNullOrWhiteSpace(Label))
        {
            writer.WriteElementString("Label", Label);
        }

        if (!string.IsNullOrWhiteSpace(CommentText))
        {
            writer.WriteElementString("CommentText", CommentText);
        }

        PrimaryElement?.WriteXml(writer, "PrimaryElement");
        SecondaryElement?.WriteXml(writer, "SecondaryElement");

        //	write out model ID details

        writer.WriteStartElement("For_Model");
        writer.WriteAttributeString("id_type", "eXpressID");
        writer.WriteAttributeString("id", ForModelID); //	<-- THIS HAS TO MATCH THE MODEL BEING EDITED OR THE MODEL HAS TO BE SAVED AND THEN RELOADED

        if (designComments != null)
        {
            writer.WriteElementString("title", designComments.Title);
            writer.WriteElementString("revision", designComments.Revision);
        }

        writer.WriteEndElement();

        ProposedValue?.WriteXml(writer);

        if (ResponseTo != Guid.Empty)
        {
            writer.WriteElementString("ResponseTo", ResponseTo.ToString());
        }

        Source?.WriteXml(writer);

        writer.WriteEndElement();
    }



    public void WriteeXpressMLXml(System.Xml.XmlWriter writer, ProjectData design, DesignInstance designInstance,
        DesignComments designComments, Guid global_Batch_ID)
    {
        writer.WriteStartElement("Comment");

        if (Type != CommentType.Default)
        {
            writer.WriteAttributeString("type", CommentTypeClass.ToXmlString(Type));
        }

        if (Status != CommentStatus.Default)
        {
            writer.WriteAttributeString("status", CommentStatusClass.ToXmlString(Status));
        }

        if (GlobalID != Guid.Empty)
        {
            writer.WriteElementString("Global_ID", GlobalID.ToString());
        }

        if (!string.IsNullOrWhiteSpace(Label))
        {
            writer.WriteElementString("Label", Label);
        }
        else if (ProposedValue != null)
        {
            // Supplies a label when none is set. For example, FieldType Attribute, FieldName
            // Length, current 10 and new 12 give "Change Attribute Length from 10 to 12".
            writer.WriteElementString("Label",
                $"Change {ProposedValue.FieldType} {ProposedValue.FieldName} from {ProposedValue.CurrentValue} to {ProposedValue.NewValue}");
        }

        if (!string.IsNullOrWhiteSpace(CommentText))
        {
            writer.WriteElementString("CommentText", CommentText);
        }

        PrimaryElement?.WriteeXpressML(writer, "PrimaryElement", design);
        SecondaryElement?.WriteeXpressML(writer, "SecondaryElement", design);

        //	write out model ID details
        if (designInstance != null)
        {
            writer.WriteStartElement("For_Model");
            writer.WriteAttributeString("id_type", "eXpressID");
            writer.WriteAttributeString("id", designInstance.Model_Ext_ID); //	<-- THIS HAS TO MATCH THE MODEL BEING EDITED OR THE MODEL HAS TO BE SAVED AND THEN RELOADED

            if (designComments != null)
            {
                writer.WriteElementString("revision", designComments.Revision);
            }

            writer.WriteEndElement();
        }

        ProposedValue?.WriteeXpressMLXml(writer, design);

        if (ResponseTo != Guid.Empty)
        {
            writer.WriteElementString("ResponseTo", ResponseTo.ToString());
        }

        if (Source != null)
        {
            Source.WriteeXpressMLXml(writer, global_Batch_ID);
        }
        else
        {
            // Falls back to the default source, so this format always contains a source entry.
            CommentSource.Default.WriteeXpressMLXml(writer, global_Batch_ID);
        }

        writer.WriteEndElement();
    }

    /// <summary>
    /// Indicates if two comments are equal.
    /// </summary>
    /// <param name="other">The comment to compare to</param>
    /// <returns>True if the comments are equal in all relevant ways. False otherwise.</returns>
    public bool Equals(eXpressComment other)
    {
        if (other == null)
            return false;

        //	if both comments have GUIDs, then the easiest way to compare them is via the GUID

        if (GlobalID != Guid.Empty && other.GlobalID != Guid.Empty)
            return GlobalID == other.GlobalID;

        string str1, str2;

        //	otherwise compare the ID, ID type and element type of the two primary elements and
        //	the field names of the two proposed value objects

        if (PrimaryElement?.ElementID != other.PrimaryElement?.ElementID)
            return false;

        if (PrimaryElement?.IdType != other.PrimaryElement?.IdType)
            return false;

        if (PrimaryElement?.ElementType != other.PrimaryElement?.ElementType)
            return false;

        // A null proposed value and a null field name both compare as empty, so they match each
        // other.
        str1 = ProposedValue?.FieldName ?? string.Empty;
        str2 = other.ProposedValue?.FieldName ?? string.Empty;

        return str1 == str2;
    }

    /// <summary>
    /// Copy data from one comment to another.
    /// </summary>
    /// <param name="source">The comment to be copied from</param>
    public void CopyData(eXpressComment source)
    {
        if (source == null)
            return;

        // Only an empty GlobalID is filled from the source; an existing one is kept.
        if (GlobalID == Guid.Empty && source.GlobalID != Guid.Empty)
            GlobalID = source.GlobalID;

        Label = source.Label;
        CommentText = source.CommentText;
        PrimaryElement = source.PrimaryElement;
        SecondaryElement = source.SecondaryElement;
        ProposedValue = source.ProposedValue;
        Type = source.Type;
        Status = source.Status;
        Source = source.Source;

        // Set even when nothing was copied, so every call marks this comment as updated.
        UpdateRequired = true;
    }

    #region IDisposable

    /// <summary>
    /// Dispose of this comment, clearing its update event handlers.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            //	clear out the update event handler list

            if (UpdateStateChanged != null)
            {
                // Removes each subscriber one by one so that the comment no longer holds
                // references to its listeners after disposal.
                foreach (var h in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    UpdateStateChanged -= h;
            }
        }
    }

    #endregion IDisposable

    /// <summary>
    /// With a proposed value of FieldName Length and NewValue 12, gives "Summary of changes:"
    /// followed by a line break and "Change Length to 12". Without one, only the heading is
    /// returned.
    /// </summary>
    public string ChangesSummaryText()
    {
        var sbSummary = new StringBuilder();

        sbSummary.Append("Summary of changes:");

        if (ProposedValue != null)
        {
            sbSummary.AppendLine();
            sbSummary.Append($"Change {ProposedValue.FieldName} to {ProposedValue.NewValue}");
        }

        return sbSummary.ToString();
    }
}
