using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// Spatial index of everything an annotation must avoid: obstacle rectangles with their kind,
    /// and the leader segments drawn so far. Items are bucketed into square cells of the size given
    /// to the constructor (mm); an item that would cover very many cells, such as a crop band, is
    /// kept in a short list that every query scans instead. Areas that only touch do not overlap.
    /// </summary>
    public sealed class OccupancyGrid
    {
        /// <summary>Items spanning more cells than this go to the scanned list.</summary>
        private const long MaxCellsPerItem = 1024;
        /// <summary>Cell indices are clamped so that huge coordinates cannot overflow the keys.</summary>
        private const double CellIndexLimit = 1 << 29;
        /// <summary>Overlaps and intrusions thinner than this (mm) are rounding noise.</summary>
        private const double Epsilon = 1e-6;

        private readonly double cellSize;

        private readonly List<Rect2D> rects = new List<Rect2D>();
        private readonly List<ObstacleKind> kinds = new List<ObstacleKind>();
        private readonly Dictionary<long, List<int>> rectCells = new Dictionary<long, List<int>>();
        private readonly List<int> wideRects = new List<int>();
        private readonly List<int> rectSeen = new List<int>();

        private readonly List<Segment2D> leaders = new List<Segment2D>();
        private readonly Dictionary<long, List<int>> leaderCells = new Dictionary<long, List<int>>();
        private readonly List<int> wideLeaders = new List<int>();
        private readonly List<int> leaderSeen = new List<int>();

        private int stamp;

        public OccupancyGrid(double cellSizeMm)
        {
            // A non-positive or NaN size would make every cell index meaningless.
            cellSize = cellSizeMm > 0.1 ? cellSizeMm : 0.1;
        }

        /// <summary>Adds an obstacle rectangle of the given kind.</summary>
        public void Insert(Rect2D rect, ObstacleKind kind)
        {
            int index = rects.Count;
            rects.Add(rect);
            kinds.Add(kind);
            rectSeen.Add(0);
            AddToCells(index, rect, rectCells, wideRects);
        }

        /// <summary>Adds a drawn leader segment.</summary>
        public void InsertLeader(Segment2D segment)
        {
            int index = leaders.Count;
            leaders.Add(segment);
            leaderSeen.Add(0);
            AddToCells(index, Bounds(segment), leaderCells, wideLeaders);
        }

        /// <summary>True when no stored rectangle, of any kind, overlaps the rectangle.</summary>
        public bool IsFree(Rect2D rect)
        {
            foreach (int i in Candidates(rect, rectCells, wideRects, rectSeen, rects.Count))
                if (OverlapWidth(rect.MinX, rect.MaxX, rects[i].MinX, rects[i].MaxX) > Epsilon &&
                    OverlapWidth(rect.MinY, rect.MaxY, rects[i].MinY, rects[i].MaxY) > Epsilon)
                    return false;
            return true;
        }

        /// <summary>
        /// Sum of the areas (mm²) the rectangle shares with each stored rectangle; where stored
        /// rectangles overlap each other their shared part counts once per rectangle.
        /// </summary>
        public double OverlapArea(Rect2D rect)
        {
            double area = 0;
            foreach (int i in Candidates(rect, rectCells, wideRects, rectSeen, rects.Count))
            {
                double w = OverlapWidth(rect.MinX, rect.MaxX, rects[i].MinX, rects[i].MaxX);
                double h = OverlapWidth(rect.MinY, rect.MaxY, rects[i].MinY, rects[i].MaxY);
                if (w > 0 && h > 0) area += w * h;
            }
            return area;
        }

        /// <summary>True when a stored leader runs through the inside of the rectangle.</summary>
        public bool RectCrossesLeader(Rect2D rect)
        {
            foreach (int i in Candidates(rect, leaderCells, wideLeaders, leaderSeen, leaders.Count))
                if (SegmentEntersRect(leaders[i], rect)) return true;
            return false;
        }

        /// <summary>Number of stored leaders the segment crosses (see Segment2D.Crosses).</summary>
        public int CountLeaderCrossings(Segment2D segment)
        {
            int count = 0;
            foreach (int i in Candidates(Bounds(segment), leaderCells, wideLeaders, leaderSeen, leaders.Count))
                if (segment.Crosses(leaders[i])) count++;
            return count;
        }

        /// <summary>
        /// True when the segment runs through the inside of an existing annotation or a placed tag.
        /// Model geometry and crop margins are ignored, since a leader has to start on its element.
        /// </summary>
        public bool SegmentHitsAnnotation(Segment2D segment)
        {
            foreach (int i in Candidates(Bounds(segment), rectCells, wideRects, rectSeen, rects.Count))
            {
                if (kinds[i] != ObstacleKind.ExistingAnnotation && kinds[i] != ObstacleKind.PlacedTag) continue;
                if (SegmentEntersRect(segment, rects[i])) return true;
            }
            return false;
        }

        // ------------------------------------------------------------------
        // Cells
        // ------------------------------------------------------------------

        private void AddToCells(int index, Rect2D bounds, Dictionary<long, List<int>> cells, List<int> wide)
        {
            int x0 = CellOf(bounds.MinX), x1 = CellOf(bounds.MaxX);
            int y0 = CellOf(bounds.MinY), y1 = CellOf(bounds.MaxY);
            if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) > MaxCellsPerItem) { wide.Add(index); return; }
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                {
                    long key = Key(x, y);
                    List<int> bucket;
                    if (!cells.TryGetValue(key, out bucket)) cells[key] = bucket = new List<int>();
                    bucket.Add(index);
                }
        }

        /// <summary>
        /// Indices of the items whose cells meet the area, each once, plus every wide item. A very
        /// large area returns every item.
        /// </summary>
        private List<int> Candidates(Rect2D area, Dictionary<long, List<int>> cells, List<int> wide,
                                     List<int> seen, int itemCount)
        {
            var result = new List<int>();
            int x0 = CellOf(area.MinX), x1 = CellOf(area.MaxX);
            int y0 = CellOf(area.MinY), y1 = CellOf(area.MaxY);
            if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) > MaxCellsPerItem)
            {
                for (int i = 0; i < itemCount; i++) result.Add(i);
                return result;
            }
            // A fresh stamp marks the items already returned by this query.
            if (++stamp == int.MaxValue)
            {
                for (int i = 0; i < seen.Count; i++) seen[i] = 0;
                stamp = 1;
            }
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                {
                    List<int> bucket;
                    if (!cells.TryGetValue(Key(x, y), out bucket)) continue;
                    foreach (int i in bucket)
                    {
                        if (seen[i] == stamp) continue;
                        seen[i] = stamp;
                        result.Add(i);
                    }
                }
            result.AddRange(wide);
            return result;
        }

        private int CellOf(double value)
        {
            double cell = Math.Floor(value / cellSize);
            if (double.IsNaN(cell)) return 0;
            return (int)Math.Max(-CellIndexLimit, Math.Min(CellIndexLimit, cell));
        }

        private static long Key(int x, int y)
        {
            return ((long)x << 32) ^ (uint)y;
        }

        // ------------------------------------------------------------------
        // Geometry
        // ------------------------------------------------------------------

        private static Rect2D Bounds(Segment2D segment)
        {
            return new Rect2D(segment.Start.X, segment.Start.Y, segment.End.X, segment.End.Y);
        }

        private static double OverlapWidth(double aMin, double aMax, double bMin, double bMax)
        {
            return Math.Min(aMax, bMax) - Math.Max(aMin, bMin);
        }

        /// <summary>
        /// True when part of the segment lies strictly inside the rectangle. A segment that only
        /// runs along an edge or touches a corner stays outside.
        /// </summary>
        private static bool SegmentEntersRect(Segment2D segment, Rect2D rect)
        {
            double x0 = segment.Start.X, y0 = segment.Start.Y;
            double dx = segment.End.X - x0, dy = segment.End.Y - y0;
            // Clip the segment's parameter range to the closed rectangle (Liang-Barsky).
            double t0 = 0, t1 = 1;
            if (!Clip(-dx, x0 - rect.MinX, ref t0, ref t1)) return false;
            if (!Clip(dx, rect.MaxX - x0, ref t0, ref t1)) return false;
            if (!Clip(-dy, y0 - rect.MinY, ref t0, ref t1)) return false;
            if (!Clip(dy, rect.MaxY - y0, ref t0, ref t1)) return false;
            // The middle of the clipped piece is inside the open rectangle unless the piece lies on
            // the border.
            double tm = (t0 + t1) / 2.0;
            double px = x0 + dx * tm, py = y0 + dy * tm;
            return px > rect.MinX + Epsilon && px < rect.MaxX - Epsilon &&
                   py > rect.MinY + Epsilon && py < rect.MaxY - Epsilon;
        }

        /// <summary>Narrows [t0, t1] to where p * t &lt;= q; false when nothing is left.</summary>
        private static bool Clip(double p, double q, ref double t0, ref double t1)
        {
            if (p == 0) return q >= 0;
            double t = q / p;
            if (p < 0)
            {
                if (t > t1) return false;
                if (t > t0) t0 = t;
            }
            else
            {
                if (t < t0) return false;
                if (t < t1) t1 = t;
            }
            return true;
        }
    }
}
