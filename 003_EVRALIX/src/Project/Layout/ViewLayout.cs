/*
 * Provides the abstract base for a zoomable, scrollable view of a project design that is painted
 * with SkiaSharp onto an attached canvas control. Zoom, minimum margins and the last known client
 * size feed CalculateOffsets, which runs on every zoom assignment, control resize and control
 * attachment. CalculateOffsets centres the scaled drawing or keeps the minimum margins. Those
 * margins, combined with the control's scroll position, give the drawing's screen position, which
 * is used to map mouse points. Selection, view mode and session events are relayed as events of
 * this class. Derived classes supply the unzoomed size, the view type and the painting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using SkiaSharp;
using Avalonia;
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Views;
using EVRALIX.Project.Events;
using System.Drawing;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Session;
using EVRALIX.Project.Viewers;

namespace EVRALIX.Project.Layout
{
	public abstract class ViewLayout : IDisposable
	{
		public event EventHandler ZoomChanged;
		protected void OnZoomChanged(EventArgs e)
		{
			ZoomChanged?.Invoke(this, e);
		}

		public event EventHandler ViewChanged;
		protected void OnViewChanged(EventArgs e)
		{
			ViewChanged?.Invoke(this, e);
		}


		public event SelectedObjectChangedHandler SelectedObjectChanged;
		protected void OnSelectedObjectChanged(ObjectSelectionArgs e)
		{
			SelectedObjectChanged?.Invoke(this, e);
		}

		public event SelectableObjectChangedHandler SelectableObjectChanged;
		protected void OnSelectableObjectChanged(ObjectSelectionArgs e)
		{
			SelectableObjectChanged?.Invoke(this, e);
		}

		public event ViewModeChangedHandler ViewModeChanged;
		void OnViewModeChanged(ViewModeChangedArgs e)
		{
			ViewModeChanged?.Invoke(this, e);
		}

		public ProjectData Design { get; private set; }

		WorkbenchSession _session;
		/// <summary>
		/// The setter unsubscribes from the old session before storing the new one, so only the
		/// current session drives ViewMode and ViewChanged; assigning null simply detaches.
		/// </summary>
		public WorkbenchSession Session
		{
			get { return _session; }
			set
			{
				if (_session == value)
				{
					return;
				}
				if (Session != null)
				{
					Session.ViewModeChanged -= Session_ViewModeChanged;
					Session.DesignViewChanged -= Session_DesignViewChanged;
				}
				_session = value;
				if (Session != null)
				{
					Session.ViewModeChanged += Session_ViewModeChanged;
					Session.DesignViewChanged += Session_DesignViewChanged;
				}
			}
		}

		public WorkbenchDiagnostic Diagnostic { get; set; }

		protected double _zoom = 1;
		public double Zoom
		{
			get
			{
				return _zoom;
			}
			// CalculateOffsets runs even when the value is unchanged, so re-assigning the same
			// zoom after a client size change still re-centres the margins. ZoomChanged fires only
			// on a real change and after the margins are updated, so handlers see the new layout.
			set
			{
				bool zoomChanged = false;
				if (_zoom != value)
				{
					_zoom = value;
					zoomChanged = true;
				}
				CalculateOffsets();
				if (zoomChanged)
				{
					OnZoomChanged(new EventArgs());
				}

			}
		}

		protected IViewCanvas _viewControl;
		public IViewCanvas ViewControl
		{
			get
			{
				return _viewControl;
			}
		}
		private Object _selectable;
		public object Selectable
		{
			get
			{
				return _selectable;
			}
			set
			{
				// Comparison is by reference on object, so an equal but distinct instance still
				// raises SelectableObjectChanged.
				if (_selectable != value)
				{
					if ((_selectable != null) && (value == null))
					{
						_selectable = value;
					}
					else
					{
						_selectable = value;
					}
					OnSelectableObjectChanged(new ObjectSelectionArgs(value));
				}
			}
		}

		private Object selected;

		public object Selected
		{
			get
			{
				return selected;
			}
			set
			{
				if (selected != value)
				{
					selected = value;
                    // The selectable object is cleared through the field, so no
                    // SelectableObjectChanged event is raised for this reset.
                    _selectable = null;
                    OnSelectedObjectChanged(new ObjectSelectionArgs(value));
				}
			}
		}

		/// <summary>
		/// Creates an offset for the view.
		/// </summary>
		public SKPoint Offset { get; private set; }

		public virtual SKPoint ViewOffset
		{
			get
			{
				return SKPoint.Empty;
			}
		}

		/// <summary>
		/// Example: a ViewSize of 800x600 at zoom 0.5 yields 400x300.
		/// </summary>
		public SKSize AdjustedViewSize
		{
			get
			{
				SKSize viewSize = ViewSize;
				return new SKSize(Convert.ToSingle(viewSize.Width * _zoom), Convert.ToSingle(viewSize.Height * _zoom));
			}
		}

		public SKPoint ViewPosition
		{
			get
			{
				// Screen position of the drawing origin: the margin minus the zoom-scaled scroll.
				// With a left margin of 10, a scroll X of 100 and a zoom of 2, X is 10 - 200 =
				// -190. Convert.ToInt32 rounds halves to even.
				return new SKPoint(Convert.ToInt32(ActualMargin.Left - ScrollPosition.X * _zoom), Convert.ToInt32(ActualMargin.Top - ScrollPosition.Y * _zoom));

			}
		}

		public SKPoint ScrollPosition
		{
			get
			{
				// Without an attached control, reads return an empty point and writes are ignored.
				if (_viewControl != null)
				{
					return _viewControl.ScrollPosition;
				}
				return SKPoint.Empty;
			}
			set
			{
				if (_viewControl != null)
				{
					_viewControl.ScrollPosition = value;
				}
			}
		}

		public ViewDetails View
		{
			get { return _view; }
		}

		private SKSize clientSize;

		/// <summary>
		/// The canvas that will hold the rendering of the file.
		/// </summary>
		private SkiaSharp.SKCanvas canvas;
		public SkiaSharp.SKCanvas Canvas
		{
			get { return canvas; }
			set { canvas = value; }
		}


		/// <summary>
		/// For internal layout purposes, does not include a scaling factor.
		/// </summary>
		public SKPoint TopLeft
		{
			get
			{
				return new SKPoint((float)ActualMargin.Left, (float)ActualMargin.Top);
			}
		}

		/// <summary>
		/// Stores the rotation angles: 0, 90, 180 and 270 degrees, and other angles if needed, to keep consistent calculations.
		/// </summary>
		public virtual Rotation Rotation
		{
			get
			{
				return Layout.Rotation.None;
			}
			set
			{
			}
		}

		readonly List<UsageStruct> usages = new List<UsageStruct>();
		/// <summary>
		/// Those items used, for faster access so u don't need to iterate all items.
		/// </summary>
		public List<UsageStruct> Usages
		{
			get
			{
				return usages;
			}
			// The value is copied into the existing list instead of replacing it, so a list
			// reference obtained from the getter stays current.
			set
			{
				usages.Clear();
				usages.AddRange(value);
			}
		}

		SKColor backgroundColor = DefaultColors.DrawingBackground;
		public virtual SKColor BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
			}
		}

		public virtual Scale Scale
		{
			get
			{
				return Scale.Empty;
			}
		}

		/// <summary>
		/// Returns the size of the drawing when no zoom has been applied.
		/// </summary>
		public abstract SkiaSharp.SKSize ViewSize
		{
			get;
		}

		public abstract ProjectViewType ViewType
		{
			get;
		}

		/// <summary>
		/// The size of the parent control.
		/// </summary>
		public SkiaSharp.SKSize ClientSize { get { return clientSize; } }

		/// <summary>
		/// The drawing design mode.
		/// </summary>
		public DesignViewMode ViewMode
		{
			get { return _viewMode; }
			set
			{
				if (_viewMode == value)
				{
					return;
				}
				_viewMode = value;
				// When notifications are off, the mode is still stored; only the event is
				// suppressed.
				if (NotifyViewModeChanges)
				{
					OnViewModeChanged(new ViewModeChangedArgs(_viewMode));
				}
			}
		}

		public SKPoint SelectionBoxStart { get; set; } = SKPoint.Empty;
		public SKPoint SelectionBoxEnd { get; set; } = SKPoint.Empty;
		public Avalonia.Thickness MinimumMargin { get; set; } = new Avalonia.Thickness(10);
		public Avalonia.Thickness ActualMargin { get; set; } = new Avalonia.Thickness(10);

		public bool NotifyViewModeChanges { get; set; } = true;

		private DesignViewMode _viewMode;
		protected ViewDetails _view;

		public ViewLayout(ProjectData design, WorkbenchDiagnostic diagnostic, WorkbenchSession session, IViewCanvas viewControl, DesignViewMode viewMode)
		{
			Design = design;
			Session = session;
			// Set through the field, so construction raises no ViewModeChanged. Margins keep their
			// initial 10 until a zoom, resize or attach triggers CalculateOffsets.
			_viewMode = viewMode;
			Diagnostic = diagnostic;
			_viewControl = viewControl;
			if (_viewControl != null)
			{
				clientSize = _viewControl.ClientSize;
				_viewControl.Resize += ViewControl_Resize;
			}
		}

		private void Session_ViewModeChanged(object sender, ViewModeChangedArgs e)
		{
			if (Session != null)
			{
				// The session's current mode is read instead of the event arguments.
				ViewMode = Session.ViewMode;
			}
		}

		private void Session_DesignViewChanged(object sender, EventArgs e)
		{
			OnViewChanged(EventArgs.Empty);
		}

		private void ViewControl_Resize(object sender, EventArgs e)
		{
			if (_viewControl != null)
			{
				clientSize = _viewControl.ClientSize;
			}
			CalculateOffsets();
		}

		/// <summary>
		/// This constructor has no control; client size is fixed until AttachViewControl or a zoom
		/// fit supplies one.
		/// </summary>
		public ViewLayout(ProjectData design, WorkbenchDiagnostic diagnostic, WorkbenchSession session, SKSize clientSize, DesignViewMode viewMode)
		{
			Design = design;
			Session = session;
			ViewMode = viewMode;
			Diagnostic = diagnostic;
			this.clientSize = clientSize;
		}

		/// <summary>
		/// Moves the Resize subscription to the new control, adopts its client size and recomputes
		/// margins. Passing null detaches and keeps the last client size.
		/// </summary>
		public void AttachViewControl(IViewCanvas viewControl)
		{
			if (_viewControl == viewControl)
			{
				return;
			}
			if (_viewControl != null)
			{
				_viewControl.Resize -= ViewControl_Resize;
			}
			_viewControl = viewControl;
			if (_viewControl != null)
			{
				clientSize = _viewControl.ClientSize;
				_viewControl.Resize += ViewControl_Resize;
				CalculateOffsets();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Every delegate is removed from each event below, so the layout holds no
				// references to subscribers after disposal. Clearing Session through its setter
				// also unsubscribes from the session's events.
				if (_viewControl != null)
				{
					_viewControl.Resize -= ViewControl_Resize;
				}
				if (this.ZoomChanged != null)
				{
					foreach (EventHandler item in this.ZoomChanged.GetInvocationList().Cast<EventHandler>())
					{
						this.ZoomChanged -= item;
					}
				}

				if (this.SelectedObjectChanged != null)
				{
					foreach (SelectedObjectChangedHandler item in this.SelectedObjectChanged.GetInvocationList().Cast<SelectedObjectChangedHandler>())
					{
						this.SelectedObjectChanged -= item;
					}
				}

				if (this.SelectableObjectChanged != null)
				{
					foreach (SelectableObjectChangedHandler item in this.SelectableObjectChanged.GetInvocationList().Cast<SelectableObjectChangedHandler>())
					{
						this.SelectableObjectChanged -= item;
					}
				}

				if (this.ViewModeChanged != null)
				{
					foreach (ViewModeChangedHandler item in this.ViewModeChanged.GetInvocationList().Cast<ViewModeChangedHandler>())
					{
						this.ViewModeChanged -= item;
					}
				}

				if (this.ViewChanged != null)
				{
					foreach (EventHandler item in this.ViewChanged.GetInvocationList().Cast<EventHandler>())
					{
						this.ViewChanged -= item;
					}
				}

				if (Session != null)
				{
					Session = null;
				}
			}
		}

		public void Paint(SkiaSharp.SKCanvas g, float xratio, float yratio)
		{
			Paint(g, xratio, yratio, null);
		}

		public abstract void Paint(SkiaSharp.SKCanvas g, float xratio, float yratio, IEditingControl editingControl);


		public void PaintZoomBox(SKCanvas g)
		{
			// The box is drawn only when either side exceeds 10, so a click or a very small drag
			// draws nothing. The dash pattern is 4 on, 4 off.
			SKRect zoomBox = RectangleExtensions.FloatFromDiagonal(SelectionBoxStart, SelectionBoxEnd);
			if (zoomBox.Width > 10 || zoomBox.Height > 10)
			{
				using (SKPaint pen = new SKPaint())
				{
					pen.Style = SKPaintStyle.Stroke;
					pen.Color = SKColors.Black;
					pen.PathEffect = SKPathEffect.CreateDash(new float[] { 4, 4 }, 0);
					g.DrawRect(zoomBox, pen);
				}
			}
		}


		/// <summary>
		/// Takes the smaller of the horizontal and vertical fit ratios so the whole drawing fits
		/// inside the minimum margins. Example: a control of 1020x520, margins of 10 and a view of
		/// 1000x250 give hZoom 1000/1000 = 1 and vZoom 500/250 = 2, so the zoom is 1.
		/// </summary>
		public virtual void ZoomToExtents()
		{
			double hZoom, vZoom;
			SkiaSharp.SKSize viewSize = ViewSize;
			SKSize controlSize = SKSize.Empty;
			if (_viewControl != null)
			{
				controlSize = _viewControl.ClientSize;
			}
			else
			{
				controlSize = ClientSize;
			}
			clientSize = controlSize;
			// A zero-sized control leaves the zoom untouched. A non-positive view dimension falls
			// back to a ratio of 1 on that axis.
			if (controlSize.Width == 0 || controlSize.Height == 0)
			{
				return;
			}
			if (viewSize.Width > 0)
			{
				hZoom = (controlSize.Width - MinimumMargin.Right - MinimumMargin.Left) / ViewSize.Width;
			}
			else
			{
				hZoom = 1;
			}
			if (viewSize.Height > 0)
			{
				vZoom = (controlSize.Height - MinimumMargin.Top - MinimumMargin.Bottom) / ViewSize.Height;
			}
			else
			{
				vZoom = 1;
			}
			double zoom;
			if (hZoom < vZoom)
			{
				zoom = hZoom;
			}
			else
			{
				zoom = vZoom;
			}
			Zoom = zoom;
		}

		/// <summary>
		/// Fits the width first. If the resulting height overflows the control, a vertical scroll
		/// bar is assumed and the width is refitted without it. Example: a control of 1020x500,
		/// margins of 10, a view of 1000x800 and a scroll bar width of 20 give a first hZoom of 1.
		/// The height 820 &gt;= 501, so the zoom becomes 980/1000 = 0.98.
		/// </summary>
		public void ZoomToWidth()
		{
			if (_viewControl == null) { return; }
			SkiaSharp.SKSize viewSize = ViewSize;
			SKSize controlSize = SKSize.Empty;
			double hZoom = 1;
			int scrollWidth = 25;
			if (_viewControl != null)
			{
				scrollWidth = _viewControl.ViewControl.ScrollBarWidth;
				controlSize = _viewControl.ClientSize;
			}
			else
			{
				controlSize = ClientSize;
			}
			if (controlSize.Width == 0 || controlSize.Height == 0)
			{
				return;
			}
			if (viewSize.Width > 0.0)
			{
				hZoom = (controlSize.Width - MinimumMargin.Left - MinimumMargin.Right) / ViewSize.Width;
				SKSize adjSize = new SKSize((float)(viewSize.Width * hZoom), (float)(viewSize.Height * hZoom));
				if (adjSize.Height + MinimumMargin.Top + MinimumMargin.Bottom >= controlSize.Height + 1)
				{
					controlSize = new SKSize(controlSize.Width - scrollWidth, controlSize.Height);
					hZoom = (controlSize.Width - MinimumMargin.Left - MinimumMargin.Right) / ViewSize.Width;
				}
			}
			// The narrowed width is stored so that the CalculateOffsets call triggered by Zoom
			// centres the drawing within the area beside the scroll bar.
			clientSize = controlSize;
			Zoom = hZoom;
		}

		public bool AlignTop { get; set; }

		public bool AlignLeft { get; set; }


		/// <summary>
		/// Each axis is handled separately. If the scaled drawing plus the minimum margins fits,
		/// both margins become half of the free space, unless AlignLeft or AlignTop keeps the
		/// minimum margin. Example: a client width of 1000, a scaled width of 600 and margins of 10
		/// give left = right = 200.
		/// </summary>
		private void CalculateOffsets()
		{
			SkiaSharp.SKSize viewSize = AdjustedViewSize;
			double width = viewSize.Width;
			double left = MinimumMargin.Left;
			double right = MinimumMargin.Right;
			if (width + MinimumMargin.Left + MinimumMargin.Right < clientSize.Width)
			{
				if (!AlignLeft)
				{
					right = left = (clientSize.Width - width) / 2;
				}
			}
			double height = viewSize.Height;
			double top = MinimumMargin.Top;
			double bottom = MinimumMargin.Bottom;
			if (height + MinimumMargin.Top + MinimumMargin.Bottom < clientSize.Height)
			{
				if (!AlignTop)
				{
					bottom = top = (clientSize.Height - height) / 2;
				}
			}

			ActualMargin = new Avalonia.Thickness(left, top, right, bottom);
			double offsetX = -ViewOffset.X;
			double offsetY = -ViewOffset.Y;
			// Offset is always the negated ViewOffset, independent of zoom and margins.
			Offset = new SKPoint((float)offsetX, (float)offsetY);
		}

		/// <summary>
		/// The result is relative to the drawing origin in zoomed pixels; it is not divided by
		/// Zoom. Example: a mouse X of 250 with ViewPosition X of 200 gives 50.
		/// </summary>
		public SKPoint GetAdjustedMousePoint(Avalonia.Point mousePoint)
		{
			SKPoint location = ViewPosition;
			return new SKPoint((float)mousePoint.X - location.X, (float)mousePoint.Y - location.Y);
		}

		/// <summary>
		/// The default hit tests find nothing; derived layouts override them.
		/// </summary>
		public virtual bool SetSelectableAtPoint(SKPoint canvasPoint)
		{
			return false;
		}

		public virtual bool SetSelectedAtPoint(SKPoint canvasPoint)
		{
			return false;
		}

		public virtual IItemObject GetAssemblyAtPoint(SKPoint canvasPoint)
		{
			return null;
		}

		/// <summary>
		/// Acts only when this instance is an ImageViewLayout. Each association view in the current
		/// view's overlay recomputes its region against this layout; without a view or overlay
		/// nothing happens.
		/// </summary>
		public void LoadGraphics()
		{
			ImageViewLayout imageLayout = this as ImageViewLayout;
			if (imageLayout != null)
			{
				if (View != null && View.Overlay != null)
				{
					foreach (Association assoc in View.Overlay.Associations)
					{
						foreach (AssociationView assocView in assoc.Views)
						{
							assocView.UpdateRegion(imageLayout);
						}
					}
				}
			}
		}

	}
}
