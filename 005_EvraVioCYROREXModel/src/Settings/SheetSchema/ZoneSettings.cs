using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Settings.SheetSchema
{
    /// <summary>
    /// How views are packed into one zone of a sheet: which items go there, from which corner and
    /// in which direction they are laid out, and the gaps between them.
    /// </summary>
    [JsonObject]
    public class ZoneSettings
    {
        /// <summary>
        /// The items the zone takes, in order: item kind, view type, the unique id of a chosen
        /// schedule or legend ("" for none) and the filter the views must pass.
        /// </summary>
        public List<(ZoneViewItemType viewItemType, ViewType viewType, string uniqueId, CYROREXFilterSet filterSet)> ZonePackItemSettings { get; set; }
            = new List<(ZoneViewItemType viewItemType, ViewType viewType, string uniqueId, CYROREXFilterSet filterSet)>();

        public AnchorPoint AnchorPoint { get; set; } = AnchorPoint.TopLeft;

        public ZoneArrangeOrientation ArrangeOrientation { get; set; }

        public double VerticalSpacing { get; set; }

        public double HorizontalSpacing { get; set; }

        /// <summary>
        /// Unique id of the viewport type for views placed in the zone; null keeps the default.
        /// </summary>
        public string ViewportTypeId { get; set; }

        public ViewSortingOption ViewSortingOptionsSelected { get; set; }

        /// <summary>
        /// Position of the zone in the order zones are filled.
        /// </summary>
        public int IndexOrderSelected { get; set; }

        /// <summary>
        /// Settings for a new zone: one item taking views of every type through an empty filter.
        /// </summary>
        public static ZoneSettings CreateDefault()
        {
            return new ZoneSettings
            {
                ZonePackItemSettings = new List<(ZoneViewItemType viewItemType, ViewType viewType, string uniqueId, CYROREXFilterSet filterSet)>
                {
                    (ZoneViewItemType.Views, ViewType.All, "", new CYROREXFilterSet { TrueForAll = false, Filters = new List<CYROREXFilter>() })
                }
            };
        }

        public ZoneSettings Clone()
        {
            return new ZoneSettings
            {
                ZonePackItemSettings = ZonePackItemSettings?
                    .Select(item => (item.viewItemType, item.viewType, item.uniqueId, CloneFilterSet(item.filterSet)))
                    .ToList(),
                AnchorPoint = AnchorPoint,
                ArrangeOrientation = ArrangeOrientation,
                VerticalSpacing = VerticalSpacing,
                HorizontalSpacing = HorizontalSpacing,
                ViewportTypeId = ViewportTypeId,
                ViewSortingOptionsSelected = ViewSortingOptionsSelected,
                IndexOrderSelected = IndexOrderSelected
            };
        }

        private static CYROREXFilterSet CloneFilterSet(CYROREXFilterSet filterSet)
        {
            if (filterSet == null) return null;

            return new CYROREXFilterSet
            {
                TrueForAll = filterSet.TrueForAll,
                Category = filterSet.Category,
                Filters = filterSet.Filters?.Select(f => new CYROREXFilter
                {
                    CategoryId = f.CategoryId,
                    ParameterName = f.ParameterName,
                    Evaluator = f.Evaluator,
                    Input = f.Input
                }).ToList() ?? new List<CYROREXFilter>()
            };
        }
    }
}
