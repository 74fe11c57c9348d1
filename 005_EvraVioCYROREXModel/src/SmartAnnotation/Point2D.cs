using System;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// A point in plan or paper space; coordinates are millimetres.
    /// </summary>
    public readonly struct Point2D
    {
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        /// <summary>Straight-line distance to another point.</summary>
        public double DistanceTo(Point2D other)
        {
            double dx = other.X - X, dy = other.Y - Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
