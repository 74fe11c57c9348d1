/*
 * Builds a ready-made task that creates structural plan views from selected levels, shown on the
 * Structure tab. The constructor sets the base task's localized name, a fixed description and the
 * view icon. It then chains seven per-view-type calls onto one ViewCreationSettings and stores the
 * result as Settings.
 */
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Task;
using System;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    /// <summary>
    /// A precreated CYROREXTask that allows user to create structural plans by level.
    /// </summary>
    public class CreateStructuralPlansByLevelTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to create structural plan views via the <see cref="ICommandSettings"/> <see cref="ViewCreationSettings"/> for view creation.
        /// </summary>
        public CreateStructuralPlansByLevelTask() : base(ItemAction.Create, TaskObject.View, TaskObject.Level)
        {
            Name = LanguageConverterTaskBundleNames.CreateStructuralPlansByLevel();
            Description = $"Create structural plan views. The number of views and the view naming " +
                           "scheme will be based on the levels and scope boxes selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views and the naming scheme.";

            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);
            var viewSettings = new ViewCreationSettings();
            // Seven view kinds are registered for levels in this order: floor, ceiling,
            // structural, area, elevation, section and 3D. Only the structural-plan call passes
            // true, which matches the scope-box variant of this task apart from the driving
            // object.
            viewSettings.CreateFloorPlanViewSetting(TaskObject.Level, false)
                        .CreateCeilingPlanViewSetting(TaskObject.Level, false)
                        .CreateStructuralPlanViewSetting(TaskObject.Level, true)
                        .CreateAreaPlanViewSetting(TaskObject.Level, false)
                        .CreateElevationViewSetting(TaskObject.Level, false)
                        .CreateSectionViewSetting(TaskObject.Level, false)
                        .Create3DViewSetting(TaskObject.Level, false);

            Settings = viewSettings;
            // This task uses the Structure string, while the general view tasks use the Generic
            // one.
            TabHost = LanguageConverter.LanguageConverter.StructureString();
        }
    }
}
