/*
 * Models a wait shape with a prompt key, append and skip flags, an image position, a wait time in
 * milliseconds with a raw float form, and a collection of pass conditions. Attributes arrive
 * through ScanAttributes and the two wait times through Import. Output writes the settings as
 * attributes and the conditions as pass_condition children. SetOriginalValues snapshots everything
 * for Reset(), including a clone of each condition, and HasLimitedChange compares the scalar
 * settings against that snapshot. Binary storage keeps the current values and the snapshot,
 * conditions included, but not PathType.
 */
using System.Text;
using System.Xml;

using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
	public class WaitForNode : DASH_Shape
	{
		public string PromptID { get; set; } = string.Empty;
		public bool Append { get; set; }
		public bool SkipButton { get; set; }
		public ImagePosition ImagePosition { get; set; }
		public PathType PathType { get; set; } = PathType.Next;
		public int WaitTime { get; set; }
		/// <summary>
		/// Filled only from the WaitTime_raw node; the XML writers emit only the millisecond
		/// WaitTime.
		/// </summary>
		public float WaitTime_Raw { get; set; }
		/// <summary>
		/// Created empty with the node and not reassigned by this class, so the clone constructor
		/// and ReadChildFields work on this same instance.
		/// </summary>
		public ConditionCollection Conditions { get; private set; } = new();

		//data storage for Reset()
		string OriginalPromptID = string.Empty;
		bool OriginalAppend;
		bool OriginalSkipButton;
		ImagePosition OriginalImagePosition;
		public PathType OriginalPathType = PathType.Next;
		int OriginalWaitTime;
		float OriginalWaitTime_Raw;
		readonly ConditionCollection OriginalConditions = new();

		//provide storage for Reset()
		public override void SetOriginalValues()
		{
			base.SetOriginalValues();

			OriginalPromptID = PromptID;
			OriginalAppend = Append;
			OriginalSkipButton = SkipButton;
			OriginalImagePosition = ImagePosition;
			OriginalPathType = PathType;
			OriginalWaitTime = WaitTime;
			OriginalWaitTime_Raw = WaitTime_Raw;

			// Clearing first keeps repeated calls from piling up old entries; each condition is
			// stored as its Clone() result rather than the live object.
			OriginalConditions.Clear();
			foreach(Condition cond in Conditions) {
				OriginalConditions.Add(cond.Clone());
			}
		}

		public override string TypeName => "wait_for";
		public override string HeaderText => string.Format("Wait {{{0}}}", NodeID);
		public override string DescriptionText
		{
			get
			{
				StringBuilder sb = new();
				sb.AppendFormat("Prompt Lookup ID: {0}", PromptID);
				sb.AppendFormat("\r\nImage Position: {0}", ImagePositionClass.ToDisplayValue(ImagePosition));
				sb.AppendFormat("\r\nAppend: {0}", Append.ToString().ToUpper());
				sb.AppendFormat("\r\nWait time(ms): {0}", WaitTime);
				// The SkipButton flag is shown under the label Progress Bar, matching the
				// progress_bar attribute it is read from.
				sb.AppendFormat("\r\nProgress Bar: {0}", SkipButton.ToString().ToUpper());
				return sb.ToString();
			}
		}
		public override DASHShapeType ShapeType => DASHShapeType.WaitFor;

		/// <summary>
		/// Conditions and PathType are not compared, so editing only those is not reported here.
		/// </summary>
		public override bool HasLimitedChange
		{
			get
			{
				//changes in the base count as changes
				if(base.HasLimitedChange)
				{
					return true;
				}

				//changes to prompt_id
				if (PromptID != OriginalPromptID)
				{
					return true;
				}
				
				//changes to append
				if (OriginalAppend != Append)
				{
					return true;
				}

				//changes to skip_visible
				if (SkipButton != OriginalSkipButton)
				{
					return true;
				}

				//changes to image position
				if (ImagePosition != OriginalImagePosition)
				{
					return true;
				}

				//changes to the wait time(ms)
				if (WaitTime != OriginalWaitTime)
				{
					return true;
				}

				//changes to the wait time(raw)
				if (WaitTime_Raw != OriginalWaitTime_Raw)
				{
					return true;
				}

				//no changes
				return false;
			}
		}

		public WaitForNode() : base() { }

		/// <summary>
		/// Names are lowered first, so "Prompt_ID" and "prompt_id" match alike; unknown names are
		/// ignored.
		/// </summary>
		public override void ScanAttributes(string name, string value)
		{
			//switch on name
			switch(name.ToLower())
			{
				//wait prompt id
				case "prompt_id":
				{
					PromptID = value;
					break;
				}

				//append button
				case "append":
				{
					// When the text is not a valid bool, the existing Append value is kept, unlike
					// UserDecisionNode, which sets false.
					if(bool.TryParse(value, out bool result))
					Append = result;
					break;
				}

				//skip button
				case "progress_bar":
				{
					if(bool.TryParse(value, out bool result))
					SkipButton = result;
					break;
				}

				//image position
				case "image_pos":
				{
					ImagePosition = ImagePositionClass.Parse(value);
					break;
				}
			}
		}

		/// <summary>
		/// Node names here are matched case-sensitively, unlike the attribute names in
		/// ScanAttributes.
		/// </summary>
		public override bool Import(MlReader reader, string NodeName)
		{
			//wait time (ms)
			if (NodeName.Equals("WaitTime_ms")) WaitTime = reader.ReadIntNodeValue(NodeName);

			//wait time (raw)
			else if (NodeName.Equals("WaitTime_raw")) WaitTime_Raw = reader.ReadFloatNodeValue(NodeName);

			//not our options
			else return false;

			return true;
		}

		#region Cloning

		private WaitForNode(WaitForNode node) : base(node)
		{
			PromptID = node.PromptID;
			Append = node.Append;
			SkipButton = node.SkipButton;
			ImagePosition = node.ImagePosition;
			PathType = node.PathType;
			WaitTime = node.WaitTime;
			WaitTime_Raw = node.WaitTime_Raw;

			// Conditions starts empty in this new instance, so the cloned entries are appended
			// without clearing it.
			foreach(Condition cond in node.Conditions) {
				Conditions.Add(cond.Clone());
			}

			OriginalPromptID = node.OriginalPromptID;
			OriginalAppend = node.OriginalAppend;
			OriginalSkipButton = node.OriginalSkipButton;
			OriginalImagePosition = node.OriginalImagePosition;
			OriginalPathType = node.OriginalPathType;
			OriginalWaitTime = node.OriginalWaitTime;
			OriginalWaitTime_Raw = node.OriginalWaitTime_Raw;
			
			foreach(Condition cond in node.OriginalConditions) {
				OriginalConditions.Add(cond.Clone());
			}
		}

		public override DASH_Shape Clone() { return new WaitForNode(this); }
		#endregion

		protected override void WriteCustomAttributes(XmlWriter writer)
		{
			// Written as skip_visible although it is read from progress_bar; both booleans are
			// upper-cased to "TRUE" or "FALSE".
			writer.WriteAttributeString("skip_visible", SkipButton.ToString().ToUpper());
			writer.WriteAttributeString("append", Append.ToString().ToUpper());
			writer.WriteAttributeString("timeout_value", WaitTime.ToString());
			writer.WriteAttributeString("image_position", ImagePositionClass.ToXmlString(ImagePosition));
			writer.WriteAttributeString("statement_key", PromptID);
		}

		protected override void WriteDASHNodeBody(XmlWriter writer)
		{
			Conditions.WriteDASHXml(writer, "pass_condition");
		}

		protected override void WriteCustomAttributes(StringBuilder Xml)
		{
			Xml.AppendFormat(" skip_visible='{0}'", SkipButton.ToString().ToUpper());
			Xml.AppendFormat(" append='{0}'", Append.ToString().ToUpper());
			Xml.AppendFormat(" timeout_value='{0}'", WaitTime.ToString());
			Xml.AppendFormat(" image_position='{0}'", ImagePositionClass.ToXmlString(ImagePosition));
			// Escaped because the hand-built attribute sits inside single quotes.
			Xml.AppendFormat(" statement_key='{0}'", System.Security.SecurityElement.Escape(PromptID));
		}

		protected override void WriteDASHNodeBody(StringBuilder Xml, int level)
		{
			Conditions.WriteDASHXml(Xml, level, "pass_condition");
		}

		#region EVRALIX Reader/Writer
		static readonly short FILEVER = 100;

		/// <summary>
		/// The version short is read and not checked; the field order must mirror WriteChildFields
		/// exactly.
		/// </summary>
		protected override void ReadChildFields(ProjectReader reader)
		{
			//get file ver
			reader.ReadInt16();

			//READ IT
			PromptID = reader.ReadString();
			Append = reader.ReadBoolean();
			SkipButton = reader.ReadBoolean();
			ImagePosition = (ImagePosition)reader.ReadByte();
			WaitTime = reader.ReadInt32();
			WaitTime_Raw = reader.ReadSingle();
			// The collection is passed to ReadClassData rather than assigned, so its place in the
			// stream must match the WriteObject call in WriteChildFields.
			reader.ReadClassData(Conditions);

			OriginalPromptID = reader.ReadString();
			OriginalAppend = reader.ReadBoolean();
			OriginalSkipButton = reader.ReadBoolean();
			OriginalImagePosition = (ImagePosition)reader.ReadByte();
			OriginalWaitTime = reader.ReadInt32();
			OriginalWaitTime_Raw = reader.ReadSingle();
			reader.ReadClassData(OriginalConditions);
		}

		protected override int WriteChildFields(ProjectWriter writer)
		{
			//write version
			writer.Write(FILEVER);

			//write it
			int sent = writer.WriteString(PromptID);
			writer.Write(Append);
			writer.Write(SkipButton);
			writer.Write((byte)ImagePosition);
			writer.Write(WaitTime);
			writer.Write(WaitTime_Raw);
			// WriteObject's return value is added to the count, so the collection's own byte size
			// is included alongside the strings.
			sent += writer.WriteObject(Conditions);

			sent += writer.WriteString(OriginalPromptID);
			writer.Write(OriginalAppend);
			writer.Write(OriginalSkipButton);
			writer.Write((byte)OriginalImagePosition);
			writer.Write(OriginalWaitTime);
			writer.Write(OriginalWaitTime_Raw);
			return sent + writer.WriteObject(OriginalConditions) + 12;
		}
		#endregion
	}
}
