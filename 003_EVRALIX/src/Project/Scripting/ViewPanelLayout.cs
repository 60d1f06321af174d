/*
 * Describes a panel layout for a script object: an ID and a name, a layout type that sets how many
 * panels there are, the object type and IDs it belongs to, and one ViewPanelConfiguration per
 * panel. Configurations added by the LayoutType setter and by Import get Config_UpdateStateChanged
 * attached, so edits to a panel mark the layout as needing an update. Changing Name raises
 * NameChanged. XML loading runs in three steps: InitializeReader reads the element's ID and Name
 * attributes, Import handles each child element, and ReaderPostProcessing numbers the loaded
 * configurations' sort order. The binary Read and Write pair covers only the header fields.
 */
using System.Xml;
using EVRALIX.Project.Text;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Scripting;

public class ViewPanelLayout : IDSISerializer, IXmlReader, IDisposable, INameChanged, IXmlReaderPreProcess, IXmlReaderPostProcessing
{
    private static readonly short FILEVER = 100;

    private int _id;
    /// <summary>
    /// Name kept when no Name attribute is read.
    /// </summary>
    private string name = "Default Layout";
    public PanelLayoutType layoutType;
    private ScriptObjectType objectType;
    private int objectID;
    private int parentID;
    protected bool updateRequired;
    private readonly List<ViewPanelConfiguration> panelConfigurations = new();

    public ViewPanelLayout()
    {
        // Starts with one configuration for panel 1 whatever the layout type; Import discards it
        // when it reads a LayoutType element.
        panelConfigurations.Add(new ViewPanelConfiguration(1));
    }

    public ViewPanelLayout(int id)
    {
        _id = id;
        layoutType = PanelLayoutType.SinglePanel;
        objectType = ScriptObjectType.DiagnosticProcedure;
        panelConfigurations.Add(new ViewPanelConfiguration(1));
    }

    public event EventHandler? UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    public event EventHandler? NameChanged;

    private void OnNameChanged(EventArgs e)
    {
        NameChanged?.Invoke(this, e);
    }

    public int ID
    {
        get => _id;
        set
        {
            if (_id == value) return;
            _id = value;
            UpdateRequired = true;
        }
    }

    public string Name
    {
        get => name;
        set
        {
            if (name == value) return;
            name = value;
            UpdateRequired = true;
            OnNameChanged(EventArgs.Empty);
        }
    }

    public PanelLayoutType LayoutType
    {
        get => layoutType;
        set
        {
            if (layoutType == value) return;
            layoutType = value;
            // ToCount gives the panel count the new type needs. Surplus configurations are removed
            // from the end and missing ones are appended, so existing panels keep their settings.
            // For example, going from one panel to a count of 3 appends configurations numbered 2
            // and 3.
            var count = layoutType.ToCount();
            while (ViewConfigurations.Count > count)
            {
                var config = ViewConfigurations[^1];
                ViewConfigurations.RemoveAt(ViewConfigurations.Count - 1);
                // Removed configurations are detached and disposed so they no longer mark this
                // layout dirty.
                config.UpdateStateChanged -= Config_UpdateStateChanged;
                config.Dispose();
            }
            while (ViewConfigurations.Count < count)
            {
                var config = new ViewPanelConfiguration(ViewConfigurations.Count + 1);
                config.UpdateStateChanged += Config_UpdateStateChanged;
                ViewConfigurations.Add(config);
            }

            UpdateRequired = true;
        }
    }

    public ScriptObjectType ObjectType
    {
        get => objectType;
        set
        {
            if (objectType == value) return;
            objectType = value;
            UpdateRequired = true;
        }
    }

    public int ObjectID
    {
        get => objectID;
        set
        {
            if (objectID == value) return;
            objectID = value;
            UpdateRequired = true;
        }
    }

    public int ParentID
    {
        get => parentID;
        set
        {
            if (parentID == value) return;
            parentID = value;
            UpdateRequired = true;
        }
    }

    /// <summary>
    /// Returns the live list, not a copy; adding to it directly does not attach
    /// Config_UpdateStateChanged.
    /// </summary>
    public List<ViewPanelConfiguration> ViewConfigurations => panelConfigurations;
    private void InitializeConfigurations()
    {
        // Trims from the end as the LayoutType setter does, but pads with the parameterless
        // constructor, so every added configuration has panel number 1 rather than a sequential
        // number.
        var numPanels = layoutType.ToCount();
        while (panelConfigurations.Count > 0 && panelConfigurations.Count > numPanels)
        {
            var config = panelConfigurations[^1];
            panelConfigurations.RemoveAt(panelConfigurations.Count - 1);
            config.UpdateStateChanged -= Config_UpdateStateChanged;
            config.Dispose();
        }

        while (panelConfigurations.Count < numPanels)
        {
            var config = new ViewPanelConfiguration();
            config.UpdateStateChanged += Config_UpdateStateChanged;
            panelConfigurations.Add(config);
        }
    }

    public ViewPanelConfiguration? FindViewConfigurationByPanel(int panel)
    {
        // Returns the first configuration whose panel field matches, or null if none does.
        return ViewConfigurations.Find(config => config.panel == panel);
    }

