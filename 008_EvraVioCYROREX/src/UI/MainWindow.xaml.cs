/*
 * Keeps at most one window hosting the CYROREX page inside Revit, tracked in a static field.
 * OpenUI builds the window with the Revit window as its owner, gives it a view model, registers it
 * for dependency injection and shows it. Later calls to OpenUI only activate it. When its grid
 * loads, the page is created and a logout hook is installed. Closing takes two steps: the first
 * close request is cancelled and only sets IsWindowClosing, and a request made while that flag is
 * set lets the window close and clears the static field.
 */
using Autodesk.Revit.UI;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Core;
using EvraVio.CYROREX.Core.DependencyInjection;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Enums.Licensing;
using EvraVio.CYROREX.Revit;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.Web2.Pages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace EvraVio.CYROREX.UI
{
    public partial class MainWindow : System.Windows.Window
    {
        #region Fields
        /// <summary>
        /// The only window object. It is null until OpenUI first runs, and again after
        /// Window_Closing lets a close through.
        /// </summary>
        private static MainWindow instance;
        #endregion Fields

        #region Properties
        public static string AppVersion => CYROREXState.Instance.AppVersion;
        /// <summary>
        /// False when the window exists but is hidden or collapsed, not only when it is null.
        /// </summary>
        public static bool IsOpen => instance != null && instance.Visibility == Visibility.Visible;
        public static bool TrialVersionVisible => CYROREXState.Instance.LicenseStatus == LicenseCYROREXStatus.Trialing;

        /// <summary>
        /// Decides what Window_Closing does with a close request: false cancels it and sets this
        /// flag, true lets the close proceed.
        /// </summary>
        public static bool IsWindowClosing { get; set; }

        #endregion Properties
        #region Constructors

        private MainWindow()
        {
            this.InitializeComponent();
        }
        #endregion Constructors
        #region Methods

        /// <summary>
        /// Shows the user interface, or activates it if it is already open
        /// </summary>
        public static void OpenUI(IntPtr revitWindowHandle, Action onUIClosed)
        {
            if (instance == null)
            {
                instance = new MainWindow();
                // Setting the owner ties the window to Revit's main window, so it stays above it
                // and minimizes along with it.
                new WindowInteropHelper(instance).Owner = revitWindowHandle;
                instance.DataContext = new MainWindowViewModel(onUIClosed, RevitState.Document?.Title);
                // The lambda reads the static field when it is invoked, so it yields whatever
                // window is current at that moment.
                DependencyInjector.Instance.AddLazy<System.Windows.Window>(_ => instance);
                instance.Show();
                // Reset for each new window so that its first close request is cancelled again.
                IsWindowClosing = false;
            }
            else
                instance.Activate();
        }

        public static void UpdateDocumentTitle(string title)
        {
            try
            {
                // Does nothing when no window is open or its data context is not the expected view
                // model; any exception is swallowed.
                if(instance == null || !(instance.DataContext is MainWindowViewModel viewModel)) return;
                viewModel.Title = title;
            }
            catch (Exception)
            { }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (instance != null && !IsWindowClosing)
            {
                e.Cancel = true;
                IsWindowClosing = true;
            }
            else
                instance = null;
        }

        /// <summary>
        /// Closes CYROREX User Interface
        /// </summary>
        public static void CloseUI()
        {
            // A hidden window is left alone. A visible one is asked to close, and that request
            // still passes through Window_Closing.
            if(instance == null || !instance.IsVisible) return;
            instance.Close();
        }

        public static Boolean IsInstanceNull()
        {
            return instance is null;
        }

        public static MainWindow GetWindow()
        {
            return instance;
        }

        private void MainWindow_OnStateChanged(object sender, EventArgs e)
        {
            try
            {
                MainWindowViewModel viewModel = null;
                if(!(sender is MainWindow mainWindow) || !((viewModel = mainWindow.DataContext as MainWindowViewModel) is not null)) return;

                // Normal and maximized states are assigned back unchanged. Minimized is assigned
                // back only when the view model records a minimize-button click.
                if (WindowState.Equals(WindowState.Normal))
                    WindowState = WindowState.Normal;
                else if (WindowState.Equals(WindowState.Maximized))
                    WindowState = WindowState.Maximized;
                else if(WindowState.Equals(WindowState.Minimized) && viewModel.IsMinimizeButtonClicked)
                    WindowState = WindowState.Minimized;
            }
            catch (Exception exception)
            {
                // A failure is reported as a failed analytics error event whose parameter holds
                // the trimmed message and stack trace.
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                    EventName.ErrorCYROREX.ToString(), 
                    AnalyticsEventStatus.Failed, 
                    new List<AnalyticsEventParam>
                {
                    new (EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine($"8d17:{exception.Message}{exception.StackTrace}"))
                },
                    true,
                    false);
            }
        }

        private void OverallGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Continues only when the sender is a grid bound to the main view model.
                if (!(sender is Grid grid) || !(grid.DataContext is MainWindowViewModel mainViewModel)) 
                    return;
                
                // Sets IsWindowClosing before calling OnClose, so any close raised through OnClose
                // is not cancelled by Window_Closing. Dispatcher.Invoke runs this on the window's
                // UI thread, and any error is ignored.
                CYROREXPage.OnLogoutRequested = () =>
                {
                    try
                    {
                        instance?.Dispatcher?.Invoke(() =>
                        {
                            IsWindowClosing = true;
                            MainWindowViewModel.OnClose();
                        });
                    }
                    catch (Exception) { }
                };

                CYROREXState.Instance.IsCopilotUI = false;
                CYROREXState.Instance.IsRibbonUI = false;
                // Clears the copilot and ribbon flags, then builds the page from Revit's item
                // list, a new Revit-side bridge and an empty string.
                CYROREXPage cyrorexPage = new(RevitState.CYROREXItemList, new RevitBlazorRevitSide(), "");
                grid.Children.Add(cyrorexPage);
            }
            catch (Exception) { }
        }
        #endregion Methods
    }
}
