using EVRALIX.Collections;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Scripting
{
	/// <summary>
	/// Can be reused to define the scope over which a script should run, or the requirements for 
	/// running a script.
	/// </summary>
	public class ScriptScope : IDSISerializer, IDisposable, IXmlReader
	{
		protected bool updateRequired;

		#region Notify the Project if something changes
		/// @brief Raised whenever the object updates. 
		/// If anything subscribes to this 
		/// then UpdateRequired is not automatically set to true when the object is updated.
		/// Instead UpdateRequired is only set to false or true when subscribers to this event set it that way.
		public event EventHandler UpdateStateChanged;

		/// @brief Internal function used to raise UpdateStateChanged events.
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}
		#endregion

		/// <summary>
		/// New scopes start with AllSucceeding and no IDs.
		/// </summary>
		ScriptScopeRule rule = ScriptScopeRule.AllSucceeding;
		/// @brief Sets or gets the rule defining how the script should select teststeps.
		/// Setting this property clears the IDs and sets UpdateRequired to true. Setting it to
		/// the same value has no effect.
		public ScriptScopeRule Rule
		{
			get => rule;
			set
			{
				if (rule == value)
					return;
				// IDs are meaningful only under the rule they were chosen for, so they are not
				// carried over to a new rule.
				IDs.Clear();
				rule = value;
				UpdateRequired = true;
			}
		}

		/// <summary>
		/// The set of IDs, the scope rule applies to. This can include, but is not limited to:
		/// TestSteps, Faultgroups, Faults in a fault group, inactive faults etc.
		/// </summary>
		public SortedIntList IDs { get; private set; } = new SortedIntList();

		/// <summary>
		/// Gets whether the this object needs to be updated. 
		/// </summary>
		public bool UpdateRequired
		{
			get => updateRequired;
			set
			{
				if (updateRequired != value)
				{
					updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Sets immediate values of UpdateRequired to false for this object.
		/// </summary>
		public void ResetUpdateRequired()
		{
			updateRequired = false;
		}
		/// <summary>
		/// Constructs a new scope.
		/// </summary>
		public ScriptScope()
		{

			IDs.CollectionChanged += IDs_CollectionChanged;
		}
		/// @details Releases all resources used by this object.
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				IDs.CollectionChanged -= IDs_CollectionChanged;
			}
		}
		private void IDs_CollectionChanged(object sender, EventArgs e)
		{
			UpdateRequired = true;
		}
		#region file storage
		static readonly short FILEVER = 100;

		/// @details Reads references data from the specified Reader.
		public void Read(ProjectReader reader)
		{
			reader.ReadInt16(); // CFileVer
			// Assigns the field, bypassing the Rule setter, so loading neither clears IDs nor sets
			// UpdateRequired. Layout is a short version, one rule byte, then the IDs.
			rule = (ScriptScopeRule)reader.ReadByte();
			reader.ReadClassData<SortedIntList>(IDs);
		}

		/// @details Writes reference data to the specified Writer.
		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			writer.Write((byte)rule);
			int totalSize = writer.WriteObject(IDs);
			// 2-byte version plus 1-byte rule plus the IDs size. For example, IDs reporting 12
			// bytes give 15.
			return 3 + totalSize;
		}
		#endregion

		/// <summary>
		/// Reads a Rule or ID child node of this scope from XML.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="NodeName"></param>
		/// <returns>True if the node was handled</returns>

		public bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("Rule"))
			{
				// Uses the Rule setter, so any IDs read before a Rule element with a different
				// value are cleared. WriteXml writes Rule first for this reason. Missing text is
				// parsed as an empty string.
				Rule = ScriptScopeRuleClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
				return true;
			}
			if (NodeName.Equals("ID"))
			{
				// Each ID element adds one ID.
				IDs.Add(reader.ReadIntNodeValue(NodeName));
				return true;
			}
			return false;
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Requirement");
			writer.WriteElementString("Rule", Rule.ToXmlString());
			foreach (var id in IDs)
				writer.WriteElementString("ID", id.ToString());
			writer.WriteEndElement();
		}
	}
}
