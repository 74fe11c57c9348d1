/*
 * Presets a composer task that dimensions walls and grids together as one group. It fills a single
 * selection group with a walls list and a grids list, both over existing elements with no filters.
 * It then builds one settings object per category and wraps both in a
 * GroupDimensionCategorySetting with the Composer strategy and an explicit option order. That
 * group is installed as the sole entry of the task's dimension settings. The two constants keep
 * the selection lists, the member settings and the order tuples on the same categories.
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

public class DimensionWallsAndGridsComposerDimensionsTask : CYROREXTask
{
    /// <summary>
    /// Each id appears in its selection list, filter set, member setting and order tuples, so
    /// changing it here moves all four together.
    /// </summary>
    private const int WallId = -2000011;
    private const int GridId = -2000220;
    public DimensionWallsAndGridsComposerDimensionsTask()
        : base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.DimensionWallsAndGrids();
        Description = "Dimension Wall and Grids using dimension groups" + Environment.NewLine + Environment.NewLine +
                      "Use the task settings to select the dimension placement and dimensions settings.";

        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

        // This fills GroupedElementSelectionLists, not ElementSelectionLists, so both categories
        // sit inside one group whose name is the task name.
        GroupedElementSelectionLists = new List<GroupedElementSelectionLists>()
        {
            new GroupedElementSelectionLists()
            {
                GroupName = LanguageConverterTaskBundleNames.DimensionWallsAndGrids(),
                ElementSelectionListInsideGroup = new List<ElementSelectionList>()
                {
                    new ElementSelectionList()
                    {
                        // Both lists in this group carry IndexOrderList "1", whereas the door and
                        // window preset numbers its lists "1" and "2".
                        AllowCategoryChange = true,
                        CategoryId = WallId, // Built In category: Walls
                        CategoryName = "Walls",
                        FilterSet = new CYROREXFilterSet
                        {
                            Filters = new List<CYROREXFilter>(),
                            TrueForAll = false,
                            Category = WallId
                        },
                        IndexOrderList = "1",
                        ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                    },

                    new ElementSelectionList()
                    {
                        AllowCategoryChange = true,
                        CategoryId = GridId, // Built In category: Grids
                        CategoryName = "Grids",
                        FilterSet = new CYROREXFilterSet
                        {
                            Filters = new List<CYROREXFilter>(),
                            TrueForAll = false,
                            Category = GridId
                        },
                        IndexOrderList = "1",
                        ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                    },
                },
            },
        };

        // Built locally and assigned to Settings only at the end, once its group entry is in
        // place.
        var dimensionCategorySettings = new DimensionViewByCategorySettings();

        var composerSettings = new List<DimensionCategorySetting>()
        {
            new DimensionCategorySetting
            (
                WallId,
                [1],
                DimStringTieCondition.ClosestGridEnd,
                UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit)
            )
            {
                // Each member setting lists the options it produces, and every option listed here
                // reappears in the order list below, paired with the same category id.
                DimensionOptions = [ DimensionOption.OverallExteriorWallDimension, DimensionOption.ExteriorRoughOpeningsDimensions ],
            },

            new DimensionCategorySetting
            (
                GridId,
                [1],
                DimStringTieCondition.ClosestGridEnd,
                UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit)
            )
            {
                DimensionOptions = [ DimensionOption.GridIndividual, DimensionOption.GridOverall ],
            },
        };

        var composerNameString = LanguageConverterTaskBundleNames.DimensionWallsAndGrids();

        // Gives the group an explicit option order: grid overall, grid individual, wall overall
        // exterior, wall rough openings. Grids come first here even though walls are listed first
        // in composerSettings.
        var groupDimensionCategorySettingsDimensionOptionOrder = new List<(int builtInCategoryId, DimensionOption dimensionOption)>()
        {
            (GridId, DimensionOption.GridOverall),
            (GridId, DimensionOption.GridIndividual),
            (WallId, DimensionOption.OverallExteriorWallDimension),
            (WallId, DimensionOption.ExteriorRoughOpeningsDimensions),
        };

        // The group gets its own unit from the same conversion the member settings use, so the
        // group and its members start out with matching units.
        var dimensionUnit = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit);
        var groupDimensionCategorySetting = new GroupDimensionCategorySetting
        (
            composerNameString,
            composerSettings,
            DimensionGroupingStrategy.Composer,
            groupDimensionCategorySettingsDimensionOptionOrder,
            dimensionUnit
        );

        // The group becomes the only entry in the category list, and no plain per-category
        // settings sit beside it.
        dimensionCategorySettings.DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>()
        {
            groupDimensionCategorySetting,
        };

        Settings = dimensionCategorySettings;

        TabHost = LanguageConverter.ArchitectureString();
    }
}
