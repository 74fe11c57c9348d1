/*
 * Holds UI-wide Revit state: the project name, the Revit version string, and observable
 * collections of categories, elements, models and per-category parameters, all reached through the
 * static Instance. The constructor is private, so the only instance made here is the one created
 * by the static field, although Instance has a public setter and can be replaced.
 * UpdateCYROREXItemList rebuilds the item inventory from a bundle and task list. Two static
 * helpers map a category integer to its supported name and test whether the stored version string
 * is below 2022.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.UI.ViewModel.Revit;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.UI.ViewModel.State
{
    public sealed class RevitStateViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Created once at type initialization and used only as the initial value of Instance.
        /// </summary>
        private static RevitStateViewModel instance = new RevitStateViewModel();
        /// <summary>
        /// IsRevitVersionLessThan2022 reads RevitVersion through this property, so assigning a
        /// different object here changes what that check sees.
        /// </summary>
        public static RevitStateViewModel Instance { get; set; } = instance;
        public string CurrentProjectName { get; set; } = "";
        public string RevitVersion { get; set; } = "";
        public ObservableCollection<CategoryViewModel> Categories { get; } = new ObservableCollection<CategoryViewModel>();
        public ObservableCollection<CategoryViewModel> SupportedCategories { get; set; } = new ObservableCollection<CategoryViewModel>();
        public ObservableCollection<TagCategoryViewModel> TagCategories { get; set; } = new ObservableCollection<TagCategoryViewModel>();
        public ObservableCollection<ElementViewModel> Levels { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> ScopeBoxes { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> Rooms { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> DimensionTypes { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> SpotElevationTypes { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> SpotCoordinateTypes { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> Views { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> ViewTemplates { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> ViewFamilyTypes { get; set; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> Schedules { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> Legends { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> Sheets { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> Assemblies { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> TitleBlocks { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> Phases { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<ElementViewModel> ViewportTypes { get; } = new ObservableCollection<ElementViewModel>();
        public ObservableCollection<RevitModelViewModel> RevitModelsInDocument { get; } = new ObservableCollection<RevitModelViewModel>();
        /// <summary>
        /// Each entry pairs a category integer with its parameter list; nothing here stops two
        /// entries from having the same category integer.
        /// </summary>
        public ObservableCollection<(int, List<ParameterViewModel>)> CategoryAndParameters { get; set; } = new ObservableCollection<(int, List<ParameterViewModel>)>();
        #endregion
        #region Functions

        private RevitStateViewModel()
        {

        }

        /// <summary>
        /// The inventory is cleared first, then bundles are added before tasks. Each add has its
        /// own try block, so an item that throws is skipped silently and the remaining items still
        /// load.
        /// </summary>
        public void UpdateCYROREXItemList(CYROREXItemList cyrorexItemList)
        {
            // Without this clear, calling the method again would add the new items on top of the
            // previous ones.
            ItemInventoryControlViewModel.Instance.ClearItems();

            foreach (CYROREXBundle cyrorexBundle in cyrorexItemList.Bundles)
            {
                try
                {
                    ItemInventoryControlViewModel.Instance.AddCYROREXBundle(cyrorexBundle, addToList: true);
                }
                catch (Exception)
                {

                }
            }

            foreach (CYROREXTask cyrorexTask in cyrorexItemList.Tasks)
            {
                try
                {
                    ItemInventoryControlViewModel.Instance.AddCYROREXTask(cyrorexTask);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Searches the (name, integer) pairs for the first one whose integer matches. When nothing
        /// matches, FirstOrDefault returns the default tuple (null, 0), which the check below turns
        /// into an empty string.
        /// </summary>
        public static string GetNameFromIntCategory(int categoryInt)
        {
            (string, int) supportedCategory = CYROREXDimensions.SupportedCategoriesIntegers.FirstOrDefault(c => c.Item2 == categoryInt);

            return (supportedCategory == default((string, int))) ? "" : supportedCategory.Item1;
        }

        public static bool IsRevitVersionLessThan2022()
        {

            // Gives false when the version is null, empty or not a whole number. For example,
            // "2021" gives true, while "2022" and "R2021" give false.
            return (!string.IsNullOrEmpty(Instance.RevitVersion) && int.TryParse(Instance.RevitVersion, out int version) && version < 2022);
        }
        #endregion
    }
}
