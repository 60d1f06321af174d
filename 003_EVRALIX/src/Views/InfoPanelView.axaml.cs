/*
 * Shows information about one selected design object (an item, item object, test or fault group)
 * as a header plus one of several content views. Callers first bind the diagnostic, session and
 * design with SetDesign, then choose the display design, object and description source with
 * SetInfoObject. SetInfoObject does nothing until all three of diagnostic, design and session are
 * set. When something changed, it pushes the new state into the header description control and
 * both fault-group grids, then calls RefreshDesign. RefreshDesign sets which views are visible,
 * fills the header rows, refreshes the active child view and fills the header description last.
 * The constructor hands this panel to the child property and table views, and fault-group grid
 * selection changes re-fill the fault-group view that is showing.
 */
using System.Collections.Generic;
using Avalonia.Controls;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Info;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Text;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Defaults;
using EVRALIX.Workbench.Session;

namespace EVRALIX.Views
{
    public partial class InfoPanelView : UserControl
    {
        /// <summary>
        /// Project data taken from the diagnostic in SetDesign; most lookups (repair items, test
        /// groups, tests) go through it and yield "Unknown" or empty text while it is null.
        /// </summary>
        private ProjectData _design;

        /// <summary>
        /// Object currently displayed. SetDesign resets it to the design's first item, and
        /// SetInfoObject replaces it with the caller's object.
        /// </summary>
        private IInfoObject _infoObject;
        private WorkbenchDiagnostic _diagnostic;
        private WorkbenchSession _session;
        private InfoDesign _infoDesign;
        private DescriptionSource _descriptionSource;
        /// <summary>
        /// Re-entrancy guard that RefreshDesign sets only while it rebuilds the layout and header;
        /// calling RefreshDesign with clearRefresh true forces it back to false.
        /// </summary>
        private bool _refreshInProcess;

        public InfoDesign InfoDesign { get { return _infoDesign; } }
        public DescriptionSource DescriptionSource { get { return _descriptionSource; } }
        public IInfoObject InfoObject { get { return _infoObject; } }

        public ProjectData Design
        {
            get { return _design; }
            // Besides storing the design, this selects its first item when it has any and
            // otherwise keeps the previous object. It also rebinds both grids to the current
            // InfoDesign, which the cast turns into null for designs that are not fault-group
            // designs.
            private set
            {
                _design = value;
                if (_design != null && _design.Items.Count > 0)
                    _infoObject = _design.Items[0];

                FaultGroupGrid.SetInfoDesign(InfoDesign as FaultGroupInfoDesign, _diagnostic);
                FaultGroupFullGrid.SetInfoDesign(InfoDesign as FaultGroupInfoDesign, _diagnostic);
            }
        }

        public WorkbenchDiagnostic Diagnostic { get { return _diagnostic; } }
        public WorkbenchSession Session { get { return _session; } set { _session = value; } }
        /// <summary>
        /// Returns null when neither grid has a selection.
        /// </summary>
        public Item SelectedItem { get { return FaultGroupGrid.SelectedItem ?? FaultGroupFullGrid.SelectedItem; } }  // only one grid or the other is visible

        /// <summary>
        /// Cleared by SetInfoObject and set by FillTextControlDescription. Together with a matching
        /// header source, it lets FillTextControlDescription skip rebuilding text it has already
        /// produced.
        /// </summary>
        public bool InitializedSource { get; set; }

        public string ObjectName
        {
            // Empty when no object is displayed.
            get { return _infoObject?.Name ?? string.Empty; }
        }

        public string ObjectRepairItem
        {
            // Items map to their repair item through the design, and item objects through their
            // parent item. Any other object type, an item object without a parent, or a missing
            // repair item gives "Unknown", as does a missing design.
            get
            {
                if (_design == null)
                {
                    return "Unknown";
                }

                Item repairItem = null;
                if (_infoObject is Item item)
                {
                    repairItem = _design.GetRepairItem(item);
                }
                else if (_infoObject is ItemObject itemObject)
                {
                    repairItem = itemObject.ParentItem == null ? null : _design.GetRepairItem(itemObject.ParentItem);
                }

                return repairItem == null ? "Unknown" : repairItem.Name;
            }
        }

