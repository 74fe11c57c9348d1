using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model.Settings.SheetSchema.Helper;
using Newtonsoft.Json;
using static EvraVio.CYROREX.Model.Settings.SheetSchema.SheetPackGridData;

namespace EvraVio.CYROREX.Model.Settings.SheetSchema
{
    /// <summary>
    /// A named division of a sheet's drawing area into zones, each with its packing settings.
    /// ZonePanels and NewZonesAndSettings hold the current form; Rows, Columns, the locations and
    /// ZonesAndSettings hold the older grid form, which the editor converts when
    /// NewZonesAndSettings is empty.
    /// </summary>
    [JsonObject]
    public class SheetPackLayout
    {
        /// <summary>
        /// Width of the layout editor, the unit frame of zone coordinates.
        /// </summary>
        public const int SheetPackEditorWidth = 588;

        /// <summary>
        /// Height of the layout editor, the unit frame of zone coordinates.
        /// </summary>
        public const int SheetPackEditorHeight = 420;

        public string Name { get; set; }

        public Guid Guid { get; set; } = Guid.NewGuid();

        public Orientation Orientation { get; set; }

        public int Rows { get; set; }

        public int Columns { get; set; }

        /// <summary>
        /// Heights of the lines between rows, in editor units.
        /// </summary>
        public List<int> RowYLocations { get; set; } = new List<int>();

        /// <summary>
        /// Widths of the lines between columns, in editor units.
        /// </summary>
        public List<int> ColumnsXLocations { get; set; } = new List<int>();

        /// <summary>
        /// Per row (Rows orientation) or column (Columns orientation) index, the locations of the
        /// lines dividing it into cells, where it is divided differently from the shared lines.
        /// </summary>
        public Dictionary<int, List<int>> RowColumnCellChildMap { get; set; } = new Dictionary<int, List<int>>();

        public List<GridLine> HorizontalLines { get; set; } = new List<GridLine>();

        public List<GridLine> VerticalLines { get; set; } = new List<GridLine>();

        public double CollectionBoxesHeight { get; set; }

        public double CollectionBoxesWidth { get; set; }

        public int TemplateZoneCount { get; set; }

        public double Spacing { get; set; }

        public ObservableCollection<ZonePanel> ZonePanels { get; set; } = new ObservableCollection<ZonePanel>();

        /// <summary>
        /// Each leaf zone panel with its settings; this is what the sheet pack command places
        /// views by.
        /// </summary>
        public List<(ZonePanel zonePanel, ZoneSettings zoneSettings)> NewZonesAndSettings { get; set; } = new List<(ZonePanel zonePanel, ZoneSettings zoneSettings)>();

        /// <summary>
        /// Settings of the older grid form, paired with the zones of SheetPackGridData by position;
        /// null once converted.
        /// </summary>
        public List<(Zone zone, ZoneSettings zoneSettings)> ZonesAndSettings { get; set; } = new List<(Zone zone, ZoneSettings zoneSettings)>();

        [JsonConstructor]
        public SheetPackLayout()
        {
        }

        public SheetPackLayout(string name)
        {
            Name = name;
        }

        /// <summary>
        /// A dividing line of the older grid editor.
        /// </summary>
        public class GridLine
        {
            public double Position { get; set; }

            public bool isHorizontal { get; set; }
        }

        /// <summary>
        /// Default settings (see ZoneSettings.CreateDefault) for each leaf of the panels: a panel
        /// holding others gets one entry per panel inside it.
        /// </summary>
        public static List<(ZonePanel zonePanel, ZoneSettings zoneSettings)> CreateDefaultZoneSettings(IEnumerable<ZonePanel> zonePanels)
        {
            return (zonePanels ?? Enumerable.Empty<ZonePanel>())
                .Where(p => p != null)
                .SelectMany(p => p.GetLeafPanels())
                .Select(p => (p, ZoneSettings.CreateDefault()))
                .ToList();
        }

