/*
 * Carries the outcome of intersecting curves: a comparison result plus overlap points, both set
 * once by code within the same assembly.
 */
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public sealed class CurveIntersectResult
    {
        private readonly IList<CurveOverlapPoint> overlaps;

        internal CurveIntersectResult(SetComparisonResult result, IList<CurveOverlapPoint> overlaps)
        {
            Result = result;
            this.overlaps = overlaps;
        }

        public SetComparisonResult Result { get; }

        public IList<CurveOverlapPoint> GetOverlaps()
        {
            // Hands back the very list given to the constructor.
            return overlaps;
        }
    }
}
