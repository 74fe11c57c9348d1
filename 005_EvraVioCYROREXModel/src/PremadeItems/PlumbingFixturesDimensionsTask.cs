/*
 * Defines a premade task that dimensions plumbing fixtures in views. The constructor passes
 * Dimension, View and Category to the base and builds its icon from Dimension and View. It then
 * sets a localized name, a fixed English description, one selection list over existing plumbing
 * fixtures and one dimension setting for the same category, and puts the task on the literal "MEP"
 * tab.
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
    public class PlumbingFixturesDimensionsTask : CYROREXTask
    {
        public PlumbingFixturesDimensionsTask()
            : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.DimensionPlumbingFixtures();
            Description = "Create Plumbing Fixtures Dimensions" + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // The single selection list is numbered "1" and starts from existing elements. Its
            // filter set's Category repeats CategoryId, and the filter list starts empty.
            ElementSelectionLists = new List<ElementSelectionList>
            {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = (int)CYROREXBuiltInCategory.OST_PlumbingFixtures,
                    CategoryName = "Plumbing Fixtures",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = (int)CYROREXBuiltInCategory.OST_PlumbingFixtures,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                },
            };

            // The setting reuses the plumbing fixtures id with the index list {1}. Its offset is 2
            // converted through UnitUtil with the unit from CYROREXState.Instance, which must
            // exist when the constructor runs.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
              {
                  new DimensionCategorySetting((int) CYROREXBuiltInCategory.OST_PlumbingFixtures, new List<int>(){1}, DimStringTieCondition.ClosestGridEnd,
                      UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true)
              }
            };
            TabHost = "MEP";
        }
    }
}
