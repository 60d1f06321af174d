/*
 * Sets the order in which lookups match by ID and by name.
 */
namespace EVRALIX.Workbench
{
	public enum MatchingMethod
	{
		ExclusivelyID = 0,
		IDThenName = 1,
		NameThenID = 2,
		ExclusivelyName = 3
	}
}
