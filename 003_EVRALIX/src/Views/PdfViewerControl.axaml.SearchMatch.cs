/*
 * Ties a PageNumber to a HighlightRects list of SKRect values, which starts empty rather than
 * null.
 */
using Avalonia;
using SkiaSharp;
using System.Collections.Generic;

namespace EVRALIX.Views
{
    internal class SearchMatch
    {
        public int PageNumber { get; set; }
        public List<SKRect> HighlightRects { get; set; } = new();
    }
}
