/*
 * Draws one popup message onto a SkiaSharp canvas at a given point and scale, and returns how tall
 * it came out. PaintMessage first fixes the width: either the stored width times scale, or, with
 * FitWidth, wide enough for the caption and one unwrapped message line. It then places the
 * optional icon, wraps the message text to fit, fills the caption and message bands that
 * DisplayStyle selects, and outlines the whole box. The painted width and height are stored in
 * _measuredSize, and GetMeasuredSize returns that value instead of measuring again. Wrapping,
 * caption truncation, icon loading and path resolution come from the static helpers of the same
 * class.
 */
using System.Collections.Generic;
using System.IO;
using EVRALIX.Utility;
using EVRALIX.Xml;
using SkiaSharp;

namespace EVRALIX.Workbench.PopupMessages;

public partial class Message
{
    public double PaintMessage(
        SKCanvas canvas,
        SKPoint insertionPoint,
        string? rootPath,
        float scale,
        bool isSelected)
    {
        
        // Under FitWidth a width of 0 is only a placeholder, replaced once the caption and message
        // have been measured. Otherwise a stored width of 250 at scale 1.5 gives 375.
        float width = FitWidth ? 0 : _overallWidth * scale;

        // Empty font names fall back to Arial. The fields themselves are overwritten, so the
        // fallback stays after this call.
        if (string.IsNullOrEmpty(_captionFontName)) _captionFontName = "Arial";
        if (string.IsNullOrEmpty(_messageFontName)) _messageFontName = "Arial";

        using var captionTypeface = SKTypeface.FromFamilyName(CaptionFontName);
        using var captionFont = new SKFont(captionTypeface, CaptionFontSize * scale)
        {
            Subpixel = true,
            Edging = SKFontEdging.SubpixelAntialias
        };
        using var measurePaint = new SKPaint { IsAntialias = true };
        float captionTextWidth = captionFont.MeasureText(CaptionText, measurePaint);
        // Ascent is negative in Skia font metrics, so Descent minus Ascent is the full line
        // height.
        float captionLineHeight = captionFont.Metrics.Descent - captionFont.Metrics.Ascent;

        // Adding 12 * scale leaves 6 * scale of padding on each side of the caption.
        if (FitWidth)
            width = captionTextWidth + 12 * scale;

        string displayCaptionText = CaptionText;
        if (!FitWidth)
        {
            // With a fixed width the caption is never wrapped; a caption that is too long is cut
            // to a prefix plus an ellipsis that fits inside the padding. At width 250 and scale 1
            // the caption may be at most 238 wide.
            float maxCaptionWidth = width - 12 * scale;
            if (captionTextWidth > maxCaptionWidth)
                displayCaptionText = TruncateWithEllipsis(CaptionText, captionFont, measurePaint, maxCaptionWidth);
        }

        SKBitmap? iconBitmap = null;
        float messageTextX = insertionPoint.X + 6 * scale;
        var iconAreaRect = SKRect.Empty;
        // The numeric value of the IconSize enum serves as the icon's edge length before scaling.
        // For example, an enum value of 32 at scale 1.5 gives a 48 by 48 icon.
        float iconW = (int)_iconSize * scale;
        float iconH = (int)_iconSize * scale;
        float iconAreaWidth = 0;

        if (_messageIcon != MessageIcon.None)
        {
            // The reserved area is the icon plus a 6 * scale gap before the text, and the text
            // start moves right by the same amount.
            iconAreaWidth = iconH + 6 * scale;
            float iconAreaX = insertionPoint.X + 6 * scale;
            float iconAreaY = insertionPoint.Y + 6 * scale;
            // When there is a caption band, the icon sits below it, lower by one caption line plus
            // that band's padding.
            if (DisplayStyle == MessageDisplayStyle.CaptionAndText)
                iconAreaY += captionLineHeight + 6 * scale;
            iconAreaRect = new SKRect(iconAreaX, iconAreaY, iconAreaX + iconH, iconAreaY + iconW);
            messageTextX += iconH + 6 * scale;

            // Load icon bitmap
            if (Icon == MessageIcon.Custom)
            {
                // Any failure while resolving or decoding the custom file is swallowed. The
                // message is then painted without a bitmap but keeps the space reserved for it.
                try
                {
                    string resolvedCustomPath = ResolveFilename(IconFile, rootPath);
                    if (File.Exists(resolvedCustomPath))
                        iconBitmap = SKBitmap.Decode(resolvedCustomPath);
                    // ImageSize replaces the scaled size with the bitmap's own pixel size,
                    // unscaled. The rectangle becomes bitmap-width wide and bitmap-height tall,
                    // and both the icon area and the text start move right by the bitmap width
                    // minus one, on top of the room already reserved.
                    if (iconBitmap is not null && _iconSize == IconSize.ImageSize)
                    {
                        // Image size takes the bitmap's own dimensions
                        iconW = iconBitmap.Height;
                        iconH = iconBitmap.Width;
                        iconAreaWidth += iconH - 1;
                        messageTextX += iconH - 1;
                        iconAreaRect = new SKRect(iconAreaRect.Left, iconAreaRect.Top, iconAreaRect.Left + iconH, iconAreaRect.Top + iconW);
                    }
                }
                catch { /* Icon loading failed, continue without icon */ }
            }
            else if (Icon != MessageIcon.None && _messageIcon.ToMessageIndex() is int imageIndex && imageIndex >= 0)
            {
                // Built-in icons are decoded from embedded resources chosen by the icon's index. A
                // negative index leaves the icon area empty.
                iconBitmap = LoadIconBitmap(imageIndex);
            }
        }

        using var messageTypeface = SKTypeface.FromFamilyName(MessageFontName);
        using var messageFont = new SKFont(messageTypeface, MessageFontSize * scale)
        {
            Subpixel = true,
            Edging = SKFontEdging.SubpixelAntialias
        };
        using var textPaint = new SKPaint { IsAntialias = true };

        List<string> wrappedLines;
        float textHeight;
        // With FitWidth the message stays on one line, and the box grows if needed to hold the
        // icon area, the text and 12 * scale of padding. The caption-based width from above acts
        // as the minimum.
        if (FitWidth)
        {
            float singleLineWidth = messageFont.MeasureText(MessageText, textPaint);
            float lineH = messageFont.Metrics.Descent - messageFont.Metrics.Ascent;
            wrappedLines = [MessageText];
            float neededWidth = iconAreaWidth + singleLineWidth;
            if (width < neededWidth + 12 * scale)
                width = neededWidth + 12 * scale;
            textHeight = lineH;
        }
        else
        {
            // With a fixed width, the text column is whatever remains after the icon area and
            // padding, and the height is one line height per wrapped line. For example, width 250,
            // an icon area of 30 and scale 1 make lines wrap at 208.
            float maxTextWidth = width - iconAreaWidth - 12 * scale;
            wrappedLines = WrapText(MessageText, messageFont, textPaint, maxTextWidth);
            textHeight = (messageFont.Metrics.Descent - messageFont.Metrics.Ascent) * wrappedLines.Count;
        }

        float iconVertPad = 0f;
        // When the text is shorter than the icon, the message band is made as tall as the icon and
        // the text is shifted down by half the difference, which centres it. A 48-high icon beside
        // one 15-high line gives a pad of 16.5.
        if (_messageIcon != MessageIcon.None && textHeight < iconW)
        {
            iconVertPad = (iconW - textHeight) / 2f;
            textHeight = iconW;
        }

        // Each band gets 3 * scale above and below its content.
        float messageAreaHeight = textHeight + 6 * scale;
        float captionAreaHeight = captionLineHeight + 6 * scale;
        float overallHeight = 0;

        switch (DisplayStyle)
        {
            case MessageDisplayStyle.CaptionAndText:
                {
                    // Caption background
                    using var captionBgPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = _captionBackgroundColor };
                    canvas.DrawRect(insertionPoint.X, insertionPoint.Y, width, captionAreaHeight, captionBgPaint);

                    float captionTextX = insertionPoint.X + 6 * scale;
                    // Subtracting the negative ascent moves the baseline down, so the tops of the
                    // glyphs sit 3 * scale below the top of the band.
                    float captionTextY = insertionPoint.Y + 3 * scale - captionFont.Metrics.Ascent;
                    using var captionTextPaint = new SKPaint { Color = _captionTextColor, IsAntialias = true };
                    canvas.DrawText(displayCaptionText, captionTextX, captionTextY, captionFont, captionTextPaint);

                    // Divider line
                    using var dividerPaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = SKColors.Black, StrokeWidth = 1f * scale };
                    // The divider lies exactly on the boundary between the caption band and the
                    // message band, and its thickness scales with the drawing.
                    canvas.DrawLine(insertionPoint.X, insertionPoint.Y + captionAreaHeight, insertionPoint.X + width,
                        insertionPoint.Y + captionAreaHeight, dividerPaint);

                    // Message background
                    using var messageBgPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = _messageBackgroundColor };
                    canvas.DrawRect(insertionPoint.X, insertionPoint.Y + captionAreaHeight, width, messageAreaHeight, messageBgPaint);

