/*
 * Builds the ordered step lists for four tours as TourStepViewModel objects. Each call creates a
 * new list and new step objects, so edits by one caller never reach another. Each title and
 * description is looked up in LanguageConverterGuidedTour for the language passed in. The text is
 * therefore fixed when the list is built, and a language switch needs a fresh call. Several tours
 * repeat the same text pairs, element ids and enter actions, so changing a shared step may mean
 * changing it in each tour. Anything a step leaves unset keeps the constructor defaults: Center,
 * no enter or exit action, no arrow, no highlight and a null id.
 */
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using System.Collections.Generic;

namespace EvraVio.CYROREX.UI.ViewModel.Tour
{
    /// <summary>
    /// Helper class to build all tour steps for each tour
    /// </summary>
    public static class CYROREXTourSteps
    {
        /// <summary>
        /// Gets the list of tour steps for the Main Tour
        /// </summary>
        public static List<TourStepViewModel> GetMainTour(LanguageType language)
        {
            // Returns 18 steps whose StepNumber runs 1 to 18 in list order, so it equals index
            // plus one. The numbers are typed by hand, so inserting or removing a step means
            // renumbering each step after it. Enter actions run in this order: close panel,
            // navigate to tasks, select first task, open properties panel, open the selection,
            // settings and information tabs, close panel, expand first bundle, select first task
            // inside bundle, open the selection tab again, close panel, navigate to tasks twice,
            // then ClosePropertiesPanelAndExit, the only use of that action in the file. Steps 3,
            // 14 and 15 set no action and fall back to None.
            return new List<TourStepViewModel>
            {
                new TourStepViewModel
                {
                    // Only steps 1, 2, 14 and 18 leave TargetElementId null, and all four sit at
                    // Center with no arrow or highlight. Steps 5 to 8 and 12, whose ids name the
                    // properties panel, its tabs or element-selection-option, use Left. Steps 3,
                    // 4, 10 and 11, aimed at tasks-list-panel and the first task, bundle and
                    // bundled-task items, use Right. The button steps (9, 13 and 15 to 17) use
                    // Center. Step 9 is the one targeted step that shows an arrow without a
                    // highlight, because it omits HighlightTarget and keeps the constructor's
                    // false.
                    StepNumber = 1,
                    Title = LanguageConverterGuidedTour.TourWelcomeTitle(language),
                    Description = LanguageConverterGuidedTour.TourWelcomeDescription(language),
                    Position = TourStepPosition.Center,
                    ActionOnEnter = TourAction.ClosePropertiesPanel
                },
                new TourStepViewModel
                {
                    StepNumber = 2,
                    Title = LanguageConverterGuidedTour.TourUnderstandingTasksBundlesTitle(language),
                    Description =
                        LanguageConverterGuidedTour.TourUnderstandingTasksBundlesDescription(language),
                    Position = TourStepPosition.Center,
                    ActionOnEnter = TourAction.NavigateToTasks
                },
                new TourStepViewModel
                {
                    StepNumber = 3,
                    Title = LanguageConverterGuidedTour.TourTasksBundlesPanelTitle(language),
                    Description = LanguageConverterGuidedTour.TourTasksBundlesPanelDescription(language),
                    TargetElementId = "tasks-list-panel",
                    Position = TourStepPosition.Right,
                    ShowArrow = true,
                    HighlightTarget = true
                },
                new TourStepViewModel
                {
                    StepNumber = 4,
                    Title = LanguageConverterGuidedTour.TourOpeningTaskTitle(language),
                    Description = LanguageConverterGuidedTour.TourOpeningTaskDescription(language),
                    TargetElementId = "task-item-first",
                    Position = TourStepPosition.Right,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.SelectFirstTask
                },
                new TourStepViewModel
                {
                    StepNumber = 5,
                    Title = LanguageConverterGuidedTour.TourPropertiesPanelTitle(language),
                    Description =
                        LanguageConverterGuidedTour.TourPropertiesPanelDescription(language),
                    TargetElementId = "properties-panel",
                    Position = TourStepPosition.Left,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.OpenPropertiesPanel
                },
                new TourStepViewModel
                {
                    StepNumber = 6,
                    Title = LanguageConverterGuidedTour.TourSelectionTabTitle(language),
                    Description = LanguageConverterGuidedTour.TourSelectionTabDescription(language),
                    TargetElementId = "selection-tab",
                    Position = TourStepPosition.Left,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.OpenSelectionTab
                },
                new TourStepViewModel
                {
                    StepNumber = 7,
                    Title = LanguageConverterGuidedTour.TourSettingsTabTitle(language),
                    Description = LanguageConverterGuidedTour.TourSettingsTabDescription(language),
                    TargetElementId = "settings-tab",
                    Position = TourStepPosition.Left,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.OpenSettingsTab
                },
                new TourStepViewModel
                {
                    StepNumber = 8,
                    Title = LanguageConverterGuidedTour.TourInformationTabTitle(language),
                    Description = LanguageConverterGuidedTour.TourInformationTabDescription(language),
                    TargetElementId = "information-tab",
                    Position = TourStepPosition.Left,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.OpenInformationTab
                },
                new TourStepViewModel
                {
                    StepNumber = 9,
                    Title = LanguageConverterGuidedTour.TourRunningTasksTitle(language),
                    Description = LanguageConverterGuidedTour.TourRunningTasksDescription(language),
                    TargetElementId = "run-button",
                    Position = TourStepPosition.Center,
                    ShowArrow = true,
                    ActionOnEnter = TourAction.ClosePropertiesPanel
                },
                new TourStepViewModel
                {
                    StepNumber = 10,
                    Title = LanguageConverterGuidedTour.TourWorkingWithBundlesTitle(language),
                    Description = LanguageConverterGuidedTour.TourWorkingWithBundlesDescription(language),
                    TargetElementId = "bundle-item-first",
                    Position = TourStepPosition.Right,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.ExpandFirstBundle
                },
                new TourStepViewModel
                {
                    StepNumber = 11,
                    Title = LanguageConverterGuidedTour.TourTasksInsideBundleTitle(language),
                    Description = LanguageConverterGuidedTour.TourTasksInsideBundleDescription(language),
                    TargetElementId = "task-inside-bundle-first",
                    Position = TourStepPosition.Right,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.SelectFirstTaskInsideBundle
                },
                new TourStepViewModel
                {
                    StepNumber = 12,
                    Title = LanguageConverterGuidedTour.TourElementSelectionOptionTitle(language),
                    Description = LanguageConverterGuidedTour.TourElementSelectionOptionDescription(language),
                    TargetElementId = "element-selection-option",
                    Position = TourStepPosition.Left,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.OpenSelectionTab
                },
                new TourStepViewModel
                {
                    StepNumber = 13,
                    Title = LanguageConverterGuidedTour.TourCreatingNewTitle(language),
                    Description = LanguageConverterGuidedTour.TourCreatingNewDescription(language),
                    TargetElementId = "add-task-button",
                    Position = TourStepPosition.Center,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.ClosePropertiesPanel
                },
                new TourStepViewModel
                {
                    StepNumber = 14,
                    Title = LanguageConverterGuidedTour.TourTaskStorageTitle(language),
                    Description = LanguageConverterGuidedTour.TourTaskStorageDescription(language),
                    Position = TourStepPosition.Center
                },
                new TourStepViewModel
                {
                    StepNumber = 15,
                    Title = LanguageConverterGuidedTour.TourImportExportTitle(language),
                    Description = LanguageConverterGuidedTour.TourImportExportDescription(language),
                    TargetElementId = "import-export-buttons",
                    Position = TourStepPosition.Center,
                    ShowArrow = true,
                    HighlightTarget = true
                },
                new TourStepViewModel
                {
                    StepNumber = 16,
                    Title = LanguageConverterGuidedTour.TourAIAssistantTitle(language),
                    Description = LanguageConverterGuidedTour.TourAIAssistantDescription(language),
                    TargetElementId = "copilot-nav-button",
                    Position = TourStepPosition.Center,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.NavigateToTasks                },
                new TourStepViewModel
                {
                    StepNumber = 17,
                    Title = LanguageConverterGuidedTour.TourStatusReportTitle(language),
                    Description = LanguageConverterGuidedTour.TourStatusReportDescription(language),
                    TargetElementId = "status-report-nav-button",
                    Position = TourStepPosition.Center,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.NavigateToTasks                },                new TourStepViewModel
                {
                    StepNumber = 18,
                    Title = LanguageConverterGuidedTour.TourFinishTitle(language),
                    Description = LanguageConverterGuidedTour.TourFinishDescription(language),
                    Position = TourStepPosition.Center,
                    ActionOnEnter = TourAction.ClosePropertiesPanelAndExit
                }
            };
        }

