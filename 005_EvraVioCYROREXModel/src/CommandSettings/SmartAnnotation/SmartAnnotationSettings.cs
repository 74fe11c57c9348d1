using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums.SmartAnnotation;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.SmartAnnotation
{
    /// <summary>
    /// Settings of the smart annotation task. Lengths in the Mm properties are paper-space
    /// millimetres; the layout values are handed to the placement planners as they are.
    /// </summary>
    [JsonObject]
    public class SmartAnnotationSettings : ISDWTaskSettings
    {
        /// <summary>
        /// Replace, so stored disciplines are not appended to a list set up before reading.
        /// </summary>
        [JsonProperty("Disciplines", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<SmartAnnotationDisciplineSettings> Disciplines { get; set; } = new List<SmartAnnotationDisciplineSettings>();

        [JsonProperty("RerunMode")]
        public SmartAnnotationRerunMode RerunMode { get; set; }

        [JsonProperty("StandoffMm")]
        public double StandoffMm { get; set; } = 5.0;

        [JsonProperty("StackSpacingMm")]
        public double StackSpacingMm { get; set; } = 2.0;

        [JsonProperty("CongestionWindowMm")]
        public double CongestionWindowMm { get; set; } = 15.0;

        /// <summary>
        /// Smallest cluster of anchors laid out as a stack instead of single tags.
        /// </summary>
        [JsonProperty("CongestionThreshold")]
        public int CongestionThreshold { get; set; } = 3;

        [JsonProperty("PreferredSide")]
        public StackSidePreference PreferredSide { get; set; }

        [JsonProperty("HighQuality")]
        public bool HighQuality { get; set; }

        /// <summary>
        /// Put the elevation text into the size tag of a run instead of a separate annotation.
        /// </summary>
        [JsonProperty("MergeElevationWithSizeTag")]
        public bool MergeElevationWithSizeTag { get; set; }

        [JsonProperty("DatumMode")]
        public ElevationDatumMode DatumMode { get; set; }

        /// <summary>
        /// Level used as the zero of elevations when DatumMode is Level.
        /// </summary>
        [JsonProperty("DatumLevelUniqueId")]
        public string DatumLevelUniqueId { get; set; } = "";

        [JsonProperty("ElevationOutputMode")]
        public ElevationOutputMode ElevationOutputMode { get; set; }

        /// <summary>
        /// Shared parameter names that receive the elevations when they are written to the
        /// elements; an empty name is skipped.
        /// </summary>
        [JsonProperty("SharedParamCenterline")]
        public string SharedParamCenterline { get; set; } = "";

        [JsonProperty("SharedParamInvert")]
        public string SharedParamInvert { get; set; } = "";

        [JsonProperty("SharedParamBottom")]
        public string SharedParamBottom { get; set; } = "";

        [JsonProperty("SharedParamTop")]
        public string SharedParamTop { get; set; } = "";

        [JsonConstructor]
        public SmartAnnotationSettings()
        {
        }

        /// <summary>
        /// Every discipline, enabled, with its usual categories; a new list on each call.
        /// </summary>
        public static SmartAnnotationSettings CreateDefault()
        {
            return new SmartAnnotationSettings
            {
                Disciplines = new List<SmartAnnotationDisciplineSettings>
                {
                    CreateDiscipline(MEPDiscipline.Hvac,
                        (-2008000, "Ducts"), (-2008020, "Flex Ducts"), (-2008010, "Duct Fittings"),
                        (-2008016, "Duct Accessories"), (-2008013, "Air Terminals"), (-2001140, "Mechanical Equipment")),
                    CreateDiscipline(MEPDiscipline.PipingHydronic,
                        (-2008044, "Pipes"), (-2008050, "Flex Pipes"), (-2008049, "Pipe Fittings"),
                        (-2008055, "Pipe Accessories")),
                    CreateDiscipline(MEPDiscipline.PlumbingDrainage,
                        (-2008044, "Pipes"), (-2008049, "Pipe Fittings"), (-2001160, "Plumbing Fixtures"),
                        (-2008234, "Plumbing Equipment")),
                    CreateDiscipline(MEPDiscipline.FireProtection,
                        (-2008044, "Pipes"), (-2008049, "Pipe Fittings"), (-2008099, "Sprinklers")),
                    CreateDiscipline(MEPDiscipline.Electrical,
                        (-2008130, "Cable Trays"), (-2008126, "Cable Tray Fittings"), (-2008132, "Conduits"),
                        (-2008128, "Conduit Fittings"), (-2001040, "Electrical Equipment"), (-2001120, "Lighting Fixtures")),
                }
            };
        }

        private static SmartAnnotationDisciplineSettings CreateDiscipline(MEPDiscipline discipline, params (int Id, string Name)[] categories)
        {
            var settings = new SmartAnnotationDisciplineSettings(discipline);
            foreach (var (id, name) in categories)
            {
                settings.CategoryRules.Add(new SmartAnnotationCategoryRule(id, name));
            }
            return settings;
        }
    }
}
