/*
 * Represents one view of a symbol: a name, text labels and an ordered list of shape or image
 * vectors. It serializes in a full binary format that includes labels and an embedded format that
 * omits them, tagging each vector with a type byte so the reader knows which class to build.
 * Painting first lets flag symbols rewrite vector coordinates in place, then draws vectors and
 * labels only when the adjusted bounds overlap the canvas clip. Flag adjustment finds the
 * four-point polygons, locates a vertical edge and moves matching X coordinates in every vector by
 * an amount derived from the symbol's aspect ratio.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;


namespace EVRALIX.Project.Design.symbols
{
    using Layout;
    using Types;


    public class ShapeView : IDSISerializer, IXmlReader, IDisposable, IDSIEmbeddedSerializer
    {
        static readonly short FILEVER = 100;
        static readonly short EmbeddedFILEVER = 100;
        public string ViewName { get; set; } = "";
        public List<SymbolLabel> Labels { get; set; } = [];
        public List<ShapeVector> Vectors { get; set; } = [];
        /// <summary>
        /// Visits every vector without stopping early and reports true if any one is an image; an
        /// empty view is false.
        /// </summary>
        public bool IsImage
        {
            get
            {
                bool rv = false;
                int ndx = Vectors.Count;
                while (--ndx >= 0) rv |= Vectors[ndx].IsImage;

                return (rv);
            }
        }
        public bool IsFilled
        {
            get
            {
                // Stops at the first filled vector found while scanning from the end; an empty
                // view is false.
                int ndx = Vectors.Count;
                while (--ndx >= 0)
                {
                    if (Vectors[ndx].IsFilled) return (true);
                }
                return (false);
            }
        }

        /// <summary>
        /// Error text handed to the XML reader when a Vector node fails to parse.
        /// </summary>
        internal string Error_ShapeVector = "Error - ShapeVector Read Error";

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in Vectors)
                {
                    // Only SymbolImage vectors are disposed; the list is then cleared for all
                    // vector kinds.
                    if (item is SymbolImage si) si.Dispose();
                }
                Vectors.Clear();
            }
        }
        public void Read(ProjectReader reader)
        {
            // Version is read and ignored, so the layout must match Write exactly: name, labels,
            // vector count, then a type byte and object per vector.
            reader.ReadInt16();
            ViewName = reader.ReadString();
            Labels = reader.ReadList<SymbolLabel>() ?? [];
            int count = reader.ReadInt32();
            Vectors = new List<ShapeVector>(count);
            
            for (int loop = 0; loop < count; loop++)
            {
                // A type byte of 0 builds a SymbolShape and any other value a SymbolImage.
                if (reader.ReadByte() == 0)
                {
                    var vec = reader.ReadObject<SymbolShape>();
                    // A null object is dropped, so Vectors can end up shorter than the stored
                    // count.
                    if (vec != null) Vectors.Add(vec);
                }
                else
                {
                    var vec = reader.ReadObject<SymbolImage>();
                    if (vec != null) Vectors.Add(vec);
                }
            }
        }
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int xlen = writer.WriteString(ViewName);

            xlen += writer.WriteList(Labels);

            int count = Vectors.Count;
            writer.Write(count);
            for (int loop = 0; loop < Vectors.Count; loop++)
            {
                // A vector whose type is not Shape is cast to SymbolImage, so any other vector
                // class throws InvalidCastException here.
                VectorType type = Vectors[loop].VectorType;
                writer.Write((byte)type);
                xlen++;
                if (type == VectorType.Shape) xlen += writer.WriteObject((SymbolShape)Vectors[loop]);
                else xlen += writer.WriteObject((SymbolImage)Vectors[loop]);
            }
            // The 6 covers the short version and the int vector count; xlen already holds the
            // name, labels, one byte per type tag and each object.
            return (6 + xlen);
        }
        /// <summary>
        /// The embedded layout has no label list, so Labels keeps whatever it held before this
        /// call.
        /// </summary>
        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16();
            ViewName = reader.ReadString();

            int count = reader.ReadInt32();
            Vectors = new List<ShapeVector>(count);

            for (int loop = 0; loop < count; loop++)
            {
                if (reader.ReadByte() == 0)
                {
                    var vec = reader.ReadObject<SymbolShape>();
                    if (vec != null) Vectors.Add(vec);
                }
                else
                {
                    var vec = reader.ReadObject<SymbolImage>();
                    if (vec != null) Vectors.Add(vec);
                }
            }
        }
        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            int xlen = writer.WriteString(ViewName);
            int count = Vectors.Count;
            writer.Write(count);
            for (int loop = 0; loop < Vectors.Count; loop++)
            {
                VectorType type = Vectors[loop].VectorType;
                writer.Write((byte)type);
                xlen++;
                if (type == VectorType.Shape) xlen += writer.WriteEmbeddedObject((SymbolShape)Vectors[loop]);
                else xlen += writer.WriteEmbeddedObject((SymbolImage)Vectors[loop]);
            }
            return (6 + xlen);
        }

        public void Paint(SKCanvas canvas, ObjectAppearance appearance, DesignViewLayout layout)
        {
            // Flag adjustment runs before the visibility test, so coordinates are rewritten in
            // place even when nothing is drawn, and the changes persist into later paints and
            // writes.
            SKRect rect = ShapeVector.SetAdjust(appearance, layout);
            SKRect ClipBounds = canvas.LocalClipBounds;
            AdjustFlagVectors(appearance);

            // Inclusive overlap test: a rectangle that only touches the clip edge still counts as
            // visible.
            if (
                (rect.Right >= ClipBounds.Left) &&
                (rect.Left <= ClipBounds.Right) &&
                (rect.Bottom >= ClipBounds.Top) &&
                (rect.Top <= ClipBounds.Bottom)
                )
            {
                for (int i = 0; i < Vectors.Count; i++)
                {
                    Vectors[i].Paint(canvas, appearance);
                }
                // Labels are drawn after all vectors, so they appear on top of the shapes.
                for (int i = 0; i < Labels.Count; ++i)
                {
                    Labels[i].Paint(canvas, appearance);
                }
            }
        }
        /// <summary>
        /// Moves one vertical edge of a flag polygon, and every coordinate in any vector sharing
        /// that edge's X, to a position set by the symbol's height-to-width ratio.
        /// </summary>
        public void AdjustFlagVectors(ShapeVector polygon, SymbolFlagType symbolFlagType, ObjectAppearance appearance)
        {
            bool isRotated = appearance.Symbol.Rotation != 0;

            int ndx, jdx, x, mx;
            int LocalEdgeIndex = 0;

            // Scanning from the last coordinate, find the first one whose X is repeated at a lower
            // index; when no two coordinates share an X, ndx ends at -1 and the method returns.
            ndx = polygon.Coordinates.Count;
            while (--ndx >= 0)
            {
                jdx = ndx;
                while (--jdx >= 0)
                {
                    if (polygon.Coordinates[jdx].X == polygon.Coordinates[ndx].X) break;
                }
                if (jdx >= 0)
                {
                    // LocalEdgeIndex becomes the highest index whose X differs from the shared X;
                    // if all X values are equal, the loop exits with LocalEdgeIndex still 0 and
                    // processing continues.
                    jdx = polygon.Coordinates.Count;
                    while (--jdx >= 0)
                    {
                        if (polygon.Coordinates[jdx].X != polygon.Coordinates[ndx].X) break;
                    }
                    if (jdx < 0) break;
                    LocalEdgeIndex = jdx;
                    break;
                }
            }

            if (ndx < 0) return;

            ShapeVector? shape;
            double def;
            // Any nonzero rotation swaps the ratio to width over height; casting to double makes a
            // zero divisor give infinity, which the 0.5 check then rejects.
            if (isRotated) def = (double)appearance.Symbol.Width / (double)appearance.Symbol.Height;
            else def = (double)appearance.Symbol.Height / (double)appearance.Symbol.Width;

            def *= 1.2d;
            if (symbolFlagType == SymbolFlagType.BidirectionalFlag) def /= 2.0d;
            // Example: unrotated Height 20, Width 100 gives 0.2 × 1.2 = 0.24, or 0.12 for a
            // bidirectional flag; a ratio of 0.5 or more before scaling (Height 50, Width 100
            // gives 0.6) skips the adjustment.
            if (def > 0.5d) return;

            // With def 0.24, an edge at X 10000 gives mx = 10000 − 2400 = 7600; any other edge X
            // gives mx = 2400.
            if (polygon.Coordinates[LocalEdgeIndex].X == 10000f) mx = 10000 - (int)((double)10000 * def);
            else mx = (int)((double)10000 * def);

            // Picks the last index, or the one before it when the last is LocalEdgeIndex; its X is
            // the value that will be replaced.
            ndx = polygon.Coordinates.Count;
            while (--ndx >= 0)
            {
                if (ndx != LocalEdgeIndex) break;
            }
            if (ndx >= 0)
            {
                x = (int)polygon.Coordinates[ndx].X;
                ndx = Vectors.Count;
                while (--ndx >= 0)
                {
                    shape = Vectors[ndx];
                    if (shape != null)
                    {
                        jdx = shape.Coordinates.Count;
                        while (--jdx >= 0)
                        {
                            // Matching uses the integer-truncated X, and the replacement is
                            // applied across every vector in the view, not just the polygon.
                            if ((int)shape.Coordinates[jdx].X == x) shape.Coordinates[jdx] = new SKPoint(mx, shape.Coordinates[jdx].Y);
                        }
                    }
                }
            }
        }
        public void AdjustFlagVectors(ObjectAppearance appearance)
        {
            // Does nothing without a placed symbol, or when that symbol is neither kind of flag.
            if ((appearance == null) || (appearance.Symbol == null) || (appearance.Symbol.Symbol == null)) return;
            SymbolShape? Key1 = null, Key2 = null;

            SymbolFlagType symbolFlagType = appearance.Symbol.Symbol.GetSymbolFlagType();
            if ((symbolFlagType != SymbolFlagType.UndirectionalFlag) && (symbolFlagType != SymbolFlagType.BidirectionalFlag)) return;

            // Scanning backward makes Key1 the last four-point polygon shape and, for
            // bidirectional flags only, Key2 the one before it.
            int ndx = Vectors.Count;
            while (--ndx >= 0)
            {
                if (Vectors[ndx] is SymbolShape s && (s.VectorType == VectorType.Shape) &&
                    (s.ShapeType == ShapeType.Polygon) && (s.Coordinates.Count == 4))
                {
                    if (Key1 == null) Key1 = s;
                    else if (symbolFlagType == SymbolFlagType.BidirectionalFlag && Key2 == null) Key2 = s;
                }
            }
            if (Key1 != null) AdjustFlagVectors(Key1, symbolFlagType, appearance);
            if (Key2 != null) AdjustFlagVectors(Key2, symbolFlagType, appearance);
        }



        /// <summary>
        /// Unrecognized node names return false; Vector nodes are parsed child by child through
        /// ImportShapeVector.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ViewName"))
            {
                ViewName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Label")) Labels.Add(reader.ReadClassData<SymbolLabel>(NodeName)!);
            else if (NodeName.Equals("Vector"))
            {
                reader.ReadData(new MlReader.Import(ImportShapeVector), NodeName, Error_ShapeVector);
            }
            else return (false);

            return (true);
        }
        /// <summary>
        /// Accepts Shape and Image children, appending them in document order, and returns false
        /// for any other child name.
        /// </summary>
        private bool ImportShapeVector(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Shape"))
            {
                Vectors.Add(reader.ReadClassData<SymbolShape>(NodeName)!);
            }
            else if (NodeName.Equals("Image"))
            {
                Vectors.Add(reader.ReadClassData<SymbolImage>(NodeName)!);
            }
            else return (false);

            return (true);
        }

    }
}
