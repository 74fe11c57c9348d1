namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// One filter of a schedule: the field it filters, its evaluator and value.
    /// </summary>
    public class ScheduleFilterViewModel
    {
        public string ParameterFilterSelectedName { get; set; }

        public ParameterViewModel ParameterSelected { get; set; }

        public string Evaluator { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// True when the value is taken from each room instead of the value typed here.
        /// </summary>
        public bool RoomValuesChecked { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsValueTextBoxEnabled { get; set; }
    }
}
