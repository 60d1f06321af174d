/*
 * Declares an internal class with no members, state or behaviour.
 */
namespace EVRALIX.Project.Viewers
{
	internal class AssociationsSelectedEvent
	{
	}
}
