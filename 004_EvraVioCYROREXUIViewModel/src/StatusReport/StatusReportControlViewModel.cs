/*
 * Builds the status report's rows from the logger's task and app logs when the view model is
 * created. Task logs give up to 10 of the most recent runs, ordered by timestamp. Each log entry
 * in a run becomes one row, and every row carries an overall run status from
 * GetTaskStatusFromLogs. App logs give up to 30 entries, newest first. An exception during
 * construction is posted as a forced analytics error event instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Analytics.Enum;

using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.UI.ViewModel.Revit;

using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Model.Task;

namespace EvraVio.CYROREX.UI.ViewModel.StatusReport
{
    public class StatusReportControlViewModel : BaseViewModel
    {
        public ObservableCollection<CYROREXLogViewModel> TaskLoggersViewModels { get; set; }
        public ObservableCollection<CYROREXLogViewModel> AppLoggersViewModels { get; set; }

        public StatusReportControlViewModel()
        {
            // If the first call throws, both collections stay null; if only the second throws,
            // AppLoggersViewModels stays null.
            try
            {
                TaskLoggersViewModels = CreateTaskLogsViewModels(CYROREXLogger.TaskLogs);
                AppLoggersViewModels = CreateAppLogsViewModels(CYROREXLogger.AppLogs);
            }
            catch (Exception ex)
            {
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(EventName.ErrorException.ToString(), AnalyticsEventStatus.Failed, new List<AnalyticsEventParam>()
                {
                    new AnalyticsEventParam(EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine("d7bc:" + ex.Message + ex.StackTrace))
                }, forcePost: true); // Analytic Event Post
            }
        }

        public ObservableCollection<CYROREXLogViewModel> CreateTaskLogsViewModels(Dictionary<(string, DateTime), List<TaskLog>> taskLogs)
        {
            ObservableCollection<CYROREXLogViewModel> logsVMs = new ObservableCollection<CYROREXLogViewModel>();
            // Keys are sorted by timestamp in ascending order and then reversed, so Take(10) keeps
            // the ten newest runs.
            foreach ((string, DateTime) key in taskLogs.Select(l => l.Key).OrderBy(l => l.Item2).Reverse().Take(10))
            {
                var status = GetTaskStatusFromLogs(taskLogs[key]);
                // This list is reset for each run, so repeated element IDs are tracked only within
                // a single run.
                List<string> elementIds = new List<string>();

                foreach (TaskLog log in taskLogs[key])
                {
                    // Only the first row for an element ID shows its name; later rows for the same
                    // ID get an empty name. For example, IDs A, A, B give names for rows 1 and 3
                    // only.
                    string elementName = elementIds.Contains(log.ElementId) ? "" : log.ElementName;
                    elementIds.Add(log.ElementId);
                    // The first argument joins the run name with its timestamp text, which gives
                    // each run its own identifier.
                    logsVMs.Add(new CYROREXLogViewModel(key.Item1 + key.Item2, log.ElementId, log.Name, elementName, status, log.Status, log.ElementAction, log.Notes, key.Item2.ToString()));
                }
            }
            return logsVMs;
        }

        public ObservableCollection<CYROREXLogViewModel> CreateAppLogsViewModels(List<(DateTime, AppLog)> appLogs)
        {
            ObservableCollection<CYROREXLogViewModel> logsVMs = new ObservableCollection<CYROREXLogViewModel>();
            // A reversed copy is taken, so the shared CYROREXLogger.AppLogs list keeps its order.
            appLogs = Enumerable.Reverse(appLogs).ToList();
            // Because the list is reversed first, these are the 30 most recent entries.
            foreach ((DateTime, AppLog) appLog in appLogs.Take(30))
            {
                AppLog l = appLog.Item2;
                logsVMs.Add(new CYROREXLogViewModel(l.AppAction, l.Name, l.Notes, l.Status, appLog.Item1.ToString()));
            }
            return logsVMs;
        }

        /// <summary>
        /// Expects at least one log, because indexing [0] on an empty list throws.
        /// </summary>
        public static Status GetTaskStatusFromLogs(List<TaskLog> logStatuses)
        {
            TaskLog firstLog = logStatuses[0];
            // A null first entry counts as a dropped run.
            if (firstLog == null)
            {
                return Status.Drop;
            }
            else if ((logStatuses.Count == 1 && firstLog.Status == Status.Failed) || (logStatuses.Count == 1 && firstLog.Status == Status.Drop))
            {
                return firstLog.Status;
            }
            else
            {
                // Rules for combined statuses: [Success, Success] gives Success, [Success, Drop]
                // gives PartiallyCompleted, [Success, Failed] gives Failed, [Failed, Drop] gives
                // Drop. A list holding none of these three statuses also gives Drop.
                bool areThereSuccessStatuses = logStatuses.Any(x => x.Status == Status.Success);
                bool areThereDropStatuses = logStatuses.Any(x => x.Status == Status.Drop);
                bool areThereFailedStatuses = logStatuses.Any(x => x.Status == Status.Failed);
                if (areThereSuccessStatuses && !areThereDropStatuses && !areThereFailedStatuses)
                    return Status.Success;
                else if (areThereSuccessStatuses && areThereDropStatuses)
                    return Status.PartiallyCompleted;
                else if (areThereFailedStatuses && !areThereDropStatuses)
                    return Status.Failed;
                else
                    return Status.Drop;

            }
        }
    }
}
