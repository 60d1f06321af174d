/*
 * Event data for a set of selected associations; both constructors fill a new list and record
 * whether it came from one association.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Project.Overlays;

namespace EVRALIX.Project.Viewers;

public class AssociationsSelectedEventArgs : EventArgs
{
	public bool IsSingleSelection { get; set; } = false;

	public List<Association> Associations { get; private set; }

	public AssociationsSelectedEventArgs(List<Association> associations)
	{
		// Starts empty so that a null argument gives an empty list, not null.
		Associations = [];

		if (associations != null)
		{
			Associations.AddRange(associations);
		}
		this.IsSingleSelection = false;
	}

	public AssociationsSelectedEventArgs(Association association)
	{
		// Always holds exactly one entry here, even when the argument is null.
		Associations = [association];
		this.IsSingleSelection = true;
	}
}
