/*
 * Builds a premade dimensioning task for one element category, entirely inside its constructor.
 * The base gets the Dimension action with the View and Category objects. The constructor then
 * fills in display text, an icon, one element selection list and the dimension settings. The
 * category id appears in three places: the selection list, its filter set and the dimension
 * setting. Changing the category means changing all three together.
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
    public class AirTerminalDimensionsTask : EvraVio.CYROREX.Model.Task.CYROREXTask
    {
        public AirTerminalDimensionsTask() : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.AirTerminalDimensions();
            // Each pair of Environment.NewLine values leaves one blank line between the two
            // sentences. The line ending is the one of the running platform.
            Description = $"Create air terminal dimensions.{Environment.NewLine}{Environment.NewLine}Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);


            // Holds a single selection list that starts on ExistingElements. AllowCategoryChange
            // lets the category be switched later, and its filter set holds no filters.
            ElementSelectionLists = new List<ElementSelectionList>()
            {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = -2008013,
                    CategoryName = "Air Terminals",
                    FilterSet = new Models.CYROREXFilterSet()
                    {
                        Filters = new System.Collections.Generic.List<Models.CYROREXFilter>(),
                        TrueForAll = false,
                        Category = -2008013,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                }
            };

            // The last argument converts the value 2 using the unit read from
            // CYROREXState.Instance at construction time. That state must be ready before this
            // task is created.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>()
                {
                    new DimensionCategorySetting(
                        -2008013,
                        new List<int>() { 1},
                        DimStringTieCondition.ClosestGridEnd,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2))
                }
            };
            // The tab is the fixed literal "MEP", not a string from LanguageConverter.
            TabHost = "MEP";
        }
    }
}
