/*
 * Builds the editable form of one stored ViewCreationSetting for a given task object. The
 * constructor copies plain values, converts stored lengths to display units using the project unit
 * from CYROREXState, and resolves stored unique ids against the collections in
 * RevitStateViewModel.Instance (views, view family types, templates, schedules), using a fallback
 * when the id is absent. It then fills value lists and applies values that only some task objects
 * use. Private helpers choose a default view family type by its localized family-name prefix and
 * work out which creation modes a task object and view type offer.
 */
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.UI.ViewModel.AssemblyScheduler;
using EvraVio.CYROREX.UI.ViewModel.ParameterSetter;
using EvraVio.CYROREX.UI.ViewModel.Revit;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Views
{
    public class CreateViewUserSettingViewModel
    {
        /// <summary>
        /// Set by the constructor from the views whose name begins with the localized family name
        /// of ViewType; null when no view matches.
        /// </summary>
        public ElementViewModel ParentViewSelected;
        public bool AvoidDuplicateViews { get; set; } = true;
        public ViewType ViewType { get; set; }

        /// <summary>
        /// Always uses the English (USA) family name, whereas the view filtering in the constructor
        /// uses the Revit language from CYROREXState.
        /// </summary>
        public string ViewTypeName { get => ViewType.ViewTypeToRevitViewFamilyName(LanguageType.English_USA); }

        private bool _MakeView { get; set; }

        /// <summary>
        /// Setting MakeView also sets IsExpanded to the same value, so the assignment in the
        /// constructor initializes IsExpanded as well.
        /// </summary>
        public bool MakeView { get => _MakeView; set { IsExpanded = value; _MakeView = value; }  }

        public ElementViewModel ViewFamilyTypeSelected { get; set; }

        public ElementViewModel ViewTemplateSelected { get; set; }

        /// <summary>
        /// Uniform crop offset in display units; the four directional offsets below are what the
        /// constructor derives per side.
        /// </summary>
        public double ViewCropOffset { get; set; }

        public double ViewCropOffsetNorth { get; set; }
        public double ViewCropOffsetEast { get; set; }
        public double ViewCropOffsetSouth { get; set; }
        public double ViewCropOffsetWest { get; set; }

        public double ViewRotation { get; set; }

        public NamingSchemeViewModel NamingScheme { get; set; }

        private ElementViewModel _revitScheduleSelected { get; set; }

        public ElementViewModel RevitScheduleSelected { get; set; }

        public ScheduleFilterSetViewModel ScheduleFilterSetViewModel { get; set; }

        public bool IsExpanded { get; set; }

        public ParameterSetterViewModel ParameterSetterViewModel { get; set; }

        public IList<ViewCreationMode> CreationModes { get; set; }

        public ViewCreationMode CreationModeSelected { get; set; }

        public IList<ElevationDirection> ElevationDirections
        {
            get
            {
                // Rebuilt on every get from all declared ElevationDirection values.
                return Enum.GetValues(typeof(ElevationDirection)).OfType<ElevationDirection>().ToList();
            }
        }

        public ElevationDirection ElevationDirectionSelected { get; set; }
        public IList<RoomElevationHeight> RoomElevationHeights { get; set; }

        public RoomElevationHeight SelectedRoomElevationHeight { get; set; }
        public ElevationMarkerOption SelectedElevationMarkerOption { get; set; }
        public ViewOrientationEnum SelectedViewOrientation { get; set; }
        public bool IsSortingOutputEnabled { get; set; }
        public ParameterViewModel SelectedSortingParameter { get; set; }
        public ViewSortingOption SelectedViewSortingOption { get; set; }
        public double ElevationMarkerOffset { get; set; }

        public bool IsOrientationEnabled { get; set; }

        public AssemblySchedulerGroupViewModel AssemblyScheduleSettingGroup { get; set; }

        /// <summary>
        /// ViewType must be assigned before SelectDefaultViewFamilyType runs, because that helper
        /// and GetViewFamilyNamePrefix read it. NamingScheme must exist before the ElevationSection
        /// branch, which looks up the sorting parameter through it.
        /// </summary>
        public CreateViewUserSettingViewModel(TaskObject taskProjectElement, ViewCreationSetting setting)
        {
            ViewType = setting.ViewType;
            MakeView = setting.MakeView;

            ViewFamilyTypeSelected = SelectDefaultViewFamilyType(taskProjectElement, setting.ViewFamilyTypeId);
            ViewTemplateSelected = GetTemplateSelected(setting.ViewTemplate);
            ViewCropOffset = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ViewCropOffset);

            // A stored uniform offset of zero or more applies to all four sides and the per-side
            // values are ignored; only a negative uniform offset makes each side use its own
            // stored value. For example, uniform 2 gives four sides of converted 2, while uniform
            // -1 takes north, east, south and west from their own fields.
            if (setting.ViewCropOffset >= 0)
            {
                ViewCropOffsetNorth = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ViewCropOffset);
                ViewCropOffsetEast = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ViewCropOffset);
                ViewCropOffsetSouth = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ViewCropOffset);
                ViewCropOffsetWest = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ViewCropOffset);
            }
            else
            {
                ViewCropOffsetNorth = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ViewCropOffsetNorth);
                ViewCropOffsetEast = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ViewCropOffsetEast);
                ViewCropOffsetSouth = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ViewCropOffsetSouth);
                ViewCropOffsetWest = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ViewCropOffsetWest);
            }

            ViewRotation = setting.ViewRotation.Equals(null) ? 0 : setting.ViewRotation;

            // Candidate parent views are those whose name starts with the family name of ViewType
            // in the current Revit language.
            var _Views = RevitStateViewModel.Instance.Views.Where(x => x.ElementName.StartsWith(ViewType.ViewTypeToRevitViewFamilyName(Model.CYROREXState.Instance.RevitLanguage))).ToObservableCollection();

            // The stored parent id is matched by UniqueId; if it is not found, the first candidate
            // is used.
            ParentViewSelected = _Views.FirstOrDefault(e => e.UniqueId.Equals(setting.ParentViewIdSelected)) ?? _Views.FirstOrDefault();

            NamingScheme = new NamingSchemeViewModel(setting.ViewNaming);

            // The offered modes depend on the task object and view type; the selected mode is
            // restored directly from the setting.
            CreationModes = GetCreationModesByTaskObjectAndViewType(taskProjectElement, setting.ViewType, out var _viewCreationSelected);
            CreationModeSelected = setting.CreationModeSelected;

            ParameterSetterViewModel = new ParameterSetterViewModel(-2000279);

            // Skipped when ParameterSetter or its Filters is null or empty. A stored filter is
            // restored only if its parameter name appears among the selectable parameters; any
            // other filter is dropped without notice.
            if (setting.ParameterSetter?.Filters?.Any() == true)
            {
                foreach (var parameter in setting.ParameterSetter.Filters)
                {
                    if (ParameterSetterViewModel.SelectableParametersForFiltering.Any(x => x.ParameterName.Equals(parameter.ParameterName)))
                    {
                        ParameterSetterViewModel.AddParameterSet(parameter.CategoryId, parameter.ParameterName, parameter.Input);
                    }
                }
            }

            // Any exception during the schedule lookup is caught and ignored, which leaves
            // RevitScheduleSelected and ScheduleFilterSetViewModel unset.
            try
            {
                if (taskProjectElement.Equals(TaskObject.View))
                {
                    if ((setting as ViewCreationSetting).ViewType.Equals(ViewType.Schedule))
                    {
                        var _schedules = RevitStateViewModel.Instance.Schedules;
                        // The lookup runs three steps in order: an exact UniqueId match, then a
                        // case-insensitive substring match on the stored name when that name is
                        // not empty, then the first schedule. For example, a missing id with the
                        // stored name "door" picks the first schedule whose name contains "Door".
                        RevitScheduleSelected = _schedules.FirstOrDefault(x => x.UniqueId.Equals(setting.RevitScheduleTemplateSelectedUniqueId)) ??
                                               _schedules.FirstOrDefault(x => !string.IsNullOrEmpty(setting.RevitScheduleTemplateSelectedName) &&
                                               x.ElementName.Contains(setting.RevitScheduleTemplateSelectedName, StringComparison.OrdinalIgnoreCase)) ?? _schedules.FirstOrDefault();

                        _revitScheduleSelected = RevitScheduleSelected;
                        ScheduleFilterSetViewModel = new ScheduleFilterSetViewModel();
                    }
                }
            }
            catch (Exception)
            {
            }

            ElevationDirectionSelected = setting.DirectionSelected;
            SelectedRoomElevationHeight = setting.RoomElevationHeight;

            SelectedElevationMarkerOption = setting.ElevationMarkerOption;

            // Room elevations offer only two heights, TwoMeters before OneMeter; every other view
            // type offers all RoomElevationHeight values.
            if (ViewType == ViewType.RoomElevation)
            {
                RoomElevationHeights = new List<RoomElevationHeight> {
                    RoomElevationHeight.TwoMeters,
                    RoomElevationHeight.OneMeter
                };
            }
            else
            {
                RoomElevationHeights = Enum.GetValues(typeof(RoomElevationHeight)).OfType<RoomElevationHeight>().ToList();
            }

            if ((taskProjectElement == TaskObject.ElevationSection))
            {
                SelectedViewOrientation = setting.SelectedViewOrientation;
                // A stored offset of zero or less is replaced by 1 converted to display units; a
                // positive offset is converted as it is.
                ElevationMarkerOffset = setting.ElevationMarkerOffset <= 0 ? UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, 1) : UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit, setting.ElevationMarkerOffset);
                IsOrientationEnabled = setting.IsOrientationEnabled;

                IsSortingOutputEnabled = setting.IsSortingOutputEnabled;
                SelectedViewSortingOption = setting.SelectedViewSortingOption;
                // The sorting parameter is matched by name among the naming scheme's selectable
                // parameters. If there is no match, the first one is used, and the result is null
                // when that list is empty.
                SelectedSortingParameter = NamingScheme.SelectableParametersForNaming.FirstOrDefault(x => x.ParameterName.Equals(setting.SelectedSortingParameterName)) == null ? NamingScheme.SelectableParametersForNaming.FirstOrDefault() : NamingScheme.SelectableParametersForNaming.FirstOrDefault(x => x.ParameterName.Equals(setting.SelectedSortingParameterName));
            }

            // For every task object except AssemblyDrawings, AvoidDuplicateViews keeps its default
            // of true.
            if ((taskProjectElement == TaskObject.AssemblyDrawings))
            {
                AvoidDuplicateViews = setting.AvoidDuplicateViews;

                if (ViewType == ViewType.AssemblyScheduling)
                {
                    AssemblyScheduleSettingGroup = BuildAssemblyScheduleSettingGroup(setting.AssemblyScheduleSet);
                }
            }
        }

        private AssemblySchedulerGroupViewModel BuildAssemblyScheduleSettingGroup(CYROREXAssemblyScheduleSet cyroRexAssemblyScheduleSet)
        {
            // A null schedule set gives a null group rather than an empty one.
            return cyroRexAssemblyScheduleSet is null ? null : new AssemblySchedulerGroupViewModel(cyroRexAssemblyScheduleSet);
        }

        /// <summary>
        /// Returns the template whose UniqueId equals the stored id. Otherwise it returns the first
        /// template, so the result is null only when no templates exist.
        /// </summary>
        private ElementViewModel GetTemplateSelected(string uniqueID)
        {
            var _templates = RevitStateViewModel.Instance.ViewTemplates;
            return _templates.FirstOrDefault(x => x.UniqueId.Equals(uniqueID)) ?? _templates.FirstOrDefault();
        }

        /// <summary>
        /// A non-empty stored id that matches a family type wins. Otherwise the result is the first
        /// family type whose name begins with the prefix from GetViewFamilyNamePrefix followed by a
        /// colon, or null if none does.
        /// </summary>
        private ElementViewModel SelectDefaultViewFamilyType(TaskObject taskProjectElement, string viewFamilyTypeId)
        {
            var _famTypes = RevitStateViewModel.Instance.ViewFamilyTypes;

            if (!string.IsNullOrEmpty(viewFamilyTypeId))
            {
                var _famType = _famTypes.FirstOrDefault(f => f.UniqueId.Equals(viewFamilyTypeId));

                if(_famType != null)
                {
                    return _famType;
                }
            }

            var _viewFamilyNamePrefix = GetViewFamilyNamePrefix(taskProjectElement, Model.CYROREXState.Instance.RevitLanguage);

            if(taskProjectElement == TaskObject.View && ViewType == ViewType.ThreeD)
            {
                var _preferredFamType = _famTypes.Where(x => x.ElementName.StartsWith(_viewFamilyNamePrefix + ":")).ToList().FirstOrDefault();

                if (_preferredFamType != null)
                {
                    return _preferredFamType;
                }
            }

            return _famTypes.FirstOrDefault(x => x.ElementName.StartsWith(_viewFamilyNamePrefix + ":"));
        }

        /// <summary>
        /// For AssemblyDrawings, the view type is mapped to a related family: RoomElevation keeps
        /// its own name, the assembly plan, list and scheduling types use the Schedule name, 3D
        /// uses the 3D name, and every other type uses the Section name. All other task objects use
        /// the name of ViewType itself, localized to revitLanguage.
        /// </summary>
        private string GetViewFamilyNamePrefix(TaskObject taskProjectElement, LanguageType revitLanguage)
        {
            if(taskProjectElement == TaskObject.AssemblyDrawings)
            {
                if(ViewType == ViewType.RoomElevation)
                {
                    return ViewType.RoomElevation.ViewTypeToRevitViewFamilyName(revitLanguage);
                }

                if(ViewType == ViewType.AssemblyPlanView || ViewType == ViewType.AssemblyListView || ViewType == ViewType.AssemblyScheduling)
                {
                    return ViewType.Schedule.ViewTypeToRevitViewFamilyName(revitLanguage);
                }

                if(ViewType != ViewType.ThreeD)
                {
                    return ViewType.Section.ViewTypeToRevitViewFamilyName(revitLanguage);
                }

                return ViewType.ThreeD.ViewTypeToRevitViewFamilyName(revitLanguage);
            }
            return ViewType.ViewTypeToRevitViewFamilyName(revitLanguage);
        }

        /// <summary>
        /// The out parameter starts as NewView and changes only for plans and reflected ceiling
        /// plans under TaskObject.View, where it becomes DuplicateViewWithDetailingAsTemplate.
        /// </summary>
        private IList<ViewCreationMode> GetCreationModesByTaskObjectAndViewType(TaskObject obj, ViewType type, out ViewCreationMode viewCreationSelected)
        {
            IList<ViewCreationMode> _modes = new List<ViewCreationMode>();
            viewCreationSelected = ViewCreationMode.NewView;

            switch (obj)
            {
                case TaskObject.View:

                    // Plans and reflected ceiling plans can also be duplicated with their
                    // detailing used as a template; other view types can only be created new.
                    if (type == ViewType.Plan || type == ViewType.ReflectedCeilingPlan)
                    {
                        _modes.Add(ViewCreationMode.NewView);
                        _modes.Add(ViewCreationMode.DuplicateViewWithDetailingAsTemplate);
                        viewCreationSelected = ViewCreationMode.DuplicateViewWithDetailingAsTemplate;
                    }
                    else
                    {
                        _modes.Add(ViewCreationMode.NewView);
                        viewCreationSelected = ViewCreationMode.NewView;
                    }
                    break;

                // Reporting always offers both a new view and a plain duplicate, whatever the view
                // type.
                case TaskObject.Reporting:

                    _modes.Add(ViewCreationMode.NewView);
                    _modes.Add(ViewCreationMode.DuplicateView);
                    break;

                case TaskObject.Callout:

                    // Callouts in plans, reflected ceiling plans and exterior or interior
                    // elevations can also duplicate views; any other callout view type allows only
                    // a new view.
                    if(type== ViewType.Plan || type == ViewType.ReflectedCeilingPlan || type == ViewType.Elevation || type == ViewType.ElevationInterior)
                    {
                        _modes.Add(ViewCreationMode.NewView);
                        _modes.Add(ViewCreationMode.DuplicateView);
                    }
                    else
                    {
                        _modes.Add(ViewCreationMode.NewView);
                    }
                    
                    break;
                case TaskObject.ElevationSection:

                    _modes.Add(ViewCreationMode.NewView);
                    break;
            }
            // Task objects without a case, such as AssemblyDrawings, get an empty list.
            return _modes;
        }
    }
}
