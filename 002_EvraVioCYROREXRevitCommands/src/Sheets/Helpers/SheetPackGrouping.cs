/*
 * Holds one group of views or sheets keyed by a set of grouping element ids, together with tracker
 * lists for the views and sheets in that group.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
    public class SheetPackGrouping
    {
        public IEnumerable<ElementId> GroupingElements { get; }
        public List<View> Views { get; set; } = new List<View>();
        public List<ViewSheet> Sheets { get; set; } = new List<ViewSheet>();

        public List<ViewTracker> ViewTrackers { get; set; } = new List<ViewTracker>();
        public List<SheetTracker> SheetTrackers { get; set; } = new List<SheetTracker>();


        /// <summary>
        /// Stores the given list itself as Views, so the group and the caller share one list.
        /// </summary>
        public SheetPackGrouping(List<ElementId> groupingElements, List<View> views)
        {
            GroupingElements = groupingElements;
            this.Views = views;
        }
        /// <summary>
        /// Starts the group with a single sheet added to the Sheets list, which begins empty.
        /// </summary>
        public SheetPackGrouping(List<ElementId> groupingElements, ViewSheet sheet)
        {
            GroupingElements = groupingElements;
            this.Sheets.Add(sheet);
        }
    }
}
