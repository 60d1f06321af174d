/*
 * Holds a named symbol as a list of alternative shape views, each of which does its own painting
 * and serialization. The symbol classifies itself as a standard symbol or a one- or two-way flag
 * purely from its Name, and views use that to reshape flag outlines. It reads and writes a full
 * binary format and an embedded format, and imports from XML-like nodes. Painting picks the view
 * whose name matches the appearance's current view, falling back to the first view.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;


namespace EVRALIX.Project.Design
{
    using IDs;
    using Types;
    using Layout;
    using symbols;


    public class Symbol : IID, IDSISerializer, IXmlReader, IDisposable, IDSIEmbeddedSerializer
    {
        public int ID { get; set; }
        /// <summary>
        /// Exact, case-sensitive match on Name: four names give UndirectionalFlag, two give
        /// BidirectionalFlag, and every other name, including the empty default, gives
        /// StandardSymbol.
        /// </summary>
        public SymbolFlagType GetSymbolFlagType()
        {
            if (Name.Equals("flag.io")) return SymbolFlagType.UndirectionalFlag;
            if (Name.Equals("internal:flag.io")) return SymbolFlagType.UndirectionalFlag;
            if (Name.Equals("goto")) return SymbolFlagType.UndirectionalFlag;
            if (Name.Equals("goto_flag")) return SymbolFlagType.UndirectionalFlag;
            if (Name.Equals("flag.bi")) return SymbolFlagType.BidirectionalFlag;
            if (Name.Equals("internal:flag.bi")) return SymbolFlagType.BidirectionalFlag;
            return SymbolFlagType.StandardSymbol;
        }
        public string Name { get; set; } = string.Empty;
        public List<ShapeView> Views { get; set; } = [];

        /// <summary>
        /// Cached active view, lazily set by CurrentView or IsFilled() to Views[0] (or left null
        /// when Views is empty); Paint overwrites it on every call.
        /// </summary>
        private ShapeView? currentView = null;

        static readonly short FILEVER = 100;
        static readonly short EmbeddedFILEVER = 100;

        public Symbol()
        {
        }

        /// <summary>
        /// Builds a symbol with exactly one view holding the given vector, which DefaultSymbol
        /// relies on.
        /// </summary>
        public Symbol(int ID, string Name, ShapeVector vector)
        {
            this.ID = ID;
            this.Name = Name;
            Views.Add(new ShapeView());
            Views[0].Vectors.Add(vector);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in Views)
                {
                    item.Dispose();
                }
                Views.Clear();
            }
        }

        /// <summary>
        /// The version short is read and discarded, so every stored version is parsed the same way;
        /// the field order must stay in step with Write.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            ID = reader.ReadInt32();
            Name = reader.ReadString();
            reader.ReadList<ShapeView>(Views);
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(ID);
            int len = writer.WriteString(Name);

            len += writer.WriteList<ShapeView>(Views);

            // The 6 counts the short version and the int ID, which the string and list lengths do
            // not include.
            return 6 + len;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            reader.ReadInt16();
            ID = reader.ReadInt32();
            Name = reader.ReadString();
            // Skips the flag-type byte that WriteEmbeddedFormat emits; on load the type is
            // recomputed from Name by GetSymbolFlagType instead.
            reader.ReadByte();
            reader.ReadList<ShapeView>(Views);
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            writer.Write(EmbeddedFILEVER);
            writer.Write(ID);
            int len = writer.WriteString(Name);

            SymbolFlagType symbolFlagType = GetSymbolFlagType();
            writer.Write((byte)symbolFlagType);

            len += writer.WriteEmbeddedList<ShapeView>(Views);

            return 6 + len;
        }
        public override string ToString() => Name;

        public ShapeView? CurrentView
        {
            // With no explicit assignment, the first read picks Views[0] and keeps it; with no
            // views it stays null and is retried on the next read.
            get => currentView ??= (Views.Count > 0 ? Views[0] : null);
            set => currentView = value;
        }

        public void Paint(ObjectAppearance appearance, DesignViewLayout layout)
        {
            SKCanvas? canvas = layout.Canvas;
            if (canvas == null) return;
            try
            {
                // The lookup is by name in this symbol's own Views; a null or unmatched name finds
                // nothing, so the next line falls back to the first view.
                string? currentViewName = appearance.Symbol?.CurrentView?.ViewName;
                currentView = Views.Find(item => (item.ViewName.Equals(currentViewName)));
                currentView ??= (Views.Count > 0 ? Views[0] : null);

                currentView?.Paint(canvas, appearance, layout);
            }
            catch (Exception) { canvas.SetMatrix(new SKMatrix()); }
        }
        public class DefaultSymbol : Symbol
        {
            public DefaultSymbol() : base(0, "-", new DefaultVector()) { }
        }
        public bool IsFilled()
        {
            currentView ??= (Views.Count > 0 ? Views[0] : null);
            return (currentView != null && currentView.IsFilled);
        }
        public bool IsFilled(int View)
        {
            // An out-of-range index, including any index when Views is empty, reports false
            // instead of throwing.
            if ((View < 0) || (View >= Views.Count)) return false;
            return (Views[View].IsFilled);
        }
        
public bool Import(MlReader reader, string NodeName)
        {
            // Returns false for unrecognized node names so the caller can treat them as not
            // handled.
            if (NodeName.Equals("Symbol_ID"))
            {
                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // The ID is resolved from the name through the main loader and becomes 0 when no
                // loader is set or the lookup yields null.
                ID = ProjectLoader.MainLoader?.GetSymbolID(Name) ?? 0;
            }
            else if (NodeName.Equals("View")) Views.Add(reader.ReadClassData<ShapeView>(NodeName)!);
            else return (false);

            return (true);
        }
    }
}
