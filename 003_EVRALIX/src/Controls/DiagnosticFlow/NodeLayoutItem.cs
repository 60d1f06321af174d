/*
 * Draws one line of a flow-diagram node onto a Skia canvas and supplies the shared colour palette
 * for it. Subclasses give the text, colours and sizes through GetText, GetColors, Height, FontSize
 * and the other virtual members. Paint combines them into a filled, bordered rectangle at the
 * given top and returns its scaled height, so a caller can stack items down a node. Text is split
 * into paragraphs and laid out by DrawText, which wraps word by word, or by DrawJustifiedText,
 * which spreads words across the width. When HasIcon is true, an SVG named by LineIconUri is drawn
 * before the text, either once or once per paragraph.
 */
namespace EVRALIX.Controls.DiagnosticFlow;

using Avalonia.Platform;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Utility;
using SkiaSharp;
using Svg.Skia;

public abstract class NodeLayoutItem
{
    public NodeLayoutItem(int index)
    {
        Index = index;
    }
    
    /// <summary>
    /// Fills the shared palette once, before the type is first used; the GetColors overrides shown
    /// here take their fill, border and text colours from these properties.
    /// </summary>
    static NodeLayoutItem()
    {
        DarkGrey = new SKColor(51, 51, 51);
        MidGrey = new SKColor(204, 204, 204);
        LightGrey = new SKColor(230, 230, 230);

        DarkRed = new SKColor(173, 0, 0);
        LightRed = new SKColor(255, 225, 225);

        DarkGreen = new SKColor(0, 168, 0);
        LightGreen = new SKColor(225, 255, 225);

        DarkBlue = new SKColor(0, 00, 168);
        LightBlue = new SKColor(225, 225, 255);
    }

    public abstract string Name { get; }

    /// <summary>
    /// Position of this item among a node's lines; NodeLayoutItemCollection keeps its list ordered
    /// by this value and may renumber it.
    /// </summary>
    public int Index { get; set; }

    public static SKColor DarkGrey { get; private set; }
    public static SKColor MidGrey { get; private set; }
    public static SKColor LightGrey { get; private set; }

    public static SKColor DarkRed { get; private set; }
    public static SKColor LightRed { get; private set; }

    public static SKColor DarkGreen { get; private set; }
    public static SKColor LightGreen { get; private set; }

    public static SKColor DarkBlue { get; private set; }
    public static SKColor LightBlue { get; private set; }

    /// <summary>
    /// Height in unscaled units; the base CalculatedHeight returns it for any non-blank text, and
    /// Paint multiplies the result by yratio.
    /// </summary>
    public virtual int Height { get { return 15; } }
    public virtual float FontSize { get { return 11; } }
    public virtual bool IsVariableHeight { get { return false; } }

    /// <summary>
    /// When false, Paint draws each paragraph on a single line at the chosen alignment instead of
    /// wrapping it through DrawText.
    /// </summary>
    public virtual bool WrapText
    {
        get { return true; }
    }

    public virtual TextJustification TextJustification
    {
        get { return TextJustification.Center; }
    }
    
    /// <summary>
    /// When true, Paint uses the icon layout, which skips blank paragraphs and leaves room for an
    /// icon before the text.
    /// </summary>
    public virtual bool HasIcon(NodeLayoutPaintSettings settings)
    {
        return false;
    }

    public virtual SKImage LineIcon(NodeLayout node, float xratio, float yratio)
    {
        return null;
    }

    /// <summary>
    /// Icons named in another assembly that is not part of the program (avares://RalneVel/...)
    /// open as an empty stream, so the node is drawn without its icon.
    /// </summary>
    private static Stream OpenIcon(Uri uri)
    {
        try { return AssetLoader.Open(uri); }
        catch (FileNotFoundException) { return Stream.Null; }
    }

    /// <summary>
    /// Location of the SVG drawn as the line icon. A null value, or an asset that cannot be found,
    /// keeps the icon layout but draws no picture.
    /// </summary>
    public virtual Uri LineIconUri(NodeLayout node)
    {
        return null;
    }

    /// <summary>
    /// When true, the icon is drawn before every non-blank paragraph rather than once at the top of
    /// the item.
    /// </summary>
    public virtual bool ParagraphIcons
    {
        get { return false; }
    }