        /// <summary>
        /// Gets the list of tour steps for the Quick Start Tour
        /// </summary>
        public static List<TourStepViewModel> GetQuickStartTour(LanguageType language)
        {
            // Returns five steps numbered 1 to 5 in list order. Step 2 targets tasks-list-panel
            // and runs SelectFirstTask on entry, where the main tour spreads the panel and the
            // first-item selection over its steps 3 and 4. Step 3 repeats the main tour's
            // selection-tab step field for field: the same text, id, Left position, arrow,
            // highlight and OpenSelectionTab. Step 4 reuses the settings-tab id and
            // OpenSettingsTab but pairs them with its own TourConfigureSettings text. Enter
            // actions run None, SelectFirstTask, OpenSelectionTab, OpenSettingsTab,
            // ClosePropertiesPanel.
            return new List<TourStepViewModel>
            {
                new TourStepViewModel
                {
                    // Steps 1 and 5 carry no target and sit at Center. Step 1 sets nothing beyond
                    // its number and text, so its position and enter action equal the constructor
                    // defaults, while step 5 adds ClosePropertiesPanel. Steps 2 and 4 show an
                    // arrow but leave HighlightTarget at false, so step 3 is the only step of this
                    // tour that highlights its element. The ids tasks-list-panel, selection-tab
                    // and settings-tab are the same strings the main tour uses, so renaming one
                    // means changing both lists.
                    StepNumber = 1,
                    Title = LanguageConverterGuidedTour.TourQuickStartTitle(language),
                    Description = LanguageConverterGuidedTour.TourQuickStartDescription(language),
                    Position = TourStepPosition.Center
                },
                new TourStepViewModel
                {
                    StepNumber = 2,
                    Title = LanguageConverterGuidedTour.TourSelectTaskBundleTitle(language),
                    Description = LanguageConverterGuidedTour.TourSelectTaskBundleDescription(language),
                    TargetElementId = "tasks-list-panel",
                    Position = TourStepPosition.Right,
                    ShowArrow = true,
                    ActionOnEnter = TourAction.SelectFirstTask
                },
                new TourStepViewModel
                {
                    StepNumber = 3,
                    Title = LanguageConverterGuidedTour.TourSelectionTabTitle(language),
                    Description = LanguageConverterGuidedTour.TourSelectionTabDescription(language),
                    TargetElementId = "selection-tab",
                    Position = TourStepPosition.Left,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.OpenSelectionTab
                },
                new TourStepViewModel
                {
                    StepNumber = 4,
                    Title = LanguageConverterGuidedTour.TourConfigureSettingsTitle(language),
                    Description = LanguageConverterGuidedTour.TourConfigureSettingsDescription(language),
                    TargetElementId = "settings-tab",
                    Position = TourStepPosition.Left,
                    ShowArrow = true,
                    ActionOnEnter = TourAction.OpenSettingsTab
                },
                new TourStepViewModel
                {
                    StepNumber = 5,
                    Title = LanguageConverterGuidedTour.TourRunTaskBundleTitle(language),
                    Description = LanguageConverterGuidedTour.TourRunTaskBundleDescription(language),
                    Position = TourStepPosition.Center,
                    ActionOnEnter = TourAction.ClosePropertiesPanel
                }
            };
        }

