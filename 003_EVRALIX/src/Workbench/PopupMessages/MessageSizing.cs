/*
 * Measures a message without drawing it, and supplies the text and icon helpers used when
 * painting. GetMeasuredSize returns the size cached by the last paint or measurement, and measures
 * only when nothing is cached yet. RecalcMeasuredSize applies the same width rules as painting,
 * but takes the icon size unscaled, pads the message band by 12 * scale and adds a further 6 to a
 * caption-only height. The static helpers wrap words, shorten captions with an ellipsis, pack
 * colours into ARGB, load embedded icon images by index and resolve icon file paths against a root
 * folder.
 */
using EVRALIX.Utility;
using EVRALIX.Xml;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Text;

namespace EVRALIX.Workbench.PopupMessages;

public partial class Message
{
    /// <summary>
    /// Order matters: the index from an icon's ToMessageIndex selects the entry, so reordering the
    /// array changes which picture stored messages show.
    /// </summary>
    private static readonly string[] IconResourceNames =
    [
        "EVRALIX.Resources.InfoCircle.png",     // 0 Information
        "EVRALIX.Resources.alert.png",          // 1 Warning
        "EVRALIX.Resources.ErrorCircle.png",    // 2 Error
        "EVRALIX.Resources.Caution.png",        // 3 Caution
        "EVRALIX.Resources.advancedsettings.png", // 4
        "EVRALIX.Resources.exec.png",           // 5
        "EVRALIX.Resources.Electrical Shock.png", // 6
        "EVRALIX.Resources.Electrical Danger.png", // 7
        "EVRALIX.Resources.Irritant.png",       // 8
        "EVRALIX.Resources.Corrosion.png",      // 9
        "EVRALIX.Resources.Crushing Hazard.png", // 10
        "EVRALIX.Resources.Hot Surface.png",    // 11
        "EVRALIX.Resources.Flammable.png",      // 12
        "EVRALIX.Resources.Ionizing Radiation.png", // 13
        "EVRALIX.Resources.Laser.png",          // 14
        "EVRALIX.Resources.Toxic.png",          // 15
        "EVRALIX.Resources.Biohazard.png",      // 16
        "EVRALIX.Resources.clean.png",          // 17 Clean
        "EVRALIX.Resources.cancel.png",         // 18
    ];

    /// <summary>
    /// A cached size is returned whatever scale is passed in; the scale matters only when the cache
    /// is empty.
    /// </summary>
    public SKSize GetMeasuredSize(float scale)
    {
        if (_measuredSize.Width == 0 && _measuredSize.Height == 0)
            RecalcMeasuredSize(scale);

        return _measuredSize;
    }

    public void RecalcMeasuredSize(float scale)
    {
        if (string.IsNullOrEmpty(_captionFontName)) _captionFontName = "Arial";
        if (string.IsNullOrEmpty(_messageFontName)) _messageFontName = "Arial";

        float width = FitWidth ? 0 : _overallWidth * scale;

        // Measure caption text
        using var captionTypeface = SKTypeface.FromFamilyName(CaptionFontName);
        using var captionFont = new SKFont(captionTypeface, CaptionFontSize * scale);
        using var measurePaint = new SKPaint { IsAntialias = true };
        float captionTextWidth = captionFont.MeasureText(CaptionText, measurePaint);
        float captionLineHeight = captionFont.Metrics.Descent - captionFont.Metrics.Ascent;

        if (FitWidth)
            width = captionTextWidth + 12 * scale;


        // Unlike painting, the icon size is used unscaled here, both for the width of the text
        // column and for the minimum height.
        float iconW = (int)_iconSize;
        float iconH = (int)_iconSize;
        float iconAreaWidth = 0;

        if (_messageIcon != MessageIcon.None)
        {
            iconAreaWidth = iconH + 6 * scale;
        }

        using var messageTypeface = SKTypeface.FromFamilyName(MessageFontName);
        using var messageFont = new SKFont(messageTypeface, MessageFontSize * scale);

        float textHeight;
        if (FitWidth)
        {
            float singleLineWidth = messageFont.MeasureText(MessageText, measurePaint);
            float lineH = messageFont.Metrics.Descent - messageFont.Metrics.Ascent;
            float neededWidth = iconAreaWidth + singleLineWidth;
            if (width < neededWidth + 12 * scale)
                width = neededWidth + 12 * scale;
            textHeight = lineH;
        }
        else
        {
            float maxTextWidth = width - iconAreaWidth - 12 * scale;
            var wrappedLines = WrapText(MessageText, messageFont, measurePaint, maxTextWidth);
            textHeight = (messageFont.Metrics.Descent - messageFont.Metrics.Ascent) * wrappedLines.Count;
        }

        if (_messageIcon != MessageIcon.None && textHeight < iconW)
            textHeight = iconW;

        float captionHeight = captionLineHeight + 6 * scale;
        // The message band gets 12 * scale of padding here, which is added to the wrapped text
        // height or to the icon height.
        float messageHeight = textHeight + 12 * scale;
        float overallHeight = 0;

        switch (DisplayStyle)
        {
            case MessageDisplayStyle.CaptionAndText:
                overallHeight = captionHeight + messageHeight;
                break;
            case MessageDisplayStyle.CaptionOnly:
                // This extra 6 is not multiplied by scale.
                captionHeight += 6;
                overallHeight = captionHeight;
                break;
            case MessageDisplayStyle.TextOnly:
                overallHeight = messageHeight;
                break;
        }

        _measuredSize = new SKSize(width, overallHeight);
    }

