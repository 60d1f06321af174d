using System;
using System.Text;

using EVRALIX.Xml;

namespace EVRALIX.Draw.Shapes
{
    /// <summary>
    /// The Shape Orientation class maintains the flip and rotation state
    /// of a shape: vertical and horizontal flips plus an optional rotation.
    /// </summary>
    public class ShapeOrientation: IXmlReader
    {
        /// <summary>
        /// True when it the shape has been flipped about its own vertical center line.
        /// Flipping is about a vertical line going from top to bottom of the shape.
        /// </summary>
        public bool    IsHorzFlipped;

        /// <summary>
        /// True when it the shape has been flipped about its own horizontal center line. 
        /// Flipping is about a horizontal line going from left to right of the shape.
        /// </summary>
        public bool    IsVertFlipped;

        /// <summary>
        /// If true the shape has been rotated by Rotation degrees.
        /// </summary>
        public bool    IsRotated;

        /// <summary>
        /// Rotation in degrees. This value is typically set in conjunction with the IsRotated parameter.
        /// </summary>
        public double  Rotation;

        /// <summary>
        /// Constructor with all shape parameters as zero.
        /// </summary>
        public ShapeOrientation()
        {
            Initialize();
        }

        /// <summary>
        /// Restores the same state the parameterless constructor gives: no flips, not rotated, zero
        /// degrees.
        /// </summary>
        public void Initialize() {
            IsHorzFlipped = false;
            IsVertFlipped = false;
            IsRotated = false; 
            Rotation = 0.0; }

        /// <summary>
        /// Constructor with no flipping.
        /// </summary>
        /// <param name="IsRotated">True when a rotation value exists.</param>
        /// <param name="Rotation">Rotation in degrees</param>
        public ShapeOrientation(bool IsRotated, double Rotation)
        {
            IsHorzFlipped = false;
            IsVertFlipped = false;
            // IsRotated and Rotation are stored as given; nothing checks they agree, so a nonzero
            // Rotation with IsRotated false can exist.
            this.IsRotated = IsRotated;
            this.Rotation = Rotation;
        }

        /// <summary>
        /// Constructor with all shape parameters given.
        /// </summary>
        /// <param name="IsHorzFlipped">True when it the shape has been flipped about its own vertical center line.</param>
        /// <param name="IsVertFlipped">True when it the shape has been flipped about its own horizontal center line.</param>
        /// <param name="IsRotated">True when a rotation value exists.</param>
        /// <param name="Rotation">Rotation in degrees</param>
        public ShapeOrientation(bool IsHorzFlipped, bool IsVertFlipped, bool IsRotated, double Rotation)
        {
            this.IsHorzFlipped = IsHorzFlipped;
            this.IsVertFlipped = IsVertFlipped;
            this.IsRotated = IsRotated;
            this.Rotation = Rotation;
        }

        public override string ToString()
        {
            StringBuilder    BldStr = new StringBuilder();

            if (IsHorzFlipped) { BldStr.Append("HorzFlipped"); }
            if (IsVertFlipped) {
                // A separator is added only after an earlier part, so the text never starts with
                // '|'.
                if (BldStr.Length > 0) { BldStr.Append('|'); }
                BldStr.Append("VertFlipped");
            }

            if (IsRotated) {
                if (BldStr.Length > 0) { BldStr.Append('|'); }
                BldStr.Append("Rotated");
            }

            // Rotation is tested on its own rather than through IsRotated, so both can appear;
            // IsRotated with 45 degrees gives "Rotated|Rotation 45.0".
            if (Rotation != 0.0) {
                if (BldStr.Length > 0) { BldStr.Append('|'); }
                BldStr.Append($"Rotation {Rotation:0.0}");
            }

            // With no flips, IsRotated false and zero rotation the result is "Shape Orientation:
            // Standard".
            if (BldStr.Length == 0) { BldStr.Append("Standard"); }

            return "Shape Orientation: " + BldStr.ToString(); }

        public bool Import(MlReader reader, string NodeName)
        {
            // Node names must match exactly, including case; an unknown name returns false with
            // nothing read, so the caller can hand the node to another reader.
            if      (NodeName.Equals("IsHorzFlipped")) { IsHorzFlipped = reader.ReadBooleanNodeValue(NodeName); }
            else if (NodeName.Equals("IsVertFlipped")) { IsVertFlipped = reader.ReadBooleanNodeValue(NodeName); }
            else if (NodeName.Equals("IsRotated"))     { IsRotated     = reader.ReadBooleanNodeValue(NodeName); }
            else if (NodeName.Equals("Rotation"))      { Rotation      = reader.ReadDoubleNodeValue(NodeName); }
            else return false;

            return true; }
    }
}
