/*
 * Holds the layout settings for one workbench panel (name, IDs, view and panel type, screen, dock
 * location, proportion and flags) and moves them to and from XML and a binary project stream. A
 * public setter that changes a value sets UpdateRequired, and UpdateStateChanged is raised only
 * when that flag actually flips. Location and AutoHide feed SetupView, which derives the current
 * DockState and DockAlignment. Setting ViewState or ViewAlignment writes both values to the
 * "Panels" section of the workbench settings under keys built from the panel name, and
 * LoadLastPanelState reads them back using the current values as defaults. The loaders (Import,
 * Read, the full constructor) assign fields directly, so they raise no events, and SetupView runs
 * once the fields are loaded.
 */
using System;
using System.Linq;
using EVRALIX.Serialization;
using EVRALIX.Docking;
using EVRALIX.Xml;
using EVRALIX.Settings;

namespace EVRALIX.Project.Views
{
    #region PanelLayout class

    /// <summary>
    ///     The PanelLayout class defines a panel in the workbench.  
    ///     
    ///     The class supports serialization, de-serialization, xml input and output.
    /// </summary>
    public sealed class PanelLayout : IDSISerializer, IXmlReader, IXmlReaderPostProcessing, IDisposable
	{
        /// <summary>
        /// Binary format version, written first by Write; Read consumes the Int16 but does not
        /// compare it with this value.
        /// </summary>
        static private readonly short FILEVER = 100;

        /// <summary>
        /// Name of the element that wraps one panel in XML output; the constants below name its
        /// child elements and are the names Import matches.
        /// </summary>
        private const string CLASS_NODENAME = "DefaultView";
        private const string CLASS_NAME = "Name";
        private const string CLASS_ID = "ID";
        private const string CLASS_HIERID = "HierID";
        private const string CLASS_VIEWTYPE = "ViewType";
        private const string CLASS_PANELTYPE = "PanelType";
        private const string CLASS_SCREEN = "Screen";
        private const string CLASS_LOCATION = "Location";
        private const string CLASS_ALLSUCCEEDINGNODES = "AllSucceedingNodes";
        private const string CLASS_PROPORTION = "Proportion";
        private const string CLASS_CANCLOSE = "CanClose";
        private const string CLASS_AUTOHIDE = "AutoHide";
        private const string CLASS_AVAILABLEMODES = "AvailableModes";

        #region Events

        /// <summary>
        /// Raised from the UpdateRequired setter whenever the flag flips, in either direction.
        /// </summary>
        public event EventHandler? UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        #endregion

        #region Properties

