/*
 * Hosts the copilot page in one non-modal WPF window that the Revit main window owns. OpenUI
 * creates the single static instance, sets its owner and registers it for dependency lookup. When
 * the grid loads, it switches the shared state to copilot mode and inserts the page. Closing the
 * window, by the user or through CloseUI, clears the static instance and runs the caller's
 * callback once.
 */
using EvraVio.CYROREX.Core;
using EvraVio.CYROREX.Core.DependencyInjection;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.UI.Web2.Pages;
using EvraVio.CYROREX.UI.Web2.Pages;
using EvraVio.CYROREX.Revit;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using EvraVio.CYROREX.Revit;
using Point = System.Drawing.Point;

namespace EvraVio.CYROREX.UI.CYROREXCopilotUI {
	/// <summary>
	/// Interaction logic for CopilotUIWindow.xaml
	/// </summary>
	public partial class CopilotUIWindow : Window {
		public static string AppVersion => CYROREXState.Instance.AppVersion;
		public static bool IsOpen => instance != null && instance.Visibility == Visibility.Visible;

		private static CopilotUIWindow instance;
		private Action closedCallback;
		private bool closing;
		private CopilotUIWindow() {
			InitializeComponent();
		}

		public static void OpenUI(nint revitWindowHandle, Action onUIClosed) {
			if (instance != null)
				return;

			instance = new CopilotUIWindow();
			instance.closedCallback = onUIClosed;
			var wih = new WindowInteropHelper(instance);
			wih.Owner = revitWindowHandle;

			// The lambda reads the static field when it is resolved, so it yields null after
			// CloseUI has cleared it.
			DependencyInjector.Instance.AddLazy<System.Windows.Window>((x) => {
				return instance;
			});

			instance.Show(); 
		}

		public static void CloseUI() {
			if (instance == null || !instance.IsVisible)
				return;

			// Clearing the field before Close makes the nested CloseUI call from Window_Closing
			// return at once.
			var window = instance;
			instance = null;
			if (!window.closing)
				window.Close();
		}

		private void Window_Closing( object sender, System.ComponentModel.CancelEventArgs e ) {
			closing = true;
			CloseUI();
			// Taking and nulling the callback before invoking it means it runs at most once.
			var callback = closedCallback;
			closedCallback = null;
			callback?.Invoke();
		}

		private void OverallGrid_OnLoaded( object sender, RoutedEventArgs e ) {
			// Any exception while building the page is swallowed, leaving the grid empty.
			try {
				var grid = sender as Grid;
				if ( grid == null ) return;
				CYROREXState.Instance.IsCopilotUI = true;
                CYROREXState.Instance.IsRibbonUI = false;

                // Passes an empty string where the ribbon window passes its task's item id.
                CYROREXPage cyrorexPage = new  CYROREXPage(
				  RevitState.CYROREXItemList,
				  new RevitBlazorRevitSide(),""
				);

				grid.Children.Add( cyrorexPage );
			}
			catch ( Exception ) {
				
			}
		}

		public static CopilotUIWindow GetWindow() {
		   return instance;
		}

		public static void CloseDialog() {
			try {
				if ( instance == null ) {
					return;
				}
				instance.closeDialog();
			}
			catch {

			}
		}

		private void closeDialog() {
			// The window's XAML holds no dialog host, so there is no open dialog to close.
		}
	}
}
