/*
 * Models a sub-function call shape with a function name, a path type and a sub-function type, plus
 * a step reference that is held in memory and copied by the clone constructor. Values arrive from
 * XML through ScanAttributes for attributes and Import for the node text, and leave as a single
 * function attribute. The binary format is versioned: version 101 adds the two path-type bytes,
 * and ReadChildFields reads them only when the stored version allows. SetOriginalValues snapshots
 * the three settings for Reset().
 */
using System;
using System.Xml;
using System.Text;

using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
	public class SubfunctionNode : DASH_Shape
	{
		public string Function { get; set; } = string.Empty;
		public DASHPathType PathType { get; set; }
		public SubfunctionType SubfunctionType { get; set; }
		AbstractStep? StepToCall { get; set; }
		//provide storage for Reset()
		string OriginalFunction = string.Empty;
		DASHPathType OriginalPathType;
		SubfunctionType OriginalSubfunctionType;

		//provide storage for Reset()
		public override void SetOriginalValues()
		{
			base.SetOriginalValues();

			OriginalFunction = Function;
			OriginalPathType = PathType;
			OriginalSubfunctionType = SubfunctionType;
		}

		public override string TypeName => "sub-function";
		public override DASHShapeType ShapeType => DASHShapeType.SubFunctionShape;
		public override string HeaderText => string.Format("Sub-Function {{{0}}}", NodeID);
		public override string DescriptionText => string.Format("Function: {0}", Function);

		public SubfunctionNode() : base() { }
		public SubfunctionNode(string function, int nodeID)
			: base(nodeID, string.Empty)
		{
			// Each new node gets a fresh Guid as its Name, and OriginalFunction is left empty, so
			// Function differs from its snapshot until SetOriginalValues runs.
			Name = Guid.NewGuid();
			Function = function;
			OriginalFunction = string.Empty;
		}
		public SubfunctionNode(string function, string testInstruction, int nodeID, AbstractStep stepToCall)
			: base(nodeID, testInstruction)
		{
			Name = Guid.NewGuid();
			Function = function;
			StepToCall = stepToCall;
			OriginalFunction = string.Empty;
		}

		/// <summary>
		/// scans for 1 attribute of a node
		/// </summary>
		/// <param name="name">The attribute name</param>
		/// <param name="value">The attribute value</param>
		public override void ScanAttributes(string name, string value)
		{
			// Attribute names are matched exactly and case-sensitively; any other attribute is
			// ignored without error.
			if (name.Equals("path_type"))			PathType = DASHPathTypeClass.Parse(value);
			else if (name.Equals("subfunc_type"))	SubfunctionType = SubfunctionTypeClass.Parse(value);
		}

		public override bool Import(MlReader reader, string NodeName)
		{
			// The whole current node value becomes the function name, and the call always reports
			// success.
			Function = reader.Reader.Value;
			return true;
		}

		public SubfunctionNode(SubfunctionNode subfunction)
			: base(subfunction)
		{
			Function = subfunction.Function;
			PathType = subfunction.PathType;
			SubfunctionType = subfunction.SubfunctionType;
			StepToCall = subfunction.StepToCall;
			OriginalFunction = subfunction.OriginalFunction;
			OriginalPathType = subfunction.OriginalPathType;
			OriginalSubfunctionType = subfunction.OriginalSubfunctionType;
		}
		public override DASH_Shape Clone() { return new SubfunctionNode(this); }

		protected override void WriteCustomAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("function", Function);
		}
		
		protected override void WriteCustomAttributes(StringBuilder Xml)
		{
			// The string is built by hand inside single quotes, so the name is passed through
			// SecurityElement.Escape; the XmlWriter overload relies on XmlWriter's own escaping.
			Xml.AppendFormat(" function='{0}'", System.Security.SecurityElement.Escape(Function));
		}

		//Shape DATA
		static readonly short FILEVER = 101;
		/// <summary>
		/// The field order must match WriteChildFields. The path types follow from version 101.
		/// </summary>
		protected override void ReadChildFields(ProjectReader reader)
		{
			//get file ver
			short version = reader.ReadInt16();

			//READ IT
			Function = reader.ReadString();
			SubfunctionType = (SubfunctionType)reader.ReadByte();
			OriginalFunction = reader.ReadString();
			OriginalSubfunctionType = (SubfunctionType)reader.ReadByte();
			// A stream written at version 100 ends after OriginalSubfunctionType, so for such data
			// PathType and OriginalPathType keep whatever values they already held.
			if (version >= 101)
			{
				PathType = (DASHPathType)reader.ReadByte();
				OriginalPathType = (DASHPathType)reader.ReadByte();
			}
		}

		protected override int WriteChildFields(ProjectWriter writer)
		{
			//write version
			writer.Write(FILEVER);

			//write it
			int sent = writer.WriteString(Function);
			writer.Write((byte)SubfunctionType);
			sent += writer.WriteString(OriginalFunction);
			writer.Write((byte)OriginalSubfunctionType);
			writer.Write((byte)PathType);
			writer.Write((byte)OriginalPathType);

			// 6 = 2 bytes of version plus one byte each for the current and original
			// SubfunctionType and PathType.
			return sent + 6;
		}
	}
}
