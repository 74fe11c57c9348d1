/*
 * Defines a premade task that dimensions structural framing in views. The constructor sets a
 * localized name, a description, an icon from the dimension action and view object, one selection
 * list on a fixed category, and a dimension setting for it. The category is the literal -2001320,
 * repeated in the list, its filter set and the dimension setting. All three copies must change
 * together. Otherwise the setup matches the foundation dimensions task and uses the same structure
 * tab.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using System;
using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Resources;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class StructuralFramingDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// Base task receives the dimension action plus the view and category objects.
        /// </summary>
        public StructuralFramingDimensionsTask() : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.StructuralFramingDimensions();
            Description = "Create Structural Framing Dimensions" + Environment.NewLine + Environment.NewLine + "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);
            // Begins with ExistingElements, category change allowed and no filters.
            ElementSelectionLists = new List<ElementSelectionList> {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = -2001320,
                    CategoryName = "Structural Framing",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = -2001320
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                } };
            // The Exterior reference type with ClosestGridEnd, and the value 2 passed through
            // UnitUtil using the project unit read from CYROREXState.Instance.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting> {
                    new DimensionCategorySetting(-2001320,
                    new List<int>{ (int)FamilyInstanceReferenceTypeCYROREX.Exterior },
                    DimStringTieCondition.ClosestGridEnd, UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2))
                },
            };
            // Shown on the tab from StructureString.
            TabHost = LanguageConverter.LanguageConverter.StructureString();
        }
    }
}
