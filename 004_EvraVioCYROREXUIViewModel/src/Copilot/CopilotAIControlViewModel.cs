/*
 * Keeps one instance for the whole process, reached through Instance, so every caller reads and
 * adds to the same collection of assistant messages.
 */
using EvraVio.CYROREX.Revit.UI.ViewModel.Copilot;

namespace EvraVio.CYROREX.UI.ViewModel.Copilot
{
    /// <summary>
    /// Shared state of the assistant panel: its conversation.
    /// </summary>
    public sealed class CopilotAIControlViewModel
    {
        public static CopilotAIControlViewModel Instance { get; } = new CopilotAIControlViewModel();

        /// <summary>
        /// Because this is private, Instance is the only way to get the object.
        /// </summary>
        private CopilotAIControlViewModel()
        {
        }

        public AssistantMessageViewModelCollection AssistantMessageCollectionViewModel { get; } = new AssistantMessageViewModelCollection();
    }
}
