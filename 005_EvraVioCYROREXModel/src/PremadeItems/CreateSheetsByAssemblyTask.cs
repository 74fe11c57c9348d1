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
    /// This task allows the user to create sheets based on some assembly elements.
    /// </summary>
    public class CreateSheetsByAssemblyTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to a precreated <see cref="CYROREXTask"/>.
        /// </summary>
        public CreateSheetsByAssemblyTask() : base(ItemAction.Create, TaskObject.Sheet, TaskObject.Assembly)
        {
            Name = LanguageConverterTaskBundleNames.CreateSheetsByAssembly();
            Description = $"Create sheets and sheet naming scheme based on the assemblies selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to adjust the starting sheet number, " +
                           $"sheet settings and naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.Sheet);

            var settings = new SheetCreationSettings();

            // The default naming scheme is built for assemblies, and then a user unit with the
            // localized word for assembly is added to it.
            var settingTemp = NamingSchemeUtil.CreateDefaultNamingSchemeSetting(TaskObject.Assembly);
            settingTemp.AddUserUnit(LanguageConverter.LanguageConverter.Assembly());
            // The customised scheme replaces the default sheet naming of the new
            // SheetCreationSettings.
            settings.SheetNaming = settingTemp;

            Settings = settings;
            // Sheet tasks go under the generic tab, not a discipline tab.
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
