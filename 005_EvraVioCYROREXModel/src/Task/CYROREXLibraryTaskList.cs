using Newtonsoft.Json;

using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.Task
{
    /// <summary>
    /// Same layout as CYROREXItemList but with its own format number. It is used for assistant task
    /// libraries.
    /// </summary>
    [JsonObject]
    public class CYROREXLibraryTaskList
    {
        [JsonIgnore]
        public static readonly int CYROREXCopilotVersion = 1;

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
        /// Unlike CYROREXItemList, null lists are kept as null here. Tasks and Bundles then return
        /// null.
        /// </summary>
        [JsonConstructor]
        public CYROREXLibraryTaskList(List<CYROREXTask> cyrorexTasks, List<CYROREXBundle> bundles)
        {
            this.taskList = cyrorexTasks;
            this.bundleList = bundles;
        }

        /// <summary>
        /// Serializes with type names for each object and stamps Version with CYROREXCopilotVersion
        /// before writing.
        /// </summary>
        public override string ToString()
        {
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
            };

            this.Version = CYROREXCopilotVersion;
            string contentSettings = JsonConvert.SerializeObject(this, jsonSerializerSettings);

            return contentSettings;
        }
    }

}
