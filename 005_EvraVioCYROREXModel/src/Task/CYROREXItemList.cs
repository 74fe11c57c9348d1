/*
 * Wraps task and bundle lists in one JSON document stamped with a format number. The constructor
 * keeps both lists non-null, and ToString serializes the lists with an object type name on each.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.Task
{
    [JsonObject]
    public class CYROREXItemList
    {
        [JsonIgnore]
        public static readonly int CYROREXVersion = 125;

        [JsonProperty]
        public int Version { get; set; }

        [JsonProperty]
        private List<CYROREXTask> taskList { get; set; } = new List<CYROREXTask>();

        [JsonProperty]
        private List<CYROREXBundle> bundleList { get; set; } = new List<CYROREXBundle>();

        [JsonIgnore]
        public IList<CYROREXTask> Tasks { get { return taskList; } }

        [JsonIgnore]
        public IList<CYROREXBundle> Bundles { get { return bundleList; } }

        /// <summary>
        /// Null arguments become empty lists, so Tasks and Bundles never return null after
        /// construction.
        /// </summary>
        [JsonConstructor]
        public CYROREXItemList(List<CYROREXTask> cyrorexTasks, List<CYROREXBundle> cyrorexBundles = null)
        {
            this.taskList = cyrorexTasks ?? new List<CYROREXTask>();
            this.bundleList = cyrorexBundles ?? new List<CYROREXBundle>();
        }

        public override string ToString()
        {
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
            };

            // Stamps the current format number into this instance before serializing, so every
            // output carries it.
            this.Version = CYROREXVersion;
            string contentSettings = JsonConvert.SerializeObject(this, jsonSerializerSettings);

            return contentSettings;
        }
    }

}
