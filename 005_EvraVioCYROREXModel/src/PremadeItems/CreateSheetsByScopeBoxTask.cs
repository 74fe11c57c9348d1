using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Task;
using System;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    /// <summary>
    /// A class representing a precreated <see cref="CYROREXTask"/> object.
    /// This task allows the user to create sheets based on some scope boxes.
    /// </summary>
    public class CreateSheetsByScopeBoxTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to a precreated <see cref="CYROREXTask"/>.
        /// </summary>
        public CreateSheetsByScopeBoxTask() : base(ItemAction.Create, TaskObject.Sheet, TaskObject.ScopeBox)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.CreateSheetsByScopeBox();
            Description = $"Create sheets and sheet naming scheme based on the scope boxes selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to adjust the starting sheet number, " +
                           $"sheet settings and naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.Sheet);

            var settings = new SheetCreationSettings();

            // Default scope box naming scheme, with the enum identifier added as a user unit.
            var settingTemp = NamingSchemeUtil.CreateDefaultNamingSchemeSetting(TaskObject.ScopeBox);
            // TaskObject.ScopeBox.ToString() gives the identifier exactly as written in code, with
            // no space and no translation.
            settingTemp.AddUserUnit(TaskObject.ScopeBox.ToString());
            settings.SheetNaming = settingTemp;

            Settings = settings;
            // Generic tab, the same as the other sheet-by tasks.
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
