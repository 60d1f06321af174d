/*
 * Models a fault group: the repair item IDs and root function and failure mode IDs taken from a
 * diagnostic step's maintenance procedure, plus its name, description sources, maintenance type,
 * messages and retest settings. Most getters return values from RepairItemGroup while
 * UseRepairItemSettings is on and that group is not null, and fall back to the local fields
 * otherwise. Setters that change state set UpdateRequired, which raises UpdateStateChanged;
 * ResetUpdateRequired clears the flag without raising it. The group is saved as XML through Import
 * and WriteXml, and in a binary embedded format whose write order must match ReadEmbeddedFormat's
 * read order and which requires a WorkbenchDiagnostic context. Additive hash codes, Equals and
 * IsRootEquivalentTo let groups be compared by their ID lists.
 */
using System;
using System.Xml;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;
using EVRALIX.Xml;
using EVRALIX.Collections;
using EVRALIX.Utility;
using EVRALIX.Serialization;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Design;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Text;
using EVRALIX.Project.Types;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Tests;
using EVRALIX.Project;
using EVRALIX.Project.Info;
using EVRALIX.Views;
using EVRALIX.Workbench;
using EVRALIX.Workbench.Defaults;
using EVRALIX.Workbench.PopupMessages;

namespace EVRALIX.Project.Maintenance
{
	public partial class FaultGroup : IDescriptionSourceObject,
									  IScriptedObject, IInfoObject, IXmlReader, IID, IDisposable, INameChanged, IMessagingObject, IDSIEmbeddedSerializer
	{
		#region Events
		public event EventHandler DefaultNameStatusChanged;
		protected void OnDefaultNameStatusChanged()
		{
			if (DefaultNameStatusChanged != null)
				DefaultNameStatusChanged(this, EventArgs.Empty);
		}

		public event EventHandler NameChanged;
		protected void OnNameChanged()
		{
			if (NameChanged != null)
				NameChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Fields
		/// <summary>
		/// Starts true, so the Name, DefaultName, ButtonText, DescriptionSources, MaintenanceType,
		/// Messages, RetestBehavior and FaultGroupBehavior getters return the RepairItemGroup's
		/// values whenever RepairItemGroup is not null; the local fields below act only as
		/// fallbacks.
		/// </summary>
		private bool _useRepairItemSettings = true;
		private string _name = "";
		private string description = "";
		/// <summary>
		/// While true, the Name getter builds its text with GetDefaultName (when not deferring)
		/// instead of returning _name, and WriteXml stores the literal "Default" in place of a
		/// name.
		/// </summary>
		private bool _defaultName = true;
		private MainType maintenanceType = MainType.Replace;
		private int _screenLayoutID = -1;
		private string _buttonText = WinFormStrings.RestartText;

		private RetestBehavior _retestBehavior = RetestBehavior.ResetAllTests;
		private FaultGroupBehavior _faultGroupBehavior = FaultGroupBehavior.RetestOnly;

		private readonly DescriptionSourceCollection _descriptionSources = new DescriptionSourceCollection();
		private readonly SortedIntList _messages = new SortedIntList();

		/// <summary>
		/// itemHashCode is set only by CalculateItemHashCode; _faultGroupHashCode by
		/// CalculateFaultGroupHashCode or the FaultGroupHashCode XML node; _repairItemsHashCode by
		/// CalculateFaultGroupHashCode or the RepairItemsHashCode setter.
		/// </summary>
		private int itemHashCode;
		private int _faultGroupHashCode;
		private int _repairItemsHashCode;
		/// <summary>
		/// Holds the summed IsolatedFailProb of the assigned procedure's actions while
		/// WriteEmbeddedFormat runs; it is reset to 0 first and written after the root ID lists.
		/// </summary>
		private double _isolatedProbability;

		#endregion

		#region Properties
		public bool UseRepairItemSettings
		{
			get { return _useRepairItemSettings; }
			set
			{
				// Flipping the flag switches every deferring getter between the repair item group
				// and the local fields, so a real change marks the group for update.
				if (_useRepairItemSettings == value)
					return;

				_useRepairItemSettings = value;
			
				UpdateRequired = true;
			}
		}

		public int ID { get; set; }

		public string Name
		{
			get
			{
				// Resolution order is the repair item group's name, then the generated default
				// name, then the stored _name, so _name is returned only when not deferring and
				// _defaultName is false.
				if(_useRepairItemSettings && RepairItemGroup != null )
					return RepairItemGroup.Name;
				if(_defaultName)
					return GetDefaultName();
				return _name;
			}
			set
			{
				// The comparison is against the stored _name, not the value the getter returns;
				// any different value, even an empty string, turns off the default name, raises
				// NameChanged and marks the group for update.
				if ( _name == value)
					return;

				_name = value;
				_defaultName = false;
				OnNameChanged();
				UpdateRequired = true;
			}
		}

		public string Description
		{
			get { return description; }
			set
			{
				if (description == value)
					return;

				description = value;
			}
		}

		public bool DefaultName
		{
			get
			{
				if(_useRepairItemSettings && RepairItemGroup != null)
					return RepairItemGroup.DefaultName;

				return _defaultName;
			}
			set
			{
				// Turning the default on discards the custom name: after DefaultName = true then
				// DefaultName = false, a non-deferring Name returns an empty string until a new
				// name is assigned.
				if (_defaultName == value)
					return;

				_defaultName = value;
				if (_defaultName)
					_name = string.Empty;
				UpdateRequired = true;
			}
		}

		public string ButtonText
		{
			get
			{
				// Unlike the other deferring getters, this one checks the flag and the group in
				// two nested ifs, but the outcome is the same.
				if(_useRepairItemSettings)
					if( RepairItemGroup != null)
						return RepairItemGroup.ButtonText;
				return _buttonText;
			}
			set
			{
				if (_buttonText == value)
					return;

				_buttonText = value;
				UpdateRequired = true;
			}
		}

		public bool HasLocations
		{
			get { return Locations.HasLocations; }
		}

		public DescriptionSourceCollection DescriptionSources
		{
			get
			{
				if(_useRepairItemSettings && RepairItemGroup != null)
					return RepairItemGroup.DescriptionSources;
				return _descriptionSources;
			}
		}

		public DescriptionSource DescriptionSource
		{
			// A single source is used whatever its IsDefault flag; otherwise the first default one
			// is used. With none, a new DescriptionSource parented to this group is built on every
			// call and is not stored in the collection.
			get
			{
				if (DescriptionSources.Count == 1)
					return DescriptionSources[0];
				foreach (DescriptionSource ds in DescriptionSources)
				{
					if (ds.IsDefault)
						return ds;
				}

				return new DescriptionSource(null, this);
			}
		}

		public MainType MaintenanceType
		{
			get
			{
				if(_useRepairItemSettings && RepairItemGroup != null)
					return RepairItemGroup.MaintenanceType;
				return maintenanceType;
			}
			set
			{
				if (maintenanceType == value)
					return;

				maintenanceType = value;
				UpdateRequired = true;
			}
		}

		public int ScreenLayoutID
		{
			get { return _screenLayoutID; }
			set
			{
				if (_screenLayoutID == value)
					return;

				_screenLayoutID = value;
				UpdateRequired = true;
			}
		}

		public SortedIntList Messages
		{
			get
			{
				if(_useRepairItemSettings && RepairItemGroup != null)
					return RepairItemGroup.Messages;
				return _messages;
			}
		}

		public RetestBehavior RetestBehavior
		{
			get
			{
				if(_useRepairItemSettings && RepairItemGroup != null)
					return RepairItemGroup.RetestBehavior;
				return _retestBehavior;
			}
			set
			{
				if( _retestBehavior == value)
					return;

				_retestBehavior = value;
				UpdateRequired = true;
			}
		}

		public FaultGroupBehavior FaultGroupBehavior
		{
			get
			{
				if(_useRepairItemSettings && RepairItemGroup != null)
					return RepairItemGroup.FaultGroupBehavior;
				return _faultGroupBehavior;
			}
			set 
			{
				if(_faultGroupBehavior == value)
					return;

				_faultGroupBehavior = value;
				UpdateRequired = true;
			}
		}

		public WorkbenchDiagnostic Diagnostic
		{
			get
			{
				return diagnostic;
			}
			// Design follows the diagnostic and becomes null when the diagnostic is null.
			set
			{
				diagnostic = value;
				Design = diagnostic?.Design;
			}
		}

		public ProjectData Design { get; set; }

		public bool FoundFaultGroup { get; set; }

		public int ExecutionID
		{
			// The ID comes from the first location's step execution; a group with no locations
			// reports 0, which LoadDefaultDescription then uses for its procedure lookup.
			get
			{
				if (!Locations.HasLocations)
					return 0;
				return Locations[0].DiagnosticStep.Execution.ID;
			}
		}
		#endregion

		
	}

	public partial class FaultGroup
	{
		/// <summary>
		/// Selects the ordering used by FaultGroupDescriptionFromItemList.
		/// </summary>
		public enum ItemListSortBy
		{
			Name,
			Probability
		}
	}
	
	public partial class FaultGroup
	{
		public SortedIntList RepairItems { get; set; } = new SortedIntList();

		public SortedIntList RootFunction_IDs { get; set; } = new SortedIntList();
		public SortedIntList RootFailureMode_IDs { get; set; } = new SortedIntList();
		/// <summary>
		/// Backing field for UpdateRequired; ResetUpdateRequired writes it directly so that no
		/// UpdateStateChanged event fires.
		/// </summary>
		private bool updateRequired;

		/// <summary>
		/// Object to carry scripts to run before and after
		/// object test application and evaluation.
		/// </summary>
		public ScriptedObjectObjectScriptCollection Scripts { get; private set; } = new ScriptedObjectObjectScriptCollection();
		
		/// <summary>
		/// Every assignment raises UpdateStateChanged, even when the new value equals the old one.
		/// </summary>
		public bool UpdateRequired
		{
			get { return updateRequired; }
			set
			{
				updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Also clears the flag on whichever DescriptionSources collection is active, which may be
		/// the repair item group's.
		/// </summary>
		public void ResetUpdateRequired()
		{
			updateRequired = false;
			DescriptionSources.ResetUpdateRequired();
		}

		/// <summary>
		/// Filled by ReadEmbeddedFormat; when set, WriteEmbeddedMaintenanceActionCollection writes
		/// its actions instead of actions built from RepairItems.
		/// </summary>
		public MaintenanceProcedure AssignedMaintenanceProcedure { get; set; }
	}

	public partial class FaultGroup
	{
		public event EventHandler UpdateStateChanged;

		private void OnUpdateStateChanged(EventArgs e)
		{
			if (UpdateStateChanged != null)
				UpdateStateChanged(this, e);
		}
	}

	public partial class FaultGroup
	{
		private WorkbenchDiagnostic diagnostic;

		/// <summary>
		/// Starts as a new instance, so deferring getters use it from the start unless it is set to
		/// null.
		/// </summary>
		public FaultGroupRepairItemHashList RepairItemGroup { get; set; } = new FaultGroupRepairItemHashList();

		public AttributeCollection Attributes { get; private set; } = new AttributeCollection();

		/// <summary>
		/// Object to carry fault group location data
		/// </summary>
		public FaultGroupLocationCollection Locations { get; private set; } = new FaultGroupLocationCollection();
		

		public FaultGroup()
		{
		}

		public FaultGroup(int id)
		{
			ID = id;
		}

		/// <summary>
		/// Design must be known before the fill calls, because both look up the step's maintenance
		/// procedure through it, and the location must be added before SetNameFromSteps, which
		/// reads Locations[0].
		/// </summary>
		public FaultGroup(int id, FaultGroupLocation location, WorkbenchDiagnostic diagnostic)
		{
			ID = id;
			DiagnosticStep step = location.DiagnosticStep;
			Diagnostic = diagnostic;
			Design = diagnostic?.Design;

			// When the step runs a maintenance procedure, FillRootFailures clears and rebuilds
			// RepairItems from every action of that procedure, replacing the list FillRepairItems
			// built from the actions whose item exists in Design.
			FillRepairItems(step);
			FillRootFailures(step);
			Locations.Add(location);
			SetNameFromSteps();
		}

		/// <summary>
		/// Variant that takes the design and defaults directly instead of a diagnostic; the name is
		/// built with the given defaults rather than through SetNameFromSteps.
		/// </summary>
		public FaultGroup(int id, FaultGroupLocation location, ProjectData design, DiagnosticStep diagnosticStep, DiagnosticDefaults defaults)
		{
			ID = id;
			Design = design;
			FillRepairItems(diagnosticStep);
			FillRootFailures(diagnosticStep);
			Locations.Add(location);

			// The procedure is looked up by the step's execution ID; a null Design also yields
			// null and the step's name is used.
			MaintenanceProcedure mp = Design?.FindMaintenanceProcedureByID(diagnosticStep.Execution.ID);
			if (mp != null)
				_name = mp.FaultGroupNameFromActions(this, design, defaults);
			else
				_name = diagnosticStep.Name;
			// _name keeps the step-derived text, but with _defaultName set a non-deferring Name
			// getter returns GetDefaultName instead.
			_defaultName = true;
		}
		
		/// <summary>
		/// Handler that marks the group for update when a member collection changes; Dispose
		/// detaches it from Messages.CollectionChanged.
		/// </summary>
		private void Member_UpdateStateChanged(object sender, EventArgs e)
		{
			UpdateRequired = true;
		}

		/// <summary>
		/// Copies through the old group's getters, so the name, default flag and maintenance type
		/// are the values it resolves, possibly from its repair item group, not its raw fields;
		/// repair items, root IDs and messages are not copied.
		/// </summary>
		public void CopyData(FaultGroup oldFaultGroup)
		{
			ID = oldFaultGroup.ID;
			_defaultName = oldFaultGroup.DefaultName;
			_name = oldFaultGroup.Name;
			MaintenanceType = oldFaultGroup.MaintenanceType;

			// If this group has no default source, DescriptionSource returns a new unstored
			// object, so the copied values land on that temporary object.
			DescriptionSource.SetValues(oldFaultGroup.DescriptionSource);

			Scripts = oldFaultGroup.Scripts;
			_buttonText = oldFaultGroup._buttonText;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Removes every subscriber from each of the three events one delegate at a time, so
		/// handlers held by other objects no longer keep reaching this group.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (!disposing)
				return;
			
			if (UpdateStateChanged != null)
				foreach(EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
					UpdateStateChanged -= d;
			if (DefaultNameStatusChanged != null)
				foreach(EventHandler d in DefaultNameStatusChanged.GetInvocationList().Cast<EventHandler>())
					DefaultNameStatusChanged -= d;
			if (NameChanged != null)
				foreach(EventHandler d in NameChanged.GetInvocationList().Cast<EventHandler>())
					NameChanged -= d;
			// Messages may resolve to the repair item group's list, in which case the handler is
			// detached from that list.
			if (Messages != null)
				Messages.CollectionChanged -= Member_UpdateStateChanged;
		}
	}

	/// <summary>
	/// Handle Xml Reading and Writing for this object.
	/// </summary>
	public partial class FaultGroup
	{
		/// <summary>
		/// Handles one child node per call and returns false for node names it does not recognise.
		/// Values are written to fields directly, so loading neither raises events nor marks the
		/// group for update.
		/// </summary>
		public bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("ID"))
				ID = reader.ReadIntNodeValue(NodeName);
			else if (NodeName.Equals("Name"))
			{
				string nodeValue = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				// "Default" is the sentinel WriteXml emits for a default name, so a custom name
				// spelled exactly "Default" is loaded back as a default name.
				if (nodeValue.Equals("Default"))
				{
					_defaultName = true;
					_name = string.Empty;
				}
				else
				{
					_defaultName = false;
					_name = nodeValue;
				}
			}
			else if (NodeName.Equals("DescriptionSource"))
			{
				DescriptionSource ds = reader.ReadClassData<DescriptionSource>(NodeName);

				// A single DescriptionSource node is appended to the active collection, which may
				// belong to the repair item group.
				if (ds != null)
				{
					ds.Parent = this;
					DescriptionSources.Add(ds);
				}
			}
			else if (NodeName.Equals("DescriptionSources"))
			{
				// The collection is emptied first and the reader's Parent is set to this group
				// before the child sources are read.
				DescriptionSources.Clear();
				reader.Parent = this;
				reader.ReadObjectData(DescriptionSources, NodeName);
			}
			else if (NodeName.Equals("MainType"))
			{
				MainType mainType;
				// A missing or unparsable value leaves the current maintenance type unchanged; the
				// same holds for FaultGroupBehavior below.
				if (MainTypeClass.TryParseXmlString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out mainType))
				{
					maintenanceType = mainType;
				}
			}
			else if (NodeName.Equals("Repair_ID"))
				RepairItems.AddNonSorted(reader.ReadIntNodeValue(NodeName));
			else if (NodeName.Equals("Funct_ID"))
				RootFunction_IDs.AddNonSorted(reader.ReadIntNodeValue(NodeName));
			else if (NodeName.Equals("FMode_ID"))
				RootFailureMode_IDs.AddNonSorted(reader.ReadIntNodeValue(NodeName));
			else if (NodeName.Equals("LayoutID"))
				_screenLayoutID = reader.ReadIntNodeValue(NodeName);
			else if (NodeName.Equals("Messages"))
				reader.ReadData(ImportMessages, NodeName, "Error reading message IDs");
			else if (NodeName.Equals("FaultGroupHashCode"))
				_faultGroupHashCode = reader.ReadIntNodeValue(NodeName);
			else if (NodeName.Equals("FaultGroupBehavior"))
			{
				FaultGroupBehavior faultGroupBehavior;
				if (FaultGroupBehaviorClass.TryParseXmlString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out faultGroupBehavior))
				{
					_faultGroupBehavior = faultGroupBehavior;
				}
			}
			else if (NodeName.Equals("RetestBehavior"))
			{
				string value = reader.ReadTextNodeValue(NodeName) ?? string.Empty;

				RetestBehavior rst;
				// Accepts either the stored string form or the display form, trying the stored
				// form first; a value matching neither is ignored.
				if (RetestBehaviorClass.TryParseStringValue(value, out rst))
					_retestBehavior = rst;
				else if (RetestBehaviorClass.TryParseDisplayValue(value, out rst))
					_retestBehavior = rst;
			}
			else
				return false;
			return true;
		}

		/// <summary>
		/// Called for each child of the Messages node; MessageID values are added to the active
		/// message list, and other children return false.
		/// </summary>
		public bool ImportMessages(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("MessageID"))
				Messages.Add(reader.ReadIntNodeValue(NodeName));
			else
				return false;
			return true;
		}

