using System;
using System.ComponentModel;
using System.Linq;
using EVRALIX.Xml;

namespace EVRALIX.Project
{
	/// <summary>Node View object.</summary>
	public class NodeView : EVRALIX.Serialization.IDSISerializer, IXmlReader, IDisposable
	{
		/// <summary>
		/// Written first by Write; Read consumes it but ignores the value.
		/// </summary>
		private static readonly short FILEVER = 100;

		/// <summary>Event fired when the update state changes.</summary>
		public event System.EventHandler UpdateStateChanged;
		/// <summary>Raises the change event.</summary>
		/// <param name="e">The event arguments.</param>
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}
		private int strategyID;
		private int procedureID;
		/// <summary>Gets or sets the Strategy_ID property.</summary>
		public int Strategy_ID
		{
			get => strategyID;
			set
			{
				if(strategyID != value)
				{
					strategyID = value;
					UpdateRequired = true;
				}
			}
		}
		/// <summary>The procedure's ID.</summary>
		public int Procedure_ID
		{
			get => procedureID;
			set
			{
				if(procedureID != value)
				{
					procedureID = value;
					UpdateRequired = true;
				}
			}
		}
		/// <summary>Initializes a new instance of the <see cref="NodeView"/> class.</summary>
		public NodeView()
		{
			// Any CollectionChanged from either ID list marks this view as needing an update.
			StepIDs.CollectionChanged += CollectionChanged;
			ViewIDs.CollectionChanged += CollectionChanged;
		}
		private void CollectionChanged(object sender, EventArgs e)
		{
			UpdateRequired = true;
		}
		#region Dispose of Object
		/// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
		/// <param name="disposing">A value indicating whether or not the object is disposing.</param>
		public void Dispose(bool disposing)
		{
			if(disposing && (UpdateStateChanged != null))
			{
				foreach(System.EventHandler d in UpdateStateChanged.GetInvocationList().Cast<System.EventHandler>())
				{
					UpdateStateChanged -= d;
				}
			}
		}
		#endregion
		/// <summary>The Strategy Step IDs collection.</summary>
		public EVRALIX.Collections.SortedIntList StepIDs { get; private set; } = new EVRALIX.Collections.SortedIntList();
		/// <summary>The View IDs collection.</summary>
		public EVRALIX.Collections.SortedIntList ViewIDs { get; private set; } = new EVRALIX.Collections.SortedIntList();
		/// <summary>The update required flag.</summary>
		private bool updateRequired = false;
		/// <summary>The property to check if an update is needed in the UI.</summary>
		[Browsable(false)]
		public bool UpdateRequired
		{
			get => updateRequired;
			set
			{
				// The event fires only when the flag flips, so a listening NodeViewCollection
				// hears from this view once per reset.
				if (updateRequired != value)
				{
					updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>Resets the update state flag to false.</summary>
		public void ResetUpdateRequired()
		{
			updateRequired = false;
		}
		#region IDSISerializer implementation
		/// <summary>Imports the view settings from am XML reader.</summary>
		/// <param name="reader">The XML reader.</param>
		/// <param name="NodeName">The Node name.</param>
		/// <returns>A value indicating whether or not the xml was processed.</returns>
		public bool Import(MlReader reader, string NodeName)
		{
			// Unknown names return false for the caller to handle. The two IDs are set through
			// their fields, so they do not set UpdateRequired.
			if(NodeName.Equals("Strategy_ID"))
			{
				strategyID = reader.ReadIntNodeValue(NodeName);
			}
			else if(NodeName.Equals("Procedure_ID"))
			{
				procedureID = reader.ReadIntNodeValue(NodeName);
			}
			else if(NodeName.Equals("Step_ID"))
			{
				// Each Step_ID element appends one ID, matching WriteXml's one element per ID;
				// repeated elements accumulate.
				StepIDs.Add(reader.ReadIntNodeValue(NodeName));
			}
			else if(NodeName.Equals("View_ID"))
			{
				ViewIDs.Add(reader.ReadIntNodeValue(NodeName));
			}
			else return false;
			return true;
		}
		/// <summary>Writes the object out to XML for serialization.</summary>
		/// <param name="writer">The XML node writer used for the output.</param>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("NodeView");
				writer.WriteElementString("Strategy_ID", strategyID.ToString());
				writer.WriteElementString("Procedure_ID", procedureID.ToString());
				// All step IDs are written before any view ID; Import takes them in any order
				// because it dispatches by name.
				int iCount = StepIDs.Count;
				for(int i = 0; i < iCount; ++i)
				{
					writer.WriteElementString("Step_ID", StepIDs[i].ToString());
				}
				iCount = ViewIDs.Count;
				for(int i = 0; i < iCount; ++i)
				{
					writer.WriteElementString("View_ID", ViewIDs[i].ToString());
				}
			writer.WriteEndElement();
		}
		/// <summary>Reads the object in from the specified reader.</summary>
		/// <param name="reader">The reader to read from.</param>
		public void Read(EVRALIX.Serialization.ProjectReader reader)
		{
			// Read order must match Write: version, strategy ID, procedure ID, step list, view
			// list.
			reader.ReadInt16();//internal version number
			strategyID = reader.ReadInt32();
			procedureID = reader.ReadInt32();
			// The properties keep the same list instances through these calls, so the handlers
			// attached in the constructor stay connected.
			reader.ReadClassData(StepIDs);
			reader.ReadClassData(ViewIDs);
		}
		/// <summary>Writes the object out to the specified writer.</summary>
		/// <param name="writer">The writer to write out to.</param>
		/// <returns>The number of bytes written.</returns>
		public int Write(EVRALIX.Serialization.ProjectWriter writer)
		{
			int countWriter = 0;
			writer.Write(FILEVER);
			writer.Write(strategyID);
			writer.Write(procedureID);
			countWriter += writer.WriteObject(StepIDs);
			countWriter += writer.WriteObject(ViewIDs);
			// Two bytes for the version and four for each Int32 ID, plus what the lists report;
			// lists reporting 12 and 8 give 30.
			return 2 + 8 + countWriter;
		}
		#endregion
	}
}
