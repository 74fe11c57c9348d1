namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A dimension type, shown as "Family: Type".
    /// </summary>
    public class DimensionTypeViewModel : ElementTypeViewModel
    {
        public DimensionTypeViewModel(string familyName, string typeName, int elementId, string uniqueId)
            : base(familyName, typeName, elementId, uniqueId)
        {
        }
    }
}
