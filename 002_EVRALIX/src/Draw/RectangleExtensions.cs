/*
 * Builds SkiaSharp rectangles from two opposite corners given in any order, sorting each axis so
 * left is at most right and top at most bottom, in float and integer forms.
 */
using SkiaSharp;
using System.Drawing;
using System.Dynamic;

namespace EVRALIX.Draw;

public class RectangleExtensions {

    public static SKRect FloatFromDiagonal( SKPoint p1, SKPoint p2) {
        return FloatFromDiagonal(p1.X,p1.Y,p2.X,p2.Y);
    }

    public static SKRect FloatFromDiagonal(float x1, float y1, float x2, float y2) {
        float x, right;
        // Corners (5,2) and (1,8) give left 1, top 2, right 5, bottom 8; equal coordinates take
        // the else branch with the same result.
        if( x1 < x2) {
            x = x1;
            right = x2;
        }
        else {
            x = x2;
            right = x1;
        }
        float y, bottom;
        if( y1 < y2) {
            y = y1;
            bottom = y2;
        }
        else {
            y = y2;
            bottom = y1;
        }
        return new SKRect(x, y, right, bottom);

    }
    public static SKRectI FromDiagonal(int x1, int y1, int x2, int y2) {
        int x, right;
        if (x1 < x2) {
            x = x1;
            right = x2;
        }
        else {
            x = x2;
            right = x1;
        }
        int y, bottom;
        if (y1 < y2) {
            y = y1;
            bottom = y2;
        }
        else {
            y = y2;
            bottom = y1;
        }
        return new SKRectI(x, y, right, bottom);
    }

    /// <summary>
    /// Takes System.Drawing points and uses the integer overload.
    /// </summary>
    public static SKRectI FromDiagonal(Point p1, Point p2) {
        return FromDiagonal(p1.X, p1.Y, p2.X, p2.Y);
    }
}
