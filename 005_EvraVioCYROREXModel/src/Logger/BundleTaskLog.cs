/*
 * Holds per-task results inside a bundle run. BundleTaskLog carries a child task's name, status,
 * TaskLog entries, duration and ROI summary, while BundleTaskRoi pairs a task name with just its
 * summary.
 */
using System.Collections.Generic;
 using EvraVio.CYROREX.Model.Task;

 namespace EvraVio.CYROREX.Model.Logger
{
   

    public class BundleTaskLog
    {
        public string TaskName { get; set; }
        public Status Status { get; set; }
        public List<TaskLog> TaskLogs { get; set; }
        public double DurationMs { get; set; }
        public TaskOrBundleRunReportSummary TaskOrBundleRunReportSummary { get; set; }
    }

    public class BundleTaskRoi
    {
        public string TaskName { get; set; }
        public TaskOrBundleRunReportSummary Summary { get; set; }
    }
}
