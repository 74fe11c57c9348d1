using System;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// Axis-aligned rectangle in paper space (mm). The constructor sorts the corners, so Min is
    /// never above Max. Rectangles that only share an edge do not intersect.
    /// </summary>
    public readonly struct Rect2D
    {
        public Rect2D(double minX, double minY, double maxX, double maxY)
        {
            MinX = Math.Min(minX, maxX);
            MaxX = Math.Max(minX, maxX);
            MinY = Math.Min(minY, maxY);
            MaxY = Math.Max(minY, maxY);
        }

        public double MinX { get; }
        public double MinY { get; }
        public double MaxX { get; }
        public double MaxY { get; }

        public double Width { get { return MaxX - MinX; } }
        public double Height { get { return MaxY - MinY; } }
        public Point2D Center { get { return new Point2D((MinX + MaxX) / 2.0, (MinY + MaxY) / 2.0); } }

        /// <summary>Rectangle of the given size centred on a point.</summary>
        public static Rect2D FromCenter(Point2D center, double width, double height)
        {
            double hw = Math.Abs(width) / 2.0, hh = Math.Abs(height) / 2.0;
            return new Rect2D(center.X - hw, center.Y - hh, center.X + hw, center.Y + hh);
        }

        /// <summary>This rectangle grown by the margin on every side.</summary>
        public Rect2D Inflate(double margin)
        {
            return new Rect2D(MinX - margin, MinY - margin, MaxX + margin, MaxY + margin);
        }

        /// <summary>Smallest rectangle holding both rectangles.</summary>
        public Rect2D Union(Rect2D other)
        {
            return new Rect2D(Math.Min(MinX, other.MinX), Math.Min(MinY, other.MinY),
                              Math.Max(MaxX, other.MaxX), Math.Max(MaxY, other.MaxY));
        }

        /// <summary>True when the two rectangles share some area; touching edges do not count.</summary>
        public bool Intersects(Rect2D other)
        {
            return MinX < other.MaxX && other.MinX < MaxX &&
                   MinY < other.MaxY && other.MinY < MaxY;
        }
    }
}
