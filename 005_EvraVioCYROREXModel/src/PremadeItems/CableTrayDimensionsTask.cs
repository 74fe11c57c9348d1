/*
 * Builds a premade dimensioning task for the cable tray category, all in its constructor. The
 * selection list, its filter set and the single DimensionCategorySetting each carry the same
 * category id and must be changed together. The base is given the Dimension action with the View
 * and Category objects, and the icon is chosen from that same action and View.
 */
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Resources;
using System;
using System.Collections.Generic;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Converters;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class CableTrayDimensionsTask : EvraVio.CYROREX.Model.Task.CYROREXTask
    {
        public CableTrayDimensionsTask() : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.CableTrayDimensions();
            // The two Environment.NewLine values put a blank line between the description's
            // sentences.
            Description = $"Create cable tray dimensions.{Environment.NewLine}{Environment.NewLine}Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);


            ElementSelectionLists = new List<ElementSelectionList>()
            {
                new ElementSelectionList()
                {
                    // The user may switch the category, but the filter set starts with an empty
                    // Filters list. Selection starts on ExistingElements.
                    AllowCategoryChange = true,
                    CategoryId = -2008130,
                    CategoryName = "Cable Tray",
                    FilterSet = new Models.CYROREXFilterSet()
                    {
                        Filters = new System.Collections.Generic.List<Models.CYROREXFilter>(),
                        TrueForAll = false,
                        Category = -2008130,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                }
            };

            // One dimension setting with the ClosestGridEnd tie condition. Its last argument is
            // the value 2, converted through UnitUtil with the unit held by CYROREXState.Instance
            // when this constructor runs.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>()
                {
                    new DimensionCategorySetting(
                        -2008130,
                        new List<int>() { 1},
                        DimStringTieCondition.ClosestGridEnd,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2))
                }
            };
            // TabHost is a plain "MEP" literal, not a LanguageConverter string.
            TabHost = "MEP";
        }
    }
}
