/*
 * Holds an element view model under Name together with a sheet identifier string.
 */
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.UI.ViewModel.SheetSchema.SheetGrouping;

public class DropItem
{
    public ElementViewModel Name { get; set; }
    public string SheetIdentifier { get; set; }
}
