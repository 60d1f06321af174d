/*
 * Chooses the layout of connection lists, with display text for each choice.
 */
using System.Collections.Generic;

using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
	public enum ConnectionsListType : byte
	{
		[DisplayValue("Fault Group Item Connections")]
		FaultGroupItem_Connections = 0x00,

		[DisplayValue("Flat Connections List")]
		FlatConnectionsList = 0x01
	}
}
