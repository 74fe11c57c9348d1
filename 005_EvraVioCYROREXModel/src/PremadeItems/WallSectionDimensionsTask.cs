/*
 * Defines a premade task that creates dimensions in views. Its constructor sets a name from the
 * language converter, a fixed description, an icon and a single category dimension setting.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class WallSectionDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// Passes the dimension action to the base with view and category as task objects, matching
        /// the icon lookup below.
        /// </summary>
        public WallSectionDimensionsTask() : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.WallSectionDimensions();
            Description =
                "Create wall section Dimensions" + System.Environment.NewLine + System.Environment
                    .NewLine +
                "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // Holds a single category setting. Its length argument 2 is converted to display units
            // using the project unit held by CYROREXState.Instance when the task is constructed.
            Settings = new DimensionViewByCategorySettings
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
                {
                    new DimensionCategorySetting(-2000011, new List<int>{6} , DimStringTieCondition.ClosestGridEnd,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2))
                    {
                        // Adds the SectionWallOpenings option to this one category setting.
                        DimensionOptions =new List<DimensionOption>{DimensionOption.SectionWallOpenings}
                    }
                }
            };

            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
