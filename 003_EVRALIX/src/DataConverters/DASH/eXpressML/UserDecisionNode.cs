/*
 * Models a user decision shape: a prompt lookup key, append and back-button flags, an image
 * position, a path type and three next-action settings. XML input comes through ScanAttributes for
 * attributes and through Import for the On_Next, On_YesPass and On_NoFail child nodes. Output
 * writes the prompt, append and image position as attributes and the back-button flag as a child
 * buttons element. SetOriginalValues snapshots every setting for Reset(). The binary format stores
 * the scalar settings and their snapshots but not the next actions.
 */
using System.Xml;
using System.Text;

using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Tests.Implement;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
	public class UserDecisionNode : DASH_Shape
	{
		//data storage for Reset()
		string OriginalPromptID = string.Empty;
		bool OriginalAppend;
		bool OriginalBackButton;
		/// <summary>
		/// Starts as binary to match the PathType default, so current and snapshot agree before
		/// SetOriginalValues runs.
		/// </summary>
		DASHPathType OriginalPathType = DASHPathType.binary;
		ImagePosition OriginalImagePosition;
		public NextAction OriginalOn_Next;
		public NextAction OriginalOn_YesPass;
		public NextAction OriginalOn_NoFail;

		//provide storage for Reset()
		public override void SetOriginalValues()
		{
			base.SetOriginalValues();

			OriginalPromptID = PromptID;
			OriginalAppend = Append;
			OriginalBackButton = BackButton;
			OriginalImagePosition = ImagePosition;
			OriginalPathType = PathType;
			OriginalOn_Next = On_Next;
			OriginalOn_YesPass = On_YesPass;
			OriginalOn_NoFail = On_NoFail;
		}

		public string PromptID { get; set; } = string.Empty;
		public bool Append { get; set; }
		public bool BackButton { get; set; }
		public DASHPathType PathType { get; set; } = DASHPathType.binary;
		public ImagePosition ImagePosition { get; set; }
		public NextAction On_Next { get; set; }
		public NextAction On_YesPass { get; set; }
		public NextAction On_NoFail { get; set; }
		public Statement? ParsedStatement { get; set; }

		public override string TypeName => "user_decision";
		public override string HeaderText => string.Format("User Decision {{{0}}}", NodeID);
		/// <summary>
		/// Booleans are upper-cased, so an Append of true shows as "Append: TRUE".
		/// </summary>
		public override string DescriptionText =>
			string.Format(
				"Prompt Lookup ID: {0}\r\nImage Position: {1}\r\nAppend: {2}\r\nShow Backup Button: {3}",
				PromptID, ImagePosition.ToString(), Append.ToString().ToUpper(), BackButton.ToString().ToUpper());
		public override DASHShapeType ShapeType => DASHShapeType.UserDecisionShape;

		///<summary>Doesn't need a sequencial shape</summary>
		public override bool IsSequencialShape => false;

		public UserDecisionNode() : base()  {	}
		private UserDecisionNode(UserDecisionNode node) :
			base(node)
		{
			PromptID = node.PromptID;
			Append = node.Append;
			BackButton = node.BackButton;
			ImagePosition = node.ImagePosition;
			PathType = node.PathType;
			On_Next = node.On_Next;
			On_YesPass = node.On_YesPass;
			On_NoFail = node.On_NoFail;
			ParsedStatement = node.ParsedStatement;

			OriginalPromptID = node.OriginalPromptID;
			OriginalAppend = node.OriginalAppend;
			OriginalBackButton = node.OriginalBackButton;
			OriginalImagePosition = node.OriginalImagePosition;
			OriginalPathType = node.OriginalPathType;
			OriginalOn_Next = node.OriginalOn_Next;
			OriginalOn_YesPass = node.OriginalOn_YesPass;
			OriginalOn_NoFail = node.OriginalOn_NoFail;
		}

		public override DASH_Shape Clone() { return new UserDecisionNode(this); }

		public override void ScanAttributes(string name, string value)
		{
			// Reads prompt_id and image_pos, while the writers emit statement_key and
			// image_position, so the input and output attribute names differ.
			if (name.Equals("prompt_id"))			PromptID = value;
			else if (name.Equals("append"))			Append = ParseBool(value);
			else if (name.Equals("back_button"))	BackButton = ParseBool(value);
			else if (name.Equals("image_pos"))		ImagePosition = ImagePositionClass.Parse(value);
			else if (name.Equals("path_type"))		PathType = DASHPathTypeClass.Parse(value);
		}

		public override bool Import(MlReader reader, string NodeName)
		{
			// Each action node is read through ReadClassData; any other node name returns false to
			// signal that it was not consumed here.
			if (NodeName.Equals("On_Next"))				On_Next = reader.ReadClassData<NextAction>(NodeName);
			else if (NodeName.Equals("On_YesPass"))		On_YesPass = reader.ReadClassData<NextAction>(NodeName);
			else if (NodeName.Equals("On_NoFail"))		On_NoFail = reader.ReadClassData<NextAction>(NodeName);
			else return false;
			return true;
		}

		#region Parse Values
		private static bool ParseBool(string value)
		{
			// Any text bool.TryParse rejects, such as "yes", becomes false rather than raising an
			// error.
			if (bool.TryParse(value, out bool Result))	return Result;
			else										return false;
		}
		#endregion

		protected override void WriteCustomAttributes(XmlWriter writer)
		{
			writer.WriteAttributeString("statement_key", PromptID);
			// Unlike the button flag, this is written with the default bool text, such as "True",
			// and is not upper-cased.
			writer.WriteAttributeString("append", Append.ToString());
			writer.WriteAttributeString("image_position", ImagePositionClass.ToXmlString(ImagePosition));
		}

		protected override void WriteDASHNodeBody(XmlWriter writer)
		{
			writer.WriteStartElement("buttons");
			writer.WriteAttributeString("back_visible", BackButton.ToString().ToUpper());
			writer.WriteEndElement();
		}

		protected override void WriteCustomAttributes(StringBuilder Xml)
		{
			// Placeholder {2} takes the escaped PromptID, {0} takes Append and {1} takes the image
			// position string, so the argument order differs from the attribute order.
			Xml.AppendFormat(" statement_key='{2}' append='{0}' image_position='{1}'",
				Append, ImagePositionClass.ToXmlString(ImagePosition), System.Security.SecurityElement.Escape(PromptID));
		}

		protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
		{
			//create line break and offset line
			string offsetstr = "\r\n" + new string(' ', level);
			// With level 4 and BackButton true, this appends a line break, four spaces and
			// "<buttons back_visible='TRUE'/>".
			Xml.AppendFormat("{0}<buttons back_visible='{1}'/>",
				offsetstr, BackButton.ToString().ToUpper());
		}

		static readonly short FILEVER = 100;
		/// <summary>
		/// The version short is read and not checked, and the field order must mirror
		/// WriteChildFields exactly.
		/// </summary>
		protected override void ReadChildFields(ProjectReader reader)
		{
			//get file ver
			reader.ReadInt16();

			//READ IT
			PromptID = reader.ReadString();
			Append = reader.ReadBoolean();
			BackButton = reader.ReadBoolean();
			ImagePosition = (ImagePosition)reader.ReadByte();
			PathType = (DASHPathType)reader.ReadByte();

			OriginalPromptID = reader.ReadString();
			OriginalAppend = reader.ReadBoolean();
			OriginalBackButton = reader.ReadBoolean();
			OriginalImagePosition = (ImagePosition)reader.ReadByte();
			OriginalPathType = (DASHPathType)reader.ReadByte();
		}

		protected override int WriteChildFields(ProjectWriter writer)
		{
			//write version
			writer.Write(FILEVER);

			//write it
			int sent = writer.WriteString(PromptID);
			writer.Write(Append);
			writer.Write(BackButton);
			writer.Write((byte)ImagePosition);
			writer.Write((byte)PathType);

			sent += writer.WriteString(OriginalPromptID);
			writer.Write(OriginalAppend);
			writer.Write(OriginalBackButton);
			writer.Write((byte)OriginalImagePosition);
			writer.Write((byte)OriginalPathType);

			// The fixed 10 bytes are the 2-byte version plus eight one-byte values: two bools and
			// two enum bytes for the current settings, and the same four for the snapshot.
			return sent + 10;
		}
	}
}
