/*
 * Holds an intake reply read with Newtonsoft.Json: whether the query is allowed, its category and
 * route, a sanitized query, UI and blocked-message text, and a list of element names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Revit.CYROREXCopilot
{
    public class CopilotIntakeResponse
    {
        /// <summary>
        /// Each JsonProperty name repeats the property name, so renaming a C# property leaves its
        /// JSON key unchanged.
        /// </summary>
        [JsonProperty("Allowed")]
        public bool Allowed { get; set; }

        [JsonProperty("Category")]
        public string Category { get; set; }

        [JsonProperty("Route")]
        public string Route { get; set; }

        [JsonProperty("SanitizedQuery")]
        public string SanitizedQuery { get; set; }

        [JsonProperty("AssistantUIResponse")]
        public string AssistantUIResponse { get; set; }

        [JsonProperty("UserMessageIfBlocked")]
        public string UserMessageIfBlocked { get; set; }

        [JsonProperty("ElementsIfTaskGenerationRun")]
        public List<string> ElementsIfTaskGenerationRun { get; set; }

    }
}
