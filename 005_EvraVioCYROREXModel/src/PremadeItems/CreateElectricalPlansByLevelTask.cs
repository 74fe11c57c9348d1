/*
 * Sets up a premade task that creates views for each selected level, preset for electrical plans.
 * The constructor passes Create, View and Level to CYROREXTask and sets the display text and icon.
 * It then builds seven view settings keyed to TaskObject.Level, labels the naming scheme of the
 * first setting marked MakeView, and stores the settings on the task.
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
    public class CreateElectricalPlansByLevelTask : CYROREXTask
    {
        /// <summary>
        /// Creates a new instance of <see cref="CreateElectricalPlansByLevelTask"/>
        /// </summary>
        public CreateElectricalPlansByLevelTask()
            : base(ItemAction.Create, TaskObject.View, TaskObject.Level)
        {
            this.Name = LanguageConverterTaskBundleNames.CreateElectricalPlansByLevel();
            // The two NewLine strings leave one blank line between the two sentences of the text.
            this.Description =
                "Create electrical plan views. The number of views and the view naming scheme will be based on the levels and scope boxes selected." +
                $"{System.Environment.NewLine}" +
                $"{System.Environment.NewLine}" +
                "Use the task settings to select the type(s) of views and the naming scheme.";
            this.IconPathBase64 =
                IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            var viewCreationSettings = new ViewCreationSettings();
            // Only the ceiling plan call gets the extra true argument; the other six calls leave
            // it out.
            viewCreationSettings
                .CreateFloorPlanViewSetting(TaskObject.Level)
                .CreateCeilingPlanViewSetting(TaskObject.Level, true)
                .CreateStructuralPlanViewSetting(TaskObject.Level)
                .CreateAreaPlanViewSetting(TaskObject.Level)
                .CreateElevationViewSetting(TaskObject.Level)
                .CreateSectionViewSetting(TaskObject.Level)
                .Create3DViewSetting(TaskObject.Level);

            // If no setting has MakeView set, FirstOrDefault gives null and the ?. below gives a
            // null scheme, so the labelling step is skipped.
            var selectedSetting = viewCreationSettings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView);
            var namingScheme = selectedSetting?.ViewNaming;

            if (namingScheme != null)
            {
                // Only the last user unit is relabelled. If the first and third units are user
                // units, the third gets "Electrical Plan" and the first keeps its value. With no
                // user units, LastOrDefault is null and nothing changes.
                var lastUserName = namingScheme.GetNamingSchemeUnits().OfType<UserNamingUnit>().LastOrDefault();
                if (lastUserName != null)
                {
                    lastUserName.Value = "Electrical Plan";
                }
            }

            this.Settings = viewCreationSettings;
            TabHost = "MEP";
        }
    }
}
