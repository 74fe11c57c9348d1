using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    // ----------------------------------------------------------------------
    // PlacementPlanner -- the Balanced Labeling pass.
    //
    // Processes requests in strict priority order so error callouts and
    // legends always win the contested space. Within each priority band,
    // fixed-position requests (schedule tags that own their box) are
    // inserted first as immovable obstacles. Free requests are clustered;
    // clusters of at least CongestionThreshold members become stacks,
    // everything else is a single tag. A stack that cannot be laid out
    // falls back to two halves, each stacked where possible and otherwise
    // planned as singles (halving).
    // ----------------------------------------------------------------------
    public sealed class PlacementPlanner
    {
        private readonly OccupancyGrid grid;
        private readonly LayoutOptions options;

        public PlacementPlanner(OccupancyGrid grid, LayoutOptions options)
        {
            this.grid = grid;
            this.options = options ?? new LayoutOptions();
        }

        public PlanResult Plan(List<AnnotationRequest> requests)
        {
            var result = new PlanResult();
            if (requests == null || requests.Count == 0) return result;

            // Strict priority bands; inside a band, deterministic spatial
            // order (top-to-bottom, left-to-right) so the same drawing
            // always produces the same layout.
            foreach (var band in requests.GroupBy(r => r.Priority).OrderBy(g => (int)g.Key))
            {
                // Higher Y sorts first so bands run top-to-bottom; the ordinal Key tiebreak keeps
                // equal anchors in a stable order across runs.
                var ordered = band.OrderByDescending(r => r.Anchor.Y)
                                  .ThenBy(r => r.Anchor.X)
                                  .ThenBy(r => r.Key, StringComparer.Ordinal)
                                  .ToList();
                // Fixed requests are placed before any free request of the same band, so free tags
                // route around them and never take their boxes.
                var fixedRequests = ordered.Where(r => r.FixedPosition).ToList();
                var free = ordered.Where(r => !r.FixedPosition).ToList();

                // 1. Fixed tags own their footprint (schedule annotations).
                foreach (var r in fixedRequests)
                    Record(result, SingleTagPlacer.Place(r, grid, options));

                // 2. Free requests: choose single tag vs stacked fan-out.
                foreach (var cluster in Clusters(free, options))
                {
                    // Chunking caps stack size at MaxStackSize; a cluster of 10 with a maximum of
                    // 4 becomes chunks of 4, 4 and 2, and each is judged against
                    // CongestionThreshold on its own.
                    foreach (var chunk in Chunk(cluster, options.MaxStackSize))
                    {
                        if (chunk.Count >= options.CongestionThreshold)
                        {
                            var stack = StackLayoutPlanner.PlaceStack(chunk, grid, options);
                            if (stack != null)
                            {
                                foreach (var plan in stack) Record(result, plan);
                                // Skips the single-tag loop below, because every member already
                                // has a plan from the stack.
                                continue;
                            }
                            // Stack does not fit: split into halves (stacked where possible,
                            // otherwise singles) when that is meaningful, else fall through
                            // to single tags.
                            if (chunk.Count >= options.CongestionThreshold * 2)
                            {
                                // A size of (Count + 1) / 2 gives at most two chunks, for example
                                // 7 becomes 4 and 3. Chunk forces the size to at least 2, and a
                                // chunk no larger than that size comes back whole.
                                foreach (var half in Chunk(chunk, (chunk.Count + 1) / 2))
                                {
                                    var sub = half.Count >= options.CongestionThreshold
                                        ? StackLayoutPlanner.PlaceStack(half, grid, options) : null;
                                    if (sub != null) { foreach (var plan in sub) Record(result, plan); continue; }
                                    foreach (var r in half) Record(result, SingleTagPlacer.Place(r, grid, options));
                                }
                                // Every member was recorded by a half, so this skips the
                                // single-tag loop below.
                                continue;
                            }
                        }
                        foreach (var r in chunk) Record(result, SingleTagPlacer.Place(r, grid, options));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Every plan is kept in Placements. Only best-effort plans and skipped free requests go to
        /// review; a skipped fixed request is left out of review.
        /// </summary>
        private void Record(PlanResult result, PlannedAnnotation plan)
        {
            result.Placements.Add(plan);
            if (plan.Outcome == PlacementOutcome.PlacedBestEffort)
                result.Review.Add(new ReviewEntry(plan.Request.ElementKey,
                    ReviewIssueKind.BestEffortPlacement,
                    "\"" + plan.Request.Text + "\" placed best-effort: " + plan.Note));
            else if (plan.Outcome == PlacementOutcome.Skipped && !plan.Request.FixedPosition)
                result.Review.Add(new ReviewEntry(plan.Request.ElementKey,
                    ReviewIssueKind.NotPlaced,
                    "\"" + plan.Request.Text + "\" could not be placed: " + plan.Note));
        }

        /// Splits an over-sized cluster into chunks of at most maxSize along
        /// its dominant axis, preserving order.
        public static List<List<AnnotationRequest>> Chunk(List<AnnotationRequest> cluster, int maxSize)
        {
            // With a size below 2 the loop would split into single-member chunks that could never
            // form a stack, and a size of 0 would never advance the index.
            if (maxSize < 2) maxSize = 2;
            var chunks = new List<List<AnnotationRequest>>();
            // Returns the same list instance rather than a copy when no split is needed.
            if (cluster.Count <= maxSize) { chunks.Add(cluster); return chunks; }
            double dx = cluster.Max(r => r.Anchor.X) - cluster.Min(r => r.Anchor.X);
            double dy = cluster.Max(r => r.Anchor.Y) - cluster.Min(r => r.Anchor.Y);
            // Sorting along the wider extent keeps each chunk spatially contiguous. A tie goes to
            // the X axis.
            var ordered = dx >= dy
                ? cluster.OrderBy(r => r.Anchor.X).ThenBy(r => r.Anchor.Y).ToList()
                : cluster.OrderByDescending(r => r.Anchor.Y).ThenBy(r => r.Anchor.X).ToList();
            for (int i = 0; i < ordered.Count; i += maxSize)
                chunks.Add(ordered.GetRange(i, Math.Min(maxSize, ordered.Count - i)));
            return chunks;
        }

        /// Single-linkage clustering: anchors within CongestionWindowMm of
        /// any cluster member join that cluster.
        public static List<List<AnnotationRequest>> Clusters(List<AnnotationRequest> requests,
                                                             LayoutOptions options)
        {
            int n = requests.Count;
            var parent = new int[n];
            for (int i = 0; i < n; i++) parent[i] = i;
            // Union-find with path compression. The recursive delegate has to be declared before
            // it is assigned so that it can call itself.
            Func<int, int> find = null; find = i => parent[i] == i ? i : (parent[i] = find(parent[i]));

            // The 0.1 floor keeps the bucket division away from zero or negative windows.
            double window = Math.Max(0.1, options.CongestionWindowMm);
            var buckets = new Dictionary<long, List<int>>();
            // The X cell goes in the high 32 bits and the Y cell in the low 32 bits. The uint cast
            // stops a negative Y from sign-extending over the X half. Line 151 must build keys the
            // same way.
            Func<double, double, long> keyOf = (x, y) =>
                ((long)(int)Math.Floor(x / window) << 32) ^ (uint)(int)Math.Floor(y / window);
            for (int i = 0; i < n; i++)
            {
                var p = requests[i].Anchor;
                long k = keyOf(p.X, p.Y);
                List<int> bucket;
                if (!buckets.TryGetValue(k, out bucket)) buckets[k] = bucket = new List<int>();
                bucket.Add(i);
            }
            // Any two anchors within one window of each other sit in the same or an adjacent cell,
            // so checking the 3x3 neighbourhood finds every pair.
            for (int i = 0; i < n; i++)
            {
                var p = requests[i].Anchor;
                int cx = (int)Math.Floor(p.X / window), cy = (int)Math.Floor(p.Y / window);
                for (int dxi = -1; dxi <= 1; dxi++)
                    for (int dyi = -1; dyi <= 1; dyi++)
                    {
                        List<int> bucket;
                        if (!buckets.TryGetValue(((long)(cx + dxi) << 32) ^ (uint)(cy + dyi), out bucket)) continue;
                        foreach (int j in bucket)
                        {
                            // Each pair is tested once, from its lower index.
                            if (j <= i) continue;
                            if (p.DistanceTo(requests[j].Anchor) <= window)
                                parent[find(i)] = find(j);
                        }
                    }
            }
            // Group order follows dictionary enumeration. Anchors farther than a window from every
            // other anchor come back as clusters of one.
            var groups = new Dictionary<int, List<AnnotationRequest>>();
            for (int i = 0; i < n; i++)
            {
                int root = find(i);
                List<AnnotationRequest> g;
                if (!groups.TryGetValue(root, out g)) groups[root] = g = new List<AnnotationRequest>();
                g.Add(requests[i]);
            }
            return groups.Values.ToList();
        }
    }
}