        public string ObjectContext
        {
            // Strips every leading and trailing colon from the item's context, so "::Engine:Pump:"
            // becomes "Engine:Pump". Unlike the repair-item properties, this needs no design.
            get
            {
                if (_infoObject is Item item)
                {
                    return item.Context.Trim(':');
                }

                if (_infoObject is ItemObject itemObject)
                {
                    return itemObject.ParentItem == null ? string.Empty : itemObject.ParentItem.Context.Trim(':');
                }

                return string.Empty;
            }
        }

        public string RepairObjectContext
        {
            // Uses the same repair-item lookup as ObjectRepairItem and the same colon trimming as
            // ObjectContext, but returns an empty string rather than "Unknown" when nothing is
            // found.
            get
            {
                if (_design == null)
                {
                    return string.Empty;
                }

                if (_infoObject is Item item)
                {
                    var repairItem = _design.GetRepairItem(item);
                    if (repairItem != null)
                    {
                        return repairItem.Context.Trim(':');
                    }
                }
                else if (_infoObject is ItemObject itemObject)
                {
                    var repairItem = itemObject.ParentItem == null ? null : _design.GetRepairItem(itemObject.ParentItem);
                    if (repairItem != null)
                    {
                        return repairItem.Context.Trim(':');
                    }
                }

                return string.Empty;
            }
        }

        public string ObjectDescription
        {
            // Only fault-group designs differ from the plain Description. For a scripted object
            // with no fault-group description script, the attribute-based description is used when
            // it is non-empty. If such a script exists, description stays empty and the plain
            // Description is returned.
            get
            {
                if (_infoObject == null)
                {
                    return string.Empty;
                }

                if (_infoDesign != null && _infoDesign.InfoType == InfoType.FaultGroups)
                {
                    string description = string.Empty;
                    if (_infoObject is IScriptedObject scriptedDescription)
                    {
                        // A fresh list for FindScriptsOfType to fill, so only its count matters
                        // here.
                        List<ObjectScript> descriptionScripts = new List<ObjectScript>();
                        scriptedDescription.Scripts.FindScriptsOfType(descriptionScripts, ScriptActionType.FaultGroupDescriptionType);
                        if (descriptionScripts.Count == 0)
                        {
                            description = scriptedDescription.GetAttributeDescription(_design, _infoDesign);
                            return description.Length > 0 ? description : _infoObject.Description;
                        }
                    }

                    return description.Length > 0 ? description : _infoObject.Description;
                }

                return _infoObject.Description;
            }
        }

        public string TestGroup
        {
            // Returns the name of the test's group, looked up by ID. Non-test objects, a missing
            // design or an unknown group ID all give an empty string.
            get
            {
                if (_infoObject is Test testObj && _design != null)
                {
                    TestGroup testGroup = _design.TestGroups.FindByID(testObj.TestGroup_ID);
                    if (testGroup != null)
                    {
                        return testGroup.Name;
                    }
                }

                return string.Empty;
            }
        }

        public InfoPanelView()
        {
            InitializeComponent();

            // The four child views receive this panel so they can read its current object and
            // design.
            PropertyView.SetInfoPanel(this);
            TableView.SetInfoPanel(this);
            FGPropertyView.SetInfoPanel(this);
            FGTableView.SetInfoPanel(this);

            // Both grids share one handler, because at most one of them is shown at a time.
            FaultGroupGrid.SelectionChanged += FaultGroupGrid_SelectionChanged;
            FaultGroupFullGrid.SelectionChanged += FaultGroupGrid_SelectionChanged;
        }

        public void SetDesign(WorkbenchDiagnostic diagnostic, WorkbenchSession session)
        {
            // This only rebinds the data sources. It leaves the info design and description source
            // unchanged and triggers no refresh, so a later SetInfoObject or RefreshDesign call is
            // needed to update the display.
            _diagnostic = diagnostic;
            _session = session;
            _design = diagnostic?.Design;
            if (_design != null && _design.Items.Count > 0)
            {
                _infoObject = _design.Items[0];
            }
            else
            {
                _infoObject = null;
            }
        }

