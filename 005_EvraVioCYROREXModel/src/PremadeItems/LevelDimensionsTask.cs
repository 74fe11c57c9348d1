/*
 * Defines a premade task that dimensions levels in views. The constructor passes Dimension, View
 * and Category to the base and builds an icon from the first two of them. It then sets a localized
 * name, a fixed two-paragraph description, one selection list over existing levels and one
 * dimension setting for the same category. The list's IndexOrderList "1" and the setting's index
 * list {1} carry the same number.
 */
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class LevelDimensionsTask : CYROREXTask
    {
        public LevelDimensionsTask()
            : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.LevelDimensions();
            Description = "Create level dimensions." + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // The single selection list starts from existing elements. Its CategoryId and its
            // filter set's Category hold the same levels id, and the dimension setting below
            // repeats that id.
            ElementSelectionLists = new List<ElementSelectionList>
            {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = (int)CYROREXBuiltInCategory.OST_Levels,
                    CategoryName = "Levels",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = (int)CYROREXBuiltInCategory.OST_Levels,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                },
            };

            // The offset argument is 2 converted by UnitUtil with the project unit in
            // CYROREXState.Instance. The stored value therefore depends on the unit set when the
            // task is built, and the state must already exist.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
              {
                  new DimensionCategorySetting((int) CYROREXBuiltInCategory.OST_Levels, new List<int>(){1}, DimStringTieCondition.ClosestGridEnd,
                      UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true)
              }
            };
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
