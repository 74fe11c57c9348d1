using EvraVio.CYROREX.Model.Commands;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Selection;

using Newtonsoft.Json;

using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.Task
{
    /// <summary>
    /// One runnable step: what it does (Action) to what (ActionObject), per which project element
    /// (ProjectElement), with its command settings and the element lists it runs on.
    /// Serialized inside CYROREXItemList and CYROREXLibraryTaskList.
    /// </summary>
    public class CYROREXTask : CYROREXItem
    {
        public ItemAction Action { get; set; }
        public TaskObject ActionObject { get; set; }
        public TaskObject ProjectElement { get; set; }
        public ISDWTaskSettings Settings { get; set; }
        public ISDWExternalCommand Command { get; set; }
        public List<int> Categories { get; set; } = new List<int>();
        public List<ElementSelectionList> ElementSelectionLists { get; set; } = new List<ElementSelectionList>();
        public List<GroupedElementSelectionLists> GroupedElementSelectionLists { get; set; } = new List<GroupedElementSelectionLists>();
        public List<ElementSelectionOption> ElementSelectionOptions { get; set; } = new List<ElementSelectionOption>();
        public SelectionModeEnum DimensionSelectionMode { get; set; }
        public bool IsTaskInRibbon { get; set; }

        [JsonConstructor]
        public CYROREXTask(ItemAction action, TaskObject actionObject, TaskObject projectElement)
        {
            Action = action;
            ActionObject = actionObject;
            ProjectElement = projectElement;
        }

        /// <summary>
        /// The task's kind and settings type in one line, as analytics report it.
        /// </summary>
        public string GetCYROREXTaskProperty()
        {
            return $"{Action}|{ActionObject}|{ProjectElement}|{Settings?.GetType().Name}";
        }
    }
}