        public void SetInfoObject(InfoDesign infoDesign, IInfoObject infoObject, DescriptionSource descriptionSource)
        {
            // Cleared before the early return, so the next FillTextControlDescription rebuilds the
            // header text even when nothing else changes.
            InitializedSource = false;
            if (Diagnostic == null || Design == null || Session == null)
            {
                return;
            }

            var isNewType = _infoDesign != infoDesign;
            var isNewObject = _infoObject != infoObject;
            // A change between null and non-null counts as new, and two non-null sources are
            // compared with Equals. For example, null followed by null is not new, while a source
            // followed by null is.
            var isNewDescriptionSource = _descriptionSource == null
                ? descriptionSource != null
                : descriptionSource == null || !_descriptionSource.Equals(descriptionSource);

            // When the design, object and source are all unchanged, the panel is left as it is and
            // nothing is refreshed.
            if (isNewType || isNewObject || isNewDescriptionSource)
            {
                _descriptionSource = descriptionSource;
                // For tests, the procedure text becomes the header's initial text. The flag is
                // true only when that text contains something other than whitespace, and it stays
                // empty and false for every other object type.
                string procedureText = string.Empty;
                bool procedureSource = false;
                if (infoObject is Test test)
                {
                    procedureText = test.GetProcedureText(Design);
                    procedureSource = !string.IsNullOrWhiteSpace(procedureText);
                }

                // This runs before _infoDesign and _infoObject are replaced, so it uses only the
                // arguments passed in.
                HeaderDescription.SetSource(Diagnostic, descriptionSource, procedureText, procedureSource);

                _infoDesign = infoDesign;
                _infoObject = infoObject;
                FaultGroupInfoDesign fgInfoDesign = infoDesign as FaultGroupInfoDesign;
                FaultGroupGrid.SetInfoDesign(fgInfoDesign, Diagnostic);
                // Each cast yields null for the other kind of object, so a grid receives at most
                // one of FaultGroup or FaultGroupRepairItemHashList, and neither for items or
                // tests.
                FaultGroupGrid.FaultGroup = infoObject as FaultGroup;
                FaultGroupGrid.FaultGroupRepairItemHashList = infoObject as FaultGroupRepairItemHashList;

                FaultGroupFullGrid.SetInfoDesign(fgInfoDesign, Diagnostic);
                FaultGroupFullGrid.FaultGroup = infoObject as FaultGroup;
                FaultGroupFullGrid.FaultGroupRepairItemHashList = infoObject as FaultGroupRepairItemHashList;

                // refreshType is true here so that the layout and header rows are rebuilt for the
                // new design or object.
                RefreshDesign(true, false);
            }
        }

