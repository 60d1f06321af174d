/*
 * Keeps ten display options for the suspected connections view: five display flags, three further
 * flags, a list type and a list-type button flag. It persists them as a versioned binary record
 * and as XML. Setters mark the object dirty on a real change and raise UpdateStateChanged, which
 * StartupConfiguration listens to. The binary format has two versions: the first five booleans
 * appear in every record, while the remaining five fields appear only from version 101 on, the
 * version Write always emits.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

#nullable enable
namespace EVRALIX.Workbench.Configuration
{
  public class SuspectedConnectionsConfiguration : IDSISerializer, IXmlReader
  {
    /// <summary>
    /// 101 is the first version whose records carry the five later fields; Read compares against
    /// it, so a further format change needs a higher number and a matching branch in Read.
    /// </summary>
    private static readonly short FILEVER = 101;
    private bool _displayExternalConnections;
    private bool _displayInternalConnections;
    private bool _displayUpstreamConnections;
    private bool _displayDownStreamConnections;
    private bool _displayChildHeaders;
    private bool _HideConnectionsButtons;
    private bool _HideInternalExternalButtons;
    private bool _ShowObjectRefernces;
    private ConnectionsListType _ListType;
    private bool _HideListTypeButton;
    private bool _updateRequired;

    public event EventHandler? UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e)
    {
      if (this.UpdateStateChanged == null)
        return;
      this.UpdateStateChanged(this, e);
    }

    public bool HideConnectionsButtons
    {
      get => this._HideConnectionsButtons;
      set
      {
        if (this._HideConnectionsButtons == value)
          return;
        this._HideConnectionsButtons = value;
        this.UpdateRequired = true;
      }
    }

    public bool HideInternalExternalButtons
    {
      get => this._HideInternalExternalButtons;
      set
      {
        if (this._HideInternalExternalButtons == value)
          return;
        this._HideInternalExternalButtons = value;
        this.UpdateRequired = true;
      }
    }

    public bool ShowObjectRefernces
    {
      get => this._ShowObjectRefernces;
      set
      {
        if (this._ShowObjectRefernces == value)
          return;
        this._ShowObjectRefernces = value;
        this.UpdateRequired = true;
      }
    }

    public bool DisplayExternalConnections
    {
      get => this._displayExternalConnections;
      set
      {
        if (this._displayExternalConnections == value)
          return;
        this._displayExternalConnections = value;
        this.UpdateRequired = true;
      }
    }

    public ConnectionsListType ListType
    {
      get => this._ListType;
      set
      {
        if (this._ListType == value)
          return;
        this._ListType = value;
        this.UpdateRequired = true;
      }
    }

    public bool HideListTypeButton
    {
      get => this._HideListTypeButton;
      set
      {
        if (this._HideListTypeButton == value)
          return;
        this._HideListTypeButton = value;
        this.UpdateRequired = true;
      }
    }

    public bool DisplayInternalConnections
    {
      get => this._displayInternalConnections;
      set
      {
        if (this._displayInternalConnections == value)
          return;
        this._displayInternalConnections = value;
        this.UpdateRequired = true;
      }
    }

    public bool DisplayUpstreamConnections
    {
      get => this._displayUpstreamConnections;
      set
      {
        if (this._displayUpstreamConnections == value)
          return;
        this._displayUpstreamConnections = value;
        this.UpdateRequired = true;
      }
    }

    public bool DisplayDownStreamConnections
    {
      get => this._displayDownStreamConnections;
      set
      {
        if (this._displayDownStreamConnections == value)
          return;
        this._displayDownStreamConnections = value;
        this.UpdateRequired = true;
      }
    }

    public bool DisplayChildHeaders
    {
      get => this._displayChildHeaders;
      set
      {
        if (this._displayChildHeaders == value)
          return;
        this._displayChildHeaders = value;
        this.UpdateRequired = true;
      }
    }

    /// <summary>
    /// Every assignment raises UpdateStateChanged, true or false alike; ResetUpdateRequired is the
    /// way to clear the flag without an event.
    /// </summary>
    public bool UpdateRequired
    {
      get => this._updateRequired;
      set
      {
        this._updateRequired = value;
        this.OnUpdateStateChanged(EventArgs.Empty);
      }
    }

    public void ResetUpdateRequired() => this._updateRequired = false;

    private void Member_UpdateStateChanged(object? sender, EventArgs e)
    {
      this.UpdateRequired = true;
    }

    /// <summary>
    /// All five display flags start true, the three other flags and the list-type button flag start
    /// false, and the list type starts as FaultGroupItem_Connections. On a freshly built object
    /// these defaults are what the later five fields keep after reading a version-100 record, since
    /// Read does not touch them then.
    /// </summary>
    public SuspectedConnectionsConfiguration()
    {
      this._displayExternalConnections = true;
      this._displayInternalConnections = true;
      this._displayUpstreamConnections = true;
      this._displayDownStreamConnections = true;
      this._displayChildHeaders = true;
      this._HideConnectionsButtons = false;
      this._HideInternalExternalButtons = false;
      this._ShowObjectRefernces = false;
      this._ListType = ConnectionsListType.FaultGroupItem_Connections;
      this._HideListTypeButton = false;
      this._updateRequired = false;
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Removes every handler from UpdateStateChanged, including the owner's, walking a snapshot of
    /// the invocation list so removal during the loop is allowed; with disposing false it does
    /// nothing.
    /// </summary>
    public void Dispose(bool disposing)
    {
      if (!disposing || this.UpdateStateChanged == null)
        return;
      foreach (EventHandler eventHandler in this.UpdateStateChanged.GetInvocationList())
        this.UpdateStateChanged -= eventHandler;
    }

    /// <summary>
    /// Reads fields in Write's order, and the version short decides how far to go. For a
    /// version-100 record it stops after the five display booleans, leaving the later five fields
    /// with their current values. For 101 or later it reads three booleans, a list-type byte cast
    /// without a range check, and a final boolean. Fields are assigned directly, so no
    /// UpdateStateChanged fires.
    /// </summary>
    public void Read(ProjectReader reader)
    {
      int version = reader.ReadInt16();
      this._displayExternalConnections = reader.ReadBoolean();
      this._displayInternalConnections = reader.ReadBoolean();
      this._displayUpstreamConnections = reader.ReadBoolean();
      this._displayDownStreamConnections = reader.ReadBoolean();
      this._displayChildHeaders = reader.ReadBoolean();
      if (version < 101)
        return;
      this._HideConnectionsButtons = reader.ReadBoolean();
      this._HideInternalExternalButtons = reader.ReadBoolean();
      this._ShowObjectRefernces = reader.ReadBoolean();
      this._ListType = (ConnectionsListType) reader.ReadByte();
      this._HideListTypeButton = reader.ReadBoolean();
    }

    /// <summary>
    /// Always writes the version-101 layout and returns its fixed size of 12: a 2-byte version,
    /// nine 1-byte booleans and one byte for the list type, 2 + 9 + 1 = 12.
    /// </summary>
    public int Write(ProjectWriter writer)
    {
      writer.Write(SuspectedConnectionsConfiguration.FILEVER);
      writer.Write(this._displayExternalConnections);
      writer.Write(this._displayInternalConnections);
      writer.Write(this._displayUpstreamConnections);
      writer.Write(this._displayDownStreamConnections);
      writer.Write(this._displayChildHeaders);
      writer.Write(this._HideConnectionsButtons);
      writer.Write(this._HideInternalExternalButtons);
      writer.Write(this._ShowObjectRefernces);
      writer.Write((byte) this._ListType);
      writer.Write(this._HideListTypeButton);
      return 12;
    }

    /// <summary>
    /// Matches one XML element name to its field and returns false for unknown names. Tag strings,
    /// including DisplayChildHeaaders and ShowObjectRefernces as spelled, must stay identical to
    /// those in WriteXml, or saved XML stops loading into those fields. ListType text goes through
    /// ConnectionsListTypeClass.ParseString, with a missing value passed as an empty string.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
      if (NodeName.Equals("DisplayExternalConnections"))
        this._displayExternalConnections = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("DisplayInternalConnections"))
        this._displayInternalConnections = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("DisplayUpstreamConnections"))
        this._displayUpstreamConnections = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("DisplayDownStreamConnections"))
        this._displayDownStreamConnections = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("DisplayChildHeaaders"))
        this._displayChildHeaders = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("HideConnectionsButtons"))
        this._HideConnectionsButtons = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("HideInternalExternalButtons"))
        this._HideInternalExternalButtons = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("ShowObjectRefernces"))
        this._ShowObjectRefernces = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("ListType"))
        this._ListType = ConnectionsListTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
      else if (NodeName.Equals("HideListTypeButton"))
        this._HideListTypeButton = reader.ReadBooleanNodeValue(NodeName);
      else
        return false;
      return true;
    }

    /// <summary>
    /// Writes the booleans with ToString and the list type through
    /// ConnectionsListTypeClass.ToXmlString, the counterpart of the ParseString call in Import, so
    /// both must agree on the text for a saved value to load back.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement("SuspectedConnectionsConfiguration");
      writer.WriteElementString("DisplayExternalConnections", this._displayExternalConnections.ToString());
      writer.WriteElementString("DisplayInternalConnections", this._displayInternalConnections.ToString());
      writer.WriteElementString("DisplayUpstreamConnections", this._displayUpstreamConnections.ToString());
      writer.WriteElementString("DisplayDownStreamConnections", this._displayDownStreamConnections.ToString());
      writer.WriteElementString("DisplayChildHeaaders", this._displayChildHeaders.ToString());
      writer.WriteElementString("HideConnectionsButtons", this._HideConnectionsButtons.ToString());
      writer.WriteElementString("HideInternalExternalButtons", this._HideInternalExternalButtons.ToString());
      writer.WriteElementString("ShowObjectRefernces", this._ShowObjectRefernces.ToString());
      writer.WriteElementString("ListType", ConnectionsListTypeClass.ToXmlString(this._ListType));
      writer.WriteElementString("HideListTypeButton", this._HideListTypeButton.ToString());
      writer.WriteEndElement();
    }
  }
}
