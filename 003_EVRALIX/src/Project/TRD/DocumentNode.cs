/*
 * Carries the default text font for a document node: Arial, 12 points, SkiaSharp's normal style.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Draw;
using SkiaSharp;

namespace EVRALIX.Project.TRD
{
    public class DocumentNode
    {
        public string FontName { get; set; } = "Arial";

        public float FontSize { get; set; } = 12f; 
        public SKFontStyle FontStyle { get; set; } = SKFontStyle.Normal;
    }
}