        public void FillTextControlDescription()
        {
            // Skips the work when the header already shows this same source and the text was built
            // since the last SetInfoObject. InitializedSource is set below, before the validity
            // checks, so a header cleared for missing data also counts as filled.
            if (HeaderDescription.Source != null && InitializedSource && HeaderDescription.Source == _descriptionSource)
            {
                return;
            }

            InitializedSource = true;
            if (_diagnostic == null || _design == null || _session == null)
            {
                HeaderDescription.ClearText();
                return;
            }

            if (_infoObject == null)
            {
                HeaderDescription.ClearText();
                return;
            }

            // A missing description source is treated as the Default source type.
            TextSourceType sourceType = _descriptionSource == null ? TextSourceType.Default : _descriptionSource.TextSource;

            string text = _infoObject.Description;      // set this to default if source type is default
            bool defaultSource = false;
            bool externallyHandled = false;
            DiagnosticDefaults defaults;
            // Defaults come from the current main diagnosis's procedure when there is one, and
            // otherwise from the diagnostic's general defaults.
            if (_session.CurrentMainDiagnosis != null)
            {
                defaults = _diagnostic.GetDefaults(_session.CurrentMainDiagnosis.DiagnosticProcedure);
            }
            else if (_diagnostic != null)
            {
                defaults = _diagnostic.GetDefaults();
            }
            else
            {
                defaults = new DiagnosticDefaults();
            }

            // With the Default source, tests and fault groups first try their scripted attribute
            // description. Every other object type shows its plain Description.
            if (sourceType == TextSourceType.Default)
            {
                if (_infoObject is Test || _infoObject is FaultGroup)
                {
                    // The cast holds here because both Test and FaultGroup reach this line as
                    // IScriptedObject.
                    text = ((IScriptedObject)_infoObject).GetAttributeDescription(_design, _infoDesign);
                    if (string.IsNullOrEmpty(text))     // scripted description failed or is missing
                    {
                        if (_infoObject is Test test)
                        {
                            text = defaults.TestDefaults.GetDefaultTestDescription(_design, test);

                            defaultSource = true;
                        }
                        else if (_infoObject is FaultGroup faultGroup)
                        {
                            // Fault-group fallback. With a description source, a default
                            // description is built from the session's strategy, procedure and
                            // diagnostic step, and all three must be present or the text is empty.
                            // Without a source, the fault group loads its default directly into
                            // the header control.
                            AbstractStep currentStep = _session?.CurrentStep;
                            SuspectedFailures allSuspectedFailures = _session.AllSuspectedFailures;
                            if (_diagnostic != null)
                            {
                                if (_descriptionSource != null)
                                {
                                    DiagnosticStrategy currentStrategy = null;
                                    DiagnosticProcedure currentProcedure = null;
                                    if (_session.CurrentMainDiagnosis != null)
                                    {
                                        currentProcedure = _session.CurrentMainDiagnosis.DiagnosticProcedure;
                                        currentStrategy = currentProcedure == null ? null : currentProcedure.ParentStrategy;
                                    }

                                    DiagnosticStep currentDiagnosticStep = currentStep?.GetDiagnosticStep();
                                    if (currentStrategy != null && currentProcedure != null && currentDiagnosticStep != null)
                                    {
                                        FaultGroupLocation faultGroupLocation = new FaultGroupLocation(currentStrategy, currentProcedure, currentDiagnosticStep);
                                        text = defaults.FaultGroupDefaults.GetDefaultFaultGroupDescription(_diagnostic, faultGroupLocation, allSuspectedFailures);
                                        defaultSource = true;
                                    }
                                    else
                                    {
                                        text = string.Empty;
                                    }
                                }
                                else
                                {
                                    // The fault group writes into HeaderDescription itself, so the
                                    // SetSource call below must be skipped to avoid overwriting
                                    // it.
                                    faultGroup.LoadDefaultDescription(_diagnostic, HeaderDescription, faultGroup.DescriptionSource);
                                    externallyHandled = true;
                                }
                            }
                            else
                            {
                                text = string.Empty;
                            }
                        }
                    }

                    if (!externallyHandled)
                    {
                        // The header is cleared before the new source and text are set, so no text
                        // from the previous object stays.
                        HeaderDescription.ClearText();
                        HeaderDescription.SetSource(Diagnostic, _descriptionSource, text, defaultSource);
                        return;
                    }

                    return;
                }
                else
                {
                    HeaderDescription.SetSource(Diagnostic, _descriptionSource, text, defaultSource);
                    return;
                }
            }

            if (sourceType == TextSourceType.Attribute)
            {
                // _descriptionSource is non-null on this path, because sourceType can only be
                // Attribute when it came from a real source. A missing attribute or a null value
                // gives an empty string, and objects other than tests and fault groups get empty
                // text.
                if (_infoObject is Test test)
                {
                    var value = test.Attributes.FindAttributeValueByName(_descriptionSource.TextReference);
                    text = value?.ToString() ?? string.Empty;
                }
                else if (_infoObject is FaultGroup faultGroup)
                {
                    var value = faultGroup.Attributes.FindAttributeValueByName(_descriptionSource.TextReference);
                    text = value?.ToString() ?? string.Empty;
                }
                else
                {
                    text = string.Empty;
                }

                HeaderDescription.SetSource(Diagnostic, _descriptionSource, text, defaultSource);
                return;
            }

            if (sourceType == TextSourceType.ReferenceDocument)
            {
                // Passes the source along with the object's plain Description as text; the header
                // control is given the source to work with.
                HeaderDescription.SetSource(Diagnostic, _descriptionSource, text, defaultSource);
                return;
            }

            if (sourceType == TextSourceType.DetectionAttribute || sourceType == TextSourceType.DetectionReferenceDocument)
            {
                // The source is swapped for the matching source on the test that did the
                // detection, and text may be replaced with that test's attribute value.
                DescriptionSource source = GetDetectionLoadSource(_descriptionSource, ref text);
                HeaderDescription.SetSource(Diagnostic, source, text, defaultSource);
                return;
            }

            // Any other source type is passed through with the plain Description, the same way as
            // ReferenceDocument.
            HeaderDescription.SetSource(Diagnostic, _descriptionSource, text, defaultSource);
        }

