using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;


namespace EvraVio.CYROREX.UI.ViewModel;

/// <summary>
/// Messages sent from the host to the UI.
/// </summary>
[TypeConverter(typeof(EnumDescriptionTypeConverter))]
public enum RevitToBlazorFunctions
{
    //Initiation
    SetRevitState,

    //Finalization
    SetFinalizeInitiation,

    //CYROREX Item List
    SetCYROREXItemList,

    //State
    SetCYROREXState,
    SetIsRibbonUI,
    SetSelectedCYROREXItemForRibbonUI,
    setIsCopilotUI,

    //Library
    SetCYROREXLibraryTasks,
    CheckForUpdateAvailable,

    //Request functions from Revit
    RequestSaveItems,
    /// <summary>
    /// Save request raised because the active document changed.
    /// </summary>
    RequestSaveItemsDocumentChanged,

    //Analytics
    SetAnalyticsPosterProperties,
    SetAnalyticsProperties,

    //Readiness
    CallMainWindowReady,

    //SnackBar
    OpenSnackBar,

    //Filter
    ReceiveScheduleFilters,

    //Copilot AI
    AddAssistantMessage,
    EndCopilotRun,
    UpdateProgressBarCopilot,
    AddTasksOrBundles,
    AskUserToSaveTaskToLibrary,

    //Add from Revit Command
    ReceiveActiveView,
    /// <summary>
    /// Replies to the UI's pick and filter requests.
    /// </summary>
    ReceivePickViewsOrSheets,
    ReceivePickElements,
    ReceiveFilteredElementsOnly,
    ReceiveNewParametersFromCategory,
    ClosePickElementsDialog,
    SendCYROREXLog,

    //CYROREX TasksAndBundles to Ribbon
    UpdateProgressBar,
    TaskAddedSuccessfullyToTheRibbon,

    ConsoleLog,

    //Active document changes
    ReceiveModifiedElements,
    ReceiveAddedElements,
    ReceiveDeleteElements,

    //Auth
    SetEvraVioToken,
    RequestLogout,
    
    //Quick start
    QuickStartButtonEnded
}
