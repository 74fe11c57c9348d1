using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Selection
{
    /// <summary>
    /// A named group of selection lists used together, where the first list's category decides
    /// which categories the others may take.
    /// </summary>
    [JsonObject]
    public class GroupedElementSelectionLists
    {
        public string GroupName { get; set; }

        public List<ElementSelectionList> ElementSelectionListInsideGroup { get; set; } = new List<ElementSelectionList>();
    }
}
