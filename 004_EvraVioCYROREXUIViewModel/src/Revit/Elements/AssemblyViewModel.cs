using System.Collections.Generic;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// An assembly instance with the categories of its members.
    /// </summary>
    public class AssemblyViewModel : ElementViewModel
    {
        public AssemblyViewModel(string modelName, int elementId, string name, string uniqueId, List<int> assemblyCategories)
            : base(modelName, elementId, uniqueId, name, false, assemblyCategories ?? new List<int>())
        {
        }
    }
}
