using System;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    // ----------------------------------------------------------------------
    // SingleTagPlacer -- places one free (non-fixed) annotation: landing text
    // box plus a leader of at most two segments.
    //
    // Candidates are produced on an 8-way compass ring around the anchor at
    // a growing standoff, skipping (a) tags that would overlap anything,
    // (b) tags whose box would cross an existing leader, and
    // (c) leaders that would themselves cross other leaders or annotations.
    // Every accepted candidate is scored by leader length plus a small side
    // preference so the solution is deterministic.
    // ----------------------------------------------------------------------
    public static class SingleTagPlacer
    {
        /// <summary>
        /// Eight unit vectors stored as x,y pairs, starting at west and going clockwise. Score
        /// relies on even indices being axis-aligned and odd indices diagonal.
        /// </summary>
        private static readonly double[] Directions = {
             -1, 0, -0.7071,  0.7071, 0,  1,  0.7071, 0.7071,
              1, 0,  0.7071, -0.7071, 0, -1, -0.7071, -0.7071
        };
        /// <summary>
        /// Each scale is tried around the whole ring before moving to a larger standoff. Tighter
        /// rings therefore always win over any score at a larger standoff.
        /// </summary>
        private static readonly double[] StandoffScale = { 1.0, 1.5, 2.0, 3.0 };

        public static PlannedAnnotation Place(AnnotationRequest request, OccupancyGrid grid,
                                              LayoutOptions options)
        {
            if (request.FixedPosition) return PlaceFixed(request, grid);

            PlannedAnnotation best = null;
            double bestScore = double.MaxValue;
            PlannedAnnotation fallback = null;
            Rect2D fallbackRect = default(Rect2D);
            double fallbackOverlap = double.MaxValue;

            foreach (double scale in StandoffScale)
            {
                double standoff = options.StandoffMm * scale;
                for (int d = 0; d < 8; d++)
                {
                    double ux = Directions[d * 2], uy = Directions[d * 2 + 1];
                    // The centre is pushed out by half the box size on each axis, so the standoff
                    // is the gap between anchor and box edge along that axis.
                    Rect2D rect = Rect2D.FromCenter(
                        new Point2D(request.Anchor.X + ux * (standoff + request.WidthMm / 2.0),
                                    request.Anchor.Y + uy * (standoff + request.HeightMm / 2.0)),
                        request.WidthMm, request.HeightMm);

                    if (grid.IsFree(rect) && !grid.RectCrossesLeader(rect))
                    {
                        PlannedAnnotation plan = BuildPlan(request, rect, options);
                        if (LeaderClean(plan, grid) &&
                            request.Anchor.DistanceTo(plan.LeaderElbow) <= options.MaxLeaderMm)
                        {
                            double score = Score(request, plan, grid, options, d);
                            if (score < bestScore) { bestScore = score; best = plan; }
                            // An accepted candidate is never considered for the fallback.
                            continue;
                        }
                    }

                    // Remember the least-bad candidate as a best-effort
                    // fallback: lowest box overlap, and not swallowed by
                    // another tag's leader.
                    if (!grid.RectCrossesLeader(rect))
                    {
                        double overlap = grid.OverlapArea(rect);
                        if (overlap < fallbackOverlap) { fallbackOverlap = overlap; fallbackRect = rect; }
                    }
                }
                // The first ring that yields any valid candidate ends the search.
                if (best != null) break;
            }

            if (best == null)
            {
                best = RingSearch(request, grid, options);
                if (best == null)
                {
                    // A skipped plan is not committed to the grid, so it blocks nothing for later
                    // requests.
                    if (fallbackOverlap == double.MaxValue)
                    {
                        var skipped = BuildPlan(request, Rect2D.FromCenter(request.Anchor,
                            request.WidthMm, request.HeightMm), options);
                        skipped.Outcome = PlacementOutcome.Skipped;
                        skipped.Note = "Neighbourhood saturated with annotations and leaders; skipped for readability.";
                        return skipped;
                    }
                    fallback = BuildPlan(request, fallbackRect, options);
                    fallback.Outcome = PlacementOutcome.PlacedBestEffort;
                    fallback.Note = "No collision-free position within the search radius; placed at the least-overlapping candidate.";
                    // A best-effort tag is committed even though it overlaps, so later tags avoid
                    // it.
                    Commit(fallback, grid);
                    return fallback;
                }
            }

            Commit(best, grid);
            return best;
        }

        /// Fixed-position: exact footprint required. Colliding tags are
        /// skipped (their border already identifies the element; the run
        /// may still carry a higher-priority callout of the same element).
        private static PlannedAnnotation PlaceFixed(AnnotationRequest request, OccupancyGrid grid)
        {
            Rect2D rect = Rect2D.FromCenter(request.Anchor, request.WidthMm, request.HeightMm);
            var plan = new PlannedAnnotation { Request = request, TagRect = rect, HasLeader = false };
            if (grid.IsFree(rect))
            {
                plan.Outcome = PlacementOutcome.Placed;
                // The box is inserted with no leader. A skipped fixed tag leaves the grid
                // unchanged.
                grid.Insert(rect, ObstacleKind.PlacedTag);
            }
            else
            {
                plan.Outcome = PlacementOutcome.Skipped;
                plan.Note = "Fixed-position annotation collides at its required location; skipped.";
            }
            return plan;
        }

        /// Expanding ring search for when the tight standoffs are saturated.
        private static PlannedAnnotation RingSearch(AnnotationRequest request, OccupancyGrid grid,
                                                    LayoutOptions options)
        {
            // For example, a 9 mm standoff gives a 3 mm step; the 2.5 mm floor stops tiny
            // standoffs from making the loop crawl.
            double step = Math.Max(2.5, options.StandoffMm / 3.0);
            double maxStandoff = Math.Min(options.MaxSearchRadiusMm, options.MaxLeaderMm);
            for (double standoff = options.StandoffMm; standoff <= maxStandoff; standoff += step)
            {
                // Every 30 degrees, giving 12 directions. The first valid candidate is returned
                // unscored.
                for (int deg = 0; deg < 360; deg += 30)
                {
                    double a = deg * Math.PI / 180.0;
                    double ux = Math.Cos(a), uy = Math.Sin(a);
                    Rect2D rect = Rect2D.FromCenter(
                        new Point2D(request.Anchor.X + ux * (standoff + request.WidthMm / 2.0),
                                    request.Anchor.Y + uy * (standoff + request.HeightMm / 2.0)),
                        request.WidthMm, request.HeightMm);
                    if (!grid.IsFree(rect) || grid.RectCrossesLeader(rect)) continue;
                    PlannedAnnotation plan = BuildPlan(request, rect, options);
                    if (LeaderClean(plan, grid) &&
                        request.Anchor.DistanceTo(plan.LeaderElbow) <= options.MaxLeaderMm)
                        return plan;
                }
            }
            return null;
        }

        private static bool LeaderClean(PlannedAnnotation plan, OccupancyGrid grid)
        {
            // A leader is checked only against existing leaders and annotations; it is never
            // checked against the plan's own box.
            if (!plan.HasLeader) return true;
            var a = new Segment2D(plan.Request.Anchor, plan.LeaderElbow);
            var b = new Segment2D(plan.LeaderElbow, plan.LeaderLanding);
            return grid.CountLeaderCrossings(a) == 0 && grid.CountLeaderCrossings(b) == 0 &&
                   !grid.SegmentHitsAnnotation(a) && !grid.SegmentHitsAnnotation(b);
        }

        // ------------------------------------------------------------------
        // Geometry: at most two segments -- a vertical leg from the anchor
        // to the tag's mid-height, followed by a horizontal leg to the
        // midpoint of the tag's nearest side.
        // ------------------------------------------------------------------
        private static PlannedAnnotation BuildPlan(AnnotationRequest request, Rect2D rect,
                                                   LayoutOptions options)
        {
            // An anchor directly below the box centre counts as left of the tag, so the tag lands
            // on the right.
            bool tagOnRight = request.Anchor.X <= rect.Center.X;
            double sideX = tagOnRight ? rect.MinX : rect.MaxX;
            double landingX = tagOnRight ? rect.MinX - options.LeaderLandingMm
                                         : rect.MaxX + options.LeaderLandingMm;
            // Degenerate: anchor too close to or inside the tag's x-span
            // -> straight leader to the side midpoint.
            bool degenerate = tagOnRight ? request.Anchor.X > landingX
                                         : request.Anchor.X < landingX;
            // The landing point is the midpoint of the tag's near side. landingX only decides
            // whether the leader is degenerate.
            double sideY = rect.Center.Y;
            var landing = new Point2D(sideX, sideY);
            var elbow = degenerate ? landing : new Point2D(request.Anchor.X, sideY);
            return new PlannedAnnotation
            {
                Request = request, TagRect = rect, HasLeader = true,
                LeaderStraight = degenerate, LeaderLanding = landing, LeaderElbow = elbow,
                Outcome = PlacementOutcome.Placed
            };
        }

        private static double Score(AnnotationRequest request, PlannedAnnotation plan,
                                    OccupancyGrid grid, LayoutOptions options, int directionIndex)
        {
            double leaderLength = request.Anchor.DistanceTo(plan.LeaderElbow) + options.LeaderLandingMm;
            // Candidates on the preferred side win; otherwise diagonal
            // directions are preferred over axis-aligned ones.
            bool preferred = (directionIndex / 2) == options.PreferredSide;
            bool diagonal = directionIndex % 2 == 1;
            // Bonuses are in millimetres, the same units as leader length, so a preferred
            // candidate beats an axis-aligned one unless the two leaders differ by more than 10
            // mm.
            double sideBonus = preferred ? 0.0 : (diagonal ? 5.0 : 10.0);
            return leaderLength + sideBonus;
        }

        internal static void Commit(PlannedAnnotation plan, OccupancyGrid grid)
        {
            if (plan.Outcome == PlacementOutcome.Skipped) return;
            grid.Insert(plan.TagRect, ObstacleKind.PlacedTag);
            if (!plan.HasLeader) return;
            grid.InsertLeader(new Segment2D(plan.Request.Anchor, plan.LeaderElbow));
            // A straight leader has elbow equal to landing, so a second segment would have zero
            // length.
            if (!plan.LeaderStraight)
                grid.InsertLeader(new Segment2D(plan.LeaderElbow, plan.LeaderLanding));
        }
    }
}
