/*
 * Describes how a named view opens (its view type, screen number, dock location and auto-hide
 * setting) and keeps an ordered, change-tracked list of such views. Each DefaultView setter sets
 * UpdateRequired only on a real change, which raises UpdateStateChanged. DefaultViewCollection
 * subscribes to every view it holds, so a view becoming dirty marks the collection dirty. Adding
 * or removing through the collection's public methods also raises CollectionChanged. Both types
 * save to a binary stream behind a short version tag and also to XML; views loaded from either
 * format are subscribed without raising CollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Views
{
    public sealed class DefaultView : IDSISerializer, IXmlReader, IDisposable
    {
        #region Events

        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion

        #region Attributes

        private string name = string.Empty;
        private DefaultViewType viewType;
        private int screen;
        private DockLocation location;
        private bool autoHide;
        private bool updateRequired;
        /// <summary>
        /// Version tag written first by Write; Read reads it and ignores its value.
        /// </summary>
        private static readonly short FILEVER = 100;
        #endregion

        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;
                }
            }
        }

        public DefaultViewType ViewType
        {
            get => viewType;
            set
            {
                if (viewType != value)
                {
                    viewType = value;
                    UpdateRequired = true;
                }
            }
        }

        public int Screen
        {
            get => screen;
            set
            {
                if (screen != value)
                {
                    screen = value;
                    UpdateRequired = true;
                }
            }
        }

        public DockLocation Location
        {
            get => location;
            set
            {
                if (location != value)
                {
                    location = value;
                    UpdateRequired = true;
                }
            }
        }

        public bool AutoHide
        {
            get => autoHide;
            set
            {
                if (autoHide != value)
                {
                    autoHide = value;
                    UpdateRequired = true;
                }
            }
        }

        #region Update Functions

        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }
        #endregion

        public DefaultView()
        {
            Initialize();
        }

        /// <summary>
        /// Sets defaults through the properties, which may flag a change, then clears
        /// updateRequired directly so a new view starts clean without raising the event. AutoHide
        /// keeps its default of false.
        /// </summary>
        public void Initialize()
        {
            Name = string.Empty;
            ViewType = DefaultViewType.Design;
            Screen = 1;
            Location = DockLocation.Document;
            updateRequired = false;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler p in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= p;
                    }
                }
            }
        }

        #region IXmlReader Members

        /// <summary> Reads the data from the <see cref="EVRALIX.Xml.MlReader"/> to the Version Class. </summary>
        /// <param name="reader"> The <see cref="EVRALIX.Xml.MlReader"/> </param>
        /// <returns> True if the data was read sucessfully; otherwise, False. </returns>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Assigns backing fields directly, so importing does not set UpdateRequired; returns
            // false for a node name it does not handle.
            if (NodeName.Equals("Name"))
            {
                name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("ViewType"))
            {
                // View type and location are stored in XML as text and converted by the
                // ParseString helpers, while WriteXml writes them with ToXmlString.
                viewType = DefaultViewTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("Screen"))
            {
                screen = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Location"))
            {
                location = DockLocationClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("AutoHide"))
            {
                autoHide = reader.ReadBooleanNodeValue(NodeName);
            }
            else
            {
                return false;
            }

            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("DefaultView");
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("ViewType", viewType.ToXmlString());
            writer.WriteElementString("Screen", screen.ToString());
            writer.WriteElementString("Location", location.ToXmlString());
            // All five fields are written even when empty or at their defaults.
            writer.WriteElementString("AutoHide", autoHide.ToString());
            writer.WriteEndElement();
        }
        #endregion

        #region IDSISerializer Members

        public void Read(ProjectReader reader)
        {
            _ = reader.ReadInt16();

            name = reader.ReadString();
            // The enums are stored as single bytes: Read casts back from a byte and Write casts
            // each to a byte, so their values must fit in 0 to 255.
            viewType = (DefaultViewType)reader.ReadByte();
            screen = reader.ReadInt32();
            location = (DockLocation)reader.ReadByte();
            autoHide = reader.ReadBoolean();
        }

        public int Write(ProjectWriter writer)
        {
            int length = 0;

            writer.Write(FILEVER);

            length += writer.WriteString(name);

            writer.Write((byte)viewType);
            writer.Write(screen);
            writer.Write((byte)location);
            writer.Write(autoHide);

            // The string write reports its own length. The constants follow the remaining writes
            // in order: 2 for the tag, then 1, 4, 1 and 1 for view type, screen, location and
            // auto-hide.
            return 2 + length + 1 + 4 + 1 + 1;
        }
        #endregion

        #region Public Methods

        /// <summary> Creats a string representation of this object. </summary>
        /// <returns> A string representation of this object. </returns>
        public override string ToString()
        {
            return Name;
        }
        #endregion
    }

    public sealed class DefaultViewCollection : IDSISerializer, IDisposable
    {
        #region Events

        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        public event EventHandler? CollectionChanged;

        private void OnCollectionChanged(EventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }
        #endregion

        #region Attributes

        private readonly List<DefaultView> views = new ();
        private bool updateRequired;
        private static readonly short FILEVER = 100;
        #endregion

        #region Update Functions

        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the collection's flag without raising the event, then resets each view's flag.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;

            int i = views.Count;
            while (--i >= 0)
            {
                views[i].ResetUpdateRequired();
            }
        }
        #endregion
        public DefaultViewCollection()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler p in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= p;
                    }
                }
                if (CollectionChanged != null)
                {
                    foreach (EventHandler p in CollectionChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        CollectionChanged -= p;
                    }
                }

                // Disposing the collection also disposes each view it holds, which detaches the
                // views' own subscribers.
                foreach (DefaultView view in views)
                {
                    view.Dispose();
                }
            }
        }
        /// <summary>
        /// Positional read access; an index outside 0 to Count-1 throws.
        /// </summary>
        public DefaultView this[int index] => views[index];
        #region Import

        /// <summary>
        /// Reads one view from the named XML node and subscribes to it. Unlike Add, this raises no
        /// CollectionChanged and leaves UpdateRequired unchanged.
        /// </summary>
        public void AddFromXml(MlReader reader, string NodeName)
        {
            DefaultView view = reader.ReadClassData<DefaultView>(NodeName);
            view.UpdateStateChanged += DefaultView_UpdateStateChanged;
            views.Add(view);
        }

        /// <summary>
        /// Only a view that has become dirty propagates; a view clearing its flag does not mark the
        /// collection.
        /// </summary>
        private void DefaultView_UpdateStateChanged(object? sender, EventArgs e)
        {
            if (sender is DefaultView view && view.UpdateRequired)
            {
                UpdateRequired = true;
            }
        }
        #endregion

        /// <summary>
        /// Writes each view as its own DefaultView element in list order; the caller supplies any
        /// enclosing element.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            int i = views.Count;
            for (int j = 0; j < i; j++)
            {
                views[j].WriteXml(writer);
            }
        }

        #region IDSISerializer Members

        /// <summary>
        /// Every view in the list is subscribed after the list is filled, so later edits to loaded
        /// views mark the collection dirty.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            _ = reader.ReadInt16();

            reader.ReadList(views);
            foreach (DefaultView view in views)
                view.UpdateStateChanged += DefaultView_UpdateStateChanged;
        }

        public int Write(ProjectWriter writer)
        {
            int length = 0;

            writer.Write(FILEVER);

            length += writer.WriteList(views);

            // 2 for the version tag plus the length WriteList reports.
            return 2 + length;  
        }
        #endregion

        /// <summary>
        /// Setting Capacity below Count throws, as it does for List&lt;T&gt;.
        /// </summary>
        public int Capacity { get => views.Capacity; set => views.Capacity = value; }
        public int Count => views.Count;

        public void Add(DefaultView DefaultView)
        {
            Add(DefaultView, true);
        }

        /// <summary>
        /// With notify false the view is still subscribed, but no CollectionChanged is raised and
        /// UpdateRequired is left alone.
        /// </summary>
        public void Add(DefaultView DefaultView, bool notify)
        {
            views.Add(DefaultView);
            DefaultView.UpdateStateChanged += DefaultView_UpdateStateChanged;

            if (notify)
            {
                OnCollectionChanged(EventArgs.Empty);
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Unsubscribes, raises CollectionChanged and sets UpdateRequired whether or not the view
        /// was found; the return value tells which.
        /// </summary>
        public bool Remove(DefaultView DefaultView)
        {
            bool retVal = views.Remove(DefaultView);

            DefaultView.UpdateStateChanged -= DefaultView_UpdateStateChanged;

            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;

            return retVal;
        }

        public void RemoveAt(int index)
        {
            // The view is fetched before removal so it can be unsubscribed; an out-of-range index
            // throws here, before the list or flags change.
            DefaultView DefaultView = views[index];
            views.RemoveAt(index);

            DefaultView.UpdateStateChanged -= DefaultView_UpdateStateChanged;

            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }

        /// <summary>
        /// Searches from the end with ordinal comparison, so with duplicate names the last match
        /// wins; returns null when no view matches.
        /// </summary>
        public DefaultView? FindDefaultViewByName(string name)
        {
            int i = views.Count;
            while (--i >= 0)
            {
                if (views[i].Name == name)
                {
                    return views[i];
                }
            }

            // Not Found
            return null;
        }

        public int IndexOf(DefaultView DefaultView)
        {
            return views.IndexOf(DefaultView);
        }

        /// <summary>
        /// Valid indexes run from 0 to Count inclusive, as for List&lt;T&gt;.Insert. The view is
        /// then subscribed and the change announced.
        /// </summary>
        public void Insert(int index, DefaultView DefaultView)
        {
            views.Insert(index, DefaultView);
            DefaultView.UpdateStateChanged += DefaultView_UpdateStateChanged;

            OnCollectionChanged(EventArgs.Empty);
            UpdateRequired = true;
        }
    }
}
