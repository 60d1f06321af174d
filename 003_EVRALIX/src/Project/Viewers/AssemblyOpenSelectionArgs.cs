/*
 * Carries the selected assembly item to handlers of an assembly-open event.
 */
using System;
using EVRALIX.Project.Design;

namespace EVRALIX.Project.Viewers;

public class AssemblyOpenSelectionArgs(IItemObject Assembly) : EventArgs
{
	public IItemObject Assembly { get; } = Assembly;
}