        /// <summary>
        /// Default settings for each zone of the older grid form, in the same order.
        /// </summary>
        public static List<(Zone zone, ZoneSettings zoneSettings)> CreateDefaultZoneSettings(IEnumerable<Zone> zones)
        {
            return (zones ?? Enumerable.Empty<Zone>())
                .Select(z => (z, ZoneSettings.CreateDefault()))
                .ToList();
        }

        /// <summary>
        /// A layout of equal full-height columns, one zone panel each (indexed 0 up from the left),
        /// with no settings yet.
        /// </summary>
        public static SheetPackLayout CreateColumnSheetPackLayout(int columnCount)
        {
            columnCount = Math.Max(1, columnCount);

            SheetPackLayout layout = new SheetPackLayout(columnCount == 1 ? "1 Zone Layout" : $"{columnCount} Columns Layout")
            {
                Orientation = Orientation.Columns,
                Rows = 1,
                Columns = columnCount,
                TemplateZoneCount = columnCount
            };

            for (int i = 0; i < columnCount; i++)
            {
                int left = SheetPackEditorWidth * i / columnCount;
                int right = SheetPackEditorWidth * (i + 1) / columnCount;
                if (i > 0)
                {
                    layout.ColumnsXLocations.Add(left);
                    layout.VerticalLines.Add(new GridLine { Position = left, isHorizontal = false });
                }

                layout.ZonePanels.Add(CreateZonePanel(i, left, right, 0, SheetPackEditorHeight));
            }

            return layout;
        }

        /// <summary>
        /// The layouts offered before the user makes any: one zone, two and three columns, two
        /// rows, and a full-height column beside two stacked zones. Each has default settings.
        /// </summary>
        public static List<SheetPackLayout> CreatePreMadeSheetPackLayouts()
        {
            List<SheetPackLayout> layouts = new List<SheetPackLayout>
            {
                CreateColumnSheetPackLayout(1),
                CreateColumnSheetPackLayout(2),
                CreateColumnSheetPackLayout(3),
                CreateRowSheetPackLayout(2),
                CreateColumnAndStackSheetPackLayout()
            };

            foreach (SheetPackLayout layout in layouts)
            {
                layout.NewZonesAndSettings = CreateDefaultZoneSettings(layout.ZonePanels);
            }

            return layouts;
        }

        /// <summary>
        /// A deep copy, Guid included, so changing the copy leaves the layout untouched.
        /// </summary>
        public static SheetPackLayout CloneSheetPackLayout(SheetPackLayout layout)
        {
            if (layout == null) return null;

            List<ZonePanel> panelClones = new List<ZonePanel>();
            Dictionary<ZonePanel, ZonePanel> clonesByPanel = new Dictionary<ZonePanel, ZonePanel>();
            foreach (ZonePanel panel in layout.ZonePanels ?? new ObservableCollection<ZonePanel>())
            {
                ZonePanel clone = panel?.Clone();
                panelClones.Add(clone);
                if (panel != null) MapClones(panel, clone, clonesByPanel);
            }

            return new SheetPackLayout(layout.Name)
            {
                Guid = layout.Guid,
                Orientation = layout.Orientation,
                Rows = layout.Rows,
                Columns = layout.Columns,
                RowYLocations = layout.RowYLocations?.ToList(),
                ColumnsXLocations = layout.ColumnsXLocations?.ToList(),
                RowColumnCellChildMap = layout.RowColumnCellChildMap?.ToDictionary(kvp => kvp.Key, kvp => kvp.Value?.ToList()),
                HorizontalLines = layout.HorizontalLines?.Select(l => new GridLine { Position = l.Position, isHorizontal = l.isHorizontal }).ToList(),
                VerticalLines = layout.VerticalLines?.Select(l => new GridLine { Position = l.Position, isHorizontal = l.isHorizontal }).ToList(),
                CollectionBoxesHeight = layout.CollectionBoxesHeight,
                CollectionBoxesWidth = layout.CollectionBoxesWidth,
                TemplateZoneCount = layout.TemplateZoneCount,
                Spacing = layout.Spacing,
                ZonePanels = new ObservableCollection<ZonePanel>(panelClones),
                // A settings entry whose panel belongs to the layout keeps pointing at that
                // panel's copy.
                NewZonesAndSettings = layout.NewZonesAndSettings?
                    .Select(zs => (zs.zonePanel != null && clonesByPanel.TryGetValue(zs.zonePanel, out ZonePanel c) ? c : zs.zonePanel?.Clone(), zs.zoneSettings?.Clone()))
                    .ToList(),
                ZonesAndSettings = layout.ZonesAndSettings?
                    .Select(zs => (zs.zone?.Clone(), zs.zoneSettings?.Clone()))
                    .ToList()
            };
        }

