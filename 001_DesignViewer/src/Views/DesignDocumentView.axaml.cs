using System;
using Avalonia.Controls;
using Avalonia.Input;
using DesignViewer.Shared;
using DesignViewer.ViewModels;

namespace DesignViewer.Views;

public partial class DesignDocumentView : UserControl
{
    private void OnGridTreeNodeCheckBoxClick(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (sender is not CheckBox checkBox ||
            checkBox.DataContext is not BoolDesignStatementEntry entry)
        {
            return;
        }

        var parentEntry = entry.Parent;
        if (parentEntry is not null)
        {
            var type = entry.GetType();
            // The entry's own runtime type selects which statement on the parent is set.
            var result = parentEntry.SetOrderDependentValue(type: type, value: entry.CurrentValue);
            if (result)
            {
                // Change notification is raised only when the parent reports that it accepted the
                // value.
                entry.OnValueChanged();
            }
        }
        else if (entry.ReferenceType is NamedType designUnit)
        {
            designUnit.AddOrRemove(entry: entry);
        }
        else if (entry.ReferenceType is SubjectType subject)
        {
            subject.AddOrRemove(entry: entry);
        }
        else
        {
            // A parentless entry must reference a design unit or a subject; any other reference
            // type is rejected.
            throw new System.Exception($"Invalid design document type {entry.ReferenceType}");
        }
    }

    public DesignDocumentView()
    {
        InitializeComponent();
    }
}
