/*
 * Extension methods on a Revit Document that build a FilteredElementCollector over the whole
 * document, one view, or a fixed set of elements. Views and elements can be given as ElementIds or
 * as unique-id strings, and unique ids are resolved to elements before the collector is built.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Core.Extensions
{
    public static class DocumentExtensions
    {
        public static FilteredElementCollector NewCollector(this Document doc)
        {
            return new FilteredElementCollector(doc);
        }

        public static FilteredElementCollector NewCollector(this Document doc, ElementId viewId)
        {
            return new FilteredElementCollector(doc, viewId);
        }

        public static FilteredElementCollector NewCollector(this Document doc, string viewUniqueId)
        {
            // The unique id is resolved through GetElement and its Id is read directly, so it must
            // name an existing element.
            Element view = doc.GetElement(viewUniqueId);

            return new FilteredElementCollector(doc, view.Id);
        }

        public static FilteredElementCollector NewCollector(this Document doc, ICollection<ElementId> elementIds)
        {
            return new FilteredElementCollector(doc, elementIds);
        }

        public static FilteredElementCollector NewCollector(this Document doc, ICollection<string> elementUniqueIds)
        {
            // Each unique id is resolved separately, and the collector is then limited to exactly
            // those elements.
            IList<ElementId> elementIds = elementUniqueIds.Select(i => doc.GetElement(i).Id).ToList();

            return new FilteredElementCollector(doc, elementIds);
        }
    }
}
