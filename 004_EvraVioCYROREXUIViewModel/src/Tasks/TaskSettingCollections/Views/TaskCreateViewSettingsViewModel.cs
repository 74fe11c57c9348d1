/*
 * Edits view creation settings as one row view model for each stored ViewCreationSetting, and
 * turns those rows back into a new ViewCreationSettings when the settings are collected. The
 * constructor calls EnsureAllViewCreationSettingsArePresent before wrapping the entries.
 * GetCommandSettings walks the rows in order. For each row it gathers the parameter-setter
 * filters, the room schedule filters (room tag rows only), the naming scheme and the assembly
 * schedule group into one ViewCreationSetting. It also converts the crop and marker offsets out of
 * display units with the project's unit setting.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.UI.ViewModel.AssemblyScheduler;
using EvraVio.CYROREX.UI.ViewModel.ParameterSetter;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.Revit.Views;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Views;

public class TaskCreateViewSettingsViewModel : BaseCommandSettingViewModel
{
    /// <summary>
    /// The collection is created once. Rows follow the order of AllViewCreationSettings, and
    /// GetCommandSettings saves them in this same order.
    /// </summary>
    public ObservableCollection<CreateViewUserSettingViewModel> ViewCreationSettings { get; } = new();

    /// <summary>
    /// Use this for loading existing user settings
    /// </summary>
    public TaskCreateViewSettingsViewModel(TaskObject taskObject, ViewCreationSettings settings)
    {
        // This runs before the rows are built, so any settings it adds get a row during this load.
        settings.EnsureAllViewCreationSettingsArePresent(settings, taskObject);

        // Each entry gets exactly one row, and every row receives the same taskObject.
        foreach (var x in settings.AllViewCreationSettings)
        {
            ViewCreationSettings.Add(new CreateViewUserSettingViewModel(taskObject, x));
        }
    }

    /// <summary>
    /// The loaded settings object is not touched here; a separate output is assembled from the
    /// rows' current state.
    /// </summary>
    protected override ISDWTaskSettings GetCommandSettings()
    {
        // This function takes all view types in the current list and builds a View Creation Settings object out of them
        var output = new ViewCreationSettings();
        foreach (var u in ViewCreationSettings)
        {
            // Before Adding, we'll need to get the current settings for the NamingschemeVM
            NamingSchemeViewModel namingSchemeVm = u.NamingScheme;
            // There is one filter for each parameter set row. A row with no current parameter
            // still produces a filter, with a null ParameterName. The set's Category is the fixed
            // value shown and does not depend on the filters' own CategoryId values.
            CYROREXFilterSet pSetter = new CYROREXFilterSet()
            {
                Filters =
                    u.ParameterSetterViewModel.ParameterSets.Select(f => new CYROREXFilter()
                    {
                        CategoryId = f.Category,
                        ParameterName = f.CurrentParameter?.ParameterName,
                        Input = f.CurrentUserInput
                    }).ToList(),
                Category = -2000279
            };

            // For every view type other than RoomTag, or when the row has no schedule filter set,
            // this list stays empty and is stored as an empty list rather than null.
            List<RoomScheduleFilter> rsfList = new List<RoomScheduleFilter>();
            if (u.ViewType.Equals(ViewType.RoomTag) && u.ScheduleFilterSetViewModel != null)
            {
                foreach (var s in u.ScheduleFilterSetViewModel.ExistingScheduleFilters)
                {
                    // The inner filter carries the room category and the selected parameter's
                    // name, which is null when no parameter is selected.
                    RoomScheduleFilter rsf = new RoomScheduleFilter(
                        s.ParameterFilterSelectedName,
                        s.Value,
                        s.RoomValuesChecked ? true : false,
                        new CYROREXFilter()
                        {
                            CategoryId = EnumToIntConverter.RoomCategoryEnum,
                            ParameterName = s.ParameterSelected?.ParameterName
                            // Input --> We should not need this, because it is the schedule filter
                        }
                    );

                    rsfList.Add(rsf);
                }
            }

            // An unselected family type, template or schedule is stored as null, while an
            // unselected parent view is stored as an empty string. A null assembly group also
            // gives a null AssemblyScheduleSet.
            var creationSetting = new ViewCreationSetting(u.ViewType)
            {
                MakeView = u.MakeView,
                ViewFamilyTypeId =  u.ViewFamilyTypeSelected == null ? null : u.ViewFamilyTypeSelected.UniqueId,
                ViewTemplate = u.ViewTemplateSelected != null ? u.ViewTemplateSelected.UniqueId : null,
                RoomElevationHeight = u.SelectedRoomElevationHeight,
                ElevationMarkerOption = u.SelectedElevationMarkerOption,
                // Always set the crop offset to -1 so that it is not used as a universal offset. 
                ViewCropOffset =
                    -1,
                ViewCropOffsetNorth =
                    UnitUtil.GetCorrectUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit,
                        u.ViewCropOffsetNorth),
                ViewCropOffsetEast =
                    UnitUtil.GetCorrectUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit,
                        u.ViewCropOffsetEast),
                ViewCropOffsetSouth =
                    UnitUtil.GetCorrectUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit,
                        u.ViewCropOffsetSouth),
                ViewCropOffsetWest =
                    UnitUtil.GetCorrectUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit,
                        u.ViewCropOffsetWest),
                ViewRotation = u.ViewRotation,
                ViewNaming = namingSchemeVm.GetScheme(),
                CreationModeSelected = u.CreationModeSelected,
                ParentViewIdSelected = u.ParentViewSelected == null ? "" : u.ParentViewSelected.UniqueId,
                DirectionSelected = u.ElevationDirectionSelected,
                RevitScheduleTemplateSelectedUniqueId =
                    u.RevitScheduleSelected == null ? null : u.RevitScheduleSelected.UniqueId,
                RevitScheduleTemplateSelectedName =
                    u.RevitScheduleSelected == null ? null : u.RevitScheduleSelected.ElementName,
                RoomScheduleFilters = rsfList,
                ParameterSetter = pSetter,
                IsOrientationEnabled = u.IsOrientationEnabled,
                SelectedViewOrientation = u.SelectedViewOrientation,
                ElevationMarkerOffset =
                    UnitUtil.GetCorrectUnitsBasedOnProjectUnits(Model.CYROREXState.Instance.RevitCYROREXUnit,
                        u.ElevationMarkerOffset),
                IsSortingOutputEnabled = u.IsSortingOutputEnabled,
                SelectedSortingParameterName = u.SelectedSortingParameter?.ParameterName,
                SelectedViewSortingOption = u.SelectedViewSortingOption,
                AvoidDuplicateViews = u.AvoidDuplicateViews ? true : false,
                AssemblyScheduleSet = u.AssemblyScheduleSettingGroup == null
                    ? null
                    : BuildAssemblyScheduleSet(u.AssemblyScheduleSettingGroup)
            };

            output.AddSetting(creationSetting);
        }

        return output;
    }

    /// <summary>
    /// Builds one CYROREXAssemblySchedule for each entry, in the group's order. An unselected
    /// template or family type becomes null, and each entry's NamingScheme is read without a null
    /// check.
    /// </summary>
    public CYROREXAssemblyScheduleSet BuildAssemblyScheduleSet(AssemblySchedulerGroupViewModel assemblyScheduleSettingGroup)
    {
        CYROREXAssemblyScheduleSet output = new CYROREXAssemblyScheduleSet();

        foreach (var e in assemblyScheduleSettingGroup.AssemblySchedules)
        {
            var vt = new CYROREXAssemblySchedule()
            {
               CategoryId = e.CategoryId,
               ViewTemplate = e.ViewTemplateSelected == null ? null : e.ViewTemplateSelected.UniqueId,
               ViewNaming =  e.NamingScheme.GetScheme(),
               ViewFamilyType =  e.ViewFamilyTypeSelected == null ? null : e.ViewFamilyTypeSelected.UniqueId,
            };
            
            output.CYROREXAssemblySchedules.Add(vt);
        }

        return output;
    }

    /// <summary>
    /// Returns the view's unique id, or an empty string for null, which is the same convention
    /// ParentViewIdSelected uses.
    /// </summary>
    public string GetParentViewId(RevitViewViewModel revitView)
    {
        string parentViewId = "";
        if (revitView != null)
        {
            parentViewId = revitView.UniqueId;
        }

        return parentViewId;
    }
}
