/*
 * Defines two project issues that describe views no workbench list will show. Each one fixes its
 * classification, type and name, and builds its message from the view given to the base
 * constructor by casting ErrorObject back to that view type.
 */
using EVRALIX.Project.Views;

namespace EVRALIX.Workbench.ErrorChecker
{
    /// <summary>
    /// Describes a ViewDetails that has no overlay.
    /// </summary>
    public class UnusedDetailsViewError : ProjectError
    {
        public override ErrorClassification ErrorClassification
        {
            get { return EVRALIX.Workbench.ErrorChecker.ErrorClassification.Issue; }
        }

        public override ErrorType ErrorType
        {
            get { return EVRALIX.Workbench.ErrorChecker.ErrorType.UnusedDetailsView; }
        }

        public override string Name
        {
            get { return "Unused View Details"; }
        }

        public override string Message
        {
            // The cast requires ErrorObject to still be the ViewDetails given to the constructor.
            get { return string.Format("The view details [{0}] has no overlay and will not appear in any workbench view list.", ((ViewDetails)this.ErrorObject).Name); }
        }

        public UnusedDetailsViewError(ViewDetails view)
            : base(view)
        {

        }
    }

    /// <summary>
    /// Describes a ProjectView that is not used by any detail view.
    /// </summary>
    public class UnusedProjectViewError : ProjectError
    {
        public override ErrorClassification ErrorClassification
        {
            get { return EVRALIX.Workbench.ErrorChecker.ErrorClassification.Issue; }
        }

        public override ErrorType ErrorType
        {
            get { return EVRALIX.Workbench.ErrorChecker.ErrorType.UnusedProjectView; }
        }

        public override string Name
        {
            get { return "Unused Project View"; }
        }

        public override string Message
        {
            // The cast requires ErrorObject to still be the ProjectView given to the constructor.
            get { return string.Format("The project view [{0}] has is not used for any detail view and should be deleted or added as a detail view.", ((ProjectView)this.ErrorObject).Name); }
        }

        public UnusedProjectViewError(ProjectView view)
            : base(view)
        {

        }
    }
}
