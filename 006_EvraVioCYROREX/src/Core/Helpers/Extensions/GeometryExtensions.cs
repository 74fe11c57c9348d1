/*
 * Vector comparisons, edge and face sampling, bounding-box sizes and a box-to-solid conversion for
 * Revit geometry. FaceCenterXYZ and FaceNormal both sample the face at FaceCenterUV, the middle of
 * its UV bounding box. The two ToList methods copy Revit arrays into generic lists.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Core.Helpers.Extensions
{
    public static class GeometryExtensions
    {
        public static bool IsPerpendicular(this XYZ x, XYZ y)
        {
            // The vectors are not normalized, so this tolerance scales with their lengths. For
            // unit vectors, a dot product of -0.005 passes and 0.005 fails.
            return x.DotProduct(y) > -0.01 && x.DotProduct(y) < 0.001;
        }

        public static bool IsParallel(this XYZ x, XYZ y)
        {
            // A near-zero cross product accepts both same and opposite directions. A zero-length
            // vector also counts as parallel to anything.
            return x.CrossProduct(y).IsAlmostEqualTo(XYZ.Zero);
        }

        /// <summary>
        /// True when the vector points straight up or down, along the Z axis.
        /// </summary>
        public static bool IsVertical(this XYZ x)
        {
            var normalized = x.Normalize();
            // The zero-length check keeps a vector with no length from passing, because its X and
            // Y would also be almost zero.
            return Math.Math.IsAlmostZero(normalized.X) && Math.Math.IsAlmostZero(normalized.Y) && !normalized.IsZeroLength();
        }

        public static XYZ Direction(this Edge e, out XYZ endDir)
        {
            // Edge parameters 1.0 and 0.0 give the end and start tangents. The start tangent is
            // returned and the end tangent goes out.
            endDir = e.ComputeDerivatives(1.0).BasisX.Normalize();
            return e.ComputeDerivatives(0.0).BasisX.Normalize();
        }

        public static List<Edge> ToList(this EdgeArray array)
        {
            var temp = new List<Edge>();

            foreach (Edge item in array)
            {
                temp.Add(item);
            }

            return temp;
        }

        public static double DistanceToAlongVector(this XYZ pt1, XYZ pt2, XYZ direction)
        {
            // pt2 is projected onto an unbounded line through pt1, so the result is unsigned. For
            // pt1 (0,0,0), pt2 (3,4,0) and direction X, the result is 3.
            var line = Line.CreateUnbound(pt1, direction);
            var newPoint = line.Project(pt2).XYZPoint;
            return newPoint.DistanceTo(pt1);
        }

        public static UV FaceCenterUV(this Face f)
        {
            var max = f.GetBoundingBox().Max;
            var min = f.GetBoundingBox().Min;
            // max minus half the span equals (min+max)/2. For min (0,0) and max (4,2) this gives
            // (2,1). On a trimmed face this point may lie outside the face.
            var dif = (max - min) / 2;
            return max - dif;
        }

        public static XYZ FaceCenterXYZ(this Face f)
        {
            return f.Evaluate(f.FaceCenterUV());
        }

        public static XYZ GetEdgeDirection(this Edge e)
        {
            return e.ComputeDerivatives(0.0).BasisX.Normalize();
        }

        public static Solid ToSolid(this BoundingBoxXYZ bbox)
        {
            // Min and Max are in the box's own coordinates. The rectangle is drawn at Min.Z,
            // extruded up by the Z span, and then moved to model space by bbox.Transform.
            var p0 = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
            var p1 = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
            var p2 = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
            var p3 = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);

            var lines = new List<Curve>
            {
                Line.CreateBound(p0, p1),
                Line.CreateBound(p1, p2),
                Line.CreateBound(p2, p3),
                Line.CreateBound(p3, p0),
            };

            var h = bbox.Max.Z - bbox.Min.Z;
            var geom = GeometryCreationUtilities.CreateExtrusionGeometry(
                new List<CurveLoop> { CurveLoop.Create(lines) },
                XYZ.BasisZ,
                h);

            return SolidUtils.CreateTransformed(geom, bbox.Transform);
        }

        public static XYZ FaceNormal(this Face f)
        {
            return f.ComputeNormal(f.FaceCenterUV());
        }

        public static IList<Face> ToList(this FaceArray fa)
        {
            var temp = new List<Face>();

            foreach (Face item in fa)
            {
                temp.Add(item);
            }

            return temp;
        }

        /// <summary>
        /// Width, height and Z height are the absolute X, Y and Z spans in the box's own
        /// coordinates.
        /// </summary>
        public static double GetWidth(this BoundingBoxXYZ bbox)
        {
            return System.Math.Abs(bbox.Max.X - bbox.Min.X);
        }

        public static double GetHeight(this BoundingBoxXYZ bbox)
        {
            return System.Math.Abs(bbox.Max.Y - bbox.Min.Y);
        }

        public static double GetZHeight(this BoundingBoxXYZ bbox)
        {
            return System.Math.Abs(bbox.Max.Z - bbox.Min.Z);
        }
    }
}
