/*
 * Collects sheet-pack input as grouped entries plus ungrouped views, sheets and trackers. The All
 * properties merge the ungrouped items with those of every grouping.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
    public class SheetPackInput
    {
        /// <summary>
        /// Built again each time it is read, so later changes to the lists appear in the result.
        /// </summary>
        public IEnumerable<ViewSheet> AllSheets => UngroupedSheets.Concat(SheetPackGroupings.SelectMany(spg => spg.Sheets));
        public IEnumerable<View> AllViews => UngroupedViews.Concat(SheetPackGroupings.SelectMany(spg => spg.Views));
        /// <summary>
        /// Null trackers are dropped only from the groupings; null entries in
        /// UngroupedSheetTrackers stay in the result.
        /// </summary>
        public List<SheetTracker> AllSheetTrackers => UngroupedSheetTrackers.Concat(SheetPackGroupings.SelectMany(spg => spg.SheetTrackers).Where(st => st != null)).ToList();

        public List<SheetPackGrouping> SheetPackGroupings { get; set; } = new List<SheetPackGrouping>();
        public List<View> UngroupedViews { get; set; } = new List<View>();
        public List<ViewSheet> UngroupedSheets { get; set; } = new List<ViewSheet>();
        public List<ViewTracker> UngroupedViewTrackers { get; set; } = new List<ViewTracker>();
        public List<SheetTracker> UngroupedSheetTrackers { get; set; } = new List<SheetTracker>();
    }
}
