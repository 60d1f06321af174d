/*
 * Bit flags for which workbench levels a configuration applies to.
 */
using System;

namespace EVRALIX.Workbench.Configuration
{
	[Flags]
	public enum ConfigurationLevel
	{
		/// <summary>
		/// All, at 3, equals Workbench4 | Workbench5.
		/// </summary>
		None = 0,
		Workbench4 = 1,
		Workbench5 = 2,
		All = 3
	}
}
