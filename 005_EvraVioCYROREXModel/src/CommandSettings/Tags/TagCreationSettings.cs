/*
 * Per-category tag placement settings and the list wrapper that a tag creation task stores. The
 * parameterless constructor, used by Json.NET, keeps values exactly as stored. The full
 * constructor converts the distance inputs through UnitUtil, using the unit held by the
 * CYROREXState singleton. TagCreationSetting has no JsonProperty attributes, so its public
 * properties serialize under their own names.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Tags
{
    public class TagCreationSetting
    {
        /// <summary>
        /// This initializer and the ones below (ElbowOffset 1, GroupingProximity 15,
        /// MaxOffsetFromElement 4) apply only on the parameterless path; the full constructor
        /// overwrites them.
        /// </summary>
        public double OffsetFromTag { get; set; } = 1;

        public TagLeaderCondition TagEndCondition { get; set; }

        public TagOrientation TagOrientation { get; set; }

        public int CategoryId { get; set; }

        public string TagSymbolSelected { get; set; }

        public bool UseCustomElbowCondition { get; set; } = false;

        public TagElbowOrientationEnum ElbowOrientation { get; set; }

        public double HorizontalOffset { get; set; }

        public double VerticalOffset { get; set; }

        public double ElbowOffset { get; set; } = 1;
        public TagGroupingStrategy GroupingStrategy { get; set; }

        public double GroupingProximity { get; set; } = 15;

        public bool TagLeaderSelected { get; set; }

        public bool AutoCollisionSelected { get; set; }

        public double MaxOffsetFromElement { get; set; } = 4;

        [JsonConstructor]
        public TagCreationSetting()
        {
        }

        /// <summary>
        /// Distances are converted to project units from the current CYROREX state when the setting is
        /// built, so the result depends on the unit active then.
        /// </summary>
        public TagCreationSetting(int categoryId, string symbolSelected, bool leaderSelected, bool autoCollisionSelected,
            double offset, double maxOffsetFromElementCollisionOffsetFromTag, TagLeaderCondition tagEndCondition,
            TagOrientation tagOrientation, bool useCustomElbowCondition, TagElbowOrientationEnum elbowOrientation,
            double elbowOffset, TagGroupingStrategy tagGroupingStrategy, double groupingProximity, double horizontalOffset = 0, double verticalOffset = 0)
        {
            // Each distance reads CYROREXState.Instance.RevitCYROREXUnit afresh, so that singleton
            // must be set up before this constructor runs.
            HorizontalOffset = UnitUtil.GetCorrectUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, horizontalOffset);
            VerticalOffset = UnitUtil.GetCorrectUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, verticalOffset);
            CategoryId = categoryId;
            // Flags, ids, enums and the symbol are copied unchanged; only distances go through
            // unit conversion.
            TagLeaderSelected = leaderSelected;
            AutoCollisionSelected = autoCollisionSelected;
            OffsetFromTag = UnitUtil.GetCorrectUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, offset);
            TagSymbolSelected = symbolSelected;
            // The parameter maxOffsetFromElementCollisionOffsetFromTag is what fills
            // MaxOffsetFromElement.
            MaxOffsetFromElement = UnitUtil.GetCorrectUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, maxOffsetFromElementCollisionOffsetFromTag);
            TagEndCondition = tagEndCondition;
            TagOrientation = tagOrientation;
            UseCustomElbowCondition = useCustomElbowCondition;
            ElbowOrientation = elbowOrientation;
            // An exact 0 is replaced by 1 before conversion, so a zero elbow offset never reaches
            // the property. For example, 0 stores the converted 1, while 2.5 stores the converted
            // 2.5; negative values pass through as given.
            ElbowOffset = elbowOffset == 0 ? UnitUtil.GetCorrectUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 1) : UnitUtil.GetCorrectUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, elbowOffset);
            GroupingStrategy = tagGroupingStrategy;
            // Same rule as ElbowOffset, with 15 as the fallback, which matches the property's
            // initializer: 0 becomes the converted 15, and any other value is converted as given.
            GroupingProximity = groupingProximity == 0 ? UnitUtil.GetCorrectUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 15) : UnitUtil.GetCorrectUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, groupingProximity);
        }
    }
    [JsonObject]
    public class TagCreationSettings : ISDWTaskSettings
    {
        /// <summary>
        /// No initializer, so this is null until assigned or read from JSON.
        /// </summary>
        public List<TagCreationSetting> TagCategorySettings { get; set; }

        [JsonConstructor]
        public TagCreationSettings()
        {
        }
    }
}
