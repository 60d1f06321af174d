/*
 * Holds one grid row as an object array whose slots are found by column name through a
 * name-to-index map, and announces changes through PropertyChanged. Reads and writes by name check
 * both the map and the array length before touching a slot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace EVRALIX.Controls.GridView;

public class DynamicRow : INotifyPropertyChanged
{
    /// <summary>
    /// The array passed in is stored as is, so writes through UpdateValue also change the caller's
    /// array, and Values returns that same array.
    /// </summary>
    private readonly object[] _values;
    private readonly Dictionary<string, int> _columnMap;
    private readonly Dictionary<int, string> _columnNames;

    public object OriginalData { get; set; } // Optional reference to the original data object

    public object[] Values => _values;

    public DynamicRow(object[] values, Dictionary<string, int> columnMap, Dictionary<int, string> columnNames, object originalData)
    {
        _values = values;
        _columnMap = columnMap;
        _columnNames = columnNames;
        OriginalData = originalData;
    }

    // Method to update the value based on column name
    public void UpdateValue(string columnName, object value)
    {
        // A name mapped to an index at or past the array's end counts as unknown, so index 5 in a
        // 5-slot row throws.
        if (_columnMap.TryGetValue(columnName, out int index) && index < _values.Length)
        {
            _values[index] = value;
            // Only Values is announced, not the column name, so listeners see every update as a
            // change to the whole row.
            OnPropertyChanged(nameof(Values));
        }
        else
        {
            throw new ArgumentException($"Column '{columnName}' does not exist.");
        }
    }

    // Method to get the value based on column name

    public object GetValue(string columnName)
    {
        return _columnMap.TryGetValue(columnName, out int index) && index < _values.Length
            ? _values[index]
            : throw new ArgumentException($"Column '{columnName}' does not exist.");
    }

    public object GetValue(int index)
    {
        // Without a bounds check, an out-of-range index throws IndexOutOfRangeException.
        return _values[index];
    }

    // INotifyPropertyChanged implementation
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
