/*
 * Stores how a symbol is placed on a drawing: its symbol id, colour, size, flips, rotation and
 * default view name, plus runtime view and symbol references. The same fields travel three ways: a
 * versioned binary record, an embedded binary record, and XML through Import and WriteXml. Both
 * binary writers return the byte count they produced. The view and symbol references are not
 * serialized; only DefaultViewName is, and SetDefaultView copies DefaultView into CurrentView.
 */
using EVRALIX.Draw;
using EVRALIX.Project.Design;
using EVRALIX.Project.Design.symbols;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System;
using System.Xml;

namespace EVRALIX.Project.Types.Appearance
{
    public class ObjectSymbol : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
    {
        /// <summary>
        /// FILEVER heads the standard binary record and lets Read skip fields that older records
        /// lack; EmbeddedFILEVER heads the embedded record, whose reader ignores it.
        /// </summary>
        private static readonly short FILEVER = 0x65;
        private static readonly short EmbeddedFILEVER = 0x64;

        /// <summary>
        /// Saved Symbol_ID for next sequential load of project file
        /// </summary>
        public int Symbol_ID { get; set; }
        /// <summary>
        /// Runtime references that no reader or writer here touches, so after a load they stay null
        /// until assigned.
        /// </summary>
        public ShapeView CurrentView { get; set; } = null;
        public ShapeView DefaultView { get; set; } = null;
        public string DefaultViewName { get; set; } = String.Empty;
        public Symbol Symbol { get; set; } = null;
        public SKColor Color { get; set; } = DefaultColors.Object;
        public int Height { get; set; } = 80;
        public int Width { get; set; } = 80;

        public bool IsFlipHorizontal { get; set; } = false;
        public bool IsFlipVertical { get; set; } = false;

        public double Rotation { get; set; } = 0;

        public ObjectSymbol()
        {
        }

        /// <summary>
        /// Builds a new instance with every property value copied, including the view and symbol
        /// references, so the copy starts in the same view state.
        /// </summary>
        public ObjectSymbol MakeViewCopy()
        {
            return new()
            {
                Symbol_ID = Symbol_ID,
                CurrentView = CurrentView,
                DefaultView = DefaultView,
                DefaultViewName = DefaultViewName,
                Symbol = Symbol,
                Color = Color,
                Height = Height,
                Width = Width,
                IsFlipHorizontal = IsFlipHorizontal,
                IsFlipVertical = IsFlipVertical,
                Rotation = Rotation,
            };
        }

        #region Serialization

        public void Read(ProjectReader reader)
        {
            // Field order must match Write exactly. Records with a version below 0x65 end after
            // Rotation, so DefaultViewName keeps its current value, empty on a fresh object.
            short ver = reader.ReadInt16();
            Symbol_ID = reader.ReadInt32();
            Color = reader.ReadColor();
            Height = reader.ReadInt32();
            Width = reader.ReadInt32();
            IsFlipHorizontal = reader.ReadBoolean();
            IsFlipVertical = reader.ReadBoolean();
            Rotation = reader.ReadDouble();
            if(ver >= 0x65) DefaultViewName = reader.ReadString();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(Symbol_ID);
            writer.WriteSKColor(Color);
            writer.Write(Height);
            writer.Write(Width);
            writer.Write(IsFlipHorizontal);
            writer.Write(IsFlipVertical);
            writer.Write(Rotation);
            int lenstr = writer.WriteString(DefaultViewName);
            // Byte count: 2 version + 4 id + 4 colour + 4 height + 4 width + 1 + 1 flags + 8
            // rotation = 28, plus the length WriteString reports for the name.
            return 2 +4+4+4+4+1+1+8 + lenstr;
        }

        public void ReadEmbeddedFormat(ProjectReader reader)
        {
            // The embedded version stamp is read only to move past it; unlike Read,
            // DefaultViewName is always read.
            reader.ReadInt16();
            Symbol_ID = reader.ReadInt32();
            Color = reader.ReadColor();
            Height = reader.ReadInt32();
            Width = reader.ReadInt32();
            IsFlipHorizontal = reader.ReadBoolean();
            IsFlipVertical = reader.ReadBoolean();
            Rotation = reader.ReadDouble();
            DefaultViewName = reader.ReadString();
        }

        public int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // Same layout as Write, differing only in the leading version value.
            writer.Write(EmbeddedFILEVER);
            writer.Write(Symbol_ID);
            writer.WriteSKColor(Color);
            writer.Write(Height);
            writer.Write(Width);
            writer.Write(IsFlipHorizontal);
            writer.Write(IsFlipVertical);
            writer.Write(Rotation);
            int lenstr = writer.WriteString(DefaultViewName);
            return 2 + 4 + 4 + 4 + 4 + 1 + 1 + 8 + lenstr;
        }
        #endregion Serialization

        #region XML
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Symbol_ID"))
            {
                // The node text is passed to the main loader's GetSymbolID; with no loader the id
                // falls back to 0.
                Symbol_ID = ProjectLoader.MainLoader?.GetSymbolID(reader.ReadTextNodeValue(NodeName) ?? String.Empty) ?? 0;
            }
            else if (NodeName.Equals("Color"))
            {
                string str = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // Missing node text is parsed as an empty string.
                Color = str?.ParseXmlStringToSKColor() ?? DefaultColors.Object;
            }
            else if (NodeName.Equals("Height"))
            {
                Height = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Width"))
            {
                Width = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("FlipHorizontal"))
            {
                IsFlipHorizontal = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("FlipVertical"))
            {
                IsFlipVertical = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("Rotate"))
            {
                Rotation = reader.ReadDoubleNodeValue(NodeName);
            }
            else if (NodeName.Equals("DefaultView"))
            {
                DefaultViewName = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
            }
            
            else return false;
            // Reached only for a recognised node; any other name returned false above, leaving the
            // node to the caller.
            return true;
        }

        /// <summary>
        /// Element names here must stay in step with the names Import matches, such as Rotate for
        /// Rotation and DefaultView for DefaultViewName; the caller chooses the wrapping element
        /// name.
        /// </summary>
        public virtual void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            // Written as the plain number, whereas Import passes the node text through the
            // loader's GetSymbolID.
            writer.WriteElementString("Symbol_ID", Symbol_ID.ToString());
            writer.WriteElementString("Color", Color.ToXmlString());
            writer.WriteElementString("Height", Height.ToString());
            writer.WriteElementString("Width", Width.ToString());
            writer.WriteElementString("FlipHorizontal", IsFlipHorizontal.ToString());
            writer.WriteElementString("FlipVertical", IsFlipVertical.ToString());
            writer.WriteElementString("Rotate", Rotation.ToString());
            writer.WriteElementString("DefaultView", DefaultViewName);
            writer.WriteEndElement();
        }
        #endregion XML

        /// <summary>
        /// Points CurrentView back at DefaultView; if DefaultView was never assigned, CurrentView
        /// becomes null.
        /// </summary>
        internal void SetDefaultView()
        {
            CurrentView = DefaultView;
        }


    }
}
