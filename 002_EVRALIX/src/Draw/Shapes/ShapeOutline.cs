using SkiaSharp;
using EVRALIX.Xml;

namespace EVRALIX.Draw.Shapes
{
    /// <summary>
    /// Border settings of a shape: visibility, weight and color.
    /// </summary>
    public class ShapeOutline: IXmlReader
    {
        /// <summary>
        /// Indicates whether the shape border is visible of not.
        /// </summary>
        public bool      IsVisible { get; set; }

        /// <summary>
        /// The shape border weight when visible.
        /// </summary>
        public float     Weight { get; set; }

        /// <summary>
        /// Color of the shape border when visible.
        /// </summary>
        public SKColor   Color { get; set; }

        /// <summary>
        /// Contructor that sets up default values.
        /// </summary>
        public ShapeOutline()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize to documented defaults.
        /// </summary>
        public void Initialize() {
            // Import only overwrites the values whose nodes it reads, so these defaults stay for
            // the rest.
            IsVisible = true;
            Weight    = 1.0f;
            Color     = SKColors.Black; }

        /// <summary>
        /// Draw path in the current outline weight and color.
        /// </summary>
        /// <param name="canvas">Skia Sharp drawing canvas.</param>
        /// <param name="path">Path to draw.</param>
        public void PaintPath(SKCanvas canvas, SKPath path)
        {
            // An invisible outline draws nothing; the paint is created and disposed within each
            // call.
            if (IsVisible)
                using (SKPaint  paint = new SKPaint())
                {
                    paint.Color       = Color;
                    paint.StrokeWidth = Weight;
                    // Stroke only, so the path interior is never filled here; a Weight of zero
                    // gives Skia's one-pixel hairline.
                    paint.IsStroke    = true;
                    canvas.DrawPath(path, paint);
                }
        }

        public bool Import(MlReader reader, string NodeName)
        {
            // Unknown or differently cased node names return false without reading, leaving the
            // node for the caller.
            if      (NodeName.Equals("IsVisible")) { IsVisible = reader.ReadBooleanNodeValue(NodeName); }
            else if (NodeName.Equals("Weight"))    { Weight    = reader.ReadFloatNodeValue(NodeName); }
            else if (NodeName.Equals("Color"))     { Color = ParseData.ReadSKColorNodeValue(reader, NodeName); }
            else return false;

                return true;
        }
    }
}
