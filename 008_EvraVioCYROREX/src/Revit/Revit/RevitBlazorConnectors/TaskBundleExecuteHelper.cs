using Autodesk.Revit.DB;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Revit.Commands.Dimensions;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.Revit.Commands.Sheets;
using EvraVio.CYROREX.Revit.Commands.SmartAnnotation;
using EvraVio.CYROREX.Revit.Commands.SpotAnnotations;
using EvraVio.CYROREX.Revit.Commands.Tags;
using EvraVio.CYROREX.Revit.Commands.Views;
using EvraVio.CYROREX.Revit.Convert.UI;
using EvraVio.CYROREX.Revit.Core.Commands;
using EvraVio.CYROREX.Revit.State;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.Revit.Views;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.ViewModel.StatusReport;
using EvraVio.CYROREX.UI.Web2.Models;
using EvraVio.CYROREX.UI.Web2.Pages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Element = Autodesk.Revit.DB.Element;
using View = Autodesk.Revit.DB.View;
using ViewType = EvraVio.CYROREX.Model.Enums.ViewType;

namespace EvraVio.CYROREX.Revit.Revit.RevitBlazorConnectors
{
    /// <summary>
    /// Holds only static members, so all runs share the one CYROREXItemRunning slot and the
    /// logger's static current-task values.
    /// </summary>
    public class TaskBundleExecuteHelper
    {
        /// <summary>
        /// The item being run, read by UpdateProgress, OpenSnackbarBasedOnTaskLogs and
        /// LogAnalyticCYROREXTask instead of being passed to them. ExecuteTask, ExecuteCopilotTask
        /// and every iteration of the bundle coroutine overwrite it, and nothing here clears it
        /// afterwards.
        /// </summary>
        private static CYROREXItem CYROREXItemRunning { get; set; }
        /// <summary>
        /// Entry point for a single task. It validates By Line dimension input, may point the view
        /// selection at the active view, resolves selections, and then picks one of four routes by
        /// action: spot and smart annotation commands, dimension commands, tag commands, or a
        /// synchronous run of any other command. The first three hand view-switching step sequences
        /// to the queue along with local callbacks; the fourth queues an Action.
        /// isQuickStartTaskGenerated sets the log Source to QuickStart and makes
        /// EndQuickStartButtonRun send its message.
        /// </summary>
        public static void ExecuteTask(CYROREXTask cyrorexTask, bool isQuickStartTaskGenerated = false)
        {
            // Exceptions thrown before a run is queued, such as the By Line checks or a group
            // filter failure, land in the two catch blocks at the end. Failures during the queued
            // run are handled by the callbacks or by the try inside the queued Action, because by
            // then this method has already returned.
            try
            {
                // CYROREXItemRunning is static, so a second task started before this one finishes
                // replaces the name and id used by UpdateProgress, the snackbars and
                // LogAnalyticCYROREXTask.
                CYROREXItemRunning = cyrorexTask;
                // Paused for the whole run. Every exit below, whether success, failure callback,
                // filter failure or outer catch, sets it back to false, so any new return path
                // must do the same.
                CYROREXRegistry.Instance.IsUpdaterPaused = true;
                // The log key pairs the item id with the start time. OpenSnackbarBasedOnTaskLogs
                // later looks up exactly this key, so the tuple stored here must not be rebuilt
                // with a new time.
                CYROREXLogger.CurrentTaskLogId = (cyrorexTask.CYROREXItemId.ToString(), DateTime.Now);
                CYROREXLogger.CurrentItemName = cyrorexTask.Name;

                // By Line applies only when the settings are dimension-by-category settings. Every
                // other dimension settings object of that type goes to the else-if branch, which
                // forces ByView.
                if (cyrorexTask.DimensionSelectionMode == SelectionModeEnum.ByLine
                    && cyrorexTask.Settings is DimensionViewByCategorySettings dimensionViewByCategorySettings)
                {
                    // Exactly two selection lists are required. With fewer than two, the task is
                    // rejected as having no category. With more than two, it is rejected as using
                    // more than one category.
                    if (cyrorexTask.ElementSelectionLists.Count < 2)
                        throw new CYROREXException(Status.Failed, "Please select at least 1 category");

                    if (cyrorexTask.ElementSelectionLists.Count > 2)
                        throw new CYROREXException(Status.Failed, "By Line feature is only available when using 1 category");

                    ElementSelectionList viewSelectionList = null;
                    // After the two count checks, the count can only be 2, so this always assigns
                    // the last list, and that list's CategoryId is then tested against the two ids
                    // allowed for By Line.
                    if (cyrorexTask.ElementSelectionLists.Count.Equals(2))
                        viewSelectionList = cyrorexTask.ElementSelectionLists.LastOrDefault();

                    // By Line is supported only for grids (-2000220) and walls (-2000011)
                    if (viewSelectionList != null && (!viewSelectionList.CategoryId.Equals(-2000220)
                        && !viewSelectionList.CategoryId.Equals(-2000011)))
                    {
                        throw new CYROREXException(Status.Failed, "By Line feature is only available for the categories displayed above");
                    }

                    // Auto collision is switched off on every dimension category setting for By
                    // Line runs, overriding whatever the task stored. Group settings that are not
                    // DimensionCategorySetting are left untouched by OfType.
                    foreach (var item in dimensionViewByCategorySettings.DimensionCategoryOrGroupSettings.OfType<DimensionCategorySetting>())
                    {
                        item.AutoCollisionSelected = false;
                    }

                    // Copies the task's mode into the settings object that the dimension command
                    // reads. On this branch the value is always ByLine.
                    dimensionViewByCategorySettings.SelectionMode = cyrorexTask.DimensionSelectionMode;

                    // because by line dimension uses logic of approach selection on new views,
                    // if user use task with 'active' option, need to add first active view ID
                    // to the list of selection, otherwise this can cause problem ot override user's view that was not selected, but active
                    SelectActiveViewOrSheetFromList(cyrorexTask);
                }
                else if (cyrorexTask.Settings is DimensionViewByCategorySettings dimensionViewBySettings)
                {
                    // Non-By-Line dimension settings are reset to ByView, so a ByLine value left
                    // in stored settings from an earlier run does not carry over.
                    dimensionViewBySettings.SelectionMode = SelectionModeEnum.ByView;
                }

                // user can activate active mode with the Settings toggle / this is valid for any settings
                if (CYROREXState.Instance.IsActiveModeEnabled)
                {
                    // Runs for any action that SelectActiveViewOrSheetFromList accepts, even after
                    // the By Line call above. A second call clears the same list and sets it to
                    // the same active view, so the result does not change.
                    SelectActiveViewOrSheetFromList(cyrorexTask);
                }

                // get filters when necessary
                Dictionary<string, List<string>> taskInputs = GetSelectedIdsForTaskExecution(
                    cyrorexTask, cyrorexTask.ElementSelectionLists.ToList(), out bool filterFailed);
                // Filter errors were already logged and reported to analytics inside
                // GetSelectedIdsForTaskExecution. The updater is resumed and a quick start run
                // ended before returning.
                if (filterFailed)
                {
                    CYROREXRegistry.Instance.IsUpdaterPaused = false;
                    EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                    RevitBlazorRevitSide.OpenSnackBar(
                        "Task failed, see report for more details.",
                        ReportType.Fail);
                    return;
                }

                // run the command
                List<CYROREXElementUnit> cyroRexElementUnits = taskInputs.Values
                   .SelectMany(ids => ids.Select(i => new CYROREXElementUnit { InputUniqueIds = new List<string>() { i } })).ToList();
                // Dimension groups are built for Dimension tasks only. For any other action this
                // returns an empty group object. A group filter failure throws CYROREXException, which
                // is caught by the outer handler.
                CYROREXGroupElementUnits groupElementUnits = GetCYROREXElementUnitsFromDimensionGroupLists(cyrorexTask);

                // Spot elevation, spot coordinate and smart annotate share one route. Callbacks
                // are defined here and the command's step sequence is queued, so this method
                // returns before the command runs. The success report on this route carries no run
                // report summary, unlike the dimension and tag routes.
                if (cyrorexTask.Action == ItemAction.SpotElevation
                    || cyrorexTask.Action == ItemAction.SpotCoordinate
                    || cyrorexTask.Action == ItemAction.SmartAnnotate)
                {
                    // Local function passed as the progress callback. It reads CYROREXItemRunning
                    // each time it is called, not when the callback is created.
                    void updateProgress(int progress) => UpdateProgress(progress);

                    // The command's output argument is not read on this route. The report uses the
                    // last entry in CYROREXLogger.TaskLogs as this run's logs, named after the
                    // task and timed by that entry's key.
                    void onSuccess(List<CYROREXElementUnit> output)
                    {
                        var cyrorexItemId = CYROREXLogger.TaskLogs.LastOrDefault().Key;
                        // The key is a (string, DateTime) tuple. On an empty TaskLogs collection,
                        // LastOrDefault yields (null, default), which this test treats as "nothing
                        // logged", so no report entry is added.
                        if (cyrorexItemId.Item1 != null || cyrorexItemId.Item2 != default)
                        {
                            var taskLogs = CYROREXLogger.TaskLogs.LastOrDefault().Value;
                            if (taskLogs != null)
                            {
                                RevitBlazorRevitSide.AddCYROREXLog(
                                    new CYROREXLog()
                                    {
                                        Name = cyrorexTask.Name,
                                        TaskLogs = taskLogs,
                                        DateTime = CYROREXLogger.TaskLogs.LastOrDefault().Key.Item2,
                                        Source = isQuickStartTaskGenerated ? LogSource.QuickStart : LogSource.Standard
                                    });
                            }
                        }
                        // After the updater resumes, the analytics event is posted. The snackbar
                        // is then chosen from the logs under CurrentTaskLogId, not the last entry
                        // used above, so no snackbar appears when this run logged nothing under
                        // its own key. Progress is closed at 100 last, before the quick start end.
                        CYROREXRegistry.Instance.IsUpdaterPaused = false;
                        LogAnalyticCYROREXTask();
                        OpenSnackbarBasedOnTaskLogs(CYROREXLogger.CurrentTaskLogId);
                        UpdateProgress(100);
                        EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                    }

                    // Failures on this route add no report entry and post no analytics event. The
                    // snackbar is the only report: it shows the exception text for
                    // CYROREXException and a generic message for anything else.
                    void onException(Exception ex)
                    {
                        UpdateProgress(100);
                        EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                        CYROREXRegistry.Instance.IsUpdaterPaused = false;
                        if (ex is CYROREXException)
                        {
                            RevitBlazorRevitSide.OpenSnackBar(ex.Message, ReportType.Fail);
                        }
                        else
                        {
                            RevitBlazorRevitSide.OpenSnackBar(
                                "Task failed, see report for more details.",
                                ReportType.Fail);
                        }
                    }

                    // The nested conditional picks the command. SpotElevation and SmartAnnotate
                    // are tested explicitly, so SpotCoordinate is the remaining case of the outer
                    // check. Each ExecuteWithViewSwitching call receives the same units and
                    // callbacks and returns the sequence that is queued.
                    RevitExecutionQueue.Enqueue(
                        cyrorexTask.Action == ItemAction.SpotElevation
                            ? new SpotElevationCommand().ExecuteWithViewSwitching(
                                cyrorexTask.Settings, cyroRexElementUnits, updateProgress, onSuccess, onException)
                            : cyrorexTask.Action == ItemAction.SmartAnnotate
                                ? new SmartAnnotateCommand().ExecuteWithViewSwitching(
                                    cyrorexTask.Settings, cyroRexElementUnits, updateProgress, onSuccess, onException)
                                : new SpotCoordinateCommand().ExecuteWithViewSwitching(
                                    cyrorexTask.Settings, cyroRexElementUnits, updateProgress, onSuccess, onException));
                    // Returning here skips the dimension, tag and synchronous dispatch below.
                    return;
                }

                // By Line dimension tasks skip this path and run synchronously through
                // ExecuteCommandBasedOnCYROREXTask in the else branch.
                if (cyrorexTask.Action == ItemAction.Dimension
                    && cyrorexTask.DimensionSelectionMode != SelectionModeEnum.ByLine)
                {
                    void updateProgress(int progress) => UpdateProgress(progress);

                    // Follows the same steps as the spot route's success callback. In addition, it
                    // builds a run report summary from the command output and the task logs, which
                    // gives the report dimension counts by category.
                    void onSuccess(List<CYROREXElementUnit> output)
                    {
                        var cyrorexItemId = CYROREXLogger.TaskLogs.LastOrDefault().Key;
                        if (cyrorexItemId.Item1 != null || cyrorexItemId.Item2 != default)
                        {
                            var taskLogs = CYROREXLogger.TaskLogs.LastOrDefault().Value;
                            if (taskLogs != null)
                            {
                                // Counts output ids and falls back to successful log lines when
                                // there are none; for example, two units with 4 and 6 output ids
                                // give DimensionCount 10.
                                var taskOrBundleRunReportSummary = BuildTaskOrBundleRunReportSummary(cyrorexTask, output, taskLogs);
                                RevitBlazorRevitSide.AddCYROREXLog(
                                    new CYROREXLog()
                                    {
                                        Name = cyrorexTask.Name,
                                        TaskLogs = taskLogs,
                                        DateTime = CYROREXLogger.TaskLogs.LastOrDefault().Key.Item2,
                                        Source = isQuickStartTaskGenerated ? LogSource.QuickStart : LogSource.Standard,
                                        TaskOrBundleRunReportSummary = taskOrBundleRunReportSummary
                                    });
                            }
                        }
                        CYROREXRegistry.Instance.IsUpdaterPaused = false;
                        LogAnalyticCYROREXTask();
                        OpenSnackbarBasedOnTaskLogs(CYROREXLogger.CurrentTaskLogId);
                        UpdateProgress(100);
                        EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                    }

                    // Progress at 100, the quick start end and the updater resume come before any
                    // reporting, so they happen whichever kind of exception arrives.
                    void onException(Exception ex)
                    {
                        UpdateProgress(100);
                        EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                        CYROREXRegistry.Instance.IsUpdaterPaused = false;

                        if (ex is CYROREXException)
                        {
                            RevitBlazorRevitSide.OpenSnackBar(ex.Message, ReportType.Fail);

                            // Only CYROREXException failures post TaskFailed here. Other exceptions
                            // are written to the report with Error status and no analytics event
                            // is posted.
                            CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                                nameof(EventName.ErrorCYROREX),
                                AnalyticsEventStatus.Failed,
                                new List<AnalyticsEventParam>
                                {
                                    new AnalyticsEventParam(nameof(EventProperty.Message), AnalyticsHelper.TrimErrorAndGetLine("edea:"+ex.Message+ ex.StackTrace)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any()).ToString() ),
                                    new AnalyticsEventParam(nameof(EventProperty.FileUsed), cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any()).ToString() )
                                },
                                notify: false);
                        }
                        else
                        {
                            // Any other exception reuses the last logged entry as the failure
                            // report, with Status set to Failed and without a Source or summary.
                            // If nothing was logged, only the generic snackbar appears.
                            var cyrorexItemId = CYROREXLogger.TaskLogs.LastOrDefault().Key;

                            if (cyrorexItemId.Item1 != null || cyrorexItemId.Item2 != default)
                            {
                                var taskLogs = CYROREXLogger.TaskLogs.LastOrDefault().Value;
                                if (taskLogs != null)
                                {
                                    RevitBlazorRevitSide.AddCYROREXLog(
                                        new CYROREXLog()
                                        {
                                            Name = cyrorexTask.Name,
                                            TaskLogs = taskLogs,
                                            DateTime = CYROREXLogger.TaskLogs.LastOrDefault().Key.Item2,
                                            Status = Status.Failed
                                        });
                                }
                            }
                            RevitBlazorRevitSide.OpenSnackBar(
                                "Task failed, see report for more details.",
                                ReportType.Fail);
                        }
                    }

