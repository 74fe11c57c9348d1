/*
 * Defines a preset task that dimensions grids and is listed under the structure tab. Its
 * constructor sets a selection list that starts on existing elements of category -2000220 and a
 * single dimension rule for that id, which asks for both overall and individual grid strings with
 * ends shown. The FullFloorPlanDocumentationBundle reuses this task, redirecting its input to the
 * previous task.
 */
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems;

public class GridDimensionsTask : CYROREXTask
{
    public GridDimensionsTask() :
        base(ItemAction.Dimension, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.GridDimensions();
        Description = "Create Grid Dimensions" + Environment.NewLine +
                      Environment.NewLine +
                      "Use the task settings to select the dimension " +
                      "placement and dimensions settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);

        ElementSelectionLists = new List<ElementSelectionList>
        {
            new ElementSelectionList()
            {
                // The same id is used for CategoryId, the filter set and the rule below, so the
                // elements selected and the category dimensioned stay aligned.
                AllowCategoryChange = true,
                CategoryId = -2000220,
                CategoryName = "Grids",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = new List<CYROREXFilter>(),
                    TrueForAll = false,
                    Category = -2000220,
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        };

        var settings = new DimensionViewByCategorySettings();

        settings.DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>();
        // showEnds is passed by name, leaving the other optional flags at their defaults. Both
        // GridOverall and GridIndividual are requested on this one rule, so they share its offset
        // and tie condition.
        settings.DimensionCategoryOrGroupSettings.Add(new DimensionCategorySetting(
            -2000220, new List<int>() { 1 },
            DimStringTieCondition.ClosestGridEnd,
            UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2.0), null,
            showEnds: true
        )
        {
            DimensionOptions = new List<DimensionOption>()
                { DimensionOption.GridOverall, DimensionOption.GridIndividual }
        });

        this.Settings = settings;

        // This is the only task here placed under the structure tab.
        TabHost = LanguageConverter.LanguageConverter.StructureString();
    }
}
