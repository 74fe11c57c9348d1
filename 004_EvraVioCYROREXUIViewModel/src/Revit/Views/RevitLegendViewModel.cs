
/*
 * Gives legend views their own type and leaves the base view construction and naming unchanged.
 */
namespace EvraVio.CYROREX.UI.ViewModel.Revit.Views
{
    public class RevitLegendViewModel : RevitViewViewModel
    {
        public RevitLegendViewModel(string viewName, int elementId, string uniqueId) : base(viewName, elementId, uniqueId)
        {

        }
    }
}
