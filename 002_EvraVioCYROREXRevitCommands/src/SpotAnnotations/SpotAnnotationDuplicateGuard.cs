using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.Models;

namespace EvraVio.CYROREX.Revit.Commands.SpotAnnotations
{
    /// <summary>
    /// Helpers for the spot annotation commands: splitting a mixed input into views/elements,
    /// collecting the spot dimensions already present on a view, detecting duplicates, and
    /// building the per-element log notes.
    /// </summary>
    internal static class SpotAnnotationDuplicateGuard
    {
        /// <summary>
        /// Splits the input unique ids into target views and design elements (everything else).
        /// Ids containing '@' and view templates are ignored. When the input contained no views
        /// at all, falls back to the currently active view.
        /// </summary>
        public static (List<View> Views, List<Element> Elements) SplitViewsAndElements(Document doc, List<CYROREXElementUnit> cyrorexElementUnits)
        {
            // Unique ids from both inputs and outputs are gathered, and Distinct keeps a view or
            // element from being handled twice.
            List<View> views = new List<View>();
            List<Element> elements = new List<Element>();

            IEnumerable<string> uniqueIds = (cyrorexElementUnits ?? new List<CYROREXElementUnit>())
                .SelectMany(u => u.InputUniqueIds.Concat(u.OutputUniqueIds))
                .Distinct().ToList();

            foreach (string uniqueId in uniqueIds)
            {
                // Ids holding '@' do not resolve to plain document elements here, so they are
                // skipped before lookup.
                if (string.IsNullOrEmpty(uniqueId) || uniqueId.Contains("@"))
                {
                    continue;
                }

                Element element = doc.GetElement(uniqueId);
                if (element == null)
                {
                    continue;
                }

                if (element is View view)
                {
                    // Templates cannot host annotations, so only real views are targets.
                    if (!view.IsTemplate && view.Id != ElementId.InvalidElementId)
                    {
                        views.Add(view);
                    }
                }
                else
                {
                    elements.Add(element);
                }
            }

            // The active view is a fallback used only when the input had no usable view; a view
            // given in the input is never replaced by it.
            if (views.Count == 0)
            {
                View active = RevitState.UiApplication?.ActiveUIDocument?.ActiveGraphicalView ?? doc.ActiveView;
                if (active != null)
                {
                    views.Add(active);
                }
            }

            return (views, elements);
        }

        /// <summary>
        /// Captures the origin of every spot dimension already present on the view whose dimension
        /// type matches the requested <paramref name="styleType"/> or has no dimension type.
        /// </summary>
        public static List<XYZ> CollectExistingOrigins(Document doc, View view, DimensionStyleType styleType)
        {
            List<XYZ> origins = new List<XYZ>();
            try
            {
                foreach (SpotDimension spot in new FilteredElementCollector(doc, view.Id)
                                                    .OfClass(typeof(SpotDimension))
                                                    .OfType<SpotDimension>())
                {
                    try
                    {
                        // Spots with no dimension type are counted too, so that unknown spots
                        // still block duplicates.
                        if (spot.DimensionType == null || spot.DimensionType.StyleType == styleType)
                        {
                            XYZ origin = spot.Origin;
                            if (origin != null)
                            {
                                origins.Add(origin);
                            }
                        }
                    }
                    catch
                    {
                        // Skip unreadable spot dimensions
                    }
                }
            }
            catch
            {
                // ignore view filter issues
            }
            // The list may be partial: spots that cannot be read, or a failed collector, just
            // leave origins out.
            return origins;
        }

        /// <summary>
        /// True when <paramref name="point"/> is also used by another spot dimension that
        /// is already on the view (within <paramref name="tolerance"/> feet).
        /// </summary>
        public static bool IsDuplicate(List<XYZ> existingOrigins, XYZ point, double tolerance)
        {
            // With an empty list this is always false.
            return existingOrigins.Any(origin => origin.IsAlmostEqualTo(point, tolerance));
        }

        /// <summary>
        /// Per-element review note about positions skipped by the duplicate guard. Empty when nothing
        /// was skipped; <paramref name="nothingRequestedNote"/> when no positions were requested.
        /// </summary>
        public static string BuildNotes(int created, int skipped, int requested, string annotationName, string nothingRequestedNote)
        {
            // No request wins over the skip count, so a blank position list always gives the
            // configured note.
            if (requested == 0)
            {
                return nothingRequestedNote;
            }
            if (skipped == 0)
            {
                return "";
            }
            return created == 0
                ? $"All requested {annotationName}s already exist at these points; skipped {skipped} duplicate(s)."
                : $"Skipped {skipped} duplicate {annotationName}(s) already present at the same point.";
        }
    }
}
