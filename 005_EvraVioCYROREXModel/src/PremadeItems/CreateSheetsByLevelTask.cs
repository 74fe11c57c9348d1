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
    /// This task allows the user to create sheets based on some levels.
    /// </summary>
    public class CreateSheetsByLevelTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to a precreated <see cref="CYROREXTask"/>.
        /// </summary>
        public CreateSheetsByLevelTask() : base(ItemAction.Create, TaskObject.Sheet, TaskObject.Level)
        {
            Name = LanguageConverterTaskBundleNames.CreateSheetsByLevel();
            Description = $"Create sheets and sheet naming scheme based on the levels selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to adjust the starting sheet number, " +
                           $"sheet settings and naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.Sheet);

            var settings = new SheetCreationSettings();

            // Default naming scheme for levels, plus a user unit holding the enum name.
            var settingTemp = NamingSchemeUtil.CreateDefaultNamingSchemeSetting(TaskObject.Level);
            // ToString gives the enum identifier, not localized text, so renaming the enum member
            // changes the default sheet name.
            settingTemp.AddUserUnit(TaskObject.Level.ToString());
            settings.SheetNaming = settingTemp;

            // Settings replaces whatever the base constructor set, so it must be assigned after
            // the naming scheme has been filled in.
            Settings = settings;
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
