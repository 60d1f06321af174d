using System.Collections.ObjectModel;

namespace DesignViewer.Shared;

/// <summary>
/// The checked entries of a subject: an entry is listed while its value is true.
/// </summary>
public class SubjectType
{
    public string Name { get; set; } = string.Empty;

    public ObservableCollection<BoolDesignStatementEntry> Entries { get; } = new();

    public void AddOrRemove(BoolDesignStatementEntry entry)
    {
        if (!entry.CurrentValue)
            Entries.Remove(entry);
        else if (!Entries.Contains(entry))
            Entries.Add(entry);
    }
}
