/*
 * Dockable tool that shows one of four property panels for the active design document, chosen from
 * that document's current selection. SetDocument calls Detach first, subscribes to the new
 * selection's change event, loads design properties and shows them. Every Show method hides all
 * panels before showing one, so exactly one visibility flag is true, and it also sets the tool
 * title.
 */
using Dock.Model.Mvvm.Controls;
using System;
using System.Linq;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.ports;
using EVRALIX.Project.Types;
using EVRALIX.Collections.SelectedObjects;

namespace DesignViewer.ViewModels
{
    public class ObjectPropertiesViewModel : Dock.Model.Mvvm.Controls.Tool
    {
        private DesignDocumentViewModel? _document;
        private SelectedObjectCollection2? _selectedObjects;

        private bool _isDesignPropertiesVisible = true;
public bool IsDesignPropertiesVisible
{
get => _isDesignPropertiesVisible;
set => SetProperty(ref _isDesignPropertiesVisible, value);
}

private bool _isNetPanelVisible;
public bool IsNetPanelVisible
{
get => _isNetPanelVisible;
set => SetProperty(ref _isNetPanelVisible, value);
}

private bool _isObjectPanelVisible;
public bool IsObjectPanelVisible
{
get => _isObjectPanelVisible;
set => SetProperty(ref _isObjectPanelVisible, value);
}

private bool _isIoFlagPanelVisible;
public bool IsIoFlagPanelVisible
{
get => _isIoFlagPanelVisible;
set => SetProperty(ref _isIoFlagPanelVisible, value);
}

public DesignPropertiesPanelViewModel DesignProperties { get; } = new();
public ObjectPanelViewModel          ObjectPanel       { get; } = new();
public NetPanelViewModel             NetPanel          { get; } = new();
public IoFlagPanelViewModel IoFlagPanel { get; } = new();

/// <summary>
/// Detach runs first so the previous document's selection no longer drives this tool.
/// </summary>
public void SetDocument(DesignDocumentViewModel document)
{
Detach();
_document = document;
_selectedObjects = document.SelectedObjects;
if (_selectedObjects != null)
_selectedObjects.SelectedObjectsChanged += OnSelectedObjectsChanged;
DesignProperties.SetHierData(document.HierData);
DesignProperties.SetDesign(document.Session, document.Design);
ShowDesignProperties();
}

public void Detach()
{
if (_selectedObjects != null)
{
_selectedObjects.SelectedObjectsChanged -= OnSelectedObjectsChanged;
_selectedObjects = null;
}
_document = null;
}

/// <summary>
/// Precedence is the first I/O flag, then the first selected net, then a single item object, and
/// otherwise design properties; later candidates are ignored once one matches.
/// </summary>
private void OnSelectedObjectsChanged(object? sender, EventArgs e)
{
if (_selectedObjects == null || _document == null)
return;

IoObject? firstIo = _selectedObjects.Objects.OfType<IoObject>().FirstOrDefault();
if (firstIo != null)
{
IoFlagPanel.SetIoObject(firstIo, _document.Design);
ShowIoFlagPanel(firstIo);
return;
}

if (_selectedObjects.Nets.Count > 0)
{
Net firstNet = _selectedObjects.Nets.First();
NetPanel.SetNet(firstNet, _document.Design);
ShowNetPanel(firstNet);
return;
}

// Only a selection of exactly one object that is an IItemObject opens the object panel; several
// objects fall back to design properties.
if (_selectedObjects.Objects.Count == 1 && _selectedObjects.Objects[0] is IItemObject itemObj)
{
ObjectPanel.SetItemObject(itemObj, _document.Design);
ShowObjectPanel(itemObj);
return;
}

// Lastly, show design properties if nothing else viable
ShowDesignProperties();
}

private void HideAllPanels()
{
IsDesignPropertiesVisible = false;
IsObjectPanelVisible      = false;
IsNetPanelVisible         = false;
IsIoFlagPanelVisible      = false;
}

private void ShowDesignProperties()
{
HideAllPanels();
IsDesignPropertiesVisible = true;
Title = _document?.HierData != null
? $"Design Properties [{_document.HierData.Name}]"
: "Design Properties";
}

private void ShowNetPanel(Net net)
{
HideAllPanels();
IsNetPanelVisible = true;
Title = $"Net Properties [{net.Name}]";
}

private void ShowObjectPanel(IItemObject itemObj)
{
HideAllPanels();
IsObjectPanelVisible = true;
Title = $"Object Properties [{itemObj.Name}]";
}

private void ShowIoFlagPanel(IoObject ioObject)
{
HideAllPanels();
IsIoFlagPanelVisible = true;
// Newlines in an I/O flag name are replaced with spaces so the title stays on one line.
Title = $"I/O Flag Properties [{ioObject.Name.Replace('\n', ' ')}]";
}
}
}
