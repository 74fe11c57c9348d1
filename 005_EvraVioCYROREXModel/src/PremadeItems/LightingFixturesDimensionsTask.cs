/*
 * Defines a premade task that dimensions lighting fixtures in views. The constructor passes
 * Dimension, View and Category to the base. It then sets a localized name, a fixed English
 * description, an icon, one selection list over existing lighting fixtures and one dimension
 * setting for that category. TabHost is the literal "MEP" rather than a string from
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
    public class LightingFixturesDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// Every list and settings object is created inside the constructor, so each new instance
        /// has its own copies. Editing one task's selection lists or settings leaves other
        /// instances unchanged.
        /// </summary>
        public LightingFixturesDimensionsTask()
            : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.DimensionLightingFixtures();
            Description = "Create lighting fixtures Dimensions" + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // CategoryId and the filter set's Category hold the same lighting fixtures id, and the
            // dimension setting repeats it. IndexOrderList "1" matches the {1} passed to that
            // setting.
            ElementSelectionLists = new List<ElementSelectionList>
            {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = (int)CYROREXBuiltInCategory.OST_LightingFixtures,
                    CategoryName = "Lighting Fixtures",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = (int)CYROREXBuiltInCategory.OST_LightingFixtures,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                },
            };

            // The offset of 2 is converted from project units through CYROREXState.Instance, so that
            // state must be set up before this constructor runs.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
              {
                  new DimensionCategorySetting((int) CYROREXBuiltInCategory.OST_LightingFixtures, new List<int>(){1}, DimStringTieCondition.ClosestGridEnd,
                      UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true)
              }
            };
            TabHost = "MEP";
        }
    }
}
