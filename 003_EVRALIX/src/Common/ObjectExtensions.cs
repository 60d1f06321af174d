namespace EVRALIX.Common
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when the reference is null.
        /// </summary>
        public static bool IsNull(this object value) => value is null;
    }
}
