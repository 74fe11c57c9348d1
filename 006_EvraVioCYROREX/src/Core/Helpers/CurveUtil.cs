using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class CurveUtil
    {

        /// <summary>
        /// Returns points only when Intersect reports Overlap; any other result, or a null result
        /// array, yields an empty list.
        /// </summary>
        public static IList<XYZ> FindIntersectionsWithCurves(Curve c, Curve v)
        {
            IList<XYZ> pts = new List<XYZ>();
            IntersectionResultArray results;
            SetComparisonResult result = c.Intersect(v, out results);
            if (result == SetComparisonResult.Overlap)
            {
                if (results != null)
                {
                    foreach (IntersectionResult iResult in results)
                    {
                        pts.Add(iResult.XYZPoint);
                    }
                }
            }
            return pts;
        }

        /// <summary>
        /// Examine and order a list of Curves end-to-end, 
        /// and create a CurveLoop out of them.
        /// </summary>
        public static CurveLoop OrderCurvesIntoContinuousCurveLoop(IList<Curve> crvs)
        {
            // The first curve anchors the loop; an empty list throws from Dequeue.
            Queue<Curve> q = new Queue<Curve>(crvs);
            IList<Curve> loop = new List<Curve>();
            loop.Add(q.Dequeue());
            int misses = 0;

            while (q.Any())
            {
                Curve nextCurve = q.Dequeue();
                //Check if the next Curve Start Point matches the previous Curve's End Point.
                XYZ previousCurveLastPoint = loop.Last().GetEndPoint(1);
                if (nextCurve.GetEndPoint(0).IsAlmostEqualTo(previousCurveLastPoint))
                {
                    loop.Add(nextCurve);
                    misses = 0;
                }
                //Check if the next Curve End Point matches the previous Curve's End Point.
                // If so, create a new reversed curve which is ok to add to the curve loop
                else if (nextCurve.GetEndPoint(1).IsAlmostEqualTo(previousCurveLastPoint))
                {
                    // Reversing keeps every curve starting where the previous one ends, which
                    // CurveLoop.Create requires.
                    Curve reversedCurve = nextCurve.CreateReversed();
                    loop.Add(reversedCurve);
                    misses = 0;
                }
                //The next Curve does not match the last point of the previous Curve. Most likely it is out of order.
                else
                {
                    // Requeued to retry once the chain has grown; the result order follows when
                    // each curve fits.
                    if (++misses > q.Count)
                        throw new InvalidOperationException("The curves do not form a continuous chain.");
                    q.Enqueue(nextCurve);
                }
            }
            return CurveLoop.Create(loop);
        }

        /// <summary>
        /// Only X and Y of the corners are used and all lines lie at minCorner.Z. Min (0,0) to max
        /// (4,2) runs (0,0), (0,2), (4,2), (4,0), (0,0).
        /// </summary>
        public static CurveLoop CreateRectangleCurveLoopByCornerPoints(XYZ minCorner, XYZ maxCorner)
        {
            List<Curve> lineCurves = new List<Curve>();
            //placing lines clockwise
            lineCurves.Add(LineUtil.CreateLineFromStartDirectionAndLenght(minCorner, XYZ.BasisY, maxCorner.Y - minCorner.Y));
            lineCurves.Add(LineUtil.CreateLineFromStartDirectionAndLenght(lineCurves[0].GetEndPoint(1), XYZ.BasisX, maxCorner.X - minCorner.X));
            lineCurves.Add(LineUtil.CreateLineFromStartDirectionAndLenght(lineCurves[1].GetEndPoint(1), XYZ.BasisY.Negate(), maxCorner.Y - minCorner.Y));
            lineCurves.Add(LineUtil.CreateLineFromStartDirectionAndLenght(lineCurves[2].GetEndPoint(1), XYZ.BasisX.Negate(), maxCorner.X - minCorner.X));

            return OrderCurvesIntoContinuousCurveLoop(lineCurves);
        }

        /// <summary>
        /// Join adjacent lines in the given curves and create a CurveLoop out of them.
        /// </summary>
        public static CurveLoop JoinAdjacentLinesInCurves(IList<Curve> allCurves)
        {
            // Curves that are not lines pass through unchanged; a line is merged only with the
            // curve directly before it.
            IList<Curve> resultCurves = new List<Curve>();

            foreach (Curve crv in allCurves)
            {
                if (!resultCurves.Any())
                {
                    resultCurves.Add(crv);
                    continue;
                }

                if (resultCurves.ElementAt(resultCurves.Count - 1) is Line lastResultLine && crv is Line line)
                {
                    if (LineUtil.CompareLinesAndJoin(line, lastResultLine, out var joinedLine) && joinedLine != line)
                        resultCurves[resultCurves.Count - 1] = joinedLine;
                    else
                        resultCurves.Add(crv);
                }
                else
                {
                    resultCurves.Add(crv);
                }
            }

            // The loop wraps, so the last and first lines may also form one line; when joined, the
            // last is dropped and the first replaced.
            if (resultCurves.First() is Line firstLine && resultCurves.Last() is Line lastLine)
            {
                if (LineUtil.CompareLinesAndJoin(firstLine, lastLine, out Line newLine))
                {
                    resultCurves.RemoveAt(resultCurves.Count - 1);
                    resultCurves[0] = newLine;
                }
            }

            return OrderCurvesIntoContinuousCurveLoop(resultCurves);
        }
    }
}
