namespace EVRALIX.TXTextControl
{
    /// <summary>
    /// Border drawn around the pages of a section. Nothing reads or sets its values yet, so it
    /// holds none and draws nothing.
    /// </summary>
    public class PageBorder
    {
    }
}
