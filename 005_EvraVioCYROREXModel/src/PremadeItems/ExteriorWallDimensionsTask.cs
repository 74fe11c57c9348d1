/*
 * Defines a preset dimensioning task whose constructor fills in its name, description, icon and
 * tab, plus a single dimension rule for one category id. That rule requests an overall exterior
 * wall string together with rough-opening dimensions, ties strings to the closest grid end, and
 * becomes the task's Settings at the end of the constructor.
 */
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems;

public class ExteriorWallDimensionsTask : CYROREXTask
{
    /// <summary>
    /// The base call fixes the action as Dimension and the objects as View and Category; the icon
    /// below uses the same action.
    /// </summary>
    public ExteriorWallDimensionsTask() :
        base(ItemAction.Dimension, TaskObject.View,TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.ExteriorWallDimensions();
        Description = "Create Exterior Wall Dimensions" + Environment.NewLine +
                      Environment.NewLine +
                      "Use the task settings to select the dimension " +
                      "placement and dimensions settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Dimension, TaskObject.View);
        
        
        var settings = new DimensionViewByCategorySettings();
        
        // A fresh list is created, so this task carries exactly one category setting.
        settings.DimensionCategoryOrGroupSettings = new List<BaseDimensionCategorySetting>();
        // The category id, the index list and the 2.0 offset are given as they stand. The 2.0 is
        // passed through the project-unit conversion, so the stored value follows CYROREXState's
        // current unit when this object is built.
        settings.DimensionCategoryOrGroupSettings.Add(new DimensionCategorySetting(
            -2000011, new List<int>() { 2, 3 },
            DimStringTieCondition.ClosestGridEnd,
            UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2.0), null)
        {
            // Both dimension kinds are requested on the same rule, so they share its index list,
            // tie condition and offset.
            DimensionOptions = new List<DimensionOption>() { DimensionOption.OverallExteriorWallDimension, DimensionOption.ExteriorRoughOpeningsDimensions }
        });
        
        TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        
        this.Settings = settings;
    }
}
