/*
 * Builds continuous runs from per-element plan segments. RunGrouping.Group links two segments only
 * when their size and system keys match (ignoring case), one pair of their endpoints lies within
 * the join tolerance with matching Z, and their directions are near-parallel. Each linked group
 * then becomes a LogicalRun, whose segments Chain orders end to end, reversing segments where
 * needed. LogicalRun walks that ordered list by cumulative plan length to find points, text angles
 * and evenly spaced sample points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// One element's plan-projected run as supplied by the Revit add-in.
    /// All coordinates are plan-space millimetres; Z is kept alongside so
    /// slope can be derived and verified later.
    public sealed class RunSegmentInput
    {
        public string ElementKey;
        public Point2D Start;
        public Point2D End;
        /// <summary>
        /// Copied into the LogicalRun, but Joinable never compares it; only StartZ and EndZ take
        /// part in the elevation test.
        /// </summary>
        public double ElevationKey;                 // dominant-Z bucket key
        /// <summary>
        /// Each is compared with the other segment's Z at whichever endpoints are found close in
        /// plan.
        /// </summary>
        public double StartZ, EndZ;
        public string SizeKey = "";
        public string SystemKey = "";

        /// <summary>
        /// Plan-only length, recomputed on every access, so Z never adds to run length or to
        /// fraction positions.
        /// </summary>
        public double LengthMm { get { return Start.DistanceTo(End); } }
    }

    /// A reconstructed logical run: consecutive pipe segments of identical
    /// system, size and matching elevation chained end-to-end into one
    /// continuous line for repeated dimensions.
    public sealed class LogicalRun
    {
        /// <summary>
        /// Order matters: the fraction walks treat this list as consecutive pieces, so Chain's
        /// order decides where fractions land.
        /// </summary>
        public List<RunSegmentInput> Segments = new List<RunSegmentInput>();
        public string SizeKey = "";
        public string SystemKey = "";
        public double ElevationKey;

        public double TotalLengthMm { get { return Segments.Sum(s => s.LengthMm); } }

        /// Point at a 0..1 fraction of the logical run, walking the chained
        /// segments in order.
        public Point2D PointAtFraction(double fraction)
        {
            // The fraction is clamped to 0..1 before scaling. Example: lengths 100 and 300 with
            // fraction 0.5 give target 200; the first segment ends at 100, so t = (200-100)/300 =
            // 1/3 along the second.
            double target = Math.Max(0, Math.Min(1, fraction)) * TotalLengthMm;
            double acc = 0;
            foreach (var s in Segments)
            {
                double len = s.LengthMm;
                // The len > 0 test skips zero-length segments, which also keeps the division below
                // from dividing by zero.
                if (acc + len >= target && len > 0)
                {
                    double t = (target - acc) / len;
                    return new Point2D(s.Start.X + (s.End.X - s.Start.X) * t,
                                       s.Start.Y + (s.End.Y - s.Start.Y) * t);
                }
                acc += len;
            }
            // Reached when no segment with nonzero length covers the target, for example when
            // every segment is zero-length.
            return Segments[Segments.Count - 1].End;
        }

        /// Horizontal angle at a 0..1 fraction in radians, folded into
        /// (-pi/2, pi/2] so dimension text never reads upside-down.
        public double AngleAtFraction(double fraction)
        {
            double target = Math.Max(0, Math.Min(1, fraction)) * TotalLengthMm;
            double acc = 0;
            RunSegmentInput seg = Segments[Segments.Count - 1];
            foreach (var s in Segments)
            {
                double len = s.LengthMm;
                if (acc + len >= target && len > 0) { seg = s; break; }
                acc += len;
            }
            double deg = Math.Atan2(seg.End.Y - seg.Start.Y, seg.End.X - seg.Start.X);
            // Folds the direction by half a turn. A leftward segment gives pi, which becomes 0. A
            // straight-down segment gives -pi/2, which becomes pi/2.
            if (deg > Math.PI / 2) deg -= Math.PI;
            else if (deg <= -Math.PI / 2) deg += Math.PI;
            return deg;
        }

        /// Equidistant sample points for IndividualPerLine dimensions.
        public List<Point2D> RepeatPoints(double intervalMm)
        {
            var pts = new List<Point2D>();
            double total = TotalLengthMm;
            // A non-positive interval, or a run no longer than one interval, yields a single
            // midpoint label.
            if (intervalMm <= 0 || total <= intervalMm) { pts.Add(PointAtFraction(0.5)); return pts; }
            int count = (int)Math.Floor(total / intervalMm);
            // Samples sit at the centres of count equal slices. Example: total 1000 and interval
            // 300 give count 3 and fractions 1/6, 1/2 and 5/6, at 166.7, 500 and 833.3 mm, so the
            // real spacing is never below the interval.
            for (int i = 0; i < count; i++) pts.Add(PointAtFraction((i + 0.5) / count));
            return pts;
        }
    }

    /// Groups element segments into logical runs (union-find on endpoint
    /// proximity + attribute match) and chains colinear continuations.
    public static class RunGrouping
    {
        public static List<LogicalRun> Group(List<RunSegmentInput> segments,
                                             double joinToleranceMm = 1.0,
                                             double angleToleranceDeg = 5.0,
                                             double elevationToleranceM = 0.02)
        {
            int n = segments.Count;
            var parent = new int[n];
            for (int i = 0; i < n; i++) parent[i] = i;
            Func<int, int> find = null; find = i => parent[i] == i ? i : (parent[i] = find(parent[i]));
            // The angle limit is turned into a cosine bound so Joinable can compare dot products
            // directly; 5 degrees gives about 0.9962.
            double cosTol = Math.Cos(angleToleranceDeg * Math.PI / 180.0);

            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    var a = segments[i]; var b = segments[j];
                    if (!Joinable(a, b, joinToleranceMm, cosTol, elevationToleranceM)) continue;
                    // Every pair is tested, O(n²), so any chain of joinable neighbours ends up in
                    // one group through transitive union.
                    parent[find(i)] = find(j);
                }

            var groups = new Dictionary<int, List<RunSegmentInput>>();
            for (int i = 0; i < n; i++)
            {
                int root = find(i);
                List<RunSegmentInput> g;
                if (!groups.TryGetValue(root, out g)) groups[root] = g = new List<RunSegmentInput>();
                g.Add(segments[i]);
            }

            // Size and system keys are equal (ignoring case) across a group because Joinable
            // demands it. ElevationKey, however, is simply taken from the first member.
            return groups.Values.Select(g => new LogicalRun
            {
                Segments = Chain(g), SizeKey = g[0].SizeKey,
                SystemKey = g[0].SystemKey, ElevationKey = g[0].ElevationKey
            }).ToList();
        }

        private static bool Joinable(RunSegmentInput a, RunSegmentInput b, double joinToleranceMm,
                                     double minCosAngle, double elevationToleranceM)
        {
            if (!string.Equals(a.SizeKey, b.SizeKey, StringComparison.OrdinalIgnoreCase)) return false;
            if (!string.Equals(a.SystemKey, b.SystemKey, StringComparison.OrdinalIgnoreCase)) return false;
            // Testing all four endpoint pairings accepts neighbours whatever way each was drawn,
            // and each plan match also needs its own Z pair within tolerance.
            bool endpointClose =
                (a.Start.DistanceTo(b.Start) <= joinToleranceMm && Math.Abs(a.StartZ - b.StartZ) <= elevationToleranceM) ||
                (a.Start.DistanceTo(b.End) <= joinToleranceMm && Math.Abs(a.StartZ - b.EndZ) <= elevationToleranceM) ||
                (a.End.DistanceTo(b.Start) <= joinToleranceMm && Math.Abs(a.EndZ - b.StartZ) <= elevationToleranceM) ||
                (a.End.DistanceTo(b.End) <= joinToleranceMm && Math.Abs(a.EndZ - b.EndZ) <= elevationToleranceM);
            if (!endpointClose) return false;
            // Do not chain a vertical stub into a horizontal run (or vice
            // versa): require the two directions to be near-parallel.
            double la = a.LengthMm, lb = b.LengthMm;
            // A near-zero-length segment has no usable direction, so it joins on endpoint
            // proximity alone.
            if (la < 0.001 || lb < 0.001) return true;
            double ax = (a.End.X - a.Start.X) / la, ay = (a.End.Y - a.Start.Y) / la;
            double bx = (b.End.X - b.Start.X) / lb, by = (b.End.Y - b.Start.Y) / lb;
            // Taking the absolute value accepts anti-parallel segments drawn in opposite
            // directions.
            return Math.Abs(ax * bx + ay * by) >= minCosAngle;
        }

        /// <summary>
        /// Returns a new instance and leaves the caller's segment unchanged.
        /// </summary>
        private static RunSegmentInput Reversed(RunSegmentInput s)
        {
            return new RunSegmentInput
            {
                ElementKey = s.ElementKey, Start = s.End, End = s.Start,
                ElevationKey = s.ElevationKey, StartZ = s.EndZ, EndZ = s.StartZ,
                SizeKey = s.SizeKey, SystemKey = s.SystemKey
            };
        }

        private static List<RunSegmentInput> Chain(List<RunSegmentInput> group)
        {
            // A group of zero or one segments is returned as the same list.
            if (group.Count <= 1) return group;
            var remaining = new List<RunSegmentInput>(group);
            var ordered = new List<RunSegmentInput>();
            var first = remaining[0]; remaining.RemoveAt(0); ordered.Add(first);
            bool grown = true;
            while (grown && remaining.Count > 0)
            {
                grown = false;
                // The chain can grow at both ends, from the last segment's End (head) or the first
                // segment's Start (tail).
                var head = ordered[ordered.Count - 1].End;
                var tail = ordered[0].Start;
                // This fixed tolerance is independent of the joinToleranceMm used for grouping.
                const double tol = 1.5;
                for (int i = 0; i < remaining.Count; i++)
                {
                    var s = remaining[i];
                    if (s.Start.DistanceTo(head) <= tol) { ordered.Add(s); }
                    else if (s.End.DistanceTo(head) <= tol) { ordered.Add(Reversed(s)); }
                    else if (s.End.DistanceTo(tail) <= tol) { ordered.Insert(0, s); }
                    else if (s.Start.DistanceTo(tail) <= tol) { ordered.Insert(0, Reversed(s)); }
                    else continue;
                    // After each attachment the scan restarts, because head or tail has moved. The
                    // loop stops once a full pass attaches nothing.
                    remaining.RemoveAt(i); grown = true; break;
                }
            }
            // Any segments that did not chain (branches) are appended as-is.
            ordered.AddRange(remaining);
            return ordered;
        }
    }
}
