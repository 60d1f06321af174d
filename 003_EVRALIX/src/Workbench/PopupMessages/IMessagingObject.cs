using EVRALIX.Collections;

namespace EVRALIX.Workbench.PopupMessages
{
    /// <summary>
    /// Messaging object
    /// </summary>
    public interface IMessagingObject
    {
        /// <summary>
        /// Message list
        /// </summary>
        SortedIntList Messages { get; }
    }
}
