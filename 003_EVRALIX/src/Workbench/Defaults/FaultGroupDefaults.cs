/*
 * Keeps the fault-group defaults: layout style, default button text and an ordered list of
 * description source definitions, with setters raising UpdateStateChanged on change. When loading
 * through the reader interfaces, InitializeReader empties the list so the constructor's default
 * entry is not mixed with loaded ones. Import and ReadDescriptionSources then fill the list.
 * ReaderPostProcessing restores the default entry if nothing was loaded and renumbers SortOrder by
 * list position. WriteXml renumbers in the same way before writing, so saved sort orders run 0, 1,
 * 2 and so on.
 */
using System;

using System.Collections.Generic;
using EVRALIX.Project.Types;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Text;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Workbench.Defaults
{
	public class FaultGroupDefaults : IXmlReaderPreProcess, IXmlReader, IXmlReaderPostProcessing, IDisposable
	{
		public event EventHandler UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e) {
			if(UpdateStateChanged != null) {
				UpdateStateChanged(this, e);
			}
		}
		#region IDisposable Members

		//Implement IDisposable.
		public void Dispose() {
			Dispose(true);
			// Suppress finalization.
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// When disposing is true, removes every UpdateStateChanged subscriber. Passing false does
		/// nothing.
		/// </summary>
		public void Dispose(Boolean disposing) {
			if(disposing) {
				// Clean up any Event Handlers
				if(UpdateStateChanged != null)
					foreach(EventHandler handler in UpdateStateChanged.GetInvocationList())
						UpdateStateChanged -= handler;
			}
		}
		#endregion
		private GuidedTroubleshootingLayoutStyle _layoutStyle;
		private string _defaultButtonText;
		private bool _updateRequired;

		public FaultGroupDefaults() {
			_layoutStyle = GuidedTroubleshootingLayoutStyle.ClassicWorkbench;
			_defaultButtonText = WinFormStrings.RepairAndRetest;
			DescriptionSources = new List<EVRALIX.Project.Text.DescriptionSourceDefinition>(1) { DescriptionSourceDefinition.DefaultFaultGroupDefinition };
		}

		public GuidedTroubleshootingLayoutStyle LayoutStyle {
			get { return _layoutStyle; }
			set {
				if(_layoutStyle == value)
					return;
				_layoutStyle = value;
				UpdateRequired = true;
			}
		}
		public string DefaultButtonText {
			get { return _defaultButtonText; }
			set {
				if(_defaultButtonText == value)
					return;
				_defaultButtonText = value;
				UpdateRequired = true;
			}
		}
		public List<DescriptionSourceDefinition> DescriptionSources { get; private set; }
		/// <summary>
		/// Every assignment raises UpdateStateChanged, even false. ResetUpdateRequired clears the
		/// flag without raising it.
		/// </summary>
		public bool UpdateRequired {
			get { return _updateRequired; }
			set {
				_updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		public void ResetUpdateRequired() {
			_updateRequired = false;
		}

		/// <summary>
		/// One more than the highest ID, or 0 for an empty list. IDs 0 and 3 give 4, so gaps are
		/// not reused.
		/// </summary>
		public int NextSourceID {
			get {
				int nextID = 0;
				foreach(var ds in DescriptionSources)
					if(ds.ID >= nextID)
						nextID = ds.ID + 1;
				return nextID;
			}
		}

		public void InitializeReader(MlReader reader) {
			DescriptionSources.Clear();
		}

		public bool Import(MlReader reader, string NodeName) {
			if(NodeName.Equals("LayoutStyle")) { _layoutStyle = GuidedTroubleshootingLayoutStyleClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? String.Empty); return true; }
			// Both node names fill the button text, and WriteXml writes it as DefaultPassText.
			if(NodeName.Equals("DefaultButtonText") || NodeName.Equals("DefaultPassText")) { _defaultButtonText = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("DescriptionSources")) { reader.ReadData(ReadDescriptionSources, NodeName, "DescriptionSources Read Error."); return true; }
			return false;
		}

		/// <summary>
		/// A definition that reads as null is skipped, yet the node still counts as handled.
		/// </summary>
		public bool ReadDescriptionSources(MlReader reader, string NodeName) {
			if(NodeName.Equals("DescriptionSourceDefinition")) {
				var ds = reader.ReadClassData<DescriptionSourceDefinition>(NodeName);
				if(ds != null)
					DescriptionSources.Add(ds);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Renumbering by position keeps the file order while giving sort orders without gaps.
		/// </summary>
		public void ReaderPostProcessing(MlReader reader) {
			if(DescriptionSources.Count == 0) {
				DescriptionSources.Add(DescriptionSourceDefinition.DefaultFaultGroupDefinition);
			}
			for(int x = 0; x < DescriptionSources.Count; ++x)
				DescriptionSources[x].SortOrder = x;
			SortDescriptionSources();
		}

		public void WriteXml(XmlWriter writer) {
			// Sorting first puts the entries in their current SortOrder order, so renumbering
			// keeps that order and closes any gaps.
			SortDescriptionSources();
			for(int x = 0; x < DescriptionSources.Count; ++x)
				DescriptionSources[x].SortOrder = x;
			SortDescriptionSources();
			writer.WriteStartElement("FaultGroupDefaults");
			writer.WriteElementString("LayoutStyle", _layoutStyle.ToXmlString());
			writer.WriteElementString("DefaultPassText", _defaultButtonText);
			WriteDescriptionSourcesXml(writer);
			writer.WriteEndElement();
		}

		public void WriteDescriptionSourcesXml(XmlWriter writer) {
			writer.WriteStartElement("DescriptionSources");
			foreach(var dsd in DescriptionSources) 
				dsd.WriteXml(writer);
			writer.WriteEndElement();
		}

		public void SortDescriptionSources() {
			DescriptionSources.Sort(DescriptionSourceDefinition.CompareBySortOrder);
		}
	}
}
