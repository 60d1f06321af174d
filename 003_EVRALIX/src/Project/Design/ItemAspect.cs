/*
 * Holds one named aspect of a design item: an ID, name and description, plus references to other
 * items and sorted lists of linked failure-mode and function IDs. Any change made through a
 * property setter, or reported by the reference collection or either ID list, sets UpdateRequired,
 * and that raises UpdateStateChanged. ResetUpdateRequired clears the flag without raising the
 * event. The aspect is stored either as XML, written by WriteXml and read back one child node at a
 * time through Import, or in a binary form whose Read must mirror the field order of Write.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Linq;

using EVRALIX.Xml;
using EVRALIX.Collections;
using EVRALIX.Serialization;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Info;
using EVRALIX.Project.Types;
using EVRALIX.Project.Overlays;
using EVRALIX.AvaloniaTreeNodes;


namespace EVRALIX.Project.Design
{
    public sealed class ItemAspect : IXmlReader, IDisposable, IID, IReferenceObject, IInfoObject, IDSISerializer, IDSIEmbeddedSerializer
    {
	public static readonly Color AspectColor = Color.DarkSlateBlue;

        #region === Event handling methods ... ============================================================
        public event EventHandler UpdateStateChanged;

        /// <summary>
        /// Called by the UpdateRequired setter on every assignment, so listeners are notified even
        /// when the flag is set to the value it already had.
        /// </summary>
        private void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null)
                UpdateStateChanged(this, e);
        }

        public event EventHandler NameChanged;

        private void OnNameChanged(EventArgs e)
        {
            if (NameChanged != null)
                NameChanged(this, e);
        }
        #endregion

        #region === Class fields, accessor methods, and properties ... =========================================
        private int id;
        private string name = string.Empty;
        private string description = string.Empty;
        private bool updateRequired;

        public int ID
        {
            get { return id; }
            set
            {
                // The equality check keeps a repeated assignment of the same ID from marking the
                // aspect as changed.
                if (id != value)
                {
                    id = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;

                    // NameChanged fires after UpdateRequired has been set, so its handlers already
                    // see the aspect flagged as changed.
                    OnNameChanged(EventArgs.Empty);
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// The setter is private so this instance cannot be replaced; the constructors subscribe to
        /// its events, and a new instance would not report changes.
        /// </summary>
        public ItemReferenceCollection ItemReferences { get; private set; } = new ItemReferenceCollection();

        /// <summary>
        /// Collection of unique ID's which link failure modes to this item instance
        /// </summary>
        public SortedIntList FailureModeIDs { get; private set; } = new SortedIntList();

        /// <summary>
        /// Collection of unique ID's which link design functions to this item instance
        /// </summary>
        public SortedIntList FunctionIDs { get; private set; } = new SortedIntList();

        /// <summary>
        /// Nothing subscribes to this list, so adding or removing associations does not set
        /// UpdateRequired.
        /// </summary>
        public List<Association> Associations { get; private set; } = new List<Association>();

        /// <summary>
        /// The setter is public and no change handler is attached, so neither replacing nor editing
        /// the attributes sets UpdateRequired.
        /// </summary>
        public AttributeCollection Attributes { get; set; } = new AttributeCollection();

        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                // Written with no comparison, so setting false also raises UpdateStateChanged.
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        #endregion

        #region === Constructors and Dispose methods ... =========================================
        /// <summary>
        /// Default constructor for this class
        /// </summary>
        public ItemAspect()
        {
            this.id = 0;
            this.name = string.Empty;

            // Changes inside the child collections are passed to Member_UpdateStateChanged, which
            // flags this aspect as changed.
            this.ItemReferences.UpdateStateChanged += new EventHandler(Member_UpdateStateChanged);
            this.FunctionIDs.CollectionChanged += new EventHandler(Member_UpdateStateChanged);
            this.FailureModeIDs.CollectionChanged += new EventHandler(Member_UpdateStateChanged);
        }

        public ItemAspect(int id, string name)
        {
            this.id = id;
            // Writing the fields directly keeps construction from setting UpdateRequired or
            // raising NameChanged.
            this.name = name;

            this.ItemReferences.UpdateStateChanged += new EventHandler(Member_UpdateStateChanged);
            this.FunctionIDs.CollectionChanged += new EventHandler(Member_UpdateStateChanged);
            this.FailureModeIDs.CollectionChanged += new EventHandler(Member_UpdateStateChanged);
        }

        private void Member_UpdateStateChanged(object sender, EventArgs e)
        {
            this.UpdateRequired = true;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes every handler attached to this aspect's own events, then detaches from the child
        /// collections. Removing a new delegate works because delegates compare equal when their
        /// target and method match.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.UpdateStateChanged != null)
                {
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= d;
                    }
                }

                if (this.NameChanged != null)
                {
                    foreach (EventHandler d in NameChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        NameChanged -= d;
                    }
                }

                ItemReferences.UpdateStateChanged -= new EventHandler(Member_UpdateStateChanged);
                FunctionIDs.CollectionChanged -= new EventHandler(Member_UpdateStateChanged);
                FailureModeIDs.CollectionChanged -= new EventHandler(Member_UpdateStateChanged);
            }
        }
        #endregion

        #region === Methods to support the IReferenceObject interface ... ==================================
        /// <summary>
        /// Method resets the update required flag to False in this and all child objects
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Sets the field rather than the property, so no UpdateStateChanged event is raised
            // while resetting. Only ItemReferences is reset here; the ID lists have no flag to
            // reset.
            this.updateRequired = false;

            this.ItemReferences.ResetUpdateRequired();
        }

        public bool FlagForDeletion { get; set; }
        #endregion

        #region === Methods to support the IXmlReader interface ... ========================================
        /// <summary>
        /// Method to receive an xml node from the MLReader class
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="NodeName"></param>
        /// <returns>Boolean value indicating if the reader handled the node or not</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // The reader calls this once for each child node. Simple values go straight into
            // fields, so the setters' change events are not raised. A null name or description
            // becomes empty. Returning false tells the caller the node was not handled here.
            if (NodeName.Equals("ID"))
                id = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Name"))
                name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Description"))
                description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ItemReference"))
                this.ItemReferences.Add(reader.ReadClassData<ItemReference>(NodeName));
            else if (NodeName.Equals("FailureModeID"))
                FailureModeIDs.Add(reader.ReadIntNodeValue(NodeName));
            else if (NodeName.Equals("FunctionID"))
                FunctionIDs.Add(reader.ReadIntNodeValue(NodeName));
            else
                return false;

            // If we get here, this instance is handled the Node data
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ItemAspect");

            writer.WriteElementString("ID", id.ToString());
            writer.WriteElementString("Name", name);
            // Description is left out when it is empty. Import then keeps its empty default, so
            // the value survives a round trip.
            if (!string.IsNullOrEmpty(description)) writer.WriteElementString("Description", description);

            // Write connections
            int count = this.ItemReferences.Count;
            for (int i = 0; i < count; i++)
                this.ItemReferences[i].WriteXml(writer);

            // The element names passed here match the names that Import checks for, so the lists
            // read back into the same collections.
            FailureModeIDs.WriteXml(writer, "FailureModeID");
            FunctionIDs.WriteXml(writer, "FunctionID");

            writer.WriteEndElement();
        }
        #endregion

        #region === Methods to support the IDSISerializer interface ... ========================================
        /// <summary>
        /// Written as the first value of the binary form; Read skips it and does not check it.
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// Reads what Write wrote, in the same order; like Import it sets the fields directly.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            // Each read must follow the order used in Write; the leading Int16 is the version
            // number, and it is read and then discarded.
            reader.ReadInt16();
            id = reader.ReadInt32();
            name = reader.ReadString();
            description = reader.ReadString();
            reader.ReadClassData(ItemReferences);
            reader.ReadToSortedIntList(FailureModeIDs);
            reader.ReadToSortedIntList(FunctionIDs);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(id);
            int n = writer.WriteString(name);
            n += writer.WriteString(description);
            n += writer.WriteObject(ItemReferences);
            n += writer.WriteSortedIntList(FailureModeIDs);
            n += writer.WriteSortedIntList(FunctionIDs);
            // Returns the total byte count: 2 for the Int16 version, 4 for the Int32 ID, and the
            // sizes reported by the other writes. For example, if those writes report 30 bytes,
            // the result is 36.
            return 2 + 4 + n;
        }

        /// <summary>
        /// The embedded form is the same as the project form.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader) => Read(reader);

        /// <summary>
        /// Writes the same bytes as the project form.
        /// </summary>
        public int WriteEmbeddedFormat(ProjectWriter writer) => Write(writer);
        #endregion

        public bool IsAssembly { get { return false; } }

        public ItemAspect Clone()
        {
            // Description is set through its property, so a non-empty description marks the clone
            // as changed. Associations, Attributes, TreeNode and FlagForDeletion are not copied.
            ItemAspect aspect = new ItemAspect(this.id, this.name) { Description = this.Description };

            // References are copied with their own Clone method, so the two aspects do not share
            // reference objects.
            foreach (var itemRef in this.ItemReferences)
                aspect.ItemReferences.Add(itemRef.Clone());

            // The IDs are plain integers, so adding each value gives an independent copy of both
            // lists.
            foreach (var funcID in this.FunctionIDs)
                aspect.FunctionIDs.Add(funcID);

            foreach (var FMid in this.FailureModeIDs)
                aspect.FailureModeIDs.Add(FMid);

            return aspect;
        }

        public override string ToString()
        {
            // Returns the name, which the default constructor and Import set to empty rather than
            // null.
            return this.name;
        }

        public ProjectTreeNode TreeNode { get; set; }
    }
}
