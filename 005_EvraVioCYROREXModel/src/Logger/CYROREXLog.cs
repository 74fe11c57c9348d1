/*
 * Base log record that AppLog and TaskLog derive from. Name, status and notes are shared,
 * TaskLogs, DateTime and DurationMs describe a task run, and IsBundle with BundleTaskLogs describe
 * a bundle run. Each record can also carry a source and an ROI summary.
 */
using System;
using System.Collections.Generic;
using EvraVio.CYROREX.Analytics;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Logger
{
     
    public class CYROREXLog
    {
        // shared
        public string Name { get; set; }
        public Status Status { get; set; }
        public string Notes { get; set; }

        //Task Log
        public List<TaskLog> TaskLogs { get; set; }
        public DateTime DateTime { get; set; }
        public double DurationMs { get; set; }
        //bundle log
        public bool IsBundle { get; set; }
        public List<BundleTaskLog> BundleTaskLogs { get; set; }
        public LogSource Source { get; set; }
        public TaskOrBundleRunReportSummary TaskOrBundleRunReportSummary { get; set; }
    }
}
