/*
 * Defines a premade task that dimensions walls in views. The constructor passes Dimension, View
 * and Category to the base, then sets a localized name, a fixed English description, a matching
 * icon and one wall dimension setting, and puts the task on the architecture tab. It assigns no
 * ElementSelectionLists.
 */
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class InteriorWallDimensionsTask : CYROREXTask
    {
        public InteriorWallDimensionsTask()
            : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.InteriorWallDimensions();
            Description = "Create Interior Wall Dimensions" + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // The wall setting passes {0} as its index list. It also runs the value 2 through
            // UnitUtil with CYROREXState.Instance.RevitCYROREXUnit, so that state must exist
            // before this constructor runs.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
              {
                  new DimensionCategorySetting((int) CYROREXBuiltInCategory.OST_Walls, new List<int>(){0}, DimStringTieCondition.ClosestGridEnd,
                      Converters.UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true)
                  {
                      // Unlike the other dimension settings here, this one also sets
                      // DimensionOptions, through the initializer after its eight constructor
                      // arguments.
                      DimensionOptions = new List<DimensionOption>(){DimensionOption.InteriorDimensions},
                  }
              }
            };
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
