using System;
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Analytics;

namespace EvraVio.CYROREX.Model.Logger
{
    public static class CYROREXLogger
    {
        /// <summary>
        /// Step logs are keyed by (item name, task start time), so reruns of the same item keep
        /// separate lists.
        /// </summary>
        public static Dictionary<(string, DateTime), List<TaskLog>> TaskLogs { get; set; } = new();
        public static List<(DateTime, AppLog)> AppLogs { get; set; } = new();
        public static (string, DateTime) CurrentTaskLogId { get; set; }
        public static string CurrentItemName { get; set; }

        // Baseline used for the first entry in a task's timeline (so the
        // report doesn't show 0s on the first row). Reset to DateTime.Now by
        // ResetTraceBaseline.
        private static DateTime? TraceBaseline { get; set; }

        public static void ResetTraceBaseline()
        {
            TraceBaseline = DateTime.Now;
        }
        
        /// <summary>
        /// Appends a step to the current task and stamps its duration as the time since the
        /// previous step. Example: steps at 10:00:01.000 and 10:00:01.250 give the second step 250
        /// ms.
        /// </summary>
        public static void Log(this TaskLog log)
        {
            log.Name = CurrentItemName;
            if (!TaskLogs.ContainsKey(CurrentTaskLogId))
            {
                TaskLogs.Add(CurrentTaskLogId, new List<TaskLog>());
            }

            // When CurrentTaskLogId has not been set, the key is (null, default), and all steps
            // land in that list.
            var currentTask = TaskLogs[CurrentTaskLogId];

            // Stamp NOW and compute the per-phase duration as the ms since the
            // previous log in this task. The first log uses the per-item
            // baseline when it is later than the task start, otherwise the
            // task start, so phase 1 is not 0.
            var now = DateTime.Now;
            log.DateTime = now;

            DateTime previous;
            if (currentTask.Count > 0)
            {
                previous = currentTask[currentTask.Count - 1].DateTime;
            }
            else
            {
                previous = TraceBaseline.HasValue && TraceBaseline.Value > CurrentTaskLogId.Item2
                    ? TraceBaseline.Value
                    : CurrentTaskLogId.Item2;

                // consume the baseline so subsequent sub-operations within the same
                // task don't get inflated first-entries
                TraceBaseline = null;
            }
            // A default start time would give a huge duration, so it is recorded as 0; clock
            // changes that yield negative spans are clamped to 0.
            log.DurationMs = previous == default ? 0 : Math.Max(0, (now - previous).TotalMilliseconds);
            
            currentTask.Add(log);
        }

        /// <summary>
        /// Keeps a DateTime already set by the caller, but the list entry always uses the time it
        /// was added.
        /// </summary>
        public static void Log(AppLog log)
        {
            var now = DateTime.Now;
            if (log.DateTime == default) log.DateTime = now;
            AppLogs.Add((now, log));
        }

        /// <summary>
        /// Returns null when nothing has been logged for the current task yet.
        /// </summary>
        public static CYROREXLog? GetCurrentTaskMainLog()
        {
            if (!TaskLogs.ContainsKey(CurrentTaskLogId)) return null;
            return new CYROREXLog
            {
                TaskLogs = TaskLogs[CurrentTaskLogId], Name = CurrentItemName,
                Status = GetTaskStatusFromLogs(TaskLogs[CurrentTaskLogId])
            };
        }

        /// <summary>
        /// Throws on an empty list because element 0 is read first. A lone Failed or
        /// SuccessSeeNotes entry is returned as it is. Otherwise: Success only means plain success;
        /// Success plus Failed means partially completed; notes without failure means
        /// SuccessSeeNotes; anything else, including a list with no Success at all, is Failed.
        /// </summary>
        public static Status GetTaskStatusFromLogs(List<TaskLog> logStatuses)
        {
            if (logStatuses[0] == null)
                return Status.Failed;

            if (logStatuses.Count == 1 && logStatuses[0].Status == Status.SuccessSeeNotes ||
                logStatuses.Count == 1 && logStatuses[0].Status == Status.Failed)
                return logStatuses[0].Status;
            
            var success = logStatuses.Any(x => x.Status == Status.Success);
            var didNotWork = logStatuses.Any(x => x.Status == Status.Failed);
            var successWithNotes = logStatuses.Any(x => x.Status == Status.SuccessSeeNotes);
            //if all success than success
            if (success && !didNotWork && !successWithNotes)
                return Status.Success;
            // if success and failiur then partially succssful
            if (success & didNotWork)
                return Status.PartiallyCompleted;
            //else then fail

            if (!didNotWork && successWithNotes || !didNotWork && successWithNotes)
                return Status.SuccessSeeNotes;
            return Status.Failed;
        }
    }
}
