/*
 * Builds a ready-made task that creates views driven by selected scope boxes, shown on the Generic
 * tab. The constructor sets the localized name, a fixed description and the view icon. It then
 * chains seven per-view-type calls onto one ViewCreationSettings and stores the result as
 * Settings.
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
    /// A precreated CYROREXTask that allows user to create views by scope boxes.
    /// </summary>
    public class CreateViewsByScopeBoxesTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to create plans via the <see cref="ICommandSettings"/> <see cref="ViewCreationSettings"/> for view creation.
        /// </summary>
        public CreateViewsByScopeBoxesTask() : base(ItemAction.Create, TaskObject.View, TaskObject.ScopeBox)
        {
            Name = LanguageConverterTaskBundleNames.CreateViewsByScopeBoxes();
            Description = $"Create floor plans, reflected ceiling plans, elevations and 3D views. The number of views and the view naming " +
                           "scheme will be based on the levels and scope boxes selected." +
                           $"{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views and the naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewSettings = new ViewCreationSettings();
            // Floor, ceiling, structural, area, elevation, section and 3D views are registered for
            // scope boxes in that order, the same seven as in the structural scope-box task. Here
            // the floor plan is the one call passing true.
            viewSettings.CreateFloorPlanViewSetting(TaskObject.ScopeBox, true)
                        .CreateCeilingPlanViewSetting(TaskObject.ScopeBox, false)
                        .CreateStructuralPlanViewSetting(TaskObject.ScopeBox, false)
                        .CreateAreaPlanViewSetting(TaskObject.ScopeBox, false)
                        .CreateElevationViewSetting(TaskObject.ScopeBox, false)
                        .CreateSectionViewSetting(TaskObject.ScopeBox, false)
                        .Create3DViewSetting(TaskObject.ScopeBox, false);

            Settings = viewSettings;
            // Settings is set only after the chain has run, and TabHost uses the Generic string
            // from the language converter.
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
