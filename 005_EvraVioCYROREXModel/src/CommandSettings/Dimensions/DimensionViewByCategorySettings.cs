using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Dimensions
{
    /// <summary>
    /// Settings of the dimension task: categories and category groups, dimensioned in list order.
    /// </summary>
    [JsonObject]
    public class DimensionViewByCategorySettings : ISDWTaskSettings
    {
        public List<BaseDimensionCategorySetting> DimensionCategoryOrGroupSettings { get; set; } = new List<BaseDimensionCategorySetting>();

        public SelectionModeEnum SelectionMode { get; set; }

        [JsonConstructor]
        public DimensionViewByCategorySettings()
        {
        }
    }
}
