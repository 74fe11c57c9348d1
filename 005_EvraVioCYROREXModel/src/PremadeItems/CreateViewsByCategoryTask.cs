/*
 * Builds a ready-made task that creates views from selected categories, shown on the Generic tab.
 * The constructor sets the localized name, a fixed description and the view icon. It then chains
 * four per-view-type calls onto one ViewCreationSettings and stores the result as Settings.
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
    /// A precreated CYROREXTask that allows user to create views by category.
    /// </summary>
    public class CreateViewsByCategoryTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to create plans via the <see cref="ICommandSettings"/> <see cref="ViewCreationSettings"/> for view creation.
        /// </summary>
        public CreateViewsByCategoryTask() : base(ItemAction.Create, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.CreateViewsByCategory();
            Description = $"Create floor plans and reflected ceiling plans. The number of views and the view naming " +
                           "scheme will be based on the categories selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views, element types and the naming scheme.";

            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);
            var viewSettings = new ViewCreationSettings();
            // Registers floor, ceiling, elevation and 3D views for categories, in that order, and
            // only the floor-plan call passes true. Unlike the room and scope-box tasks, no room
            // schedule, structural, area or section setting is added.
            viewSettings.CreateFloorPlanViewSetting(TaskObject.Category, true)
                        .CreateCeilingPlanViewSetting(TaskObject.Category, false)
                        .CreateElevationViewSetting(TaskObject.Category, false)
                        .Create3DViewSetting(TaskObject.Category, false);

            Settings = viewSettings;
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
