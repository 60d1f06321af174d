/*
 * Holds the database-related project settings that a property grid edits, and stores them both as
 * XML and in a binary project stream. Changing a setting through its property sets UpdateRequired,
 * which raises UpdateStateChanged, and UseDatabase and HistoryOnly also raise their own events.
 * Import and Read assign the backing fields directly, so loading raises no events and leaves
 * UpdateRequired untouched. WriteXml pairs with Import by element name, and Write pairs with Read
 * by field order after a leading version number. TicketFormatString turns TicketFormat into a
 * composite format string used to render ticket numbers.
 */
using EVRALIX.Xml;

using System.ComponentModel;
using System.Text;

using EVRALIX.Serialization;

namespace EVRALIX.Project;

/// <summary>
/// Serves as the XML node handler, the binary serializer and the disposable event source for one
/// block of database settings.
/// </summary>
public class ProjectDatabase : IXmlReader, IDisposable, IDSISerializer
{
    /// <summary>
    /// Raised from the UpdateRequired setter on every assignment, including assignments that do not
    /// change the value.
    /// </summary>
    public event EventHandler? UpdateStateChanged;
    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    public event EventHandler? UseDatabaseChanged;
    private void OnUseDatabaseChanged(EventArgs e)
    {
        UseDatabaseChanged?.Invoke(this, e);
    }

    public event EventHandler? HistoryOnlyChanged;
    private void OnHistoryOnlyChanged(EventArgs e)
    {
        HistoryOnlyChanged?.Invoke(this, e);
    }

    private bool _useDatabase;

    [Category("Database Properties")]
    [DisplayName("Use Database")]
    [Description("Use the specified database when extracting data to EVRALIXCollector.")]
    [Browsable(true)]
    [Editor(typeof(EVRALIXToggleSwitch), typeof(EVRALIX.Common.ValueEditor))]
    public bool UseDatabase
    {
        get => _useDatabase;
        set
        {
            // Assigning the current value returns early, so it neither marks the settings as
            // changed nor raises either event.
            if (_useDatabase == value)
                return;
            _useDatabase = value;
            // UpdateRequired is set first, so UpdateStateChanged handlers run before
            // UseDatabaseChanged handlers.
            UpdateRequired = true;
            OnUseDatabaseChanged(EventArgs.Empty);
        }
    }

    private bool _historyOnly;

    [Category("Database Properties")]
    [DisplayName("History Only")]
    [Description("Only retrieve data that is tagged for inclusing in the database history.")]
    [Browsable(true)]
    [Editor(typeof(EVRALIXToggleSwitch), typeof(EVRALIX.Common.ValueEditor))]
    public bool HistoryOnly
    {
        get => _historyOnly;
        set
        {
            if (_historyOnly == value)
                return;
            _historyOnly = value;
            // As with UseDatabase, UpdateStateChanged fires before HistoryOnlyChanged.
            UpdateRequired = true;
            OnHistoryOnlyChanged(EventArgs.Empty);
        }
    }

    private string configurationFile;

    [Category("Database Properties")]
    [DisplayName("Database Configuration File")]
    [Description("File used to configure database for EVRALIX server.")]
    [Browsable(true)]
    [Editor(typeof(FileNameEditor), typeof(FileNameEditor))]
    public string ConfigurationFile
    {
        get => configurationFile;
        set
        {
            // This setting has no dedicated event; a change is reported only through
            // UpdateRequired.
            if (configurationFile != value)
            {
                configurationFile = value; UpdateRequired = true;
            }
        }
    }

    private bool requireUserLogins;

    [Category("Database Properties")]
    [DisplayName("Require User Logins")]
    [Description("Require users to login before using EVRALIX programs.")]
    [Browsable(true)]
    [Editor(typeof(EVRALIXToggleSwitch), typeof(EVRALIX.Common.ValueEditor))]
    public bool RequireUserLogins
    {
        get => requireUserLogins;
        set
        {
            if (requireUserLogins != value)
            {
                requireUserLogins = value; UpdateRequired = true;
            }
        }
    }

