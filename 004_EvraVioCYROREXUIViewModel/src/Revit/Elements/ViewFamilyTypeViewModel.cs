namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A view family type with the name of the view family it creates (e.g. FloorPlan).
    /// </summary>
    public class ViewFamilyTypeViewModel : ElementViewModel
    {
        public ViewFamilyTypeViewModel(int elementId, string name, string uniqueId, string viewFamily)
            : base("", elementId, uniqueId, name, false, null)
        {
            ViewFamily = viewFamily;
        }

        public string ViewFamily { get; }
    }
}
