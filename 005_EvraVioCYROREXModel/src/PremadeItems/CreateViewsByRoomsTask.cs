/*
 * Builds a ready-made task that creates views from selected rooms, shown on the Generic tab. The
 * constructor sets the localized name, a fixed description and the view icon. It then chains five
 * per-view-type calls onto one ViewCreationSettings and stores the result as Settings.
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
    /// A precreated CYROREXTask that allows user to create views by rooms.
    /// </summary>
    public class CreateViewsByRoomsTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to create plans via the <see cref="ICommandSettings"/> <see cref="ViewCreationSettings"/> for view creation.
        /// </summary>
        public CreateViewsByRoomsTask() : base(ItemAction.Create, TaskObject.View, TaskObject.Room)
        {
            Name = LanguageConverterTaskBundleNames.CreateViewsByRooms();
            Description = $"Create floor plans, reflected ceiling plans, elevations and 3D views. The number of views and the view naming " +
                           "scheme will be based on the rooms selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views and the naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewSettings = new ViewCreationSettings();
            // These are the same five calls, in the same order, as in the room callout and room
            // elevation tasks, with only the floor plan passing true. Unlike the callout task, no
            // entry is edited afterwards, so every setting keeps its constructed values.
            viewSettings.CreateFloorPlanViewSetting(TaskObject.Room, true)
                        .CreateCeilingPlanViewSetting(TaskObject.Room, false)
                        .CreateElevationViewSetting(TaskObject.Room, false)
                        .Create3DViewSetting(TaskObject.Room, false)
                        .CreateRoomScheduleSetting(TaskObject.Room, false);

            Settings = viewSettings;
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
