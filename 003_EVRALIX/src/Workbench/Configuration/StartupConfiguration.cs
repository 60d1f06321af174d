/*
 * Holds the workbench's startup settings (an operating mode, two display flags, a default layout
 * name and ID, a StartupProportions and six child configuration objects) and saves them either as
 * a versioned binary record through ProjectWriter/ProjectReader or as XML. A dirty flag ties the
 * parts together. Each setter that changes a value sets UpdateRequired, whose setter raises
 * UpdateStateChanged. The constructor also subscribes to every child's UpdateStateChanged, so a
 * change inside a child marks this object dirty too. Read and Write must visit the fields in the
 * same order, and Dispose detaches the child subscriptions before disposing the children.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

#nullable enable
namespace EVRALIX.Workbench.Configuration
{
  public class StartupConfiguration : IDSISerializer, IXmlReader, IDisposable
  {
    /// <summary>
    /// Version tag written as the first short of every binary record; Read consumes that short
    /// without checking it, so a format change here needs matching handling in Read.
    /// </summary>
    private static readonly short FILEVER = 100;
    private OperatingMode _mode;
    private bool monitorModeActive;
    private bool viewToolTipsActive;
    private StartupProportions _startupProportions;
    private string _defaultLayout;
    private int _defaultLayoutID;
    private ResolutionHistoryConfiguration _resolutionHistoryConfiguration;
    private SuspectListConfiguration _suspectListConfiguration;
    private SuspectedConnectionsConfiguration _suspectedConnectionsConfiguration;
    private GuidedTroubleshootingConfiguration _guidedTroubleshootingConfiguration;
    private TestResultsStartupConfiguration _testResultsConfiguration;
    private IsolationSequenceConfiguration _isolationSequenceConfiguration;
    /// <summary>
    /// Dirty flag set by every value setter and by child notifications; it is cleared only through
    /// ResetUpdateRequired or by assigning false.
    /// </summary>
    private bool _updateRequired;

    public event EventHandler? UpdateStateChanged;

    /// <summary>
    /// Raises UpdateStateChanged only when a handler is attached; the null check avoids a
    /// NullReferenceException on an event with no subscribers.
    /// </summary>
    private void OnUpdateStateChanged(EventArgs e)
    {
      if (this.UpdateStateChanged == null)
        return;
      this.UpdateStateChanged(this, e);
    }

    public OperatingMode Mode
    {
      get => this._mode;
      // Setters like this one return early when the value is unchanged, so assigning the same
      // value never marks the configuration dirty or raises the event.
      set
      {
        if (this._mode == value)
          return;
        this._mode = value;
        this.UpdateRequired = true;
      }
    }

    public bool MonitorModeActive
    {
      get => this.monitorModeActive;
      set
      {
        if (this.monitorModeActive == value)
          return;
        this.monitorModeActive = value;
        this.UpdateRequired = true;
      }
    }

    public bool ViewToolTipsActive
    {
      get => this.viewToolTipsActive;
      set
      {
        if (this.viewToolTipsActive == value)
          return;
        this.viewToolTipsActive = value;
        this.UpdateRequired = true;
      }
    }

    public StartupProportions? StartupProportions
    {
      get => this._startupProportions;
      // Only the reference is replaced here, as in the other child setters below; the
      // constructor's subscription stays on the object that was replaced, and the nullable
      // property type lets null in, which Dispose checks for.
      set
      {
        if (this._startupProportions == value)
          return;
        this._startupProportions = value;
        this.UpdateRequired = true;
      }
    }

    /// <summary>
    /// Callers can only read this name; only Read and Import assign it.
    /// </summary>
    public string DefaultLayout => this._defaultLayout;

    public int DefaultLayoutID
    {
      get => this._defaultLayoutID;
      set
      {
        if (this._defaultLayoutID == value)
          return;
        this._defaultLayoutID = value;
        this.UpdateRequired = true;
      }
    }

    public GuidedTroubleshootingConfiguration? GuidedTroubleshootingConfiguration
    {
      get => this._guidedTroubleshootingConfiguration;
      set
      {
        if (this._guidedTroubleshootingConfiguration == value)
          return;
        this._guidedTroubleshootingConfiguration = value;
        this.UpdateRequired = true;
      }
    }

    public ResolutionHistoryConfiguration? ResolutionHistoryConfiguration
    {
      get => this._resolutionHistoryConfiguration;
      set
      {
        if (this._resolutionHistoryConfiguration == value)
          return;
        this._resolutionHistoryConfiguration = value;
        this.UpdateRequired = true;
      }
    }

    public SuspectListConfiguration? SuspectListConfiguration
    {
      get => this._suspectListConfiguration;
      set
      {
        if (this._suspectListConfiguration == value)
          return;
        this._suspectListConfiguration = value;
        this.UpdateRequired = true;
      }
    }

    public SuspectedConnectionsConfiguration? SuspectedConnectionsConfiguration
    {
      get => this._suspectedConnectionsConfiguration;
      set
      {
        if (this._suspectedConnectionsConfiguration == value)
          return;
        this._suspectedConnectionsConfiguration = value;
        this.UpdateRequired = true;
      }
    }

    public TestResultsStartupConfiguration? TestResultsConfiguration
    {
      get => this._testResultsConfiguration;
      set
      {
        if (this._testResultsConfiguration == value)
          return;
        this._testResultsConfiguration = value;
        this.UpdateRequired = true;
      }
    }

    public IsolationSequenceConfiguration? IsolationSequenceConfiguration
    {
      get => this._isolationSequenceConfiguration;
      set
      {
        if (this._isolationSequenceConfiguration == value)
          return;
        this._isolationSequenceConfiguration = value;
        this.UpdateRequired = true;
      }
    }

    public bool UpdateRequired
    {
      get => this._updateRequired;
      // Unlike the value setters this does not compare first: every assignment, true or false,
      // raises UpdateStateChanged, so assigning false notifies subscribers too.
      set
      {
        this._updateRequired = value;
        this.OnUpdateStateChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Clears the flag without raising UpdateStateChanged and without touching the children's own
    /// flags.
    /// </summary>
    public void ResetUpdateRequired() => this._updateRequired = false;

    /// <summary>
    /// Handler attached to every child in the constructor: any UpdateStateChanged a child raises,
    /// whatever its own flag value, sets this flag to true and so notifies this object's
    /// subscribers in turn.
    /// </summary>
    private void Member_UpdateStateChanged(object? sender, EventArgs e)
    {
      this.UpdateRequired = true;
    }

    /// <summary>
    /// Builds every child eagerly, so Read, Write, Import and WriteXml use them without null checks
    /// as long as no setter has replaced one with null. Fields are assigned directly, so
    /// _updateRequired keeps its default of false and no event fires; the layout ID starts at -1.
    /// </summary>
    public StartupConfiguration()
    {
      this._mode = OperatingMode.None;
      this.monitorModeActive = false;
      this.viewToolTipsActive = false;
      this._startupProportions = new StartupProportions();
      this._defaultLayout = string.Empty;
      this._defaultLayoutID = -1;
      this._resolutionHistoryConfiguration = new ResolutionHistoryConfiguration();
      this._suspectedConnectionsConfiguration = new SuspectedConnectionsConfiguration();
      this._suspectListConfiguration = new SuspectListConfiguration();
      this._guidedTroubleshootingConfiguration = new GuidedTroubleshootingConfiguration();
      this._testResultsConfiguration = new TestResultsStartupConfiguration();
      this._isolationSequenceConfiguration = new IsolationSequenceConfiguration();
      // Subscriptions are made only after every child exists; Dispose(bool) removes each with a
      // new delegate to the same method, which delegate removal matches by target and method.
      this._startupProportions.UpdateStateChanged += new EventHandler(this.Member_UpdateStateChanged);
      this._resolutionHistoryConfiguration.UpdateStateChanged += new EventHandler(this.Member_UpdateStateChanged);
      this._suspectedConnectionsConfiguration.UpdateStateChanged += new EventHandler(this.Member_UpdateStateChanged);
      this._suspectListConfiguration.UpdateStateChanged += new EventHandler(this.Member_UpdateStateChanged);
      this._guidedTroubleshootingConfiguration.UpdateStateChanged += new EventHandler(this.Member_UpdateStateChanged);
      this._testResultsConfiguration.UpdateStateChanged += new EventHandler(this.Member_UpdateStateChanged);
      this._isolationSequenceConfiguration.UpdateStateChanged += new EventHandler(this.Member_UpdateStateChanged);
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// With disposing false nothing happens. Otherwise it first strips every handler from this
    /// object's own event, so subscribers are no longer referenced, then for each non-null child
    /// unsubscribes Member_UpdateStateChanged and then disposes that child.
    /// </summary>
    public void Dispose(bool disposing)
    {
      if (!disposing)
        return;
      if (this.UpdateStateChanged != null)
      {
        // GetInvocationList returns a fresh array, so removing handlers from the event while
        // looping over it is allowed.
        foreach (EventHandler handler in this.UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
          this.UpdateStateChanged -= handler;
      }
      if (this._startupProportions != null)
      {
        this._startupProportions.UpdateStateChanged -= new EventHandler(this.Member_UpdateStateChanged);
        this._startupProportions.Dispose();
      }
      if (this._resolutionHistoryConfiguration != null)
      {
        this._resolutionHistoryConfiguration.UpdateStateChanged -= new EventHandler(this.Member_UpdateStateChanged);
        this._resolutionHistoryConfiguration.Dispose();
      }
      if (this._suspectedConnectionsConfiguration != null)
      {
        this._suspectedConnectionsConfiguration.UpdateStateChanged -= new EventHandler(this.Member_UpdateStateChanged);
        this._suspectedConnectionsConfiguration.Dispose();
      }
      if (this._suspectListConfiguration != null)
      {
        this._suspectListConfiguration.UpdateStateChanged -= new EventHandler(this.Member_UpdateStateChanged);
        this._suspectListConfiguration.Dispose();
      }
      if (this._guidedTroubleshootingConfiguration != null)
      {
        this._guidedTroubleshootingConfiguration.UpdateStateChanged -= new EventHandler(this.Member_UpdateStateChanged);
        this._guidedTroubleshootingConfiguration.Dispose();
      }
      if (this._testResultsConfiguration != null)
      {
        this._testResultsConfiguration.UpdateStateChanged -= new EventHandler(this.Member_UpdateStateChanged);
        this._testResultsConfiguration.Dispose();
      }
      // The last child uses an early return rather than an if block, so any code added after it
      // would be skipped whenever this child is null.
      if (this._isolationSequenceConfiguration == null)
        return;
      this._isolationSequenceConfiguration.UpdateStateChanged -= new EventHandler(this.Member_UpdateStateChanged);
      this._isolationSequenceConfiguration.Dispose();
    }

    /// <summary>
    /// Reads fields in exactly the order Write writes them: version short (read and ignored), mode
    /// byte, two booleans, proportions, layout name, layout ID, then the six children. This
    /// object's fields are assigned directly, so reading raises no UpdateStateChanged from here and
    /// leaves UpdateRequired as it was.
    /// </summary>
    public void Read(ProjectReader reader)
    {
      reader.ReadInt16();
      // The byte is cast without a range check, so any value from 0 to 255 becomes an
      // OperatingMode even if no named member has that value.
      this._mode = (OperatingMode) reader.ReadByte();
      this.monitorModeActive = reader.ReadBoolean();
      this.viewToolTipsActive = reader.ReadBoolean();
      this._startupProportions.Read(reader);
      this._defaultLayout = reader.ReadString();
      this._defaultLayoutID = reader.ReadInt32();
      this._resolutionHistoryConfiguration.Read(reader);
      this._suspectListConfiguration.Read(reader);
      this._suspectedConnectionsConfiguration.Read(reader);
      this._guidedTroubleshootingConfiguration.Read(reader);
      this._testResultsConfiguration.Read(reader);
      this._isolationSequenceConfiguration.Read(reader);
    }

    /// <summary>
    /// Returns the byte count of the record. size collects what the children and WriteString
    /// report. The constant 9 covers the fields written directly here at standard binary widths: 2
    /// for the version short, 1 for the mode byte, 1 each for the two booleans and 4 for the layout
    /// ID. With StartupProportions reporting 38, for example, the total is already 9 + 38 = 47
    /// before the layout name and the other children are added.
    /// </summary>
    public int Write(ProjectWriter writer)
    {
      writer.Write(StartupConfiguration.FILEVER);
      writer.Write((byte) this.Mode);
      int size = 0;
      writer.Write(this.monitorModeActive);
      writer.Write(this.viewToolTipsActive);
      size += this._startupProportions.Write(writer);
      size += writer.WriteString(this._defaultLayout);
      writer.Write(this._defaultLayoutID);
      size += this._resolutionHistoryConfiguration.Write(writer);
      size += this._suspectListConfiguration.Write(writer);
      size += this._suspectedConnectionsConfiguration.Write(writer);
      size += this._guidedTroubleshootingConfiguration.Write(writer);
      size += this._testResultsConfiguration.Write(writer);
      size += this._isolationSequenceConfiguration.Write(writer);
      return 9 + size;
    }

    /// <summary>
    /// Handles one XML element named NodeName, returning true if the name is known and false so the
    /// caller can deal with it otherwise. This object's values go straight into fields, bypassing
    /// the setters and raising no notification. Besides the child element tags, the flat tags
    /// ResolutionHistoryMethod, ResolutionStartDateRange and ResolutionCount are routed into the
    /// resolution history child. A missing text value becomes an empty string, on which Enum.Parse
    /// for Mode throws, as it does for text naming no member.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
      if (NodeName.Equals("Mode"))
        this._mode = (OperatingMode) Enum.Parse(typeof (OperatingMode), reader.ReadTextNodeValue(NodeName) ?? string.Empty);
      else if (NodeName.Equals("DefaultLayout"))
        this._defaultLayout = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
      else if (NodeName.Equals("DefaultLayoutID"))
        this._defaultLayoutID = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("ResolutionHistoryMethod"))
        this._resolutionHistoryConfiguration.ResolutionHistoryMethod = ResolutionHistoryMethodClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
      else if (NodeName.Equals("ResolutionStartDateRange"))
        this._resolutionHistoryConfiguration.ResolutionStartDateRange = DateRangeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
      else if (NodeName.Equals("ResolutionCount"))
        this._resolutionHistoryConfiguration.MostRecentCount = reader.ReadIntNodeValue(NodeName);
      else if (NodeName.Equals("MonitorActive"))
        this.monitorModeActive = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("ToolTipsActive"))
        this.viewToolTipsActive = reader.ReadBooleanNodeValue(NodeName);
      else if (NodeName.Equals("StartupProportions"))
        reader.ReadObjectData<StartupProportions>(this._startupProportions, NodeName);
      else if (NodeName.Equals("ResolutionHistoryConfiguration"))
        reader.ReadObjectData<ResolutionHistoryConfiguration>(this._resolutionHistoryConfiguration, NodeName);
      else if (NodeName.Equals("SuspectListConfiguration"))
        reader.ReadObjectData<SuspectListConfiguration>(this._suspectListConfiguration, NodeName);
      else if (NodeName.Equals("SuspectedConnectionsConfiguration"))
        reader.ReadObjectData<SuspectedConnectionsConfiguration>(this._suspectedConnectionsConfiguration, NodeName);
      else if (NodeName.Equals("GuidedTroubleshootingConfiguration"))
        reader.ReadObjectData<GuidedTroubleshootingConfiguration>(this._guidedTroubleshootingConfiguration, NodeName);
      else if (NodeName.Equals("TestResultsConfiguration"))
        reader.ReadObjectData<TestResultsStartupConfiguration>(this._testResultsConfiguration, NodeName);
      else if (NodeName.Equals("IsolationSequenceConfiguration"))
        reader.ReadObjectData<IsolationSequenceConfiguration>(this._isolationSequenceConfiguration, NodeName);
      else
        return false;
      return true;
    }

    /// <summary>
    /// Writes a Startup element with this object's values as text via ToString, then lets each
    /// child write its own nested element in the same child order Read uses, and closes the element
    /// last; Mode is written by enum name, which the Mode branch of Import parses back, and
    /// booleans come out as True or False.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement("Startup");
      writer.WriteElementString("Mode", this._mode.ToString());
      writer.WriteElementString("DefaultLayoutID", this._defaultLayoutID.ToString());
      writer.WriteElementString("MonitorActive", this.monitorModeActive.ToString());
      writer.WriteElementString("ToolTipsActive", this.viewToolTipsActive.ToString());
      this._startupProportions.WriteXml(writer);
      this._resolutionHistoryConfiguration.WriteXml(writer);
      this._suspectListConfiguration.WriteXml(writer);
      this._suspectedConnectionsConfiguration.WriteXml(writer);
      this._guidedTroubleshootingConfiguration.WriteXml(writer);
      this._testResultsConfiguration.WriteXml(writer);
      this._isolationSequenceConfiguration.WriteXml(writer);
      writer.WriteEndElement();
    }
  }
}
