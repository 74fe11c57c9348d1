/*
 * Builds a ready-made task that creates structural plan views driven by selected scope boxes,
 * shown on the Structure tab. The constructor mirrors the level-driven structural task and changes
 * only the name and the TaskObject passed to the base and to each view-setting call.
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
    /// A precreated CYROREXTask that allows user to create structural plans by scope box.
    /// </summary>
    public class CreateStructuralPlansByScopeBoxTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to create structural plan views via the <see cref="ICommandSettings"/> <see cref="ViewCreationSettings"/> for view creation.
        /// </summary>
        public CreateStructuralPlansByScopeBoxTask() : base(ItemAction.Create, TaskObject.View, TaskObject.ScopeBox)
        {
            Name = LanguageConverterTaskBundleNames.CreateStructuralPlansByScopeBox();
            // The description text is identical to the level-driven structural task and mentions
            // both levels and scope boxes.
            Description = $"Create structural plan views. The number of views and the view naming " +
                           "scheme will be based on the levels and scope boxes selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views and the naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewSettings = new ViewCreationSettings();
            // Every call passes ScopeBox, so each registered view kind is tied to scope boxes; of
            // the seven calls, only the structural-plan one passes true.
            viewSettings.CreateFloorPlanViewSetting(TaskObject.ScopeBox, false)
                        .CreateCeilingPlanViewSetting(TaskObject.ScopeBox, false)
                        .CreateStructuralPlanViewSetting(TaskObject.ScopeBox, true)
                        .CreateAreaPlanViewSetting(TaskObject.ScopeBox, false)
                        .CreateElevationViewSetting(TaskObject.ScopeBox, false)
                        .CreateSectionViewSetting(TaskObject.ScopeBox, false)
                        .Create3DViewSetting(TaskObject.ScopeBox, false);

            // Settings is assigned after the chain completes, so the stored object already holds
            // all seven view entries.
            Settings = viewSettings;
            TabHost = LanguageConverter.LanguageConverter.StructureString();
        }
    }
}
