using EVRALIX.Workbench.PopupMessages;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The selected popup messages.
    /// </summary>
    public class SelectedMessageCollection : SelectedItemCollection<Message>
    {
    }
}
