using System;
using System.Linq;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using DesignViewer.Commenting;
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using SkiaSharp;

namespace DesignViewer.ViewModels;

/// <summary>
/// Shared part of the detail tabs: the redline context from SetContext, and the field handling of
/// DesignCommentsTabViewModel. A loaded field shows its proposed value when the entity has one;
/// an edit is recorded as a proposed value and coloured red while it differs from the original;
/// a revert, after confirmation, restores the original and records it as the proposal.
/// </summary>
public abstract partial class RedlineTabViewModel : ViewModelBase
{
    protected static readonly IBrush RedlineBrush = Brushes.Red;
    protected static readonly IBrush OriginalBrush = Brushes.Black;

    /// <summary>Set while fields are filled from the entity, so filling records no edits.</summary>
    protected bool Loading;

    [ObservableProperty] private bool _isReadOnly = true;
    [ObservableProperty] private bool _isVisible;

    public HierData? HierData { get; private set; }
    public eXpressCommentsCollection? RedLines { get; private set; }

    /// <summary>
    /// Does not refresh the fields; the Set method called afterwards reads the context.
    /// </summary>
    public void SetContext(HierData? hierData, eXpressCommentsCollection? redLines, bool isReadOnly)
    {
        HierData = hierData;
        RedLines = redLines;
        IsReadOnly = isReadOnly;
    }

    /// <summary>The kind, ID and display name of the entity the fields belong to.</summary>
    protected abstract (eXpressCommentEntityType Type, int ID, string Name)? Entity { get; }

    /// <summary>
    /// The value to show for a field: its proposed value when there is one, else the original.
    /// </summary>
    protected string LoadField(string fieldName, string? original, Action<IBrush> setForeground, Action<bool> setHasRedline)
    {
        original ??= string.Empty;
        var entity = Entity;
        ProposedValue? proposed = entity is null ? null : FindProposed(entity.Value.ID, fieldName);
        if (proposed is not null)
        {
            setForeground(original != proposed.NewValue ? RedlineBrush : OriginalBrush);
            setHasRedline(true);
            return proposed.NewValue;
        }
        setForeground(OriginalBrush);
        setHasRedline(false);
        return original;
    }

    /// <summary>
    /// Records an edited field as a proposed value. Without a context or entity nothing is
    /// recorded or highlighted.
    /// </summary>
    protected void FieldEdited(string fieldName, string fieldTag, string? original, string? newValue,
        Action<IBrush> setForeground, Action<bool> setHasRedline)
    {
        var entity = Entity;
        if (Loading || RedLines is null || HierData is null || entity is null) return;

        string oldVal = original ?? string.Empty;
        newValue ??= string.Empty;
        Propose(entity.Value, fieldName, fieldTag, oldVal, newValue, FieldType.Property);

        bool hasRedline = oldVal != newValue;
        setForeground(hasRedline ? RedlineBrush : OriginalBrush);
        setHasRedline(hasRedline);
    }

    /// <summary>
    /// Adds a proposed value for one field of the entity, labelled as a value change request.
    /// </summary>
    protected eXpressComment? Propose((eXpressCommentEntityType Type, int ID, string Name) entity, string fieldName,
        string fieldTag, string oldVal, string newValue, FieldType fieldType)
    {
        if (RedLines is null || HierData is null) return null;
        eXpressComment? proposed = RedLines.AddNewProposedValue(HierData, entity.Type,
            new ProposedValue(oldVal, newValue, fieldType, fieldTag, fieldName),
            oldVal, entity.ID, 0, eXpressCommentEntityType.Component);
        if (proposed is not null)
        {
            proposed.Label = $"Proposed change to {entity.Type} '{entity.Name}' {fieldName}: '{newValue}'";
            proposed.CommentText = $"Change {entity.Type} '{entity.Name}' {fieldName} from '{oldVal}' to '{newValue}'";
            proposed.Type = CommentType.RequestValueChange;
            proposed.Status = CommentStatus.Unread;
        }
        return proposed;
    }

    /// <summary>The proposed value recorded for a field of an entity, or null.</summary>
    protected ProposedValue? FindProposed(int entityID, string fieldName)
        => RedLines is null || HierData is null ? null
            : RedLines.FindByModelIDandEntityID(HierData.Model_Ext_ID, entityID)?.FindByFieldName(fieldName)?.ProposedValue;

    /// <summary>
    /// After confirmation, shows the original value again and records it as the proposal, as the
    /// design comments tab does.
    /// </summary>
    protected async void RevertField(string fieldName, string fieldTag, string? original, Action<string> setText,
        Action<IBrush> setForeground, Action<bool> setHasRedline)
    {
        var entity = Entity;
        if (entity is null) return;

        if (!await ConfirmRevert()) return;

        original ??= string.Empty;
        Loading = true;
        setText(original);
        setForeground(OriginalBrush);
        setHasRedline(false);
        Loading = false;

        Propose(entity.Value, fieldName, fieldTag, original, original, FieldType.Property);
    }

    /// <summary>A palette colour as the XML colour string that colour fields propose.</summary>
    protected static string ToXml(ColorItem? item)
        => item is null ? string.Empty : new SKColor(item.Color.R, item.Color.G, item.Color.B).ToXmlString();

    /// <summary>The palette colour with that XML colour string, or null.</summary>
    protected static ColorItem? FindColor(string xmlColor)
        => ColorItem.LesserExpressColors.FirstOrDefault(c => ToXml(c) == xmlColor);

    /// <summary>Asks, over the main window when there is one, whether to revert.</summary>
    protected internal static async System.Threading.Tasks.Task<bool> ConfirmRevert()
    {
        var box = MessageBoxManager.GetMessageBoxStandard("Confirm Revert",
            "Select OK to confirm reverting to the original value.", ButtonEnum.OkCancel, Icon.Question);
        var window = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        var result = window != null ? await box.ShowWindowDialogAsync(window) : await box.ShowAsync();
        return result == ButtonResult.Ok;
    }
}
