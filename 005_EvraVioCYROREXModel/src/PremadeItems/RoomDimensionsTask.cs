/*
 * Defines a premade task that places dimensions on rooms in views. The constructor fills every
 * field the task needs: a localized name, description text, an icon chosen from the dimension
 * action and view object, one element selection list preset to the room category, and dimension
 * settings for that same category. The room category id is used in three places: the selection
 * list, its filter set and the dimension setting. Changing it in one place and not the others
 * leaves the selection and the dimension settings pointing at different categories.
 */
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class RoomDimensionsTask : CYROREXTask
    {
        /// <summary>
        /// Passes the dimension action and the view and category objects to the base task; the icon
        /// lookup below uses the same action and view pair.
        /// </summary>
        public RoomDimensionsTask() : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.RoomDimensions();
            Description = "Create Room Dimensions" + Environment.NewLine + Environment.NewLine + "Use the task settings to select the dimension placement and dimensions settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);
            // A single list that starts from ExistingElements but lets the user change the
            // category; its filter set has no filters, and IndexOrderList is the string "1".
            ElementSelectionLists = new List<ElementSelectionList> {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = EnumToIntConverter.RoomCategoryEnum,
                    CategoryName = "Rooms",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = EnumToIntConverter.RoomCategoryEnum
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                } };
            // One setting for the room category: the Exterior reference type, strings tied by
            // ClosestGridEnd, and the value 2 passed through UnitUtil with the unit held in
            // CYROREXState.Instance. That unit is read at construction, so the result depends on
            // that shared state at the time the task is built.
            Settings = new DimensionViewByCategorySettings()
            {
                DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting> {
                    new DimensionCategorySetting(EnumToIntConverter.RoomCategoryEnum,
                    new List<int>{ (int)FamilyInstanceReferenceTypeCYROREX.Exterior },
                    DimStringTieCondition.ClosestGridEnd,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2))
                }
            };
            // Puts the task on the tab returned by ArchitectureString.
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
