using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Task;
using System;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    /// <summary>
    /// A class representing a precreated <see cref="CYROREXTask"/> object.
    /// This task allows the user to create sheets based on some rooms.
    /// </summary>
    public class CreateSheetsByRoomTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to a precreated <see cref="CYROREXTask"/>.
        /// </summary>
        public CreateSheetsByRoomTask() : base(ItemAction.Create, TaskObject.Sheet, TaskObject.Room)
        {
            Name = LanguageConverterTaskBundleNames.CreateSheetsByRoom();
            Description = $"Create sheets and sheet naming scheme based on the rooms selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to adjust the starting sheet number, " +
                           $"sheet settings and naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.Sheet);

            var settings = new SheetCreationSettings();

            // Same pattern as the level task: default room scheme plus the enum name as a user
            // unit.
            var settingTemp = NamingSchemeUtil.CreateDefaultNamingSchemeSetting(TaskObject.Room);
            // The enum name is used as literal text in the sheet name; renaming TaskObject.Room
            // would change the default.
            settingTemp.AddUserUnit(TaskObject.Room.ToString());
            settings.SheetNaming = settingTemp;

            Settings = settings;
            // Listed under the generic tab, together with the other sheet tasks.
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
