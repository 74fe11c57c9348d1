/*
 * Defines a preset task that dimensions one category, labelled Generic Model, in views. It follows
 * the same pattern as the furniture task: a selection list that starts on existing elements of
 * category -2000151, a matching filter set, and one dimension rule for that id with a converted
 * 2.0 offset. It differs in that Settings is assigned before the tab, and the tab is given as a
 * literal string.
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

public class GenericModelsDimensionsTask : CYROREXTask
{
    public GenericModelsDimensionsTask() :
        base(ItemAction.Dimension, TaskObject.View,TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.DimensionGenericModels();
        Description = "Create Generic Model Dimensions" + Environment.NewLine +
                      Environment.NewLine +
                      "Use the task settings to select the dimension " +
                      "placement and dimensions settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);
        
        ElementSelectionLists = new List<ElementSelectionList>
        {
            new ElementSelectionList()
            {
                // CategoryId, the filter set's Category and the rule below all repeat -2000151, so
                // changing the category means editing all three.
                AllowCategoryChange = true,
                CategoryId = -2000151,
                CategoryName = "Generic Model",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = new List<CYROREXFilter>(),
                    TrueForAll = false,
                    Category = -2000151,
                },
                IndexOrderList = "1", 
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        };
        
        var settings = new DimensionViewByCategorySettings();
        
        settings.DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>();
        // The offset's stored value depends on CYROREXState's unit at construction time, because
        // 2.0 is converted from project units.
        settings.DimensionCategoryOrGroupSettings.Add(new DimensionCategorySetting(
            -2000151, new List<int>() { 1 },
            DimStringTieCondition.ClosestGridEnd,
            UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2.0), null
        ));
        
        this.Settings = settings;

        // The tab name is a fixed literal rather than a value from LanguageConverter like the
        // other tasks, so it is not passed through that converter.
        TabHost = "MEP";
    }
}
