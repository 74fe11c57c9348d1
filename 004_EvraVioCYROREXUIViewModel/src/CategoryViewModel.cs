using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.UI.ViewModel
{
    /// <summary>
    /// Viewmodel for displaying categories in Revit
    /// </summary>
    public class CategoryViewModel : ElementViewModel
    {
        /// <summary>
        /// Create new instance of <seealso cref="CategoryViewModel"/>
        /// </summary>
        /// <param name="name">Name of Category</param>
        /// <param name="elementId">ElementId of Category</param>
        public CategoryViewModel(string name, int elementId) : base("", elementId, null, name, false, null)
        {
            // Category id -2000011 is shown under the combined localized wall and curtain wall
            // label; any other id keeps the given name.
            Name = elementId.Equals(-2000011) ? LanguageConverter.WallString() + " / " + LanguageConverter.CurtainWallString() : name;
        }

        /// <summary>
        /// Name of Category
        /// </summary>
        public string Name { get; set; }
    }
}