    /// <summary>
    /// Returns the height drawn in pixels so the caller can add it to its running top. The result
    /// is 0 when the node is null, or when a FaultGroupAttributeNode, TestOutcomeNode or
    /// TestDescriptonNode has no text. left, width and height are scaled here by xratio and yratio,
    /// while top arrives already in canvas units.
    /// </summary>
    public int Paint(SKCanvas canvas, NodeLayout node, int top, NodeLayoutPaintSettings settings, float xratio, float yratio, float dpiScale = 1.0f)
    {
        if (node == null) { return 0; }

        SKColor backgroundColor, borderColor, textColor;
        float borderWidth;
        // The node's sequence state picks the colours, so the same item can change colour as the
        // step's state changes.
        GetColors(node.SeqState, out backgroundColor, out borderColor, out textColor, out borderWidth);

        SKTextAlign textAlign = SKTextAlign.Left;
        // Full maps to Left because justified text is placed word by word in DrawJustifiedText;
        // the SKTextAlign value only matters where a whole line is drawn in one call.
        switch (TextJustification)
        {
            case TextJustification.Left:
                textAlign = SKTextAlign.Left;
                break;
            case TextJustification.Center:
                textAlign = SKTextAlign.Center;
                break;
            case TextJustification.Right:
                textAlign = SKTextAlign.Right;
                break;
            case TextJustification.Full:
                textAlign = SKTextAlign.Left;
                break;
        }

        var text = GetText(node, settings);
        int left = Convert.ToInt32(node.Left * xratio);
        int width = Convert.ToInt32(settings.NodeWidth * xratio);

        //special consideration needed for fault group
        int height;

        // These three item types vanish entirely when they have no text, and otherwise get 6 extra
        // unscaled units of height. For example, a calculated height of 29 at yratio 2 gives 58
        // plus 12, so 70 pixels.
        if (this is FaultGroupAttributeNode || this is TestOutcomeNode || this is TestDescriptonNode)
        {
            height = Convert.ToInt32((this.CalculatedHeight(node, settings)) * yratio);
            if (height == 0)
            {
                return 0;
            }
            height += Convert.ToInt32(6 * yratio);
        }
        else
        {
            height = Convert.ToInt32((this.CalculatedHeight(node, settings)) * yratio);
        }

        SKRectI r = new SKRectI(left, top, left + width, top + height);

        // The fill is drawn before the border so the stroke stays visible on top of the
        // background.
        using (SKPaint fillBrush = new SKPaint { Style = SKPaintStyle.Fill, Color = backgroundColor })
            canvas.DrawRect(r, fillBrush);
        using (SKPaint borderBrush = new SKPaint { Style = SKPaintStyle.Stroke, Color = borderColor, StrokeWidth = borderWidth })
            canvas.DrawRect(r, borderBrush);

        var boundedRect = new SKRect(left, top, left + width, top + height);
        

        var lineBreaks = new[] { "\r\n", "\n" };
        // Blank or null text leaves only the rectangle, whose height is still returned.
        if (string.IsNullOrWhiteSpace(text) == false)
        {
            using (var font = new SKFont { Typeface = SKTypeface.FromFamilyName("Segoe UI", SKFontStyle.Normal), Size = FontSize, Edging = SKFontEdging.Antialias, ForceAutoHinting = true })
            using (SKPaint textBrush = new SKPaint { Style = SKPaintStyle.Fill, Color = textColor })
            {
                var horizontalPadding = 3 * xratio;
                // Distance from one baseline to the next: Ascent is negative in Skia, so Descent
                // minus Ascent is the full glyph height, plus the font's leading.
                var lineHeight = font.Metrics.Descent - font.Metrics.Ascent + font.Metrics.Leading;


                // Draw icon
                if (this.HasIcon(settings))
                {
                    var imageBounds = new SKRect(boundedRect.Left + horizontalPadding, boundedRect.Top, boundedRect.Right - horizontalPadding, boundedRect.Bottom);
                    // The icon is fitted into a square 16 units wide at scale 1, enlarged by
                    // dpiScale.
                    var iconWidth = 16 * dpiScale;

                    // A null URI or a missing asset yields Stream.Null, which is never loaded.
                    // svg.Picture then stays null, so no icon is drawn and the text starts at the
                    // padded left edge.
                    using(var stream = LineIconUri(node) is { } uri ? OpenIcon(uri) : Stream.Null) {
                        using var svg = new SKSvg();
                        if(stream != null && stream != Stream.Null) {
                            svg.Load(stream);
                        }

                        var cullRect = svg?.Picture == null ? SKRect.Empty : svg.Picture.CullRect;
                        // Scales the picture so its larger side matches the icon width, then
                        // divides by dpiScale again. For example, a 32 by 24 cull rect at dpiScale
                        // 2 gives min(32/32, 32/24) / 2 = 0.5, so the icon is drawn 16 units wide.
                        // An empty cull rect keeps scale 1.
                        var iconScale = cullRect.IsEmpty ? 1f : Math.Min(iconWidth / cullRect.Width, iconWidth / cullRect.Height) / dpiScale;

                        // Empty entries are removed, so consecutive line breaks add no vertical
                        // gap in this layout.
                        var lines = text.Split(lineBreaks, StringSplitOptions.RemoveEmptyEntries);
                        // textLeft is the x position where the text starts. The
                        // icon shifts it 18 units to the right.
                        float textLeft = imageBounds.Left;
                        float nextTop = imageBounds.Top + 1 * yratio;
                        float lineTop;
                        float textWidth;

                        // Add a generic icon if this does not support per paragraph icons
                        if(svg?.Picture != null && this.ParagraphIcons == false) {
                            var bounds = SKMatrix.CreateTranslation(textLeft, nextTop);
                            bounds = SKMatrix.Concat(bounds, SKMatrix.CreateScale(iconScale, iconScale));

                            canvas.DrawPicture(svg.Picture, ref bounds);

                            textLeft += 18;
                        }

                        lineTop = nextTop;
                        // Width left for the text after the icon and the right padding.
                        textWidth = boundedRect.Right - textLeft - horizontalPadding;

                    foreach (var line in lines)
                    {
                        if (string.IsNullOrWhiteSpace(line) == false)
                        {
                            float blockHeight;

                                // Each paragraph gets its own icon at the padded left edge, so
                                // textLeft and textWidth are recomputed for every line rather than
                                // carried over.
                                if(this.ParagraphIcons && svg?.Picture != null) {
                                    textLeft = imageBounds.Left;
                                    nextTop = lineTop + 1 * yratio;
                                    var bounds = SKMatrix.CreateTranslation(textLeft, nextTop);
                                    bounds = SKMatrix.Concat(bounds, SKMatrix.CreateScale(iconScale, iconScale));

                                    canvas.DrawPicture(svg.Picture, ref bounds);
                                    textLeft += 18;
                                    textWidth = boundedRect.Right - textLeft - horizontalPadding;

                                    // For single line items (Name of fault group etc.) partially center it to the icon
                                    lineTop += (17 + font.Metrics.Ascent) / 2;
                                }

                            // Default step for the unwrapped single-line case; the wrapped and
                            // justified paths replace it with the height they actually used.
                            blockHeight = lineHeight;

                            if (this.WrapText == false)
                            {
                                if (TextJustification == TextJustification.Full)
                                {
                                    blockHeight = DrawJustifiedText(canvas, line, textLeft, lineTop, textWidth, lineHeight, font, textBrush);
                                }
                                else
                                {
                                    // For Center the x is the middle of the text area, and for
                                    // Right it is the area's right edge, because DrawText with an
                                    // alignment anchors the string at that x.
                                    var lineLeft = textAlign == SKTextAlign.Center ? textLeft + textWidth / 2 : textAlign == SKTextAlign.Right ? textLeft + textWidth : textLeft;
                                    canvas.DrawText(line, lineLeft, lineTop + lineHeight, textAlign, font, textBrush);
                                }
                            }
                            else
                            {
                                var innerBounds = new SKRect(textLeft, lineTop, textLeft + textWidth, boundedRect.Bottom);
                                // DrawText returns the absolute bottom of the last line it drew,
                                // so subtracting lineTop turns it into the block's height.
                                blockHeight = DrawText(canvas, this.TextJustification, line, innerBounds, font, textBrush, lineHeight) - lineTop;
                            }
                            // One extra unit separates paragraphs.
                            lineTop += blockHeight + 1;
                        }
                    }
                }

                }
                else
                {
                    var textStart = boundedRect.Left + horizontalPadding;
                    var textEnd = boundedRect.Right - horizontalPadding;
                    var textWidth = textEnd - textStart;
                    // Unlike the icon layout, empty entries are kept here, so a blank line in the
                    // text adds one line of vertical space.
                    var lines = text.Split(lineBreaks, StringSplitOptions.None);

                    var lineTop = boundedRect.Top;

                    // Total wrapped height of all paragraphs with a 1-unit gap between them; it is
                    // used only to centre unwrapped text vertically.
                    var calcHeight = 0f;

                    foreach (var line in lines)
                    {
                        var measuredHeight = EVRALIX.Utility.StringUtil.MeasureWrappedTextHeight(line, font, textWidth);
                        if(calcHeight > 0)
                        {
                            calcHeight += 1;
                        }
                        calcHeight += measuredHeight;
                    }

                    // Half the spare space above the text. For example, an item 30 pixels tall
                    // holding 14 units of text gets 8 above it. It is applied only in the
                    // unwrapped, non-justified case below.
                    var extraHeight = (height - calcHeight) / 2;

                    foreach (var line in lines)
                    {
                        if (string.IsNullOrWhiteSpace(line))
                        {
                            lineTop += lineHeight;
                        }
                        else if (TextJustification == TextJustification.Full)
                        {
                            var blockHeight = DrawJustifiedText(canvas, line, textStart, lineTop, textWidth, lineHeight, font, textBrush);
                            lineTop += blockHeight;
                        }
                        else if (this.WrapText)
                        {
                            var innerBounds = new SKRect(textStart, lineTop, textEnd, boundedRect.Bottom);
                            var blockHeight = DrawText(canvas, this.TextJustification, line, innerBounds, font, textBrush, lineHeight) - lineTop;
                            lineTop += blockHeight;
                        }
                        else
                        {
                            float lineLeft;
                            switch (textAlign)
                            {
                                case SKTextAlign.Center:
                                    // Centred lines use the middle of the whole rectangle rather
                                    // than of the padded area; the two coincide because the
                                    // padding is the same on both sides.
                                    lineLeft = boundedRect.Left + boundedRect.Width / 2;
                                    break;
                                case SKTextAlign.Right:
                                    lineLeft = textEnd;
                                    break;
                                default:
                                    lineLeft = textStart;
                                    break;
                            }
                            // Subtracting the negative Ascent moves from the line's top down to
                            // its baseline.
                            canvas.DrawText(line, lineLeft, lineTop + extraHeight - font.Metrics.Ascent, textAlign, font, textBrush);
                            lineTop += lineHeight;
                        }
                    }
                }
            }
        }

        // The returned value is the rectangle's height, even if the text ran past its bottom edge.
        return height;
    }

