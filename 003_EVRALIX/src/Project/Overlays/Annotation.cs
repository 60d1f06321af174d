/*
 * Holds an overlay annotation made of an optional shape, text, a reference label, leader lines and
 * usage data, and moves it to and from XML. Reading goes through three steps: InitializeReader
 * resets the font fields, Import is called once per child node name, and ReaderPostProcessing
 * builds Font from what was read. WriteXml emits the same node names that Import accepts. Paint
 * draws only the shape, scaled by the layout zoom, and Dispose detaches every UpdateStateChanged
 * subscriber.
 */
using System.Xml;
using SkiaSharp;
using EVRALIX.Xml;
using EVRALIX.Utility;
using EVRALIX.Draw.Shapes;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Types;
using EVRALIX.Project.Design;
using EVRALIX.Project.Overlays.VectorElements;
using Avalonia.Controls;

namespace EVRALIX.Project.Overlays
{
	/// <summary>
	/// The Annotation object presents a shape, text and leader lines on the Overlay.
	/// </summary>
	public sealed class Annotation: IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing, IDisposable
	{
		public event EventHandler? UpdateStateChanged;

		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}

		#region ================== Instance Properties

		public bool ShowText { get; set; }
		public bool ShowReference { get; set; }

		public SKRectI Bounds { get; set; }

		public Shape? Shape { get; set; }

		public SKFont? Font { get; set; }
		/// <summary>
		/// These three fields only collect font settings while reading. Font is built from them in
		/// ReaderPostProcessing, so changing them later does not change Font.
		/// </summary>
		private string fontFamily = "Arial";
		private float fontSize = 12F;
		private SKFontStyle fontStyle = SKFontStyle.Normal;


		public string Text { get; set; } = string.Empty;

		public string Reference { get; set; } = string.Empty;

		public List<LeaderLine> Leaders { get; set; } = new List<LeaderLine>();

		public bool IsGeneralUsage { get; set; } = true;

		public Usage Usage { get; set; } = new Usage();

		#endregion

		#region ================== Constructor / Destructor

		public Annotation()
		{
		}

