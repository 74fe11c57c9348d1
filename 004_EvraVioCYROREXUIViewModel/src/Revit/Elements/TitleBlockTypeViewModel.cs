namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A title block type, shown as "Family: Type".
    /// </summary>
    public class TitleBlockTypeViewModel : ElementTypeViewModel
    {
        private TitleBlockTypeViewModel(string familyName, string typeName, int elementId, string uniqueId)
            : base(familyName, typeName, elementId, uniqueId)
        {
        }

        /// <summary>
        /// Returns null when the type has no unique id, so such types are left out of the lists.
        /// </summary>
        public static TitleBlockTypeViewModel CreateTitleBlockTypeViewModel(int elementId, string familyName, string typeName, string uniqueId)
        {
            if (string.IsNullOrEmpty(uniqueId))
            {
                return null;
            }

            return new TitleBlockTypeViewModel(familyName, typeName, elementId, uniqueId);
        }
    }
}
