using System.Collections.Generic;

namespace EVRALIX.Project.Maintenance
{
    /// <summary>
    /// The actions of a maintenance procedure, in procedure order.
    /// </summary>
    public class MaintenanceActionCollection : List<MaintenanceAction>
    {
        /// <summary>
        /// The isolated failure probabilities of the actions, summed.
        /// </summary>
        public double IsolatedProbability
        {
            get
            {
                double total = 0.0;
                foreach (MaintenanceAction action in this)
                    total += action.IsolatedFailProb;
                return total;
            }
        }
    }
}
