/*
 * Presets a dimension task for doors and windows in views. It offers two selection lists over
 * existing elements, each with an empty filter set, numbered 1 for doors and 2 for windows. Two
 * matching dimension settings go with them, using the same tie condition and unit conversion. The
 * task appears under the architecture tab string from LanguageConverter.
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
/// Task to create door and window dimensions.
/// </summary>
public class DoorWindowDimensionsTask : CYROREXTask
{
    /// <summary>
    /// Each id is used by its selection list, its filter set and its dimension setting, so one
    /// change here moves all three together.
    /// </summary>
    private const int DoorsId = -2000023;
    private const int WindowsId = -2000014;

    public DoorWindowDimensionsTask()
        : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.DoorWindowDimensions();
        Description = "Create door and window dimensions." + Environment.NewLine + Environment.NewLine +
                      "Use the task settings to select the dimension placement and dimensions settings.";

        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

        // The target-typed new() calls build ElementSelectionList and CYROREXFilterSet instances;
        // unlike the composer preset, these are two flat lists with no group.
        ElementSelectionLists = new List<ElementSelectionList>()
        {
            new()
            {
                AllowCategoryChange = true,
                CategoryId = DoorsId, // Built In category: Doors
                CategoryName = "Doors",
                FilterSet = new()
                {
                    Filters = new List<CYROREXFilter>(),
                    TrueForAll = false,
                    Category = DoorsId
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
            },

            new()
            {
                AllowCategoryChange = true,
                CategoryId = WindowsId, // Built In category: Windows
                CategoryName = "Windows",
                FilterSet = new()
                {
                    Filters = new List<CYROREXFilter>(),
                    TrueForAll = false,
                    Category = WindowsId
                },
                IndexOrderList = "2",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
            },
        };

        // Settings is a new object whose category list holds only these two entries. Each entry
        // reads the unit separately from CYROREXState.Instance, so both take the project unit in
        // force when the task is constructed.
        Settings = new DimensionViewByCategorySettings
        {
            DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>()
            {
                new DimensionCategorySetting(DoorsId, new List<int>() { 1 }, DimStringTieCondition.ClosestGridEnd,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit)),

                new DimensionCategorySetting(WindowsId, new List<int>() { 1 }, DimStringTieCondition.ClosestGridEnd,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit)),
            }
        };

        TabHost = LanguageConverter.ArchitectureString();
    }
}
