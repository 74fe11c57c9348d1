/*
 * Builds a premade dimensioning task for the structural column category, configured entirely in
 * the constructor. The same numeric category id is written into the selection list, its filter set
 * and the dimension setting, and all three must change together. The task sits on the tab returned
 * by LanguageConverter.StructureString.
 */
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Converters;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class ColumnDimensionsTask : EvraVio.CYROREX.Model.Task.CYROREXTask
    {
        public ColumnDimensionsTask() : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.ColumnDimensions();
            // Environment.NewLine twice gives one blank line between the title-style first
            // sentence and the instructions.
            Description = $"Create Column Dimensions{Environment.NewLine}{Environment.NewLine}Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);


            ElementSelectionLists = new List<ElementSelectionList>()
            {
                new ElementSelectionList()
                {
                    // A single selection list starts on ExistingElements. Its filter set has no
                    // filters, and its category may be changed.
                    AllowCategoryChange = true,
                    CategoryId = -2001330,
                    CategoryName = "Structural Columns",
                    FilterSet = new Models.CYROREXFilterSet()
                    {
                        Filters = new System.Collections.Generic.List<Models.CYROREXFilter>(),
                        TrueForAll = false,
                        Category = -2001330,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                }
            };

            // The dimension setting uses ClosestGridEnd. Its last argument converts the value 2
            // with the unit from CYROREXState.Instance, read when the constructor runs.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>()
                {
                    new DimensionCategorySetting(
                        -2001330,
                        new List<int>() { 1},
                        DimStringTieCondition.ClosestGridEnd,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2))
                }
            };
            TabHost = LanguageConverter.LanguageConverter.StructureString();
        }
    }
}
