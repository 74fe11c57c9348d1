using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Sheets
{
    /// <summary>
    /// Settings of the task that builds legend views of family types by category. Lengths are in
    /// internal units.
    /// </summary>
    [JsonObject]
    public class LegendCreationSettings : ISDWTaskSettings
    {
        /// <summary>
        /// Spacing between the placed family types.
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// Legend view duplicated for each new legend; empty uses any legend of the project.
        /// </summary>
        public string SourceViewUniqueId { get; set; } = "";

        public string ViewTemplate { get; set; }

        public string PhaseCreatedUniqueId { get; set; } = "";

        public string PhaseDemoUniqueId { get; set; } = "";

        public bool CreateLegendDimensions { get; set; }

        public string DimensionTypeUniqueId { get; set; } = "";

        public double DimensionOffset { get; set; }

        /// <summary>
        /// Replace the measured dimension value with OverrideDimensionText.
        /// </summary>
        public bool OverrideDimension { get; set; }

        public string OverrideDimensionText { get; set; } = "";

        /// <summary>
        /// Tag each placed family type with its type mark.
        /// </summary>
        public bool CreateFamilyTypeMark { get; set; }

        [JsonConstructor]
        public LegendCreationSettings()
        {
        }
    }
}
