/*
 * Represents a family type by its family and type names, with an empty document name and a
 * combined display name passed to the base.
 */
namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// A family type, shown as "Family: Type".
    /// </summary>
    public class ElementTypeViewModel : ElementViewModel
    {
        /// <summary>
        /// E.g. family Door, type 900 shows as "Door: 900".
        /// </summary>
        public ElementTypeViewModel(string familyName, string typeName, int elementId, string uniqueId)
            : base("", elementId, uniqueId, familyName + ": " + typeName, false, null)
        {
            FamilyName = familyName;
            TypeName = typeName;
        }

        public string FamilyName { get; }

        public string TypeName { get; }
    }
}