		#region IDisposable Implementation

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			// GetInvocationList returns a snapshot, so each handler can be removed while looping.
			// Afterwards the annotation holds no references to its subscribers.
			if (disposing && UpdateStateChanged != null)
				foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
					UpdateStateChanged -= d;
		}

		#endregion

		#endregion

		public bool HasUsage(UsageType usageType, int usageID) { return Usage.HasUsage(usageType, usageID); }


        #region ================== Static Utility Methods

        /// <summary>
        /// When IsRotated, width and height swap and the origin moves to 0,0. For example, rect
        /// (10,20,110,70), which is 100x50, becomes (0,0,50,100). Otherwise rect is used unchanged.
        /// </summary>
        private static SKPath? Rectangle(SKRectI rect, bool IsRotated)
        {
			SKRectI kr;

			if (IsRotated)
			{
				kr = new SKRectI(0, 0, rect.Height, rect.Width);
			}
			else
			{
				kr = rect;
			}

			SKPath path = new SKPath();
			path.AddRect(kr);

			return path;
        }

		private static void RotatedReference(SKRectI rect, bool IsRotated, out int xb, out int yb)
		{
			if (!IsRotated)
			{
				xb = rect.Width;
				yb = rect.Height;
			}
			else
			{
				xb = rect.Width;
				yb = rect.Height;
			}
		}

        #endregion

        #region ================== Instance Methods

		// The Paint method is used to paint a View of the Overlay.
		public void Paint(ViewLayout layout)
		{
			// With no canvas there is nothing to draw on, so painting stops here.
			SKCanvas? canvas = layout.Canvas;
			if (canvas == null)
				return;

			float zoom = (float)layout.Zoom;

			// Only the shape is drawn. It is given the layout zoom so it scales with the view.
			Shape?.Paint(canvas, zoom);
		}


		public override string ToString()
		{
			return string.Format("Annotation: Reference {0} - {1}", this.Reference, this.Text);
		}

		#endregion

		#region -------------------- Xml Reader Interface

		/// <summary>
		/// Resetting to the defaults means an annotation whose XML lacks FontFamily, FontSize or
		/// FontStyle still gets Arial, 12, normal when the font is built.
		/// </summary>
		void IXmlReaderPreProcess.InitializeReader(MlReader reader)
		{
			// Initialize the Font to Arial, 12, normal.
			fontFamily = "Arial";
			fontSize = 12F;
			fontStyle = SKFontStyle.Normal;
		}

		/// <summary>
		/// Returns true when the node name is recognised and read, and false otherwise. Node names
		/// are compared case-sensitively.
		/// </summary>
		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
            if (NodeName.Equals("Text"))
                Text = reader.ReadTextNodeValue(NodeName) ?? string.Empty;

            else if (NodeName.Equals("Reference"))
                Reference = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("ShowText"))
                ShowText = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("ShowReference"))
                ShowReference = reader.ReadBooleanNodeValue(NodeName);

            else if (NodeName.Equals("LeadersOnly"))
            {
                // LeadersOnly discards any shape read so far, leaving only the leaders. The node's
                // content is consumed without being used.
                Shape = null;
                reader.ReadToEndElement(NodeName);
            }

            else if (NodeName.Equals("Ellipse"))
                Shape = reader.ReadClassData<ShapeEllipse>(NodeName);
            else if (NodeName.Equals("Triangle"))
                Shape = reader.ReadClassData<ShapeTriangle>(NodeName);
            else if (NodeName.Equals("Rectangle"))
                Shape = reader.ReadClassData<ShapeRectangle>(NodeName);
            else if (NodeName.Equals("Hexagon"))
                Shape = reader.ReadClassData<ShapeHexagon>(NodeName);
            else if (NodeName.Equals("Octagon"))
                Shape = reader.ReadClassData<ShapeOctagon>(NodeName);
            else if (NodeName.Equals("RoundedRectangle"))
                Shape = reader.ReadClassData<ShapeRoundedRectangle>(NodeName);
            else if (NodeName.Equals("Pointing1"))
                Shape = reader.ReadClassData<ShapePointing1>(NodeName);

            else if (NodeName.Equals("Leader") || NodeName.Equals("LeaderLine"))
                Leaders.Add(reader.ReadClassData<LeaderLine>(NodeName));
            else if (NodeName.Equals("FontFamily"))
                fontFamily = reader.ReadTextNodeValue(NodeName) ?? "Arial";
            else if (NodeName.Equals("FontStyle"))
            {
                // The style is matched by substring, case-sensitively. "Bold, Italic" gives
                // BoldItalic, "Bold" gives Bold, and a missing value falls back to "Normal" and
                // gives Normal. Lowercase "bold" would also give Normal.
                string styleText = reader.ReadTextNodeValue(NodeName) ?? "Normal";
                bool bold = styleText.Contains("Bold");
                bool italic = styleText.Contains("Italic");
                fontStyle = bold && italic ? SKFontStyle.BoldItalic : bold ? SKFontStyle.Bold : italic ? SKFontStyle.Italic : SKFontStyle.Normal;
            }
            else if (NodeName.Equals("FontSize"))
                fontSize = reader.ReadFloatNodeValue(NodeName);

            else if (NodeName.Equals("Usage"))
                Usage = reader.ReadClassData<Usage>(NodeName);
			else return false;

            return true;
        }
		/// <summary>
		/// The font is created only after all nodes are read, because family, style and size arrive
		/// as separate nodes in any order. SKFont is given a horizontal scale of 1 and no skew.
		/// </summary>
		void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
		{
			// Create the Font with the current Font details as the properties are externally assigned.
			var tf = SKTypeface.FromFamilyName(fontFamily, fontStyle);
			Font = new SKFont(tf, fontSize, 1, 0);
		}

		/// <summary>
		/// Writes the nodes that Import reads. Leaders are written by LeaderLine under its own
		/// "LeaderLine" name, which Import reads as well as "Leader".
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			// A null Shape writes no shape node, so reading the XML back leaves Shape null. Each
			// leader writes its own node, which Import appends to Leaders.
			writer.WriteStartElement("Annotation");
			writer.WriteElementString("Text", Text);
			writer.WriteElementString("Reference", Reference);
			writer.WriteElementString("ShowText", ShowText.ToString());
			writer.WriteElementString("ShowReference", ShowReference.ToString());
			Shape?.WriteXml(writer);
			foreach (LeaderLine leader in Leaders)
				leader.WriteXml(writer);
			writer.WriteElementString("FontFamily", fontFamily);
			// A weight of 700 or more counts as bold, and any slant other than upright counts as
			// italic. The strings written match what the FontStyle branch in Import looks for, so
			// BoldItalic is written as "Bold, Italic" and read back as BoldItalic.
			bool bold = fontStyle.Weight >= (int)SKFontStyleWeight.Bold;
			bool italic = fontStyle.Slant != SKFontStyleSlant.Upright;
			writer.WriteElementString("FontStyle", bold && italic ? "Bold, Italic" : bold ? "Bold" : italic ? "Italic" : "Normal");
			writer.WriteElementString("FontSize", fontSize.ToString());
			Usage.WriteXml(writer);
			writer.WriteEndElement();
		}

		#endregion
	}
}
