/*
 * Presets a single-category dimension task for ducts, hosted under a fixed "MEP" tab string. It
 * sets up one selection list over existing duct elements with an empty filter set. A matching
 * dimension setting goes with it, using the closest-grid-end tie condition and display units
 * converted from the project unit.
 */
namespace EvraVio.CYROREX.Model.PremadeItems;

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

/// <summary>
/// Task to create duct dimensions.
/// </summary>
public class DuctDimensionsTask : CYROREXTask
{
    /// <summary>
    /// Shared by the selection list, its filter set and the dimension setting, so all three stay on
    /// the same category.
    /// </summary>
    private const int DuctsId = -2008000;

    public DuctDimensionsTask()
        : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.DuctDimensions();
        Description = "Create duct dimensions." + Environment.NewLine + Environment.NewLine +
                      "Use the task settings to select the dimension placement and dimensions settings.";

        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

        // The single list is numbered "1", and the user can change its category.
        ElementSelectionLists = new List<ElementSelectionList>()
        {
            new()
            {
                AllowCategoryChange = true,
                CategoryId = DuctsId, // Built In category: Ducts
                CategoryName = "Ducts",
                FilterSet = new()
                {
                    Filters = new List<CYROREXFilter>(),
                    TrueForAll = false,
                    Category = DuctsId
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
            },
        };

        // The unit is converted from CYROREXState.Instance when this constructor runs, so it
        // reflects the project unit at that moment.
        Settings = new DimensionViewByCategorySettings
        {
            DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>()
            {
                new DimensionCategorySetting(DuctsId, new List<int>() { 1 },
                    DimStringTieCondition.ClosestGridEnd, UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit)),
            }
        };

        // TabHost here is a fixed literal, where the architecture presets take their tab name from
        // LanguageConverter.
        TabHost = "MEP";
    }
}
