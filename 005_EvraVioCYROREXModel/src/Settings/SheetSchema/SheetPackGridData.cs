using System;
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.Settings.SheetSchema.Helper;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Settings.SheetSchema
{
    /// <summary>
    /// The zones of a layout saved in the older grid form (rows and columns with their dividing
    /// lines), worked out in editor units, with the dividing lines as resizers.
    /// </summary>
    public class SheetPackGridData
    {
        /// <summary>
        /// The zones in fill order: strip by strip (rows for Rows orientation, columns for
        /// Columns), and inside a strip from left to right or top to bottom. Index is the position.
        /// </summary>
        public List<Zone> Zones { get; } = new List<Zone>();

        /// <summary>
        /// The dividing lines between zones; null when not asked for.
        /// </summary>
        public List<Resizer> Resizers { get; }

        public SheetPackGridData(SheetPackLayout layout, bool createResizers)
        {
            if (createResizers)
            {
                Resizers = new List<Resizer>();
            }

            if (layout == null)
            {
                return;
            }

            int width = SheetPackLayout.SheetPackEditorWidth;
            int height = SheetPackLayout.SheetPackEditorHeight;
            bool byRows = layout.Orientation == Orientation.Rows;

            int stripCount = Math.Max(1, byRows ? layout.Rows : layout.Columns);
            int defaultCellCount = Math.Max(1, byRows ? layout.Columns : layout.Rows);
            int stripLength = byRows ? height : width;
            int cellLength = byRows ? width : height;

            List<int> stripEdges = GetEdges(byRows ? layout.RowYLocations : layout.ColumnsXLocations, stripCount, stripLength);
            List<int> sharedCellEdges = GetEdges(byRows ? layout.ColumnsXLocations : layout.RowYLocations, defaultCellCount, cellLength);

            for (int s = 0; s < stripCount; s++)
            {
                List<int> cellEdges = sharedCellEdges;
                if (layout.RowColumnCellChildMap != null && layout.RowColumnCellChildMap.TryGetValue(s, out List<int> childLocations) && childLocations != null)
                {
                    cellEdges = GetEdges(childLocations, childLocations.Where(l => l > 0 && l < cellLength).Distinct().Count() + 1, cellLength);
                }

                if (s > 0)
                {
                    Resizers?.Add(new Resizer
                    {
                        Orientation = byRows ? Orientation.Horizontal : Orientation.Vertical,
                        Position = stripEdges[s],
                        Start = 0,
                        End = cellLength
                    });
                }

                for (int c = 0; c < cellEdges.Count - 1; c++)
                {
                    if (c > 0)
                    {
                        Resizers?.Add(new Resizer
                        {
                            Orientation = byRows ? Orientation.Vertical : Orientation.Horizontal,
                            Position = cellEdges[c],
                            Start = stripEdges[s],
                            End = stripEdges[s + 1]
                        });
                    }

                    Zone zone = byRows
                        ? new Zone { Left = cellEdges[c], Right = cellEdges[c + 1], Top = stripEdges[s], Bottom = stripEdges[s + 1] }
                        : new Zone { Left = stripEdges[s], Right = stripEdges[s + 1], Top = cellEdges[c], Bottom = cellEdges[c + 1] };
                    zone.Index = Zones.Count;
                    Zones.Add(zone);
                }
            }
        }

        /// <summary>
        /// The edges of count parts of 0..length: 0, the dividing locations, length. Stored
        /// locations are used when they give exactly count parts, else the parts are equal.
        /// </summary>
        private static List<int> GetEdges(IEnumerable<int> locations, int count, int length)
        {
            List<int> inner = locations?.Where(l => l > 0 && l < length).Distinct().OrderBy(l => l).ToList() ?? new List<int>();
            if (inner.Count != count - 1)
            {
                inner = Enumerable.Range(1, count - 1).Select(i => (int)Math.Round((double)length * i / count)).ToList();
            }

            List<int> edges = new List<int> { 0 };
            edges.AddRange(inner);
            edges.Add(length);
            return edges;
        }

        /// <summary>
        /// A rectangle in editor units (SheetPackEditorWidth by SheetPackEditorHeight), measured
        /// from the top-left corner. The percentages are fractions (0 to 1) of the editor size.
        /// </summary>
        [JsonObject]
        public class Zone
        {
            public int Index { get; set; }

            public int Left { get; set; }

            public int Right { get; set; }

            public int Top { get; set; }

            public int Bottom { get; set; }

            public double Width => Right - Left;

            public double Height => Bottom - Top;

            public double LeftPercentage => (double)Left / SheetPackLayout.SheetPackEditorWidth;

            public double TopPercentage => (double)Top / SheetPackLayout.SheetPackEditorHeight;

            public double WidthPercentage => Width / SheetPackLayout.SheetPackEditorWidth;

            public double HeightPercentage => Height / SheetPackLayout.SheetPackEditorHeight;

            public Zone Clone()
            {
                return new Zone
                {
                    Index = Index,
                    Left = Left,
                    Right = Right,
                    Top = Top,
                    Bottom = Bottom
                };
            }
        }

        /// <summary>
        /// A dividing line between zones that the editor lets the user drag: a horizontal line at
        /// height Position, or a vertical one at width Position, running from Start to End.
        /// </summary>
        public class Resizer
        {
            public Orientation Orientation { get; set; }

            public int Position { get; set; }

            public int Start { get; set; }

            public int End { get; set; }
        }
    }
}
