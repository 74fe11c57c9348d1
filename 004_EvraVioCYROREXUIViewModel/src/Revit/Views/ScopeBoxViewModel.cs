using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Views
{
    /// <summary>
    /// A scope box of the open or of a linked model.
    /// </summary>
    public class ScopeBoxViewModel : ElementViewModel
    {
        public ScopeBoxViewModel(string modelName, int elementId, string name, string uniqueId)
            : base(modelName, elementId, uniqueId, name, false, null)
        {
        }
    }
}
