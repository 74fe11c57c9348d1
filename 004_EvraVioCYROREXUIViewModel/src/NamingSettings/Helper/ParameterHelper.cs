using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.UI.ViewModel.Revit;
using EvraVio.CYROREX.UI.ViewModel.State;

namespace EvraVio.CYROREX.UI.ViewModel.NamingSettings.Helper
{
    /// <summary>
    /// Reads the parameters of a category from the state of the open model.
    /// </summary>
    public static class ParameterHelper
    {
        /// <summary>
        /// The parameters the open model gives for the category; empty when it gives none.
        /// </summary>
        public static IEnumerable<ParameterViewModel> GetParametersFromCategory(int categoryId)
        {
            var entry = RevitStateViewModel.Instance.CategoryAndParameters.FirstOrDefault(c => c.Item1 == categoryId);

            return entry.Item2 ?? Enumerable.Empty<ParameterViewModel>();
        }
    }
}
