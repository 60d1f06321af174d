namespace EVRALIX.Events
{
    /// <summary>
    /// Names the property that changed, with its value before and after.
    /// </summary>
    public class PropertyChangedArgs : EventArgs
    {
        public PropertyChangedArgs(string name, object oldValue, object newValue)
        {
            Name = name;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string Name { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }
}
