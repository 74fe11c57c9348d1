/*
 * Defines a premade task that dimensions mechanical equipment in views. The constructor passes
 * Dimension, View and Category to the base and builds its icon from Dimension and View. It then
 * sets a localized name, a fixed two-paragraph English description, one selection list over
 * existing mechanical equipment and one dimension setting for that category, and puts the task on
 * the literal "MEP" tab.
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
    public class MechanicalEquipmentDimensionsTask : CYROREXTask
    {
        public MechanicalEquipmentDimensionsTask()
            : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.MechanicalEquipmentDimensions();
            Description = "Create mechanical equipment dimensions." + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // The one selection list is numbered "1" and starts from existing elements. Its filter
            // set has no filters, and the filter's Category repeats CategoryId.
            ElementSelectionLists = new List<ElementSelectionList>
            {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = (int)CYROREXBuiltInCategory.OST_MechanicalEquipment,
                    CategoryName = "Mechanical Equipment",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = (int)CYROREXBuiltInCategory.OST_MechanicalEquipment,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                },
            };

            // The setting uses the same mechanical equipment id as the list, with index list {1}
            // matching IndexOrderList "1". Its offset is 2 converted through UnitUtil with the
            // unit held by CYROREXState.Instance, which must exist when the task is built.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
              {
                  new DimensionCategorySetting((int) CYROREXBuiltInCategory.OST_MechanicalEquipment, new List<int>(){1}, DimStringTieCondition.ClosestGridEnd,
                      UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true)
              }
            };
            TabHost = "MEP";
        }
    }
}