        /// <summary>
        /// Gets the list of tour steps for the AI Assistant Tour
        /// </summary>
        public static List<TourStepViewModel> GetAIAssistantTour(LanguageType language)
        {
            // Returns four steps numbered 1 to 4 in list order, and none of them shares text with
            // another tour. Only step 1 sets an enter action, NavigateToCopilot, the one use of
            // that action in the file; steps 2 to 4 keep None, so nothing runs when they are
            // entered. Step 2 is the only targeted step, aimed at copilot-input with arrow and
            // highlight on, and the only step in the file placed at Top. Steps 3 and 4 are
            // text-only at Center, with no target, arrow or highlight.
            return new List<TourStepViewModel>
            {
                new TourStepViewModel
                {
                    // No step in this file sets ActionOnExit, ImageUrl or TargetSelector, so each
                    // keeps None, null and null from the constructor. Step 1 runs
                    // NavigateToCopilot while showing centred text with no target, before step 2
                    // aims at copilot-input. Moving step 2 ahead of step 1 would put the
                    // input-targeting step before that navigation.
                    StepNumber = 1,
                    Title = LanguageConverterGuidedTour.TourMeetAIAssistantTitle(language),
                    Description = LanguageConverterGuidedTour.TourMeetAIAssistantDescription(language),
                    Position = TourStepPosition.Center,
                    ActionOnEnter = TourAction.NavigateToCopilot
                },
                new TourStepViewModel
                {
                    StepNumber = 2,
                    Title = LanguageConverterGuidedTour.TourDescribeTaskTitle(language),
                    Description = LanguageConverterGuidedTour.TourDescribeTaskDescription(language),
                    TargetElementId = "copilot-input",
                    Position = TourStepPosition.Top,
                    ShowArrow = true,
                    HighlightTarget = true
                },
                new TourStepViewModel
                {
                    StepNumber = 3,
                    Title = LanguageConverterGuidedTour.TourReviewSuggestionsTitle(language),
                    Description = LanguageConverterGuidedTour.TourReviewSuggestionsDescription(language),
                    Position = TourStepPosition.Center
                },
                new TourStepViewModel
                {
                    StepNumber = 4,
                    Title = LanguageConverterGuidedTour.TourStartChattingTitle(language),
                    Description = LanguageConverterGuidedTour.TourStartChattingDescription(language),
                    Position = TourStepPosition.Center
                }
            };
        }

