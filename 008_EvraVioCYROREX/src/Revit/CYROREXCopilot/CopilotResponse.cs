/*
 * Carries only the sanitized query text read from a JSON reply.
 */
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Revit.CYROREXCopilot
{
    public class CopilotResponse
    {
        [JsonProperty("SanitizedQuery")]
        public string SanitizedQuery { get; set; }
    }
}
