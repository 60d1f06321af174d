/*
 * Holds one text label's content, font settings and anchor position, and moves them between a
 * binary project stream and XML nodes. Read/Write and their embedded counterparts use the same
 * field order, so a reader must consume exactly what the matching writer produced. The version
 * number is written but discarded on read. Import handles one XML node per call and reports
 * whether it recognised the name, and the static Adjusted helpers scale a label coordinate into a
 * shape's adjusted frame.
 */
using EVRALIX.Draw.EMF.GDI.BitmapRecords;
using EVRALIX.Project.Types.Appearance;
using SkiaSharp;
using System;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Design.symbols
{
    public class SymbolLabel : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        static readonly Int16 FILEVER = 100;
        static readonly Int16 EmbeddedFILEVER = 100;
        public string LabelText { get; set; } = "";
        public string FontType { get; set; } = "Arial";
        public int TextSize { get; set; } = 12;
        public TextStyle TextStyle { get; set; }
        public Justification Justification { get; set; }
        public int X { get; set; }
        public int Y { get; set; }

        public SymbolLabel()
        {
        }

        public void Read(ProjectReader reader)
        {
            // The version is read only to advance the stream. The fields follow in the order Write
            // emits them, with the two bytes cast back to their enums.
            var wFILEVER = reader.ReadInt16();
            LabelText = reader.ReadString();
            FontType = reader.ReadString();
            TextSize = reader.ReadInt32();
            TextStyle = (TextStyle)reader.ReadByte();
            Justification = (Justification)reader.ReadByte();
            X = reader.ReadInt32();
            Y = reader.ReadInt32();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int Bytes = writer.WriteString(LabelText);
            Bytes += writer.WriteString(FontType);
            writer.Write(TextSize);
            writer.Write((byte)TextStyle);
            writer.Write((byte)Justification);
            writer.Write(X);
            writer.Write(Y);

            // The 16 covers the fixed-size fields: 2 bytes for the version, 4 each for TextSize, X
            // and Y, and 1 each for the two enum bytes. The string lengths come from the values
            // WriteString returns.
            return 16 + Bytes;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            var wFILEVER = reader.ReadInt16();
            LabelText = reader.ReadString();
            FontType = reader.ReadString();
            TextSize = reader.ReadInt32();
            TextStyle = (TextStyle)reader.ReadByte();
            Justification = (Justification)reader.ReadByte();
            X = reader.ReadInt32();
            Y = reader.ReadInt32();
        }

        /// <summary>
        /// This uses the same layout and byte count as Write and differs only in which version
        /// constant is stamped first.
        /// </summary>
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            int Bytes = writer.WriteString(LabelText);
            Bytes += writer.WriteString(FontType);
            writer.Write(TextSize);
            writer.Write((byte)TextStyle);
            writer.Write((byte)Justification);
            writer.Write(X);
            writer.Write(Y);

            return 16 + Bytes;
        }

        public void Paint(SKCanvas canvas, ObjectAppearance Appearance)
        {
        }

        public static int AdjustedX(int xi, in ShapeAdjustContext ctx)
        {
            // The coordinate is scaled, then offset, and the cast truncates toward zero. For
            // example, X1 = 10, ScaleX = 1.5 and xi = 3 give 14.5, which is returned as 14.
            return (int)((ctx.X1 + (ctx.ScaleX * (xi))));
        }

        public static int AdjustedY(int yi, in ShapeAdjustContext ctx)
        {
            return (int)((ctx.Y1 + (ctx.ScaleY * (yi))));
        }

        /// <summary>
        /// Returns true when NodeName is one this label owns, and false otherwise so the caller can
        /// route other nodes elsewhere. Missing text falls back to the same defaults the properties
        /// start with.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("LabelText"))
            {
                LabelText = reader.ReadTextNodeValue(NodeName) ?? "";
            }
            else if (NodeName.Equals("FontType"))
            {
                FontType = reader.ReadTextNodeValue(NodeName) ?? "Arial";
            }
            else if (NodeName.Equals("TextSize"))
            {
                TextSize = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("TextStyle"))
            {
                // If parsing fails, TextStyle keeps its current value instead of being reset;
                // Justification below follows the same rule.
                if (TextStyleClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? "", out TextStyle Result))
                {
                    TextStyle = Result;
                }
            }
            else if (NodeName.Equals("Justification"))
            {
                if (JustificationClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? "", out Justification Result))
                {
                    Justification = Result;
                }
            }
            else if (NodeName.Equals("X_Anchor"))
            {
                // In XML the X and Y properties are stored under the node names X_Anchor and
                // Y_Anchor.
                X = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Y_Anchor"))
            {
                Y = reader.ReadIntNodeValue(NodeName);
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
