/*
 * Static helpers that run Revit FilteredElementCollector queries, filtered by built-in category or
 * class, and return the matches as lists. Methods that take a View pass view.Id, so they only see
 * elements visible in that view. CollectElementsNotTaggedInView reuses
 * CollectAllIndependentTagsInView, plus each element's dependent elements, to work out which
 * supplied elements lack a tag owned by the view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Core.Elements
{
    public static class ElementCollector
    {
        /// <summary>
        /// Scoping the collector by view id limits the result to elements in that view, and OfType
        /// drops anything in the grid category that is not a Grid instance.
        /// </summary>
        public static IList<Grid> CollectGridsInView(View view)
        {
            return new FilteredElementCollector(view.Document, view.Id).WherePasses(
                new ElementCategoryFilter(BuiltInCategory.OST_Grids)).ToElements().OfType<Grid>().ToList();
        }

        public static IList<Level> CollectLevelsInView(View view)
        {
            return new FilteredElementCollector(view.Document, view.Id).WherePasses(
                new ElementCategoryFilter(BuiltInCategory.OST_Levels)).ToElements().OfType<Level>().ToList();
        }

        /// <summary>
        /// Unlike CollectLevelsInView, this searches the whole document rather than one view.
        /// </summary>
        public static IList<Level> CollectLevels(Document doc)
        {
            return new FilteredElementCollector(doc).WherePasses(
                new ElementCategoryFilter(BuiltInCategory.OST_Levels)).ToElements().OfType<Level>().ToList();
        }

        /// <summary>
        /// Declared as an extension method, so it can be called as doc.CollectAllViewsInDocument();
        /// element types are excluded.
        /// </summary>
        public static IList<View> CollectAllViewsInDocument(this Document doc)
        {
            return new FilteredElementCollector(doc).WherePasses(
                new ElementCategoryFilter(BuiltInCategory.OST_Views)).WhereElementIsNotElementType().ToElements().Select(x => x as View).ToList();
        }

        public static IList<ViewSheet> CollectAllSheetsInDocument(Document doc)
        {
            return new FilteredElementCollector(doc).WherePasses(
               new ElementCategoryFilter(BuiltInCategory.OST_Sheets)).WhereElementIsNotElementType().ToElements().OfType<ViewSheet>().ToList();
        }

        public static IList<View> CollectAllSchedulesInDocument(Document doc)
        {
            return new FilteredElementCollector(doc).WherePasses(
                new ElementCategoryFilter(BuiltInCategory.OST_Schedules)).WhereElementIsNotElementType().ToElements().OfType<View>().ToList();
        }

        public static List<IndependentTag> CollectAllIndependentTagsInView(View view)
        {
            return new FilteredElementCollector(view.Document, view.Id).OfClass(typeof(IndependentTag)).Cast<IndependentTag>().ToList();
        }

        /// <summary>
        /// Collects all spatial element tags in the view and keeps only the RoomTag instances.
        /// </summary>
        public static List<RoomTag> CollectAllRoomTagsInView(View view)
        {
            return new FilteredElementCollector(view.Document, view.Id).OfClass(typeof(SpatialElementTag)).OfType<RoomTag>().ToList();
        }

        /// <summary>
        /// Returns the members of elementsInView that have no tag of category eCategory owned by
        /// this view, keeping input order; an empty input gives an empty list. Tags are found in
        /// two passes: first a set of ids named by independent tags, then a per-element search of
        /// dependent tag elements.
        /// </summary>
        public static List<Element> CollectElementsNotTaggedInView(View view, BuiltInCategory eCategory, List<Element> elementsInView)
        {
            List<Element> elements = new List<Element>();
            // Try detecting tags and also dependent elements to some tags.
            HashSet<ElementId> taggedElementIds = new HashSet<ElementId>();
            // Try to find Independendent tags.
            int viewId = view.Id.GetElementIdInteger();
            ElementClassFilter filter = new ElementClassFilter(typeof(IndependentTag));
            // Room tags are SpatialElementTag objects, not IndependentTag, so the
            // dependent-element search below needs this class to find them.
            if (eCategory == BuiltInCategory.OST_RoomTags)
            {
                filter = new ElementClassFilter(typeof(SpatialElementTag));
            }

            List<IndependentTag> independentTags = CollectAllIndependentTagsInView(view);
            foreach (IndependentTag tag in independentTags)
            {
                // The tag's owner view must be this view; ids are compared as ints obtained
                // through GetElementIdInteger.
                if (tag.OwnerViewId.GetElementIdInteger() == viewId)
                {
                    if (tag.Category != null)
                    {
                        int categoryId = tag.Category.Id.GetElementIdInteger();
                        // BuiltInCategory values equal the integer ids of their categories, so the
                        // cast enum can be compared directly with the tag's category id.
                        if (categoryId.Equals((int)eCategory))
                        {
                            // A multi-leader tag can reference several hosts, and all of their
                            // local ids are recorded.
                            if (tag.MultiLeader)
                            {
                                foreach (ElementId itemId in tag.GetTaggedLocalElementIds())
                                {
                                    taggedElementIds.Add(itemId);
                                }
                                continue;
                            }
                            else
                            {
                                // Single leader: Search the element.
                                IList<Reference> refTags = tag.GetTaggedReferences();
                                foreach (Reference rItem in refTags)
                                {
                                    if (rItem != null)
                                    {
                                        // Null references and references that resolve to no
                                        // element are skipped.
                                        Element elementItem = view.Document.GetElement(rItem);
                                        if (elementItem != null)
                                        {
                                            taggedElementIds.Add(elementItem.Id);
                                        }
                                    }

                                }
                            }

                        }
                    }
                }
            }

            foreach (Element item in elementsInView)
            {
                bool isAdded = false;
                if (taggedElementIds.Contains(item.Id))
                {
                    isAdded = true;
                }
                else
                {
                    // This fallback runs for elements not in the set. It looks at dependent
                    // elements of the tag class chosen above, and one counts only if its category
                    // is eCategory.
                    IList<ElementId> linkElementIds = item.GetDependentElements(filter);
                    // Get View Ids from each tag Id
                    List<int> viewIds = new List<int>();
                    foreach (ElementId linkElementId in linkElementIds)
                    {
                        Element linkElement = view.Document.GetElement(linkElementId);
                        if (linkElement != null && linkElement.Category != null)
                        {
                            int categoryIdValue = linkElement.Category.Id.GetElementIdInteger();
                            if (categoryIdValue.Equals((int)eCategory))
                            {
                                viewIds.Add(linkElement.OwnerViewId.GetElementIdInteger());
                            }
                        }
                    }

                    // Example: a wall whose only matching tag is owned by another view gives a
                    // viewIds list holding only that view's id, so the wall is still returned as
                    // untagged.
                    if (viewIds.Contains(viewId))
                    {
                        isAdded = true;
                    }
                }

                if (isAdded == false)
                {
                    elements.Add(item);
                }
            }

            return elements;
        }

    }
}