        /// <summary>
        /// Finds the detection test in one of two ways. When the main diagnosis's procedure has an
        /// Omitted detection approach, it uses the procedure's DetectionTest_ID test. Otherwise it
        /// uses the test run by the current step's detection step. If no test is found,
        /// currentSource comes back unchanged and defaultText is untouched.
        /// </summary>
        public DescriptionSource GetDetectionLoadSource(DescriptionSource currentSource, ref string defaultText)
        {
            Test test = null;
            if (_session?.CurrentMainDiagnosis != null && _session.CurrentMainDiagnosis.Procedure.GetDiagnosticProcedure().DetectionApproach == DetectionApproach.Omitted)
            {
                var procedure = _session.CurrentMainDiagnosis.Procedure.GetDiagnosticProcedure();
                if (Design != null)
                {
                    test = Design.Tests.FindTestByID(procedure.DetectionTest_ID);
                }
            }
            else if (_session?.CurrentStep != null)
            {
                var detectionStep = _session.CurrentStep.GetDiagnosticStep().GetDetectionStep();
                // Without a detection step, or when that step does not execute a test, there is
                // nothing to substitute.
                if (detectionStep == null) return currentSource;

                if (detectionStep.Execution is not TestExecution execution) return currentSource;

                test = execution.Test;
            }

            if (test == null)
            {
                return currentSource;
            }

            // Only DetectionAttribute overwrites the caller's text, using the test's attribute
            // named by TextReference; a missing attribute gives an empty string. This happens even
            // if the source lookup below falls back to currentSource.
            if (currentSource.TextSource == TextSourceType.DetectionAttribute)
            {
                object value = test.Attributes.FindAttributeValueByName(currentSource.TextReference);
                defaultText = value?.ToString() ?? string.Empty;
            }

            // Picks the test's own description source whose ID matches SourceDefinitionID. It
            // falls back to currentSource when the test has no details or no source with that ID.
            return test.TestDetails?.DescriptionSources.FindDescriptionSourceByID(currentSource.SourceDefinitionID) ?? currentSource;
        }

        public IInfoObject GetAttrObject(ItemContext context)
        {
            // Tests, the Object context and a null object all resolve to the displayed object
            // itself. Any other context asks for a repair item.
            if (_infoObject == null || _infoObject is Test || context == ItemContext.Object)
            {
                return _infoObject;
            }

            if (_design == null)
            {
                return null;
            }

            // For fault groups the repair item comes from the grid selection rather than the
            // displayed object, so it is null when no row is selected.
            if (_infoDesign?.InfoType == InfoType.FaultGroups)
            {
                return SelectedItem == null ? null : _design.GetRepairItem(SelectedItem);
            }

            // Objects that are not IItemObject have no repair item and give null.
            return _infoObject is not IItemObject itemObject ? null : _design.GetRepairItem(itemObject);
        }

        internal object GetAttrValue(InfoDescription description)
        {
            // A description without a source yields an empty string instead of a lookup.
            if (description.Source == null)
            {
                return string.Empty;
            }

            return GetAttrValue(description.Source.Name, description.Context);
        }

        internal object GetAttrValue(string name, ItemContext context)
        {
            // find item attribute.
            object attrValue = null;
            // Which object's attributes are searched depends on the context; see GetAttrObject.
            IInfoObject attrObject = GetAttrObject(context);
            if (attrObject != null)
            {
                AttributeCollection attrs = attrObject.Attributes;
                if (attrs == null)
                {
                    return string.Empty;
                }

                foreach (Attr attr in attrs)
                {
                    // Template names are compared with an exact, case-sensitive Equals. Attributes
                    // without a template are skipped, and only the first match is used.
                    if (attr.Template == null || !attr.Template.Name.Equals(name))
                    {
                        continue;
                    }

                    attrValue = attr.Value?.AttrValue;
                    break;
                }
            }

            // Returns the raw attribute value. A missing object, collection, match or value
            // becomes an empty string, so callers get either the value or "".
            return attrValue ?? string.Empty;
        }

