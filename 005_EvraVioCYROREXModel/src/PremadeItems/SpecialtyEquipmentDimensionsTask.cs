/*
 * Defines a premade task that dimensions specialty equipment in views. The constructor sets a
 * localized name, a description, an icon from the dimension action and view object, one selection
 * list on a fixed category, and a dimension setting for that category. The category is written as
 * the literal -2001350 in three places: the list, its filter set and the dimension setting. All
 * three must be changed together or the selected elements and the dimension rule will disagree.
 * Apart from the category and its name, the setup matches the room dimensions task.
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
    public class SpecialtyEquipmentDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// Base task gets the dimension action and the view and category objects, matching the icon
        /// lookup below.
        /// </summary>
        public SpecialtyEquipmentDimensionsTask() : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.SpecialtyEquipmentDimensions();
            Description = "Create specialty equipment dimensions." + Environment.NewLine + Environment.NewLine + "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);
            // Starts from ExistingElements with category change allowed and an empty filter set,
            // so every element of the category is taken until filters are added.
            ElementSelectionLists = new List<ElementSelectionList> {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = -2001350,
                    CategoryName = "Specialty Equipment",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = -2001350
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                } };
            // The Exterior reference type, ClosestGridEnd tie condition and value 2 are converted
            // by UnitUtil using the project unit read from CYROREXState.Instance when the task is
            // built.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting> {
                    new DimensionCategorySetting(-2001350,
                    new List<int>{ (int)FamilyInstanceReferenceTypeCYROREX.Exterior },
                    DimStringTieCondition.ClosestGridEnd, UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2))
                },
            };
            // Shown on the tab named by ArchitectureString.
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
