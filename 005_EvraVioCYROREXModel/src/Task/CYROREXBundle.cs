using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Resources;

using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.Task
{
    /// <summary>
    /// A named group of tasks, serialized inside CYROREXItemList and CYROREXLibraryTaskList.
    /// </summary>
    public class CYROREXBundle : CYROREXItem
    {
        public List<CYROREXTask> Tasks = new List<CYROREXTask>();

        /// <summary>
        /// Parameterless constructor for use by serializers or subclasses. It leaves Tasks empty
        /// and IconPathBase64 unset.
        /// </summary>
        protected CYROREXBundle() { }

        public CYROREXBundle(string iconPath, List<CYROREXTask> cyrorexTasks)
        {
            // Keeps the caller's list, not a copy. Passing null leaves Tasks null.
            Tasks = cyrorexTasks;
            this.ChangeIconPath(iconPath, ItemAction.Bundle, TaskObject.Category);
        }
    }
}
