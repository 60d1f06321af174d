/*
 * Shows a design's five comment fields (title, revision, status, contact, description) and records
 * user edits to them as proposed changes in a redline collection. The expected call order is
 * SetContext to supply the hierarchy data, redline collection and read-only flag, then
 * LoadDesignComments to fill each field, its brush and its redline flag from the stored values or
 * from existing proposals. Later changes through a field setter go to OnCommentFieldEdited, which
 * adds a proposal and recolours the field. The revert commands ask for confirmation, restore the
 * stored value and add a proposal whose old and new values are equal. The shared _settingComments
 * flag keeps programmatic assignments from being recorded as edits.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DesignViewer.Commenting;
using EVRALIX.Project.Design;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System;
using System.Windows.Input;

namespace DesignViewer.ViewModels;

public class DesignCommentsTabViewModel : ObservableObject
{
  /// <summary>
  /// Red marks a field whose shown value differs from the stored design value, and black marks a
  /// field that matches it.
  /// </summary>
  private static readonly IBrush RedlineBrush = Brushes.Red;
  private static readonly IBrush OriginalBrush = Brushes.Black;

  private DesignComments _designComments;
  private eXpressEntityComments _entityComments;
  /// <summary>
  /// This is true while fields are loaded or reverted, so the setters do not treat those
  /// assignments as user edits.
  /// </summary>
  private bool _settingComments;
  /// <summary>
  /// Fields start read-only until SetContext supplies the real flag.
  /// </summary>
  private bool _isReadOnly = true;

  private string _commentTitle = string.Empty;
  private string _commentRevision = string.Empty;
  private string _commentStatus = string.Empty;
  private string _commentContact = string.Empty;
  private string _commentDescription = string.Empty;

  private IBrush _commentTitleForeground = OriginalBrush;
  private IBrush _commentRevisionForeground = OriginalBrush;
  private IBrush _commentStatusForeground = OriginalBrush;
  private IBrush _commentContactForeground = OriginalBrush;
  private IBrush _commentDescriptionForeground = OriginalBrush;

  private bool _titleHasRedline;
  private bool _revisionHasRedline;
  private bool _statusHasRedline;
  private bool _contactHasRedline;
  private bool _descriptionHasRedline;

  public DesignComments DesignComments => _designComments;
  public eXpressEntityComments EntityComments => _entityComments;
  public HierData HierData { get; private set; }
  public eXpressCommentsCollection RedLines { get; private set; }

  public bool IsCommentReadOnly
  {
    get => _isReadOnly;
    set => SetProperty(ref _isReadOnly, value);
  }

  public string CommentTitle
  {
    get => _commentTitle;
    set
    {
      // SetProperty returns true only when the value actually changes, so assigning the same text
      // records nothing. The comparison value is the stored design value, not the previous text:
      // with stored "A", typing "B" records A→B in red, and typing "A" again records A→A in black.
      if (SetProperty(ref _commentTitle, value) && !_settingComments)
        OnCommentFieldEdited("Title", "Design:Comment:Title", value, _designComments?.Title);
    }
  }

  public string CommentRevision
  {
    get => _commentRevision;
    set
    {
      if (SetProperty(ref _commentRevision, value) && !_settingComments)
        OnCommentFieldEdited("Revision", "Design:Comment:Revision", value, _designComments?.Revision);
    }
  }

  public string CommentStatus
  {
    get => _commentStatus;
    set
    {
      if (SetProperty(ref _commentStatus, value) && !_settingComments)
        OnCommentFieldEdited("Status", "Design:Comment:Status", value, _designComments?.Status);
    }
  }

  public string CommentContact
  {
    get => _commentContact;
    set
    {
      if (SetProperty(ref _commentContact, value) && !_settingComments)
        OnCommentFieldEdited("Contact", "Design:Comment:Contact", value, _designComments?.Contact);
    }
  }

  public string CommentDescription
  {
    get => _commentDescription;
    set
    {
      // The tag here is "Design:Comment:Desc", and the revert mapping in OnRevertField must use
      // the same tag.
      if (SetProperty(ref _commentDescription, value) && !_settingComments)
        OnCommentFieldEdited("Description", "Design:Comment:Desc", value, _designComments?.Description);
    }
  }

  public IBrush CommentTitleForeground
  {
    get => _commentTitleForeground;
    set => SetProperty(ref _commentTitleForeground, value);
  }

  public IBrush CommentRevisionForeground
  {
    get => _commentRevisionForeground;
    set => SetProperty(ref _commentRevisionForeground, value);
  }

  public IBrush CommentStatusForeground
  {
    get => _commentStatusForeground;
    set => SetProperty(ref _commentStatusForeground, value);
  }

  public IBrush CommentContactForeground
  {
    get => _commentContactForeground;
    set => SetProperty(ref _commentContactForeground, value);
  }

  public IBrush CommentDescriptionForeground
  {
    get => _commentDescriptionForeground;
    set => SetProperty(ref _commentDescriptionForeground, value);
  }

  public bool TitleHasRedline
  {
    get => _titleHasRedline;
    set => SetProperty(ref _titleHasRedline, value);
  }

  public bool RevisionHasRedline
  {
    get => _revisionHasRedline;
    set => SetProperty(ref _revisionHasRedline, value);
  }

  public bool StatusHasRedline
  {
    get => _statusHasRedline;
    set => SetProperty(ref _statusHasRedline, value);
  }

  public bool ContactHasRedline
  {
    get => _contactHasRedline;
    set => SetProperty(ref _contactHasRedline, value);
  }

  public bool DescriptionHasRedline
  {
    get => _descriptionHasRedline;
    set => SetProperty(ref _descriptionHasRedline, value);
  }

  public ICommand RevertTitleCommand { get; }
  public ICommand RevertRevisionCommand { get; }
  public ICommand RevertStatusCommand { get; }
  public ICommand RevertContactCommand { get; }
  public ICommand RevertDescriptionCommand { get; }

  /// <summary>
  /// Each command passes a field name that must match a case in OnRevertField's switch, or the
  /// revert does nothing after confirmation.
  /// </summary>
  public DesignCommentsTabViewModel()
  {
    RevertTitleCommand = new RelayCommand(() => OnRevertField("Title"));
    RevertRevisionCommand = new RelayCommand(() => OnRevertField("Revision"));
    RevertStatusCommand = new RelayCommand(() => OnRevertField("Status"));
    RevertContactCommand = new RelayCommand(() => OnRevertField("Contact"));
    RevertDescriptionCommand = new RelayCommand(() => OnRevertField("Description"));
  }

  /// <summary>
  /// Nothing is reloaded here, so LoadDesignComments must be called afterwards for the new context
  /// to show in the fields.
  /// </summary>
  public void SetContext(HierData hierData, eXpressCommentsCollection redLines, bool isReadOnly)
  {
    HierData = hierData;
    RedLines = redLines;
    IsCommentReadOnly = isReadOnly;
  }

  public void LoadDesignComments()
  {
    _designComments = HierData?.DesignComments;
    // The guard is set before any assignment, so the public setters in the else branch do not call
    // OnCommentFieldEdited.
    _settingComments = true;

    if (_designComments != null)
    {
      // This lookup must come before the SetCommentField calls, because each of them reads
      // _entityComments to find an existing proposal.
      _entityComments = FindEntityComments();
      SetCommentField(ref _commentTitle, nameof(CommentTitle), _designComments.Title, "Title",
        v => CommentTitleForeground = v, v => TitleHasRedline = v);
      SetCommentField(ref _commentRevision, nameof(CommentRevision), _designComments.Revision, "Revision",
        v => CommentRevisionForeground = v, v => RevisionHasRedline = v);
      SetCommentField(ref _commentStatus, nameof(CommentStatus), _designComments.Status, "Status",
        v => CommentStatusForeground = v, v => StatusHasRedline = v);
      SetCommentField(ref _commentContact, nameof(CommentContact), _designComments.Contact, "Contact",
        v => CommentContactForeground = v, v => ContactHasRedline = v);
      SetCommentField(ref _commentDescription, nameof(CommentDescription), _designComments.Description, "Description",
        v => CommentDescriptionForeground = v, v => DescriptionHasRedline = v);
    }
    else
    {
      CommentTitle = CommentRevision = CommentStatus = CommentContact = CommentDescription = string.Empty;
      CommentTitleForeground = CommentRevisionForeground = CommentStatusForeground = CommentContactForeground = CommentDescriptionForeground = OriginalBrush;
      TitleHasRedline = RevisionHasRedline = StatusHasRedline = ContactHasRedline = DescriptionHasRedline = false;
      _entityComments = null;
    }

    _settingComments = false;
  }

  /// <summary>
  /// Writes the backing field through the ref rather than the setter, so no edit is recorded, and
  /// then raises the change notification itself. If a proposal exists, its new value is shown and
  /// the redline flag is set even when that value equals the stored one, but the brush stays black.
  /// For example, stored "Rev1" with a proposal of "Rev1" gives black text and HasRedline true.
  /// </summary>
  private void SetCommentField(ref string field, string propertyName, string originalValue, string fieldName,
    Action<IBrush> setForeground, Action<bool> setHasRedline)
  {
    var proposed = _entityComments?.FindByFieldName(fieldName);
    if (proposed?.ProposedValue != null)
    {
      field = proposed.ProposedValue.NewValue;
      setForeground(originalValue != proposed.ProposedValue.NewValue ? RedlineBrush : OriginalBrush);
      setHasRedline(true);
    }
    else
    {
      // A null stored value is shown as an empty string.
      field = originalValue ?? string.Empty;
      setForeground(OriginalBrush);
      setHasRedline(false);
    }
    OnPropertyChanged(propertyName);
  }

  private eXpressEntityComments FindEntityComments()
  {
    if (_designComments == null || RedLines == null) return null;
    // A non-numeric Instance_ID gives 0, and the lookup receives both the string and the parsed
    // number.
    int intId = int.TryParse(_designComments.Instance_ID, out int parsed) ? parsed : 0;
    return RedLines.FindByInstanceIDandEntityID(_designComments.Instance_ID, intId);
  }

  private void OnCommentFieldEdited(string fieldName, string fieldTag, string newValue, string originalValue)
  {
    // Without a redline collection, hierarchy data or loaded design comments, the edit changes
    // only the text: no proposal is added and the brush is unchanged.
    if (RedLines == null || HierData == null || _designComments == null) return;

    string oldVal = originalValue ?? string.Empty;
    int id = _designComments.ID;
    // Each accepted change adds a new proposal, so a later edit to the same field adds another
    // instead of replacing the earlier one.
    var proposed = RedLines.AddNewProposedValue(HierData,
      eXpressCommentEntityType.Design,
      new ProposedValue(oldVal, newValue, FieldType.Property, fieldTag, fieldName),
      oldVal, id, 0, eXpressCommentEntityType.Component);

    // If no proposal is returned, its label and text are skipped, but the field is still
    // recoloured below.
    if (proposed != null)
    {
      proposed.Label = $"Proposed change to Design {fieldName}: '{newValue}'";
      proposed.CommentText = $"Change Design {fieldName} from '{oldVal}' to '{newValue}'";
      proposed.Type = CommentType.RequestValueChange;
      proposed.Status = DesignViewer.Commenting.CommentStatus.Unread;
    }

    // The colour depends only on whether the new text differs from the stored value, and a null
    // stored value counts as empty.
    bool hasRedline = oldVal != newValue;
    switch (fieldName)
    {
      case "Title": CommentTitleForeground = hasRedline ? RedlineBrush : OriginalBrush; TitleHasRedline = hasRedline; break;
      case "Revision": CommentRevisionForeground = hasRedline ? RedlineBrush : OriginalBrush; RevisionHasRedline = hasRedline; break;
      case "Status": CommentStatusForeground = hasRedline ? RedlineBrush : OriginalBrush; StatusHasRedline = hasRedline; break;
      case "Contact": CommentContactForeground = hasRedline ? RedlineBrush : OriginalBrush; ContactHasRedline = hasRedline; break;
      case "Description": CommentDescriptionForeground = hasRedline ? RedlineBrush : OriginalBrush; DescriptionHasRedline = hasRedline; break;
    }
  }

  /// <summary>
  /// Runs as async void because RelayCommand calls it as a plain action. The dialog is modal to the
  /// main window under a desktop lifetime and otherwise shown on its own.
  /// </summary>
  private async void OnRevertField(string fieldName)
  {
    if (_designComments == null) return;

    var box = MessageBoxManager.GetMessageBoxStandard(
        "Confirm Revert",
        "Select OK to confirm reverting to the original value.",
        ButtonEnum.OkCancel,
        MsBox.Avalonia.Enums.Icon.Question);

    var window = (Avalonia.Application.Current?.ApplicationLifetime as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime)?.MainWindow;
    var result = window != null ? await box.ShowWindowDialogAsync(window) : await box.ShowAsync();

    // Cancel or closing the dialog leaves the text, brush, flag and redlines unchanged.
    if (result != ButtonResult.Ok) return;

    // Set so that assigning the stored value through the public setter does not add a second
    // proposal via OnCommentFieldEdited.
    _settingComments = true;

    string origValue;
    switch (fieldName)
    {
      case "Title":
        origValue = _designComments.Title ?? string.Empty;
        CommentTitle = origValue; CommentTitleForeground = OriginalBrush; TitleHasRedline = false;
        break;
      case "Revision":
        origValue = _designComments.Revision ?? string.Empty;
        CommentRevision = origValue; CommentRevisionForeground = OriginalBrush; RevisionHasRedline = false;
        break;
      case "Status":
        origValue = _designComments.Status ?? string.Empty;
        CommentStatus = origValue; CommentStatusForeground = OriginalBrush; StatusHasRedline = false;
        break;
      case "Contact":
        origValue = _designComments.Contact ?? string.Empty;
        CommentContact = origValue; CommentContactForeground = OriginalBrush; ContactHasRedline = false;
        break;
      case "Description":
        origValue = _designComments.Description ?? string.Empty;
        CommentDescription = origValue; CommentDescriptionForeground = OriginalBrush; DescriptionHasRedline = false;
        break;
      // An unknown field name clears the guard and returns before any proposal is added.
      default:
        _settingComments = false;
        return;
    }
    _settingComments = false;

    // After the text is restored, a proposal with equal old and new values is added, whether or
    // not the field was edited earlier.
    if (RedLines != null && HierData != null)
    {
      // The value is read again from the stored comments, so it equals the value restored in the
      // switch above.
      string revertedValue = fieldName switch
      {
        "Title" => _designComments.Title ?? string.Empty,
        "Revision" => _designComments.Revision ?? string.Empty,
        "Status" => _designComments.Status ?? string.Empty,
        "Contact" => _designComments.Contact ?? string.Empty,
        "Description" => _designComments.Description ?? string.Empty,
        _ => string.Empty
      };
      // These tags must match the ones the property setters pass, so that the revert proposal uses
      // the same tag as earlier edits to that field.
      string fieldTag = fieldName switch
      {
        "Title" => "Design:Comment:Title",
        "Revision" => "Design:Comment:Revision",
        "Status" => "Design:Comment:Status",
        "Contact" => "Design:Comment:Contact",
        "Description" => "Design:Comment:Desc",
        _ => string.Empty
      };
      RedLines.AddNewProposedValue(HierData,
        eXpressCommentEntityType.Design,
        new ProposedValue(revertedValue, revertedValue, FieldType.Property, fieldTag, fieldName),
        revertedValue, _designComments.ID, 0, eXpressCommentEntityType.Component);
    }
  }
}
