/*
 * Sets up a premade task that creates views for each selected scope box, preset for mechanical
 * plans. The constructor passes Create, View and ScopeBox to CYROREXTask and sets the display text
 * and icon. It then builds seven view settings keyed to TaskObject.ScopeBox, labels the naming
 * scheme of the first setting marked MakeView, and assigns the settings to the task.
 */
namespace EvraVio.CYROREX.Model.PremadeItems
{
    using EvraVio.CYROREX.Model.CommandSettings.Views;
    using EvraVio.CYROREX.Model.Enums;
    using EvraVio.CYROREX.Model.Converters;
    using EvraVio.CYROREX.Model.LanguageConverter;
    using EvraVio.CYROREX.Model.Resources;
    using EvraVio.CYROREX.Model.Settings.NamingScheme;
    using EvraVio.CYROREX.Model.Task;
    using System.Linq;

    /// <summary>
    /// The Create Plan Views By Scope Box task.
    /// </summary>
    public class CreateMechanicalPlansByScopeBoxTask : CYROREXTask
    {
        /// <summary>
        /// Creates a new instance of <see cref="CreateMechanicalPlansByScopeBoxTask"/>
        /// </summary>
        public CreateMechanicalPlansByScopeBoxTask()
            : base(ItemAction.Create, TaskObject.View, TaskObject.ScopeBox)
        {
            this.Name = LanguageConverterTaskBundleNames.CreateMechanicalPlansByScopeBox();
            this.Description =
                "Create mechanical plan views. The number of views and the view naming scheme will be based on the levels and scope boxes selected." +
                $"{System.Environment.NewLine}" +
                $"{System.Environment.NewLine}" +
                "Use the task settings to select the type(s) of views and the naming scheme.";
            // The icon is chosen from Create and View only, so the level and scope box versions
            // pass it the same inputs.
            this.IconPathBase64 =
              IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewCreationSettings = new ViewCreationSettings();
            // As in the by-level task, only the ceiling plan call takes the extra true argument.
            viewCreationSettings
                .CreateFloorPlanViewSetting(TaskObject.ScopeBox)
                .CreateCeilingPlanViewSetting(TaskObject.ScopeBox, true)
                .CreateStructuralPlanViewSetting(TaskObject.ScopeBox)
                .CreateAreaPlanViewSetting(TaskObject.ScopeBox)
                .CreateElevationViewSetting(TaskObject.ScopeBox)
                .CreateSectionViewSetting(TaskObject.ScopeBox)
                .Create3DViewSetting(TaskObject.ScopeBox);

            // When no setting has MakeView set, this is null and the null check below skips the
            // labelling.
            var selectedSetting = viewCreationSettings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView);
            var namingScheme = selectedSetting?.ViewNaming;

            if (namingScheme != null)
            {
                // LastOrDefault picks the final user unit, so a scheme with several user units has
                // only its last one relabelled. A scheme with none is left unchanged.
                var lastUserName = namingScheme.GetNamingSchemeUnits().OfType<UserNamingUnit>().LastOrDefault();
                if (lastUserName != null)
                {
                    lastUserName.Value = "Mechanical Plan";
                }
            }

            this.Settings = viewCreationSettings;
            TabHost = "MEP";
        }
    }
}
