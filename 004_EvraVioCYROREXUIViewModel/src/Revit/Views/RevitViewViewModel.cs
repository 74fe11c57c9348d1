/*
 * Treats a view as an element. The view name is passed to the base as the element name, exposed
 * again as ViewName, and used as the display text.
 */
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Views
{
    public class RevitViewViewModel : ElementViewModel
    {
        public RevitViewViewModel(string viewName, int elementId, string uniqueId) : base("", elementId, uniqueId, viewName, false, null)
        {

        }

        /// <summary>
        /// ViewName holds no state of its own; it always reflects the base ElementName.
        /// </summary>
        public string ViewName => ElementName;

        #region Methods
        public override string ToString()
        {
            return ViewName;
        }
        #endregion
    }
}
