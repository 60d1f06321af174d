/*
 * Holds the current guided session state and raises SessionStateChanged only when a different
 * value is assigned, so listeners hear about real changes only.
 */
using System;

namespace EVRALIX.Workbench.Session
{
    public class GuidedSessionStateController {
        EVRALIX.Project.Diagnostics.GuidedSessionState _sessionState;

        public event EventHandler SessionStateChanged;
        protected virtual void OnSessionStateChanged (EventArgs e) {
            SessionStateChanged?.Invoke(this, e);
        }

        public EVRALIX.Project.Diagnostics.GuidedSessionState SessionState {
            get { 
                return _sessionState; 
            }
            set {
                // The comparison uses the state type's == operator, so assigning an equal value
                // returns early without raising the event.
                if (_sessionState == value) return;

                _sessionState = value;
                OnSessionStateChanged(EventArgs.Empty);
            }
        }
    }
}
