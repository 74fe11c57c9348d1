using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// Stacks a cluster's tags in ONE column on a single side with every
    /// tag reached by its own straight leader. The column is kept clear of
    /// every leader already in the grid, its rows are reordered until no two
    /// leaders cross, and the finished leaders are checked against the grid
    /// before the layout is committed. Returns null when no arrangement
    /// passes, so the fallback ladder can try another cluster.
    /// </summary>
    public static class StackLayoutPlanner
    {
        public static List<PlannedAnnotation> PlaceStack(
            List<AnnotationRequest> members, OccupancyGrid grid, LayoutOptions options)
        {
            // An empty list means there is nothing to place. Null is kept for failure.
            if (members == null || members.Count == 0) return new List<PlannedAnnotation>();
            // The 0.1 mm box gives a single anchor a non-empty rectangle. The union then covers
            // every anchor.
            Rect2D cluster = Rect2D.FromCenter(members[0].Anchor, 0.1, 0.1);
            foreach (var m in members) cluster = cluster.Union(Rect2D.FromCenter(m.Anchor, 0.1, 0.1));
            double maxW = members.Max(m => m.WidthMm);
            // For example, three 5 mm tags with 2 mm spacing give 15 + 4 = 19 mm.
            double totalH = members.Sum(m => m.HeightMm) + options.StackSpacingMm * (members.Count - 1);
            int[] sides = SideOrder(options.PreferredSide);

            foreach (double dist in new[] { 1.0, 1.5, 2.0, 3.0 })
            {
                // Every side and slide is tried at one standoff before moving the column farther
                // out. A slide of 0 is tried once, then ±10, ±20 and so on. For a cluster 20 mm
                // high, the last slide tried is ±50.
                double gap = options.StandoffMm * dist;
                foreach (int side in sides)
                    for (double slide = 0; slide <= cluster.Height / 2.0 + 40.0; slide += 10.0)
                        foreach (double dir in slide == 0 ? new double[] { 1.0 } : new[] { 1.0, -1.0 })
                        {
                            Rect2D column = ColumnRect(cluster, side, gap, slide * dir, maxW, totalH);
                            // The 1 mm margin keeps the column off both existing content and
                            // existing leaders.
                            if (!grid.IsFree(column.Inflate(1.0)) || grid.RectCrossesLeader(column.Inflate(1.0))) continue;
                            var plans = LayoutColumn(members, column, side, grid, options);
                            if (plans != null) return plans;
                        }
            }
            return null;
        }

        private static int[] SideOrder(int preferredSide)
        {
            var baseline = new[] { 0, 1, 2, 3 };
            // The preferred side comes first and the rest keep their order. For example, preferred
            // 2 gives 2, 0, 1, 3.
            return baseline.OrderBy(s => s == preferredSide ? -1 : Array.IndexOf(baseline, s)).ToArray();
        }

        private static Rect2D ColumnRect(Rect2D c, int side, double gap, double slide, double w, double h)
        {
            var m = c.Center;
            switch (side)
            {
                case 0: return new Rect2D(c.MinX - gap - w, m.Y - h / 2 + slide, c.MinX - gap, m.Y + h / 2 + slide);
                case 1: return new Rect2D(m.X - w / 2 + slide, c.MaxY + gap, m.X + w / 2 + slide, c.MaxY + gap + h);
                case 2: return new Rect2D(c.MaxX + gap, m.Y - h / 2 + slide, c.MaxX + gap + w, m.Y + h / 2 + slide);
                default: return new Rect2D(m.X - w / 2 + slide, c.MinY - gap - h, m.X + w / 2 + slide, c.MinY - gap);
            }
        }

        private static List<PlannedAnnotation> LayoutColumn(
            List<AnnotationRequest> members, Rect2D column, int side, OccupancyGrid grid, LayoutOptions options)
        {
            // Rows are filled in anchor order so that most leaders start out uncrossed.
            List<AnnotationRequest> ordered = side == 0 || side == 2
                ? members.OrderByDescending(m => m.Anchor.Y).ToList()   // rows down the column
                : members.OrderBy(m => m.Anchor.X).ToList();

            var plans = new List<PlannedAnnotation>();
            double cursor = column.MaxY;
            foreach (var m in ordered)
            {
                Rect2D tagRect = new Rect2D(column.MinX, cursor - m.HeightMm, column.MinX + m.WidthMm, cursor);
                // The leader lands on the tag edge facing the anchor. A tie lands on the left
                // edge.
                double landingX = m.Anchor.X <= tagRect.Center.X ? tagRect.MinX : tagRect.MaxX;
                Point2D landing = new Point2D(landingX, tagRect.Center.Y);
                plans.Add(new PlannedAnnotation
                {
                    Request = m,
                    TagRect = tagRect,
                    HasLeader = true,
                    LeaderStraight = true,
                    LeaderLanding = landing,
                    LeaderElbow = landing,
                    Outcome = PlacementOutcome.Placed,
                });
                cursor -= m.HeightMm + options.StackSpacingMm;
            }

            // Swap neighbouring rows whose leaders cross, pass after pass,
            // until a pass makes no swap.
            for (int pass = 0; pass < plans.Count; pass++)
            {
                bool anySwap = false;
                for (int i = 0; i + 1 < plans.Count; i++)
                    if (LeadersCross(plans[i], plans[i + 1]))
                    {
                        SwapRows(plans, i, options);
                        anySwap = true;
                    }
                if (!anySwap) break;
            }
            // Swap passes are capped at the row count and compare only neighbours, so every pair
            // is checked again here; one remaining crossing refuses this column.
            if (plans.Any(p => plans.Any(q => !ReferenceEquals(q, p) && LeadersCross(p, q)))) return null;
            // Here the elbow equals the landing, so this limits the straight leader length.
            if (plans.Any(p => p.Request.Anchor.DistanceTo(p.LeaderElbow) > options.MaxStackLeaderMm)) return null;

            // Refuse the layout if any drawn leader crosses an existing
            // leader or runs through an annotation.
            foreach (var p in plans)
            {
                var seg = new Segment2D(p.Request.Anchor, p.LeaderLanding);
                if (grid.CountLeaderCrossings(seg) != 0 || grid.SegmentHitsAnnotation(seg)) return null;
                if (plans.Any(q => !ReferenceEquals(q, p) && SegmentEntersRect(seg, q.TagRect))) return null;
            }

            // The grid is written only after every check has passed, so a refused column leaves it
            // unchanged for the next candidate. The whole column is reserved, not each tag
            // rectangle.
            grid.Insert(column, ObstacleKind.PlacedTag);
            foreach (var p in plans) grid.InsertLeader(new Segment2D(p.Request.Anchor, p.LeaderLanding));
            return plans;
        }

        private static bool SegmentEntersRect(Segment2D s, Rect2D r)
        {
            var a = new Point2D(r.MinX, r.MinY);
            var b = new Point2D(r.MaxX, r.MinY);
            var c = new Point2D(r.MaxX, r.MaxY);
            var d = new Point2D(r.MinX, r.MaxY);
            return s.Crosses(new Segment2D(a, b)) || s.Crosses(new Segment2D(b, c))
                || s.Crosses(new Segment2D(c, d)) || s.Crosses(new Segment2D(d, a));
        }

        private static bool LeadersCross(PlannedAnnotation a, PlannedAnnotation b)
        {
            var sa = new Segment2D(a.Request.Anchor, a.LeaderElbow);
            var sb = new Segment2D(b.Request.Anchor, b.LeaderElbow);
            return sa.Crosses(sb);
        }

        private static void SwapRows(List<PlannedAnnotation> plans, int i, LayoutOptions options)
        {
            // Swap which anchor each row points at instead of geometry: the
            // column stays put, both leaders are re-landed.
            var ra = plans[i].Request;
            // Only the requests move. Each TagRect is resized to its new request within the two rows' span.
            plans[i].Request = plans[i + 1].Request;
            plans[i + 1].Request = ra;
            double top = plans[i].TagRect.MaxY;
            double left = plans[i].TagRect.MinX;
            foreach (int k in new[] { i, i + 1 })
            {
                var p = plans[k];
                p.TagRect = new Rect2D(left, top - p.Request.HeightMm, left + p.Request.WidthMm, top);
                top -= p.Request.HeightMm + options.StackSpacingMm;
                double landingX = p.Request.Anchor.X <= p.TagRect.Center.X ? p.TagRect.MinX : p.TagRect.MaxX;
                p.LeaderLanding = new Point2D(landingX, p.TagRect.Center.Y);
                p.LeaderElbow = p.LeaderLanding;
            }
        }
    }
}
