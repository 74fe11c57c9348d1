/*
 * Backs the main window with a bindable title, a minimize flag and a close command. Both property
 * setters compare against the stored value and raise PropertyChanged only on a real change.
 * Closing goes through the static OnClose, which passes the close action given to the constructor
 * to RevitExecutionQueue instead of running it directly. Failures are written to the app log and
 * also sent as an analytics event.
 */
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Revit;
using EvraVio.CYROREX.Revit.Commands;
using EvraVio.CYROREX.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace EvraVio.CYROREX.UI
{
    public class MainWindowViewModel : BaseViewModel
    {
        private static string version;

        private string _title;
        public string Title
        {
            get => _title;

            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        public ICommand OnCloseCommand { get; }

        /// <summary>
        /// Static, so each new view model replaces the action, and OnClose always enqueues the one
        /// from the most recently constructed instance.
        /// </summary>
        private static Action OnCloseAction;

        public MainWindowViewModel(Action onClose, string title)
        {
            OnCloseAction = onClose;
            Title = title;
            OnCloseCommand = new RelayCommand(_ => OnClose());
        }
        public static void OnClose()
        {
            try
            {
                // When no main window instance exists, nothing is enqueued and the call does
                // nothing.
                if (MainWindow.IsInstanceNull())
                    return;
                RevitExecutionQueue.Enqueue(OnCloseAction);
            }
            catch (Exception ex)
            {
                // The exception is recorded twice: the full text goes into the app log as a failed
                // MainWindowClose entry, and a trimmed message goes into the analytics event
                // below.
                RevitBlazorRevitSide.AddCYROREXLog(new AppLog { Status = Status.Failed, AppAction = AppAction.MainWindowClose, Notes = ex.ToString() });
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(EventName.analytics.ToString(), AnalyticsEventStatus.Failed, new List<AnalyticsEventParam> { new AnalyticsEventParam(EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine("fcc8:" + ex.Message + ex.StackTrace)) }, true, false);
            }
        }
        private bool _IsMinimizeButtonClicked;
        public bool IsMinimizeButtonClicked
        {
            get => _IsMinimizeButtonClicked;

            set
            {
                if (_IsMinimizeButtonClicked == value)
                    return;
                _IsMinimizeButtonClicked = value;
                OnPropertyChanged(nameof(IsMinimizeButtonClicked));
            }
        }
    }
}
