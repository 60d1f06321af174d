using System;
using System.Text;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
	/// <summary>
	/// Built-in-test decision: the LRU, test ID, polling flag and parameter list sent with the
	/// test, each tracked against its saved original.
	/// </summary>
	public class IBITDecisionNode : DASH_Shape
	{
		private bool OriginalPolling = false;
		private static readonly short FILEVER = 100;
		public override void SetOriginalValues()
		{
			base.SetOriginalValues();
			OriginalPathType = PathType;
			OriginalLRU      = LRU;
			OriginalIBIT_ID  = IBIT_ID;
			OriginalPolling  = Polling;
			Parameters.SetOriginalValues();
		}


		/// <summary>
		/// If true the BITE should continue polling for the results of this
		/// test. Status polling is still supported in DBTE6 even though
		/// there is no opcode defined to support it.
		/// </summary>
		public bool Polling { get; set; } = false;

		public override string TypeName
		{
			get { return "ibit_decision"; }
		}

		public override string HeaderText
		{
			get { return "IBIT Decision {" + NodeID.ToString() + "}"; }
		}

		public override string DescriptionText
		{
			get
			{
				StringBuilder Result = new StringBuilder();
				Result.AppendFormat("LRU: {0}",LRU);
				Result.AppendFormat("\r\nIBIT ID: {0}",IBIT_ID);
				Result.AppendFormat("\r\nPolling: {0}",Polling.ToString().ToUpper());
				// No line break goes before "Parameters:", so it follows the polling value on the
				// same line.
				Result.Append("Parameters:");
				foreach (IBITParameter2 param in Parameters)
				{
					Result.AppendFormat("\r\n{0}",param.ToString());
				}
				return Result.ToString();
			}
		}

		public override DASHShapeType ShapeType
		{
			get { return DASHShapeType.IBITDecisionShape; }
		}

		public override bool HasChanged
		{
			get
			{
				return base.HasChanged
					|| PathType != OriginalPathType
					|| LRU != OriginalLRU
					|| IBIT_ID != OriginalIBIT_ID
					|| Polling != OriginalPolling
					|| Parameters.HasChanged;
			}
		}

		/// <summary>
		/// A flag used for optimized copy and paste operations to
		/// avoid excess resource overhead.
		/// </summary>
		public bool LRUIdentityChanged
		{
			get { return LRU != OriginalLRU; }
		}

		/// <summary>
		/// A flag used for optimized copy and paste operations to
		/// avoid excess resource overhead.
		/// </summary>
		public bool IBIT_IDChanged
		{
			get { return IBIT_ID != OriginalIBIT_ID;  }
		}

		/// <summary>
		/// A flag used for optimized copy and paste operations to
		/// avoid excess resource overhead.
		/// <remarks>
		/// Probably will never be used.  This would simply change the list
		/// appearance and hit detection behavior.
		/// </remarks>
		/// </summary>
		public bool StatusPollingChanged
		{
			get { return Polling != OriginalPolling; }
		}

		private DASHPathType OriginalPathType = DASHPathType.binary;
		private string OriginalLRU = string.Empty;
		private string OriginalIBIT_ID = string.Empty;


		/// <summary>
		/// How the BITE should treat the decision results. These results are used
		/// by the human action list and also provided to the user as a suggestion
		/// of how the test result can be intrpreted to detremine the fault state.
		/// This is a <see cref="DASHPathType"/>
		/// A decision node associated with a <see cref="IBITDecisionNode"/>
		/// must have a list of <see cref="PathNode"/>s each of type
		/// pass, fail, indeterminate or binary. If there is a pass and
		/// fail path a random path will be have a 50% chance of being chosen.
		/// In any event this code will not get evaluated and can only cause
		/// difficulty if it is left from a copy and paste operation and not
		/// used.
		/// </summary>
		public DASHPathType PathType { get; set; } = DASHPathType.binary;

		/// <summary>
		/// Identifies which line replaceable unit the test operates on. 
		/// </summary>
		public string LRU { get; set; } = string.Empty;

		/// <summary>
		/// Identification number of the built in test.
		/// </summary>
		public string IBIT_ID { get; set; } = string.Empty;

		/// <summary>
		/// List of parameters to be placed in the InitiateBuiltInTest packet.
		/// </summary>
		public IBITParameter2Collection Parameters { get; private set; } = new IBITParameter2Collection();

		public IBITDecisionNode() : base()
		{
		}

		public override void ScanAttributes(string name, string value)
		{
			string s = name.ToLower();
			switch (s)
			{
				case "lru":
					LRU = value;
					break;

				case "ibit_id":
					IBIT_ID = value;
					break;

				case "polling":
					// Text that is not "true" or "false" leaves Polling unchanged.
					if (bool.TryParse(value, out bool b))
						Polling = b;
					break;

				case "path_type":
					PathType = DASHPathTypeClass.Parse(value);
					break;
			}
		}
		public override bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("Parameter"))
			{
				IBITParameter2 parameter = reader.ReadClassData<IBITParameter2>(NodeName);
				Parameters.Add(parameter);
			}
			else
				return false;
			return true;
		}

		public IBITDecisionNode(IBITDecisionNode node) : base(node)
		{
			PathType = node.PathType;
			LRU = node.LRU;
			IBIT_ID = node.IBIT_ID;
			Polling = node.Polling;
			// Resets the new, still empty parameter list's original state, then copies the source's
			// parameters into the clone.
			Parameters.SetOriginalValues();
			foreach (IBITParameter2 param in node.Parameters)
				Parameters.Add(param.Clone());
			OriginalPathType = node.OriginalPathType;
			OriginalLRU = node.OriginalLRU;
			OriginalIBIT_ID = node.OriginalIBIT_ID;
			OriginalPolling = node.OriginalPolling;
		}
		public override DASH_Shape Clone()
		{
			return new IBITDecisionNode(this);
		}

		protected override void WriteCustomAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("ibit_id", IBIT_ID);
			// Written as "status_polling" and "lru_identity", while ScanAttributes reads "polling"
			// and "lru", so these names do not come back on import.
			writer.WriteAttributeString("status_polling", Polling.ToString().ToUpper());
			writer.WriteAttributeString("lru_identity", LRU);
		}

		protected override void WriteDASHNodeBody(XmlWriter writer)
		{
			writer.WriteStartElement("ibit_parameters");
			foreach(IBITParameter2 param in Parameters)
			{
				writer.WriteStartElement("parameter");
				writer.WriteAttributeString("value", param.Value);
				writer.WriteAttributeString("key", param.Key);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}


		protected override void WriteCustomAttributes(StringBuilder Xml)
		{
			Xml.AppendFormat(" ibit_id='{0}'", System.Security.SecurityElement.Escape(IBIT_ID));
			Xml.AppendFormat(" status_polling='{0}'", Polling.ToString().ToUpper());
			Xml.AppendFormat(" lru_identity='{0}'", System.Security.SecurityElement.Escape(LRU));
		}

		protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
		{
			// Tags are indented level spaces and parameters one more, each on a new line.
			string indentTag = "\r\n" + new string(' ', level);
			string indentAttribute = "\r\n" + new string(' ', level + 1);
			Xml.AppendFormat("{0}<ibit_parameters>", indentTag);
			foreach (IBITParameter2 param in Parameters)
			{
				Xml.AppendFormat("{0}<parameter value='{1}' key='{2}'/>"
				    , indentAttribute, System.Security.SecurityElement.Escape(param.Value), System.Security.SecurityElement.Escape(param.Key));
			}
			Xml.AppendFormat("{0}</ibit_parameters>", indentTag);
		}

		/// <summary>
		/// Read all of the IbitDecisionNode child specific node values from the reader.
		/// The values read here must be the exact opposite process from
		/// the <see cref="WriteChildFields(ProjectWriter)"/>.
		/// </summary>
		/// <param name="reader">The reader to extract the values from.</param>
		/// <remarks><para>
		/// The accessors to the field values encapsulated by this class should
		/// be used to set their values.
		/// </para><para>
		/// These accessors do not contain any side-effects, so any data are
		/// suitable.
		/// </para></remarks>
		protected override void ReadChildFields(ProjectReader reader)
		{
			reader.ReadInt16();
			// PathType is stored as one byte, so DASHPathType values must fit in a byte and keep
			// their numbers.
			PathType = (DASHPathType)reader.ReadByte();
			LRU = reader.ReadString();
			IBIT_ID = reader.ReadString();
			Polling = reader.ReadBoolean();
			// Read in place into the existing collection, in the same position WriteObject put it.
			reader.ReadClassData(Parameters);
			OriginalPathType = (DASHPathType)reader.ReadByte();
			OriginalLRU = reader.ReadString();
			OriginalIBIT_ID = reader.ReadString();
			OriginalPolling = reader.ReadBoolean();
		}

		/// <summary>
		/// Write all of the IBITDecisionNode specific node values from the writer.
		/// The values read here must be the exact opposite process from the
		/// <see cref="ReadChildFields(ProjectReader)"/>.
		/// </summary>
		/// <param name="writer">The writer to extract the values from.</param>
		/// <remarks><para>
		/// The accessors to the field values encapsulated by this class should
		/// be used to set their values.
		/// </para><para>
		/// These accessors do not contain any side-effects, so any data are
		/// suitable.
		/// </para></remarks>
		protected override int WriteChildFields(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			writer.Write((byte)PathType);
			int n = writer.WriteString(LRU)
				+ writer.WriteString(IBIT_ID);
			writer.Write(Polling);
			n += writer.WriteObject(Parameters);
			writer.Write((byte)OriginalPathType);
			n += writer.WriteString(OriginalLRU)
				+ writer.WriteString(OriginalIBIT_ID);
			writer.Write(OriginalPolling);
			// The 8 counts the version short (2), two path-type bytes and two booleans; the
			// booleans count as 2 each, which differs from the usual one-byte bool that
			// BinaryWriter writes.
			return n + 8;
		}
	}
}
