/*
 * Serializable per-discipline smart annotation settings: elevation labels, per-category tag rules,
 * slope tags, flow arrows, rise and drop text, and underground marking. Json.NET maps each
 * property to the fixed JSON key named in its JsonProperty attribute. The property initializers
 * supply the values that stay in place when a key is missing from stored JSON. Each discipline
 * object owns a list of category rules, one object per category.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums.SmartAnnotation;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.SmartAnnotation
{
    /// <summary>
    /// One category's tag rule inside a discipline's CategoryRules list, matched to the category by
    /// CategoryId.
    /// </summary>
    [JsonObject]
    public class SmartAnnotationCategoryRule
    {
        [JsonProperty("CategoryId")]
        public int CategoryId { get; set; }

        [JsonProperty("CategoryName")]
        public string CategoryName { get; set; } = "";

        [JsonProperty("Enabled")]
        public bool Enabled { get; set; } = true;

        [JsonProperty("TagTypeUniqueId")]
        public string TagTypeUniqueId { get; set; } = "";

        /// <summary>
        /// Has no initializer, so it is 0 unless set or read from JSON.
        /// </summary>
        [JsonProperty("RepeatIntervalMm")]
        public double RepeatIntervalMm { get; set; }

        [JsonProperty("MinLengthMm")]
        public double MinLengthMm { get; set; } = 5.0;

        [JsonProperty("RunTagFraction")]
        public double RunTagFraction { get; set; } = 0.5;

        [JsonProperty("TagOncePerGroup")]
        public bool TagOncePerGroup { get; set; }

        [JsonProperty("IncludeInsulation")]
        public bool IncludeInsulation { get; set; }

        /// <summary>
        /// Json.NET builds through this parameterless constructor, so the initializer defaults are
        /// in place before stored values overwrite them.
        /// </summary>
        [JsonConstructor]
        public SmartAnnotationCategoryRule()
        {
        }

        /// <summary>
        /// Sets only the id and name. Every other member keeps its initializer: Enabled true,
        /// MinLengthMm 5.0, RunTagFraction 0.5, empty tag type id, and false flags.
        /// </summary>
        public SmartAnnotationCategoryRule(int categoryId, string categoryName)
        {
            CategoryId = categoryId;
            CategoryName = categoryName;
        }
    }

    [JsonObject]
    public class SmartAnnotationDisciplineSettings
    {
        [JsonProperty("Discipline")]
        public MEPDiscipline Discipline { get; set; }

        [JsonProperty("Enabled")]
        public bool Enabled { get; set; } = true;

        [JsonProperty("ElevationEnabled")]
        public bool ElevationEnabled { get; set; } = true;

        [JsonProperty("ElevationReference")]
        public ElevationReferenceMode ElevationReference { get; set; } = ElevationReferenceMode.Centerline;

        [JsonProperty("ElevationPrefix")]
        public string ElevationPrefix { get; set; } = "CL";

        /// <summary>
        /// Read as a .NET composite format, {0} takes the prefix and {1:+0.000;-0.000} takes the
        /// value with an explicit sign and three decimals. For example, "CL" with 2.5 gives "CL=
        /// +2.500 m" and with -0.25 gives "CL= -0.250 m". Zero falls into the first section, giving
        /// "+0.000".
        /// </summary>
        [JsonProperty("ElevationFormat")]
        public string ElevationFormat { get; set; } = "{0}= {1:+0.000;-0.000} m";

        [JsonProperty("ReportBothReferences")]
        public bool ReportBothReferences { get; set; }

        [JsonProperty("ElevationIncludesInsulation")]
        public bool ElevationIncludesInsulation { get; set; }

        [JsonProperty("SpotElevationTypeUniqueId")]
        public string SpotElevationTypeUniqueId { get; set; } = "";

        /// <summary>
        /// Starts empty rather than null. Json.NET therefore fills this existing list on load, and
        /// since the list is empty nothing is duplicated.
        /// </summary>
        [JsonProperty("CategoryRules")]
        public List<SmartAnnotationCategoryRule> CategoryRules { get; set; } = new List<SmartAnnotationCategoryRule>();

        [JsonProperty("SlopeTagsEnabled")]
        public bool SlopeTagsEnabled { get; set; }

        [JsonProperty("SlopeFormat")]
        public SlopeFormat SlopeFormat { get; set; }

        [JsonProperty("SlopeTagTypeUniqueId")]
        public string SlopeTagTypeUniqueId { get; set; } = "";

        [JsonProperty("FlowArrowsEnabled")]
        public bool FlowArrowsEnabled { get; set; }

        [JsonProperty("FlowArrowIntervalMm")]
        public double FlowArrowIntervalMm { get; set; } = 100.0;

        [JsonProperty("RiseDropTagsEnabled")]
        public bool RiseDropTagsEnabled { get; set; } = true;

        /// <summary>
        /// {0} is the placeholder that receives the value when this pattern is formatted;
        /// DropTextPattern below works the same way.
        /// </summary>
        [JsonProperty("RiseTextPattern")]
        public string RiseTextPattern { get; set; } = "rises to {0}";

        [JsonProperty("DropTextPattern")]
        public string DropTextPattern { get; set; } = "drops to {0}";

        [JsonProperty("UndergroundRule")]
        public UndergroundRule UndergroundRule { get; set; }

        /// <summary>
        /// The leading space is part of the suffix, so the suffix is appended directly to the text
        /// it follows.
        /// </summary>
        [JsonProperty("UndergroundSuffix")]
        public string UndergroundSuffix { get; set; } = " U/G";

        [JsonProperty("UndergroundParameterName")]
        public string UndergroundParameterName { get; set; } = "";

        [JsonConstructor]
        public SmartAnnotationDisciplineSettings()
        {
        }

        /// <summary>
        /// Only Discipline is set; all other members keep their initializer defaults.
        /// </summary>
        public SmartAnnotationDisciplineSettings(MEPDiscipline discipline)
        {
            Discipline = discipline;
        }
    }
}
