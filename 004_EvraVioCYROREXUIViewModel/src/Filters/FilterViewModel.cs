using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.Revit;

namespace EvraVio.CYROREX.UI.ViewModel.Filters
{
    /// <summary>
    /// One filter rule: a parameter, how its value is compared and the value the user typed.
    /// </summary>
    public class FilterViewModel : FilterItemViewModel
    {
        public FilterViewModel(int category, ParameterViewModel parameter, FilterEvaluator evaluator, string userInput)
        {
            Category = category;
            CurrentParameter = parameter;
            CurrentFilterEval = evaluator;
            CurrentUserInput = userInput;
        }

        public ParameterViewModel CurrentParameter { get; set; }

        public FilterEvaluator CurrentFilterEval { get; set; }

        public string CurrentUserInput { get; set; }
    }
}
