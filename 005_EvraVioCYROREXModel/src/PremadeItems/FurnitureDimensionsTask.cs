/*
 * Defines a preset task that dimensions one category, labelled Furniture, in views. The
 * constructor sets a selection list that starts from existing elements of category -2000080, adds
 * a dimension rule for that same id, and assigns the rule as Settings. The id appears three times
 * in the constructor, and all three must change together.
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

public class FurnitureDimensionsTask : CYROREXTask
{
    public FurnitureDimensionsTask() :
        base(ItemAction.Dimension, TaskObject.View,TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.FurnitureDimensions();
        Description = "Create furniture dimensions." + Environment.NewLine +
                      Environment.NewLine +
                      "Use the task settings to select the dimension " +
                      "placement and dimensions settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);
        
        ElementSelectionLists = new List<ElementSelectionList>
        {
            new ElementSelectionList()
            {
                // AllowCategoryChange lets the user pick another category later. The filter set's
                // Category is given the same id as CategoryId, so its empty filter list selects by
                // that category alone.
                AllowCategoryChange = true,
                CategoryId = -2000080,
                CategoryName = "Furniture",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = new List<CYROREXFilter>(),
                    TrueForAll = false,
                    Category = -2000080,
                },
                IndexOrderList = "1", 
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        };
        
        var settings = new DimensionViewByCategorySettings();
        
        settings.DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>();
        // Only the category, index, tie condition and converted 2.0 offset are passed. Optional
        // flags such as showEnds, which the floor and grid tasks set, are left at the
        // constructor's defaults here.
        settings.DimensionCategoryOrGroupSettings.Add(new DimensionCategorySetting(
            -2000080, new List<int>() { 1 },
            DimStringTieCondition.ClosestGridEnd,
            UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2.0), null
        ));
        
        TabHost = LanguageConverter.LanguageConverter.ArchitectureString();

        this.Settings = settings;
    }
}
