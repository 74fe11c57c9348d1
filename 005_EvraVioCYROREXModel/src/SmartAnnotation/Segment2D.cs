using System;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// A straight line piece between two points, used for leader legs (mm).
    /// </summary>
    public readonly struct Segment2D
    {
        public Segment2D(Point2D start, Point2D end)
        {
            Start = start;
            End = end;
        }

        public Point2D Start { get; }
        public Point2D End { get; }

        /// <summary>
        /// True when the two segments cross at a point inside both, or lie on one line and overlap
        /// over some length. Touching at an end point, or an end point lying on the other segment,
        /// is not a crossing. A zero-length segment crosses nothing.
        /// </summary>
        public bool Crosses(Segment2D other)
        {
            double ax = End.X - Start.X, ay = End.Y - Start.Y;
            double bx = other.End.X - other.Start.X, by = other.End.Y - other.Start.Y;
            double lenA = Math.Sqrt(ax * ax + ay * ay), lenB = Math.Sqrt(bx * bx + by * by);
            if (lenA <= 0 || lenB <= 0) return false;

            // Cross products are compared against a tolerance that scales with the lengths, so
            // rounding noise does not decide the side of a point.
            double tol = 1e-9 * lenA * lenB;
            double d1 = Cross(bx, by, Start.X - other.Start.X, Start.Y - other.Start.Y);
            double d2 = Cross(bx, by, End.X - other.Start.X, End.Y - other.Start.Y);
            double d3 = Cross(ax, ay, other.Start.X - Start.X, other.Start.Y - Start.Y);
            double d4 = Cross(ax, ay, other.End.X - Start.X, other.End.Y - Start.Y);

            bool collinear = Math.Abs(d1) <= tol && Math.Abs(d2) <= tol &&
                             Math.Abs(d3) <= tol && Math.Abs(d4) <= tol;
            if (collinear)
            {
                // Positions of the other segment's ends along this one, in mm from Start.
                double s0 = (ax * (other.Start.X - Start.X) + ay * (other.Start.Y - Start.Y)) / lenA;
                double s1 = (ax * (other.End.X - Start.X) + ay * (other.End.Y - Start.Y)) / lenA;
                double overlap = Math.Min(lenA, Math.Max(s0, s1)) - Math.Max(0.0, Math.Min(s0, s1));
                return overlap > 1e-9 * Math.Max(lenA, lenB);
            }

            return ((d1 > tol && d2 < -tol) || (d1 < -tol && d2 > tol)) &&
                   ((d3 > tol && d4 < -tol) || (d3 < -tol && d4 > tol));
        }

        private static double Cross(double ux, double uy, double vx, double vy)
        {
            return ux * vy - uy * vx;
        }
    }
}
