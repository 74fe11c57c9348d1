using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.UI.ViewModel;

/// <summary>
/// Messages sent from the UI to the host; the converter maps values through their descriptions.
/// </summary>
[TypeConverter(typeof(EnumDescriptionTypeConverter))]
public enum BlazorToRevitFunction
{
    // Initial UI Handshake
    MainWindowReady,

    // Normal UI Save Requests
    SaveItems,
    /// <summary>
    /// Save request used when the active model has changed.
    /// </summary>
    SaveItemsChangeModel,

    // Ribbon Functions
    SaveOrDeleteTaskToRibbon,

    // Analytics
    SaveAnalyticsChoice,

    // Language
    SaveLanguageChoice,


    // Dialog Functions
    SaveEULAAcceptedVersionAndAnalytics,
    /// <summary>
    /// Dialog requests whose results return through matching Receive messages.
    /// </summary>
    SendActiveView,
    PickViewsOrSheets,
    PickElements,
    FinishOrCancel,
    GetFilteredElements,
    GetParametersFromCategory,
    SetActiveMode,
    BuildScheduleFilterSetViewModels,

    //Call Task/Bundle
    ExecuteTask,
    ExecuteBundle,

    //AI Copilot functions
    ExecuteCYROREXCopilotTask,
    CancelCYROREXCopilotRun,
    ClearCopilotConversationHistory,

    //Backend functions
    SetTrialAssistantUsage,

    //Auth
    LoginResult,
    LogoutUser,

    // Get started 
    GetStartedQuicklyButtonClicked,
    IsGetStartedButtonsDismissed,
    
    IsTaskBundleReportDismissed,
    
    //Language
    UILanguageChanged
}