    private bool saveSessionsToDatabase;

    [Category("Database Properties")]
    [Description("Save session to database instead of to file.")]
    [Browsable(true)]
    [Editor(typeof(EVRALIXToggleSwitch), typeof(EVRALIX.Common.ValueEditor))]
    public bool SaveSessionsToDatabase
    {
        get => saveSessionsToDatabase;
        set
        {
            if (saveSessionsToDatabase != value)
            {
                saveSessionsToDatabase = value; UpdateRequired = true;
            }
        }
    }

    private bool useTroubleshootingTickets;

    [Category("Database Properties")]
    [DisplayName("Use Troubleshooting Tickets")]
    [Description("Use troubleshooting tickets in the database.")]
    [Browsable(true)]
    [Editor(typeof(EVRALIXToggleSwitch), typeof(EVRALIX.Common.ValueEditor))]
    public bool UseTroubleshootingTickets
    {
        get => useTroubleshootingTickets;
        set
        {
            if (useTroubleshootingTickets != value)
            {
                useTroubleshootingTickets = value; UpdateRequired = true;
            }
        }
    }

    /// <summary>
    /// Braces in this text mark where the ticket number goes, and zeros inside them set its minimum
    /// digit count; see TicketFormatString.
    /// </summary>
    private string ticketFormat;

    [Category("Database Properties")]
    [DisplayName("Ticket Format")]
    [Description("Format to use when generating test ticket numbers.")]
    [Browsable(true)]
    public string TicketFormat
    {
        get => ticketFormat;
        set
        {
            if (ticketFormat == value) return;
            ticketFormat = value; UpdateRequired = true;
        }
    }

    /// <summary>
    /// Stored in XML under the element name StartTicketNumber rather than StartTicketID.
    /// </summary>
    private int startTicketID;

    [Category("Database Properties")]
    [DisplayName("Start Ticket ID")]
    [Description("Next ticket id to use when generating ticket ids.")]
    [Browsable(true)]
    public int StartTicketID
    {
        get => startTicketID;
        set
        {
            if (startTicketID == value) return;
            startTicketID = value;
            UpdateRequired = true;
        }
    }

    private bool displayTicketCustomer;
    [Category("Database Properties")]
    [DisplayName("Display Test Ticket Customer")]
    [Description("Display test ticket customer when running analysis.")]
    [Browsable(true)]
    [Editor(typeof(EVRALIXToggleSwitch), typeof(EVRALIX.Common.ValueEditor))]
    public bool DisplayTicketCustomer
    {
        get => displayTicketCustomer;
        set
        {
            if (displayTicketCustomer != value)
            {
                displayTicketCustomer = value; UpdateRequired = true;
            }
        }
    }

    private bool displayTicketProject;
    [Category("Database Properties")]
    [DisplayName("Display Test Ticket Project")]
    [Description("Display test ticket project when running analysis.")]
    [Browsable(true)]
    [Editor(typeof(EVRALIXToggleSwitch), typeof(EVRALIX.Common.ValueEditor))]
    public bool DisplayTicketProject
    {
        get => displayTicketProject;
        set
        {
            if (displayTicketProject != value)
            {
                displayTicketProject = value; UpdateRequired = true;
            }
        }
    }

    /// <summary>
    /// Browsable(false) keeps this out of the property grid, so it can only be changed in code.
    /// </summary>
    private int defaultCustomerID;
    [Category("Database Properties")]
    [DisplayName("Default Customer ID")]
    [Description("Default customer id to use when creating new records.")]
    [Browsable(false)]
    public int DefaultCustomerID
    {
        get => defaultCustomerID;
        set
        {
            if (defaultCustomerID != value)
            {
                defaultCustomerID = value;
                UpdateRequired = true;
            }
        }
    }

