/*
 * An axis-aligned rectangle in integer System.Drawing coordinates, built from two corners. Size is
 * computed on each read: for example, (10,20) to (110,70) gives width 100 and height 50.
 */
using System.Drawing;

namespace FenbeDor.IVUS.Client;

public class ScreenRegion : IScreenRegion
{
    public ScreenRegion(Point upperleft, Point lowerright)
    {
        UpperLeftCorner = upperleft;
        LowerRightCorner = lowerright;
    }

    public Point UpperLeftCorner { get; set; }
    public Point LowerRightCorner { get; set; }

    public int Height => LowerRightCorner.Y - UpperLeftCorner.Y;

    public int Width => LowerRightCorner.X - UpperLeftCorner.X;
}