        public void RefreshDesign(bool refreshType, bool clearRefresh = false)
        {
            // Lets a caller break out of a guard that is still set from a call in progress.
            if (clearRefresh)
            {
                _refreshInProcess = false;
            }

            if (_refreshInProcess)
            {
                return;
            }

            // The whole panel is disabled while no info design is set.
            IsEnabled = _infoDesign != null;
            if (!IsEnabled)
            {
                return;
            }

            if (InfoDesign == null)
            {
                ShowHeaderOnly();
                return;
            }

            InfoType type = InfoDesign.InfoType;
            InfoDisplayType display = InfoDesign.InfoDisplayType;

            // The guard covers only the layout and header rebuild and is released before the grids
            // and child views refresh.
            _refreshInProcess = true;
            if (refreshType)
            {
                ConfigureLayout(type, display);
                FillHeaderData();
                bool descriptionInHeader = _infoDesign.DisplayDescription && _infoDesign.DescriptionLocation == DisplayLocation.Header;
                HeaderDescription.IsVisible = descriptionInHeader;
                HeaderSplitter.IsVisible = descriptionInHeader;
            }

            _refreshInProcess = false;
            // Fault-group grids refresh on every call, whether or not refreshType is set.
            if (type == InfoType.FaultGroups)
            {
                FaultGroupGrid.RefreshDesign();
                FaultGroupFullGrid.RefreshDesign();
            }

            RefreshItemData();

            // The description is filled last so it reads the object and source just bound by
            // SetInfoObject.
            if (_infoDesign.DisplayDescription && _infoDesign.DescriptionLocation == DisplayLocation.Header)
            {
                FillTextControlDescription();
            }
        }

        private void ShowHeaderOnly()
        {
            // Shows the header and the property view while hiding the table and both fault-group
            // panels.
            HeaderPanel.IsVisible = true;
            HeaderDescription.IsVisible = true;

            PropertyView.IsVisible = true;
            TableView.IsVisible = false;
            FaultGroupSplitPanel.IsVisible = false;
            FaultGroupFullGrid.IsVisible = false;
        }

        private void ConfigureLayout(InfoType infoType, InfoDisplayType displayType)
        {
            // Every view is hidden first so that the branches below can show exactly the ones they
            // need.
            PropertyView.IsVisible = false;
            TableView.IsVisible = false;
            FaultGroupSplitPanel.IsVisible = false;
            FaultGroupFullGrid.IsVisible = false;
            FGPropertyView.IsVisible = false;
            FGTableView.IsVisible = false;

            if (displayType == InfoDisplayType.DoNotDisplay)
            {
                // DoNotDisplay hides the whole content area but leaves the header as it is.
                ContentPanel.IsVisible = false;
                return;
            }

            ContentPanel.IsVisible = true;
            if (infoType == InfoType.FaultGroups)
            {
                // For fault groups, Table and PropertyGrid show the split panel with the matching
                // fault-group view. Any other display type shows the full grid instead.
                if (displayType == InfoDisplayType.Table || displayType == InfoDisplayType.PropertyGrid)
                {
                    FaultGroupSplitPanel.IsVisible = true;
                    if (displayType == InfoDisplayType.Table)
                    {
                        FGTableView.IsVisible = true;
                    }
                    else
                    {
                        FGPropertyView.IsVisible = true;
                    }
                }
                else
                {
                    FaultGroupFullGrid.IsVisible = true;
                }

                return;
            }

            // For other info types, PropertyGrid shows the property view and Table, GroupLayout
            // and RepairTable share the table view. Any remaining display type leaves the content
            // panel visible with nothing inside.
            if (displayType == InfoDisplayType.PropertyGrid)
            {
                PropertyView.IsVisible = true;
            }
            else if (displayType == InfoDisplayType.Table || displayType == InfoDisplayType.GroupLayout || displayType == InfoDisplayType.RepairTable)
            {
                TableView.IsVisible = true;
            }
        }

