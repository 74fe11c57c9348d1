/*
 * Limits an interactive Revit pick to elements of one category, matched by integer category id;
 * point references are always refused, so only whole elements pass.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

using EvraVio.CYROREX.Core;
using EvraVio.CYROREX.Core.Elements;
using System.CodeDom.Compiler;

namespace EvraVio.CYROREX.Revit.Revit.RevitBlazorConnectors
{
    public class SelectElementsFilter : ISelectionFilter
    {
        private int CategoryToFilterBy { get; }

        public SelectElementsFilter(int categoryToFilterBy)
        {
            this.CategoryToFilterBy = categoryToFilterBy;
        }

        public bool AllowElement(Element element)
        {
            // Elements with no category are rejected before their id is read.
            return element.Category != null && element.Category.Id.GetElementIdInteger() == this.CategoryToFilterBy;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
