/*
 * Measurement units with implicit values, from Point 0 through Inch 3.
 */
namespace EVRALIX.Utility;

public enum MetricUnit
{
    Point,
    Millimeter,
    Centimeter,
    Inch
}
