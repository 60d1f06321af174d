/*
 * Pairs a step with an outcome number; CheckID packs them into the key that
 * SortedNodeLayoutCollection sorts by. For example, outcome 2 and step 7 give 8589934599.
 */
namespace EVRALIX.Controls.DiagnosticFlow;
using EVRALIX.Project.Diagnostics;

public class StepOutcomeID
{
    public StepOutcomeID(AbstractStep step, int outcomeID)
    {
        this.Step = step;
        this.OutcomeID = outcomeID;
    }

    public AbstractStep Step { get; set; }
    public int OutcomeID { get; set; }

    public long CheckID
    {
        get
        {
            // Without a step, only the outcome bits are set.
            if (this.Step is not null)
            {
                return Convert.ToInt64(this.OutcomeID) << 32 | Convert.ToInt64(this.Step.ID);
            }
            else
            {
                return Convert.ToInt64(this.OutcomeID) << 32;
            }
        }
    }
}
