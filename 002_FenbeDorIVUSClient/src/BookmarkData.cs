/*
 * Holds a rectangle given as a WPF start point plus a width and height. The constructor sets all
 * three, and each can be changed afterwards.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace FenbeDor.IVUS.Client
{
        public class BookmarkData
    {
        public Point StartPoint { get; set; } = default;
        public double Width { get; set; } = default;
        public double Height { get; set; } = default;


        public BookmarkData(Point startPoint, double width, double height)
        {
            StartPoint = startPoint;
            Width = width;
            Height = height;
        }
    }
}