    /// <summary>
    /// Lays text out in lines no wider than maxTextWidth, stretching the gaps on lines that are not
    /// the last, and returns the total height used as a whole number of lineHeight steps. Each
    /// word's baseline sits font.Size below the line top. Empty text returns 0.
    /// </summary>
    private static float DrawJustifiedText(SKCanvas canvas, string text, float left, float top, float maxTextWidth, float lineHeight, SKFont font, SKPaint brush)
    {
        var baseTop = top;

        // Only spaces separate words, and runs of spaces collapse. Every width is measured once up
        // front and reused for both fitting and placing.
        var words = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int i = 0;
        int wordCount = words.Length;
        float[] measuredWidths = new float[wordCount];

        for (int j = 0; j < wordCount; j++)
        {
            measuredWidths[j] = font.MeasureText(words[j], brush);
        }
        var spaceWidth = font.MeasureText(" ", brush);

        while (i < wordCount)
        {
            var totalWordLength = 0f;
            var firstWord = i;

            // Adds words while the next one fits. totalWordLength carries a trailing space after
            // each accepted word, so the check allows for the space before the next word.
            for (; i < wordCount; i++)
            {
                var wordLength = measuredWidths[i];

                if (totalWordLength + wordLength > maxTextWidth)
                {
                    break;
                }

                totalWordLength += wordLength + spaceWidth;
            }

            var lastWord = i - 1;
            // Reaching the end means the rest fits on one line, which is drawn with normal spaces.
            // The top is advanced here because the break skips the step at the bottom of the loop.
            if (i == wordCount)
            {
                // Do not justify the last line, just draw it finishing the block
                var x = left;
                for (int j = firstWord; j < wordCount; j++)
                {
                    canvas.DrawText(words[j], x, top + font.Size, font, brush);
                    x += measuredWidths[j] + spaceWidth;
                }
                top += lineHeight;
                break;
            }
            else if (lastWord < firstWord)
            {
                // Single long word
                canvas.DrawText(words[i], left, top + font.Size, font, brush);
                // Moves past the overlong word, which was drawn alone and can extend beyond
                // maxTextWidth.
                i++;
            }
            else if (lastWord == firstWord)
            {
                // Single word
                canvas.DrawText(words[firstWord], left, top + font.Size, font, brush);
            }
            else
            {
                // The free width is shared equally among the gaps. For example, 3 words that are
                // 100 wide on a 130-wide line leave 30 across 2 gaps, so each gap gets 15 beyond
                // a normal space.
                var extraSpacePerSpace = (maxTextWidth - (totalWordLength - spaceWidth)) / (lastWord - firstWord);
                var x = left;

                // Justify words
                for (int j = firstWord; j <= lastWord; j++)
                {
                    canvas.DrawText(words[j], x, top + font.Size, font, brush);
                    x += measuredWidths[j] + spaceWidth + extraSpacePerSpace;
                }
            }

            // Every line before the last, justified or not, takes exactly one lineHeight.
            top += lineHeight;
        }

        return top - baseTop;
    }

