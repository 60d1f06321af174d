/*
 * Holds the settings for one view panel (panel number, category, selection type, details and
 * hierarchy IDs, scope, page, sort order and default flag) and reports edits through
 * UpdateStateChanged. Each public property setter ignores an unchanged value and otherwise sets
 * UpdateRequired, whose setter raises the event. ViewPanelLayout listens to that event to mark the
 * whole layout dirty. Import assigns fields directly, so loading from XML raises no events.
 * WriteXml and Write produce the matching XML and binary forms, and Clone copies the values into a
 * new instance with no subscribers.
 */
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Scripting;

public class ViewPanelConfiguration : IDSISerializer, IXmlReader, IDisposable
{
    /// <summary>
    /// Binary format version; 101 adds the hierarchy ID and the default flag after the version-100
    /// fields, as Read shows.
    /// </summary>
    private static readonly short FILEVER = 101;
    /// <summary>
    /// These fields are public, so code that assigns them directly skips the setters' change
    /// tracking.
    /// </summary>
    public int viewCategoryID;
    public ViewSelectionType selectionType;
    public int viewDetailsID;
    public int viewDetailsHierID;
    public int sortOrder;
    public bool isDefault;
    /// <summary>
    /// Panels are numbered from 1; ViewPanelLayout numbers the panels it appends as Count + 1.
    /// </summary>
    public int panel = 1;
    public ViewScope scope = ViewScope.AllSucceedingSteps;
    public int page = 1;
    protected bool updateRequired;

    public ViewPanelConfiguration()
    {
    }

    public ViewPanelConfiguration(int panel)
    {
        this.panel = panel;
    }

    /// <summary>
    /// Values not passed in keep their defaults: selection type and sort order stay zero, the
    /// default flag stays false, and scope is AllSucceedingSteps.
    /// </summary>
    public ViewPanelConfiguration(int panel, int categoryID, int detailsID, int hierID, int page)
    {
        this.panel = panel;
        viewCategoryID = categoryID;
        viewDetailsID = detailsID;
        viewDetailsHierID = hierID;
        scope = ViewScope.AllSucceedingSteps;
        this.page = page;
    }