    public List<ViewPanelConfiguration> FindViewConfigurationsByPanel(int panel)
    {
        // Collects every matching configuration into a new list, which is empty when none match.
        var configurations = new List<ViewPanelConfiguration>();
        foreach (var config in panelConfigurations)
        {
            if (config.Panel == panel)
            {
                configurations.Add(config);
            }
        }
        return configurations;
    }

    /// <summary>
    /// Gets or sets a value indicating whether or not the config requires
    /// updating
    /// </summary>
    public bool UpdateRequired
    {
        get => updateRequired;
        set
        {
            // Raises UpdateStateChanged on every assignment, with no equality check.
            updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Resets "UpdateRequred" flag
    /// </summary>
    public void ResetUpdateRequired()
    {
        // Clears this layout's flag and each configuration's flag without raising any events.
        updateRequired = false;
        foreach (var viewConfiguration in panelConfigurations)
        {
            viewConfiguration.ResetUpdateRequired();
        }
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
            if (null != UpdateStateChanged)
            {
                foreach (EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                {
                    UpdateStateChanged -= handler;
                }
            }

            if (null != NameChanged)
            {
                foreach (EventHandler handler in NameChanged.GetInvocationList().Cast<EventHandler>())
                {
                    NameChanged -= handler;
                }
            }

            // Each configuration is detached and disposed before the list is cleared.
            foreach (var viewConfiguration in ViewConfigurations)
            {
                viewConfiguration.UpdateStateChanged -= Config_UpdateStateChanged;
                viewConfiguration.Dispose();
            }
            
            ViewConfigurations.Clear();
        }
    }

    public void InitializeReader(MlReader reader)
    {
        // Walks the attributes of the current element. The loop stops at the Name attribute, so an
        // ID attribute is read only if it comes before Name; WriteXml writes ID first. ID goes
        // through the property and can set UpdateRequired, while Name goes straight to the field
        // and raises no NameChanged. A non-numeric ID leaves the current value unchanged.
        var count = reader.Reader.AttributeCount;
        for (var i = 0; i < count; i++)
        {
            reader.Reader.MoveToAttribute(i);
            if (reader.Reader.Name.Equals("Name"))
            {
                name = reader.Reader.Value;
                break;
            }

            if (reader.Reader.Name.Equals("ID"))
            {
                if (int.TryParse(reader.Reader.Value, out var id))
                    ID = id;
            }
        }
    }

    public virtual bool Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("LayoutType"))
        {
            layoutType = PanelLayoutTypeClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            // Clearing drops the configuration created by the constructor, so the
            // ViewPanelConfiguration elements that follow rebuild the list. This depends on
            // LayoutType coming before them, which is the order WriteXml writes.
            panelConfigurations.Clear();
            return true;
        }

        if (NodeName.Equals("ObjectType"))
        {
            objectType = ScriptObjectTypeClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            return true;
        }

        if (NodeName.Equals("ObjectID"))
        {
            objectID = reader.ReadIntNodeValue(NodeName);
            return true;
        }

        if (NodeName.Equals("ParentID"))
        {
            parentID = reader.ReadIntNodeValue(NodeName);
            return true;
        }

        if (NodeName.Equals("ViewPanelConfiguration"))
        {
            // Each loaded configuration is subscribed and appended in document order; the count is
            // not checked against the layout type.
            var config = reader.ReadClassData<ViewPanelConfiguration>(NodeName);
            config.UpdateStateChanged += Config_UpdateStateChanged;
            panelConfigurations.Add(config);
            return true;
        }

        return false;
    }

    private void Config_UpdateStateChanged(object? sender, EventArgs e)
    {
        UpdateRequired = true;
    }

    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement("ViewPanelLayout");
        // ID and Name are written as attributes and the other values as child elements, matching
        // what InitializeReader and Import read.
        writer.WriteAttributeString("ID", ID.ToString());
        writer.WriteAttributeString("Name", name);
        writer.WriteElementString("LayoutType", layoutType.ToXmlString());
        writer.WriteElementString("ObjectType", objectType.ToXmlString());
        writer.WriteElementString("ObjectID", objectID.ToString());
        writer.WriteElementString("ParentID", parentID.ToString());
        foreach (var config in panelConfigurations)
        {
            config.WriteXml(writer);
        }
        writer.WriteEndElement();
    }

    public virtual void Read(ProjectReader reader)
    {
        // Reads only the header fields and discards the version; ID, name and configurations are
        // not part of this stream.
        reader.ReadInt16();
        layoutType = (PanelLayoutType)reader.ReadByte();
        objectType = (ScriptObjectType)reader.ReadByte();
        objectID = reader.ReadInt32();
        parentID = reader.ReadInt32();
    }

    public virtual int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.Write((byte)layoutType);
        writer.Write((byte)objectType);
        writer.Write(objectID);
        writer.Write(parentID);
        // The 12 bytes are 2 for the Int16 version, 1 for each of the two enum bytes, and 4 each
        // for the object and parent IDs.
        return 12;
    }

    public override string ToString()
    {
        return Name;
    }

    public void ReaderPostProcessing(MlReader reader)
    {
        // Runs after the children are imported and sets each configuration's SortOrder to its list
        // index; for example, three configurations get 0, 1 and 2. The setter flags a change only
        // when the value differs, and such a change reaches this layout's UpdateRequired through
        // Config_UpdateStateChanged.
        var i = ViewConfigurations.Count;
        while (--i >= 0)
        {
            ViewConfigurations[i].SortOrder = i;
        }
    }
}
