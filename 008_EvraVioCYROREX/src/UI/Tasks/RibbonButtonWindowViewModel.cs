/*
 * View model for a small message window opened from a ribbon button. It holds a title, a message
 * and a task id. Each setter raises PropertyChanged only when the value really changes, so bound
 * views are not refreshed needlessly. It also exposes a close command.
 */
using System;
using System.Windows.Input;
using EvraVio.CYROREX.Revit.Commands;
using EvraVio.CYROREX.UI.ViewModel;

namespace EvraVio.CYROREX.UI.Tasks
{
    public class RibbonButtonWindowViewModel : BaseViewModel
    {
        private string _Message;
        private string _TaskIdToRun;
        private string _TitleMessage;

        public string TitleMessage
        {
            get => _TitleMessage;
            set
            {
                // Ordinal comparison means a change in letter case counts as a change, and null
                // and an empty string are treated as different values.
                if (string.Equals(_TitleMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _TitleMessage = value;
                OnPropertyChanged(nameof(TitleMessage));
            }
        }

        public string Message
        {
            get => _Message;
            set
            {
                if (string.Equals(_Message, value, StringComparison.Ordinal))
                {
                    return;
                }

                _Message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        public string TaskIdToRun
        {
            get => _TaskIdToRun;
            set
            {
                if (string.Equals(_TaskIdToRun, value, StringComparison.Ordinal))
                {
                    return;
                }

                _TaskIdToRun = value;
                OnPropertyChanged(nameof(TaskIdToRun));
            }
        }


        public ICommand OnCloseCommand { get; }

        /// <summary>
        /// The errorMessage argument becomes Message, and TaskIdToRun stays null until a caller
        /// assigns it.
        /// </summary>
        public RibbonButtonWindowViewModel(string title, string errorMessage)
        {

            Message = errorMessage;
            TitleMessage = title;
            // The command ignores its parameter and calls OnClose.
            OnCloseCommand = new RelayCommand(_ => { OnClose(); });
          
        }

        public void OnClose()
        {
        }
    }
}
