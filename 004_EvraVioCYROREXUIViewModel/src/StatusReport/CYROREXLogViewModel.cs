/*
 * Holds one row of the status report for display: either an element-level entry carrying a log id,
 * element id, task, name, two statuses, an element action, notes and a timestamp, or an
 * application-level entry built from an AppAction. The second constructor sets only the task,
 * name, status, notes and time, so LogId, ElementId, PropertyStatus and ElementAction keep their
 * defaults. Every property is a plain auto-property, and none of them raises a change notification
 * in this class.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Logger;

namespace EvraVio.CYROREX.UI.ViewModel.StatusReport
{
    public class CYROREXLogViewModel : BaseViewModel
    {   
        public CYROREXLogViewModel(string logId,string id, string taskName, string name, Status logStatus, Status status, ElementAction elementAction, string notes, string dateTime)
        {
            LogId= logId;
            ElementId = id;
            // A null task name is stored as an empty string. Name and Notes are stored exactly as
            // passed, including null.
            TaskName = taskName == null ? "" : taskName;
            Name = name;
            Status = logStatus;
            PropertyStatus = status;
            ElementAction = elementAction;
            Notes = notes;
            DateTime = dateTime;
        }

        public CYROREXLogViewModel(AppAction appAction, string name,  string notes, Status appStatus, string dateTime)
        {
            // For application entries the task column shows the enum member's name, so AppAction.X
            // is displayed as "X".
            TaskName = appAction.ToString();
             
            Name = name;
            Status = appStatus;
            Notes = notes;
            DateTime = dateTime;
        }

        public string LogId { get; set; }

        public string Name { get; set; }
        
        public string TaskName { get; set; }
        
        public Status Status { get; set; }

        public Status PropertyStatus { get; set; }

        public ElementAction ElementAction { get; set; }

        public string ElementId { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// The timestamp is kept as text exactly as the caller formatted it and is never parsed
        /// here.
        /// </summary>
        public string DateTime { get; set; }
 
    }
}
