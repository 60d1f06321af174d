namespace EVRALIX.TXTextControl
{
    /// <summary>
    /// List formatting of the selected paragraphs. Nothing reads or sets its values yet, so it
    /// holds none.
    /// </summary>
    public class ListFormat
    {
    }
}
