using System.Collections.Generic;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// The elements of one category that a model change added or modified.
    /// </summary>
    public class StateChangeByCategory
    {
        public StateChangeByCategory(int categoryId)
        {
            CategoryId = categoryId;
        }

        public int CategoryId { get; }

        public List<ElementViewModel> AddedElements { get; set; }

        public List<ElementViewModel> ModifiedElements { get; set; }
    }
}
