using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.Filters;
using EvraVio.CYROREX.UI.ViewModel.NamingSettings.Helper;
using EvraVio.CYROREX.UI.ViewModel.Revit;

namespace EvraVio.CYROREX.UI.ViewModel.ParameterSetter
{
    /// <summary>
    /// Parameter values a task writes to the elements it creates: each set is a parameter of the
    /// category and the value to write. Only parameters that can be written are offered.
    /// </summary>
    public class ParameterSetterViewModel : BaseViewModel
    {
        public ParameterSetterViewModel(int category)
        {
            Category = category;
            SelectableParametersForFiltering = LoadWritableParameters(category);
        }

        public int Category { get; }

        public ObservableCollection<ParameterViewModel> SelectableParametersForFiltering { get; private set; }

        public ObservableCollection<FilterViewModel> ParameterSets { get; } = new ObservableCollection<FilterViewModel>();

        /// <summary>
        /// Adds a parameter and its value; the parameter is looked up by name among the offered
        /// parameters.
        /// </summary>
        public void AddParameterSet(int categoryId, string parameterName, string input)
        {
            var parameter = SelectableParametersForFiltering.FirstOrDefault(p => p.ParameterName == parameterName);
            ParameterSets.Add(new FilterViewModel(categoryId, parameter, FilterEvaluator.Equals, input));
        }

        /// <summary>
        /// Reloads the offered parameters and points each set at the reloaded parameter with the
        /// same id.
        /// </summary>
        public void RefreshSelectableParameters()
        {
            SelectableParametersForFiltering = LoadWritableParameters(Category);

            foreach (var parameterSet in ParameterSets.Where(s => s.CurrentParameter != null))
            {
                parameterSet.CurrentParameter = SelectableParametersForFiltering.FirstOrDefault(p => p.Equals(parameterSet.CurrentParameter)) ?? parameterSet.CurrentParameter;
            }
        }

        private static ObservableCollection<ParameterViewModel> LoadWritableParameters(int category)
        {
            return new ObservableCollection<ParameterViewModel>(
                ParameterHelper.GetParametersFromCategory(category)
                    .Where(p => !p.IsReadOnly)
                    .OrderBy(p => p.ParameterName));
        }
    }
}
