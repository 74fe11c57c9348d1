/*
 * Builds a ready-made task that creates views from selected rooms, preset for elevations. The
 * constructor sets the base task's name, description and view icon. It chains five per-view-type
 * calls onto one ViewCreationSettings and stores the result as the task's settings under the
 * Architecture tab.
 */
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Task;
using System;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    /// <summary>
    /// A precreated CYROREXTask that allows user to create room elevations.
    /// </summary>
    public class CreateRoomElevationsTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to create room elevations via the <see cref="ICommandSettings"/> <see cref="ViewCreationSettings"/> for view creation.
        /// </summary>
        public CreateRoomElevationsTask() : base(ItemAction.Create, TaskObject.View, TaskObject.Room)
        {
            // Name is looked up through the task bundle names helper, while Description is a fixed
            // English string.
            Name = LanguageConverterTaskBundleNames.CreateRoomElevations();
            Description = $"Create elevations. The number of views and the view naming " +
                           "scheme will be based on the rooms selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views and the naming scheme.";

            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);
            var viewSettings = new ViewCreationSettings();
            // These are the same five view kinds, in the same order, as the other room-driven
            // tasks; here only the elevation call passes true, and no entry is edited afterwards.
            viewSettings.CreateFloorPlanViewSetting(TaskObject.Room, false)
                        .CreateCeilingPlanViewSetting(TaskObject.Room, false)
                        .CreateElevationViewSetting(TaskObject.Room, true)
                        .Create3DViewSetting(TaskObject.Room, false)
                        .CreateRoomScheduleSetting(TaskObject.Room, false);

            Settings = viewSettings;
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
