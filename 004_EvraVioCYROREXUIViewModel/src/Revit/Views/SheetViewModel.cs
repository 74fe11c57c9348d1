using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Views
{
    /// <summary>
    /// A sheet with its number; shown by its title.
    /// </summary>
    public class SheetViewModel : ElementViewModel
    {
        public SheetViewModel(string title, string sheetNumber, int elementId, string uniqueId)
            : base("", elementId, uniqueId, title, false, null)
        {
            SheetNumber = sheetNumber;
        }

        public string SheetNumber { get; }
    }
}