		/// <summary>
		/// Writes the local _name and _defaultName fields, but the description sources, maintenance
		/// type and messages through their getters, so deferring groups save the repair item
		/// group's values for those.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("FaultGroup");

			writer.WriteElementString("ID", ID.ToString());
			if (_defaultName)
				writer.WriteElementString("Name", "Default");
			else if (!string.IsNullOrEmpty(_name))
				writer.WriteElementString("Name", _name);
			
			// Mirrors the DescriptionSource getter: a lone source is always written, otherwise
			// only sources marked IsDefault are written.
			if (DescriptionSources.Count == 1)
			{
				DescriptionSources[0].WriteXml(writer);
			}
			else
			{
				foreach (DescriptionSource ds in DescriptionSources)
				{
					if (!ds.IsDefault)
						continue;
					ds.WriteXml(writer);
				}
			}

			writer.WriteElementString("MainType", MaintenanceType.ToXmlString());

			RepairItems.WriteXml(writer, "Repair_ID");
			RootFunction_IDs.WriteXml(writer, "Funct_ID");
			RootFailureMode_IDs.WriteXml(writer, "FMode_ID");
			writer.WriteElementString("LayoutID", _screenLayoutID.ToString());
            
			WriteMessageToXml(writer);

			// A behavior equal to RetestOnly, the field's initial value, is omitted, and Import
			// then leaves the field at that value.
			if (_faultGroupBehavior != FaultGroupBehavior.RetestOnly)
				writer.WriteElementString("FaultGroupBehavior", _faultGroupBehavior.ToXmlString());

