/*
 * Defines a premade task that dimensions plumbing equipment in views. The constructor passes
 * Dimension, View and Category to the base. It then sets a localized name, a fixed English
 * description, an icon, one selection list over existing elements and one dimension setting, all
 * tied to the raw id constant, and puts the task on the literal "MEP" tab.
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
    public class PlumbingEquipmentDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// Plumbing equipment is referred to by this raw id rather than an CYROREXBuiltInCategory
        /// member, and the selection list, its filter and the dimension setting all share it.
        /// </summary>
        private const int PlumbingEquipmentCategoryId = -2008234;

        /// <summary>
        /// The dimension setting reads CYROREXState.Instance.RevitCYROREXUnit while this
        /// constructor runs, so that state has to be available before any instance is created.
        /// </summary>
        public PlumbingEquipmentDimensionsTask()
            : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.PlumbingEquipmentDimensions();
            Description = "Create plumbing equipment dimensions." + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

            // The selection list is numbered "1" and starts from existing elements. Its filter set
            // holds no filters, and its Category repeats the list's CategoryId.
            ElementSelectionLists = new List<ElementSelectionList>
            {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = PlumbingEquipmentCategoryId,
                    CategoryName = "Plumbing Equipment",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = PlumbingEquipmentCategoryId,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                },
            };

            // The setting's index list {1} matches the list's IndexOrderList "1". Its offset is 2
            // passed through UnitUtil with the current project unit, so the stored value depends
            // on that unit at construction.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>
              {
                  new DimensionCategorySetting(PlumbingEquipmentCategoryId, new List<int>(){1}, DimStringTieCondition.ClosestGridEnd,
                      UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), null, false, false, true)
              }
            };
            TabHost = "MEP";
        }
    }
}
