/*
 * Sets up a premade task that creates views for each selected level, preset for fire protection
 * plans. The constructor passes Create, View and Level to CYROREXTask and sets the name,
 * description and icon. It then builds seven view settings keyed to TaskObject.Level, writes a
 * label into the naming scheme of the first setting marked MakeView, and stores the result as the
 * task's settings.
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
    /// The Create Plan Views By Level task.
    /// </summary>
    public class CreateFireProtectionPlansByLevelTask : CYROREXTask
    {
        /// <summary>
        /// Creates a new instance of <see cref="CreateFireProtectionPlansByLevelTask"/>
        /// </summary>
        public CreateFireProtectionPlansByLevelTask()
            : base(ItemAction.Create, TaskObject.View, TaskObject.Level)
        {
            this.Name = LanguageConverterTaskBundleNames.CreateFireProtectionPlansByLevel();
            this.Description =
                "Create fire protection plan views. The number of views and the view naming scheme will be based on the levels selected." +
                $"{System.Environment.NewLine}" +
                $"{System.Environment.NewLine}" +
                "Use the task settings to select the type(s) of views and the naming scheme.";
            this.IconPathBase64 =
                IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewCreationSettings = new ViewCreationSettings();
            // Here the extra true argument goes to the floor plan call, not to the ceiling plan
            // call as in the electrical and mechanical tasks.
            viewCreationSettings
                .CreateFloorPlanViewSetting(TaskObject.Level, true)
                .CreateCeilingPlanViewSetting(TaskObject.Level)
                .CreateStructuralPlanViewSetting(TaskObject.Level)
                .CreateAreaPlanViewSetting(TaskObject.Level)
                .CreateElevationViewSetting(TaskObject.Level)
                .CreateSectionViewSetting(TaskObject.Level)
                .Create3DViewSetting(TaskObject.Level);

            // FirstOrDefault returns null if no setting is marked MakeView; the ?. on the next
            // line then yields a null scheme, and the label is never set.
            var selectedSetting = viewCreationSettings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView);
            var namingScheme = selectedSetting?.ViewNaming;

            if (namingScheme != null)
            {
                // Only the last user unit changes. With user units second and fourth, the fourth
                // gets "Fire Protection Plan" and the second is kept. Without any, nothing
                // changes.
                var lastUserName = namingScheme.GetNamingSchemeUnits().OfType<UserNamingUnit>().LastOrDefault();
                if (lastUserName != null)
                {
                    lastUserName.Value = "Fire Protection Plan";
                }
            }

            this.Settings = viewCreationSettings;
            TabHost = "MEP";
        }
    }
}
