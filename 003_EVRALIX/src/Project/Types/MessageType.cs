using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// The MessageType indicates the target interface that the message should be sent to.
    /// </summary>
    public enum MessageType : byte
    {
        /// <summary>
        /// A message that should be sent to the user interface.
        /// </summary>
        [StringValue("UserInterface")]
        UserInterface = 0,

        /// <summary>
        /// A message that should be sent to the application log.
        /// </summary>
        [StringValue("Log")]
        Log = 1,

        /// <summary>
        /// A message that should be sent to the client using the Client/Server web service.
        /// </summary>
        [StringValue("SOAP")]
        SOAP = 2,
    }
}
