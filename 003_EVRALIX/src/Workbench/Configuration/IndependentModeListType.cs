/*
 * Chooses whether suspects are grouped together or separated by entry point.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
	public enum IndependentModeListType
	{
		[Description("Group all suspects together in one list.")]
		Grouped = 0,
		
		[Description("Separate suspects by diagnostic entry point.")]
		Seperate = 1
	}
}
