/*
 * Shows one item's failure modes as editable rows. For the selected row, it also lists the item's
 * functions, ticked when that failure mode affects them. Edits are not written to the failure mode
 * here. Each one is recorded as a proposed value in the redline collection and read back on
 * display. SetContext must therefore run before SetItemObject, or no proposal is shown and none is
 * recorded. A revert records a proposal whose new value equals the model's value. Changes to
 * selection, filter text or filter option rebuild the visible rows or function nodes from scratch.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using System.Linq;
using DesignViewer.Commenting;
using EVRALIX.Collections;
using EVRALIX.Project.Design;

namespace DesignViewer.ViewModels
{
    public partial class FailureModesTabViewModel : ViewModelBase
    {
        // ==================== TOP PANEL: Failure Mode Rows ====================

        public ObservableCollection<FailureModeRowViewModel> FailureModeRows { get; } = [];

        /// <summary>
        /// Changing the selection reloads the affected-function list through OnSelectedRowChanged.
        /// </summary>
        [ObservableProperty] 
        private FailureModeRowViewModel? selectedRow;

        /// <summary>
        /// Edits and function toggles return early while this is true; changes also refresh
        /// CanEditFunctions.
        /// </summary>
        [ObservableProperty] 
        private bool isReadOnly = false;

        public ICommand RevertNameCommand { get; }
        public ICommand RevertPercentageCommand { get; }

        // ==================== LEFT PANEL: Filter + Affected Functions TreeView ====================
        /// <summary>Filter text for the left selection list.</summary>
        [ObservableProperty] 
        private string? filterLeft;

        /// <summary>Full list of items for the current selection mode.</summary>
        public List<string> LeftSelectionItems { get; } = new();

        /// <summary>Currently selected index in the left filter list (-1 = none).</summary>
        [ObservableProperty] 
        private int selectionLeftIndex = -1;

        // ==================== REDLINE FLAGS ====================

        [ObservableProperty]
        private bool affectedFunctionsHasRedline = false;

        /// <summary>
        /// Rebuilt in full by LoadAffectedFunctions, so nodes from a previous selection are not
        /// kept.
        /// </summary>
        public ObservableCollection<AffectedFunctionNodeViewModel> AffectedFunctionNodes { get; } = new();

        // Commands to Revert
        public ICommand RevertAffectedFunctionsCommand { get; }

        // ==================== Behaviour ====================
        // Edits are recorded as redlines on the failure mode: "Name", "Percentage" (the rate), and
        // "AffectedFctns" (the affected function IDs, comma-separated).
        private const string FunctionsField = "AffectedFctns";
        /// <summary>
        /// Not referenced in this file; rows and nodes get their redline state through
        /// SetRedlineState.
        /// </summary>
        private static readonly IBrush RedlineBrush = Brushes.Red;
        /// <summary>
        /// Supplies Model_Ext_ID for lookups and is handed to AddNewProposedValue; while null,
        /// every lookup returns null and Propose records nothing.
        /// </summary>
        private EVRALIX.Project.Design.HierData? _hierData;
        private eXpressCommentsCollection? _redLines;
        private Item? _item;
        /// <summary>
        /// Every row of the current item; FailureModeRows holds only the ones that pass the filter.
        /// </summary>
        private readonly List<FailureModeRowViewModel> _allRows = new();

        [ObservableProperty]
        private string? failureModeFilterText;

        [ObservableProperty]
        private int failureModeFilterIndex;

        public List<string> FailureModeFilterOptions { get; } = new() { "All failure modes", "Redlined failure modes" };

        /// <summary>Functions can be ticked only while redlines are editable.</summary>
        public bool CanEditFunctions => !IsReadOnly;

        public FailureModesTabViewModel()
        {
            // Index 0 shows all functions and index 1 shows only ticked ones, as
            // LoadAffectedFunctions checks.
            LeftSelectionItems.AddRange(new[] { "All functions", "Affected functions" });
            // Assigns the backing field, so no change notification fires and LoadAffectedFunctions
            // does not run before any item is set.
            selectionLeftIndex = 0;
            RevertNameCommand = new AsyncRelayCommand<FailureModeRowViewModel>(RevertNameAsync);
            RevertPercentageCommand = new AsyncRelayCommand<FailureModeRowViewModel>(RevertPercentageAsync);
            RevertAffectedFunctionsCommand = new AsyncRelayCommand(RevertAffectedFunctionsAsync);
        }

        public void SetContext(EVRALIX.Project.Design.HierData? hierData, eXpressCommentsCollection? redLines, bool isReadOnly)
        {
            _hierData = hierData;
            _redLines = redLines;
            // Goes through the generated property so that a change also notifies CanEditFunctions.
            IsReadOnly = isReadOnly;
        }

        partial void OnIsReadOnlyChanged(bool value) => OnPropertyChanged(nameof(CanEditFunctions));

        /// <summary>
        /// Lists the failure modes of the item (of the parent item for an item object), showing
        /// recorded proposals in red.
        /// </summary>
        public void SetItemObject(IItemObject? itemObject)
        {
            // An Item is used as is; an ItemObject falls back to its parent item; anything else,
            // or null, leaves no item and no rows.
            _item = itemObject as Item ?? (itemObject as ItemObject)?.ParentItem;
            _allRows.Clear();
            foreach (FailureMode fm in _item?.FailureModes ?? Enumerable.Empty<FailureMode>())
            {
                // Each row starts from the model's name and rate, and a recorded proposal then
                // overrides them.
                var row = new FailureModeRowViewModel(fm) { Name = fm.Name, Percentage = fm.Rate };
                string? name = Proposed(fm, "Name"), pct = Proposed(fm, "Percentage");
                if (name is not null) row.Name = name;
                // A proposed percentage that does not parse as a double leaves the model rate on
                // display.
                if (pct is not null && double.TryParse(pct, out double p)) row.Percentage = p;
                // The flags compare against the model. A revert records "0.25" over a rate of
                // 0.25, so the proposal equals fm.Rate.ToString() and no redline shows.
                row.SetRedlineState(name is not null && name != fm.Name, pct is not null && pct != fm.Rate.ToString());
                _allRows.Add(row);
            }
            // Filter first so the first visible row, not the first of all rows, becomes the
            // selection.
            ApplyFailureModeFilter();
            SelectedRow = FailureModeRows.FirstOrDefault();
            // Called directly as well because, with no rows, SelectedRow can stay null without a
            // change event, and the function list would keep stale nodes.
            LoadAffectedFunctions();
        }

        /// <summary>
        /// Looks up the comment for this failure mode's ID within the current model, then the
        /// proposal for the named field; any missing step gives null.
        /// </summary>
        private ProposedValue? FindProposed(FailureMode fm, string field)
            => _redLines is null || _hierData is null ? null
                : _redLines.FindByModelIDandEntityID(_hierData.Model_Ext_ID, fm.ID)?.FindByFieldName(field)?.ProposedValue;

        private string? Proposed(FailureMode fm, string field) => FindProposed(fm, field)?.NewValue;

        /// <summary>
        /// The old value passed in is always the model's value, so each proposal describes the
        /// change from the model and not from an earlier proposal.
        /// </summary>
        private void Propose(FailureMode fm, string field, string oldValue, string newValue, FieldType type = FieldType.Property)
        {
            if (_redLines is null || _hierData is null) return;
            eXpressComment? ec = _redLines.AddNewProposedValue(_hierData, eXpressCommentEntityType.FailureMode,
                new ProposedValue(oldValue, newValue, type, string.Empty, field), oldValue, fm.ID, 0, eXpressCommentEntityType.Component);
            // If no comment comes back, nothing is labeled, but the caller still updates its row.
            if (ec is null) return;
            ec.Label = $"Proposed change to Failure Mode '{fm.Name}' {field}: '{newValue}'";
            ec.CommentText = $"Change Failure Mode '{fm.Name}' {field} from '{oldValue}' to '{newValue}'";
            ec.Type = CommentType.RequestValueChange;
            ec.Status = CommentStatus.Unread;
        }

        /// <summary>
        /// Called by the view with the new text; an unchanged name still records a proposal, whose
        /// redline flag comes out false.
        /// </summary>
        public void OnFailureModeNameEdited(FailureModeRowViewModel row, string text)
        {
            if (IsReadOnly) return;
            FailureMode fm = row.FailureMode;
            Propose(fm, "Name", fm.Name, text);
            row.Name = text;
            row.SetRedlineState(text != fm.Name, row.PercentageHasRedline);
        }

        /// <summary>Text that is not a number is ignored.</summary>
        public void OnFailureModePercentageEdited(FailureModeRowViewModel row, string text)
        {
            // Parses with the current culture; text that fails leaves the row and the redlines
            // untouched.
            if (IsReadOnly || !double.TryParse(text, out double value)) return;
            FailureMode fm = row.FailureMode;
            // The new value is stored as the parsed number's ToString, so "0.50" is recorded as
            // "0.5".
            Propose(fm, "Percentage", fm.Rate.ToString(), value.ToString());
            row.Percentage = value;
            row.SetRedlineState(row.NameHasRedline, value != fm.Rate);
        }

        private async System.Threading.Tasks.Task RevertNameAsync(FailureModeRowViewModel? row)
        {
            // Stops on a null row or when the user declines the confirmation.
            if (row is null || !await RedlineTabViewModel.ConfirmRevert()) return;
            // Records the model name as both old and new, so later lookups return the original and
            // SetItemObject shows no redline.
            Propose(row.FailureMode, "Name", row.FailureMode.Name, row.FailureMode.Name);
            row.Name = row.FailureMode.Name;
            row.SetRedlineState(false, row.PercentageHasRedline);
        }

        private async System.Threading.Tasks.Task RevertPercentageAsync(FailureModeRowViewModel? row)
        {
            if (row is null || !await RedlineTabViewModel.ConfirmRevert()) return;
            // The same string serves as old and new value, matching the comparison SetItemObject
            // makes against fm.Rate.ToString().
            string rate = row.FailureMode.Rate.ToString();
            Propose(row.FailureMode, "Percentage", rate, rate);
            row.Percentage = row.FailureMode.Rate;
            row.SetRedlineState(row.NameHasRedline, false);
        }

        partial void OnFailureModeFilterTextChanged(string? value) => ApplyFailureModeFilter();
        partial void OnFailureModeFilterIndexChanged(int value) => ApplyFailureModeFilter();

        /// <summary>Rows whose name contains the filter text; option 1 keeps redlined rows only.</summary>
        private void ApplyFailureModeFilter()
        {
            FailureModeRows.Clear();
            foreach (FailureModeRowViewModel row in _allRows)
            {
                bool redlined = row.NameHasRedline || row.PercentageHasRedline;
                // Case-insensitive substring match. For example, "pump" keeps a row named "Pump
                // Leak" and drops "Valve Stuck".
                if (!string.IsNullOrEmpty(FailureModeFilterText) && !row.Name.Contains(FailureModeFilterText, System.StringComparison.OrdinalIgnoreCase)) continue;
                // Option 1 keeps only rows with a name or percentage redline.
                if (FailureModeFilterIndex == 1 && !redlined) continue;
                FailureModeRows.Add(row);
            }
        }

        partial void OnSelectedRowChanged(FailureModeRowViewModel? value) => LoadAffectedFunctions();
        partial void OnFilterLeftChanged(string? value) => LoadAffectedFunctions();
        partial void OnSelectionLeftIndexChanged(int value) => LoadAffectedFunctions();

        /// <summary>The affected function IDs: a recorded proposal first, else the failure mode's own.</summary>
        private SortedIntList CurrentFunctionIDs(FailureMode fm)
        {
            // A proposal, even an empty one, replaces the model list. For example, "" gives no
            // functions, and "3, 7,,x" gives 3 and 7 because unparsable entries become -1 and are
            // dropped.
            string? proposed = Proposed(fm, FunctionsField);
            return proposed is null ? fm.Function_IDs : new SortedIntList(proposed.Split(',', System.StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.TryParse(s.Trim(), out int id) ? id : -1).Where(id => id >= 0));
        }

        /// <summary>
        /// The item's functions, ticked when the selected failure mode affects them; option 1
        /// keeps the ticked ones only, and the filter text matches names.
        /// </summary>
        private void LoadAffectedFunctions()
        {
            AffectedFunctionNodes.Clear();
            FailureMode? fm = SelectedRow?.FailureMode;
            // True whenever a proposal for the field exists, including one left by a revert that
            // equals the model list.
            AffectedFunctionsHasRedline = fm is not null && FindProposed(fm, FunctionsField) is not null;
            // The list stays empty with no selected row or no item, but the flag above is already
            // updated.
            if (fm is null || _item is null) return;

            SortedIntList ids = CurrentFunctionIDs(fm);
            foreach (Function function in _item.Functions)
            {
                bool isChecked = ids.Contains(function.ID);
                // Option 1 hides the functions that are not ticked.
                if (SelectionLeftIndex == 1 && !isChecked) continue;
                if (!string.IsNullOrEmpty(FilterLeft) && !function.Name.Contains(FilterLeft, System.StringComparison.OrdinalIgnoreCase)) continue;
                var node = new AffectedFunctionNodeViewModel
                {
                    Function = function, Name = function.Name, IsChecked = isChecked, IsSelected = false,
                    IconPath = "avares://DesignViewer/SvgImages/Function.svg",
                };
                // A node is redlined only where its tick differs from the model. With model IDs 2
                // and 5 and a proposal of 2 and 7, functions 5 and 7 are marked and 2 is not.
                node.SetRedlineState(AffectedFunctionsHasRedline && isChecked != fm.Function_IDs.Contains(function.ID));
                AffectedFunctionNodes.Add(node);
            }
        }

        /// <summary>
        /// The view calls this after the checkbox has changed, so node.IsChecked already holds the
        /// new state.
        /// </summary>
        public void OnFunctionToggled(AffectedFunctionNodeViewModel node)
        {
            FailureMode? fm = SelectedRow?.FailureMode;
            if (fm is null || node.Function is null || IsReadOnly) return;
            // Works on a clone because, with no proposal, CurrentFunctionIDs returns the failure
            // mode's own Function_IDs list.
            SortedIntList ids = CurrentFunctionIDs(fm).Clone();
            if (node.IsChecked) ids.Add(node.Function.ID); else ids.Remove(node.Function.ID);
            // Old value is always the model list. For example, unticking 5 from model IDs 2 and 5
            // records "2,5" to "2".
            Propose(fm, FunctionsField, string.Join(",", fm.Function_IDs), string.Join(",", ids), FieldType.IDList);
            // Rebuilds the nodes so that ticks and redline marks reflect the proposal just
            // recorded.
            LoadAffectedFunctions();
        }

        private async System.Threading.Tasks.Task RevertAffectedFunctionsAsync()
        {
            FailureMode? fm = SelectedRow?.FailureMode;
            if (fm is null || !await RedlineTabViewModel.ConfirmRevert()) return;
            string original = string.Join(",", fm.Function_IDs);
            // Recording the model list as both values makes CurrentFunctionIDs return the original
            // IDs, which clears every node's redline.
            Propose(fm, FunctionsField, original, original, FieldType.IDList);
            LoadAffectedFunctions();
        }
    }

    // FailureModeRowViewModel, repeated here as generated fields, is the fuller one in
    // FailureModeRowViewModel.cs.
}
