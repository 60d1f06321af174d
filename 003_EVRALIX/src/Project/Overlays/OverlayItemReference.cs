using EVRALIX.Project.Design;
using EVRALIX.Project.Views;

namespace EVRALIX.Project.Overlays
{
    /*	Class OverlayItemReference
	 *	Reference data for managing viewing items associated with a view
	 * 
	 */

    public class OverlayItemReference
    {
        /// <summary>
        /// Ties an item reference to one page of a view; all three values are fixed at construction
        /// and only this class can change them.
        /// </summary>
        public OverlayItemReference(IProjectView view, ItemReference reference, int page)
        {
            View = view;
            Reference = reference;
            Page = page;
        }

        public IProjectView View { get; private set; }
        
        public ItemReference Reference { get; private set; }

        public int Page { get; private set; }
    }
}