                    // Icon
                    if (iconBitmap is not null)
                    {
                        // iconAreaRect was already placed below the caption band when it was
                        // built, so it can be drawn here unchanged.
                        canvas.DrawBitmap(iconBitmap, iconAreaRect);
                    }

                    // Message text
                    float msgTextY = insertionPoint.Y + captionAreaHeight + 3 * scale + iconVertPad - messageFont.Metrics.Ascent;
                    float lineHeight = messageFont.Metrics.Descent - messageFont.Metrics.Ascent;
                    using var textPaintFinal = new SKPaint { Color = _messageTextColor, IsAntialias = true };
                    // Lines are drawn top to bottom, one line height apart, starting from a
                    // baseline that includes iconVertPad.
                    foreach (var line in wrappedLines)
                    {
                        canvas.DrawText(line, messageTextX, msgTextY, messageFont, textPaintFinal);
                        msgTextY += lineHeight;
                    }

                    overallHeight = captionAreaHeight + messageAreaHeight;
                    break;
                }

            // CaptionOnly draws no icon and no message text, even though both were measured above;
            // its height is just the caption band.
            case MessageDisplayStyle.CaptionOnly:
                {
                    // Caption only
                    using var captionBgPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = _captionBackgroundColor };
                    canvas.DrawRect(insertionPoint.X, insertionPoint.Y, width, captionAreaHeight, captionBgPaint);

                    float captionTextX = insertionPoint.X + 6 * scale;
                    float captionTextY = insertionPoint.Y + 3 * scale - captionFont.Metrics.Ascent;
                    using var captionTextPaint = new SKPaint { Color = _captionTextColor, IsAntialias = true };
                    canvas.DrawText(displayCaptionText, captionTextX, captionTextY, captionFont, captionTextPaint);

                    overallHeight = captionAreaHeight;
                    break;
                }

            // TextOnly starts the message band at the insertion point itself, with no caption
            // offset.
            case MessageDisplayStyle.TextOnly:
                {
                    // Message only
                    using var messageBgPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = _messageBackgroundColor };
                    canvas.DrawRect(insertionPoint.X, insertionPoint.Y, width, messageAreaHeight, messageBgPaint);

                    // Icon
                    if (iconBitmap is not null)
                    {
                        canvas.DrawBitmap(iconBitmap, iconAreaRect);
                    }

                    float msgTextY = insertionPoint.Y + 3 * scale + iconVertPad - messageFont.Metrics.Ascent;
                    float lineHeight = messageFont.Metrics.Descent - messageFont.Metrics.Ascent;
                    using var textPaintFinal = new SKPaint { Color = _messageTextColor, IsAntialias = true };
                    foreach (var line in wrappedLines)
                    {
                        canvas.DrawText(line, messageTextX, msgTextY, messageFont, textPaintFinal);
                        msgTextY += lineHeight;
                    }

                    overallHeight = messageAreaHeight;
                    break;
                }
        }

        // Draw border rectangle
        float borderStrokeWidth = 1f * scale * (isSelected ? 1.6f : 1f);
        // The border is drawn last so that it lies over the band edges. A selected message gets a
        // stroke 1.6 times thicker, so 1.6 at scale 1.
        using var borderPaint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Black,
            StrokeWidth = borderStrokeWidth,
            IsAntialias = true
        };
        canvas.DrawRect(insertionPoint.X, insertionPoint.Y, width, overallHeight, borderPaint);

        // Caching the painted size lets GetMeasuredSize skip its own measurement after the first
        // paint.
        _measuredSize = new SKSize(width, overallHeight);

        // A custom icon bitmap is decoded again on every paint and released here once drawing is
        // finished.
        if (Icon == MessageIcon.Custom)
            iconBitmap?.Dispose();

        // The returned value is the total height of the drawn box, in scaled units.
        return overallHeight;
    }
}
