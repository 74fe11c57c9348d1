using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.Enums;
using Newtonsoft.Json;
using static EvraVio.CYROREX.Model.Settings.SheetSchema.SheetPackGridData;

namespace EvraVio.CYROREX.Model.Settings.SheetSchema
{
    /// <summary>
    /// One panel of a sheet pack layout in the editor. A leaf panel holds a zone; a container panel
    /// (Index -1) holds the panels inside it instead.
    /// </summary>
    [JsonObject]
    public class ZonePanel
    {
        public int Index { get; set; }

        public List<ZonePanel> ZonePanelsInside { get; set; } = new List<ZonePanel>();

        /// <summary>
        /// The panel's rectangle in editor units (SheetPackEditorWidth by SheetPackEditorHeight).
        /// </summary>
        public Zone Zone { get; set; }

        /// <summary>
        /// Share of the editor height, 0 to 100.
        /// </summary>
        public double HeightPercentageDouble { get; set; }

        /// <summary>
        /// Share of the editor width, 0 to 100.
        /// </summary>
        public double WidthPercentageDouble { get; set; }

        public AnchorPoint AnchorPoint { get; set; } = AnchorPoint.TopLeft;

        /// <summary>
        /// The leaf panels, the panel itself when it has none inside, else those of the panels
        /// inside it, in order.
        /// </summary>
        public IEnumerable<ZonePanel> GetLeafPanels()
        {
            if (ZonePanelsInside == null || !ZonePanelsInside.Any())
            {
                return new[] { this };
            }

            return ZonePanelsInside.Where(p => p != null).SelectMany(p => p.GetLeafPanels());
        }

        public ZonePanel Clone()
        {
            return new ZonePanel
            {
                Index = Index,
                ZonePanelsInside = ZonePanelsInside?.Select(p => p?.Clone()).ToList() ?? new List<ZonePanel>(),
                Zone = Zone?.Clone(),
                HeightPercentageDouble = HeightPercentageDouble,
                WidthPercentageDouble = WidthPercentageDouble,
                AnchorPoint = AnchorPoint
            };
        }
    }
}
