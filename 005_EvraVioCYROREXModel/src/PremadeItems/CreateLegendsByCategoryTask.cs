/*
 * Sets up a premade task that creates one elevation holding every unique family type of a chosen
 * category. The constructor passes Create, Legend and Category to CYROREXTask and sets the name,
 * description and icon. It then stores legend settings with legend dimensions on, dimension
 * override and family type marks off, and two offsets converted to display units.
 */
namespace EvraVio.CYROREX.Model.PremadeItems
{
    using EvraVio.CYROREX.Model.CommandSettings.Sheets;
    using EvraVio.CYROREX.Model.Converters;
    using EvraVio.CYROREX.Model.Enums;
    using EvraVio.CYROREX.Model.LanguageConverter;
    using EvraVio.CYROREX.Model.Resources;
    using EvraVio.CYROREX.Model.Task;

    /// <summary>
    /// The Create Legends By Category task.
    /// </summary>
    public class CreateLegendsByCategoryTask : CYROREXTask
    {
        /// <summary>
        /// Creates a new instance of <see cref="CreateLegendsByCategoryTask"/>
        /// </summary>
        public CreateLegendsByCategoryTask()
            : base(ItemAction.Create, TaskObject.Legend, TaskObject.Category)
        {
            this.Name = LanguageConverterTaskBundleNames.CreateLegendsByCategory();
            this.Description =
                "Create legends by category. Example: Door legend." +
                $"{System.Environment.NewLine}" +
                $"{System.Environment.NewLine}" +
                "The tool will create one single elevation (Not legend view) that contains all the unique family types of the category selected.";
            // The icon uses TaskObject.View rather than Legend, so its inputs match those of the
            // view-creation tasks.
            this.IconPathBase64 =
                IconHelper.GetBase64IconBasedOnTask(ItemAction.Create, TaskObject.View);

            this.Settings = new LegendCreationSettings()
            {
                CreateLegendDimensions = true,
                OverrideDimension = false,
                Offset = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 4),
                DimensionOffset = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 1),
                CreateFamilyTypeMark = false,
            };

            // Unlike the plan tasks, which use the literal "MEP", the tab host comes from
            // LanguageConverter.
            TabHost = LanguageConverter.GenericString();
        }
    }
}
