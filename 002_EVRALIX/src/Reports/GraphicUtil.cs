/*
 * Converts inches and points to whole twips (1440 per inch, 20 per point).
 */
using System;

namespace EVRALIX.Reports
{
    internal static class GraphicUtil
    {
        internal static int InchesToTwips(float inches)
        {
            return Convert.ToInt32(inches * 1440f);
        }

        internal static int PointToTwips(float point)
        {
            // 10 points gives 200 twips.
            return Convert.ToInt32(point * 20f);
        }
    }
}
