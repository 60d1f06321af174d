/*
 * Event data pairing a view's previous and new category with the affected ViewDetails; all three
 * stay settable after construction.
 */
using System;

namespace EVRALIX.Project.Views;

public class ViewDetailsChangedEventArgs : EventArgs
{
    public ViewDetailsChangedEventArgs(ViewCategory oldCategory, ViewCategory newCategory, ViewDetails viewDetails)
    {
        OldCategory = oldCategory;
        NewCategory = newCategory;
        ViewDetails = viewDetails;
    }

	public ViewCategory OldCategory { get; set; }

	public ViewCategory NewCategory { get; set; }

	public ViewDetails ViewDetails { get; set; }
}
