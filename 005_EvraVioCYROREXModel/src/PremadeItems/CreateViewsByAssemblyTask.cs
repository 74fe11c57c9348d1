/*
 * Builds a ready-made task that creates views from selected assemblies, shown on the Generic tab.
 * The constructor sets a fixed English name, a description holding only the settings hint, and the
 * view icon. It then chains a floor plan, a 3D view and twelve assembly-specific view settings
 * onto one ViewCreationSettings before storing it.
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
    /// A precreated CYROREXTask that allows user to create views by assembly.
    /// </summary>
    public class CreateViewsByAssemblyTask : CYROREXTask
    {
        /// <summary>
        /// Constructor to create plans via the <see cref="ICommandSettings"/> <see cref="ViewCreationSettings"/> for view creation.
        /// </summary>
        public CreateViewsByAssemblyTask() : base(ItemAction.Create, TaskObject.View, TaskObject.Assembly)
        {
            // The name is a literal here rather than a task bundle lookup.
            Name = "Create Views by Assembly";
            Description = $"{Environment.NewLine}{Environment.NewLine}Use the task settings to select the type(s) of views and the naming scheme.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewSettings = new ViewCreationSettings();
            // Only the floor-plan call passes true; the 3D call and every
            // CreateAssemblyViewSetting call pass false.
            viewSettings.CreateFloorPlanViewSetting(TaskObject.Assembly, true)
                        .Create3DViewSetting(TaskObject.Assembly, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.Elevation, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationTop, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationBottom, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationLeft, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationRight, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationFront, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationBack, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.SectionA, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.SectionB, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.PartList, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.MaterialTakeOff, false)
                        .CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.CategorySchedule, false);

            // Each CreateAssemblyViewSetting call above adds one ViewType: seven elevation kinds,
            // two sections, a part list, a material takeoff and a category schedule. Adding
            // another view kind therefore means one more link in the chain before this assignment.
            Settings = viewSettings;
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
