/*
 * Presets a dimension task for electrical fixtures in views, shown under the fixed "MEP" tab
 * string. It sets one selection list over existing fixtures with an empty filter set. A single
 * dimension setting for that category goes with it, using the closest-grid-end tie condition and
 * display units converted from the current project unit.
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
/// Task to create electrical fixture dimensions.
/// </summary>
public class ElectricalFixtureDimensionsTask : CYROREXTask
{
    /// <summary>
    /// Used for the selection list, its filter set and the dimension setting, so editing it
    /// retargets all three at once.
    /// </summary>
    private const int ElectricalFixturesId = -2001060;

    public ElectricalFixtureDimensionsTask()
        : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.ElectricalFixtureDimensions();
        Description = "Create electrical fixture dimensions." + Environment.NewLine + Environment.NewLine +
                      "Use the task settings to select the dimension placement and dimensions settings.";

        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

        // The list allows a category change and is numbered "1". Because its filter list is empty,
        // only the category narrows the selection.
        ElementSelectionLists = new List<ElementSelectionList>()
        {
            new()
            {
                AllowCategoryChange = true,
                CategoryId = ElectricalFixturesId, // Built In category: Electrical Fixtures
                CategoryName = "Electrical Fixtures",
                FilterSet = new()
                {
                    Filters = new List<CYROREXFilter>(),
                    TrueForAll = false,
                    Category = ElectricalFixturesId
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
            },
        };

        // This sole entry replaces the default list in a fresh settings object, with its unit
        // taken from CYROREXState.Instance when the task is built.
        Settings = new DimensionViewByCategorySettings
        {
            DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>()
            {
                new DimensionCategorySetting(ElectricalFixturesId, new List<int>() { 1 },
                    DimStringTieCondition.ClosestGridEnd, UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit)),
            }
        };

        // The tab is the literal "MEP", matching the duct and equipment presets.
        TabHost = "MEP";
    }
}
