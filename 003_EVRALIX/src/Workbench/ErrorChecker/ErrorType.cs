/*
 * Error checker kinds with implicit values, from Unknown 0 to UnusedProjectView 8.
 */
namespace EVRALIX.Workbench.ErrorChecker
{
    public enum ErrorType
    {
        /// <summary>
        /// Unknown is zero, so it is this type's default value.
        /// </summary>
        Unknown,
        BrokenHtmlLink,
        MissingReferenceDocumentReference,
        UnlinkedOverlayFile,
        UnlinkedProjectViewFile,
        UnmappedAssociation,
        UnusedCategory,
        UnusedDetailsView,
        UnusedProjectView,
    }
}
