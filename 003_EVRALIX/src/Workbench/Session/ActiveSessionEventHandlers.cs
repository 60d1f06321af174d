namespace EVRALIX.Workbench.Session;

#region Event Handlers

/// <summary>
/// Delegate for accepting a session changed event
/// </summary>
/// <param name="sender">Object invoking the event</param>
/// <param name="e">Arguments defining the session changed event</param>
public delegate void SessionChangedHandler(
    object sender,
    SessionChangedArgs e);

/// <summary>
/// Delegate for accepting a set test result event
/// </summary>
/// <param name="sender">Object invoking the event</param>
/// <param name="e">Arguments defining the test result event</param>
public delegate void SetTestResultMessageEventHandler(
    object sender,
    SetTestResultMessageEventArgs e);

/// <summary>
/// Delegate for accepting a troubleshooting command event
/// </summary>
/// <param name="sender">Object invoking the event</param>
/// <param name="e">Arguments of the troubleshooting command event</param>
public delegate void SendTroubleshootingCommandMessageEventHandler(
    object sender,
    SendTroubleshootingCommandArgs e);

#endregion
