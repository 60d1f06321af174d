using EVRALIX.Project.Views;
using EVRALIX.Workbench;
using EVRALIX.Project.Text;
using EVRALIX.Views;

namespace EVRALIX.Project.Text
{
    /// <summary>
    /// Interface IDescriptionSourceObject provides an interface for managing the source of the
    /// description associated with another element of a design or project.
    /// </summary>
    /// <summary>
    /// A description source object is any object that has a description that is used 
    /// in tests or the drill down to describe the test result. A description may be an
    /// attribute or reference associated with an item, test, or the results that can
    /// be referenced in the description source object to provide a description to
    /// describe the test result.
    /// </summary>
    public interface IDescriptionSourceObject
    {
        /// <summary>
        /// The ID of the object that has test description source.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// The name of the object for display.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Fills the text control with the generated default description for the given diagnostic.
        /// It is used when the source is DefaultDescription, and as the fallback when an attribute
        /// or reference is missing.
        /// </summary>
        void LoadDefaultDescription(WorkbenchDiagnostic diagnostic, DescriptionControl textControl, DescriptionSource descriptionSource);

        /// <summary>
        /// The description source control provides collection the description source objects.
        /// </summary>
        DescriptionSourceCollection DescriptionSources { get; }

        /// <summary>
        /// The associated description source object that is used to define the text.
        /// </summary>
        DescriptionSource DescriptionSource { get;}


    }
}