			// Only a retest behavior other than the enum's zero value is written.
			if (_retestBehavior != default(RetestBehavior))
				writer.WriteElementString("RetestBehavior", _retestBehavior.ToXmlString());

			writer.WriteEndElement();
		}


		/// <summary>
		/// Always emits a Messages element, empty when the list has no IDs.
		/// </summary>
		private void WriteMessageToXml(XmlWriter writer)
		{
			writer.WriteStartElement("Messages");
			foreach (int id in Messages)
				writer.WriteElementString("MessageID", id.ToString());
			writer.WriteEndElement();
		}
	}

	
	/// <summary>
	/// Fill the infoPanel text brick with the default text
	/// </summary>
	public partial class FaultGroup
	{
		/// <summary>
		/// Both overloads delegate to the resolved DescriptionSource, which may be a temporary
		/// object when no default source exists.
		/// </summary>
		public void FillTextControl(InfoPanelView panel)
		{
			DescriptionSource.FillTextControl(panel.HeaderDescription, panel.Diagnostic, panel.InfoObject as IScriptedObject, panel.InfoDesign);
		}

		public void FillTextControl(DescriptionControl textControl, WorkbenchDiagnostic diagnostic, IScriptedObject scriptedObject, InfoDesign infoDesign)
		{
			DescriptionSource.FillTextControl(textControl, diagnostic, scriptedObject, infoDesign);
		}
	}

	/// <summary>
	/// Get the default name
	/// </summary>
	public partial class FaultGroup
	{
		/// <summary>
		/// Builds "&lt;type&gt; &lt;items&gt;": each repair item ID found in Design becomes its
		/// context plus its name, the strings are sorted with StringUtil.PartialCompare and joined
		/// with ", ". IDs not found are skipped, so an empty list yields just the type's string
		/// form and a trailing space.
		/// </summary>
		public string GetDefaultName()
		{
			if (Design == null)
				return "<Unknown Fault Group>";

			StringBuilder s = new StringBuilder();
			List<string> items = new List<string>();
			foreach (int itemId in RepairItems)
			{
				Item item = Design.Items.Find(itemId);
				if (item != null)
				{
					string itemDef = (!String.IsNullOrEmpty(item.Context) ? item.Context : string.Empty) + item.Name;
					items.Add(itemDef);
				}
			}
			bool first = true;
			items.Sort(StringUtil.PartialCompare);
			foreach (string itemDef in items)
			{
				if (!first)
					s.Append(", ");
				s.Append(itemDef);
				first = false;
			}

			// The type is prepended after the item list is built, using the maintenance type as
			// resolved by its getter.
			s.Insert(0, MaintenanceType + " ");
			return s.ToString();
		}

		/// <summary>
		/// With no diagnostic, design or location, _name is emptied; otherwise it comes from the
		/// first location's procedure actions or, failing a procedure, the step's name. In each
		/// case the default flag is set.
		/// </summary>
		public void SetNameFromSteps()
		{
			if (Diagnostic == null || Design == null || !Locations.HasLocations)
				_name = string.Empty;
			else
			{
				DiagnosticStep step = Locations[0].DiagnosticStep;
				MaintenanceProcedure mp = Design?.FindMaintenanceProcedureByID(step.Execution.ID);

				if(mp != null)
					_name = mp.FaultGroupNameFromActions(this, Diagnostic);
				else
					_name = step.Name;
			}
			_defaultName = true;
		}
	}

	/// <summary>
	/// Perform fault group comparison functions
	/// </summary>
	public partial class FaultGroup
	{
		/// <summary>
		/// Returns true if the given fault group has the same root Functions or Failure Modes.
		/// </summary>
		public bool IsRootEquivalentTo(FaultGroup faultGroup)
		{
			// Both lists are compared only if their counts match and are non-zero; when the
			// function lists fail that test, the failure mode lists must pass it or the result is
			// false.
			if(RootFunction_IDs.Count == 0 || faultGroup.RootFunction_IDs.Count == 0 || RootFunction_IDs.Count != faultGroup.RootFunction_IDs.Count)
            { 
				if(RootFailureMode_IDs.Count == 0 || faultGroup.RootFailureMode_IDs.Count == 0 || RootFailureMode_IDs.Count != faultGroup.RootFailureMode_IDs.Count)
                {
					return false;
                }
            }

			// Containment is checked one way only. For example, with this group's functions {} and
			// failure modes {4,7}, and the other group's functions {3} and failure modes {4,7},
			// the result is true.
			foreach(int funcId in RootFunction_IDs)
            {
				if(!faultGroup.RootFunction_IDs.Contains(funcId))
                {
					return false;
                }
            }

			foreach(int failureId in RootFailureMode_IDs)
            {
				if(!faultGroup.RootFailureMode_IDs.Contains(failureId))
                {
					return false;
                }
            }

			return true;
		}

		/// <summary>
		/// Returns true if the repair items, root functions, and root failure modes match
		/// the values for this fault group.
		/// </summary>
		public bool Equals(SortedIntList repairItems, SortedIntList rootFunctions, SortedIntList rootFailureModes)
		{
			// Relies on SortedIntList.Equals for each of the three lists.
			return RepairItems.Equals(repairItems) && RootFunction_IDs.Equals(rootFunctions) && RootFailureMode_IDs.Equals(rootFailureModes);
		}

		/// <summary>
		/// Returns true if the repair items , root functions, and root failure modes match
		/// for each fault group.
		/// </summary>
		public bool Equals(FaultGroup faultGroup)
		{
			// Checks the same three lists as the other overload, stopping at the first mismatch;
			// this overload takes a FaultGroup and does not override object.Equals.
			if(!RepairItems.Equals(faultGroup.RepairItems))
				return false;
			if(!RootFailureMode_IDs.Equals(faultGroup.RootFailureMode_IDs))
				return false;
			if(!RootFunction_IDs.Equals(faultGroup.RootFunction_IDs))
				return false;

			return true;
		}

        /// <summary>
        /// Runs only for steps whose execution is a maintenance procedure; it replaces both root ID
        /// lists with fresh copies from the execution.
        /// </summary>
        private void FillRootFailures(AbstractStep step)
        {
			if (step == null || step.Execution.ExecutionType != ExecutionType.MaintenanceProcedure)
				return;

			RootFunction_IDs = new SortedIntList();
			RootFailureMode_IDs = new SortedIntList();
			MaintenanceProcedureExecution execution = (MaintenanceProcedureExecution)step.Execution;

			bool changed = false;
			foreach(int funcId in execution.RootFunction_IDs)
            {
				RootFunction_IDs.AddNonSorted(funcId);
				changed = true;
            }
            foreach(int failureId in execution.RootFailureMode_IDs)
            {
				RootFailureMode_IDs.AddNonSorted(failureId);
				changed = true;
            }

            // RepairItems is cleared even when no procedure is found, leaving it empty, and
            // otherwise receives every action's DesignItem without checking that the item exists.
            MaintenanceProcedure procedure = Design?.FindMaintenanceProcedureByID(execution.ID);
			RepairItems.Clear();
			if (procedure != null)
			{
				foreach (MaintenanceAction action in procedure.Actions)
				{
					RepairItems.Add(action.DesignItem);
				}
			}

			// The hash is recomputed from the refreshed lists before the update flag is raised.
			CalculateFaultGroupHashCode();

			// The update is flagged only when the execution supplied at least one root ID.
			if (changed)
				UpdateRequired = true;
		}

		/// <summary>
		/// The list is cleared before the early return, so a null or non-procedure step leaves
		/// RepairItems empty; only actions whose item is found in Design are added.
		/// </summary>
		private void FillRepairItems(AbstractStep step)
		{
			RepairItems.Clear();
			if (step == null || step.Execution.ExecutionType != ExecutionType.MaintenanceProcedure)
				return;
			
			MaintenanceProcedureExecution execution = (MaintenanceProcedureExecution)step.Execution;
			MaintenanceProcedure procedure = Design?.FindMaintenanceProcedureByID(execution.ID);
			bool changed = false;
			if (procedure != null)
			{
				foreach (MaintenanceAction action in procedure.Actions)
				{
					Item item = Design?.Items.Find(action.DesignItem);
					if(item != null)
					{
						RepairItems.Add(action.DesignItem);
						changed = true;
					}
				}
			}

			if (changed)
				UpdateRequired = true;

			return;
		}

		public int ItemHashCode
		{
			get { return itemHashCode; }
		}

		public void CalculateItemHashCode()
		{
			// Each ID contributes 19 + 31 * id to a base of 17; for IDs {2,5} the result is 17 +
			// 81 + 174 = 272. Because the terms are summed, ID order does not matter.
			itemHashCode = 17;
			foreach (int itemId in RepairItems)
				itemHashCode += 19 + 31 * itemId;
		}

		public int FaultGroupHashCode
		{
			get { return _faultGroupHashCode; }
		}

		/// <summary>
		/// The group hash is the repair item hash plus the failure mode and function hashes from
		/// MaintenanceProcedureExecution; the repair part is also kept in _repairItemsHashCode.
		/// </summary>
		public void CalculateFaultGroupHashCode()
		{
			_repairItemsHashCode = CalculateRepairItemsHashCode(RepairItems);
			_faultGroupHashCode = _repairItemsHashCode;
			_faultGroupHashCode += MaintenanceProcedureExecution.CalculateFailureModesHashCode(RootFailureMode_IDs);
			_faultGroupHashCode += MaintenanceProcedureExecution.CalculateFunctionsHashCode(RootFunction_IDs);
		}

		/// <summary>
		/// Gives the same sum CalculateFaultGroupHashCode would store, but for lists that do not
		/// yet belong to a group.
		/// </summary>
		public static int GetFaultGroupHashCode(SortedIntList repairItems, SortedIntList rootFailureMode_IDs, SortedIntList rootFunction_IDs)
		{
			return CalculateRepairItemsHashCode(repairItems)
				+ MaintenanceProcedureExecution.CalculateFailureModesHashCode(rootFailureMode_IDs)
				+ MaintenanceProcedureExecution.CalculateFunctionsHashCode(rootFunction_IDs);
		}

		public int RepairItemsHashCode
		{
			get { return _repairItemsHashCode; }
			set { _repairItemsHashCode = value; }
		}

		public static int CalculateRepairItemsHashCode(SortedIntList repairItems)
		{
			// Adds 31 * id to a base of 19; for IDs {2,5} the result is 19 + 62 + 155 = 236.
			// Different sets with equal ID sums share a value.
			int hash = 19;
			foreach (int itemId in repairItems)
				hash += 31 * itemId;
			return hash;
		}

		/// <summary>
		/// Check all existing references in fault group to make sure they're
		/// all still valid in the project.  Remove any references that are
		/// no longer valid.
		/// </summary>
		public void ValidateGroup(ProjectData design, FaultGroupDefaults defaults, MessagesCollection allMessages)
		{
			// Design is refreshed first. A lone source paired with a lone default definition is
			// bound to it; otherwise each source is re-linked to a definition by its stored
			// definition ID.
			Design = design;
			if (DescriptionSources.Count == 1 && defaults.DescriptionSources.Count == 1)
			{
				DescriptionSource source = DescriptionSources[0];
				DescriptionSourceDefinition sourceDefinition = defaults.DescriptionSources[0];
				sourceDefinition.IsDefault = true;
				source.Definition = sourceDefinition;

				if (DescriptionSource != null)
					DescriptionSource.Definition = sourceDefinition;
				// A source matching its definition is dropped from the collection, so the group
				// relies on the definition; a source that differs is pinned to the definition ID
				// with the test configuration turned off.
				if (source.MatchesDefinition)
				{
					DescriptionSources.Clear();
					if (DescriptionSource != null)
					{
						DescriptionSource.Definition = sourceDefinition;
						DescriptionSource.SetSourceEqualToDefinition(sourceDefinition);
					}
				}
				else
				{
					source.SourceDefinitionID = sourceDefinition.ID;
					source.UseTestConfiguration = false;

					if (DescriptionSource != null)
					{
						DescriptionSource.Definition = sourceDefinition;
						DescriptionSource.SourceDefinitionID = sourceDefinition.ID;
						DescriptionSource.UseTestConfiguration = false;
					}
				}
			}
			else
			{
				//First try to associate the right description source definition with the description sources
				for (int j = DescriptionSources.Count; --j >=0;)
				{
					DescriptionSource source = DescriptionSources[j];

					// Find yields null when no default definition has the stored ID, leaving that
					// source with no definition.
					DescriptionSourceDefinition sd = defaults.DescriptionSources.Find(ds => ds.ID == source.SourceDefinitionID);
					source.Definition = sd;
				}
			}

			// Iterating backwards keeps RemoveAt from shifting indices that have not yet been
			// visited; message IDs missing from allMessages are removed.
			for (int i = Messages.Count; --i >= 0;)
			{
				if (allMessages.Find(Messages[i]) == null)
					Messages.RemoveAt(i);
			}
		}
	}

	public partial class FaultGroup
	{
		/// <summary>
		/// With defaults available, the text comes from FaultGroupDefaults and the control gets
		/// true as its last argument; without them, the text is built from the procedure found by
		/// ExecutionID, or a fixed placeholder, and false is passed.
		/// </summary>
		public void LoadDefaultDescription(WorkbenchDiagnostic diagnostic, DescriptionControl textControl, DescriptionSource descriptionSource)
		{
			DiagnosticDefaults defaults = diagnostic.GetDefaults();
			ProjectData design = diagnostic.Design;
			if (defaults != null)
			{
				string description = defaults.FaultGroupDefaults.GetDefaultFaultGroupDescription(design, this);
				textControl.SetSource(diagnostic, descriptionSource, description, true);
			}
			else
			{
				MaintenanceProcedure mp = design?.FindMaintenanceProcedureByID(this.ExecutionID);
				if (mp != null)
					textControl.SetSource(diagnostic, descriptionSource, mp.FaultGroupDescriptionFromActions(this, diagnostic), false);
				else
					textControl.SetSource(diagnostic, descriptionSource, "<Unknown Fault Group>", false);
			}
		}

		/// <summary>
		/// Produces "Repair:" followed by one item name per line, each after CRLF and ten spaces,
		/// sorted by name with PartialCompare or by descending probability; an empty list returns a
		/// placeholder instead.
		/// </summary>
		public static string FaultGroupDescriptionFromItemList(SortedIIDList<Item> items, ItemListSortBy sortBy)
		{
			if (items.Count == 0)
				return "<Empty Fault Group>";
			StringBuilder text = new StringBuilder();
			text.Append("Repair:");
			List<string> itemDefs = new List<string>(items.Count);
			if (sortBy == ItemListSortBy.Name)
			{
				foreach (Item item in items)
				{
					itemDefs.Add(item.Name);
				}
				itemDefs.Sort(StringUtil.PartialCompare);
			}
			else
			{
				List<Item> sortedItems = items.ToList();
				sortedItems.Sort(SortByProbability);
				foreach (Item item in sortedItems)
				{
					itemDefs.Add(item.Name);
				}
			}

			foreach (string item in itemDefs)
			{
				text.Append("\r\n          ");
				text.Append(item);
			}
			
			return text.ToString();
		}

		/// <summary>
		/// Compares i2 to i1 so that higher RelativeFailProb values come first.
		/// </summary>
		private static int SortByProbability(Item i1, Item i2)
		{
			return i2.RelativeFailProb.CompareTo(i1.RelativeFailProb);
		}
	}

	/// <summary>
	/// Embedded serialization format for Fault Group
	/// </summary>
	public partial class FaultGroup
    {
		

		/// <summary>
		/// Reads fields in exactly the order WriteEmbeddedFormat writes them and throws unless the
		/// reader's Context is a WorkbenchDiagnostic. Values the group does not keep are read and
		/// discarded to stay aligned.
		/// </summary>
		public void ReadEmbeddedFormat(ProjectReader reader)
		{
			// Read File Version(not stored)
			reader.ReadInt16();
			
			WorkbenchDiagnostic diagnostic;

			if ((diagnostic = (reader.Context as WorkbenchDiagnostic)) == null)
				throw new InvalidOperationException("ProjectReader context must be set to a WorkbenchDiagnostic to read embedded FaultGroup data.");

			ProjectData design = diagnostic.Design;

			// The first Int32 is the ExecutionID the writer stored; chained assignments give the
			// fault group and the new procedure that ID, name and description, and assigning Name
			// clears the default-name flag.
			AssignedMaintenanceProcedure = new MaintenanceProcedure
			{
				ID = ID = reader.ReadInt32(),
				Name = Name = reader.ReadString(),
				Description = Description = reader.ReadString()
			};

			// Discards the repair instructions string written by WriteEmbeddedFormat.
			reader.ReadString();

			reader.ReadBoolean();
			// This Int16 lines up with the collection version that
			// WriteEmbeddedMaintenanceActionCollection writes just before its action count.
			reader.ReadInt16();

			int actionCount = reader.ReadInt32();

			for(int i = 0;i < actionCount; i++)
            {
				MaintenanceAction action = reader.ReadEmbeddedObject<MaintenanceAction>();
				// Null actions are skipped, so the procedure may hold fewer actions than
				// actionCount.
				if (action != null)
					AssignedMaintenanceProcedure.Actions.Add(action);
			}

			reader.ReadToSortedIntList(RootFunction_IDs);
			reader.ReadToSortedIntList(RootFailureMode_IDs);

			// Discards the isolated probability sum written after the root ID lists.
			reader.ReadDouble();

			reader.ReadEmbeddedClassData(Attributes);

			// The rebuilt procedure is registered with the design only when the diagnostic has
			// one.
			design?.MaintenanceProcedures.Add(AssignedMaintenanceProcedure);
		}

		/// <summary>
		/// Needs a WorkbenchDiagnostic context with a design and a first strategy, or it throws;
		/// the version short is already written by then. Returns the byte count: the sizes reported
		/// by the write helpers plus 14 for the fixed fields.
		/// </summary>
		public int WriteEmbeddedFormat(ProjectWriter writer)
		{
			writer.Write(EmbeddedFILEVER);
			int wSize = 0;
			WorkbenchDiagnostic diagnostic;

			if ((diagnostic = (writer.Context as WorkbenchDiagnostic)) == null)
				throw new InvalidOperationException("ProjectWriter context must be set to a WorkbenchDiagnostic to write embedded FaultGroup data.");

			ProjectData design = diagnostic?.Design;
			if (design == null)
				throw new InvalidOperationException("Diagnostic Design data is required to write embedded FaultGroup data.");

            DiagnosticStrategy strategy = design.FirstStrategy;
			if ( strategy == null)
				throw new InvalidOperationException("Diagnostic Strategy data is required to write embedded FaultGroup data.");

			WorkbenchStrategy wb = diagnostic.GetWorkenchStrategy(strategy);
			// Falls back to fresh defaults when the workbench strategy or its defaults are
			// missing.
			DiagnosticDefaults defaults = wb?.Defaults ?? new DiagnosticDefaults();

			// The execution ID is written where the reader expects the group ID.
			writer.Write(ExecutionID);

			wSize += writer.WriteString(Name);
			wSize += writer.WriteString(Description);

			string rstr = null;
			string attrName = diagnostic.EmbeddedConfiguration.RepairInstructionsAttribute;

			// The configured attribute name picks the repair instructions text; a name matching no
			// branch, or an attribute lookup that finds nothing in the default-source branch,
			// leaves rstr null.
			if (attrName.Equals("[Maintenance Procedure Description]"))
				rstr = Description;
			else if (attrName.Equals("Default Description Source"))
			{
				DescriptionSource ds = DescriptionSource;
				// A source whose text source is the enum's zero value uses the default fault group
				// description; an attribute source reads this group's attribute named by its
				// definition.
				if (ds.TextSource == default(TextSourceType))
					rstr = defaults.FaultGroupDefaults.GetDefaultFaultGroupDescription(design, this);
				else if (ds.TextSource == TextSourceType.Attribute)
				{
					Attr attr = Attributes.FindAttibuteByName(ds.Definition?.AttributeName ?? string.Empty);
					if (attr != null)
						rstr = attr.ToString();
				}
				else
					rstr = string.Empty;
			}
			else if (attrName.StartsWith("Fault Group Attribute: "))
			{
				// Strips the 23-character prefix, so "Fault Group Attribute: Torque" looks up
				// "Torque".
				string faultGroupAttrName = attrName.Substring(23);
				Attr attr = Attributes.FindAttibuteByName(faultGroupAttrName);
				if (attr != null)
					rstr = attr.ToString();
				else 
					rstr = string.Empty;
			}
			else if (attrName.StartsWith("Repair Item Attribute: "))
			{
				// Same 23-character prefix length; for each repair item found in the design,
				// non-blank values of the named attribute are joined with CRLF.
				string itemAttrName = attrName.Substring(23);
				//Build list of items from repair action list
				StringBuilder itemInstructions = new StringBuilder();
				for (int z = 0, nz = RepairItems.Count; z < nz; z++)
				{
					Item item = design.Items.Find(RepairItems[z]);
					if (item != null)
					{
						Attr attr = item.Attributes.FindAttibuteByName(itemAttrName);
						if (attr != null)
						{
							string attrVal = attr.ToString();
							if (!string.IsNullOrWhiteSpace(attrVal))
							{
								if (itemInstructions.Length > 0)
									itemInstructions.Append("\r\n");
								itemInstructions.Append(attrVal);
							}
						}
					}
				}
				rstr = itemInstructions.ToString();
			}

			wSize += writer.WriteString(rstr);

			// Reset before the collection writer runs, because that callback stores the new sum,
			// which is written a few steps later.
			_isolatedProbability = 0;
			wSize += writer.WriteEmbeddedDataAsObject(WriteEmbeddedMaintenanceActionCollection);

			wSize += writer.WriteSortedIntList(RootFunction_IDs);
			wSize += writer.WriteSortedIntList(RootFailureMode_IDs);

			writer.Write(_isolatedProbability);

			wSize += writer.WriteEmbeddedObject(Attributes);


			// 14 covers the version short (2 bytes), the ExecutionID int (4) and the probability
			// double (8).
			return 14 + wSize;
		}

		/// <summary>
		/// Writes the collection version and the action count, then each action. An assigned
		/// procedure supplies its actions and their probability sum; otherwise one bare action per
		/// repair item ID is written and the sum stays 0.
		/// </summary>
		private int WriteEmbeddedMaintenanceActionCollection(ProjectWriter writer)
		{
			writer.Write(MaintenanceActionCollectionFILEVER);
			double sum = 0;

			int wSize = 0;
			if (AssignedMaintenanceProcedure != null)
			{
				MaintenanceProcedure mp = AssignedMaintenanceProcedure;

				int c = mp.Actions.Count;
				writer.Write(c);

				for (int z = 0; z < c; z++)
				{
					MaintenanceAction action = mp.Actions[z];
					wSize += writer.WriteEmbeddedObject(action);

					sum += action.IsolatedFailProb;
				}
			}
			else
			{
				int c = RepairItems.Count;
				writer.Write(c);
				for (int z = 0; z < c; z++)
				{
					MaintenanceAction act = new MaintenanceAction
					{
						DesignItem = RepairItems[z]
					};
					wSize += writer.WriteEmbeddedObject(act);
				}
			}
			_isolatedProbability = sum;
			// 6 covers the version short (2 bytes) and the count int (4).
			return 6 + wSize;
		}

		/// <summary>
		/// Format versions written at the head of the group record and of its action collection.
		/// </summary>
		private static readonly short EmbeddedFILEVER = 100;
		private static readonly short MaintenanceActionCollectionFILEVER = 100;
		/// <summary>
		/// Pairs a failure name with the item objects it applies to, and formats them as a
		/// "context+item:object:failure" style label.
		/// </summary>
		private class FailureSet
		{
			public string Failure { get; private set; }
			public List<IItemObject> Items { get; private set; } = new List<IItemObject>();

			/// <summary>
			/// Items stays empty when the failure item has no parent, and ToString then returns ":"
			/// followed by the failure.
			/// </summary>
			public FailureSet(FailureItem failureItem)
			{
				Failure = failureItem.Name;
				if (failureItem.ParentItemObject != null)
					Items.Add(failureItem.ParentItemObject);
			}

			public override string ToString()
			{
				// A single item gets the fullest label, such as context plus parent name, then
				// ":object:failure" for an ItemObject; a type that is neither ItemObject nor Item
				// falls back to its name and the failure.
				if (Items.Count == 1)
				{
					IItemObject item = Items[0];
					if (item is ItemObject)
					{
						ItemObject io = (ItemObject)item;
						if (!string.IsNullOrEmpty(io.ParentItem?.Context))
							return io.ParentItem.Context + io.ParentItem.Name + ":" + io.Name + ":" + Failure;
						return io.ParentItem?.Name + ":" + io.Name + ":" + Failure;
					}
					else if (item is Item)
					{
						Item eitem = (Item)item;
						if (!string.IsNullOrEmpty(eitem.Context))
							return eitem.Context + eitem.Name + ":" + Failure;
						return eitem.Name + ":" + Failure;
					}
					return Items[0].Name + ":" + Failure;
				}

				// Several items are listed with ", " between them, each with its context and
				// parent prefix, and the failure is appended once at the end.
				StringBuilder sb = new StringBuilder();
				foreach (IItemObject item in Items)
				{
					if (sb.Length > 0)
						sb.Append(", ");
					if (item is ItemObject)
					{
						ItemObject io = (ItemObject)item;
						if (io.ParentItem == null)
							sb.Append(io.Name);
						else if (!string.IsNullOrEmpty(io.ParentItem.Context))
							sb.Append(io.ParentItem.Context + io.ParentItem.Name + ":" + io.Name);
						else
							sb.Append(io.ParentItem.Name + ":" + io.Name);
					}
					else if (item is Item)
					{
						Item eitem = (Item)item;
						if (!string.IsNullOrEmpty(eitem.Context))
							sb.Append(eitem.Context + eitem.Name);
						else
							sb.Append(eitem.Name);
					}
				}
				return sb.ToString() + ":" + Failure;
			}
		}
	}
}
