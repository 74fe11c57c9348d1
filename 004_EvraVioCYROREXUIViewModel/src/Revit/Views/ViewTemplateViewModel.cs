using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Views
{
    /// <summary>
    /// A view template with the name of the view type it applies to.
    /// </summary>
    public class ViewTemplateViewModel : ElementViewModel
    {
        public ViewTemplateViewModel(string name, int elementId, string uniqueId, string viewType, bool isScheduleViewTemplate)
            : base("", elementId, uniqueId, name, false, null)
        {
            ViewType = viewType;
            IsScheduleViewTemplate = isScheduleViewTemplate;
        }

        public string ViewType { get; }
    }
}
