/*
 * Chooses where guided troubleshooting takes its description text from.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench
{
	public enum GuidedTroubleshootingDescriptionType
	{
		[StringValue("Inherited")]
		[Description("Inherited")]
		Inherited = 0,

		[StringValue("Default")]
		[Description("Default Description")]
		Default = 1,

		[StringValue("InfoPanel")]
		[Description("Info Panel")]
		InfoPanel = 2
	}
}
