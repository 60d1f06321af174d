/*
 * Abstract base for an info panel design: a name, several display options and an ordered
 * InfoDescriptionCollection, with binary and XML serializers for all of them. Each option setter
 * marks the design dirty only on a real change, but the dirty flag's own setter raises
 * UpdateStateChanged on every assignment. Once SetupEvents has run, activity in InfoList flows
 * upward: an update in the list sets UpdateRequired, and a membership change is re-raised as
 * InfoListCollectionChanged. Read reloads the list and then wires those handlers, so a design
 * built with the parameterless constructor gains them on load. Derived types supply InfoType and
 * may extend the virtual serializers.
 */
using EVRALIX.Project.Text;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Project.Info
{
    public abstract class InfoDesign : IDSISerializer, IXmlReader, IDisposable, INameChanged
    {
        /// <summary>
        /// Version tag written first by Write; Read reads the two bytes and discards them.
        /// </summary>
        private static readonly Int16 FILEVER = 100;

        #region Events and Event handlers
        #region UpdateStateChanged
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion UpdateStateChanged

        #region NameChanged
        public event EventHandler NameChanged;

        private void OnNameChanged(EventArgs e)
        {
            NameChanged?.Invoke(this, e);
        }
        #endregion NameChanged

        #region InfoListCollectionChanged
        /// <summary>
        /// Raised only after SetupEvents has subscribed this design to InfoList.CollectionChanged.
        /// </summary>
        public event EventHandler InfoListCollectionChanged;

        private void OnInfoListCollectionChanged(EventArgs e)
        {
            InfoListCollectionChanged?.Invoke(this, e);
        }
        #endregion InfoListCollectionChanged
        #endregion Events and Event handlers

        #region Members

        #region InfoType
        /// <summary>
        /// Each derived type supplies this; InfoDesignCollection writes it as a one-byte tag ahead
        /// of the design and uses it on read to pick the concrete type.
        /// </summary>
        public abstract InfoType InfoType { get; }

        #endregion InfoType

        #region Name
        private string name = string.Empty;

        public string Name
        {
            get { return name; }
            set
            {
                // Strings are compared with ordinal equality; on a change the dirty flag is set
                // before NameChanged fires.
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;

                    OnNameChanged(EventArgs.Empty);
                }
            }
        }
        #endregion Name

        #region InfoList
        /// <summary>
        /// The private setter keeps this instance fixed from outside; Read clears this same
        /// instance and refills it rather than replacing it.
        /// </summary>
        public InfoDescriptionCollection InfoList { get; private set; } = new InfoDescriptionCollection();

        #endregion InfoList

        #region InfoDisplayType
        private InfoDisplayType infoDisplayType = InfoDisplayType.PropertyGrid;

        public InfoDisplayType InfoDisplayType
        {
            get { return infoDisplayType; }
            set
            {
                if (infoDisplayType != value)
                {
                    infoDisplayType = value;
                    UpdateRequired = true;
                }
            }
        }
        #endregion InfoDisplayType

        #region DisplayName
        private bool displayName = true;

        public bool DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName != value)
                {
                    displayName = value;
                    UpdateRequired = true;
                }
            }
        }
        #endregion DisplayName

        #region NameLocation
        private DisplayLocation nameLocation;

        public DisplayLocation NameLocation
        {
            get { return nameLocation; }
            set
            {
                if (nameLocation != value)
                {
                    nameLocation = value;
                    UpdateRequired = true;
                }
            }
        }
        #endregion NameLocation

        #region DisplayDescription
        /// <summary>
        /// Being protected, derived designs can assign this field directly, which skips the dirty
        /// flag and its event.
        /// </summary>
        protected bool displayDescription = false;

        public bool DisplayDescription
        {
            get { return displayDescription; }
            set
            {
                if (displayDescription != value)
                {
                    displayDescription = value;
                    UpdateRequired = true;
                }
            }
        }
        #endregion DisplayDescription

        #region DescriptionLocation
        private DisplayLocation descriptionLocation;

        public DisplayLocation DescriptionLocation
        {
            get { return descriptionLocation; }
            set
            {
                if (descriptionLocation != value)
                {
                    descriptionLocation = value;
                    UpdateRequired = true;
                }
            }
        }
        #endregion DescriptionLocation

        #region Usage
        private InfoPanelUsage usage;

        public InfoPanelUsage Usage
        {
            get { return usage; }
            set
            {
                if (usage != value)
                {
                    usage = value;
                    UpdateRequired = true;
                }
            }
        }
        #endregion Usage

        #region DescriptionType
        private InfoDescriptionType descriptionType;

        public InfoDescriptionType DescriptionType
        {
            get { return descriptionType; }
            set
            {
                if (descriptionType != value)
                {
                    descriptionType = value;
                    UpdateRequired = true;
                }
            }
        }
        #endregion DescriptionType

        #region updateRequired
        protected bool updateRequired;

        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                // There is no change check here, unlike the collection classes: every assignment,
                // even of the same value, raises UpdateStateChanged.
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        #endregion updateRequired

        /// <summary>
        /// Mark the object as Updated
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the field without raising an event, then resets the list, which in turn
            // resets each description.
            updateRequired = false;
            InfoList.ResetUpdateRequired();
        }
        #endregion Members

        #region Object Implementation
        /// <summary>
        /// Does not subscribe to InfoList, so list changes do not reach this design until Read
        /// calls SetupEvents.
        /// </summary>
        public InfoDesign()
        {
            // Do nothing
        }

        public InfoDesign(bool SetupEvents)
        {
            // Passing true subscribes to InfoList at once; false behaves like the parameterless
            // constructor.
            if (SetupEvents) {
                this.SetupEvents();
            }
        }

        /// <summary>
        /// Links the list to this design: list updates set UpdateRequired, and list membership
        /// changes are re-raised as InfoListCollectionChanged.
        /// </summary>
        private void SetupEvents()
        {
            InfoList.CollectionChanged += InfoList_CollectionChanged;
            InfoList.UpdateStateChanged += InfoList_UpdateStateChanged;
        }
        #endregion Object Implementation

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Remove all the event handlers.
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList())
                    {
                        UpdateStateChanged -= d;
                    }
                }
                if (NameChanged != null)
                {
                    foreach (EventHandler d in NameChanged.GetInvocationList())
                    {
                        NameChanged -= d;
                    }
                }
                // Disposing the list detaches its subscribers, including this design's two
                // handlers, and disposes each description.
                InfoList.Dispose();
            }
        }
        #endregion IDisposable Members

        #region Methods
        #region Methods dealing with changes in NodeView and child objects
        #region InfoList_UpdateStateChanged
        private void InfoList_UpdateStateChanged(object sender, EventArgs e)
        {
            // Because UpdateRequired has no change check, every list update notification re-raises
            // UpdateStateChanged on this design.
            UpdateRequired = true;
        }
        #endregion InfoList_UpdateStateChanged

        #region InfoList_CollectionChanged
        private void InfoList_CollectionChanged(object sender, EventArgs e)
        {
            OnInfoListCollectionChanged(EventArgs.Empty);
        }
        #endregion InfoList_CollectionChanged
        #endregion Methods dealing with changes in NodeView and child objects

        #region ToString method
        public override string ToString()
        {
            return name;
        }
        #endregion ToString method

        #region Read/Write Methods
        #region Read
        public virtual void Read(ProjectReader reader)
        {
            // Fields follow the order Write emits: version (ignored), name, display type byte,
            // description list, name flag and location, description flag and location, then usage
            // byte.
            _ = reader.ReadInt16();

            name = reader.ReadString();
            infoDisplayType = (InfoDisplayType)reader.ReadByte();

            // Clearing first disposes the current descriptions, so loading replaces the list
            // instead of appending to it.
            InfoList.Clear();
            reader.ReadClassData(InfoList);

            displayName = reader.ReadBoolean();
            nameLocation = (DisplayLocation)reader.ReadByte();

            displayDescription = reader.ReadBoolean();
            descriptionLocation = (DisplayLocation)reader.ReadByte();

            usage = (InfoPanelUsage)reader.ReadByte();

            // Handlers are attached only after all fields are loaded.
            SetupEvents();
        }
        #endregion Read

        #region Write
        /// <summary>
        /// Virtual so derived designs can add their own fields; InfoDesignCollection writes the
        /// InfoType tag before passing the design to WriteObject.
        /// </summary>
        public virtual int Write(ProjectWriter writer)
        {
            int nBytes = 0;

            writer.Write(FILEVER);

            nBytes += writer.WriteString(name);
            writer.Write((byte)infoDisplayType);

            nBytes += writer.WriteObject(InfoList);

            writer.Write(displayName);
            writer.Write((byte)nameLocation);

            writer.Write(displayDescription);
            writer.Write((byte)descriptionLocation);

            writer.Write((byte)usage);

            // A fixed 12 is added to the byte counts reported for the name and the list; the
            // fixed-size fields are not counted one by one.
            return 12 + nBytes;
        }
        #endregion Write

        #region Import and WriteXml Methods
        #region IDSIXmlReader in place.
        /// <summary>
        /// This method reads the xml via the MlReader 
        /// depending on the name of the node
        /// </summary>
        /// <param name="reader">Reader object, containing the Xml data</param>
        /// <param name="NodeName">Node name, to see what action to take</param>
        /// <returns>Whether the item was managed or not</returns>
        public virtual bool Import(MlReader reader, string NodeName)
        {
            // Each recognised node sets one field directly without marking the design dirty; an
            // unknown name returns false to report it unhandled.
            if (NodeName.Equals("Name"))
            {
                name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("InfoDisplayType"))
            {
                string infoDisplayTypeString = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                infoDisplayType = InfoDisplayTypeClass.ParseXMLString(infoDisplayTypeString);
            }
            else if (NodeName.Equals("InfoDescription"))
            {
                // Each InfoDescription node appends one item through the notifying Add, so the
                // list raises CollectionChanged and sets its dirty flag for every imported
                // description.
                InfoList.Add(reader.ReadClassData<InfoDescription>(NodeName));
            }
            else if (NodeName.Equals("DisplayName"))
            {
                // Read as a boolean node value, matching the bool.ToString text that WriteXml
                // writes for this element.
                displayName = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("NameLocation"))
            {
                string nameLocationString = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                nameLocation = DisplayLocationClass.ParseXMLString(nameLocationString);
            }
            else if (NodeName.Equals("DisplayDescription"))
            {
                displayDescription = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("DescriptionLocation"))
            {
                string descriptionLocationString = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                descriptionLocation = DisplayLocationClass.ParseXMLString(descriptionLocationString);
            }
            else if (NodeName.Equals("InfoPanelUsage"))
            {
                string infoPanelUsageString = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                usage = InfoPanelUsageClass.ParseXMLString(infoPanelUsageString);
            }
            else
            {
                return false;
            }

            return true;
        }
        #endregion IDSIXmlReader in place.

        #region WriteXml
        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Name", name);
            writer.WriteElementString("InfoDisplayType", infoDisplayType.ToXmlString());

            // The descriptions are written here, between the name elements and the display
            // options, with no wrapping element added by this class.
            InfoList.WriteXml(writer);

            writer.WriteElementString("DisplayName", displayName.ToString());
            writer.WriteElementString("NameLocation", nameLocation.ToXmlString());

            writer.WriteElementString("DisplayDescription", displayDescription.ToString());
            writer.WriteElementString("DescriptionLocation", descriptionLocation.ToXmlString());

            writer.WriteElementString("InfoPanelUsage", usage.ToXmlString());
        }
        #endregion WriteXml
        #endregion Import and WriteXml Methods
        #endregion Read/Write Methods
        #endregion Methods
    }
}
