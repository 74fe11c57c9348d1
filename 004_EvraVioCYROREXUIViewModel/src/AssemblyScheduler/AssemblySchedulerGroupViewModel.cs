/*
 * Builds the editable list of per-category assembly schedules for one group, either from a saved
 * schedule set or from the currently selected assemblies. Both constructors first resolve
 * categories against the shared catalogs in RevitStateViewModel.Instance (categories, view
 * templates, view family types), then create one AssemblyScheduleViewModel per resolved category.
 * AvailableCategories limits which category a new schedule may use, and UpdateAvailableCategories
 * rebuilds it from a new selection and drops schedules whose category is gone. Categories missing
 * from the Revit state are logged and skipped instead of failing.
 */
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings;

namespace EvraVio.CYROREX.UI.ViewModel.AssemblyScheduler
{
    public class AssemblySchedulerGroupViewModel : BaseViewModel
    {
        private CYROREXAssemblyScheduleSet _assemblyScheduleSet;

        public ObservableCollection<AssemblyScheduleViewModel> AssemblySchedules { get; set; } = new ObservableCollection<AssemblyScheduleViewModel>();

        public List<CategoryViewModel> AvailableCategories { get; set; } = new List<CategoryViewModel>();
        
        public AssemblySchedulerGroupViewModel(CYROREXAssemblyScheduleSet assemblyScheduleSet)
        {
            _assemblyScheduleSet = assemblyScheduleSet;
            AvailableCategories = BuildAvailableCategories(assemblyScheduleSet);
            
            AssemblySchedules = CreateAssemblySchedulesBasedOnCYROREXAssemblyScheduleSet();
        }

        public AssemblySchedulerGroupViewModel(IList<ElementViewModel> selectedElementViewModels)
        {
            AvailableCategories = BuildAvailableCategories(selectedElementViewModels);

            AssemblySchedules = CreateDefaultAssemblySchedules();
        }

        /// <summary>
        /// Collects the distinct categories of all selected assemblies in first-seen order, so
        /// assemblies with categories [A, B] and [B, C] give [A, B, C]. A null list returns an
        /// empty list, and a null element or null AssemblyCategories counts as having no
        /// categories.
        /// </summary>
        public List<CategoryViewModel> BuildAvailableCategories(IList<ElementViewModel> assembliesSelected)
        {
            var availableCategories = new List<CategoryViewModel>();

            if(assembliesSelected == null) return availableCategories;

            foreach (var assembly in assembliesSelected)
            {
                var assemblyCategories = assembly?.AssemblyCategories ?? new List<int>();

                foreach (var categoryId in assemblyCategories)
                {
                    var category = RevitStateViewModel.Instance.Categories.FirstOrDefault(x => x.ElementId.Equals(categoryId)); 

                    if (category == null)
                    {
                        DebugLogger.Log("Category assembly not found");
                        continue;
                    }

                    // FirstOrDefault returns the first match from the same shared list, so a
                    // repeated id yields the same instance and Contains catches the duplicate.
                    if (availableCategories.Contains(category)) continue;

                    availableCategories.Add(category);
                }
            }

            return availableCategories;
        }

        /// <summary>
        /// Same rule for a saved set: one entry per distinct resolvable category, so two saved
        /// schedules on the same category give one entry.
        /// </summary>
        public List<CategoryViewModel> BuildAvailableCategories(CYROREXAssemblyScheduleSet assemblyScheduleSet)
        {
            var availableCategories = new List<CategoryViewModel>();

            foreach (var schedule in assemblyScheduleSet.CYROREXAssemblySchedules)
            {
                var category = RevitStateViewModel.Instance.Categories.FirstOrDefault(x => x.ElementId.Equals(schedule.CategoryId));
                if (category == null)
                {
                    DebugLogger.Log("Category assembly not found");
                    continue;
                }

                if (availableCategories.Contains(category)) continue;

                availableCategories.Add(category);
            }

            return availableCategories;
        }
        

