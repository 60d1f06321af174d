using System.Text;
using System.Xml;
using SkiaSharp;
using EVRALIX.Xml;
using EVRALIX.Project.Design;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Types;
using EVRALIX.Utility;


namespace EVRALIX.Project.Overlays
{
	/// <summary>
	/// The Association object is a collection of views presented on the Overlay.
	/// </summary>
	/// <remarks>
	/// 	<para>The Association serves as a collection of views and associated data items.  Each
	/// view has a collection of vectors that present the user interface of the
	/// Association.</para>
	/// 	<para>View the source code for this object to get a better understanding of how
	/// to develop an Overlay to support new objects.  Note that the IReferenceObject
	/// interface is supported allowing the Association to reference Items and Assemblies;
	/// as well as ItemObjects and Aspects.</para>
	/// </remarks>
	/// <include file='maindoc.xml' path='Documentation/ClassInfoComments/Class[@name="Association"]/*'/>
	public sealed class Association: IXmlReader, IXmlWrite, IDisposable
	{
		private int groupID;
		private bool updateRequired;

		public event EventHandler? UpdateStateChanged;

		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}

		public string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					name = value;
					UpdateRequired = true;
				}
			}
		}

		private string name = "<Unknown>";

		public int GroupID
		{
			get { return groupID; }
			set
			{
				if (groupID != value)
				{
					groupID = value;
					UpdateRequired = true;
				}
			}
		}

		public ItemReferenceCollection References {get;private set;} = new ItemReferenceCollection();

		// Containes a collection of Views
		public List<AssociationView> Views {get;private set;} = new List<AssociationView>();

		private SKColor fillColor = SKColors.Transparent;
		public SKColor FillColor {
			get => fillColor;
			set => fillColor = value;
		}

		public SKColor OutlineColor { get;set;} = SKColors.Black;

		public bool DrawOutline {get;set;}

		public ObjectStatus ObjectStatus {get;set;} = ObjectStatus.Unknown;

		public bool UpdateRequired
		{
			get { return updateRequired; }
			set
			{
				// The event fires on every assignment, including false and an unchanged value.
				// Only ResetUpdateRequired clears the flag without raising it.
				updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Clears the flag on this association, its views and its references without raising
		/// UpdateStateChanged.
		/// </summary>
		public void ResetUpdateRequired()
		{
			updateRequired = false;
			for (int i = Views.Count, j = 0; j < i; j++)
				Views[j].ResetUpdateRequired();

			References.ResetUpdateRequired();
		}


		#region ================== Constructor / Destructor

		public Association()
		{

		}

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing && UpdateStateChanged != null)
                foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    UpdateStateChanged -= d;
        }

        #endregion

		#endregion

        #region ================== Instance Methods

        /// <summary>
        /// Retrieve the editable element that the given point resides on.
        /// </summary>
        /// <param name="mp">The mouse position.</param>
        /// <param name="layout">The layout describing how the data is positioned.</param>
        /// <returns>An Element or null.</returns>
        public VectorElements.AbstractVectorElement? GetEditableElement(SKPointI mp, ImageViewLayout layout)
		{
			// Views are searched in list order, so the first view that reports an element wins.
			VectorElements.AbstractVectorElement? element;

			foreach (AssociationView view in Views)
			{
				element = view.GetEditableElement(mp, layout);

				// If the element was found then we are finished.
				if (element != null)
					return element;
			}

			// Nothing found so return null.
			return null;
		}


		/// <summary>
		/// The Paint method is used to paint a View of the Overlay.
		/// </summary>
		/// <param name="layout">The ImageViewLayout to paint the Association.</param>
		public void Paint(ImageViewLayout layout)
		{
			layout.FillColor = FillColor;
			layout.DrawOutline = DrawOutline;

			bool useUsages = true;
			List<UsageStruct> usages;
			if (layout != null)
				usages = layout.Usages;
			else
			{
				useUsages = false;
				usages = new List<UsageStruct>();
			}

			// Only Paint when there is a DrawFillColor or Outline
			if (FillColor != SKColors.Transparent || DrawOutline)
				for (int count = Views.Count, i = 0; i < count; i++)
					if (!useUsages || Views[i].HasUsage(usages))
						Views[i].Paint(layout);
		}

		/// <summary>
		/// The PaintSelected method is used to paint a View of the Overlay as selected.
		/// </summary>
		/// <param name="layout">The ImageViewLayout to paint the Association.</param>
		/// <param name="isGroup">Describes whether the Grouped Association is selected.</param>
		public void PaintSelected(ImageViewLayout layout, bool isGroup)
		{
			List<UsageStruct> usages;
			bool useUsages = true;
			ImageViewLayout? _layout;
			if (layout != null)
			{
				_layout = layout;
				usages = _layout.Usages;
			}
			else
			{
				useUsages = false;
				usages = new List<UsageStruct>();
			}

			// Painted is cleared before a matching view repaints. The fill type depends on whether
			// a group is selected and whether the referenced object is an assembly.
			for (int i = Views.Count; --i >= 0;)
				if (!useUsages || Views[i].HasUsage(usages))
				{
					Views[i].Painted = false;

					for (int j = References.Count; --j >= 0;)
						if (References[j].ReferenceObject != null)
						{
							IReferenceObject ro = References[j].ReferenceObject!;
							bool isAssembly = false;
							if (ro is IItemObject itemObject)
								isAssembly = itemObject.IsAssembly;

							if (isGroup)
								Views[i].PaintSelected(layout, SelectionFillType.GroupItems);
							else
								Views[i].PaintSelected(layout, isAssembly ? SelectionFillType.Assembly : SelectionFillType.Component);
						}
				}
		}

        /// <summary>
        /// The PaintEditingSelected method is used to paint a View of the Overlay as selected while editing.
        /// </summary>
        /// <param name="layout">The ImageViewLayout to paint the Association.</param>
        public void PaintEditingSelected(ImageViewLayout layout)
		{
			for (int i = Views.Count; --i >= 0; )
				Views[i].PaintEditingSelected(layout);
		}

        /// <summary>
        /// The PaintEditingSelectable method is used to paint a View of the Overlay as selectable while editing.
        /// </summary>
        /// <param name="layout">The ImageViewLayout to paint the Association.</param>
        public void PaintEditingSelectable(ImageViewLayout layout)
        {
            for (int i = Views.Count; --i >= 0; )
                Views[i].PaintEditingSelectable(layout);
        }

        /// <summary>
        /// The PaintSelectable method is used to paint a View of the Overlay.
        /// </summary>
        /// <param name="layout">The ImageViewLayout to paint the Association.</param>
        public void PaintSelectable(ImageViewLayout layout)
		{
            ImageViewLayout? _layout;
            if (layout == null)
                return;
            else
                _layout = layout;

            // Only views whose usage is active in the layout are painted as selectable, and a
            // temporary tooltip listing the referenced names follows.
            List<UsageStruct> usages = _layout.Usages;

			// Only PaintSelectable when the Association matches the Usage
			for (int i = Views.Count; --i >= 0; )
				if (Views[i].HasUsage(usages))
				{
					Views[i].Painted = false;

					for (int j = References.Count; --j >= 0;)
						if (References[j].ReferenceObject != null)
							Views[i].PaintSelectable(_layout, References[j].ReferenceObject?.IsAssembly?? false);
				}

			// Show Text for the association
			PaintToolTip(layout, true);
		}

		private void PaintToolTip(ImageViewLayout layout, bool tempTip)
		{
			List<string> names = new List<string>(References.Count);

			StringBuilder builder = new StringBuilder();
			string type = string.Empty;
			int itemCount = 0;
			int aspects = 0;

			for (int j = 0; j < References.Count; j++)
			{
				IReferenceObject? ro = References[j].ReferenceObject;
				if (ro != null)
				{
					if (ro is Item || ro is ItemObject)
						itemCount++;
					if (ro is ItemAspect)
						aspects++;
					names.Add(ro.Name);
				}
			}
			// Items win over aspects when naming the type, so a mix of one item and two aspects is
			// labelled "Item". With no resolved references the type stays empty.
			if (itemCount == 1)
				type = "Item";
			else if (itemCount > 1)
				type = "Items";
			else if (aspects == 1)
				type = "Aspect";
			else if (aspects > 1)
				type = "Aspects";

			// Names are sorted with StringUtil.PartialCompare and joined one per line with CRLF.
			names.Sort(StringUtil.PartialCompare);

			for (int j = 0; j < names.Count; j++)
			{
				if (builder.Length > 0)
					builder.Append("\r\n");
				builder.Append(names[j]);
			}

			// The tooltip is anchored at the centre of the first view, so Views must hold at least
			// one view here. For example, bounds (10,20,50,60) with ViewPosition (100,0) give the
			// point (130,40).
			SKRect kr = Views[0].Bounds;
			SKPointI p = new SKPointI((int)(kr.Left+kr.Width/2+layout.ViewPosition.X), (int)(kr.Top+kr.Height/2+layout.ViewPosition.Y));

			layout.ViewControl?.ShowToolTip(builder.ToString(), type, p.X, p.Y, tempTip);
		}


        /// <summary>
        /// Determine whether there is an editable element located at the given point.
        /// </summary>
        /// <param name="point">The point to apply to associations.</param>
        /// <returns>True when a point exists in an editable element.</returns>
        public bool IsSelectablePoint(ref SKPointI point, Rotation rotation, SKPointI offset)
		{
			for (int i = Views.Count; --i >= 0;)
			{
				for (int j = References.Count; --j >= 0;)
					if (Views[i].IsSelectablePoint(ref point, rotation, offset))
						return true;
			}

			return false;
		}

        public override string ToString()
		{
			return String.Format("Overlay Association: {0} Views for {1} Items", Views.Count, References.Count);
		}

		/// <summary>
		/// A point only counts for views whose usage is among the active usages. The overload below
		/// ignores usages.
		/// </summary>
		public bool ContainsPoint(SKPointI p, List<UsageStruct> activeUsages, ImageViewLayout layout)
		{
			for (int i = Views.Count; --i >= 0;)
				if (Views[i].HasUsage(activeUsages) && Views[i].RegionContains(layout, p))
					return true;

			return false;
		}

		public bool ContainsPoint(SKPointI p, ImageViewLayout layout)
		{
			for (int i = Views.Count; --i >= 0;)
				if (Views[i].RegionContains(layout, p))
					return true;

			return false;
		}

		#endregion

		#region -------------------- Xml Reader Interface

		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
            // Name and GroupID are written to their fields so that loading does not raise
            // UpdateRequired. Views still go through AddView so their change events reach this
            // association.
            if (NodeName.Equals("Name"))
                name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("GroupID"))
                groupID = reader.ReadIntNodeValue(NodeName);

            else if (NodeName.Equals("ItemReference"))
                References.Add(reader.ReadClassData<ItemReference>(NodeName));
            else if (NodeName.Equals("ItemAspectReference"))
                References.Add(reader.ReadClassData<ItemAspectReference>(NodeName));

            else if (NodeName.Equals("View"))
                AddView(reader.ReadClassData<AssociationView>(NodeName), false);
			else return false;

            return true;
        }

        #endregion

		#region -------------------- Xml Write Interface

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Association");

			writer.WriteElementString("Name", name);
			writer.WriteElementString("GroupID", groupID.ToString());

			// References are written before views. The reader matches them by node name, so the
			// order is not needed when loading.
			int count = References.Count;
			for (int i = 0; i < count; i++)
				References[i].WriteXml(writer);

			count = Views.Count;
			for (int i = 0; i < count; i++)
				Views[i].WriteXml(writer);

			writer.WriteEndElement();
		}
		#endregion

        #region ================== Instance Clone Methods

        // Create a copy of this object that contain all of the same item references.
        // Used to populate an association listing.
        public Association Clone()
		{
			Association association = new Association();
			association.Name = Name;
			// The copy starts ungrouped. The field is set directly so no update is signalled for
			// it.
			association.groupID = 0;
			association.ObjectStatus = ObjectStatus;
			association.OutlineColor = OutlineColor;
			association.FillColor = FillColor;

			// References and views are cloned one by one, so unlike MakeViewCopy the copy does not
			// share them with this association.
			foreach (Design.ItemReference reference in References)
				association.AddReference(reference.Clone(), false);

			foreach (AssociationView view in Views)
				association.AddView(view.Clone(), false);

			return association;
		}


		// Create a copy of this object that can be used as a readonly reference.
		public Association MakeViewCopy()
        {
			// The copy shares the same References and Views list instances as this association, so
			// adding or removing on either one is seen by both. Only the copied fields are
			// separate.
			return new Association()
			{
				Name = Name,
				groupID = 0,
				ObjectStatus = ObjectStatus,
				OutlineColor = OutlineColor,
				FillColor = FillColor,
				References = References,
				Views = Views
			};
		}

        #endregion

        #region ============ Instance References Methods

        /// <summary>
        /// Callers pass false while building a copy so no update is signalled. Removal always
        /// signals instead.
        /// </summary>
        public void AddReference(Design.ItemReference reference, bool notify)
		{
			References.Add(reference);

			if (notify)
				UpdateRequired = true;
		}

		public void RemoveReference(Design.ItemReference reference)
		{
			References.Remove(reference);

			// Always notify a remove as at least 1 reference is required
			UpdateRequired = true;
		}

		public bool ClearUnassociatedReferences()
		{
			bool removedAReference = false;
			// The loop walks backwards so RemoveAt does not shift entries that are still to be
			// checked. Once the last reference is gone, the name is prefixed, which raises
			// UpdateRequired through the Name setter.
			for (int i = References.Count; --i >= 0;)
			{
				if (References[i].ReferenceObject == null)
				{
					removedAReference = true;
					References.RemoveAt(i);

					if (References.Count == 0)
					{
						Name = "<Broken Reference>:" + Name;
						break;
					}
				}
			}
			return removedAReference;
		}

		#endregion ==================

		public void AddView(AssociationView view, bool notify)
		{
			// Subscribing lets any change inside the view bubble up as UpdateRequired on this
			// association.
			view.UpdateStateChanged += View_UpdateStateChanged;
			Views.Add(view);

			if (notify)
				UpdateRequired = true;
		}

		private void View_UpdateStateChanged(object? sender, EventArgs e)
		{
			UpdateRequired = true;
		}

		public void RemoveView(AssociationView view)
		{
			// The handler is detached before removal so a removed view can no longer mark this
			// association as changed.
			view.UpdateStateChanged -= View_UpdateStateChanged;

			Views.Remove(view);

			// Always notify a remove as at least 1 view is required
			UpdateRequired = true;
		}

		/// <summary>
		/// Find the AssociationView that has a specific OverlayVector
		/// </summary>
		/// <param name="vector">An OverlayVector.</param>
		/// <returns>An AssociationView in the Association that has the Vector as a member.</returns>
		public AssociationView? FindViewForVector(OverlayVector vector)
		{
			for (int j = Views.Count; --j >= 0;)
			{
				AssociationView view = Views[j];

				for (int i = view.Vectors.Count; --i >= 0; )
					if (view.Vectors[i] == vector)
						return view;
			}
			return null;
		}

		internal void Scale(float xscale, float yscale)
		{
			for (int i = Views.Count; --i >= 0;)
				Views[i].Scale(xscale, yscale);
		}


        #region ===================== EVRALIX Overlay API Methods

        public bool Contains(IReferenceObject referenceObject)
        {
            if (referenceObject is ItemObject itemObject)
            {
				// An ItemObject is keyed by packing its own ID into the high 32 bits and its
				// parent item's ID into the low 32 bits. For example, parent 5 and item object 3
				// give (3 << 32) | 5 = 12884901893. With no parent item, the low half is 0.
				ulong parentItemEID = (ulong)(itemObject.ParentItem?.eXpressID ?? 0);
				ulong itemObjectEID = (ulong)itemObject.eXpressID;
				ulong eidvalue = parentItemEID | (itemObjectEID << 32);

				return References.Contains(eidvalue);
			}
			else if (referenceObject is Item item)
				return References.Contains((ulong)item.eXpressID);
			else
				return References.Contains(Convert.ToUInt64(referenceObject.ID));
		}


		/// <summary>
		/// This checks the status item IDs held by the reference collection, not the packed keys
		/// used by the overload above.
		/// </summary>
		public bool Contains(int itemID)
        {
			return References.StatusItemIDs.Contains(itemID);
        }

		#endregion

		public void Invalidate()
		{
			foreach (AssociationView view in Views)
				view.Invalidate();
		}

		public bool IsEditing
		{
			get
			{
				foreach (AssociationView view in Views)
					if (view.IsEditing)
						return true;

				return false;
			}
		}

		public bool IsEditingOrCreating
		{
			get
			{
				foreach (AssociationView view in Views)
					if (view.IsEditingOrCreating)
						return true;

				return false;
			}
		}


		/// <summary>
		/// Reload the Design Associations that correspond to this view.
		/// </summary>
		/// <remarks>
		/// An Association is located by ReferenceID and HierarchicalID.
		/// </remarks>
		public void SetDesignReferences(ProjectData design, ItemAspectCollection itemAspects, int hierID)
		{
			References.SetDesignReferences(design, itemAspects, hierID);
		}


		public void Drag(float x, float y, ImageViewLayout viewLayout)
        {
			foreach (AssociationView view in Views)
				view.Drag(x, y, viewLayout);
        }


		/// <summary>
		/// Retrieve the bounds of this Association in Solidworks coordinates.
		/// </summary>
		/// <remarks>
		/// Applied when Dragging the Association to detect boundary extremities.
		/// </remarks>
		public SKRect GetBounds()
		{
			// The extremes start inverted, so the first view's bounds replace them. With no views
			// they are never replaced and an empty rectangle of zeros is returned.
			float left = float.MaxValue;
			float right = float.MinValue;
			float top = float.MaxValue;
			float bottom = float.MinValue;

			foreach (AssociationView view in Views)
			{
				SKRect kr = view.GetBounds();
				if (kr.Left < left)
					left = kr.Left;
				if (kr.Right > right)
					right = kr.Right;
				if (kr.Top < top)
					top = kr.Top;
				if (kr.Bottom > bottom)
					bottom = kr.Bottom;
			}

			if (left == float.MaxValue || right == float.MinValue || top == float.MaxValue || bottom == float.MinValue)
				return new SKRect();

			return new SKRect(left, top, right, bottom);
		}
	}
}
