/*
 * For one overlay, collects the diagnostic's views that contain any object referenced by the
 * overlay's associations, and copies the overlay's page number. Calling BuildAlternateViewList
 * again clears the list and rebuilds it.
 */
using EVRALIX.Project.Overlays;
using EVRALIX.Workbench;
using System.Collections.Generic;

namespace EVRALIX.Project.Views;

public class ViewListReference
{
    private readonly Overlay overlay;

	public List<ViewDetails> AlternateViews { get; private set; } = [];

    public int Page { get; private set; } = 1;

    public ViewListReference(Overlay overlay, WorkbenchDiagnostic diagnostic)
    {
        Page = overlay.Page;
        this.overlay = overlay;
        BuildAlternateViewList(diagnostic);
    }

    public void BuildAlternateViewList(WorkbenchDiagnostic diagnostic)
	{
		AlternateViews.Clear();

        // With no diagnostic the list is left empty after the clear.
        if (diagnostic == null)
		{
			return;
		}

        // Each view is added at most once, because the found flag and the breaks end the search at
        // the first match. A view matching two associations appears only once.
        foreach (ViewDetails viewDetail in diagnostic.AllViews)
		{
            bool found = false;
			foreach (Association? assoc in overlay.Associations)
			{
				foreach (Design.ItemReference? reference in assoc.References)
				{
                    if (reference.ReferenceObject != null && viewDetail.ContainsReferenceObject(reference.ReferenceObject))
					{
                        AlternateViews.Add(viewDetail);
                        found = true;
                        break;
				    }
				}

				if (found)
				{
					break;
				}
			}
		}
	}
}