                    // Only the dimension command also receives the group units built earlier; the
                    // spot and tag commands take none.
                    RevitExecutionQueue.Enqueue(
                        new DimensionViewsByCategoryCommand().ExecuteWithViewSwitching(
                            cyrorexTask.Settings,
                            cyroRexElementUnits,
                            groupElementUnits,
                            updateProgress,
                            onSuccess,
                            onException));
                }
                else if (cyrorexTask.Action == ItemAction.Tag)
                {
                    // The tag callbacks below repeat the dimension ones step for step, including
                    // the run report summary and the split between CYROREXException and other
                    // failures. A change to one set usually belongs in the other too.
                    void updateProgress(int progress) => UpdateProgress(progress);

                    void onSuccess(List<CYROREXElementUnit> output)
                    {
                        var cyrorexItemId = CYROREXLogger.TaskLogs.LastOrDefault().Key;
                        if (cyrorexItemId.Item1 != null || cyrorexItemId.Item2 != default)
                        {
                            var taskLogs = CYROREXLogger.TaskLogs.LastOrDefault().Value;
                            if (taskLogs != null)
                            {
                                var taskOrBundleRunReportSummary = BuildTaskOrBundleRunReportSummary(cyrorexTask, output, taskLogs);
                                RevitBlazorRevitSide.AddCYROREXLog(
                                    new CYROREXLog()
                                    {
                                        Name = cyrorexTask.Name,
                                        TaskLogs = taskLogs,
                                        DateTime = CYROREXLogger.TaskLogs.LastOrDefault().Key.Item2,
                                        Source = isQuickStartTaskGenerated ? LogSource.QuickStart : LogSource.Standard,
                                        TaskOrBundleRunReportSummary = taskOrBundleRunReportSummary
                                    });
                            }
                        }
                        CYROREXRegistry.Instance.IsUpdaterPaused = false;
                        LogAnalyticCYROREXTask();
                        OpenSnackbarBasedOnTaskLogs(CYROREXLogger.CurrentTaskLogId);
                        UpdateProgress(100);
                        EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                    }

                    void onException(Exception ex)
                    {
                        UpdateProgress(100);
                        EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                        CYROREXRegistry.Instance.IsUpdaterPaused = false;
                        if (ex is CYROREXException)
                        {
                            RevitBlazorRevitSide.OpenSnackBar(ex.Message, ReportType.Fail);

                            CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                                nameof(EventName.ErrorCYROREX),
                                AnalyticsEventStatus.Failed,
                                new List<AnalyticsEventParam>
                                {
                                    new AnalyticsEventParam(nameof(EventProperty.Message), AnalyticsHelper.TrimErrorAndGetLine("edea:"+ex.Message+ ex.StackTrace)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any()).ToString() ),
                                    new AnalyticsEventParam(nameof(EventProperty.FileUsed), cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any()).ToString() )
                                },
                                notify: false);
                        }
                        else
                        {
                            var cyrorexItemId = CYROREXLogger.TaskLogs.LastOrDefault().Key;
                            if (cyrorexItemId.Item1 != null || cyrorexItemId.Item2 != default)
                            {
                                var taskLogs = CYROREXLogger.TaskLogs.LastOrDefault().Value;
                                if (taskLogs != null)
                                {
                                    RevitBlazorRevitSide.AddCYROREXLog(
                                        new CYROREXLog()
                                        {
                                            Name = cyrorexTask.Name,
                                            TaskLogs = taskLogs,
                                            DateTime = CYROREXLogger.TaskLogs.LastOrDefault().Key.Item2,
                                            Status = Status.Failed
                                        });
                                }
                            }
                            RevitBlazorRevitSide.OpenSnackBar(
                                "Task failed, see report for more details.",
                                ReportType.Fail);
                        }
                    }

                    // The tag command receives the per-id units, the callbacks and no group units.
                    RevitExecutionQueue.Enqueue(
                        new TagViewsByCategoryCommand().ExecuteWithViewSwitching(
                            cyrorexTask.Settings,
                            cyroRexElementUnits,
                            updateProgress,
                            onSuccess,
                            onException));
                }
                else
                {
                    // All other actions, including By Line dimension tasks, run as one Action on
                    // ThreadRouter.Main. ExecuteCommandBasedOnCYROREXTask picks and runs the
                    // command synchronously. Errors are caught inside the Action because the outer
                    // catch blocks have already been left by the time it runs.
                    RevitExecutionQueue.Enqueue(
                        new Action(() =>
                        {
                        try
                        {
                            // UpdateProgress is passed as a method group. The returned list is
                            // null when no command matches the action;
                            // BuildTaskOrBundleRunReportSummary accepts a null output.
                            var output = ExecuteCommandBasedOnCYROREXTask(cyrorexTask, cyrorexTask.Settings, cyroRexElementUnits, groupElementUnits, UpdateProgress);
                            var cyrorexItemId = CYROREXLogger.TaskLogs.LastOrDefault().Key;
                            if (cyrorexItemId.Item1 != null || cyrorexItemId.Item2 != default)
                            {
                                var taskLogs = CYROREXLogger.TaskLogs.LastOrDefault().Value;
                                if (taskLogs != null)
                                {
                                    var taskOrBundleRunReportSummary = BuildTaskOrBundleRunReportSummary(cyrorexTask, output, taskLogs);
                                    RevitBlazorRevitSide.AddCYROREXLog(
                                        new CYROREXLog()
                                        {
                                            Name = cyrorexTask.Name,
                                            TaskLogs = taskLogs,
                                            DateTime = CYROREXLogger.TaskLogs.LastOrDefault().Key.Item2,
                                            Source = isQuickStartTaskGenerated ? LogSource.QuickStart : LogSource.Standard,
                                            TaskOrBundleRunReportSummary = taskOrBundleRunReportSummary
                                        });
                                }
                            }


                            CYROREXRegistry.Instance.IsUpdaterPaused = false;
                            // Only Create tasks push new views or sheets into the page and the
                            // shared view model. UpdateElementInTheUIBasedOnActionObject returns
                            // early when the output holds no views.
                            if (cyrorexTask.Action == ItemAction.Create)
                            {
                                UpdateElementInTheUIBasedOnActionObject(cyrorexTask.ActionObject, output);
                            }

                            LogAnalyticCYROREXTask();
                            OpenSnackbarBasedOnTaskLogs(CYROREXLogger.CurrentTaskLogId);
                            UpdateProgress(100);
                            EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                        }
                        catch (CYROREXException ex)
                        {
                            UpdateProgress(100);
                            EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                            CYROREXRegistry.Instance.IsUpdaterPaused = false;
                            RevitBlazorRevitSide.OpenSnackBar(ex.Message, ReportType.Fail);

                            CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                                nameof(EventName.ErrorCYROREX),
                                AnalyticsEventStatus.Failed,
                                new List<AnalyticsEventParam>
                                {
                                    new AnalyticsEventParam(nameof(EventProperty.Message), AnalyticsHelper.TrimErrorAndGetLine("edea:"+ex.Message+ ex.StackTrace)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any()).ToString() ),
                                    new AnalyticsEventParam(nameof(EventProperty.FileUsed), cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any()).ToString() )
                                },
                                notify: false);
                        }
                        catch (Exception)
                        {
                            UpdateProgress(100);
                            EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                            CYROREXRegistry.Instance.IsUpdaterPaused = false;
                            var cyrorexItemId = CYROREXLogger.TaskLogs.LastOrDefault().Key;
                            if (cyrorexItemId.Item1 != null || cyrorexItemId.Item2 != default)
                            {
                                var taskLogs = CYROREXLogger.TaskLogs.LastOrDefault().Value;
                                if (taskLogs != null)
                                {
                                    RevitBlazorRevitSide.AddCYROREXLog(
                                        new CYROREXLog()
                                        {
                                            Name = cyrorexTask.Name,
                                            TaskLogs = taskLogs,
                                            DateTime = CYROREXLogger.TaskLogs.LastOrDefault().Key.Item2,
                                            Status = Status.Failed
                                        });
                                }
                            }
                            RevitBlazorRevitSide.OpenSnackBar(
                                "Task failed, see report for more details.",
                                ReportType.Fail);
                        }
                        }),
                        ThreadRouter.Main);
                }
            }
            catch (CYROREXException ex)
            {
                // Reached only for errors raised before anything is queued. No callback will run,
                // so the updater resume and the quick start end must happen here.
                CYROREXRegistry.Instance.IsUpdaterPaused = false;
                EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);

                // Builds a failed parent entry with one child line that carries the message, so
                // the report shows the task even though no command ran.
                RevitBlazorRevitSide.AddCYROREXLog(
                    new TaskLog()
                    {
                        Name = cyrorexTask.Name,
                        Status = Status.Failed,
                        Notes = ex.Message,
                        TaskLogs = new List<TaskLog>()
                        {
                            new TaskLog()
                            {
                                TaskName=cyrorexTask.Name,
                                ElementName = cyrorexTask.Name,
                                Status = Status.Failed,
                                Notes = ex.Message
                            }
                        }
                    });
                // Pre-run CYROREXException messages, such as the By Line rules, are shown as a
                // notification rather than a failure snackbar.
                RevitBlazorRevitSide.OpenSnackBar(ex.Message, ReportType.Notification);
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                    nameof(EventName.ErrorCYROREX),
                    AnalyticsEventStatus.Failed,
                    new List<AnalyticsEventParam>
                    {
                                    new AnalyticsEventParam(nameof(EventProperty.Message), AnalyticsHelper.TrimErrorAndGetLine("edea:"+ex.Message+ ex.StackTrace)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any()).ToString() ),
                                    new AnalyticsEventParam(nameof(EventProperty.FileUsed), cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any()).ToString() )
                    },
                    notify: false);
            }
            catch (Exception ex)
            {
                // Unexpected errors keep the full exception text, including the stack trace, in
                // the parent Notes and only the message in the child line.
                CYROREXRegistry.Instance.IsUpdaterPaused = false;
                EndQuickStartButtonRun(isQuickStartTaskGenerated, cyrorexTask);
                RevitBlazorRevitSide.AddCYROREXLog(
                    new TaskLog()
                    {
                        Name = cyrorexTask.Name,
                        Status = Status.Failed,
                        Notes = ex.ToString(),
                        TaskLogs = new List<TaskLog>()
                        {
                            new TaskLog()
                            {
                                TaskName=cyrorexTask.Name,
                                ElementName = cyrorexTask.Name,
                                Status = Status.Failed,
                                Notes = ex.Message
                            }
                        }
                    });
                RevitBlazorRevitSide.OpenSnackBar(
                    "Task failed, see report for more details.",
                    ReportType.Fail);
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                    nameof(EventName.ErrorCYROREX),
                    AnalyticsEventStatus.Failed,
                    new List<AnalyticsEventParam>
                    {
                                    new AnalyticsEventParam(nameof(EventProperty.Message), AnalyticsHelper.TrimErrorAndGetLine("edea:"+ex.Message+ ex.StackTrace)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any()).ToString() ),
                                    new AnalyticsEventParam(nameof(EventProperty.FileUsed), cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any()).ToString() )
                    },
                    notify: false);
            }
        }

        /// <summary>
        /// Does nothing unless isPreset is true. Otherwise it tells the page the quick start run
        /// has ended. The task is sent as JSON with a $type name on every object
        /// (TypeNameHandling.Objects, short assembly names), so derived settings types can be told
        /// apart on the receiving side. With no task, the payload is an empty string.
        /// </summary>
        public static void EndQuickStartButtonRun(bool isPreset, CYROREXTask cyrorexTask = null)
        {
            if (!isPreset)
                return;

            var cyrorexTaskString = "";

            if (cyrorexTask != null)
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Objects,
                    TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
                };

                cyrorexTaskString = JsonConvert.SerializeObject(cyrorexTask, settings);
            }

            CYROREXPage.SendMessage(new PostMessage(RevitToBlazorFunctions.QuickStartButtonEnded.ToString(), cyrorexTaskString));
        }

        /// <summary>
        /// For Tag, Dimension, SpotElevation, SpotCoordinate and SmartAnnotate tasks, replaces the
        /// selection of the view list with the single active graphical view. For sheet tasks that
        /// have no view list, the sheet list is used instead. A list passed in is used only if its
        /// category is view or sheet; any other list leaves the task unchanged. When no list is
        /// found, nothing changes.
        /// </summary>
        private static void SelectActiveViewOrSheetFromList(CYROREXTask cyrorexTask, ElementSelectionList viewSelectionList = null)
        {
            if ((cyrorexTask.Action != ItemAction.Tag) &&
                (cyrorexTask.Action != ItemAction.Dimension) &&
                (cyrorexTask.Action != ItemAction.SpotElevation) &&
                (cyrorexTask.Action != ItemAction.SpotCoordinate) &&
                (cyrorexTask.Action != ItemAction.SmartAnnotate)
                )
                return;

            // The bundle coroutine passes each selection list in turn, so lists of other
            // categories return here untouched.
            if (viewSelectionList != null &&
                (
                    viewSelectionList.CategoryId != EnumToIntConverter.ViewCategoryEnum &&
                    viewSelectionList.CategoryId != EnumToIntConverter.SheetCategoryEnum
                    ))
                return;

            if (viewSelectionList == null)
                viewSelectionList = cyrorexTask.ElementSelectionLists.FirstOrDefault(x => x.CategoryId.Equals(EnumToIntConverter.ViewCategoryEnum));

            if (viewSelectionList == null && cyrorexTask.ActionObject == TaskObject.Sheet)
                viewSelectionList = cyrorexTask.ElementSelectionLists.FirstOrDefault(x => x.CategoryId.Equals(EnumToIntConverter.SheetCategoryEnum));

            if (viewSelectionList == null)
                return;

            // Cleared before the active view is read, so when no active view is found the list is
            // left empty rather than keeping its old selection.
            viewSelectionList.SelectedFilteredElements.Clear();

            // assign the active view as user's choice
            var activeView = RevitState.Document.ActiveView;
            // When a UI application is available, its ActiveGraphicalView takes precedence over
            // the document's ActiveView.
            if (RevitState.UiApplication != null)
                activeView = RevitState.UiApplication.ActiveUIDocument.ActiveGraphicalView;

            if (activeView == null)
                return;

            // Assigns a new list object rather than adding to the cleared one, so other holders of
            // the old list object do not see the active view.
            viewSelectionList.SelectedFilteredElements = new List<string>() { activeView.UniqueId };
        }

        /// <summary>
        /// Posts one completion analytics event for the item in CYROREXItemRunning, choosing the event
        /// name from the action, action object and project element. This is async void, so callers
        /// do not wait for it and any exception after the first await cannot be observed by them.
        /// Because CYROREXItemRunning is read at call time, a task started in between changes which
        /// item is reported. Combinations that match no branch post nothing.
        /// </summary>
        private static async void LogAnalyticCYROREXTask()
        {
            var cyrorexTaskData = CYROREXItemRunning;
            // Items that are not a CYROREXTask, and action combinations matched by no branch
            // below, post nothing.
            if (cyrorexTaskData is not CYROREXTask cyrorexTask)
            {
                cyrorexTask = null;
                return;
            }

            if ((cyrorexTask.Action == ItemAction.Create) &&
                (cyrorexTask.ActionObject == TaskObject.View))
            {
                if (cyrorexTask.Settings is not ViewCreationSettings viewCreationSettings)
                {
                    cyrorexTask = null;
                    return;
                }

                // CreatedByUser is "True" when any selection list has manually picked elements.
                // FileUsed is "True" when any list has Revit models selected. Each later branch
                // builds the same two parameters.
                var eventParamList = new List<AnalyticsEventParam>();
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), (cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any())).ToString()));
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.FileUsed), (cyrorexTask.ElementSelectionLists.OfType<ElementSelectionList>().Any(x => x.RevitModelsSelected.Any())).ToString()));

                // Only view settings with MakeView set add a flag. Each added flag is the string
                // "True" under the view type's property name.
                foreach (var view in viewCreationSettings.AllViewCreationSettings)
                {
                    if (!view.MakeView)
                        continue;
                    if (view.ViewType == ViewType.Plan)
                        eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.view_type_floorplan), (true).ToString()));
                    else if (view.ViewType == ViewType.Section)
                        eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.view_type_section), (true).ToString()));
                    else if (view.ViewType == ViewType.Schedule)
                        eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.view_type_schedule), (true).ToString()));
                    else if (view.ViewType == ViewType.Detail)
                        eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.details), (true).ToString()));
                    else if (view.ViewType == ViewType.Elevation)
                        eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.view_type_elevation), (true).ToString()));
                    else if (view.ViewType == ViewType.DraftingViews)
                        eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.DraftingView), (true).ToString()));
                    else if (view.ViewType == ViewType.AreaPlan)
                        eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.view_type_areaplan), (true).ToString()));
                    else if (view.ViewType == ViewType.Schedule)
                        eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.view_type_schedule), (true).ToString()));
                }

                // Defaults to the level event name. ScopeBox, Room, Category and Assembly project
                // elements each replace it with their own name; any other value keeps the level
                // name.
                EventName key = EventName.create_views_level;
                var value = key.ToString();

                if (cyrorexTask.ProjectElement == TaskObject.ScopeBox)
                {
                    key = EventName.create_views_scopebox;
                    value = key.ToString();
                }
                else if (cyrorexTask.ProjectElement == TaskObject.Room)
                {
                    key = EventName.create_views_room;
                    value = key.ToString();
                }
                else if (cyrorexTask.ProjectElement == TaskObject.Category)
                {
                    key = EventName.create_views_category;
                    value = key.ToString();
                }
                else if (cyrorexTask.ProjectElement == TaskObject.Assembly)
                {
                    key = EventName.create_views_assembly;
                    value = key.ToString();
                }

                _ = CYROREXState.Instance.AreAnalyticsEnabled;
                _ = CYROREXState.Instance.AreAnalyticsAccepted;
                _ = CYROREXState.Instance.AreAnalyticsValuesSet;

                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(value, AnalyticsEventStatus.Succeeded, eventParamList, notify: false);
                cyrorexTask = null;
                cyrorexTaskData = null;
                eventParamList = null;
            }
            else if ((cyrorexTask.Action == ItemAction.Create) &&
                (cyrorexTask.ActionObject == TaskObject.Legend) &&
                (cyrorexTask.ProjectElement == TaskObject.Category))
            {
                // Legend creation reports only when the project element is Category; legends built
                // from anything else post nothing.
                var eventParamList = new List<AnalyticsEventParam>();
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), (cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any())).ToString()));
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.FileUsed), (cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any())).ToString()));

                var value = nameof(EventName.create_legend_category);

                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(value, AnalyticsEventStatus.Succeeded, eventParamList, notify: false);
                cyrorexTask = null;
                cyrorexTaskData = null;
                eventParamList = null;
            }
            else if ((cyrorexTask.Action == ItemAction.Create) &&
                (cyrorexTask.ActionObject == TaskObject.Sheet))
            {
                var eventParamList = new List<AnalyticsEventParam>();
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), (cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any())).ToString()));
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.FileUsed), (cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any())).ToString()));

                // Uses the same project-element mapping as view creation, with sheet event names
                // and the level name as the default.
                var key = EventName.create_sheets_level;
                var value = key.ToString();

                if (cyrorexTask.ProjectElement == TaskObject.ScopeBox)
                {
                    key = EventName.create_sheets_scopebox;
                    value = key.ToString();
                }
                else if (cyrorexTask.ProjectElement == TaskObject.Room)
                {
                    key = EventName.create_sheets_room;
                    value = key.ToString();
                }
                else if (cyrorexTask.ProjectElement == TaskObject.Category)
                {
                    key = EventName.create_sheets_category;
                    value = key.ToString();
                }
                else if (cyrorexTask.ProjectElement == TaskObject.Assembly)
                {
                    key = EventName.create_sheets_assembly;
                    value = key.ToString();
                }

                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(value, AnalyticsEventStatus.Succeeded, eventParamList, notify: false);
                cyrorexTask = null;
                cyrorexTaskData = null;
                eventParamList = null;
            }
            else if ((cyrorexTask.Action == ItemAction.Dimension) &&
                (cyrorexTask.ProjectElement == TaskObject.Category))
            {
                if (cyrorexTask.Settings is not DimensionViewByCategorySettings dimensionViewByCategorySettings)
                {
                    cyrorexTask = null;
                    return;
                }

                var eventParamList = new List<AnalyticsEventParam>();
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), (cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any())).ToString()));
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.FileUsed), (cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any())).ToString()));
                // SelectedCategories joins the CategoryId values of lists that allow category
                // change with ", ". For example, lists with ids 5 and 9 give "5, 9".
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.SelectedCategories), string.Join(", ", cyrorexTask.ElementSelectionLists?.Where(x => x.AllowCategoryChange).Select(c => c.CategoryId))));
                // Reports the mode as it was last set on the settings object. ExecuteTask sets it
                // before running; other entry points leave the stored value.
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.SelectionMode), dimensionViewByCategorySettings.SelectionMode.ToString()));

                var value = nameof(EventName.dimension_views_category);
                // The same dimension event is split into view and sheet variants by ActionObject.
                if (cyrorexTask.ActionObject == TaskObject.Sheet)
                {
                    value = nameof(EventName.dimension_sheets_category);
                }

                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(value, AnalyticsEventStatus.Succeeded, eventParamList, notify: false);
                cyrorexTask = null;
                cyrorexTaskData = null;
                eventParamList = null;
            }
            else if ((cyrorexTask.Action == ItemAction.Tag) &&
                (cyrorexTask.ProjectElement == TaskObject.Category))
            {
                if (cyrorexTask.Settings is not TagCreationSettings tagCreationSettings)
                {
                    cyrorexTask = null;
                    return;
                }

                var eventParamList = new List<AnalyticsEventParam>();
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), (cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any())).ToString()));
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.FileUsed), (cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any())).ToString()));
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.SelectedCategories), string.Join(", ", cyrorexTask.ElementSelectionLists?.Where(x => x.AllowCategoryChange).Select(c => c.CategoryId))));
                // collision_usage is "True" when any tag category setting has auto collision
                // selected.
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.collision_usage), tagCreationSettings.TagCategorySettings.Any(x => x.AutoCollisionSelected).ToString()));

                var value = nameof(EventName.tag_views_category);
                if (cyrorexTask.ActionObject == TaskObject.Sheet)
                {
                    value = nameof(EventName.tag_sheets_category);
                }

                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(value, AnalyticsEventStatus.Succeeded, eventParamList, notify: false);
                cyrorexTask = null;
                cyrorexTaskData = null;
                eventParamList = null;
            }
            else if ((cyrorexTask.Action == ItemAction.Place) &&
                (cyrorexTask.ActionObject == TaskObject.View))
            {
                var eventParamList = new List<AnalyticsEventParam>();
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), (cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any())).ToString()));
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.FileUsed), (cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any())).ToString()));

                // Placing views on sheets posts one fixed event name, with only the two selection
                // flags.
                var value = nameof(EventName.place_views_sheet);

                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(value, AnalyticsEventStatus.Succeeded, eventParamList, notify: false);
                cyrorexTask = null;
                cyrorexTaskData = null;
                eventParamList = null;
            }
            else if (cyrorexTask.Action == ItemAction.Import)
            {
                // Any Import task, whatever its objects, posts the spreadsheet import event.
                var eventParamList = new List<AnalyticsEventParam>();
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.CreatedByUser), (cyrorexTask.ElementSelectionLists.Any(x => x.ElementsSelectedManually.Any())).ToString()));
                eventParamList.Add(new AnalyticsEventParam(nameof(EventProperty.FileUsed), (cyrorexTask.ElementSelectionLists.Any(x => x.RevitModelsSelected.Any())).ToString()));

                var value = nameof(EventName.Import_sheets_spreadsheet);

                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(value, AnalyticsEventStatus.Succeeded, eventParamList, notify: false);
                cyrorexTask = null;
                cyrorexTaskData = null;
                eventParamList = null;
            }
        }

        /// <summary>
        /// Runs a task that was built from an assistant request. Unlike ExecuteTask, it skips the
        /// By Line checks and active mode. For Dimension and Tag tasks whose first selection is
        /// empty, it fills that selection from the active view, or from the views placed on an
        /// active sheet. It adjusts settings through
        /// SetUniqueSettingsBasedOnTaskSelectedAndSettings and always runs the command
        /// synchronously in one queued Action. Outcomes go to the assistant chat and a copilot_run
        /// analytics event, and every path ends the run with EndCopilotRun.
        /// </summary>
        public static void ExecuteCopilotTask(CYROREXTask cyrorexTask, string request, CYROREXCopilotPage copilotPage)
        {
            CYROREXItemRunning = cyrorexTask;
            try
            {
                CYROREXItemRunning = cyrorexTask;
                CYROREXRegistry.Instance.IsUpdaterPaused = true;
                CYROREXLogger.CurrentTaskLogId = (cyrorexTask.CYROREXItemId.ToString(), DateTime.Now);
                CYROREXLogger.CurrentItemName = cyrorexTask.Name;

                // get filters when necessary
                Dictionary<string, List<string>> selectedElementIds = GetSelectedIdsForTaskExecution(
                    cyrorexTask, cyrorexTask.ElementSelectionLists.ToList(), out bool filterFailed);

                // if no views were selected when user left blank in Revit UI
                // view or sheet can be the current one, only when:
                //				- the action is Dimension or Tag
                // and when:
                //				- there is no view selected
                if (selectedElementIds.Any() && !selectedElementIds.FirstOrDefault().Value.Any())
                {
                    // Only the first dictionary entry is checked for emptiness; entries for other
                    // categories are not looked at.
                    if (cyrorexTask.Action == ItemAction.Dimension
                        || cyrorexTask.Action == ItemAction.Tag)
                    {
                        // On a sheet, the views placed on it that can take dimensions are added to
                        // the first list's SelectedFilteredElements, and the ids are resolved
                        // again. Those ids are picked up only if that list does not allow category
                        // change, because only such lists read SelectedFilteredElements. A filter
                        // failure in this second pass is discarded.
                        if (RevitState.Document.ActiveView is ViewSheet)
                        {
                            FindOutViewOrSheetEquivalentTask(cyrorexTask);
                            selectedElementIds = GetSelectedIdsForTaskExecution(
                                cyrorexTask, cyrorexTask.ElementSelectionLists.ToList(), out _);
                        }
                        else
                        {
                            // update with the current view
                            // assign the active view as user's choice
                            var firstEntry = selectedElementIds.FirstOrDefault();
                            if (firstEntry.Value == null)
                            {
                                selectedElementIds[firstEntry.Key] = new();
                            }
                            var entryToUpdate = selectedElementIds.FirstOrDefault();

                            // Adds to the list object held in the dictionary. When that entry came
                            // from a list without category change, this object is the list's own
                            // SelectedFilteredElements, so the task's selection list gains the
                            // active view as well.
                            entryToUpdate.Value.Add(RevitState.Document.ActiveView.UniqueId);
                        }
                    }
                }

                // Runs before the filter check, so the settings adjustments are already made when
                // a filter failure then stops the run.
                SetUniqueSettingsBasedOnTaskSelectedAndSettings(cyrorexTask);
                // verify when there is a filter error
                if (filterFailed)
                {
                    // A filter failure stops the run; the error was logged during selection.
                    CYROREXRegistry.Instance.IsUpdaterPaused = false;
                    // No snackbar or assistant message is shown on this path; the report entry
                    // written during selection is the only trace.
                    RevitBlazorCopilotSide.EndCopilotRun();
                    return;
                }

                // A group filter failure throws CYROREXException here, which the outer catch
                // handles.
                CYROREXGroupElementUnits groupElementUnits = GetCYROREXElementUnitsFromDimensionGroupLists(cyrorexTask);

                RevitExecutionQueue.Enqueue(
                new Action(() =>
                {
                    try
                    {
                        // Units are built inside the Action, one per id, from the dictionary as it
                        // stands when the queue runs it.
                        var output = ExecuteCommandBasedOnCYROREXTask(
                            cyrorexTask,
                            cyrorexTask.Settings,
                            selectedElementIds.Values
                                .SelectMany(ids => ids.Select(i => new CYROREXElementUnit { InputUniqueIds = new List<string>() { i } })).ToList(),
                            groupElementUnits,
                            UpdateProgress);
                        CYROREXRegistry.Instance.IsUpdaterPaused = false;
                        if (cyrorexTask.Action == ItemAction.Create)
                        {
                            UpdateElementInTheUIBasedOnActionObject(cyrorexTask.ActionObject, output);
                        }

                        // A successful assistant run adds no report entry. The chat message
                        // carries the counts from SetAssistantRespondBasedOnTaskOutput, which are
                        // empty for actions other than Create view or sheet, Dimension and Tag.
                        RevitBlazorCopilotSide.AddCopilotAssistantMessage("Task ran successfully. " + SetAssistantRespondBasedOnTaskOutput(output, cyrorexTask));

                        JsonSerializerSettings settings = new JsonSerializerSettings
                        {
                            TypeNameHandling = TypeNameHandling.Objects,
                            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
                        };

                        // copilot favorite
                        string cyrorexTaskString = JsonConvert.SerializeObject(new CYROREXItemList(new List<CYROREXTask>() { cyrorexTask }, new List<CYROREXBundle>()), settings);
                        // The task is wrapped in a CYROREXItemList with an empty bundle list and
                        // sent with $type names, asking the page to offer saving it to the
                        // library.
                        CYROREXPage.SendMessage(new PostMessage(RevitToBlazorFunctions.AskUserToSaveTaskToLibrary.ToString(), cyrorexTaskString));
                        RevitBlazorCopilotSide.EndCopilotRun();
                        CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            nameof(EventName.copilot_run),
                            AnalyticsEventStatus.Succeeded,
                            new List<AnalyticsEventParam>
                            {
                                    new AnalyticsEventParam(nameof(EventProperty.SelectedPage), copilotPage.ToString()),
                                    new AnalyticsEventParam(nameof(EventProperty.UserCommand), AnalyticsHelper.TrimErrorAndGetLine(request)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.details), "" )
                            },
                            notify: false);
                    }
                    catch (CYROREXException ex)
                    {
                        // Inside the queued Action, the report gets a failed entry, but no
                        // snackbar is shown; the chat message points the user to the report tab.
                        CYROREXRegistry.Instance.IsUpdaterPaused = false;
                        RevitBlazorRevitSide.AddCYROREXLog(
                                    new TaskLog()
                                    {
                                        Name = cyrorexTask.Name,
                                        Status = Status.Failed,
                                        Notes = ex.ToString(),
                                        TaskLogs = new List<TaskLog>()
                                        {
                                            new TaskLog()
                                            {
                                                TaskName=cyrorexTask.Name,
                                                ElementName = cyrorexTask.Name,
                                                Status = Status.Failed,
                                                Notes = ex.Message
                                            }
                                        }
                                    });
                        RevitBlazorCopilotSide.EndCopilotRun();

                        CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            nameof(EventName.copilot_run),
                            AnalyticsEventStatus.Failed,
                            new List<AnalyticsEventParam>
                            {
                                    new AnalyticsEventParam(nameof(EventProperty.SelectedPage), copilotPage.ToString()),
                                    new AnalyticsEventParam(nameof(EventProperty.UserCommand), AnalyticsHelper.TrimErrorAndGetLine(request)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.details),  AnalyticsHelper.TrimErrorAndGetLine(ex.Message))
                            },
                            notify: false);

                        RevitBlazorCopilotSide.AddCopilotAssistantMessage("Task failed. See report tab for more details");
                    }
                    catch (Exception ex)
                    {
                        // Same handling as above, except that the analytics details add the stack
                        // trace to the message.
                        CYROREXRegistry.Instance.IsUpdaterPaused = false;
                        RevitBlazorRevitSide.AddCYROREXLog(
                                    new TaskLog()
                                    {
                                        Name = cyrorexTask.Name,
                                        Status = Status.Failed,
                                        Notes = ex.ToString(),
                                        TaskLogs = new List<TaskLog>()
                                        {
                                            new TaskLog()
                                            {
                                                TaskName=cyrorexTask.Name,
                                                ElementName = cyrorexTask.Name,
                                                Status = Status.Failed,
                                                Notes = ex.Message
                                            }
                                        }
                                    });
                        RevitBlazorCopilotSide.EndCopilotRun();
                        CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            nameof(EventName.copilot_run),
                            AnalyticsEventStatus.Failed,
                            new List<AnalyticsEventParam>
                            {
                                    new AnalyticsEventParam(nameof(EventProperty.SelectedPage), copilotPage.ToString()),
                                    new AnalyticsEventParam(nameof(EventProperty.UserCommand), AnalyticsHelper.TrimErrorAndGetLine(request)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.details), AnalyticsHelper.TrimErrorAndGetLine(ex.Message+ ex.StackTrace))
                            },
                            notify: false);
                        RevitBlazorCopilotSide.AddCopilotAssistantMessage("Task failed. See report tab for more details");
                    }
                }),
                ThreadRouter.Main);
            }
            catch (CYROREXException ex)
            {
                // Errors before queuing also show a snackbar, a notification for CYROREXException
                // and a failure for anything else, but post no chat message.
                CYROREXRegistry.Instance.IsUpdaterPaused = false;
                RevitBlazorRevitSide.AddCYROREXLog(
                    new TaskLog()
                    {
                        Name = cyrorexTask.Name,
                        Status = Status.Failed,
                        Notes = ex.ToString(),
                        TaskLogs = new List<TaskLog>()
                        {
                            new TaskLog()
                            {
                                TaskName=cyrorexTask.Name,
                                ElementName = cyrorexTask.Name,
                                Status = Status.Failed,
                                Notes = ex.Message
                            }
                        }
                    });
                RevitBlazorCopilotSide.EndCopilotRun();
                RevitBlazorRevitSide.OpenSnackBar(ex.Message, ReportType.Notification);
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            nameof(EventName.copilot_run),
                            AnalyticsEventStatus.Failed,
                            new List<AnalyticsEventParam>
                            {
                                    new AnalyticsEventParam(nameof(EventProperty.SelectedPage), copilotPage.ToString()),
                                    new AnalyticsEventParam(nameof(EventProperty.UserCommand), AnalyticsHelper.TrimErrorAndGetLine(request)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.details), AnalyticsHelper.TrimErrorAndGetLine(ex.Message))
                            },
                            notify: false);
            }
            catch (Exception ex)
            {
                CYROREXRegistry.Instance.IsUpdaterPaused = false;
                RevitBlazorRevitSide.AddCYROREXLog(
                    new TaskLog()
                    {
                        Name = cyrorexTask.Name,
                        Status = Status.Failed,
                        Notes = ex.ToString(),
                        TaskLogs = new List<TaskLog>()
                        {
                            new TaskLog()
                            {
                                TaskName=cyrorexTask.Name,
                                ElementName = cyrorexTask.Name,
                                Status = Status.Failed,
                                Notes = ex.Message
                            }
                        }
                    });
                RevitBlazorCopilotSide.EndCopilotRun();
                RevitBlazorRevitSide.OpenSnackBar(
                    "Task failed, see report for more details.",
                    ReportType.Fail);
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            nameof(EventName.copilot_run),
                            AnalyticsEventStatus.Failed,
                            new List<AnalyticsEventParam>
                            {
                                    new AnalyticsEventParam(nameof(EventProperty.SelectedPage), copilotPage.ToString()),
                                    new AnalyticsEventParam(nameof(EventProperty.UserCommand), AnalyticsHelper.TrimErrorAndGetLine(request)),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty()),
                                    new AnalyticsEventParam(nameof(EventProperty.details), AnalyticsHelper.TrimErrorAndGetLine(ex.Message+ ex.StackTrace))
                            },
                            notify: false);
            }
        }


        /// <summary>
        /// Adds the unique ids of views placed on the active sheet that
        /// ViewUtil.IsViewDimensionable accepts to the first selection list's
        /// SelectedFilteredElements. Returns false and changes nothing when the active view is not
        /// a sheet, the task has no lists, or no placed view qualifies; returns true after adding.
        /// </summary>
        private static bool FindOutViewOrSheetEquivalentTask(CYROREXTask cyrorexTask)
        {
            var viewSheet = RevitState.Document.ActiveView as ViewSheet;
            if (viewSheet == null)
                return false;

            var elementSelectionList = cyrorexTask.ElementSelectionLists.FirstOrDefault();
            if (elementSelectionList == null)
                return false;

            // Placed view ids are looked up in the document, and anything that is not a View, or
            // that the check rejects, is dropped.
            var viewsOnSheet = viewSheet.GetAllPlacedViews()
                .Select(x => RevitState.Document.GetElement(x) as View)
                .Where(v => v != null
                && ViewUtil.IsViewDimensionable(v))
                .ToList();
            if (!viewsOnSheet.Any())
                return false;
            foreach (var item in viewsOnSheet)
            {
                // Ids are appended, not replaced, so ids already in the list stay and repeated
                // calls add duplicates.
                elementSelectionList.SelectedFilteredElements.Add(item.UniqueId);
            }
            return true;
        }


        /// <summary>
        /// Builds the assistant's success sentence from totals across all units: output ids count
        /// the created items, and input ids count the views. For example, two Dimension units with
        /// 3 and 4 output ids and one input id each report 7 dimensions on 2 views. Any other
        /// action returns an empty string.
        /// </summary>
        private static string SetAssistantRespondBasedOnTaskOutput(List<CYROREXElementUnit> output, CYROREXTask cyrorexTask)
        {
            if (cyrorexTask.Action == ItemAction.Create && cyrorexTask.ActionObject == TaskObject.View)
            {
                return $"EvraVio AI created {output.SelectMany(x => x.OutputUniqueIds).Count()} view(s).";
            }
            else if (cyrorexTask.Action == ItemAction.Create && cyrorexTask.ActionObject == TaskObject.Sheet)
            {
                return $"EvraVio AI created {output.SelectMany(x => x.OutputUniqueIds).Count()} sheet(s).";
            }
            else if (cyrorexTask.Action == ItemAction.Dimension)
            {
                return $"EvraVio AI created {output.SelectMany(x => x.OutputUniqueIds).Count()} dimensions on {output.SelectMany(x => x.InputUniqueIds).Count()} view(s).";
            }
            else if (cyrorexTask.Action == ItemAction.Tag)
            {
                return $"EvraVio AI created {output.SelectMany(x => x.OutputUniqueIds).Count()} tags on {output.SelectMany(x => x.InputUniqueIds).Count()} view(s).";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Adjusts settings in place before an assistant run. For room-based view creation, each
        /// view setting that is made with a mode other than NewView takes the active view as its
        /// parent, but only when the active view is a floor, ceiling, engineering or area plan. For
        /// category dimensioning on views, grid and level settings with no options get an overall
        /// and an individual option.
        /// </summary>
        private static void SetUniqueSettingsBasedOnTaskSelectedAndSettings(CYROREXTask cyrorexTask)
        {
            if (cyrorexTask.Action == ItemAction.Create && cyrorexTask.ActionObject == TaskObject.View && cyrorexTask.ProjectElement == TaskObject.Room)
            {
                if (cyrorexTask.Settings is not ViewCreationSettings viewCreationSettings)
                {
                    return;
                }

                // The Any test and the Where filter use the same condition, so the loop runs only
                // over the settings that triggered it.
                if (viewCreationSettings.AllViewCreationSettings.Any(s => s.MakeView && s.CreationModeSelected != ViewCreationMode.NewView))
                {
                    var activeViewSettings = viewCreationSettings.AllViewCreationSettings.Where(s => s.MakeView && s.CreationModeSelected != ViewCreationMode.NewView).ToList();

                    if (RevitState.Document.ActiveView.ViewType == Autodesk.Revit.DB.ViewType.FloorPlan
                        || RevitState.Document.ActiveView.ViewType == Autodesk.Revit.DB.ViewType.CeilingPlan
                        || RevitState.Document.ActiveView.ViewType == Autodesk.Revit.DB.ViewType.EngineeringPlan
                        || RevitState.Document.ActiveView.ViewType == Autodesk.Revit.DB.ViewType.AreaPlan)
                    {
                        foreach (var item in activeViewSettings)
                        {
                            item.ParentViewIdSelected = RevitState.Document.ActiveView.UniqueId;
                        }
                    }
                }
            }

            if (cyrorexTask.Action == ItemAction.Dimension && cyrorexTask.ProjectElement == TaskObject.Category && cyrorexTask.ActionObject == TaskObject.View)
            {
                if (cyrorexTask.Settings is not DimensionViewByCategorySettings dimensionViewByCategorySettings)
                {
                    return;
                }

                // CategoryId = -2000220 = Grids on Revit
                var overHeadGridSetting = dimensionViewByCategorySettings.DimensionCategoryOrGroupSettings
                    .FirstOrDefault(x => x is DimensionCategorySetting s && s.CategoryId == -2000220)
                    as DimensionCategorySetting;

                if (overHeadGridSetting != null)
                {
                    // Only null or empty option lists are filled; options already chosen are kept
                    // as they are.
                    if (overHeadGridSetting.DimensionOptions == null
                        || !overHeadGridSetting.DimensionOptions.Any())
                    {
                        overHeadGridSetting.DimensionOptions = new List<DimensionOption>
                        {
                            DimensionOption.GridOverall,
                            DimensionOption.GridIndividual
                        };
                    }
                }

                // CategoryId = -2000240 = Levels on Revit
                var levelGridSetting = dimensionViewByCategorySettings.DimensionCategoryOrGroupSettings
                    .FirstOrDefault(x => x is DimensionCategorySetting s && s.CategoryId == -2000240)
                    as DimensionCategorySetting;
                if (levelGridSetting != null)
                {
                    if (levelGridSetting.DimensionOptions == null
                        || !levelGridSetting.DimensionOptions.Any())
                    {
                        levelGridSetting.DimensionOptions = new List<DimensionOption>
                        {
                            DimensionOption.LevelOverall,
                            DimensionOption.LevelIndividual
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Collects output ids that resolve to a View in the current document. If there are any, it
        /// sends them to the page as added elements and appends them to RevitStateViewModel. A View
        /// task object goes under the view category and Views; every other task object goes under
        /// the sheet category and Sheets. Ids that do not resolve, or that resolve to non-view
        /// elements, are skipped.
        /// </summary>
        public static void UpdateElementInTheUIBasedOnActionObject(TaskObject taskObject, List<CYROREXElementUnit> elementUnits)
        {
            if (!elementUnits.Any())
                return;

            var lastCreatedViews = new List<ElementViewModel>();
            foreach (var cyroRexElementUnit in elementUnits)
            {
                foreach (var uniqueId in cyroRexElementUnit.OutputUniqueIds)
                {
                    var element = RevitState.Document.GetElement(uniqueId);
                    View revitView = null;
                    if (element != null)
                    {
                        // ViewSheet derives from View in the Revit API, so created sheets pass
                        // this cast as well.
                        revitView = element as View;
                        if (revitView != null)
                            lastCreatedViews.Add(new RevitViewViewModel(revitView.Title, revitView.Id.GetElementIdInteger(), revitView.UniqueId));
                    }
                }
            }
            if (!lastCreatedViews.Any())
                return;

            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
            };

            if (taskObject == TaskObject.View)
            {
                // The payload is an ElementsTracker with the view category id and the new view
                // models, serialized with $type names.
                CYROREXPage.SendMessage(new PostMessage(RevitToBlazorFunctions.ReceiveAddedElements.ToString(), JsonConvert.SerializeObject(new ElementsTracker(EnumToIntConverter.ViewCategoryEnum, lastCreatedViews), settings)));
                foreach (var item in lastCreatedViews)
                {
                    // Also appended to the shared Views list held by RevitStateViewModel.Instance.
                    RevitStateViewModel.Instance.Views.Add(item);
                }
            }
            else
            {
                CYROREXPage.SendMessage(new PostMessage(RevitToBlazorFunctions.ReceiveAddedElements.ToString(), JsonConvert.SerializeObject(new ElementsTracker(EnumToIntConverter.SheetCategoryEnum, lastCreatedViews), settings)));
                foreach (var item in lastCreatedViews)
                {
                    RevitStateViewModel.Instance.Sheets.Add(item);
                }
            }
        }

        /// <summary>
        /// Pauses the updater and queues the bundle coroutine with one timestamp. That time is used
        /// for the bundle report entry and for every task's log key, so each key differs only by
        /// the task's item id.
        /// </summary>
        public static void ExecuteBundle(CYROREXBundle cyrorexBundle, bool IsQuickStartBundleGenerated = false)
        {
            CYROREXRegistry.Instance.IsUpdaterPaused = true;
            var nowToUseBundleAndTasks = DateTime.Now;
            RevitExecutionQueue.Enqueue(
                ExecuteBundleCoroutine(cyrorexBundle, nowToUseBundleAndTasks, IsQuickStartBundleGenerated)
            );
        }

        /// <summary>
        /// Runs the bundle's tasks in order as a coroutine; each yielded ThreadRouter is handed to
        /// the queue. For each task it prepares inputs, runs the command, logs into bundleTaskLogs
        /// and stores the output units by category name for later tasks. A task that fails is
        /// logged and skipped, and the remaining tasks still run. After the loop, one bundle report
        /// entry and one snackbar are sent.
        /// </summary>
        private static IEnumerable<ThreadRouter> ExecuteBundleCoroutine(CYROREXBundle cyrorexBundle, DateTime logTimeNow, bool isQuickStartBundleGenerated)
        {
            List<BundleTaskLog> bundleTaskLogs = new List<BundleTaskLog>();
            try
            {
                // Maps a category name to units produced or selected by earlier tasks.
                // PrepareTaskInputsForBundle both reads it for 'Use Previous' lists and extends it
                // with each task's own selections.
                Dictionary<string, List<CYROREXElementUnit>> bundleOutputElementIds =
                    new Dictionary<string, List<CYROREXElementUnit>>();

                // Set to false by any failed task. Together with the statuses in bundleTaskLogs,
                // it picks the final snackbar.
                bool runSuccesfully = true;
                foreach (var cyrorexTask in cyrorexBundle.Tasks)
                {
                    // Set per task so that progress messages and analytics name the task currently
                    // running.
                    CYROREXItemRunning = cyrorexTask;
                    CYROREXLogger.CurrentTaskLogId = (cyrorexTask.CYROREXItemId.ToString(), logTimeNow);
                    // Report lines written by commands are attributed to "Bundle: <bundle> |
                    // <task>".
                    CYROREXLogger.CurrentItemName = "Bundle: " + cyrorexBundle.Name + " | " + cyrorexTask.Name;
                    // check error, can be for some errors, like previous outputted were not found any item (0 views created, but still 1 task run successfully)
                    var exception = PrepareTaskInputsForBundle(cyrorexTask, cyrorexBundle, bundleOutputElementIds, bundleTaskLogs, out List<CYROREXElementUnit> taskInputElementIds);
                    // Logging of the failure is left to PrepareTaskInputsForBundle. Here the
                    // progress is closed, the run is marked unsuccessful and an analytics event
                    // flagged as a bundle is posted.
                    if (exception != null)
                    {
                        UpdateProgress(100);
                        runSuccesfully = false;
                        var eventName = exception is CYROREXException ? EventName.ErrorCYROREX : EventName.ErrorCYROREX;
                        CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            eventName.ToString(),
                            AnalyticsEventStatus.Failed,
                            new List<AnalyticsEventParam>
                            {
                                    new AnalyticsEventParam(nameof(EventProperty.Message), AnalyticsHelper.TrimErrorAndGetLine("78f0:"+exception.Message+ exception.StackTrace)),
                                    new AnalyticsEventParam(nameof(EventProperty.IsBundle), (true).ToString()),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty())
                            },
                            notify: false);
                        // The command is skipped, so this task adds nothing to the outputs that
                        // later tasks read.
                        continue;
                    }
                    // Proceed
                    var groupElementUnits = GetCYROREXElementUnitsFromDimensionGroupLists(cyrorexTask);
                    // run the command
                    List<CYROREXElementUnit>? elementUnits = null;
                    // The success and exception callbacks write these locals, and they are read
                    // only after the step loop has finished.
                    Exception? taskException = null;

                    // Tag commands, and dimension commands outside By Line mode, are enumerated
                    // here step by step, and every step is yielded on to the queue.
                    if (cyrorexTask.Action == ItemAction.Tag)
                    {
                        var taskCommand = new TagViewsByCategoryCommand();

                        foreach (var step in taskCommand.ExecuteWithViewSwitching(
                            cyrorexTask.Settings,
                            taskInputElementIds,
                            (int progress) => UpdateProgress(progress),
                            (List<CYROREXElementUnit> result) => { elementUnits = result; },
                            (Exception ex) => { taskException = ex; }))
                        {
                            yield return step;
                        }
                    }
                    else if (cyrorexTask.Action == ItemAction.Dimension
                        && cyrorexTask.DimensionSelectionMode != SelectionModeEnum.ByLine)
                    {
                        var taskCommand = new DimensionViewsByCategoryCommand();

                        foreach (var step in taskCommand.ExecuteWithViewSwitching(
                            cyrorexTask.Settings,
                            taskInputElementIds,
                            groupElementUnits,
                            (int progress) => UpdateProgress(progress),
                            (List<CYROREXElementUnit> result) => { elementUnits = result; },
                            (Exception ex) => { taskException = ex; }))
                        {
                            yield return step;
                        }
                    }
                    else
                    {
                        // The synchronous command's exception is captured into taskException
                        // because C# does not allow a yield return inside a try block that has a
                        // catch clause.
                        try
                        {
                            elementUnits = ExecuteCommandBasedOnCYROREXTask(
                                cyrorexTask,
                                cyrorexTask.Settings,
                                taskInputElementIds,
                                groupElementUnits,
                                UpdateProgress);
                        }
                        catch (Exception ex)
                        {
                            taskException = ex;
                        }

                        // After a synchronous command, the coroutine yields MainRelease and then
                        // Main before going on to the next task.
                        yield return ThreadRouter.MainRelease;
                        yield return ThreadRouter.Main;
                    }

                    if (taskException != null)
                    {
                        // A command exception is logged as failed, so the bundle summary counts
                        // the task as a failure.
                        bundleTaskLogs.Add(new BundleTaskLog()
                        {
                            TaskName = cyrorexTask.Name,
                            Status = Status.Failed,
                            TaskLogs = new List<TaskLog>()
                            {
                                new TaskLog()
                                {
                                    TaskName=cyrorexTask.Name,
                                    ElementName = cyrorexBundle.Name,
                                    Status = Status.Failed,
                                    ElementAction = ElementAction.Error,
                                    Notes = taskException.Message
                                }
                            }
                        });
                        // This path does not look at CYROREXLogger, so lines the command may have
                        // logged before failing are not added to the bundle.
                        UpdateProgress(100);
                        runSuccesfully = false;
                        var eventName = taskException is CYROREXException ? EventName.ErrorCYROREX : EventName.ErrorCYROREX;
                        CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            eventName.ToString(),
                            AnalyticsEventStatus.Failed,
                            new List<AnalyticsEventParam>
                            {
                                    new AnalyticsEventParam(nameof(EventProperty.Message), AnalyticsHelper.TrimErrorAndGetLine("78f0:"+taskException.Message+ taskException.StackTrace)),
                                    new AnalyticsEventParam(nameof(EventProperty.IsBundle), (true).ToString()),
                                    new AnalyticsEventParam(nameof(EventProperty.TaskProperties), cyrorexTask.GetCYROREXTaskProperty())
                            },
                            notify: false);
                    }
                    else
                    {
                        // A null result, from a success callback with no list or from an action
                        // without a command, counts as empty output.
                        if (elementUnits == null)
                        {
                            elementUnits = new List<CYROREXElementUnit>();
                        }

                        if (cyrorexTask.Action == ItemAction.Create)
                        {
                            UpdateElementInTheUIBasedOnActionObject(cyrorexTask.ActionObject, elementUnits);
                        }

                        // some actions can be used to subtract previous views created - so, don't add to output list
                        var taskOutput = elementUnits;
                        // Tag and dimension outputs are not stored for later tasks. taskOutput
                        // still keeps them for the report summary.
                        if (cyrorexTask.Action == ItemAction.Dimension || cyrorexTask.Action == ItemAction.Tag)
                        {
                            elementUnits = new List<CYROREXElementUnit>();
                        }
                        // The last entry of CYROREXLogger.TaskLogs is used as this task's logs.
                        // When it is missing, no bundle entry is added even though the task ran.
                        var lastEntry = CYROREXLogger.TaskLogs.LastOrDefault();
                        var cyrorexItemId = lastEntry.Key;
                        if (cyrorexItemId.Item1 != null || cyrorexItemId.Item2 != default)
                        {
                            var taskLogs = lastEntry.Value;
                            if (taskLogs != null)
                            {
                                var taskOrBundleRunReportSummary = BuildTaskOrBundleRunReportSummary(cyrorexTask, taskOutput, taskLogs);
                                bundleTaskLogs.Add(new BundleTaskLog()
                                {
                                    TaskName = cyrorexTask.Name,
                                    Status = CYROREXLogger.GetTaskStatusFromLogs(taskLogs),
                                    TaskLogs = taskLogs,
                                    TaskOrBundleRunReportSummary = taskOrBundleRunReportSummary
                                });
                            }
                        }

                        // Outputs are stored under the Revit category name of the action object,
                        // or under "Views" for legends. Later 'Use Previous' lists look them up by
                        // their CategoryName.
                        string keyCategoryName = ActionObjectToCategoryNameConverter(cyrorexTask.ActionObject);

                        if (!bundleOutputElementIds.ContainsKey(keyCategoryName))
                        {
                            bundleOutputElementIds.Add(keyCategoryName, new List<CYROREXElementUnit>());
                        }

                        // AddRange appends, so several tasks that create the same kind of object
                        // feed one combined list. Tag and dimension tasks append an empty list,
                        // which only creates the key.
                        bundleOutputElementIds[keyCategoryName].AddRange(elementUnits.ToList());
                        exception = null;
                        taskInputElementIds = null;
                        groupElementUnits = null;
                        taskOutput = null;
                        lastEntry = default;
                        keyCategoryName = null;
                    } // !error log - else
                } // for each

                // Sent after every task has had its turn. SendBundleLog sends nothing when no
                // entry was collected.
                SendBundleLog(cyrorexBundle.Name, bundleTaskLogs, logTimeNow, isQuickStartBundleGenerated);
                if (runSuccesfully)
                {
                    RevitBlazorRevitSide.OpenSnackBar(LanguageConverter.RunSuccessString(cyrorexBundle.Name), ReportType.Notification);
                }
                else
                {
                    // Mixed success and failure shows the partial message. Failures alone, or a
                    // failed run whose entries include no failure alongside a success, show the
                    // failed message.
                    if (bundleTaskLogs.Any(t => t.Status == Status.Success || t.Status == Status.SuccessSeeNotes)
                    && bundleTaskLogs.Any(t => t.Status == Status.Failed))
                    {
                        RevitBlazorRevitSide.OpenSnackBar(LanguageConverter.RunPartialString(cyrorexBundle.Name), ReportType.Notification);
                    }
                    else
                    {
                        RevitBlazorRevitSide.OpenSnackBar(LanguageConverter.RunFailedString(cyrorexBundle.Name), ReportType.Fail);
                    }
                }
                CYROREXRegistry.Instance.IsUpdaterPaused = false;
                bundleOutputElementIds = null;
            }
            finally
            {
                // The finally block resumes the updater also when the enumeration throws or is
                // disposed before it finishes.
                CYROREXRegistry.Instance.IsUpdaterPaused = false;
            }

        }

        /// <summary>
        /// Builds one task's input units within a bundle. It returns the exception instead of
        /// throwing, so the coroutine can decide how to continue; a null return means the inputs
        /// are ready. CYROREXException paths are expected to have logged themselves before throwing;
        /// other exceptions are logged here under the bundle name. The method also mutates
        /// bundleOutputElementIds by registering this task's own selections, so later tasks can
        /// reuse them.
        /// </summary>
        private static Exception PrepareTaskInputsForBundle(
                CYROREXTask cyrorexTask,
                CYROREXBundle cyrorexBundle,
                Dictionary<string, List<CYROREXElementUnit>> bundleOutputElementIds,
                List<BundleTaskLog> bundleTaskLogs,
                out List<CYROREXElementUnit> taskInputElementIds
        )
        {
            taskInputElementIds = new List<CYROREXElementUnit>();
            try
            {
                // Each selection list adds its units to taskInputElementIds in list order, so one
                // task can mix previous outputs and fresh selections.
                foreach (var elementSelectionList in cyrorexTask.ElementSelectionLists)
                {
                    // use the previous outputted things after ran previous task
                    if (elementSelectionList.ElementSelectionOptionSelected == ElementSelectionOption.ElementsPreviousTask)
                    {
                        if (!bundleOutputElementIds.ContainsKey(elementSelectionList.CategoryName))
                        {
                            // if the element selection list res usePrevious but bundle has nothing to feed with, 
                            // this is an error cause with 'Use Previous' you might select level1 as element to run, and the task will run 
                            // only on the previous outputted unless you change back to the standard revit objects selection
                            // This will break a run of a bundle, so user must change this task options
                            var exceptionMessage = "No elements were created or Task " + cyrorexTask.Name + " set to 'Use Previous' but no previous task outputs " + elementSelectionList.CategoryName;
                            bundleTaskLogs.Add(new BundleTaskLog()
                            {
                                TaskName = cyrorexTask.Name,
                                Status = Status.Failed,
                                TaskLogs = new List<TaskLog>()
                                {
                                    new TaskLog()
                                    {
                                        TaskName=cyrorexTask.Name,
                                        ElementName = cyrorexTask.Name,
                                        Status = Status.Failed,
                                        Notes = exceptionMessage
                                    }
                                }
                            });
                            // Thrown after the bundle entry has been added; the catch below
                            // returns it to the coroutine.
                            throw new CYROREXException(exceptionMessage);
                        }

                        // Lists that allow category change take previous outputs either whole or
                        // filtered, and never fall through to a fresh document selection.
                        if (elementSelectionList.AllowCategoryChange)
                        {
                            if (elementSelectionList.FilterSet == null ||
                                !elementSelectionList.FilterSet.Filters.Any())
                            {
                                // feed all outputs the Outputs from other tasks do not contains the Rvt family,
                                // it's a category, and so on , just add the Task to be run on it 
                                // with the preview outputted things! [:)]
                                taskInputElementIds.AddRange(
                                    bundleOutputElementIds[elementSelectionList.CategoryName]);
                            }
                            else
                            {
                                // The filter runs once per previous unit, and each unit becomes
                                // one input unit holding the ids that pass, possibly none. For
                                // example, three previous units give three input units.
                                var prevOutput = bundleOutputElementIds[elementSelectionList.CategoryName];
                                // The category id is written into the shared FilterSet before
                                // filtering, as GetSelectedIdsForTaskExecution also does.
                                elementSelectionList.FilterSet.Category =
                                    elementSelectionList.CategoryId;
                                // it's important to keep these 2 categories separately , because later, on the create grids on views, it needs the
                                // corretc input of views created (each input view results in multiple output of horizontal and vertical grids, and its needs look at specific
                                // views to put the grids on )
                                var filteredListOfFilteredElementsListForVerticalGrids = new List<List<ElementViewModel>>();
                                foreach (var outputItem in prevOutput)
                                {
                                    filteredListOfFilteredElementsListForVerticalGrids.Add(
                                        FilterElementsHelper.ReturnFilteredElementsBasedOnNewlyCreatedElements(
                                            outputItem.OutputUniqueIds,
                                            elementSelectionList.FilterSet
                                            ).ToList()
                                        );
                                }

                                // The list is empty only when there were no previous units, and
                                // then the AddRange of that empty previous list adds nothing.
                                if (filteredListOfFilteredElementsListForVerticalGrids == null ||
                                    !filteredListOfFilteredElementsListForVerticalGrids.Any())
                                {
                                    taskInputElementIds.AddRange(
                                        bundleOutputElementIds[elementSelectionList.CategoryName]);
                                }
                                else
                                {
                                    // feeding each input generating N outputs
                                    var listCYROREXElementUnitFiltered = new List<CYROREXElementUnit>();
                                    foreach (var item in filteredListOfFilteredElementsListForVerticalGrids)
                                    {
                                        listCYROREXElementUnitFiltered.Add(
                                            new CYROREXElementUnit
                                            {
                                                InputUniqueIds = item.Select(x => x.UniqueId).ToList()
                                            });
                                    }

                                    taskInputElementIds.AddRange(listCYROREXElementUnitFiltered);
                                }
                            }
                            continue;
                        }

                        // Without category change, previous outputs are used as they are when
                        // there is no filter or the list is for views or sheets. Otherwise the
                        // list falls through to a normal selection.
                        if (elementSelectionList.FilterSet == null ||
                            !elementSelectionList.FilterSet.Filters.Any() ||
                            elementSelectionList.CategoryId == EnumToIntConverter.ViewCategoryEnum ||
                            elementSelectionList.CategoryId == EnumToIntConverter.SheetCategoryEnum)
                        {
                            taskInputElementIds.AddRange(bundleOutputElementIds[elementSelectionList.CategoryName]);
                            continue;
                        }
                    }

                    // otherwise add the Task with its Element Selection List normally, user element design is on a place
                    // feeding list of elementes to task directly
                    // Case by Line option must select active view, otherwise it weill fail
                    if (CYROREXState.Instance.IsActiveModeEnabled)
                    {
                        // In active mode, a view or sheet list is replaced by the active view
                        // before it is resolved; lists of other categories are left untouched by
                        // that method.
                        SelectActiveViewOrSheetFromList(cyrorexTask, elementSelectionList);
                    }
                    // Each list is resolved on its own, so every dictionary value becomes a single
                    // unit holding all of its ids. ExecuteTask, by contrast, makes one unit per
                    // id.
                    var selection = GetSelectedIdsForTaskExecution(
                        cyrorexTask,
                        new List<ElementSelectionList>() { elementSelectionList },
                        out bool filterFailed);
                    if (filterFailed)
                    {
                        // The filter error was already written to the report by
                        // GetSelectedIdsForTaskExecution, not into bundleTaskLogs. This exception
                        // only stops the task.
                        throw new CYROREXException("Task Filter failed");
                    }
                    var selectedUnits = selection.Values
                        .Select(ids => new CYROREXElementUnit
                        {
                            InputUniqueIds = ids
                        })
                        .ToList();
                    taskInputElementIds.AddRange(selectedUnits);

                    // This list must contains the previous task outputs if needed
                    bool hasKeyInOutput = bundleOutputElementIds.ContainsKey(elementSelectionList.CategoryName);
                    // For tag and dimension tasks, the selection is stored only when no earlier
                    // task stored that category, so outputs of a previous creation task are not
                    // mixed with this task's own selection.
                    if (cyrorexTask.Action == ItemAction.Dimension || cyrorexTask.Action == ItemAction.Tag)
                    {
                        // if it's to dimension or tag, the next input list cannot contains any selection view
                        // the command will automatically create output views when it's a dimension or tag
                        if (!hasKeyInOutput)
                        {
                            if (!bundleOutputElementIds.ContainsKey(elementSelectionList.CategoryName))
                            {
                                bundleOutputElementIds.Add(elementSelectionList.CategoryName, new List<CYROREXElementUnit>());
                            }

                            bundleOutputElementIds[elementSelectionList.CategoryName].AddRange(selectedUnits);
                        }
                    }
                    else
                    {
                        // Other actions always append their selection to the stored list, so a
                        // later 'Use Previous' list sees both earlier outputs and these
                        // selections.
                        if (!bundleOutputElementIds.ContainsKey(elementSelectionList.CategoryName))
                        {
                            bundleOutputElementIds.Add(elementSelectionList.CategoryName, new List<CYROREXElementUnit>());
                        }

                        bundleOutputElementIds[elementSelectionList.CategoryName].AddRange(selectedUnits);
                    }
                }

                return null;
            }
            catch (CYROREXException ex)
            {
                // A CYROREXException is returned without a bundle entry being added here.
                return ex;
            }
            catch (Exception ex)
            {
                // Any other exception is logged here, with the bundle name as element name and the
                // Error action, before it is returned.
                bundleTaskLogs.Add(new BundleTaskLog()
                {
                    TaskName = cyrorexTask.Name,
                    Status = Status.Failed,
                    TaskLogs = new List<TaskLog>()
                    {
                        new TaskLog()
                        {
                            TaskName=cyrorexTask.Name,
                            ElementName = cyrorexBundle.Name,
                            Status = Status.Failed,
                            ElementAction = ElementAction.Error,
                            Notes = ex.Message
                        }
                    }
                });
                return ex;
            }
        }

        /// <summary>
        /// Merges the per-task entries into one bundle report entry. The status is Warning when
        /// there are both failures and successes, Failed for failures without a success,
        /// SuccessSeeNotes when any task has notes, and Success otherwise; for example, Success
        /// with Failed gives Warning, and Failed alone gives Failed. Task log lines are flattened
        /// into TaskLogs, and summaries are summed into one.
        /// </summary>
        private static void SendBundleLog(
            string bundleName,
            List<BundleTaskLog> bundleTaskLogs,
            DateTime dateTime,
            bool isQuickStart = false)
        {
            // With no entries there is no bundle report at all, even when every task was skipped.
            if (bundleTaskLogs == null || !bundleTaskLogs.Any())
                return;

            var status = Status.Success;
            var hasSuccessOrInformation = bundleTaskLogs.Any(t => t.Status == Status.Success || t.Status == Status.SuccessSeeNotes);
            var hasError = bundleTaskLogs.Any(t => t.Status == Status.Failed);
            if (hasError && hasSuccessOrInformation)
                status = Status.Warning;
            else if (hasError)
                status = Status.Failed;
            else if (bundleTaskLogs.Any(t => t.Status == Status.SuccessSeeNotes))
                status = Status.SuccessSeeNotes;

            // Entries with a null TaskLogs are left out of the flattened list but still count
            // toward the status.
            var bundleLogs = bundleTaskLogs.Where(t => t.TaskLogs != null).SelectMany(t => t.TaskLogs).ToList();
            var bundleSummary = new TaskOrBundleRunReportSummary();
            foreach (var bundleTaskLog in bundleTaskLogs)
            {
                bundleSummary.Add(bundleTaskLog?.TaskOrBundleRunReportSummary);
                // Only non-empty summaries get a breakdown row, named after the task.
                if (bundleTaskLog?.TaskOrBundleRunReportSummary != null && !bundleTaskLog.TaskOrBundleRunReportSummary.IsEmpty)
                {
                    bundleSummary.BundleBreakdown.Add(new BundleTaskRoi
                    {
                        TaskName = bundleTaskLog.TaskName,
                        Summary = bundleTaskLog.TaskOrBundleRunReportSummary
                    });
                }
            }
            RevitBlazorRevitSide.AddCYROREXLog(
                new CYROREXLog()
                {
                    Name = bundleName,
                    Status = status,
                    DateTime = dateTime,
                    IsBundle = true,
                    BundleTaskLogs = bundleTaskLogs,
                    TaskLogs = bundleLogs,
                    Source = isQuickStart ? LogSource.QuickStart : LogSource.Standard,
                    TaskOrBundleRunReportSummary = bundleSummary
                });
        }

        /// <summary>
        /// Counts created items as the total number of output ids across all units. When that total
        /// is zero, it counts log lines with Success or SuccessSeeNotes instead. With no task, or a
        /// count of zero or less, an empty summary is returned. Otherwise the count is filed under
        /// sheets, views, tags or dimensions by action; for example, a Tag task with units of 2 and
        /// 3 output ids records TagCount 5 and per-category tag counts.
        /// </summary>
        private static TaskOrBundleRunReportSummary BuildTaskOrBundleRunReportSummary(
            CYROREXTask cyrorexTask,
            List<CYROREXElementUnit> output,
            List<TaskLog> taskLogs)
        {
            var summary = new TaskOrBundleRunReportSummary();
            if (cyrorexTask == null)
                return summary;

            var createdCount = 0;
            if (output != null)
            {
                foreach (var cyrorexElementUnit in output)
                {
                    // Null units and null id lists add 0 instead of throwing.
                    createdCount += cyrorexElementUnit?.OutputUniqueIds?.Count ?? 0;
                }
            }

            if (createdCount == 0 && taskLogs != null)
            {
                // The fallback covers commands whose output holds no output ids; for example, two
                // successful log lines give a count of 2.
                createdCount = taskLogs.Count(t => t != null && (t.Status == Status.Success || t.Status == Status.SuccessSeeNotes));
            }

            if (createdCount <= 0)
                return summary;

            switch (cyrorexTask.Action)
            {
                case ItemAction.Create:
                case ItemAction.Place:
                    // Create and Place on sheets fill the sheet count and names; on views or
                    // legends, the view count and names; for any other object, only the view
                    // count.
                    if (cyrorexTask.ActionObject == TaskObject.Sheet)
                    {
                        summary.SheetCount = createdCount;
                        PopulateOutputNames(summary.SheetNames, output);
                    }
                    else if (cyrorexTask.ActionObject == TaskObject.View || cyrorexTask.ActionObject == TaskObject.Legend)
                    {
                        summary.ViewCount = createdCount;
                        PopulateOutputNames(summary.ViewNames, output);
                    }
                    else
                    {
                        summary.ViewCount = createdCount;
                    }
                    break;
                case ItemAction.Tag:
                    summary.TagCount = createdCount;
                    PopulateByCategory(summary.TagsByCategory, output);
                    break;
                case ItemAction.Dimension:
                    summary.DimensionCount = createdCount;
                    // Dimensions are not counted per output element; the whole count goes under
                    // one key formed from the task's category names.
                    PopulateDimensionsByCategory(summary.DimensionsByCategory, cyrorexTask, createdCount);
                    break;
                default:
                    // Actions with no case of their own, such as the spot annotations, smart
                    // annotate and import, are counted as views.
                    summary.ViewCount = createdCount;
                    break;
            }

            return summary;
        }

        /// <summary>
        /// Adds the Name of each output element found in the open document. Empty ids, missing
        /// elements, blank names and lookups that throw are skipped. Duplicates are kept, so two
        /// elements with the same name add two entries.
        /// </summary>
        private static void PopulateOutputNames(List<string> target, List<CYROREXElementUnit> output)
        {
            if (target == null || output == null)
                return;

            Autodesk.Revit.DB.Document doc = RevitState.Document;
            if (doc == null)
                return;

            foreach (var unit in output)
            {
                if (unit?.OutputUniqueIds == null)
                    continue;

                foreach (var uniqueId in unit.OutputUniqueIds)
                {
                    if (string.IsNullOrEmpty(uniqueId))
                        continue;

                    try
                    {
                        var element = doc.GetElement(uniqueId);
                        var name = element?.Name;
                        if (!string.IsNullOrWhiteSpace(name))
                        {
                            target.Add(name);
                        }
                    }
                    catch
                    {
                        // skip unresolvable elements
                    }
                }
            }
        }

        /// <summary>
        /// Counts output elements per category name from ResolveTaggedCategory, counting blank
        /// names under "Other". For example, tags on two doors and one wall give 2 under the door
        /// category name and 1 under the wall category name, as Revit reports those names.
        /// </summary>
        private static void PopulateByCategory(Dictionary<string, int> target, List<CYROREXElementUnit> output)
        {
            if (target == null || output == null)
                return;

            Autodesk.Revit.DB.Document doc = RevitState.Document;
            if (doc == null)
                return;

            foreach (var unit in output)
            {
                if (unit?.OutputUniqueIds == null)
                    continue;

                foreach (var uniqueId in unit.OutputUniqueIds)
                {
                    if (string.IsNullOrEmpty(uniqueId))
                        continue;

                    try
                    {
                        var element = doc.GetElement(uniqueId);
                        if (element == null)
                            continue;

                        string categoryName = ResolveTaggedCategory(doc, element);

                        if (string.IsNullOrWhiteSpace(categoryName))
                            categoryName = "Other";

                        // TryGetValue leaves curr at 0 for a new key, so the first element of a
                        // category stores 1.
                        target.TryGetValue(categoryName, out int curr);
                        target[categoryName] = curr + 1;
                    }
                    catch
                    {
                        // skip unresolvable elements
                    }
                }
            }
        }

        /// <summary>
        /// Stores the total under one key, made from the distinct names of the non-view, non-sheet
        /// selection lists joined with ", ", or "Other" when there are none. For example, lists
        /// named Grids and Walls with 12 dimensions give "Grids, Walls" = 12. Assigning overwrites
        /// any earlier value under that key.
        /// </summary>
        private static void PopulateDimensionsByCategory(
            Dictionary<string, int> target,
            CYROREXTask cyrorexTask,
            int totalCount)
        {
            if (target == null || cyrorexTask == null)
                return;

            var categoryNames = cyrorexTask.ElementSelectionLists
                .Where(x => x.CategoryId != EnumToIntConverter.ViewCategoryEnum
                         && x.CategoryId != EnumToIntConverter.SheetCategoryEnum
                         && !string.IsNullOrWhiteSpace(x.CategoryName))
                .Select(x => x.CategoryName)
                .Distinct()
                .ToList();

            string totalKey;
            if (categoryNames.Any())
                totalKey = string.Join(", ", categoryNames);
            else
                totalKey = "Other";
            target[totalKey] = totalCount;
        }

        /// <summary>
        /// For an IndependentTag, returns the category of the first tagged local element that has a
        /// name. If there is none, or the call throws, it strips a trailing " Tags" from the tag's
        /// own category name. Non-tag elements return their own category name, which may be null.
        /// </summary>
        private static string ResolveTaggedCategory(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element outputElement)
        {
            if (!(outputElement is Autodesk.Revit.DB.IndependentTag tag))
                return outputElement.Category?.Name;

            try
            {
                var taggedElements = tag.GetTaggedLocalElements();
                if (taggedElements != null)
                {
                    foreach (var taggedElement in taggedElements)
                    {
                        var categoryName = taggedElement?.Category?.Name;
                        if (!string.IsNullOrWhiteSpace(categoryName))
                            return categoryName;
                    }
                }
            }
            catch
            {
                // fall back to category suffix parsing
            }

            var rawCategoryName = outputElement.Category?.Name;
            if (string.IsNullOrWhiteSpace(rawCategoryName) || !rawCategoryName.EndsWith(" Tags"))
                return rawCategoryName;

            // For example, "Door Tags" becomes "Door"; a name without that suffix was already
            // returned unchanged above.
            return rawCategoryName.Substring(0, rawCategoryName.Length - " Tags".Length);
        }

        private static string ResolveCategoryNameFromInputs(Autodesk.Revit.DB.Document doc, List<string> inputUniqueIds)
        {
            if (inputUniqueIds == null)
                return null;

            foreach (var uniqueId in inputUniqueIds)
            {
                if (string.IsNullOrEmpty(uniqueId))
                    continue;
                try
                {
                    var categoryName = doc.GetElement(uniqueId)?.Category?.Name;
                    if (!string.IsNullOrWhiteSpace(categoryName))
                        return categoryName;
                }
                catch
                {
                    // skip
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves dimension group selections into units. Each group is rebuilt and assigned in
        /// turn, so when several groups exist only the last one is returned. A filter failure
        /// throws CYROREXException.
        /// </summary>
        public static CYROREXGroupElementUnits GetCYROREXElementUnitsFromDimensionGroupLists(CYROREXTask cyrorexTask)
        {
            // Tasks other than Dimension get this freshly constructed, unfilled object.
            CYROREXGroupElementUnits cyrorexGroupElementUnits = new CYROREXGroupElementUnits();
            if (cyrorexTask.Action == ItemAction.Dimension)
            {
                foreach (var item in cyrorexTask.GroupedElementSelectionLists)
                {
                    List<CYROREXGroupElementUnit> dimensionGroup = new();
                    foreach (var elementSelectionList in item.ElementSelectionListInsideGroup)
                    {
                        // Each list in a group is resolved on its own, and every dictionary value
                        // becomes one unit with all of its ids.
                        var selection = GetSelectedIdsForTaskExecution(
                            cyrorexTask,
                            new List<ElementSelectionList>() { elementSelectionList },
                            out bool filterFailed);

                        if (filterFailed)
                        {
                            throw new CYROREXException("Task Filter failed");
                        }

                        var groupsElementsDimension = selection.Values
                            .Select(ids => new CYROREXElementUnit
                            {
                                InputUniqueIds = ids
                            })
                            .ToList();
                        // Each group entry keeps the list's CategoryName alongside its units.
                        dimensionGroup.Add(
                            new CYROREXGroupElementUnit
                            {
                                CategoryName = elementSelectionList.CategoryName,
                                ElementUnits = groupsElementsDimension
                            });
                    }
                    cyrorexGroupElementUnits = new CYROREXGroupElementUnits()
                    {
                        GroupName = item.GroupName,
                        DimensionGroups = dimensionGroup
                    };
                }
            }
            return cyrorexGroupElementUnits;
        }

        /// <summary>
        /// Returns the name of the Revit category that TaskObjectToRevitCategoryId gives for the
        /// task object, as the open document reports it. Legends return the fixed key "Views"
        /// instead of a lookup. For 'Use Previous' to find stored outputs, the result must match
        /// the CategoryName on later selection lists.
        /// </summary>
        private static string ActionObjectToCategoryNameConverter(TaskObject actionObject)
        {
            if (actionObject != TaskObject.Legend)
            {
                // the Views key list was created without considering the language in Revit
                // the use of this function is temporary and should be from a list of languages
                // (possibly the language that Task came to entry, or Revit language as the default user language option)
                var categoryName = RevitState.Document.Settings.Categories[(BuiltInCategory)actionObject.TaskObjectToRevitCategoryId()].Name;
                return categoryName;
            }
            else
            {
                return "Views";
            }
        }

        /// <summary>
        /// Resolves each selection list to unique ids and groups them by CategoryName; lists with
        /// the same name are merged into one entry. Lists that allow category change are resolved
        /// against the document: first from manual picks, then from Revit model selections,
        /// otherwise through the filter set over all elements of the category. Lists without
        /// category change return their stored SelectedFilteredElements. A failure sets
        /// filterFailed, writes a report entry and posts analytics; that list then contributes only
        /// the ids gathered before the failure, and the remaining lists are still processed.
        /// </summary>
        private static Dictionary<string, List<string>> GetSelectedIdsForTaskExecution(
            CYROREXTask task,
            List<ElementSelectionList> elementSelectionLists,
            out bool filterFailed)
        {
            Dictionary<string, List<string>> parsedCategoryNameWithIds = new();
            filterFailed = false;
            foreach (var elementSelectionList in elementSelectionLists)
            {
                List<string> uniqueIdsFromSelection = new();
                if (elementSelectionList.AllowCategoryChange)
                {
                    try
                    {
                        // Manual picks are kept only if they still exist among the category's
                        // elements in the current document, so deleted elements drop out.
                        if (elementSelectionList.ElementsSelectedManually.Any())
                        {
                            uniqueIdsFromSelection = RevitViewModelBuilder
                               .BuildElementViewModelsFromCurrentDocument(elementSelectionList.CategoryId)
                               .ToList()
                               .Where(x => elementSelectionList.ElementsSelectedManually.Contains(x.UniqueId))
                               .Select(e => e.UniqueId)
                               .ToList();
                        }
                        else if (elementSelectionList.RevitModelsSelected.Any())
                        {
                            var viewElementsFiltered =
                                FilterElementsHelper.GetFilterElementsBasedOnElementSelectionList(
                                    elementSelectionList).ToList();
                            uniqueIdsFromSelection.AddRange(viewElementsFiltered.Select(x => x.UniqueId));
                        }
                        else
                        {
                            // make sure the real category is used , after build context, the category name can be negative (category local name
                            // changed depending on language so to internal category id)
                            elementSelectionList.FilterSet.Category = elementSelectionList.CategoryId;
                            uniqueIdsFromSelection = FilterElementsHelper.ReturnFilteredElements(RevitState.Document,
                                    RevitViewModelBuilder.BuildElementViewModelsFromCurrentDocument(elementSelectionList.CategoryId).ToList(),
                                    elementSelectionList.FilterSet).Select(e => e.UniqueId).ToList();
                        }

                        // For create-by-category tasks with a unique element option,
                        // ElementFilterSelection narrows the ids further.
                        if (task.Action == ItemAction.Create
                            && task.ProjectElement == TaskObject.Category
                            && elementSelectionList.UniqueElementSelectionSelected != UniqueElementSelection.None)
                        {
                            uniqueIdsFromSelection =
                                ElementFilterSelection.UniqueElementSelectionFilters(
                                    uniqueIdsFromSelection,
                                    elementSelectionList.UniqueElementSelectionSelected);
                        }
                    }
                    catch (Exception ex)
                    {
                        filterFailed = true;
                        RevitBlazorRevitSide.AddCYROREXLog(
                            new TaskLog()
                            {
                                Name = task.Name,
                                Status = Status.Failed,
                                ElementAction = ElementAction.FilterEvaluator,
                                Notes = ex.ToString(),
                                TaskLogs = new List<TaskLog>()
                                {
                                    new TaskLog()
                                    {
                                        TaskName=task.Name,
                                        ElementName = task.Name,
                                        Status = Status.Failed,
                                        Notes = ex.Message
                                    }
                                }
                            });
                        CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            nameof(EventName.ErrorCYROREX),
                            AnalyticsEventStatus.Failed,
                            new List<AnalyticsEventParam>
                            {
                                    new AnalyticsEventParam(nameof(EventProperty.Message), AnalyticsHelper.TrimErrorAndGetLine("7649:"+ex.Message+ ex.StackTrace))
                            },
                            notify: false);
                    }
                }
                else
                {
                    // statement to support bundle task when input should come from preview output (sometimes the use of 'use Previous')
                    // otherwise the element selection list know the Revit Objects or JSON data loaded on the task UI
                    uniqueIdsFromSelection = elementSelectionList.SelectedFilteredElements;
                }

                // A new key stores the list object itself, so a later list with the same name
                // appends into the first list's collection. For lists without category change,
                // that collection is the list's own SelectedFilteredElements.
                if (parsedCategoryNameWithIds.ContainsKey(elementSelectionList.CategoryName))
                {
                    parsedCategoryNameWithIds[elementSelectionList.CategoryName].AddRange(uniqueIdsFromSelection);
                }
                else
                {
                    parsedCategoryNameWithIds.Add(elementSelectionList.CategoryName, uniqueIdsFromSelection);
                }
            }

            return parsedCategoryNameWithIds;
        }


        /// <summary>
        /// Sends "&lt;item id&gt;///&lt;progress&gt;" to the page; for example, item 7 at 50 gives
        /// "7///50". With no item running, the id part is empty, giving "///50".
        /// </summary>
        private static void UpdateProgress(int progress)
        {
            CYROREXPage.SendMessage(new PostMessage(
                RevitToBlazorFunctions.UpdateProgressBar.ToString(),
                $"{CYROREXItemRunning?.CYROREXItemId}///{progress}"));
        }

        /// <summary>
        /// Picks one command for the task's action, object and project element, runs it
        /// synchronously and returns its output units. View creation chooses by room, level, scope
        /// box, category or assembly. Legend creation always uses the legend command. Sheet
        /// creation uses the category, assembly or default sheet command. Other actions go through
        /// the switch, and a combination with no command returns null. Only the dimension command
        /// receives the group units.
        /// </summary>
        public static List<CYROREXElementUnit> ExecuteCommandBasedOnCYROREXTask(
            CYROREXTask cyrorexTask,
            ISDWTaskSettings taskSettings,
            List<CYROREXElementUnit> cyrorexElementUnits,
            CYROREXGroupElementUnits groupElementUnits,
            Action<int> updateProgressBar)
        {
            var actionType = cyrorexTask.Action;
            var actionObject = cyrorexTask.ActionObject;
            var projectElement = cyrorexTask.ProjectElement;

            // A view creation task with another project element leaves this switch and falls
            // through the later checks, ending at null.
            if (actionType == ItemAction.Create && actionObject == TaskObject.View)
            {
                switch (projectElement)
                {
                    case TaskObject.Room:

                        var createViewsByRoomCommand = new CreateViewsByRoomCommand();
                        return createViewsByRoomCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                    case TaskObject.Level:
                        var createViewsByLevelCommand = new CreateViewsByLevelCommand();
                        return createViewsByLevelCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                    case TaskObject.ScopeBox:
                        var createViewsByScopeBoxCommand = new CreateViewsByScopeBoxCommand();
                        return createViewsByScopeBoxCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                    case TaskObject.Category:
                        var createViewsByCategory = new CreateViewsByCategoryCommand();
                        return createViewsByCategory.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                    case TaskObject.Assembly:
                        var createViewsByAssembly = new CreateViewsByAssemblyCommand();
                        return createViewsByAssembly.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                }
            }

            if (actionType == ItemAction.Create && actionObject == TaskObject.Legend)
            {
                var createLegendsByCategory = new CreateLegendsByCategoryCommand();
                return createLegendsByCategory.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
            }
            else if (actionType == ItemAction.Create && actionObject == TaskObject.Sheet)
            {
                if (projectElement == TaskObject.Category)
                {
                    var sheetCreationGenericCommand = new SheetCreationGenericCommand();
                    return sheetCreationGenericCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                }
                else if (projectElement == TaskObject.Assembly)
                {
                    var sheetCreationAssemblyCommand = new SheetCreationAssemblyCommand();
                    return sheetCreationAssemblyCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                }

                // Sheet creation with any project element other than Category or Assembly uses the
                // default sheet command.
                var sheetCreationCommand = new SheetCreationCommand();
                return sheetCreationCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
            }

            switch (actionType)
            {
                case ItemAction.Place:
                    var sheetPackCommand = new SheetPackCommand();
                    return sheetPackCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                case ItemAction.Tag:
                    var tagViewsByCategoryCommand = new TagViewsByCategoryCommand();
                    return tagViewsByCategoryCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                case ItemAction.Dimension:
                    var dimensionViewsByCategoryCommand = new DimensionViewsByCategoryCommand();
                    return dimensionViewsByCategoryCommand.Execute(
                        taskSettings, cyrorexElementUnits, groupElementUnits, updateProgressBar);
                case ItemAction.SpotElevation:
                    var spotElevationCommand = new SpotElevationCommand();
                    return spotElevationCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                case ItemAction.SpotCoordinate:
                    var spotCoordinateCommand = new SpotCoordinateCommand();
                    return spotCoordinateCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                case ItemAction.SmartAnnotate:
                    var smartAnnotateCommand = new SmartAnnotateCommand();
                    return smartAnnotateCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
                case ItemAction.Import:
                    var sheetImportCommand = new SheetImportCommand();
                    return sheetImportCommand.Execute(taskSettings, cyrorexElementUnits, updateProgressBar);
            }

            return null;
        }

        /// <summary>
        /// Returns a new command object for the task without running it, choosing by the same rules
        /// as ExecuteCommandBasedOnCYROREXTask. Legend creation, SpotElevation and SpotCoordinate
        /// have no case here and return null.
        /// </summary>
        public static CYROREXExternalCommand FindCommandBasedOnCYROREXTask(CYROREXTask cyrorexTask)
        {
            var actionType = cyrorexTask.Action;
            var actionObject = cyrorexTask.ActionObject;
            var projectElement = cyrorexTask.ProjectElement;

            if (actionType == ItemAction.Create && actionObject == TaskObject.View)
            {
                switch (projectElement)
                {
                    case TaskObject.Room:
                        return new CreateViewsByRoomCommand();
                    case TaskObject.Level:
                        return new CreateViewsByLevelCommand();
                    case TaskObject.ScopeBox:
                        return new CreateViewsByScopeBoxCommand();
                    case TaskObject.Category:
                        return new CreateViewsByCategoryCommand();
                    case TaskObject.Assembly:
                        return new CreateViewsByAssemblyCommand();
                }
            }

            if (actionType == ItemAction.Create && actionObject == TaskObject.Sheet)
            {
                if (projectElement == TaskObject.Category)
                {
                    return new SheetCreationGenericCommand();
                }
                else if (projectElement == TaskObject.Assembly)
                {
                    return new SheetCreationAssemblyCommand();
                }
                return new SheetCreationCommand();
            }

            switch (actionType)
            {
                case ItemAction.Place:
                    return new SheetPackCommand();
                case ItemAction.Tag:
                    return new TagViewsByCategoryCommand();
                case ItemAction.Dimension:
                    return new DimensionViewsByCategoryCommand();
                case ItemAction.SmartAnnotate:
                    return new SmartAnnotateCommand();
                case ItemAction.Import:
                    return new SheetImportCommand();
            }

            return null;
        }

        /// <summary>
        /// Shows one snackbar for the overall status of the logs stored under the given key, named
        /// after CYROREXItemRunning. No logs under the key, or a status other than the four
        /// handled, shows nothing.
        /// </summary>
        private static void OpenSnackbarBasedOnTaskLogs((string, DateTime) taskLogId)
        {
            if (!CYROREXLogger.TaskLogs.ContainsKey(taskLogId))
                return;

            CYROREXLogger.TaskLogs.TryGetValue(taskLogId, out var taskLogs);

            // The status comes from StatusReportControlViewModel, whereas bundle entries take
            // theirs from CYROREXLogger.GetTaskStatusFromLogs.
            var taskStatus = StatusReportControlViewModel.GetTaskStatusFromLogs(taskLogs);
            switch (taskStatus)
            {
                case Status.Success:
                    RevitBlazorRevitSide.OpenSnackBar(LanguageConverter.RunSuccessString(CYROREXItemRunning.Name), ReportType.Notification);
                    break;

                case Status.SuccessSeeNotes:
                    RevitBlazorRevitSide.OpenSnackBar(LanguageConverter.RunSuccessSeeNotesString(CYROREXItemRunning.Name), ReportType.Notification);
                    break;

                case Status.Warning:
                    RevitBlazorRevitSide.OpenSnackBar(LanguageConverter.RunPartialString(CYROREXItemRunning.Name), ReportType.Notification);
                    break;

                case Status.Failed:
                    RevitBlazorRevitSide.OpenSnackBar(LanguageConverter.RunFailedString(CYROREXItemRunning.Name), ReportType.Fail);
                    break;

                default:
                    return;
            }
        }
    }
}
