/*
 * Returns a display name and a file name for any IProjectView by testing for ProjectView first and
 * then HierData. Any other implementation gets an empty string from both methods.
 */
using EVRALIX.Docking;
using EVRALIX.Project.Design;
using System.IO;

namespace EVRALIX.Project.Views
{
    /// <summary>
    /// Allows determining view type without checking for specific interfaces
    /// ref https://www.codeproject.com/articles/36863/adding-methods-to-an-interface-in-c-extension-meth
    /// </summary>
    public static class IProjectViewExtensions
    {
        public static string GetViewName(this IProjectView view)
        {
            if (view is ProjectView)
            {
                return (view as ProjectView).Name;
            }
            if (view is HierData)
            {
                return (view as HierData).ToString();
            }
            return string.Empty;
        }

        public static string GetViewFilename(this IProjectView view)
        {
            if (view is ProjectView)
            {
                // Path.GetFileName strips the directory, so a ViewFilename of "views/main.xml"
                // gives "main.xml".
                return Path.GetFileName((view as ProjectView).ViewFilename);
            }
            if (view is HierData)
            {
                // HierData has no separate file name, so this gives the same ToString text as
                // GetViewName.
                return (view as HierData).ToString();
            }
            return string.Empty;
        }
    }
}
