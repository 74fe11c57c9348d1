namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A phase of the model.
    /// </summary>
    public class PhaseViewModel : ElementViewModel
    {
        public PhaseViewModel(int elementId, string name, string uniqueId)
            : base("", elementId, uniqueId, name, false, null)
        {
        }
    }
}
