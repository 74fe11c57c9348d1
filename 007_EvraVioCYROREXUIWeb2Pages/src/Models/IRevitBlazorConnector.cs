using System.Collections.Generic;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;

namespace EvraVio.CYROREX.UI.Web2.Models
{
    /// <summary>
    /// The host side of the web panel: CYROREXPage calls it for each message the panel sends.
    /// </summary>
    public interface IRevitBlazorConnector
    {
        void SaveTasks(CYROREXItemList cyrorexItemList);

        /// <summary>
        /// Saves the panel's items to the previous document and loads the state of the active one.
        /// </summary>
        void SaveTasksAndChangeModel(CYROREXItemList cyrorexItemList);

        void AddOrDeleteTaskToRibbon(CYROREXTask cyrorexTask);

        List<string> GetActiveViewOrSheet();

        List<string> GetPickViewsOrSheets(int category);

        void PickElements(int category, string listVMGuid);

        void FinishOrCancelButtonRevit(string value);

        List<string> GetFilteredElements(ElementSelectionList list);

        string GetParametersFromCategory(int category);

        void SetActiveMode(string setActiveMode);

        List<RoomScheduleFilter> GetFiltersFromSchedule(string uniqueIdSchedule);

        void RunTask(CYROREXTask cyrorexTask);

        void RunBundle(CYROREXBundle cyrorexBundle);

        void RunCopilotTask(string request);

        void CancelCopilotRun();

        void ClearCopilotConversationHistory();

        void SetTrialAssistantUsage(string usage);

        void GetStartedQuicklyButtonClicked(string buttonClicked);

        void DismissGetStartedQuicklyButton(string dismissGetStartedQuickly);

        void DismissTaskBundleReport(string dismissTaskBundleReport);

        void UILanguageChanged(string newLanguage);
    }
}
