using System;
using System.Text;
using System.Text.Json;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// Restart step that names a function to run; only Function is tracked for changes beyond the
    /// base shape.
    /// </summary>
    public class FITRestartNode : DASH_Shape
    {
        private static readonly short FILEVER = 100;

		public override void SetOriginalValues()
		{
			base.SetOriginalValues();
			OriginalFunction = Function;
		}
		private string OriginalFunction = string.Empty;

		public override string TypeName
		{
			get { return "fit_restart"; }
		}

		public override DASHShapeType ShapeType
		{
			get	 { return DASHShapeType.FITRestartShape; }
		}

		public override string HeaderText
		{
			get { return string.Format("FIT Restart {{{0}}}", NodeID); }
		}

		public override string DescriptionText
		{
			get	{ return string.Format("Function: {0}", Function); }
		}


		/// <summary>
		/// A string containing the name of the function to run for a statistics
		/// type report.
		/// </summary>
		public string Function { get; set; } = string.Empty;

		/// <summary>
		/// Construct a empty <see cref="FITRestartNode"/>
		/// </summary>
		public FITRestartNode() : base()
		{
		}

        /// <summary>
        /// Construct a <see cref="FITRestartNode"/> from the passed field values.
        /// </summary>
        /// <param name="function">A string containing the name of the function.</param>
        /// <param name="testInstruction">The instructions describing what this function
        /// should do.</param>
        /// <param name="nodeID">The identifier used to unambiguously name
        /// this <see cref="DASH_Shape"/>.</param>
        public FITRestartNode(string function, string testInstruction, int nodeID) : base(nodeID, testInstruction)
		{
			Function = function;
			// Original set to empty so a node built with a function already counts as changed.
			OriginalFunction = string.Empty;
		}

		public override void ScanAttributes(string name, string value)
		{
			// Exact, case-sensitive match, unlike the lower-casing used by the other shapes.
			if (name.Equals("function"))
			{
				Function = value;
			}
		}

		public FITRestartNode(FITRestartNode node) : base(node)
		{
			Function = node.Function;
			OriginalFunction = node.OriginalFunction;
        }
        public override DASH_Shape Clone()
		{
            return new FITRestartNode(this);
		}
		protected override void WriteCustomAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("function", Function);
		}

		protected override void WriteCustomAttributes(StringBuilder Xml)
		{
			Xml.AppendFormat(" function='{0}'", System.Security.SecurityElement.Escape(Function));
		}

		/// <summary>
		/// Read all of the  child specific node values from the reader.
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
			// Skips the version short; must stay in step with WriteChildFields.
			reader.ReadInt16();
			Function = reader.ReadString();
			OriginalFunction = reader.ReadString();
		}

		/// <summary>
		/// Write all of the FITRestartNode specific node values from the writer.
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
			// The 2 counts the FILEVER short written before the strings.
			return writer.WriteString(Function)
				 + writer.WriteString(OriginalFunction)
				 + 2;
		}
	}
}
