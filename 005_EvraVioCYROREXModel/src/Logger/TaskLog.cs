/*
 * Single step entry within a task log, adding a task name and an element action, name and id, all
 * with non-null defaults.
 */
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Logger
{
    public class TaskLog : CYROREXLog
    {
        public string TaskName { get; set; } = "";
        public ElementAction ElementAction { get; set; } = ElementAction.Empty;
        public string ElementName { get; set; } = "Setting";
        public string ElementId { get; set; } = "";
    }
}
