using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DesignViewer.Shared;

/// <summary>
/// A named yes/no entry of the document's grid tree. A child entry sets its value on its parent,
/// keyed by the child's type; a top-level entry belongs to the design unit or subject in
/// ReferenceType.
/// </summary>
public class BoolDesignStatementEntry : ObservableObject
{
    private readonly Dictionary<Type, bool> _orderDependentValues = new();
    private bool _currentValue;

    public string Name { get; set; } = string.Empty;
    public BoolDesignStatementEntry? Parent { get; set; }
    public object? ReferenceType { get; set; }

    public bool CurrentValue
    {
        get => _currentValue;
        set => SetProperty(ref _currentValue, value);
    }

    /// <summary>
    /// Sets the value held for the child type; returns false when it already had that value.
    /// </summary>
    public bool SetOrderDependentValue(Type type, bool value)
    {
        if (_orderDependentValues.TryGetValue(type, out bool old) && old == value)
            return false;
        _orderDependentValues[type] = value;
        return true;
    }

    /// <summary>Tells bindings that the entry's value changed.</summary>
    public void OnValueChanged() => OnPropertyChanged(nameof(CurrentValue));
}
