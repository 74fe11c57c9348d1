/*
 * Pairs an integer category with a list of element view models, keeping both as settable
 * properties; the constructor stores the given list reference itself, so later changes to that
 * list show through Elements.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using Task = System.Threading.Tasks.Task;

namespace EvraVio.CYROREX.UI.ViewModel.State
{
    public class ElementsTracker
    {
        public int Category { get; set; }
        public List<ElementViewModel> Elements { get; set; }
        public ElementsTracker(int category, List<ElementViewModel> elements)
        {
            Category = category;
            Elements = elements;
        }
    }
}
