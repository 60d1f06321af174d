using System.Collections.Generic;
using Avalonia.Controls;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Overlays.VectorElements;

namespace EVRALIX.Project.Viewers
{
    /// <summary>
    /// The IEditingControl provides the interface between the selection/editing methods and the
    /// interface into the form or control that is being displayed.
    /// </summary>
    /// <remarks>
    /// This interface is implemented by both the AttachmentView and DesignView controls and used by
    /// the SelectionController.
    /// </remarks>
    public interface IEditingControl
    {
        /// <summary>
        /// The vector element currently selected for editing, or none.
        /// </summary>
        AbstractVectorElement SelectedElement { get; set; }

        OverlayVector EditingVector { get; set; }

        /// <summary>
        /// The tree node where a new leader message is added while a leader point is being placed.
        /// </summary>
        TreeViewItem AddLeaderMessageInstanceNode { get; set; }

        /// <summary>
        /// While true, the next click is taken as a leader point, not as a selection.
        /// </summary>
        bool AcceptingLeaderPoint { get; set; }

        List<Association> SelectionGroup { get; }

        /// <summary>
        /// Asks for a redraw after the selection or editing state changes.
        /// </summary>
        void Invalidate();
    }
}
