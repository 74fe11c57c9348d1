/*
 * Defines a premade task that dimensions pipes in views. The constructor passes Dimension, View
 * and Category to the base and builds its icon from Dimension and View. It then sets a localized
 * name, a fixed English description, one selection list over existing pipes and one dimension
 * setting for the same pipe category, and puts the task on the literal "MEP" tab.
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
    public class PipeDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// Each call builds fresh lists and settings, so changes to one instance do not reach
        /// instances created elsewhere, such as the one in PremadeTaskList.
        /// </summary>
        public PipeDimensionsTask()
            : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.PipeDimensions();
            Description = "Create pipe dimensions." + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // The selection list is numbered "1" and starts from existing elements. The filter
            // set's Category repeats CategoryId, and the dimension setting below uses the same
            // pipe id with the index list {1}.
            ElementSelectionLists = new List<ElementSelectionList>
            {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = (int)CYROREXBuiltInCategory.OST_PipeCurves,
                    CategoryName = "Pipes",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = (int)CYROREXBuiltInCategory.OST_PipeCurves,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                },
            };

            // The offset of 2 is converted from the current project unit held by CYROREXState.Instance
            // when the task is built.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
              {
                  new DimensionCategorySetting((int) CYROREXBuiltInCategory.OST_PipeCurves, new List<int>(){1}, DimStringTieCondition.ClosestGridEnd,
                      UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true)
              }
            };
            TabHost = "MEP";
        }
    }
}
