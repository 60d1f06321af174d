/*
 * Models the start shape of a DASH diagram, holding a prefix and a background delay alongside the
 * base shape data. It writes these as optional XML attributes, through either an XmlWriter or a
 * hand-built string. It also saves them to the project binary format together with their Reset()
 * snapshots. SetOriginalValues captures the snapshot that HasLimitedChange compares against, and
 * cloning copies both the current and the original values.
 */
using System.Xml;
using System.Text;

using EVRALIX.Serialization;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
	public class StartNode : DASH_Shape
	{
		public string Prefix { get; set; } = string.Empty;
		public int BackgroundDelay { get; set; }
		//provide storage for Reset()
		public string OriginalPrefix { get; set; } = string.Empty;
		public int OriginalBackgroundDelay { get; set; }

		//provide storage for Reset()
		public override void SetOriginalValues()
		{
			base.SetOriginalValues();

			OriginalPrefix = Prefix;
			OriginalBackgroundDelay = BackgroundDelay;
		}

		public override string TypeName => "start";
		/// <summary>
		/// The doubled braces emit literal braces, so NodeID 1 gives "Start {1}".
		/// </summary>
		public override string HeaderText => string.Format("Start {{{0}}}", NodeID);
		public override string DescriptionText => string.Empty;
		public override DASHShapeType ShapeType => DASHShapeType.StartShape;

		/// <summary>
		/// Only the background delay is compared; a changed Prefix alone is not reported here, and
		/// the base check is not consulted.
		/// </summary>
		public override bool HasLimitedChange {
			get {
				//if we changed the background gap
				if (BackgroundDelay != OriginalBackgroundDelay) {
					return true;
				}
				//no changes
				else {
					return false;
				}
			}
		}

		public StartNode() { }
		/// <summary>
		/// Passes node ID 1 and an empty string to the base, so every start node made through this
		/// constructor gets ID 1.
		/// </summary>
		internal StartNode(string prefix, int backgroundDelay)
			: base(1, string.Empty)
		{
			Prefix = prefix;
			BackgroundDelay = backgroundDelay;
		}

		#region Cloning

		private StartNode(StartNode start)
			: base(start)
		{
			Prefix = start.Prefix;
			OriginalPrefix = start.OriginalPrefix;

			BackgroundDelay = start.BackgroundDelay;
			OriginalBackgroundDelay = start.OriginalBackgroundDelay;
		}

		public override DASH_Shape Clone() { return new StartNode(this); }
		#endregion

		/// <summary>
		/// Creates a start node with one pathtype
		/// from the start node to the shape connected
		/// </summary>
		/// <param name="prefix"></param>
		/// <param name="backgroundDelay"></param>
		/// <param name="nextNodePath"></param>
		/// <returns></returns>
		public static StartNode GetNewStartShape(
			string prefix, int backgroundDelay, out PathNode nextNodePath)
		{
			//create new node
			StartNode node = new(prefix, backgroundDelay);

			//add one next path
			nextNodePath = node.AddPathNode(PathType.Next);

			//return node
			return node;
		}


		protected override void WriteCustomAttributes(XmlWriter writer)
		{
			// A delay of zero or less is left out of the output entirely, as is a null, empty or
			// whitespace prefix.
			if (BackgroundDelay > 0) {
				writer.WriteAttributeString("delay", BackgroundDelay.ToString());
			}

			if (!string.IsNullOrWhiteSpace(Prefix)) {
				writer.WriteAttributeString("prefix", Prefix);
			}
		}

		protected override void WriteCustomAttributes(StringBuilder Xml)
		{
			if (BackgroundDelay > 0) {
				// For BackgroundDelay 250 and a blank Prefix, this method appends only "
				// delay='250'".
				Xml.Append($" delay='{BackgroundDelay}'");
			}

			if (!string.IsNullOrWhiteSpace(Prefix)) {
				Xml.Append($" prefix='{Prefix}'");
			}
		}

		//Shape DATA
		static readonly short FILEVER = 100;

		/// <summary>
		/// Fields must be read in the same order WriteChildFields wrote them; the leading version
		/// short is read and not checked.
		/// </summary>
		protected override void ReadChildFields(ProjectReader reader)
		{
			//get file ver
			reader.ReadInt16();

			//READ IT
			Prefix = reader.ReadString();
			BackgroundDelay = reader.ReadInt32();
			OriginalPrefix = reader.ReadString();
			OriginalBackgroundDelay = reader.ReadInt32();
		}

		protected override int WriteChildFields(ProjectWriter writer)
		{
			//write version
			writer.Write(FILEVER);

			//write it
			int sent = writer.WriteString(Prefix);
			writer.Write(BackgroundDelay);
			sent += writer.WriteString(OriginalPrefix);
			writer.Write(OriginalBackgroundDelay);

			// The fixed part is 10 bytes: the 2-byte version plus the two 4-byte ints, with the
			// string sizes coming from WriteString.
			return sent + sizeof(short) * 5;
		}
	}
}
