using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The curve intersection with a result option, for host versions whose Curve has only
    /// Intersect(Curve, out IntersectionResultArray).
    /// </summary>
    public static class CurveIntersectCompatExtensions
    {
        /// <summary>
        /// Simple gives the comparison result only; Detailed adds one overlap point per hit, with
        /// its parameter on each curve. Where the curves run together, the two ends of the shared
        /// part come as OverlapStart and OverlapEnd.
        /// </summary>
        public static CurveIntersectResult Intersect(this Curve curve, Curve other, CurveIntersectResultOption option)
        {
            var result = curve.Intersect(other, out IntersectionResultArray hits);
            var overlaps = new List<CurveOverlapPoint>();
            if (option == CurveIntersectResultOption.Detailed && hits != null)
            {
                var sharedRun = IsSharedRun(curve, other, hits);
                for (var i = 0; i < hits.Size; i++)
                {
                    var hit = hits[i];
                    var type = !sharedRun ? CurveOverlapPointType.Intersection
                        : i == 0 ? CurveOverlapPointType.OverlapStart : CurveOverlapPointType.OverlapEnd;
                    var secondParameter = other.Project(hit.XYZPoint)?.Parameter ?? 0;
                    overlaps.Add(new CurveOverlapPoint(hit.XYZPoint, hit.Parameter, secondParameter, type));
                }
            }
            return new CurveIntersectResult(result, overlaps);
        }

        /// <summary>
        /// Two hits on two parallel lines are the ends of the part they share.
        /// </summary>
        private static bool IsSharedRun(Curve curve, Curve other, IntersectionResultArray hits)
        {
            return hits.Size == 2 && curve is Line a && other is Line b && a.Direction.CrossProduct(b.Direction).IsZeroLength();
        }
    }
}
