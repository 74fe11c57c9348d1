/*
 * Sets up a premade task that creates views for each selected scope box, preset for plumbing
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
    public class CreatePlumbingPlansByScopeBoxTask : CYROREXTask
    {
        /// <summary>
        /// Creates a new instance of <see cref="CreatePlumbingPlansByScopeBoxTask"/>
        /// </summary>
        public CreatePlumbingPlansByScopeBoxTask()
            : base(ItemAction.Create, TaskObject.View, TaskObject.ScopeBox)
        {
            this.Name = LanguageConverterTaskBundleNames.CreatePlumbingPlansByScopeBox();
            this.Description =
                "Create plumbing plan views. The number of views and the view naming scheme will be based on the levels and scope boxes selected." +
                $"{System.Environment.NewLine}" +
                $"{System.Environment.NewLine}" +
                "Use the task settings to select the type(s) of views and the naming scheme.";
            // The icon inputs are Create and View, the same as in the by-level version.
            this.IconPathBase64 =
              IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewCreationSettings = new ViewCreationSettings();
            // The floor plan call is the only one given the extra true argument.
            viewCreationSettings
                .CreateFloorPlanViewSetting(TaskObject.ScopeBox, true)
                .CreateCeilingPlanViewSetting(TaskObject.ScopeBox)
                .CreateStructuralPlanViewSetting(TaskObject.ScopeBox)
                .CreateAreaPlanViewSetting(TaskObject.ScopeBox)
                .CreateElevationViewSetting(TaskObject.ScopeBox)
                .CreateSectionViewSetting(TaskObject.ScopeBox)
                .Create3DViewSetting(TaskObject.ScopeBox);

            // A null here, when no setting has MakeView set, passes through ?. and makes the check
            // below skip the labelling.
            var selectedSetting = viewCreationSettings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView);
            var namingScheme = selectedSetting?.ViewNaming;

            if (namingScheme != null)
            {
                // Only the last user unit in the scheme receives "Plumbing Plan". Earlier user
                // units keep their values, and a scheme without user units is untouched.
                var lastUserName = namingScheme.GetNamingSchemeUnits().OfType<UserNamingUnit>().LastOrDefault();
                if (lastUserName != null)
                {
                    lastUserName.Value = "Plumbing Plan";
                }
            }

            this.Settings = viewCreationSettings;
            TabHost = "MEP";
        }
    }
}
