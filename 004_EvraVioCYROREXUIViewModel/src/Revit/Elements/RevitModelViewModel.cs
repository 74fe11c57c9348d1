using System.Collections.ObjectModel;

namespace EvraVio.CYROREX.UI.ViewModel.Revit.Elements
{
    /// <summary>
    /// The open model or a model linked into it. A loaded link carries its own levels, scope
    /// boxes and rooms.
    /// </summary>
    public class RevitModelViewModel : ElementViewModel
    {
        public RevitModelViewModel(string modelName, int elementId, string name, string uniqueId)
            : this(modelName, elementId, name, uniqueId, new ObservableCollection<ElementViewModel>(),
                new ObservableCollection<ElementViewModel>(), new ObservableCollection<ElementViewModel>())
        {
        }

        public RevitModelViewModel(string modelName, int elementId, string name, string uniqueId,
            ObservableCollection<ElementViewModel> levels, ObservableCollection<ElementViewModel> scopeBoxes,
            ObservableCollection<ElementViewModel> rooms)
            : base(modelName, elementId, uniqueId, name, false, null)
        {
            Levels = levels ?? new ObservableCollection<ElementViewModel>();
            ScopeBoxes = scopeBoxes ?? new ObservableCollection<ElementViewModel>();
            Rooms = rooms ?? new ObservableCollection<ElementViewModel>();
        }

        /// <summary>
        /// The open model has no link element, so its unique id is empty.
        /// </summary>
        public bool IsActiveDocument => string.IsNullOrEmpty(UniqueId);

        public ObservableCollection<ElementViewModel> Levels { get; }

        public ObservableCollection<ElementViewModel> ScopeBoxes { get; }

        public ObservableCollection<ElementViewModel> Rooms { get; }
    }
}
