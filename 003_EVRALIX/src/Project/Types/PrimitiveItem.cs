namespace EVRALIX.Project.Types
{
    /// <summary>
    /// One value of a PrimitiveValue with its DiagML type: text for the simple types, or a
    /// FileValue, ArrayValue or GroupValue for the structured ones.
    /// </summary>
    public class PrimitiveItem
    {
        public PrimitiveItem(PrimType primType, object value)
        {
            PrimType = primType;
            Value = value;
        }

        public PrimType PrimType { get; set; }

        public object Value { get; set; }

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
