/*
 * Lists the steps a guided tour can trigger, from selecting and expanding items to opening panels
 * and tabs and navigating to other screens and dialogs.
 */
namespace EvraVio.CYROREX.UI.ViewModel.Tour;

public enum TourAction
{
	None,
	SelectFirstTask,
	SelectFirstBundle,
	ExpandFirstBundle,
	SelectFirstTaskInsideBundle,
	OpenPropertiesPanel,
	ClosePropertiesPanel,
	ClosePropertiesPanelAndExit,
	OpenSettingsTab,
	OpenSelectionTab,
	OpenInformationTab,
	
	// Navigation to other UIs
	NavigateToTasks,
	NavigateToCopilot,
	NavigateToStatusReport,
	OpenAddTaskDialog,
	OpenImportDialog,
	OpenExportDialog
}
