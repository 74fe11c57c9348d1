/*
 * Defines a premade task that dimensions railings in views. The constructor passes Dimension, View
 * and Category to the base. It then sets a localized name, a fixed English description, an icon,
 * one selection list over existing railings and one dimension setting, with the category value
 * taken from EnumToIntConverter, and puts the task on the architecture tab obtained from
 * LanguageConverter.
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
    public class RailingDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// All lists and settings are created here, so each instance owns its own objects. The
        /// dimension setting reads CYROREXState.Instance, so that state must exist before the
        /// constructor runs.
        /// </summary>
        public RailingDimensionsTask()
            : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.RailingDimensions();
            Description = "Create railing dimensions." + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // The list is numbered by IndexOrderList "1" and starts from existing elements, and
            // its filter set begins with an empty filter list.
            ElementSelectionLists = new List<ElementSelectionList>
            {
                new ElementSelectionList()
                {
                    // The railing category comes from EnumToIntConverter rather than
                    // CYROREXBuiltInCategory. The selection list, its filter and the dimension setting
                    // all use that same value.
                    AllowCategoryChange = true,
                    CategoryId = EnumToIntConverter.RailingCategoryEnum,
                    CategoryName = "Railings",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = EnumToIntConverter.RailingCategoryEnum,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                },
            };

            // The setting passes the index list {1}, matching the list's IndexOrderList. Its
            // offset is 2 converted through UnitUtil with the project unit held at construction
            // time.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
              {
                  new DimensionCategorySetting(EnumToIntConverter.RailingCategoryEnum, new List<int>(){1}, DimStringTieCondition.ClosestGridEnd,
                      UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true)
              }
            };
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
