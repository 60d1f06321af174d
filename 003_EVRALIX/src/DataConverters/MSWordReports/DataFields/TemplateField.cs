using System;
using System.Collections.Generic;
using EVRALIX.DataConverters.MSWordReports.Enums;
using EVRALIX.Project;
using System.Xml;
using EVRALIX.Xml;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Design;
using EVRALIX.Project.Maintenance;
using System.Diagnostics;
using System.IO;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
	/// <summary>
	/// Specialized TRD filing.
	/// </summary>
	public class TemplateField : DataField
	{
		/// <summary>
		/// Gets the <see cref="DataFieldSource"/> for this DataField.
		/// </summary>
		public override DataFieldSource Source { get { return DataFieldSource.TemplateField; } }

		private string _filename;

		/// <summary>
		/// Gets or sets the Filename of the TRD file to process
		/// or use.
		/// </summary>
		/// <value>The Filename must be an existing TRD file.</value>
		public string Filename
		{
			get { return _filename; }
			set
			{
				if (_filename == value)
					return;

				_filename = value;
				UpdateRequired = true;
			}
		}

		private TemplateType _templateType;

		/// <summary>
		/// Gets or sets the <see cref="TemplateType"/> of file that gathered this
		/// TemplateField.
		/// </summary>
		public TemplateType TemplateType
		{
			get { return _templateType; }
			set
			{
				if (_templateType == value)
					return;

				_templateType = value;
				UpdateRequired = true;
			}
		}

		private DataSelection _dataSelection = DataSelection.SelectedParentItem;

		/// <summary>
		/// Gets or sets the DataSelection to use.
		/// </summary>
		public DataSelection DataSelection
		{
			get { return _dataSelection; }
			set
			{
				if (_dataSelection == value)
					return;

				_dataSelection = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TemplateField"/> class.
		/// </summary>
		public TemplateField() : base()
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TemplateField"/> class.
		/// </summary>
		/// <param name="field"><see cref="TemplateField"/> object from which to load values.</param>
		public TemplateField(TemplateField field) : base(field)
		{
			// DataSelection is not copied; a clone always starts at SelectedParentItem.
			this._filename = field._filename;
			this._templateType = field._templateType;
			this._dataSelection = DataSelection.SelectedParentItem;

			// Child fields are cloned one by one so the copy owns its own field objects.
			foreach (var item in field.Fields)
				this.Fields.Add(item.Clone());

			// The copy is detached from the source's parent.
			Parent = null;
		}

		/// <summary>
		/// Imports data using the specified XmlReader
		/// </summary>
		/// <param name="reader">The XmlReader that specifies the XML value</param>
		/// <param name="NodeName">The name of the node being examined</param>
		/// <returns>
		/// true if the data was imported; false is not
		/// </returns>
		public override bool Import(MlReader reader, string NodeName)
		{
			// let base try first in case something is moved to it
			if (base.Import(reader, NodeName))
				return true;

			if (NodeName.Equals("Filename"))
				_filename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			else if (NodeName.Equals("TemplateType"))
			{
				// An unparsable value leaves the current type unchanged, and going through the
				// setter sets UpdateRequired during import.
				if (TemplateTypeClass.TryParse(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out TemplateType value))
					TemplateType = value;
			}
			else if (NodeName.Equals("DataSelection"))
			{
				if (DataSelectionClass.TryParse(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out DataSelection value))
					DataSelection = value;
			}
			else if(NodeName.Equals("Fields"))
				reader.ReadObjectData(this.Fields, NodeName);
			else
				return false;

			// if we are here, then it is handled (otherwsise it have been passed to the base object).
			return true;
		}

		/// <summary>
		/// Writes the Filename, TemplateType, DataSelection and Fields elements after the base elements.
		/// </summary>
		protected override void WriteXmlElements(XmlWriter writer)
		{
			base.WriteXmlElements(writer);

			writer.WriteElementString("Filename", _filename);
			writer.WriteElementString("TemplateType", TemplateTypeClass.ToXmlString(_templateType));
			writer.WriteElementString("DataSelection", _dataSelection.ToString());
			Fields.WriteXml(writer);
		}
		/// <summary>
		/// Without a Diagnostic and its Design nothing is filled; this method always returns false.
		/// </summary>
		public override bool FillValue(DataFieldRange documentRange)
		{
			if (Diagnostic == null)
			{
				Debug.WriteLine("Diagnostic object is NOT defined");
				return false;
			}

			if (Diagnostic.Design == null)
			{
				Debug.WriteLine("Design object is NOT defined");
				return false;
			}

			object? templateObject = Parent?.TemplateObject;

			switch (TemplateType)
			{
				case TemplateType.ItemTemplate:
					switch (DataSelection)
					{
						case DataSelection.AllParentItems:
							if(templateObject is ProjectData
								|| templateObject is FaultGroup
								|| templateObject is RepairItem)
							{
							}
							break;
						case DataSelection.SelectedParentItem:
							if(TemplateObject is Item item)
                            {
							}
							break;
					}
					break;
				case TemplateType.DetectionStepsTemplate:
					switch (DataSelection)
					{
						case DataSelection.AllParentItems:
							break;
						case DataSelection.ParentItemByCategory:
							break;
						case DataSelection.SelectedParentItem:
							break;
					}
					break;
				case TemplateType.IsolationStepsTemplate:
					// A parent object that is not an AbstractStep gives null, and then the step
					// list stays empty.
					var step = Parent?.TemplateObject as AbstractStep;

					List<AbstractStep> stepList = new List<AbstractStep>();
					// Steps are collected depth first: each fail branch with its descendants, then
					// the pass step and its descendants.
					AddChildSteps(stepList, step);
					foreach(var childStep in stepList)
                    {
						// TemplateObject is overwritten for each step and keeps the last step
						// afterwards.
						this.TemplateObject = childStep;
						FillDataForSelectionItem(documentRange);
                    }
					break;
			}

			return false;
		}

        /// <summary>
        /// The recursion has no cycle check, so a step graph that loops back never ends and
        /// overflows the stack.
        /// </summary>
        private static void AddChildSteps(List<AbstractStep> steps, AbstractStep? step)
        {
			if (step == null || steps == null)
				return;
			var parallelStep = step.NextPassStep;
			foreach(var childStep in step.NextFailSteps)
            {
				steps.Add(childStep);
				AddChildSteps(steps, childStep);
            }
			if(parallelStep != null)
            {
				steps.Add(parallelStep);
				AddChildSteps(steps, parallelStep);
			}
		}

        private void FillDataForSelectionItem(DataFieldRange documentRange)
        {
			if (documentRange == null || this.Diagnostic == null || this.Diagnostic.Design == null)
				return;

			// A template file that does not exist is skipped without error.
			if (File.Exists(Filename) == false)
				return;
		}

        public override DataField Clone()
        {
            return new TemplateField(this);
        }
    }
}
