using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Helpers.Math;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class LineUtil
    {
        /// <summary>
        /// This method returns whether or not a provided plane and line intersect.
        /// </summary>
        public static bool DoPlaneAndLineIntersect(Plane plane, Line line)
        {
            // Declare variables
            XYZ pointOnPlane = plane.Origin;
            XYZ planeNormal = plane.Normal;
            XYZ pointOnLine = line.GetEndPoint(0);
            XYZ lineDirection = (line.GetEndPoint(1) - pointOnLine).Normalize();

            // First, check if the plane and line are parallel
            var parallelTest = planeNormal.DotProduct(lineDirection);

            // A dot product near zero means the line runs along the plane, even when it lies in
            // it. Such lines count as not intersecting.
            if (Math.Math.IsAlmostZero(parallelTest, 1e-06))
            {
                return false;
            }

            // Calculate the intersection point of the plane and line
            double t = ((planeNormal.DotProduct(pointOnPlane)) - (planeNormal.DotProduct(pointOnLine))) / planeNormal.DotProduct(lineDirection);

            // Because the direction is normalized, t is a distance from the start point in model
            // units. So the crossing lies on the bound line only for t between 0 and its length.
            return t >= 0 && t <= line.Length;
        }

        /// <summary>
        /// Treats the line as unbounded: lineParameter is the signed distance from the start point
        /// and may be negative or exceed the length. A parallel line returns null with NaN.
        /// </summary>
        public static XYZ PlaneAndLineIntersection(Plane plane, Line line, out double lineParameter)
        {
            // Declare variables
            XYZ pointOnPlane = plane.Origin;
            XYZ planeNormal = plane.Normal;
            XYZ pointOnLine = line.GetEndPoint(0);
            XYZ lineDirection = (line.GetEndPoint(1) - pointOnLine).Normalize();

            // First, check if the plane and line are parallel
            var parallelTest = planeNormal.DotProduct(lineDirection);

            if (Math.Math.IsAlmostZero(parallelTest, 1e-06))
            {
                // parallel
                lineParameter = double.NaN;
                return null;
            }

            // Calculate the intersection point of the plane and line
            lineParameter = ((planeNormal.DotProduct(pointOnPlane)) - (planeNormal.DotProduct(pointOnLine))) / planeNormal.DotProduct(lineDirection);
            XYZ intersectionPoint = pointOnLine + lineParameter * lineDirection;
            return intersectionPoint;
        }

        public static Line CreateLineFromStartDirectionAndLenght(XYZ startPoint, XYZ direction, double length)
        {
            // Normalizing first makes length the true distance, e.g. direction (0,0,5) with length
            // 2 ends 2 units above the start.
            var endPoint = startPoint + (direction.Normalize() * length);
            return Line.CreateBound(startPoint, endPoint);
        }

        /// <param name="current"></param>
        /// <param name="previous"></param>
        /// <param name="joined">If the two curves are parallel, it contains their joined line and return <strong>True</strong> otherwise return <strong>False</strong></param>
        public static bool CompareLinesAndJoin(Line current, Line previous, out Line joined)
        {
            // Only matching directions join, and a reversed line returns false. The joined line
            // runs from previous start to current end, so previous is expected to come first.
            if (current.Direction.IsAlmostEqualTo(previous.Direction, 0.001))
            {
                joined = Line.CreateBound(previous.GetEndPoint(0), current.GetEndPoint(1));
                return true;
            }

            joined = current;
            return false;
        }
    }
}
