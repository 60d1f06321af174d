using System;
using System.Collections.Generic;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Gathers the root failure mode IDs reachable from a step into sorted lists that hold no
    /// duplicates.
    /// </summary>
    public class RootFailures
    {
        public List<int> FunctionIDs { get; set; }

        public List<int> FailureModeIDs { get; set; }

        public RootFailures()
        {
            FunctionIDs = new List<int>();
            FailureModeIDs = new List<int>();
        }

        /// <summary>
        /// Both lists are cleared first, so each call reflects only the given step.
        /// </summary>
        public void GetRootFailures(AbstractStep step)
        {
            FunctionIDs.Clear();
            FailureModeIDs.Clear();

            FillLists(step);
        }

        private void FillLists(AbstractStep step)
        {
            if (step == null)
            {
                return;
            }

            // Test steps recurse into the pass branch and every fail branch. Maintenance steps
            // contribute their root failure modes. Any other execution type adds nothing and stops
            // descent.
            switch (step.Execution.ExecutionType)
            {
                case ExecutionType.Test:
                    FillLists(step.NextPassStep);
                    foreach (AbstractStep failStep in step.NextFailSteps)
                    {
                        FillLists(failStep);
                    }
                    break;

                case ExecutionType.MaintenanceProcedure:

                    MaintenanceProcedureExecution proc = (MaintenanceProcedureExecution)step.Execution;
                    // Sorted insertion makes the final order independent of this loop's direction.
                    for (int i = proc.RootFailureMode_IDs.Count - 1           ; i >= 0; i--)
                    {
                        AddToFailureModeList(proc.RootFailureMode_IDs[i]);
                    }

                    break;
            }
        }

        // Returns true if the ID was already in the list; otherwise adds it and returns false
        private bool AddToFunctionList(int ID)
        {
            // Binary search the list.
            int lowerBound = 0;
            int upperBound = FunctionIDs.Count;
            while (lowerBound < upperBound)
            {
                // Get the index of the middle of the range
                int middle = lowerBound + ((upperBound - lowerBound) / 2);

                if (FunctionIDs[middle] < ID)
                {
                    lowerBound = middle + 1;
                }
                else
                {
                    upperBound = middle;
                }
            }

            // Check if the failure was there
            if ((lowerBound < FunctionIDs.Count) && (FunctionIDs[lowerBound] == ID))
            {
                return true;
            }

            if (lowerBound >= FunctionIDs.Count)
            {
                FunctionIDs.Add(ID);
            }
            else
            {
                FunctionIDs.Insert(lowerBound, ID);
            }

            return false;
        }

        // Returns true if the ID was already in the list; otherwise adds it and returns false
        private bool AddToFailureModeList(int ID)
        {
            // Binary search the list.
            int lowerBound = 0;
            int upperBound = FailureModeIDs.Count;
            while (lowerBound < upperBound)
            {
                // Get the index of the middle of the range
                int middle = lowerBound + ((upperBound - lowerBound) / 2);

                if (FailureModeIDs[middle] < ID)
                {
                    lowerBound = middle + 1;
                }
                else
                {
                    upperBound = middle;
                }
            }

            // Check if the failure was there
            if ((lowerBound < FailureModeIDs.Count) && (FailureModeIDs[lowerBound] == ID))
            {
                return true;
            }

            if (lowerBound >= FailureModeIDs.Count)
            {
                FailureModeIDs.Add(ID);
            }
            else
            {
                FailureModeIDs.Insert(lowerBound, ID);
            }

            return false;
        }
    }
}
