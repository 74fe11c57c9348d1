/*
 * Defines a premade task that dimensions MEP fabrication hangers and pipework in views. The
 * constructor passes Dimension, View and Category to the base. It builds two selection lists, one
 * per category, and two dimension settings in the same hanger-then-pipework order, then sets a
 * localized name, a fixed English description, an icon and the literal "MEP" tab. Hangers use the
 * raw id constant, while pipework uses a CYROREXBuiltInCategory member.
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
    public class MEPFabricationDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// Hangers are referred to by this raw category id rather than an CYROREXBuiltInCategory
        /// member. The same value is used for the selection list, its filter and the dimension
        /// setting, so all three must change together.
        /// </summary>
        private const int FabricationHangersCategoryId = -2008203;

        /// <summary>
        /// Both dimension settings read CYROREXState.Instance.RevitCYROREXUnit to convert the value
        /// 2. That state must therefore be ready before an instance is created, including whenever
        /// PremadeTaskList.Tasks is read.
        /// </summary>
        public MEPFabricationDimensionsTask()
            : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.MEPFabricationDimensions();
            Description = "Create MEP fabrication hanger and pipework dimensions." + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // The hanger list is numbered by IndexOrderList "1" and the pipework list by "2", and
            // both start from existing elements. Each filter set's Category repeats its own list's
            // CategoryId, and each filter list starts empty.
            ElementSelectionLists = new List<ElementSelectionList>
            {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = FabricationHangersCategoryId,
                    CategoryName = "MEP Fabrication Hangers",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = FabricationHangersCategoryId,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                },
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = (int)CYROREXBuiltInCategory.OST_FabricationPipework,
                    CategoryName = "MEP Fabrication Pipework",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = (int)CYROREXBuiltInCategory.OST_FabricationPipework,
                    },
                    IndexOrderList = "2",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                },
            };

            // The settings follow the same category order as the selection lists. Both pass the
            // index list {1}, the same tie condition and the same converted offset of 2.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
              {
                  new DimensionCategorySetting(FabricationHangersCategoryId, new List<int>(){1}, DimStringTieCondition.ClosestGridEnd,
                      UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true),
                  new DimensionCategorySetting((int) CYROREXBuiltInCategory.OST_FabricationPipework, new List<int>(){1}, DimStringTieCondition.ClosestGridEnd,
                      UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true)
              }
            };
            TabHost = "MEP";
        }
    }
}
