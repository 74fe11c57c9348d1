using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Linq;
using EvraVio.CYROREX.Core.Helpers.Extensions;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class BoundingBoxUtil
    {
        /// <summary>
        /// Subtracts half of each extent from Max. For example, Max (10,4,6) with width 4, height 2
        /// and Z height 6 gives (8,3,3).
        /// </summary>
        public static XYZ GetBoundingBoxCenter(this BoundingBoxXYZ bb)
        {
            var widthHalf = bb.GetWidth() / 2;
            var heightHalf = bb.GetHeight() / 2;
            var zHeightHalf = bb.GetZHeight() / 2;

            var maxPoint = bb.Max;
            return new XYZ(maxPoint.X - widthHalf, maxPoint.Y - heightHalf,
                maxPoint.Z - zHeightHalf);
        }
        
        /// <summary>
        /// Returns null when the list is empty or no element has a box in the view.
        /// </summary>
        public static BoundingBoxXYZ MakeBoundingBoxFromElements(this View v, IList<Element> elements)
        {
            BoundingBoxXYZ bbox = null;
            foreach (var e in elements)
            {
                var curBbox = e.get_BoundingBox(v);
                if (null != curBbox)
                {
                    if (null == bbox)
                    {
                        // The first box found becomes the accumulator. Each later box goes to
                        // ExpandToContain.
                        bbox = curBbox;
                    }
                    else
                    {
                        bbox.ExpandToContain(curBbox);
                    }
                }
            }
            return bbox;
        }

        /// <summary>
        /// The four corners at Min.Z in the box's own coordinates, in perimeter order: (Min.X,Min.Y),
        /// (Max.X,Min.Y), (Max.X,Max.Y), (Min.X,Max.Y).
        /// </summary>
        public static List<XYZ> GetBottomCorners(this BoundingBoxXYZ bbox)
        {
            var z = bbox.Min.Z;
            return new List<XYZ>
            {
                new XYZ(bbox.Min.X, bbox.Min.Y, z),
                new XYZ(bbox.Max.X, bbox.Min.Y, z),
                new XYZ(bbox.Max.X, bbox.Max.Y, z),
                new XYZ(bbox.Min.X, bbox.Max.Y, z),
            };
        }

        /// <summary>
        /// Strict comparisons, so a point on the edge counts as outside.
        /// </summary>
        public static bool Contains(this BoundingBoxUV bbox, UV point)
        {
            return point.U > bbox.Min.U
                   && point.U < bbox.Max.U
                   && point.V > bbox.Min.V
                   && point.V < bbox.Max.V;
        }

        /// <summary>
        /// X and Y bounds are inclusive. The top Z bound is widened by 0.5 model units, so points
        /// slightly above the box still count.
        /// </summary>
        public static bool Contains(this BoundingBoxXYZ bbox, XYZ point)
        {
            return point.X >= bbox.Min.X && point.X <= bbox.Max.X
                                         && point.Y >= bbox.Min.Y && point.Y <= bbox.Max.Y
                                         && point.Z >= bbox.Min.Z && point.Z <= (bbox.Max.Z + 0.5);
        }

        /// <summary>
        /// Needs at least one point, or points[0] throws. For example, (0,5,1) and (3,2,4) give Min
        /// (0,2,1) and Max (3,5,4).
        /// </summary>
        public static BoundingBoxXYZ CreateBoundingBoxFromPoints(List<XYZ> points)
        {
            BoundingBoxXYZ boundingBox = new BoundingBoxXYZ();
            boundingBox.Min = points[0];
            boundingBox.Max = points[0];

            foreach (XYZ point in points.Skip(1))
            {
                boundingBox.Min = new XYZ(System.Math.Min(boundingBox.Min.X, point.X),
                    System.Math.Min(boundingBox.Min.Y, point.Y),
                    System.Math.Min(boundingBox.Min.Z, point.Z));
                boundingBox.Max = new XYZ(System.Math.Max(boundingBox.Max.X, point.X),
                    System.Math.Max(boundingBox.Max.Y, point.Y),
                    System.Math.Max(boundingBox.Max.Z, point.Z));
            }

            return boundingBox;
        }
        
        /// <summary>
        ///     Checks if this bounding box lies completely inside another, or intersects with it, based on its XYZ values
        /// </summary>
        /// <param name="outer">The other bounding box to check against</param>
        /// <returns>True if this box is wholly or partly inside the other box</returns>
        public static bool Contains(this BoundingBoxXYZ bbox, BoundingBoxXYZ outer)
        {
            return IsFullyInside(bbox, outer) || IsPartiallyInside(bbox, outer);
        }

        /// <summary>
        ///     Checks if a bounding box lies completely inside another, based on its XYZ values
        /// </summary>
        /// <param name="outer">The other bounding box to check against</param>
        /// <returns>True if the inner box is wholly inside the outer box</returns>
        public static bool IsFullyInside(BoundingBoxXYZ inner, BoundingBoxXYZ outer)
        {
            return (inner.Min.X >= outer.Min.X && inner.Max.X <= outer.Max.X)
                   && (inner.Min.Y >= outer.Min.Y && inner.Max.Y <= outer.Max.Y)
                   && (inner.Min.Z >= outer.Min.Z && inner.Max.Z <= outer.Max.Z);
        }

        /// <summary>
        ///     Checks if a bounding box lies inside or intersects with another, based on its XYZ values
        /// </summary>
        /// <param name="outer">The other bounding box to check against</param>
        /// <returns>True if the two boxes overlap</returns>
        public static bool IsPartiallyInside(BoundingBoxXYZ inner, BoundingBoxXYZ outer)
        {
            // Boxes touching at a face or edge count as overlapping because the comparisons are
            // inclusive.
            return (inner.Max.X >= outer.Min.X && inner.Min.X <= outer.Max.X)
                   & (inner.Max.Y >= outer.Min.Y && inner.Min.Y <= outer.Max.Y)
                   & (inner.Max.Z >= outer.Min.Z && inner.Min.Z <= outer.Max.Z);
        }

        /// <summary>
        /// Strict comparisons, so boxes that only touch in Z do not count.
        /// </summary>
        public static bool IsPartiallyInsideZvalueOnly(BoundingBoxXYZ inner, BoundingBoxXYZ outer)
        {
            return inner.Max.Z > outer.Min.Z && inner.Min.Z < outer.Max.Z;
        }

        public static bool IsFullyInsideZvalueOnly(BoundingBoxXYZ inner, BoundingBoxXYZ outer)
        {
            return (inner.Min.Z >= outer.Min.Z && inner.Max.Z <= outer.Max.Z);
        }
    }
}
