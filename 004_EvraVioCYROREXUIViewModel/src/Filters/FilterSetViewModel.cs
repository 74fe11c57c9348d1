using System;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.NamingSettings.Helper;
using EvraVio.CYROREX.UI.ViewModel.Revit;

namespace EvraVio.CYROREX.UI.ViewModel.Filters
{
    /// <summary>
    /// The filters of an element selection on one category, combined with AND (TrueForAll) or OR.
    /// </summary>
    public class FilterSetViewModel : FilterItemViewModel
    {
        /// <param name="category">Category id whose parameters the filters use</param>
        /// <param name="shouldGenerateUniqueId">Give the set a new unique id (otherwise it is empty)</param>
        public FilterSetViewModel(int category, bool shouldGenerateUniqueId)
        {
            Category = category;
            UniqueId = shouldGenerateUniqueId ? Guid.NewGuid().ToString() : string.Empty;
            SelectableParametersForFiltering = new ObservableCollection<ParameterViewModel>(
                ParameterHelper.GetParametersFromCategory(category).OrderBy(p => p.ParameterName));
        }

        public string UniqueId { get; }

        public bool TrueForAll { get; set; } = true;

        public ObservableCollection<FilterItemViewModel> FilterOrFilterSets { get; } = new ObservableCollection<FilterItemViewModel>();

        public ObservableCollection<ParameterViewModel> SelectableParametersForFiltering { get; set; }

        /// <summary>
        /// Adds a filter whose parameter is looked up by name among the selectable parameters; a
        /// name the category does not offer leaves the filter without a parameter.
        /// </summary>
        public void AddFilter(int categoryId, string parameterName, FilterEvaluator evaluator, string input)
        {
            var parameter = SelectableParametersForFiltering?.FirstOrDefault(p => p.ParameterName == parameterName);
            FilterOrFilterSets.Add(new FilterViewModel(categoryId, parameter, evaluator, input));
        }

        /// <summary>
        /// Reloads the parameters of the category and points each filter at the reloaded parameter
        /// with the same id.
        /// </summary>
        public void RefreshSelectableParameters()
        {
            SelectableParametersForFiltering = new ObservableCollection<ParameterViewModel>(
                ParameterHelper.GetParametersFromCategory(Category).OrderBy(p => p.ParameterName));

            foreach (var filter in FilterOrFilterSets.OfType<FilterViewModel>())
            {
                if (filter.CurrentParameter != null)
                {
                    filter.CurrentParameter = SelectableParametersForFiltering.FirstOrDefault(p => p.Equals(filter.CurrentParameter)) ?? filter.CurrentParameter;
                }
            }

            foreach (var filterSet in FilterOrFilterSets.OfType<FilterSetViewModel>())
            {
                filterSet.RefreshSelectableParameters();
            }
        }
    }
}
