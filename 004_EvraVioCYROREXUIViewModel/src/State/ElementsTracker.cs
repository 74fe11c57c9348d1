using System.Collections.Generic;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.ConnectionManager;
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.PropertyMapping;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.Revit.Parameters;
using EvraVio.CYROREX.UI.ViewModel.Revit.Tags;
using EvraVio.CYROREX.UI.ViewModel.Revit.ViewPort;
using EvraVio.CYROREX.Model.Task.ConfigurationTask.Configuration;
using EvraVio.CYROREX.Model.UserSettings;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements.FabricationParts;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements.PartParams;
using Task = System.Threading.Tasks.Task;
using EvraVio.CYROREX.UI.ViewModel.Connection;

namespace EvraVio.CYROREX.UI.ViewModel.State
{
    /// <summary>
    /// Pairs a category integer with the elements gathered for it.
    /// </summary>
    public class ElementsTracker
    {
        public int Category { get; set; }
        public List<ElementViewModel> Elements { get; set; }
        /// <summary>
        /// The list is stored by reference, so later changes by the caller show through Elements.
        /// </summary>
        public ElementsTracker(int category, List<ElementViewModel> elements)
        {
            Category = category;
            Elements = elements;
        }
    }
}
