/*
 * Code-behind for a shared window style resource dictionary. The minimize and close handlers find
 * the window that hosts the clicked control and act on it, while the logout handler posts a logout
 * request to the web page.
 */
using System.Windows;
using EvraVio.CYROREX.UI.ViewModel;

namespace EvraVio.CYROREX.UI.Style
{
    /// <summary>
    /// Interaction logic for WindowStyle.xaml
    /// </summary>
    public partial class WindowStyle : ResourceDictionary
    {

        public WindowStyle()
        {
            InitializeComponent();
        }

        private void MinimizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow needs a DependencyObject, so the handler ignores any other sender.
            if (sender is DependencyObject obj)
            {
                var window = Window.GetWindow(obj);
                // The window is minimized only when its DataContext is a MainWindowViewModel. The
                // flag is set first, so it is already true when the window state changes.
                if (window != null && window.DataContext is MainWindowViewModel vm)
                {
                    vm.IsMinimizeButtonClicked = true;
                    window.WindowState = WindowState.Minimized;
                }
            }
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is DependencyObject obj)
            {
                Window window = Window.GetWindow(obj);
                // GetWindow returns null when the element is not hosted in a window, and in that
                // case Close is skipped.
                window?.Close();
            }
        }

        private void LogOutButton_OnClick(object sender, RoutedEventArgs e)
        {
           // The request is named by the enum member's name through ToString and carries an empty
           // payload.
           Web2.Pages.CYROREXPage.SendMessage(new Web2.Models.PostMessage(RevitToBlazorFunctions.RequestLogout.ToString(), string.Empty));
        }
    }
}