        /// <summary>
        /// Gets the list of tour steps for the Task Bundle System Tour
        /// </summary>
        public static List<TourStepViewModel> GetTaskBundleSystemTour(LanguageType language)
        {
            // Returns nine steps numbered 1 to 9 in list order. Steps 2 to 8 copy main tour steps
            // 2, 5, 10, 11, 13, 14 and 15 field for field and are only renumbered: the same text,
            // ids, positions, arrow and highlight flags and enter actions. A change to any of
            // those steps in one tour therefore needs the same change in the other to keep the two
            // consistent. Only steps 1 and 9 are unique to this tour. Step 1 is
            // TourUnderstandingSystem with NavigateToTasks, and step 9 is TourAllSet with no
            // target and no action.
            return new List<TourStepViewModel>
            {
                new TourStepViewModel
                {
                    // Enter actions run NavigateToTasks, NavigateToTasks, OpenPropertiesPanel,
                    // ExpandFirstBundle, SelectFirstTaskInsideBundle and ClosePropertiesPanel,
                    // then None for steps 7 to 9. Because steps 1 and 2 both navigate to tasks,
                    // either one can be removed and the tasks view is still requested before step
                    // 3. Step 5's SelectFirstTaskInsideBundle follows step 4's ExpandFirstBundle
                    // in the same order as in the main tour. Step 6 runs ClosePropertiesPanel
                    // after step 3's OpenPropertiesPanel, ahead of the centred add-task-button,
                    // storage and import-export steps.
                    StepNumber = 1,
                    Title = LanguageConverterGuidedTour.TourUnderstandingSystemTitle(language),
                    Description = LanguageConverterGuidedTour.TourUnderstandingSystemDescription(language),
                    Position = TourStepPosition.Center,
                    ActionOnEnter = TourAction.NavigateToTasks
                },
                new TourStepViewModel
                {
                    StepNumber = 2,
                    Title = LanguageConverterGuidedTour.TourUnderstandingTasksBundlesTitle(language),
                    Description =
                        LanguageConverterGuidedTour.TourUnderstandingTasksBundlesDescription(language),
                    Position = TourStepPosition.Center,
                    ActionOnEnter = TourAction.NavigateToTasks
                },
                new TourStepViewModel
                {
                    StepNumber = 3,
                    Title = LanguageConverterGuidedTour.TourPropertiesPanelTitle(language),
                    Description =
                        LanguageConverterGuidedTour.TourPropertiesPanelDescription(language),
                    TargetElementId = "properties-panel",
                    Position = TourStepPosition.Left,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.OpenPropertiesPanel
                },
                new TourStepViewModel
                {
                    StepNumber = 4,
                    Title = LanguageConverterGuidedTour.TourWorkingWithBundlesTitle(language),
                    Description = LanguageConverterGuidedTour.TourWorkingWithBundlesDescription(language),
                    TargetElementId = "bundle-item-first",
                    Position = TourStepPosition.Right,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.ExpandFirstBundle
                },
                new TourStepViewModel
                {
                    StepNumber = 5,
                    Title = LanguageConverterGuidedTour.TourTasksInsideBundleTitle(language),
                    Description = LanguageConverterGuidedTour.TourTasksInsideBundleDescription(language),
                    TargetElementId = "task-inside-bundle-first",
                    Position = TourStepPosition.Right,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.SelectFirstTaskInsideBundle
                },
                new TourStepViewModel
                {
                    StepNumber = 6,
                    Title = LanguageConverterGuidedTour.TourCreatingNewTitle(language),
                    Description = LanguageConverterGuidedTour.TourCreatingNewDescription(language),
                    TargetElementId = "add-task-button",
                    Position = TourStepPosition.Center,
                    ShowArrow = true,
                    HighlightTarget = true,
                    ActionOnEnter = TourAction.ClosePropertiesPanel
                },
                new TourStepViewModel
                {
                    StepNumber = 7,
                    Title = LanguageConverterGuidedTour.TourTaskStorageTitle(language),
                    Description = LanguageConverterGuidedTour.TourTaskStorageDescription(language),
                    Position = TourStepPosition.Center
                },
                new TourStepViewModel
                {
                    StepNumber = 8,
                    Title = LanguageConverterGuidedTour.TourImportExportTitle(language),
                    Description = LanguageConverterGuidedTour.TourImportExportDescription(language),
                    TargetElementId = "import-export-buttons",
                    Position = TourStepPosition.Center,
                    ShowArrow = true,
                    HighlightTarget = true
                },
                new TourStepViewModel
                {
                    StepNumber = 9,
                    Title = LanguageConverterGuidedTour.TourAllSetTitle(language),
                    Description = LanguageConverterGuidedTour.TourAllSetDescription(language),
                    Position = TourStepPosition.Center
                }
            };
        }
    }
}
