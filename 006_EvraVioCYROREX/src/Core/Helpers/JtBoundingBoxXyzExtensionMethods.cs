using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Core.Helpers
{
    //http://thebuildingcoder.typepad.com/blog/2015/11/an-alternative-visibility-algorithm.html
    public static class JtBoundingBoxXyzExtensionMethods
    {
        /// <summary>
        /// Reset this bounding box to an empty one,
        /// with Min at the highest and Max at the lowest value.
        /// </summary>
        public static void Clear(
            this BoundingBoxXYZ bb)
        {
            // Min at +MaxValue and Max at -MaxValue, so the first ExpandToContain sets both
            // corners to that point.
            double d = double.MaxValue;
            bb.Min = new XYZ(d, d, d);
            bb.Max = -bb.Min;
        }

        /// <summary>
        /// Expand this bounding box to contain 
        /// the given point.
        /// </summary>
        public static void ExpandToContain(
            this BoundingBoxXYZ bb,
            XYZ p)
        {
            bb.Min = new XYZ(
              System.Math.Min(bb.Min.X, p.X),
              System.Math.Min(bb.Min.Y, p.Y),
              System.Math.Min(bb.Min.Z, p.Z));

            bb.Max = new XYZ(
              System.Math.Max(bb.Max.X, p.X),
              System.Math.Max(bb.Max.Y, p.Y),
              System.Math.Max(bb.Max.Z, p.Z));
        }

        /// <summary>
        /// Expand this bounding box to contain 
        /// the given points.
        /// </summary>
        public static void ExpandToContain(
            this BoundingBoxXYZ bb,
            IEnumerable<XYZ> pts)
        {
            // Grows by the per-axis minimum and maximum corners, which need not be points of the
            // set; an empty set throws from Min.
            bb.ExpandToContain(new XYZ(
              pts.Min(p => p.X),
              pts.Min(p => p.Y),
              pts.Min(p => p.Z)));

            // pts is enumerated six times in all, so a lazy sequence is evaluated once per axis
            // and bound.
            bb.ExpandToContain(new XYZ(
              pts.Max(p => p.X),
              pts.Max(p => p.Y),
              pts.Max(p => p.Z)));
        }

        /// <summary>
        /// Expand this bounding box to contain 
        /// the given other bounding box.
        /// </summary>
        public static void ExpandToContain(
            this BoundingBoxXYZ bb,
            BoundingBoxXYZ other)
        {
            bb.ExpandToContain(other.Min);
            bb.ExpandToContain(other.Max);
        }
    }
}
