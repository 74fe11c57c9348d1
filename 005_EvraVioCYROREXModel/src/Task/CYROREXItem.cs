using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Resources;

using System;

namespace EvraVio.CYROREX.Model.Task
{
    /// <summary>
    /// Shared base for tasks and bundles. Each new instance gets a fresh id unless deserialization
    /// overwrites it.
    /// </summary>
    public class CYROREXItem
    {
        public Guid CYROREXItemId { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string TabHost { get; set; } = "";
        public string Description { get; set; }
        public string IconPathBase64 { get; set; }

        /// <summary>
        /// Resolves the icon source. Pack-URI paths and empty values are replaced
        /// with a Base64 icon chosen for the task.
        /// Other values pass through untouched.
        /// </summary>
        public void ChangeIconPath(string filePath, ItemAction action, TaskObject taskObj)
        {
            // Pack-URI resources and missing paths are swapped for a built-in Base64 icon chosen
            // by action and object. Any other text, including a real file path, is stored as-is in
            // IconPathBase64.
            if ((filePath != null && filePath.Contains(@"pack://application"))
                || string.IsNullOrEmpty(filePath))
            {
                IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(action, taskObj);
            }
            else
            {
                IconPathBase64 = filePath;
            }
        }
    }
}
