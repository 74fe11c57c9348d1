/*
 * Defines a preset task that dimensions floors in views. Its constructor sets one element
 * selection list that starts from existing floor elements and stores a single dimension rule for
 * the floor category. The selection list, its filter set and the rule all use
 * EnumToIntConverter.FloorsCategoryEnum, so the elements picked and the category dimensioned match
 * unless a user changes the category, which AllowCategoryChange permits.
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
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems;

public class FloorDimensionsTask : CYROREXTask
{
    public FloorDimensionsTask() :
        base(ItemAction.Dimension, TaskObject.View,TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.FloorDimensions();
        Description = "Create floor dimensions." + Environment.NewLine +
                      Environment.NewLine +
                      "Use the task settings to select the dimension " +
                      "placement and dimensions settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);
        
        ElementSelectionLists = new List<ElementSelectionList>
        {
            new ElementSelectionList()
            {
                // The filter set repeats the category id and has an empty filter list, so
                // selection starts from the category alone. IndexOrderList is the string "1",
                // while the rule below gives the index as an int list holding 1.
                AllowCategoryChange = true,
                CategoryId = EnumToIntConverter.FloorsCategoryEnum,
                CategoryName = "Floors",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = new List<CYROREXFilter>(),
                    TrueForAll = false,
                    Category = EnumToIntConverter.FloorsCategoryEnum,
                },
                IndexOrderList = "1", 
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        };
        
        var settings = new DimensionViewByCategorySettings();
        
        settings.DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>();
        // The 2.0 offset passes through the project-unit conversion using CYROREXState's current
        // unit, so the stored value depends on the unit active when the task is built. This rule
        // turns closed dimensions off and shows ends, whereas the furniture task leaves both at
        // their defaults.
        settings.DimensionCategoryOrGroupSettings.Add(new DimensionCategorySetting(
            EnumToIntConverter.FloorsCategoryEnum, new List<int>() { 1 },
            DimStringTieCondition.ClosestGridEnd,
            UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2.0), null, showClosedDimensions: false, showEnds: true
        ));
        
        TabHost = LanguageConverter.LanguageConverter.ArchitectureString();

        this.Settings = settings;
    }
}