    public event EventHandler? UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e)
    {
        UpdateStateChanged?.Invoke(this, e);
    }

    public int Panel
    {
        get => panel;
        set
        {
            if (panel == value) return;
            panel = value;
            UpdateRequired = true;
        }
    }

    public int ViewCategoryID
    {
        get => viewCategoryID;
        set
        {
            if (viewCategoryID == value) return;
            viewCategoryID = value;
            UpdateRequired = true;
        }
    }

    public ViewSelectionType SelectionType
    {
        get => selectionType;
        set
        {
            if (selectionType == value) return;
            selectionType = value;
            UpdateRequired = true;
        }
    }

    public int ViewDetailsID
    {
        get => viewDetailsID;
        set
        {
            if (viewDetailsID == value) return;
            viewDetailsID = value;
            UpdateRequired = true;
        }
    }

    public int ViewDetailsHierID
    {
        get => viewDetailsHierID;
        set
        {
            if (viewDetailsHierID == value) return;
            viewDetailsHierID = value;
            UpdateRequired = true;
        }
    }

    public ViewScope Scope
    {
        get => scope;
        set
        {
            if (scope == value) return;
            scope = value;
            UpdateRequired = true;
        }
    }

    public int Page
    {
        get => page;
        set
        {
            if (page == value) return;
            page = value;
            UpdateRequired = true;
        }
    }

    public bool IsDefault
    {
        get => isDefault;
        set
        {
            if (isDefault == value) return;
            isDefault = value;
            UpdateRequired = true;
        }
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
            // Unlike the property setters, this raises UpdateStateChanged on every assignment,
            // including when setting false or assigning the same value again.
            updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Resets "UpdateRequred" flag
    /// </summary>
    public void ResetUpdateRequired()
    {
        // Writes the field only, so no event is raised and the owning layout is not notified.
        updateRequired = false;
    }

    public int SortOrder
    {
        get => sortOrder;
        set
        {
            if (sortOrder == value) return;
            sortOrder = value;
            UpdateRequired = true;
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
        }
    }

    /// <summary>
    /// Returns true when NodeName is one of the eight element names handled here, after consuming
    /// its value, and false for any other name. Names are compared case-sensitively. Fields are
    /// assigned directly, so importing does not set UpdateRequired.
    /// </summary>
    public virtual bool Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("Panel"))
        {
            panel = reader.ReadIntNodeValue(NodeName);
            return true;
        }
        else if (NodeName.Equals("ViewCategoryID"))
        {
            viewCategoryID = reader.ReadIntNodeValue(NodeName);
            return true;
        }
        else if (NodeName.Equals("SelectionType"))
        {
            // A missing text value is passed to the parser as an empty string.
            selectionType = ViewSelectionTypeClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            return true;
        }
        else if (NodeName.Equals("ViewDetailsID"))
        {
            viewDetailsID = reader.ReadIntNodeValue(NodeName);
            return true;
        }
        else if (NodeName.Equals("ViewDetailsHierID"))
        {
            viewDetailsHierID = reader.ReadIntNodeValue(NodeName);
            return true;
        }
        else if (NodeName.Equals("Scope"))
        {
            scope = ViewScopeClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            return true;
        }
        else if (NodeName.Equals("Page"))
        {
            page = reader.ReadIntNodeValue(NodeName);
            return true;
        }
        else if (NodeName.Equals("IsDefault"))
        {
            isDefault = reader.ReadBooleanNodeValue(NodeName);
            return true;
        }

        return false;
    }

    public void WriteXml(XmlWriter writer)
    {
        // SortOrder is not written; ViewPanelLayout.ReaderPostProcessing recomputes it from list
        // position after loading.
        writer.WriteStartElement("ViewPanelConfiguration");
        writer.WriteElementString("Panel", panel.ToString());
        writer.WriteElementString("ViewCategoryID", viewCategoryID.ToString());
        writer.WriteElementString("SelectionType", selectionType.ToXmlString());
        writer.WriteElementString("ViewDetailsID", viewDetailsID.ToString());
        writer.WriteElementString("ViewDetailsHierID", viewDetailsHierID.ToString());
        writer.WriteElementString("Scope", scope.ToXmlString());
        writer.WriteElementString("Page", page.ToString());
        writer.WriteElementString("IsDefault", isDefault.ToString());
        writer.WriteEndElement();
    }

    public virtual void Read(ProjectReader reader)
    {
        // The read order here must mirror Write, and the two enum values are stored as single
        // bytes.
        var fileVersion = reader.ReadInt16();

        panel = reader.ReadInt32();
        viewCategoryID = reader.ReadInt32();
        selectionType = (ViewSelectionType)reader.ReadByte();
        viewDetailsID = reader.ReadInt32();
        scope = (ViewScope)reader.ReadByte();
        page = reader.ReadInt32();

        // Version-100 data ends after the page number. In that case the hierarchy ID and default
        // flag keep the values the instance already had, which are 0 and false on a new instance.
        if (fileVersion > 100)
        {
            ViewDetailsHierID = reader.ReadInt32();
            isDefault = reader.ReadBoolean();
        }
    }

    public virtual int Write(ProjectWriter writer)
    {
        // Always writes the version-101 layout: Int16 version, then panel, category, selection
        // byte, details ID, scope byte, page, hierarchy ID and the boolean. Sort order is not
        // included.
        writer.Write(FILEVER);
        writer.Write(panel);
        writer.Write(viewCategoryID);
        writer.Write((byte)selectionType);
        writer.Write(viewDetailsID);
        writer.Write((byte)scope);
        writer.Write(page);
        writer.Write(viewDetailsHierID);
        writer.Write(isDefault);

        return 20;
    }

    public ViewPanelConfiguration Clone()
    {
        // The copy starts with UpdateRequired false and has no UpdateStateChanged subscribers, so
        // it can be edited without notifying the source's listeners.
        return new ViewPanelConfiguration()
        {
            panel = this.panel,
            viewCategoryID = this.viewCategoryID,
            selectionType = this.selectionType,
            viewDetailsID = this.viewDetailsID,
            viewDetailsHierID = this.viewDetailsHierID,
            scope = this.scope,
            page = this.page,
            sortOrder = this.sortOrder,
            isDefault = this.isDefault,
            updateRequired = false
        };
    }
}