    private bool updateRequired;
    public bool UpdateRequired
    {
        get => updateRequired;
        set
        {
            // No equality check here, so writing false still notifies listeners.
            updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Clears the flag through the field, bypassing the setter, so UpdateStateChanged is not raised
    /// and listeners keep showing the old state.
    /// </summary>
    public void ResetUpdateRequired()
    {
        updateRequired = false;
    }

    /// <summary>
    /// Splits TicketFormat at its first brace pair into prefix, digit pattern and suffix. For
    /// example, "TK-{0000}-A" gives prefix "TK-", suffix "-A" and returns "TK-{0:0000}-A", so a
    /// ticket id of 1 formats as "TK-0001-A".
    /// </summary>
    public string TicketFormatString(out string prefix, out string suffix)
    {
        prefix = string.Empty;
        suffix = string.Empty;

        int idxOpen = ticketFormat.IndexOf('{');
        // Without an opening brace the whole text becomes a literal before the number, so "TK"
        // returns "TK{0}" and an empty format returns "{0}". Prefix and suffix stay empty in this
        // case.
        if (idxOpen < 0)
            return ticketFormat + "{0}";

        int idxClose = ticketFormat.IndexOf('}', idxOpen);
        // An opening brace with no later closing brace discards all the text and returns a bare
        // "{0}", with empty prefix and suffix.
        if (idxClose < 0) return "{0}";

        prefix = idxOpen > 0 ? ticketFormat[..idxOpen] : string.Empty;
        suffix = idxClose < ticketFormat.Length - 1 ? ticketFormat[(idxClose + 1)..] : string.Empty;

        // An empty pair "{}" counts as a single zero, giving "{0:0}".
        string formatString = (idxClose == idxOpen + 1) ? "0" : ticketFormat[(idxOpen + 1)..idxClose];

        StringBuilder sb = new(formatString.Length);
        // Only zero characters are kept, so "{##00}" becomes "00", and a pattern with no zeros
        // such as "{abc}" falls back to "0".
        for (int i = 0; i < formatString.Length; i++)
        {
            if (formatString[i].Equals('0')) sb.Append('0');
        }

        formatString = sb.Length > 0 ? sb.ToString() : "0";
        return prefix + "{0:" + formatString + "}" + suffix;
    }
    /// <summary>
    /// Fields are set directly, so construction raises no events and UpdateRequired starts false.
    /// The two display flags and DefaultCustomerID keep their defaults of false and 0.
    /// </summary>
    public ProjectDatabase()
    {
        _useDatabase = false;
        _historyOnly = false;
        configurationFile = string.Empty;
        requireUserLogins = true;
        saveSessionsToDatabase = true;
        useTroubleshootingTickets = true;
        ticketFormat = string.Empty;
        startTicketID = 1;
    }

    /// <summary>
    /// Apart from the four given values, this uses the same defaults as the parameterless
    /// constructor.
    /// </summary>
    public ProjectDatabase(bool useDatabase, bool historyOnly, string ticketFormat, int startTicketID)
    {
        _useDatabase = useDatabase;
        _historyOnly = historyOnly;
        configurationFile = string.Empty;
        requireUserLogins = true;
        saveSessionsToDatabase = true;
        useTroubleshootingTickets = true;
        this.ticketFormat = ticketFormat;
        this.startTicketID = startTicketID;
    }

    #region IDisposable Support

    /// <summary>  
    /// Cleanup for our class
    /// </summary>  
    public void Dispose()
    {
        // Calls the Dispose method
        Dispose(true);

        // Prevents finalization
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// With disposing false, nothing is done.
    /// </summary>
    public void Dispose(bool disposing)
    {
        if (disposing == true)
        {
            // Removes events
            if (UpdateStateChanged != null)
            {
                // GetInvocationList returns an array snapshot, so removing handlers during the
                // loop does not disturb the enumeration.
                foreach (EventHandler h in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                {
                    UpdateStateChanged -= h;
                }
            }
        }
    }
    #endregion

    #region IXmlReader Members

    /// <summary>
    /// Called once per child node name. Unknown names return false so the caller can deal with
    /// them. Values go straight into fields, so loading neither raises events nor sets
    /// UpdateRequired.
    /// </summary>
    bool IXmlReader.Import(EVRALIX.Xml.MlReader reader, string NodeName)
    {
        if (NodeName.Equals("UseDatabase"))
        {
            _useDatabase = reader.ReadBooleanNodeValue(NodeName);
        }
        else if (NodeName.Equals("HistoryOnly"))
        {
            _historyOnly = reader.ReadBooleanNodeValue(NodeName);
        }
        else if (NodeName.Equals("ConfigurationFile"))
        {
            // A null text value is stored as an empty string, keeping configurationFile non-null
            // for WriteXml and Write.
            configurationFile = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else if (NodeName.Equals("RequireUserLogins"))
        {
            requireUserLogins = reader.ReadBooleanNodeValue(NodeName);
        }
        else if (NodeName.Equals("SaveSessionsToDatabase"))
        {
            saveSessionsToDatabase = reader.ReadBooleanNodeValue(NodeName);
        }
        else if (NodeName.Equals("UseTroubleshootingTickets"))
        {
            useTroubleshootingTickets = reader.ReadBooleanNodeValue(NodeName);
        }
        else if (NodeName.Equals("TicketFormat"))
        {
            // Storing empty rather than null keeps TicketFormatString from dereferencing null.
            ticketFormat = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        }
        else if (NodeName.Equals("StartTicketNumber"))
        {
            // The element name matches what WriteXml emits for startTicketID.
            startTicketID = reader.ReadIntNodeValue(NodeName);
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writes one DatabaseConfiguration element whose child names match the names Import
    /// recognizes. Booleans are written with bool.ToString, which gives "True" or "False".
    /// </summary>
    public void WriteXml(System.Xml.XmlWriter writer)
    {
        writer.WriteStartElement("DatabaseConfiguration");
        writer.WriteElementString("UseDatabase", _useDatabase.ToString());
        writer.WriteElementString("HistoryOnly", _historyOnly.ToString());
        writer.WriteElementString("ConfigurationFile", configurationFile);
        writer.WriteElementString("RequireUserLogins", requireUserLogins.ToString());
        writer.WriteElementString("SaveSessionsToDatabase", saveSessionsToDatabase.ToString());
        writer.WriteElementString("UseTroubleshootingTickets", useTroubleshootingTickets.ToString());
        writer.WriteElementString("TicketFormat", ticketFormat);
        writer.WriteElementString("StartTicketNumber", startTicketID.ToString());
        writer.WriteEndElement();
    }

    /// <summary>
    /// The field order here must match Write exactly, because the stream carries no field names.
    /// </summary>
    public void Read(EVRALIX.Serialization.ProjectReader reader)
    {
        // Reads and ignores the version short written from FILEVER; the field layout does not
        // depend on it.
        reader.ReadInt16();

        _useDatabase = reader.ReadBoolean();
        configurationFile = reader.ReadString();
        requireUserLogins = reader.ReadBoolean();
        saveSessionsToDatabase = reader.ReadBoolean();
        useTroubleshootingTickets = reader.ReadBoolean();
    }

    #endregion

    #region IDSISerializer Members

    /// <summary>
    /// Written first by Write as a two-byte short.
    /// </summary>
    private static readonly short FILEVER = 101;
    public int Write(EVRALIX.Serialization.ProjectWriter writer)
    {
        writer.Write(FILEVER);                                          // short FILEVER => 2
        writer.Write(_useDatabase);                                     // Bool => 1
        // WriteString returns the number of bytes it wrote for the string, which is added into the
        // total below.
        int recordLength = writer.WriteString(configurationFile);
        writer.Write(requireUserLogins);                                // Bool => 1
        writer.Write(saveSessionsToDatabase);                           // Bool => 1
        writer.Write(useTroubleshootingTickets);                        // Bool => 1

        // 6 counts the 2-byte version plus four 1-byte booleans. For example, if the string took
        // 10 bytes, the record length is 16.
        return 6 + recordLength;
    }

    #endregion
}
