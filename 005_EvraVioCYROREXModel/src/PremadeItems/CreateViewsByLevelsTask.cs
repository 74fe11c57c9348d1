/*
 * Builds a ready-made task that creates plan views from selected levels, shown on the Generic tab.
 * The constructor sets the localized name, a fixed description and the view icon. It then chains
 * four plan-type calls onto one ViewCreationSettings and stores the result as Settings.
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
    /// A precreated CYROREXTask that allows user to create views by level.
    /// </summary>
    public class CreateViewsByLevelsTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to create plans via the <see cref="ICommandSettings"/> <see cref="ViewCreationSettings"/> for view creation.
        /// </summary>
        public CreateViewsByLevelsTask() : base(ItemAction.Create, TaskObject.View, TaskObject.Level)
        {
            Name = LanguageConverterTaskBundleNames.CreateViewsByLevel();
            Description = $"Create floor plans and reflected ceiling plans. The number of views and the view naming " +
                           "scheme will be based on the levels selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views and the naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewSettings = new ViewCreationSettings();
            // Floor, ceiling, structural and area plans are registered for levels in that order,
            // and only the floor plan passes true. Unlike the scope-box view task, no elevation,
            // section or 3D setting is added.
            viewSettings.CreateFloorPlanViewSetting(TaskObject.Level, true)
                        .CreateCeilingPlanViewSetting(TaskObject.Level, false)
                        .CreateStructuralPlanViewSetting(TaskObject.Level, false)
                        .CreateAreaPlanViewSetting(TaskObject.Level, false);

            Settings = viewSettings;
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