    /// <summary>
    /// Wraps greedily on single spaces: each word joins the current line while the line still
    /// measures within maxWidth, and otherwise starts a new line. A word wider than maxWidth is
    /// never split and gets a line of its own. Consecutive spaces produce empty words, which keep
    /// their spacing within the line.
    /// </summary>
    private static List<string> WrapText(string text, SKFont font, SKPaint paint, float maxWidth)
    {
        var lines = new List<string>();
        // Empty text, or no room at all, gives a single unwrapped line, so callers always receive
        // at least one line.
        if (string.IsNullOrEmpty(text) || maxWidth <= 0)
        {
            lines.Add(text ?? string.Empty);
            return lines;
        }

        var words = text.Split(' ');
        var currentLine = new StringBuilder();

        foreach (var word in words)
        {
            string testLine = currentLine.Length == 0 ? word : currentLine + " " + word;
            float testWidth = font.MeasureText(testLine, paint);

            // The Length check keeps an overlong first word on the current line instead of
            // emitting an empty line before it.
            if (testWidth > maxWidth && currentLine.Length > 0)
            {
                lines.Add(currentLine.ToString());
                currentLine.Clear();
                currentLine.Append(word);
            }
            else
            {
                if (currentLine.Length > 0)
                    currentLine.Append(' ');
                currentLine.Append(word);
            }
        }

        if (currentLine.Length > 0)
            lines.Add(currentLine.ToString());

        // Text made only of spaces leaves every word empty and collects nothing, so one empty line
        // keeps the count at one or more.
        if (lines.Count == 0)
            lines.Add(string.Empty);

        return lines;
    }

    /// <summary>
    /// Tries prefixes from the longest (one character short) down to a single character, trimming
    /// trailing spaces, and returns the first one that fits with the ellipsis appended. If the
    /// ellipsis alone fills maxWidth, or no prefix fits, only the ellipsis is returned. Each
    /// attempt measures the text again, so the cost grows with the caption's length.
    /// </summary>
    private static string TruncateWithEllipsis(string text, SKFont font, SKPaint paint, float maxWidth)
    {
        float ellipsisWidth = font.MeasureText("\u2026", paint);
        if (ellipsisWidth >= maxWidth)
            return "\u2026";

        float availableWidth = maxWidth - ellipsisWidth;
        for (int i = text.Length - 1; i > 0; i--)
        {
            string candidate = text.Substring(0, i).TrimEnd();
            if (font.MeasureText(candidate, paint) <= availableWidth)
                return candidate + "\u2026";
        }

        return "\u2026";
    }

    /// <summary>
    /// Packs alpha, red, green and blue into one 0xAARRGGBB value. Opaque red (255, 255, 0, 0)
    /// becomes 0xFFFF0000, which is written as 4294901760.
    /// </summary>
    private static uint ColorToArgb(SKColor color) =>
        ((uint)color.Alpha << 24) | ((uint)color.Red << 16) | ((uint)color.Green << 8) | color.Blue;

    /// <summary>
    /// Returns null for an index outside the table or for a resource missing from the assembly. The
    /// stream is closed after decoding, and the caller owns the returned bitmap.
    /// </summary>
    private static SKBitmap? LoadIconBitmap(int imageIndex)
    {
        if (imageIndex < 0 || imageIndex >= IconResourceNames.Length)
            return null;

        var resourceName = IconResourceNames[imageIndex];
        using var stream = System.Reflection.Assembly.GetExecutingAssembly()
            .GetManifestResourceStream(resourceName);
        return stream is not null ? SKBitmap.Decode(stream) : null;
    }

    /// <summary>
    /// A relative name is preferred under rootPath when that file exists. Path.Combine returns
    /// filename unchanged when filename is rooted, so absolute paths come back as given either way.
    /// </summary>
    private static string ResolveFilename(string filename, string rootPath)
    {
        // Try as a path relative to the root path
        string full = System.IO.Path.Combine(rootPath, filename);
        if (System.IO.File.Exists(full))
            return full;

        // Return as-is (for absolute or already relative paths)
        return filename;
    }
}
