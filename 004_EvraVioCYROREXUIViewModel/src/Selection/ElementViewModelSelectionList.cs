/*
 * Holds one selection row: a category, its filter set, candidate elements drawn from the shared
 * Revit state or from the chosen linked models, and the elements the user picked. Setting Category
 * runs UpdateSettingsOnCategoryChanged before the value is stored. Changing RevitModelsSelected
 * rebuilds the candidates and clears the picks. Every change to the picks or to the selection
 * option calls OnSelectionChanged. The constructor stores the callbacks before anything else
 * because these setters invoke them without a null check. SaveElementSelectionList flattens the
 * row into an ElementSelectionList for storage.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.UI.ViewModel.Filters;
using EvraVio.CYROREX.UI.ViewModel.NamingSettings.Helper;
using EvraVio.CYROREX.UI.ViewModel.Revit;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using System.Collections.ObjectModel;

namespace EvraVio.CYROREX.UI.ViewModel.Selection
{
    public class ElementViewModelSelectionList : BaseViewModelSelectionList
    {
        public string IndexOrderList { get; set; }

        public bool IsListVisible { get; set; }

        /// <summary>
        /// Starts as true, so a new row is disabled until a caller clears the flag.
        /// </summary>
        public bool IsListDisable { get; set; } = true;

        public bool AllowCategoryChange { get; }

        public bool ShowOnlySelected { get; set; }

        public Action<ElementViewModelSelectionList> OnDeleteClicked { get; set; }

        public Action OnSelectionChanged { get; set; }

        /// <summary>
        /// Updates all properties based on the new category selected
        /// </summary>
        public Action<CategoryViewModel, ElementViewModelSelectionList> UpdateSettingsOnCategoryChanged { get; set; }

        private CategoryViewModel _category { get; set; }

        public CategoryViewModel Category
        {
            get => _category;
            set
            {
                // A null assignment is ignored, so the previous category is kept. The callback
                // runs before the field is written, so inside the callback Category still returns
                // the old value.
                if (value == null)
                    return;
                UpdateSettingsOnCategoryChanged(value, this);
                _category = value;
            }
        }

        public bool SearchIsToggled { get; set; }

        public bool IsExpanded { get; set; } = true;

        public FilterSetViewModel FilterSet { get; set; }

        private ElementSelectionOption _elementSelectionOptionSelected { get; set; }

        public ElementSelectionOption ElementSelectionOptionSelected
        {
            get => _elementSelectionOptionSelected;
            set
            {
                // The callback fires on every assignment, even when the value is unchanged.
                _elementSelectionOptionSelected = value;
                OnSelectionChanged();
            }
        }

        /// <summary>
        /// This reads Category.Name, so it needs a category to be set; a row built with a null
        /// starting category has none.
        /// </summary>
        public string BundleOptionName => "Selection Bundle Option - " + Category.Name;

        public UniqueElementSelection UniqueElementSelectionSelected { get; set; }

        public int LinkedModelsSelectionCount { get; set; }

        /// <summary>
        /// The initializer writes the field directly, so no rebuild runs at construction. It reads
        /// the shared state as the object is created. If the document has no models, the set holds
        /// a single null entry.
        /// </summary>
        private IEnumerable<RevitModelViewModel> _revitModelsSelected { get; set; } = new HashSet<RevitModelViewModel>() { RevitStateViewModel.Instance.RevitModelsInDocument.FirstOrDefault() };

        public IEnumerable<RevitModelViewModel> RevitModelsSelected
        {
            get => _revitModelsSelected;
            set
            {
                // Null is ignored. Any other value replaces the models and rebuilds the
                // candidates, which also empties the picked elements.
                if (value == null)
                    return;
                _revitModelsSelected = value;
                UpdateFilteredElementsBasedOnRevitModelSelection();
            }
        }

        private List<ElementViewModel> _selectedFilteredElementViewModels = new();

        public IList<ElementViewModel> SelectedFilteredElementViewModels
        {
            get => _selectedFilteredElementViewModels;
            set
            {
                // A null value, or any value while IsInitialized is false, leaves the current
                // picks unchanged. Even then, the selection callback and the change notification
                // still fire. ToList stores a new list, so later changes to the caller's list do
                // not reach this row.
                if (value != null && IsInitialized)
                    _selectedFilteredElementViewModels = value.ToList();
                OnSelectionChanged();
                OnPropertyChanged(nameof(SelectedFilteredElementViewModels));
            }
        }

        public void AppendElement(ElementViewModel element)
        {
            // Elements already present by Equals are skipped with no callback. The add goes
            // straight into the backing list, so no property-changed notification is raised, only
            // OnSelectionChanged.
            if (SelectedFilteredElementViewModels.Contains(element))
                return;

            SelectedFilteredElementViewModels.Add(element);
            OnSelectionChanged();
        }

        public void RemoveElement(ElementViewModel element)
        {
            // Removing an element that is not present does nothing, but the callback still fires.
            _selectedFilteredElementViewModels.Remove(element);
            OnSelectionChanged();
        }

        public void ClearList()
        {
            _selectedFilteredElementViewModels.Clear();
            OnSelectionChanged();
        }

        public string SearchText { get; set; } = "";

        public ObservableCollection<ElementViewModel> FilteredElementViewModels { get; set; } = new();

        /// <summary>
        /// This flag gates the SelectedFilteredElementViewModels setter; while it is false,
        /// assignments are discarded.
        /// </summary>
        public bool IsInitialized { get; set; } = true;

        /// <summary>
        /// Offers every value of ElementSelectionOption, in declaration order.
        /// </summary>
        public List<ElementSelectionOption> ElementSelectionOptions { get; private set; } = Enum.GetValues(typeof(ElementSelectionOption)).OfType<ElementSelectionOption>().ToList();

        public string TextElementSearch { get; set; } = "";

        public ObservableCollection<string> ElementsSelectedManually { get; set; } = new();

        /// <summary>
        /// The callbacks are assigned first because the Category setter below calls
        /// UpdateSettingsOnCategoryChanged with this row. A null starting category returns early,
        /// which leaves Category and FilterSet null until they are set later.
        /// </summary>
        public ElementViewModelSelectionList(string taskOrderNumber, bool allowCategoryChange, bool isListVisible, CategoryViewModel startingCategory, Action<CategoryViewModel, ElementViewModelSelectionList> updateSettingsOnCategoryChanged, Action<ElementViewModelSelectionList> onDeleteClicked, Action onSelectionChanged, bool initializeElements = true)
        {
            IndexOrderList = taskOrderNumber;
            AllowCategoryChange = allowCategoryChange;
            IsListVisible = isListVisible;
            OnDeleteClicked = onDeleteClicked;
            OnSelectionChanged = onSelectionChanged;
            UpdateSettingsOnCategoryChanged = updateSettingsOnCategoryChanged;

            if (startingCategory == null)
                return;
            Category = startingCategory;
            // When initializeElements is false, only the filter set is created and the candidate
            // list stays empty.
            UpdateElementsForSelectionFromCategory(startingCategory, initializeElements);
        }

        #region Save

        /// <summary>
        /// This needs Category and FilterSet to be non-null. Only direct FilterViewModel entries
        /// become CYROREXFilter records; nested filter sets are dropped. The saved filter category
        /// is taken from the first entry, or -1 when the set is empty. Picked elements go through
        /// GetSelectedFilteredElements.
        /// </summary>
        public static ElementSelectionList SaveElementSelectionList(ElementViewModelSelectionList vmList)
        {
            return new ElementSelectionList
            {
                AllowCategoryChange = vmList.AllowCategoryChange,
                CategoryId = vmList.Category.ElementId,
                CategoryName = vmList.Category.Name,
                FilterSet = new()
                {
                    TrueForAll = vmList.FilterSet.TrueForAll,
                    Filters = vmList.FilterSet.FilterOrFilterSets.OfType<FilterViewModel>().Select(f => new CYROREXFilter
                    {
                        CategoryId = f.Category,
                        Evaluator = f.CurrentFilterEval,
                        ParameterName = f.CurrentParameter?.ParameterName,
                        Input = f.CurrentUserInput
                    }).ToList(),
                    Category = vmList.FilterSet.FilterOrFilterSets.FirstOrDefault() == null ? -1 : vmList.FilterSet.FilterOrFilterSets.FirstOrDefault().Category,
                },

                SelectedFilteredElements = GetSelectedFilteredElements(vmList.SelectedFilteredElementViewModels),
                IndexOrderList = vmList.IndexOrderList,
                ElementSelectionOptionSelected = vmList.ElementSelectionOptionSelected,
                UniqueElementSelectionSelected = vmList.UniqueElementSelectionSelected,
                RevitModelsSelected = vmList.RevitModelsSelected != null ? vmList.RevitModelsSelected.Select(x => x.UniqueId).ToList() : new(),
                ElementsSelectedManually = vmList.ElementsSelectedManually.ToList()
            };
        }

        public static List<string> GetSelectedFilteredElements(IList<ElementViewModel> selectedElementViewModels)
        {
            var selectedElements = new List<string>();

            foreach (var elementViewModel in selectedElementViewModels)
            {
                if (elementViewModel.ElementName.Contains("@") && !elementViewModel.ElementName.Contains("@copy@"))
                {
                    selectedElements.Add(elementViewModel.UniqueId + "@" + elementViewModel.DocumentName);
                }
                else
                {
                    selectedElements.Add(elementViewModel.UniqueId);
                }
            }

            return selectedElements;
        }

        #endregion Save

        /// <summary>
        /// A new filter set for the category is created even when initializeElements is false, so
        /// the old filters are always discarded. The candidates are then taken from the shared
        /// state for the seven listed categories; any other category gets an empty collection.
        /// </summary>
        public void UpdateElementsForSelectionFromCategory(CategoryViewModel category, bool initializeElements = true)
        {
            var catId = category.ElementId;
            FilterSet = new(catId, true);
            if (!initializeElements)
                return;

            ObservableCollection<ElementViewModel> filteredElements = new();
            if (catId == (int)CYROREXBuiltInCategory.OST_Levels)
                filteredElements = RevitStateViewModel.Instance.Levels;
            else if (catId == EnumToIntConverter.ScopeBoxCategoryEnum)
                filteredElements = RevitStateViewModel.Instance.ScopeBoxes;
            else if (catId == EnumToIntConverter.RoomCategoryEnum)
                filteredElements = RevitStateViewModel.Instance.Rooms;
            else if (catId == (int)CYROREXBuiltInCategory.OST_Views)
                filteredElements = RevitStateViewModel.Instance.Views;
            else if (catId == EnumToIntConverter.SheetCategoryEnum)
                filteredElements = RevitStateViewModel.Instance.Sheets;
            else if (catId == EnumToIntConverter.TitleBlockCategoryEnum)
                filteredElements = RevitStateViewModel.Instance.TitleBlocks;
            else if (catId == (int)CYROREXBuiltInCategory.OST_Assemblies)
                filteredElements = RevitStateViewModel.Instance.Assemblies;

            UpdateElementsForSelection(catId, filteredElements);
        }

        /// <summary>
        /// The shared state collection itself becomes the candidate list, not a copy. Existing
        /// filters are cleared, and the parameters offered for filtering are that category's
        /// parameters sorted by name.
        /// </summary>
        public void UpdateElementsForSelection(int catId, ObservableCollection<ElementViewModel> listToUpdateTo)
        {
            FilteredElementViewModels = listToUpdateTo;
            FilterSet.FilterOrFilterSets.Clear();

            FilterSet.Category = catId;
            FilterSet.SelectableParametersForFiltering = new ObservableCollection<ParameterViewModel>(ParameterHelper.GetParametersFromCategory(catId).OrderBy(e => e.ParameterName));
        }

        /// <summary>
        /// Merges candidates from every selected model in selection order, with no deduplication
        /// across models. Linked models supply only levels, scope boxes and rooms; other categories
        /// add nothing for them. This needs Category to be set.
        /// </summary>
        public void UpdateFilteredElementsBasedOnRevitModelSelection()
        {
            var outputFilteredElements = new List<ElementViewModel>();

            // Going through the setter clears the picks (when IsInitialized is true) and fires
            // OnSelectionChanged before the candidates change.
            SelectedFilteredElementViewModels = new List<ElementViewModel>(); // Call set

            foreach (var model in RevitModelsSelected)
            {
                var temp = new ObservableCollection<ElementViewModel>();

                // The active document reads from the shared state, while linked models read their
                // own collections.
                if (model.IsActiveDocument)
                {
                    if (Category.ElementId == (int)CYROREXBuiltInCategory.OST_Levels)
                        temp = RevitStateViewModel.Instance.Levels;
                    else if (Category.ElementId == EnumToIntConverter.ScopeBoxCategoryEnum)
                        temp = RevitStateViewModel.Instance.ScopeBoxes;
                    else if (Category.ElementId == EnumToIntConverter.RoomCategoryEnum)
                        temp = RevitStateViewModel.Instance.Rooms;
                    else if (Category.ElementId == (int)CYROREXBuiltInCategory.OST_Views)
                        temp = RevitStateViewModel.Instance.Views;
                    else if (Category.ElementId == EnumToIntConverter.SheetCategoryEnum)
                        temp = RevitStateViewModel.Instance.Sheets;
                    else if (Category.ElementId == EnumToIntConverter.TitleBlockCategoryEnum)
                        temp = RevitStateViewModel.Instance.TitleBlocks;
                    else if (Category.ElementId == (int)CYROREXBuiltInCategory.OST_Assemblies)
                        temp = RevitStateViewModel.Instance.Assemblies;

                    // AddRange copies items into the local list, so the shared state collections
                    // are never changed here.
                    outputFilteredElements.AddRange(temp);
                }
                else
                {
                    if (Category.ElementId == (int)CYROREXBuiltInCategory.OST_Levels)
                        temp = model.Levels;
                    else if (Category.ElementId == EnumToIntConverter.ScopeBoxCategoryEnum)
                        temp = model.ScopeBoxes;
                    else if (Category.ElementId == EnumToIntConverter.RoomCategoryEnum)
                        temp = model.Rooms;

                    outputFilteredElements.AddRange(temp);
                }
            }

            // A fresh collection replaces the candidates, unlike UpdateElementsForSelection, which
            // assigns a shared collection.
            FilteredElementViewModels = outputFilteredElements.ToObservableCollection();
        }
    }
}
