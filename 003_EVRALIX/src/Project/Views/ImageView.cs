using System;
using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.Project.Views
{
    /// <summary>
    ///     A base class for a view type.  A View links to a file, or a web page.
    /// </summary>
    public abstract class ImageView : IProjectView, IDisposable
    {
        public abstract Overlays.OverlayReferenceList OverlayReferenceList { get; }
        public abstract string ResolveFilename(string filename);
        public abstract string ViewFilename { get; set; }
        public abstract string ResolvedFilename { get; }
        public abstract string RootPath { get; }
        public abstract Media.MimeType MimeType { get; set; }
        public abstract int PageCount { get; set; }
        public abstract string PDFPassword { get; }
        public abstract ProjectViewClassification ViewClassification { get; set; }
        public abstract string Name { get; set; }

        /// <summary>
        ///     Returns an IItemObject (DesignObject) designated by the IProjectView's ItemReference.
        /// </summary>
        protected abstract Design.IItemObject GetDesignObjectForReference(Design.ItemReference reference, ProjectData design);

        /// <summary>
        ///     Makes a shallow copy of a View.  The new View shares many of the properties of the original.
        /// </summary>
        public abstract IProjectView MakeViewCopy();

        /// <summary>
        ///     Returns a ProjectViewType based on the value of its MimeType property.
        /// </summary>
        public ProjectViewType ViewType
        {
            // Image covers raster and metafile types alike, emf and wmf included. Any MimeType not
            // listed maps to Unspecified, which PanelLayoutCollection.FindDefaultView never
            // matches.
            get
            {
                ProjectViewType viewType;
                switch (MimeType)
                {
                    case Media.MimeType.bmp:
                    case Media.MimeType.exif:
                    case Media.MimeType.gif:
                    case Media.MimeType.jpg:
                    case Media.MimeType.png:
                    case Media.MimeType.tiff:
                    case Media.MimeType.emf:
                    case Media.MimeType.wmf:
                        viewType = ProjectViewType.Image;
                        break;
                    case Media.MimeType.pdf:
                        viewType = ProjectViewType.PDF;
                        break;
                    case Media.MimeType.html:
                        viewType = ProjectViewType.html;
                        break;
                    default:
                        viewType = ProjectViewType.Unspecified;
                        break;
                }
                return viewType;
            }
        }

        #region Display Properties

        /// <summary>
        ///     Occurs when something changes in the View that would require
        ///     screen updating; such as changing the View's Overlay reference
        /// </summary>
        public event EventHandler? ViewChanged;

        /// <summary>
        ///     Raises the ViewChanged event.
        /// </summary>
        protected virtual void OnViewChanged(EventArgs e)
        {
            ViewChanged?.Invoke(this, e);
        }

        /// <summary>
        ///     The list of available Rotations for a page
        /// </summary>
        public List<Layout.Rotation> Rotations { get; protected set; } = new List<Layout.Rotation>();

        #endregion

        public ImageView() { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Strips every subscriber, so handlers registered on ViewChanged are not kept reachable
        /// through this view. Nothing is released when called with false.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleanup events
                if (ViewChanged != null)
                {
                    // GetInvocationList returns a snapshot, so unsubscribing inside the loop does
                    // not disturb the enumeration.
                    foreach (EventHandler del in ViewChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        ViewChanged -= del;
                    }
                }
            }
        }

        /// <summary>
        ///     Paints the View's active Overlay (if any) so it is visible on top of the View
        /// </summary>
        public void Paint(Layout.ImageViewLayout layout, float xratio, float yratio)
        {
            // The overlay is taken from the layout's View, not from this instance. Nothing is
            // painted when the layout has no view or the view has no overlay.
            var ovr = layout.View?.Overlay;
            if (ovr == null) return;
            ovr.Paint(layout, RootPath, xratio, yratio);
        }
    }
}