        private void FillHeaderData()
        {
            // Without a design or object, both header rows are hidden. Info types other than the
            // three handled below leave the header as it is.
            if (_infoDesign == null || _infoObject == null)
            {
                HeaderRow1.IsVisible = false;
                HeaderRow2.IsVisible = false;
                return;
            }

            switch (_infoDesign.InfoType)
            {
                // Each cast relies on the InfoType matching the concrete design class.
                case InfoType.Objects:      FillObjectHeader((ObjectInfoDesign)_infoDesign); break;
                case InfoType.Tests:        FillTestHeader((TestInfoDesign)_infoDesign); break;
                case InfoType.FaultGroups:  FillFaultGroupHeader((FaultGroupInfoDesign)_infoDesign); break;
            }
        }

        /// <summary>
        /// The object name takes row 1. The repair item takes row 1 when the name is hidden, and
        /// row 2 otherwise. When context display is on, each row shows the context that matches it.
        /// For example, with name, repair item and context all shown, row 1 reads "Object:" plus
        /// ObjectContext, and row 2 reads "Repair Item:" plus RepairObjectContext.
        /// </summary>
        private void FillObjectHeader(ObjectInfoDesign objectDesign)
        {
            bool showObjectName = objectDesign.DisplayName && objectDesign.NameLocation == DisplayLocation.Header;
            bool showRepairItem = objectDesign.DisplayRepairItem && objectDesign.RepairItemLocation == DisplayLocation.Header;
            bool showContext = objectDesign.DisplayContext && objectDesign.ContextLocation == DisplayLocation.Header;

            if (showObjectName)
            {
                HeaderRow1.IsVisible = true;
                Label_Primary.Text = "Object:";
                Value_Primary.Text = ObjectName;
                if (showContext)
                {
                    Label_PrimaryContext.IsVisible = true;
                    Value_PrimaryContext.IsVisible = true;
                    Label_PrimaryContext.Text = "Context:";
                    Value_PrimaryContext.Text = ObjectContext;
                }
                else
                {
                    Label_PrimaryContext.IsVisible = false;
                    Value_PrimaryContext.IsVisible = false;
                }
            }
            else
            {
                HeaderRow1.IsVisible = false;
            }

            if (showRepairItem)
            {
                if (!showObjectName)
                {
                    HeaderRow1.IsVisible = true;
                    Label_Primary.Text = "Repair Item:";
                    Value_Primary.Text = ObjectRepairItem;
                    if (showContext)
                    {
                        Label_PrimaryContext.IsVisible = true;
                        Value_PrimaryContext.IsVisible = true;
                        Label_PrimaryContext.Text = "Context:";
                        Value_PrimaryContext.Text = RepairObjectContext;
                    }
                    else
                    {
                        Label_PrimaryContext.IsVisible = false;
                        Value_PrimaryContext.IsVisible = false;
                    }

                    HeaderRow2.IsVisible = false;
                }
                else
                {
                    HeaderRow2.IsVisible = true;
                    Label_Secondary.Text = "Repair Item:";
                    Value_Secondary.Text = ObjectRepairItem;
                    if (showContext)
                    {
                        Label_SecondaryContext.IsVisible = true;
                        Value_SecondaryContext.IsVisible = true;
                        Label_SecondaryContext.Text = "Context:";
                        Value_SecondaryContext.Text = RepairObjectContext;
                    }
                    else
                    {
                        Label_SecondaryContext.IsVisible = false;
                        Value_SecondaryContext.IsVisible = false;
                    }
                }
            }
            else if (showObjectName)
            {
                HeaderRow2.IsVisible = false;
            }

            // The header panel is shown only when at least one row is visible.
            HeaderPanel.IsVisible = HeaderRow1.IsVisible || HeaderRow2.IsVisible;
        }

