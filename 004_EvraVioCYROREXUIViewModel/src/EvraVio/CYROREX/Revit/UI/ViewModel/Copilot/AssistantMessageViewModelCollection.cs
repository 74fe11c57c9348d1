/*
 * Holds the Copilot chat transcript as an observable list of user, assistant and multiple-choice
 * messages, plus flags describing the conversation's state. A multiple-choice message carries one
 * ChoiceViewModel per option, each pointing back to its message. Selecting an option posts it as a
 * user message (except Cancel), removes the question from the transcript held by
 * CopilotAIControlViewModel.Instance, clears WaitingForMultipleChoiceAnswer and stores the choice
 * in MultipleChoiceSelection.
 */
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.UI.ViewModel.Copilot;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace EvraVio.CYROREX.Revit.UI.ViewModel.Copilot
{
    public class AssistantMessageViewModel
    {
        public ChatMessageType ChatMessageType { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// GUID to open the task, or the full json of the generated task
        /// </summary>
        public string TaskGuidForOpeningOrFullJson { get; set; } = null;

        /// <summary>
        /// Set to the transcript length at the moment of adding, so the first message gets 0.
        /// </summary>
        public int Id { get; set; }

        public List<ChoiceViewModel> MultipleChoiceViewModels { get; set; } = new();
    }

    public class AssistantMessageViewModelCollection
    {
        public ObservableCollection<AssistantMessageViewModel> AssistantMessageViewModels { get; private set; } = new ObservableCollection<AssistantMessageViewModel>();

        public bool FirstMessageDeleted { get; set; } = false;

        public bool CopilotAIInProgress { get; set; } = false;

        public bool WaitingForMultipleChoiceAnswer { get; set; } = false;

        public CopilotMultipleChoiceMessage MultipleChoiceSelection { get; set; } = CopilotMultipleChoiceMessage.Unset;

        public MultipleChoiceMode MultipleChoiceMode { get; set; }

        public void AddAssistantMessage(string message)
        {
            AssistantMessageViewModels.Add(new AssistantMessageViewModel()
            {
                ChatMessageType = ChatMessageType.assistant,
                Message = message,
                Id = AssistantMessageViewModels.Count
            });
        }

        public void AddUserMessage(string message)
        {
            AssistantMessageViewModels.Add(new AssistantMessageViewModel()
            {
                ChatMessageType = ChatMessageType.user,
                Message = message,
                Id = AssistantMessageViewModels.Count
            });
        }

        /// <summary>
        /// Stores mode on the collection, replacing any earlier mode; it does not change
        /// WaitingForMultipleChoiceAnswer or MultipleChoiceSelection.
        /// </summary>
        public void AddMultipleChoiceMessage(string assistantMessage, List<CopilotMultipleChoiceMessage> options, MultipleChoiceMode mode, string taskGuidOrJson = null)
        {
            var assistantMessageViewModel = new AssistantMessageViewModel()
            {
                ChatMessageType = ChatMessageType.multipleChoice,
                Message = assistantMessage,
                Id = AssistantMessageViewModels.Count,
                TaskGuidForOpeningOrFullJson = taskGuidOrJson,
            };

            this.MultipleChoiceMode = mode;
            // Choices are attached before the message is added, so the message enters the
            // transcript with its options already present.
            assistantMessageViewModel.MultipleChoiceViewModels = options.Select(x => new ChoiceViewModel(assistantMessageViewModel, x)).ToList();

            AssistantMessageViewModels.Add(assistantMessageViewModel);
        }
    }

    public class ChoiceViewModel
    {
        public AssistantMessageViewModel parentVM { get; set; }

        public CopilotMultipleChoiceMessage Text { get; set; }


        public ChoiceViewModel(AssistantMessageViewModel parent, CopilotMultipleChoiceMessage text)
        {
            this.parentVM = parent;
            this.Text = text;
        }

        /// <summary>
        /// Acts on the collection held by the CopilotAIControlViewModel singleton, which is where
        /// parentVM is looked up for removal.
        /// </summary>
        public void ChoiceSelected()
        {
            try
            {
                var selected = this.Text;

                // Cancel posts no user message, but it still removes the question and is recorded
                // as the selection.
                if(selected != CopilotMultipleChoiceMessage.Cancel)
                {
                    // add user message
                    CopilotAIControlViewModel.Instance.AssistantMessageCollectionViewModel.AddUserMessage(selected.GetEnumDescription());
                }

                // remove message
                CopilotAIControlViewModel.Instance.AssistantMessageCollectionViewModel.AssistantMessageViewModels.Remove(parentVM);
                CopilotAIControlViewModel.Instance.AssistantMessageCollectionViewModel.WaitingForMultipleChoiceAnswer = false;
                // The selection is written last, after the question is removed and the waiting
                // flag is cleared.
                CopilotAIControlViewModel.Instance.AssistantMessageCollectionViewModel.MultipleChoiceSelection = selected;

            } catch (Exception ex)
            {

            }

        }

    }

    public enum ChatMessageType
    {
        user,
        assistant,
        multipleChoice
    }

    public enum MultipleChoiceMode
    {
        LargeNumberOfElements,
        PromptHelpFirstMessage,
        PromptHelpSecondMessage,
        AddingTaskToLibrary,
        OpenTaskInLibrary
    }
}
