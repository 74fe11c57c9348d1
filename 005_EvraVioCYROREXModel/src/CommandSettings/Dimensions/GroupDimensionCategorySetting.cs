using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Dimensions
{
    /// <summary>
    /// Several categories dimensioned together, either combined into shared strings or composed
    /// as stacked layers in the order given by OrderOfDimensionOptions.
    /// </summary>
    [JsonObject]
    public class GroupDimensionCategorySetting : BaseDimensionCategorySetting
    {
        public string GroupName { get; set; }

        public List<DimensionCategorySetting> DimensionCategorySettingsInsideGroup { get; set; } = new List<DimensionCategorySetting>();

        public DimensionGroupingStrategy CombineStrategy { get; set; }

        /// <summary>
        /// Grouping option applied to every category of the group.
        /// </summary>
        public DimensionGroupOption GlobalDimensionGroupOption { get; set; }

        /// <summary>
        /// Composer order: each (category id, option) pair is one string layer, first pair nearest
        /// the elements.
        /// </summary>
        public List<(int category, DimensionOption dimensionOption)> OrderOfDimensionOptions { get; set; } = new List<(int category, DimensionOption dimensionOption)>();

        /// <summary>
        /// Distance between composed layers; zero means unset.
        /// </summary>
        public double OffsetBetweenLayers { get; set; }

        [JsonConstructor]
        public GroupDimensionCategorySetting()
        {
        }

        public GroupDimensionCategorySetting(string groupName, List<DimensionCategorySetting> dimensionCategorySettingsInsideGroup,
            DimensionGroupingStrategy combineStrategy, List<(int category, DimensionOption dimensionOption)> orderOfDimensionOptions,
            double offsetBetweenLayers)
        {
            GroupName = groupName;
            DimensionCategorySettingsInsideGroup = dimensionCategorySettingsInsideGroup ?? new List<DimensionCategorySetting>();
            CombineStrategy = combineStrategy;
            OrderOfDimensionOptions = orderOfDimensionOptions ?? new List<(int category, DimensionOption dimensionOption)>();
            OffsetBetweenLayers = offsetBetweenLayers;
        }

        public GroupDimensionCategorySetting(string groupName, List<DimensionCategorySetting> dimensionCategorySettingsInsideGroup,
            DimensionGroupingStrategy combineStrategy, DimensionGroupOption globalDimensionGroupOption,
            List<(int category, DimensionOption dimensionOption)> orderOfDimensionOptions, double offsetBetweenLayers)
            : this(groupName, dimensionCategorySettingsInsideGroup, combineStrategy, orderOfDimensionOptions, offsetBetweenLayers)
        {
            GlobalDimensionGroupOption = globalDimensionGroupOption;
        }
    }
}
