/*
 * Base for design objects that own ports, a description, associations, aspects and
 * classifications. PaintPorts draws the ports on a SkiaSharp canvas at the object's zoomed and
 * scrolled screen position, picks a text colour that contrasts with the symbol, and redraws one
 * accented port's label larger on top. The binary Read and Write pairs add a version, the ports
 * and the description after the base data, and the full format also carries the classifications.
 */
using EVRALIX.Collections;
using EVRALIX.Project.Design.ports;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Layout;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;
using SkiaSharp;

namespace EVRALIX.Project.Design;
public abstract class FunctionalObject : DesignObject, IParentItemObject
{
    public IItemObject? ParentItemObject { get; set; }
    public SortedIIDList<Port> Ports { get; set; } = new SortedIIDList<Port>();
    public string Description { get; set; } = "";
    public List<Overlays.Association> Associations { get; private set; } = new List<Overlays.Association>();
    public List<ItemAspect> Aspects { get; private set; } = new List<ItemAspect>();
    public ClassificationInstanceCollection Classifications { get; set; } = new ClassificationInstanceCollection();

    public FunctionalObject() : base()
    { }

    /// <summary>
    /// Copies the given ports into the already initialised Ports list.
    /// </summary>
    public FunctionalObject(int iD, int eXpressID, int parentItemID, int parentObjectID, string name, Types.DiagMLVersion version, Types.ObjectAppearance? appearance, 
        bool isAssembly, bool inScope, SortedIIDList<Port> ports, string Description) : 
        base(iD, eXpressID, parentItemID, parentObjectID, name, version, appearance, isAssembly, inScope)
    {
        Ports.AddRange(ports);
        this.Description = Description;
    }
    #region Paint Ports

    public void PaintPorts(SKCanvas canvas, DesignViewLayout layout)
    {
        // Without a symbol there is no box to place ports on, so nothing is drawn.
        if(Appearance == null || Appearance.Symbol == null)
            return;
        var viewOffset = layout.ViewOffset;
        var offset = layout.ScrollPosition;
        var left = (float)layout.ActualMargin.Left;
        var top = (float)layout.ActualMargin.Top;
        var zoom = layout.Zoom;
        // Screen position is (placement − view offset − scroll) × zoom + margin; e.g. X 200,
        // offset 50, scroll 30, zoom 2 and margin 10 give 250.
        var x = (float)((Appearance.Placement.X - (viewOffset.X + offset.X)) * zoom) + left;
        var wide = (float)(Appearance.Symbol.Width * zoom);
        var y = (float)((Appearance.Placement.Y - (viewOffset.Y + offset.Y)) * zoom) + top;
        var high = (float)(Appearance.Symbol.Height * zoom);
        var box = new SKRect(x, y, x + wide, y + high);
        var temp = Appearance.ForegroundColor;
        // Weighted brightness of the foreground colour on a 0 to 100 scale, because the weights
        // sum to 100: black gives 0 and white gives 100.
        var ave = 38 * temp.Red / 255 + 51 * temp.Green / 255 + 11 * temp.Blue / 255;
        var symbol = layout.Design.Symbols.Find(Appearance.Symbol.Symbol_ID);
        var color = SKColors.White;
        // White text is kept only for a filled symbol with a dark foreground (brightness 42 or
        // less); every other case uses black.
        if(symbol == null || ave > 42 || !symbol.IsFilled())
            color = SKColors.Black;
        // The font size truncates to an integer, e.g. zoom 0.45 gives 4.
        var size = (int)(10 * zoom);
        using var tp = SKTypeface.FromFamilyName("Arial Narrow", SKFontStyle.Normal);
        using var paint = new SKFont(tp, size, 1, 0);
        {
            var met = paint.Metrics;
            var centerY = (int)((met.CapHeight - 8) / 2.0);
            Port? accented = null;
            // Ports are drawn from last to first, so the accented port kept is the lowest-indexed
            // one, since each later assignment overwrites the earlier one.
            for(var i = Ports.Count; --i >= 0;)
            {
                var port = Ports[i];
                if(port.IsAccented)
                    accented = port;
                port.Paint(canvas, box, color, paint, centerY, PortAppearance.DpiRatio);
                if(layout.Selected == port)
                    port.PaintSelected(canvas, box, PortAppearance.DpiRatio);
            }
            if(accented?.Appearance != null)
            {
                // The enlarged label is skipped at small sizes: size 4 gives 5, which is not above
                // 5, while size 5 gives 6.25.
                if(size*1.25 > 5)
                {
                    var nearside = accented.NearestSide;
                    using var graph = new SKFont(tp, size * 1.25f, 1, 0);
                    var portbox = accented.Appearance.GetPortRectangle(box);
                    var graphMet = graph.Metrics;
                    centerY = (int)((graphMet.CapHeight - 8) / 2.0);
                    accented.PaintText(canvas, portbox, color, graph, centerY, true);
                }
            }
        }
    }

    #endregion
    #region IDSISerializer implementation (partial since abstract).
    public override void Read(ProjectReader reader)
    {
        base.Read(reader);
        var filever = reader.ReadInt16();
        Ports = SortedIIDList<Port>.Read(reader);
        Description = reader.ReadString();
        // Write does not store the parent link, so every read clears it.
        ParentItemObject = null;
        // Classifications exist only from version 102 on; older data leaves the collection
        // unchanged.
        if (filever >= 102)
            reader.ReadClassData(Classifications);
    }

    public override int Write(ProjectWriter writer)
    {
        var bytes = base.Write(writer);
        writer.Write(FILEVER);
        bytes += Ports.Write(writer);
        bytes += writer.WriteString(Description);
        bytes += writer.WriteObject(Classifications);
        return 2 + bytes;
    }

    /// <summary>
    /// The embedded form has no classifications, and its version is read but not checked.
    /// </summary>
    public override void ReadEmbeddedFormat(ProjectReader reader)
    {
        base.ReadEmbeddedFormat(reader);
        var filever = reader.ReadInt16();
        Ports = SortedIIDList<Port>.Read(reader);
        Description = reader.ReadString();
        ParentItemObject = null;
    }

    public override int WriteEmbeddedFormat(ProjectWriter writer)
    {
        var bytes = base.WriteEmbeddedFormat(writer);
        writer.Write(EmbeddedFILEVER);
        bytes += writer.WriteEmbeddedObject(Ports);
        bytes += writer.WriteString(Description);
        return 2 + bytes;
    }
    #endregion
    #region IXmlReader Implementation

    private static readonly short FILEVER = 102;
        private static readonly short EmbeddedFILEVER = 100;
        /// <summary>
        /// Lets the base handle the node first, then takes Port and Description nodes; any other
        /// name returns false.
        /// </summary>
        public override bool Import(MlReader reader, string NodeName)
        {
            if(!base.Import(reader, NodeName))
            {
                if(NodeName.Equals("Port"))
                {
                    var port = reader.ReadClassData<Port>(NodeName);
                    Ports.Add(port);
                }
                else if(NodeName.Equals("Description"))
                    Description = reader.ReadTextNodeValue(NodeName)??string.Empty;
                else
                    return false;
            }
            return true;
        }
        #endregion
    }