        public void AddAssemblySchedule()
        {
            // Return if there are no available categories
            if (!AvailableCategories.Any())
            {
                DebugLogger.Log("No available categories for schedule creation");
                return;
            }
            
            // Get the first available category
            var firstCategory = AvailableCategories.FirstOrDefault().ElementId;
            // The category is looked up again in the Revit state by its id; if it is missing, no
            // schedule is added.
            var categoryFirst = RevitStateViewModel.Instance.Categories.FirstOrDefault(x => x.ElementId.Equals(firstCategory));
            
            if (categoryFirst == null)
            {
                DebugLogger.Log("Category not found for schedule set entry");
                return;
            }

            // New schedules get a default naming scheme with the fixed user unit "Schedule", not
            // the category name used by CreateDefaultAssemblySchedules.
            var namingScheme = NamingSchemeUtil.CreateDefaultNamingSchemeSetting(TaskObject.Schedule);
            namingScheme.AddUserUnit("Schedule");
            
            var defaultViewTemplate = RevitStateViewModel.Instance.ViewTemplates.FirstOrDefault(x => x.IsScheduleViewTemplate);
            // Picks the first view family type whose name starts with the schedule family name for
            // the current Revit language followed by a colon; either default may be null.
            var defaultViewFamilyType = RevitStateViewModel.Instance.ViewFamilyTypes
                .FirstOrDefault(x => x.ElementName.StartsWith(ViewType.Schedule.ViewTypeToRevitViewFamilyName(CYROREXState.Instance.RevitLanguage) + ":"));

            AssemblySchedules.Add(new AssemblyScheduleViewModel(categoryFirst.ElementId)
            {
                SelectedCategory = categoryFirst,
                NamingScheme = new NamingSchemeViewModel(namingScheme),
                ViewTemplateSelected = defaultViewTemplate,
                ViewFamilyTypeSelected = defaultViewFamilyType,
            });
        }

        public void RemoveAssemblySchedule(AssemblyScheduleViewModel schedule)
        {
            // Remove does nothing if the schedule is not in the collection.
            AssemblySchedules.Remove(schedule);
        }
        
        /// <summary>
        /// Updates the available categories based on assemblies selected and removes assembly schedules with categories that are no longer available
        /// </summary>
        /// <param name="selectedElementViewModels"></param>
        /// <returns>Number of assembly schedules removed</returns>
        public int UpdateAvailableCategories(IList<ElementViewModel> selectedElementViewModels)
        {
            var updatedCategories = BuildAvailableCategories(selectedElementViewModels);
            
            // Matches on ElementId against each schedule's CategoryId; ToList takes a snapshot so
            // the removal loop does not modify the collection it is enumerating. With schedules
            // for A, B and C and a new selection giving A and C, B is removed and 1 is returned.
            var schedulesToRemove = AssemblySchedules
                .Where(s => !updatedCategories.Any(c => c.ElementId == s.CategoryId))
                .ToList();
            
            foreach (var schedule in schedulesToRemove)
            {
                AssemblySchedules.Remove(schedule);
            }
            
            // Assigned only after the removals, so both steps use the same updated list.
            AvailableCategories = updatedCategories;
            return schedulesToRemove.Count;
        }
        
