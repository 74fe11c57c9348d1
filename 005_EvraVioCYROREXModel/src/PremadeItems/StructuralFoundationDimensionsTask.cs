/*
 * Defines a premade task that dimensions structural foundations in views. The constructor sets a
 * localized name, a description, an icon from the dimension action and view object, one selection
 * list on the structural foundation category from EnumToIntConverter, and a dimension setting for
 * that same category. The selection list, its filter set and the dimension setting all read the
 * same converter value, so they stay in step as long as that shared constant is used in each
 * place. It differs from the room task mainly in its category and in sitting on the structure tab.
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
    public class StructuralFoundationDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// The action and object passed here match the icon lookup below.
        /// </summary>
        public StructuralFoundationDimensionsTask() : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.StructuralFoundationDimensions();
            Description = "Create Structural Foundations Dimensions" + Environment.NewLine + Environment.NewLine + "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);
            // Starts from ExistingElements, allows the category to be changed, and uses an empty
            // filter set, so the whole category is picked until filters are added.
            ElementSelectionLists = new List<ElementSelectionList> {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = EnumToIntConverter.StructuralFoundationCategoryEnum,
                    CategoryName = "Structural Foundation",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = EnumToIntConverter.StructuralFoundationCategoryEnum
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                } };
            // The Exterior reference type, ClosestGridEnd tie condition and value 2 are converted
            // through UnitUtil with the unit from CYROREXState.Instance at construction time.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting> {
                    new DimensionCategorySetting(EnumToIntConverter.StructuralFoundationCategoryEnum,
                    new List<int>{ (int)FamilyInstanceReferenceTypeCYROREX.Exterior },
                    DimStringTieCondition.ClosestGridEnd,UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2)
                    )
                },
            };
            // Uses StructureString rather than ArchitectureString for the tab.
            TabHost = LanguageConverter.LanguageConverter.StructureString();
        }
    }
}