        private static void MapClones(ZonePanel panel, ZonePanel clone, Dictionary<ZonePanel, ZonePanel> clonesByPanel)
        {
            clonesByPanel[panel] = clone;
            if (panel.ZonePanelsInside == null) return;

            for (int i = 0; i < panel.ZonePanelsInside.Count && i < clone.ZonePanelsInside.Count; i++)
            {
                if (panel.ZonePanelsInside[i] != null)
                {
                    MapClones(panel.ZonePanelsInside[i], clone.ZonePanelsInside[i], clonesByPanel);
                }
            }
        }

        private static SheetPackLayout CreateRowSheetPackLayout(int rowCount)
        {
            rowCount = Math.Max(1, rowCount);

            SheetPackLayout layout = new SheetPackLayout($"{rowCount} Rows Layout")
            {
                Orientation = Orientation.Rows,
                Rows = rowCount,
                Columns = 1,
                TemplateZoneCount = rowCount
            };

            for (int i = 0; i < rowCount; i++)
            {
                int top = SheetPackEditorHeight * i / rowCount;
                int bottom = SheetPackEditorHeight * (i + 1) / rowCount;
                if (i > 0)
                {
                    layout.RowYLocations.Add(top);
                    layout.HorizontalLines.Add(new GridLine { Position = top, isHorizontal = true });
                }

                layout.ZonePanels.Add(CreateZonePanel(i, 0, SheetPackEditorWidth, top, bottom));
            }

            return layout;
        }

        /// <summary>
        /// Two columns; the left one is zone 0, the right one a container (Index -1) of zones 1
        /// (top) and 2 (bottom).
        /// </summary>
        private static SheetPackLayout CreateColumnAndStackSheetPackLayout()
        {
            int middleX = SheetPackEditorWidth / 2;
            int middleY = SheetPackEditorHeight / 2;

            SheetPackLayout layout = new SheetPackLayout("3 Zones Layout")
            {
                Orientation = Orientation.Columns,
                Rows = 1,
                Columns = 2,
                TemplateZoneCount = 3,
                ColumnsXLocations = new List<int> { middleX },
                RowColumnCellChildMap = new Dictionary<int, List<int>> { { 1, new List<int> { middleY } } },
                VerticalLines = new List<GridLine> { new GridLine { Position = middleX, isHorizontal = false } },
                HorizontalLines = new List<GridLine> { new GridLine { Position = middleY, isHorizontal = true } }
            };

            ZonePanel container = CreateZonePanel(-1, middleX, SheetPackEditorWidth, 0, SheetPackEditorHeight);
            container.ZonePanelsInside.Add(CreateZonePanel(1, middleX, SheetPackEditorWidth, 0, middleY));
            container.ZonePanelsInside.Add(CreateZonePanel(2, middleX, SheetPackEditorWidth, middleY, SheetPackEditorHeight));

            layout.ZonePanels.Add(CreateZonePanel(0, 0, middleX, 0, SheetPackEditorHeight));
            layout.ZonePanels.Add(container);

            return layout;
        }

        private static ZonePanel CreateZonePanel(int index, int left, int right, int top, int bottom)
        {
            Zone zone = new Zone { Index = index, Left = left, Right = right, Top = top, Bottom = bottom };

            return new ZonePanel
            {
                Index = index,
                Zone = zone,
                WidthPercentageDouble = Math.Round(zone.WidthPercentage * 100),
                HeightPercentageDouble = Math.Round(zone.HeightPercentage * 100),
                ZonePanelsInside = new List<ZonePanel>()
            };
        }
    }
}
