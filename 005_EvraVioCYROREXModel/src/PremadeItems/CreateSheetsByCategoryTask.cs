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
    /// This task allows the user to create sheets based on a selection of categories.
    /// </summary>
    public class CreateSheetsByCategoryTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to a precreated <see cref="CYROREXTask"/>.
        /// </summary>
        public CreateSheetsByCategoryTask() : base(ItemAction.Create, TaskObject.Sheet, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.CreateSheetsByCategory();
            Description = $"Create sheets with sheet naming scheme based on the category selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to adjust the number of sheets, starting sheet number, " +
                           $"sheet settings and naming scheme and number of sheets.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.Sheet);

            var settings = new SheetCreationSettings();

            // This scheme is built from a fixed category id instead of the helper, so it is tied
            // to that single category until the user changes it.
            var settingTemp = new NamingScheme(-2000240);
            // The fixed text is not passed through the language converter, so it stays in English
            // in every UI language.
            settingTemp.AddUserUnit("Interior Elevations");
            settings.SheetNaming = settingTemp;

            // The description mentions the number of sheets; this constructor leaves that at the
            // SheetCreationSettings default.
            Settings = settings;
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
