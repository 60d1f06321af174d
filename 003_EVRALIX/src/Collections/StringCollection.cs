namespace EVRALIX.Collections
{
    /// <summary>
    /// A list of strings, such as the lines of an address.
    /// </summary>
    public class StringCollection : List<string>
    {
        public StringCollection()
        {
        }

        public StringCollection(int capacity) : base(capacity)
        {
        }
    }
}
