/*
 * Declares a class with no members, so it holds no state or behavior.
 */
namespace EVRALIX.Project.Views {
	public class ViewAssociationCache {
	}
}