        /// <summary>
        /// Works like FillObjectHeader, with the test name and test group taking rows 1 and 2,
        /// except that no context columns are shown.
        /// </summary>
        private void FillTestHeader(TestInfoDesign testDesign)
        {
            bool showTestName = testDesign.DisplayName && testDesign.NameLocation == DisplayLocation.Header;
            bool showTestGroup = testDesign.DisplayTestGroup && testDesign.TestGroupLocation == DisplayLocation.Header;

            if (showTestName)
            {
                HeaderRow1.IsVisible = true;
                Label_Primary.Text = "Test:";
                Value_Primary.Text = ObjectName;
                Label_PrimaryContext.IsVisible = false;
                Value_PrimaryContext.IsVisible = false;
            }
            else
            {
                HeaderRow1.IsVisible = false;
            }

            if (showTestGroup)
            {
                if (!showTestName)
                {
                    HeaderRow1.IsVisible = true;
                    Label_Primary.Text = "Test Group:";
                    Value_Primary.Text = TestGroup;
                    Label_PrimaryContext.IsVisible = false;
                    Value_PrimaryContext.IsVisible = false;

                    HeaderRow2.IsVisible = false;
                }
                else
                {
                    HeaderRow2.IsVisible = true;
                    Label_Secondary.Text = "Test Group:";
                    Value_Secondary.Text = TestGroup;
                    Label_SecondaryContext.IsVisible = false;
                    Value_SecondaryContext.IsVisible = false;
                }
            }
            else if (showTestName)
            {
                HeaderRow2.IsVisible = false;
            }

            HeaderPanel.IsVisible = HeaderRow1.IsVisible || HeaderRow2.IsVisible;
        }

        /// <summary>
        /// Only row 1 is used. It shows the name of the first location's diagnostic step when the
        /// fault group has locations, the object itself when it is a step, and otherwise the
        /// object's name.
        /// </summary>
        private void FillFaultGroupHeader(FaultGroupInfoDesign fgDesign)
        {
            if (fgDesign.DisplayName)
            {
                HeaderRow1.IsVisible = true;
                Label_Primary.Text = "Fault Group:";
                AbstractStep currentStep;
                if (_infoObject is FaultGroup faultGroup && faultGroup.HasLocations)
                {
                    currentStep = faultGroup.Locations[0].DiagnosticStep;
                }
                else
                {
                    currentStep = _infoObject as AbstractStep;
                }

                Value_Primary.Text = currentStep?.Name ?? _infoObject?.Name ?? string.Empty;
                Label_PrimaryContext.IsVisible = false;
                Value_PrimaryContext.IsVisible = false;
            }
            else
            {
                HeaderRow1.IsVisible = false;
            }

            HeaderRow2.IsVisible = false;
            HeaderPanel.IsVisible = HeaderRow1.IsVisible;
        }

        private void RefreshItemData()
        {
            if (_infoDesign == null)
            {
                return;
            }

            // The display type selects which child view refills. GroupLayout and RepairTable
            // always fill the grouped table view, even for fault groups, after rebinding the full
            // grid. Display types not listed here, such as DoNotDisplay, refill nothing.
            switch (_infoDesign.InfoDisplayType)
            {
                case InfoDisplayType.PropertyGrid:
                    if (_infoDesign.InfoType == InfoType.FaultGroups)
                    {
                        FGPropertyView.FillInfoByType();
                    }
                    else
                    {
                        PropertyView.FillInfoByType();
                    }

                    break;

                case InfoDisplayType.Table:
                    if (_infoDesign.InfoType == InfoType.FaultGroups)
                    {
                        // ShowGroups must be set before FillInfoByType so the table is built in
                        // the matching mode.
                        FGTableView.ShowGroups = false;
                        FGTableView.FillInfoByType();
                    }
                    else
                    {
                        TableView.ShowGroups = false;
                        TableView.FillInfoByType();
                    }

                    break;

                case InfoDisplayType.GroupLayout:
                case InfoDisplayType.RepairTable:
                    if (_infoDesign.InfoType == InfoType.FaultGroups)
                    {
                        FaultGroupFullGrid.SetInfoDesign(_infoDesign as FaultGroupInfoDesign, _diagnostic);
                    }

                    TableView.ShowGroups = true;
                    TableView.FillInfoByType();
                    break;
            }
        }

        private void FaultGroupGrid_SelectionChanged(object sender, System.EventArgs e)
        {
            // Selection only matters for fault-group designs. In PropertyGrid and Table modes, the
            // fault-group view is refilled so it follows the newly selected row, and other modes
            // ignore the change.
            if (_infoDesign == null || _infoDesign.InfoType != InfoType.FaultGroups)
            {
                return;
            }

            if (_infoDesign.InfoDisplayType == InfoDisplayType.PropertyGrid)
            {
                FGPropertyView.FillInfoByType();
            }
            else if (_infoDesign.InfoDisplayType == InfoDisplayType.Table)
            {
                FGTableView.FillInfoByType();
            }
        }
    }
}
