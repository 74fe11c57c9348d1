/*
 * Settings for spot coordinate and spot elevation tasks, each an ISDWTaskSettings, serialized by
 * Json.NET under fixed keys. The initializers give the defaults: leaders on with the Shoulder
 * style, top level only, and an empty spot type id.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.SpotAnnotations
{
    public class SpotCoordinateSettings : ISDWTaskSettings
    {
        [JsonProperty("UseLeader")]
        public bool UseLeader { get; set; } = true;

        [JsonProperty("LeaderStyle")]
        public SpotLeaderStyle LeaderStyle { get; set; } = SpotLeaderStyle.Shoulder;

        /// <summary>
        /// Replace makes Json.NET build a new list from the stored array instead of adding to the
        /// default one. Without it, stored [TopRight] would load as [BottomLeft, TopRight].
        /// </summary>
        [JsonProperty("Positions", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<SpotAnnotationPosition> Positions { get; set; } = new List<SpotAnnotationPosition> { SpotAnnotationPosition.BottomLeft };

        [JsonProperty("SpotTypeUniqueId")]
        public string SpotTypeUniqueId { get; set; } = "";

        [JsonConstructor]
        public SpotCoordinateSettings()
        {
        }
    }
    public class SpotElevationSettings : ISDWTaskSettings
    {
        /// <summary>
        /// With this default and TopLevel true, a new elevation setting covers the top only.
        /// </summary>
        [JsonProperty("BottomLevel")]
        public bool BottomLevel { get; set; } = false;

        [JsonProperty("UseLeader")]
        public bool UseLeader { get; set; } = true;

        [JsonProperty("LeaderStyle")]
        public SpotLeaderStyle LeaderStyle { get; set; } = SpotLeaderStyle.Shoulder;

        [JsonProperty("TopLevel")]
        public bool TopLevel { get; set; } = true;

        [JsonProperty("SpotTypeUniqueId")]
        public string SpotTypeUniqueId { get; set; } = "";

        [JsonConstructor]
        public SpotElevationSettings()
        {
        }
    }
}
