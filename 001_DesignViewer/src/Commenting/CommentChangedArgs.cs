/*
 * Event arguments that carry a ProposedValue, given in the constructor or set afterwards.
 */
using System;

namespace DesignViewer.Commenting
{
	public class CommentChangedArgs : EventArgs
	{
		public ProposedValue ProposedValue { get; set; } = null!;

		public CommentChangedArgs() { }

		public CommentChangedArgs(ProposedValue proposedValue) => ProposedValue = proposedValue;
	}
}