        private string name = string.Empty;
		/// <summary>
		///		Name of the PanelLayout.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				// Each setter compares before assigning, so assigning the current value leaves
				// UpdateRequired alone and raises no event.
				if (name != value)
				{
					name = value; UpdateRequired = true;
				}
			}
		}

        private int id = 0;
        /// <summary>
        ///     Integer ID of the view where ViewType is ImageView
        /// </summary>
        public int ID
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value; UpdateRequired = true;
                }
            }
        }

        private int hierID = 0;
        /// <summary>
        ///     Integer ID of the enumeration hierarchy that this view depends on
        /// </summary>
        public int HierID
        {
            get { return hierID; }
            set
            {
                if (hierID != value)
                {
                    hierID = value; UpdateRequired = true;
                }
            }
        }

        private DefaultViewType viewType = DefaultViewType.Design;
        /// <summary>
        ///		The type of View that is to be displayed in the PanelLayout.
        /// </summary>
        public DefaultViewType ViewType
        {
            get { return viewType; }
            set
            {
                if (viewType != value)
                {
                    viewType = value; UpdateRequired = true;
                }
            }
        }

        private PanelType panelType = PanelType.Unspecified;
        /// <summary>
        ///		The PanelType
        /// </summary>
        public PanelType PanelType
        {
            get { return panelType; }
            set
            {
                if (panelType != value)
                {
                    panelType = value; UpdateRequired = true;
                }
            }
        }

        #region Presentation properties

        private int screen = 1;
        /// <summary>
        ///		Screen is the integer id of the screen that the panel is to be displayed on.
        /// </summary>
        public int Screen
        {
            get { return screen; }
            set
            {
                if (screen != value)
                {
                    screen = value; UpdateRequired = true;
                }
            }
        }

        private DockLocation location = DockLocation.Document;
        /// <summary>
        ///		The Location is where the PanelLayout display.
        /// </summary>
        public DockLocation Location
        {
            get { return location; }
            set
            {
                if (location != value)
                {
                    location = value;
                    // Re-derives viewState and viewAlignment from the new dock location; it writes
                    // the fields directly, so nothing is saved to the workbench settings here.
                    SetupView();
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Only SetupView folds AutoHide into ViewState, and this setter does not call it, so the
        /// derived state reflects a new AutoHide value after the next Location change, load or
        /// construction.
        /// </summary>
        private bool autoHide = false;
        /// <summary>
        ///     IsAutoHide is flag to indicate if window will always be open or just docked.
        /// </summary>
        public bool AutoHide
        {
            get { return autoHide; }
            set
            {
                if (autoHide != value)
                {
                    autoHide = value; UpdateRequired = true;
                }
            }
        }

        private bool canClose = true;
        /// <summary>
        ///		"CanClose" - Set Form's Close button enabled [true/false].
        /// </summary>
        public bool CanClose
        {
            get { return canClose; }
            set
            {
                if (canClose != value)
                {
                    canClose = value; UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Fraction of the assigned dock given to this panel; 0.5 is half of it.
        /// </summary>
        private double proportion = 0.5;
        /// <summary>
        ///		The Proportion of space this PanelLayout consumes on its assigned dock.
        /// </summary>
        public double Proportion
        {
            get { return proportion; }
            set
            {
                if (proportion != value)
                {
                    proportion = value; UpdateRequired = true;
                }
            }
        }

        private bool allSucceedingNodes = false;
        /// <summary>
        ///		The flag "AllSucceedingNodes" is used to dock the panel in a manner different from normal docking.  
        /// </summary>
        public bool AllSucceedingNodes
        {
            get { return allSucceedingNodes; }
            set
            {
                if (allSucceedingNodes != value)
                {
                    allSucceedingNodes = value; UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Stored in XML as the enum's integer value; the binary Read and Write do not include it,
        /// so after Read it keeps the value it already had.
        /// </summary>
        private DiagnosticOpenMode availableModes = DiagnosticOpenMode.All;
        /// <summary>
        ///     Indicates what DiagnosticModes are available in the panel; some combination of None, Case,
        ///     Class, Group, Slide
        /// </summary>
        public DiagnosticOpenMode AvailableModes
        {
            get { return availableModes; }
            set
            {
                if (availableModes != value)
                {
                    availableModes = value; UpdateRequired = true;
                }
            }
        }
        #endregion

        #endregion

        #region UpdateState

        private bool updateRequired = false;

        ///<summary>
        ///        Indicates that data on the class has been changed and that it may need to be saved.
        ///</summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                if (updateRequired != value)
                {
                    // The event follows the flag change, so handlers reading UpdateRequired see
                    // the new value.
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        ///        Reset the UpdateRequired flag.  Used by code that has just saved the data.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Writes the field directly, so clearing the flag here raises no UpdateStateChanged.
            updateRequired = false;
        }

        #endregion

        #region Panel visibility states

        /// <summary>
        ///     The current state of the content [ DockState (Document, Hidden, Float, DockLeft, DockRight, DockTop, DockBottom ]
        /// </summary>
        private DockState viewState;
        public DockState ViewState
        {
            get { return viewState; }
            set
            {
                if (viewState != value)
                {
                    // The alignment is derived from the new state, and then both values are saved
                    // to the workbench settings.
                    viewState = value;
                    viewAlignment = value.ToAlignment();
                    SaveLastPanelState();
                }
            }
        }

        /// <summary>
        ///     The alignment of the [ DockAlignment (Left, Top, Right, Bottom) ] for the content 
        /// </summary>
        private DockAlignment viewAlignment;
        public DockAlignment ViewAlignment
        {
            get { return viewAlignment; }
            set
            {
                if (viewAlignment != value)
                {
                    // Only the alignment changes; the state keeps its value, but both are written
                    // back to the settings.
                    viewAlignment = value;
                    SaveLastPanelState();
                }
            }
        }

        #endregion

        #region Construction

        /// <summary>
        ///     Constructor.
        /// </summary>
        public PanelLayout() { }

        /// <summary>
        /// Fields are assigned directly, so construction raises no events and leaves UpdateRequired
        /// false. Here allsucceeding defaults to true, while the parameterless constructor leaves
        /// it false. SetupView runs last so the dock state reflects the given location and
        /// autoHide.
        /// </summary>
        public PanelLayout(string name, int id, int hierID, DefaultViewType viewType, PanelType panelType, int screen, DockLocation dockLocation, bool allsucceeding = true, double proportion = 0.5, bool canClose = true, bool autoHide = false)
        {
            this.name = name;
            this.id = id;
            this.hierID = hierID;
            this.viewType = viewType;
            this.panelType = panelType;
            this.screen = screen;
            this.location = dockLocation;
            this.allSucceedingNodes = allsucceeding;
            this.proportion = proportion;
            this.canClose = canClose;
            this.autoHide = autoHide;
            this.availableModes = DiagnosticOpenMode.All;
            this.updateRequired = false;
            SetupView();
        }

        #endregion

        #region IDSISerializer

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            // Cleanup events
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    // GetInvocationList returns a separate array, so removing handlers while
                    // looping over it is allowed; afterwards the event has no subscribers.
                    foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= del;
                    }
                }
            }
        }

        /// <summary>
        ///     Returns a description of the View class
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region IXmlReader

        #region IXmlReader Members

        /// <summary>
        /// Called once per child element. It returns false for a name it does not know, so the
        /// caller can deal with that element. A null text value becomes an empty string before the
        /// enum parsers see it. SetupView is left to ReaderPostProcessing so that it runs after all
        /// elements have been read.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // parse the xml
            if (NodeName.Equals(CLASS_NAME)) name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals(CLASS_ID)) id = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals(CLASS_HIERID)) hierID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals(CLASS_VIEWTYPE)) viewType = DefaultViewTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else if (NodeName.Equals(CLASS_PANELTYPE)) panelType = PanelTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else if (NodeName.Equals(CLASS_SCREEN)) screen = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals(CLASS_LOCATION)) location = DockLocationClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else if (NodeName.Equals(CLASS_ALLSUCCEEDINGNODES)) allSucceedingNodes = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals(CLASS_PROPORTION)) proportion = reader.ReadDoubleNodeValue(NodeName);
            else if (NodeName.Equals(CLASS_CANCLOSE)) canClose = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals(CLASS_AUTOHIDE)) autoHide = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals(CLASS_AVAILABLEMODES)) availableModes = (DiagnosticOpenMode)reader.ReadIntNodeValue(NodeName);
            else return false;
            return true;
        }

        public void ReaderPostProcessing(MlReader reader)
        {
            // Runs after every element is imported, so the derived dock state uses the final
            // Location and AutoHide whatever order the elements came in.
            SetupView();
        }
        #endregion

        #endregion

        #region IDSISerializer

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement(CLASS_NODENAME);
            writer.WriteElementString(CLASS_NAME, name);
            writer.WriteElementString(CLASS_ID, id.ToString());
            writer.WriteElementString(CLASS_HIERID, hierID.ToString());
            writer.WriteElementString(CLASS_VIEWTYPE, viewType.ToXmlString());
            writer.WriteElementString(CLASS_PANELTYPE, panelType.ToXmlString());
            writer.WriteElementString(CLASS_SCREEN, screen.ToString());
            writer.WriteElementString(CLASS_LOCATION, location.ToXmlString());
            writer.WriteElementString(CLASS_ALLSUCCEEDINGNODES, allSucceedingNodes.ToString());
            writer.WriteElementString(CLASS_PROPORTION, proportion.ToString());
            writer.WriteElementString(CLASS_CANCLOSE, canClose.ToString());
            writer.WriteElementString(CLASS_AUTOHIDE, autoHide.ToString());
            // Written as an integer so that Import can read it back with ReadIntNodeValue and cast
            // it to the enum.
            writer.WriteElementString(CLASS_AVAILABLEMODES, ((int)availableModes).ToString());
            writer.WriteEndElement();
        }

        #endregion

        #region IDSISerializable

        /// <summary>
        /// Fields must be read in exactly the order Write emits them; a mismatch would shift every
        /// later value.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // Version 
            reader.ReadInt16();

            name = reader.ReadString();
            id = reader.ReadInt32();
            hierID = reader.ReadInt32();
            // Enums are stored as single bytes by Write and cast straight back here.
            viewType = (DefaultViewType)reader.ReadByte();
            panelType = (PanelType)reader.ReadByte();
            screen = reader.ReadInt32();
            location = (DockLocation)reader.ReadByte();
            allSucceedingNodes = reader.ReadBoolean();
            proportion = reader.ReadDouble();
            canClose = reader.ReadBoolean();
            autoHide = reader.ReadBoolean();
            // Re-derives the dock state from the location and autoHide just loaded.
            SetupView();
        }

        /// <summary>
        ///     Write the object to the project file (Binary writer)
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            // Only the string's length comes back from WriteString; the fixed-size fields are
            // counted by the constant at the return.
            var length = 0;
            writer.Write(FILEVER);
            length += writer.WriteString(name);
            writer.Write(id);
            writer.Write(hierID);
            writer.Write((byte)viewType);
            writer.Write((byte)panelType);
            writer.Write(screen);
            writer.Write((byte)location);
            writer.Write(allSucceedingNodes);
            writer.Write(proportion);
            writer.Write(canClose);
            writer.Write(autoHide);
            // 28 is the fixed part: version 2 + id 4 + hierID 4 + viewType 1 + panelType 1 +
            // screen 4 + location 1 + allSucceedingNodes 1 + proportion 8 + canClose 1 + autoHide
            // 1.
            return length + 28;
        }

        #endregion

        private void SetupView()
        {
            // AutoHide can change the derived state for the same location, while the alignment
            // depends only on the location.
            viewState = location.ToDockState(autoHide);
            viewAlignment = location.ToDockAlignment();
        }
        /// <summary>
        /// Uses the state and alignment currently derived from the location as defaults when no
        /// saved values exist.
        /// </summary>
        public void LoadLastPanelState()
        {
            LoadLastPanelState(viewState, viewAlignment);
        }

        private void LoadLastPanelState(DockState defaultState, DockAlignment defaultAlignment)
        {
            // Keys are the panel name plus "State" or "Alignment"; for a panel named "Output" they
            // are "OutputState" and "OutputAlignment". Enum.Parse throws if the stored text is not
            // a member name. The fields are assigned directly, so nothing is written back to the
            // settings.
            viewState = (DockState)
                        Enum.Parse(typeof(DockState), AppSettings.ReadWorkbenchKey("Panels", name + "State", defaultState.ToString()));
            viewAlignment = (DockAlignment)
                        Enum.Parse(typeof(DockAlignment), AppSettings.ReadWorkbenchKey("Panels", name + "Alignment", defaultAlignment.ToString()));
        }

        /// <summary>
        /// Save the state and alignment of this panel to the workbench settings.
        /// </summary>
        private void SaveLastPanelState()
        {
            // These are the same keys LoadLastPanelState reads, so a saved value becomes the next
            // default.
            AppSettings.WriteWorkbenchKey("Panels", name + "State", viewState.ToString());
            AppSettings.WriteWorkbenchKey("Panels", name + "Alignment", viewAlignment.ToString());
        }

        private void SaveLastPanelState(DockState state, DockAlignment alignment)
        {
            // Saves the supplied values without changing this panel's fields.
            AppSettings.WriteWorkbenchKey("Panels", name + "State", state.ToString());
            AppSettings.WriteWorkbenchKey("Panels", name + "Alignment", alignment.ToString());
        }

        public static PanelLayout CreateDefaultPanelLayout(string panelName, PanelType panelType)
        {
            // Creates a panel view with ID 0, hierarchy 0, screen 1 and a bottom dock; the
            // optional constructor arguments keep their defaults.
            PanelLayout panelLayout = new PanelLayout(panelName, 0, 0, DefaultViewType.PanelView, panelType, 1, DockLocation.Bottom);

            // Restore the last ViewState from the workbench settings
            panelLayout.LoadLastPanelState();

            // The returned panel's state comes from the settings when one was saved, otherwise
            // from the bottom-dock state derived at construction.
            return panelLayout;
        }

        public static PanelLayout CreateDefaultPanelLayout(string panelName, PanelType panelType, DockState defaultState, DockAlignment defaultAlignment)
        {
            // Same defaults as the other overload, but missing settings fall back to the caller's
            // state and alignment instead of the ones derived from the bottom dock.
            PanelLayout panelLayout = new PanelLayout(panelName, 0, 0, DefaultViewType.PanelView, panelType, 1, DockLocation.Bottom);

            // Restore the last ViewState from the workbench settings
            panelLayout.LoadLastPanelState(defaultState, defaultAlignment);

            return panelLayout;
        }
    }
    #endregion
}
