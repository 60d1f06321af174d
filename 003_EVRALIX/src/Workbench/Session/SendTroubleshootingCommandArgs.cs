/*
 * Event arguments carrying one MessageCommand, set in the constructor and read-only afterwards.
 */
using System;
using EVRALIX.Reasoner;
 
namespace EVRALIX.Workbench.Session {
    public class SendTroubleshootingCommandArgs : EventArgs {
        public SendTroubleshootingCommandArgs (MessageCommand command) {
            Command = command;
        }
        public MessageCommand Command { get; private set; }
    }
}
