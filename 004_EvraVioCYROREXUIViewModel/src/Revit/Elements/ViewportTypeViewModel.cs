namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A viewport type, shown by its type name.
    /// </summary>
    public class ViewportTypeViewModel : ElementViewModel
    {
        public ViewportTypeViewModel(int elementId, string name, string uniqueId, string familyName)
            : base("", elementId, uniqueId, name, false, null)
        {
            FamilyName = familyName;
        }

        public string FamilyName { get; }
    }
}
