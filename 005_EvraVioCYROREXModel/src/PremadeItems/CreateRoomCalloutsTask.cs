/*
 * Builds a ready-made task that creates views from selected rooms and turns its first view setting
 * into a callout. The constructor fills in the base task's name, description and icon. It then
 * builds a ViewCreationSettings through a chain of per-view-type calls, edits the first entry, and
 * only after that stores the object in Settings. The crop offsets read the unit held in
 * CYROREXState.Instance, so that state must exist whenever this task is constructed.
 */
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Task;
using System;
using System.Linq;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    /// <summary>
    /// A precreated CYROREXTask that allows user to create room callouts.
    /// </summary>
    public class CreateRoomCalloutsTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to create room callouts via the <see cref="ICommandSettings"/> <see cref="ViewCreationSettings"/> for view creation.
        /// </summary>
        public CreateRoomCalloutsTask() : base(ItemAction.Create, TaskObject.View, TaskObject.Room)
        {
            Name = LanguageConverterTaskBundleNames.CreateRoomCallouts();
            Description = $"Create enlarged plans. The number of views and the view naming " +
                           "scheme will be based on the rooms selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views and the naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewSettings = new ViewCreationSettings();
            // Each call adds one view kind for rooms to the same object, and only the floor-plan
            // call passes true.
            viewSettings.CreateFloorPlanViewSetting(TaskObject.Room, true)
                        .CreateCeilingPlanViewSetting(TaskObject.Room, false)
                        .CreateElevationViewSetting(TaskObject.Room, false)
                        .Create3DViewSetting(TaskObject.Room, false)
                        .CreateRoomScheduleSetting(TaskObject.Room, false);

            // The null check covers an empty AllViewCreationSettings: the callout edits are then
            // skipped and the plain settings built above are kept.
            var calloutCreationSetting = viewSettings.AllViewCreationSettings.FirstOrDefault();
            if (calloutCreationSetting != null)
            {
                calloutCreationSetting.CreationModeSelected = ViewCreationMode.Callout;
                calloutCreationSetting.ViewCropOffset = -1;
                // Each side stores the value 1 converted by UnitUtil for the current
                // RevitCYROREXUnit, so the saved number depends on the project's units; keep all
                // four lines alike.
                calloutCreationSetting.ViewCropOffsetNorth = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 1);
                calloutCreationSetting.ViewCropOffsetWest = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 1);
                calloutCreationSetting.ViewCropOffsetEast = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 1);
                calloutCreationSetting.ViewCropOffsetSouth = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 1);
            }

            Settings = viewSettings;
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
