namespace EVRALIX.Events
{
    /// <summary>
    /// Handler of a property change that carries the old and new values.
    /// </summary>
    public delegate void PropertyChangedHandler(object sender, PropertyChangedArgs e);
}
