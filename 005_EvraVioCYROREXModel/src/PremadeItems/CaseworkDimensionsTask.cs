/*
 * Builds a premade dimensioning task for casework, entirely in the constructor. Unlike tasks that
 * use a numeric literal, the category here comes from EnumToIntConverter.CaseworkCategoryEnum.
 * That constant is reused for the selection list, its filter set and the dimension setting, so all
 * three stay in step. The task is placed on the tab given by LanguageConverter.ArchitectureString.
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
    public class CaseworkDimensionsTask : EvraVio.CYROREX.Model.Task.CYROREXTask
    {
        public CaseworkDimensionsTask() : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.CaseworkDimensions();
            // The doubled Environment.NewLine leaves an empty line between the two sentences of
            // the description.
            Description = $"Create casework dimensions.{Environment.NewLine}{Environment.NewLine}Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);


            ElementSelectionLists = new List<ElementSelectionList>()
            {
                new ElementSelectionList()
                {
                    // A single selection list with no filters, starting on ExistingElements.
                    // AllowCategoryChange lets a different category be chosen afterwards.
                    AllowCategoryChange = true,
                    CategoryId = EnumToIntConverter.CaseworkCategoryEnum,
                    CategoryName = "Casework",
                    FilterSet = new Models.CYROREXFilterSet()
                    {
                        Filters = new System.Collections.Generic.List<Models.CYROREXFilter>(),
                        TrueForAll = false,
                        Category = EnumToIntConverter.CaseworkCategoryEnum,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                }
            };

            // Dimensions use the ClosestGridEnd tie condition. The final argument converts the
            // value 2 with the unit read from CYROREXState.Instance, so that singleton must be set
            // up before construction.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>()
                {
                    new DimensionCategorySetting(
                        EnumToIntConverter.CaseworkCategoryEnum,
                        new List<int>() { 1},
                        DimStringTieCondition.ClosestGridEnd,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2))
                }
            };
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
