using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Logger
{
    /// <summary>
    /// Pre-built ROI summary for a task or bundle run. The
    /// Time Saved figure is calculated as
    ///     (ViewCount + TagCount + DimensionCount + SheetCount) * MinutesPerElement
    /// </summary>
    public class TaskOrBundleRunReportSummary
    {
        public int ViewCount { get; set; }
        public int TagCount { get; set; }
        public int DimensionCount { get; set; }
        public int SheetCount { get; set; }

        public List<string> ViewNames { get; set; } = new();
        public List<string> SheetNames { get; set; } = new();

        public Dictionary<string, int> TagsByCategory { get; set; } = new();
        public Dictionary<string, int> DimensionsByCategory { get; set; } = new();

        // Bundle-only: per-task breakdown so the UI can show each child's ROI.
        public List<BundleTaskRoi> BundleBreakdown { get; set; } = new();

        /// <summary>
        /// Views, tags, dimensions and sheets count equally; the per-category dictionaries and the
        /// name lists are not included.
        /// </summary>
        public int TotalElements => ViewCount + TagCount + DimensionCount + SheetCount;

        /// <summary>
        /// Estimated minutes saved. 0.5 minute per element produced by the run.
        /// </summary>
        public const double MinutesPerElement = 0.5;

        /// <summary>
        /// Example: 3 views and 10 tags give 13 elements, times 0.5, which is 6.5 minutes.
        /// </summary>
        public double EstimatedMinutesSaved => Math.Round(TotalElements * MinutesPerElement, 1);

        public bool IsEmpty => TotalElements == 0;

        /// <summary>
        /// Adds another summary into this one, for rolling bundle children into a total. Name lists
        /// are appended without removing duplicates, and BundleBreakdown is not merged.
        /// </summary>
        public void Add(TaskOrBundleRunReportSummary other)
        {
            if (other == null) return;
            ViewCount += other.ViewCount;
            TagCount += other.TagCount;
            DimensionCount += other.DimensionCount;
            SheetCount += other.SheetCount;
            if (other.ViewNames != null) ViewNames.AddRange(other.ViewNames);
            if (other.SheetNames != null) SheetNames.AddRange(other.SheetNames);
            MergeCounts(TagsByCategory, other.TagsByCategory);
            MergeCounts(DimensionsByCategory, other.DimensionsByCategory);
        }

        private static void MergeCounts(Dictionary<string, int> target, Dictionary<string, int> source)
        {
            if (source == null) return;
            foreach (var kv in source)
            {
                // Entries with null or empty category keys are dropped; a missing key counts as 0
                // before adding.
                if (string.IsNullOrEmpty(kv.Key)) continue;
                target.TryGetValue(kv.Key, out var existing);
                target[kv.Key] = existing + kv.Value;
            }
        }
    }
}
