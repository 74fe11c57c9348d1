using Newtonsoft.Json;

namespace EvraVio.CYROREX.UI.Web2.Models
{
    /// <summary>
    /// A message from the host to the web panel: the name of a RevitToBlazorFunctions member and its
    /// text payload.
    /// </summary>
    public class PostMessage
    {
        private readonly string _function;
        private readonly string _data;

        public PostMessage(string function, string data)
        {
            _function = function;
            _data = data;
        }

        /// <summary>
        /// The script that posts the message to the page's window as { function, data }. Both are
        /// written as JSON string literals; a null payload is sent as "".
        /// </summary>
        public string GetScript()
        {
            return "window.postMessage({ function: " + JsonConvert.SerializeObject(_function ?? string.Empty) +
                   ", data: " + JsonConvert.SerializeObject(_data ?? string.Empty) + " }, '*');";
        }
    }
}