    /// <summary>
    /// Full justification is handed to DrawJustifiedText. Otherwise, text wraps word by word inside
    /// rect, and the method returns the y of the last line's bottom in canvas coordinates.
    /// </summary>
    private static float DrawText(SKCanvas canvas, TextJustification textJustification, string text, SKRect rect, SKFont font, SKPaint brush, float lineHeight)
    {
        var words = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        if(textJustification == TextJustification.Full)
        {
            return DrawJustifiedText(canvas, text, rect.Left, rect.Top, rect.Width, lineHeight, font, brush);
        }

        var spaceWidth = font.MeasureText(" ");

            var x = rect.Left;
        // Starts at the first baseline, which is the top of rect minus the negative Ascent.
        var y = rect.Top - font.Metrics.Ascent;
        foreach (var word in words)
        {
            var wordWidth = font.MeasureText(word);

            // A word that does not fit in the space left on the line moves to the start of the
            // next line. A space width is added after every word, including the last one on a
            // line.
            if (wordWidth > (rect.Right - x))
            {
                y += lineHeight;
                x = rect.Left;
            }

            canvas.DrawText(word, x, y, font, brush);
                x += wordWidth + spaceWidth;
        }

        // Adding Descent turns the last baseline into the bottom of the text.
        return y + font.Metrics.Descent;
    }

    public override string ToString()
    {
        return this.Name;
    }

    /// <summary>
    /// Subclasses choose the colours for the node's sequence state; the shown subclasses take them
    /// from the static palette.
    /// </summary>
    public abstract void GetColors(DiagSeqState sequenceState, out SKColor fillColor, out SKColor borderColor, out SKColor textColor, out float borderWidth);

    /// <summary>
    /// Text for this line of the node. Null or whitespace makes the base CalculatedHeight 0 and
    /// leaves Paint drawing no text.
    /// </summary>
    public abstract string GetText(NodeLayout node, NodeLayoutPaintSettings settings);

    /// <summary>
    /// Height in unscaled units: 0 for blank text, otherwise the fixed Height. The variable-height
    /// subclasses shown here measure their wrapped text instead.
    /// </summary>
    public virtual int CalculatedHeight(NodeLayout node, NodeLayoutPaintSettings settings)
    {
        if (string.IsNullOrWhiteSpace(GetText(node, settings)))
        {
            return 0;
        }
        return Height;
    }
}