        /// <summary>
        /// Recreates schedules from the saved set in saved order, skipping entries whose category
        /// cannot be resolved, so the result can be shorter than the set.
        /// </summary>
        private ObservableCollection<AssemblyScheduleViewModel> CreateAssemblySchedulesBasedOnCYROREXAssemblyScheduleSet()
        {
            var assemblySchedules = new ObservableCollection<AssemblyScheduleViewModel>();
            
            foreach (var cyrorexSchedule in _assemblyScheduleSet.CYROREXAssemblySchedules)
            {
                var category = RevitStateViewModel.Instance.Categories.FirstOrDefault(x => x.ElementId.Equals(cyrorexSchedule.CategoryId));
                if (category == null)
                {
                    DebugLogger.Log("Category not found for schedule set entry");
                    continue;
                }

                // Resolve naming scheme
                var namingScheme = cyrorexSchedule.ViewNaming ?? NamingSchemeUtil.CreateDefaultNamingSchemeSetting(TaskObject.Schedule);

                // Resolve view template
                var viewTemplate = RevitStateViewModel.Instance.ViewTemplates
                    .FirstOrDefault(x => x.IsScheduleViewTemplate && x.ElementName == cyrorexSchedule.ViewTemplate);
                // The saved template is matched by name among schedule templates only; the
                // fallback may still leave it null if no schedule template exists.
                if (viewTemplate == null)
                {
                    // Fallback to any schedule template
                    viewTemplate = RevitStateViewModel.Instance.ViewTemplates
                        .FirstOrDefault(x => x.IsScheduleViewTemplate);
                }

                // Resolve view family type
                var viewFamilyType = RevitStateViewModel.Instance.ViewFamilyTypes
                    .FirstOrDefault(x => x.UniqueId == cyrorexSchedule.ViewFamilyType);
                // The saved view family type is matched by UniqueId, with the same localized
                // schedule-name prefix fallback as AddAssemblySchedule.
                if (viewFamilyType == null)
                {
                    // Fallback to any schedule view type
                    viewFamilyType = RevitStateViewModel.Instance.ViewFamilyTypes
                        .FirstOrDefault(x => x.ElementName.StartsWith(ViewType.Schedule.ViewTypeToRevitViewFamilyName(CYROREXState.Instance.RevitLanguage) + ":"));
                }
                
                var schedule = new AssemblyScheduleViewModel(category.ElementId)
                {
                    SelectedCategory = category,
                    NamingScheme = new NamingSchemeViewModel(namingScheme),
                    ViewTemplateSelected = viewTemplate,
                    ViewFamilyTypeSelected = viewFamilyType
                };

                assemblySchedules.Add(schedule);
            }
            
            return assemblySchedules;
        }
        
        /// <summary>
        /// Creates one schedule per available category, in list order, each with a user unit of the
        /// category name plus " Schedule", for example "Walls Schedule" for a category named
        /// "Walls".
        /// </summary>
        private ObservableCollection<AssemblyScheduleViewModel> CreateDefaultAssemblySchedules()
        {
            var assemblySchedules = new ObservableCollection<AssemblyScheduleViewModel>();
            foreach (var category in AvailableCategories)
            {
                var namingScheme = NamingSchemeUtil.CreateDefaultNamingSchemeSetting(TaskObject.Schedule);
                namingScheme.AddUserUnit(category.Name + " Schedule");
                
                // Every default schedule gets the same first schedule view template and view
                // family type, which may be null.
                var defaultViewTemplate = RevitStateViewModel.Instance.ViewTemplates.Where(x => x.IsScheduleViewTemplate).FirstOrDefault();
                var defaultViewFamilyType = RevitStateViewModel.Instance.ViewFamilyTypes
                    .FirstOrDefault(x => x.ElementName.StartsWith(ViewType.Schedule.ViewTypeToRevitViewFamilyName(CYROREXState.Instance.RevitLanguage) + ":"));

                var schedule = new AssemblyScheduleViewModel(category.ElementId)
                {
                    SelectedCategory = category,
                    NamingScheme = new NamingSchemeViewModel(namingScheme),
                    ViewTemplateSelected = defaultViewTemplate ?? null,
                    ViewFamilyTypeSelected = defaultViewFamilyType ?? null
                };

                assemblySchedules.Add(schedule);
            }
            
            return assemblySchedules;
        }
    }

    /// <summary>
    /// Holds the choices for one schedule in the group: its category, naming scheme, view template
    /// and view family type, plus the expanded state of its panel.
    /// </summary>
    public class AssemblyScheduleViewModel : BaseViewModel
    {
        public NamingSchemeViewModel NamingScheme { get; set; }

        public ElementViewModel ViewTemplateSelected { get; set; }
        public ElementViewModel ViewFamilyTypeSelected { get; set; }

        /// <summary>
        /// Set once by the constructor; UpdateAvailableCategories compares it with category
        /// ElementIds to decide which schedules to drop, while SelectedCategory is assigned
        /// separately by the creating code.
        /// </summary>
        public int CategoryId { get; set; }
        
        public CategoryViewModel? SelectedCategory { get; set; }
        
        public bool IsExpanded { get; set; }

        public AssemblyScheduleViewModel(int categoryId)
        {
            CategoryId = categoryId;
        }
    }
}
