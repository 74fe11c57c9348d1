/*
 * Hosts the page for one ribbon task in a single non-modal WPF window that the Revit main window
 * owns. OpenUI creates the static instance, attaches the task view model as DataContext and
 * registers the window for dependency lookup. When the grid loads, it switches the shared state to
 * ribbon mode and opens the page on that task's item id.
 */
using EvraVio.CYROREX.Core;
using EvraVio.CYROREX.Core.DependencyInjection;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.UI.ViewModel;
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

namespace EvraVio.CYROREX.UI.RibbonTaskButtons {
	/// <summary>
	/// Interaction logic for RibbonButtonSelectionWindow.xaml
	/// </summary>
	public partial class RibbonButtonSelectionWindow : Window {
		public static string AppVersion => CYROREXState.Instance.AppVersion;
		public static bool IsOpen => instance != null && instance.Visibility == Visibility.Visible;

		private static RibbonButtonSelectionWindow instance;
		private RibbonButtonSelectionWindow() {
			InitializeComponent();
		}

		public static void OpenUI( nint revitWindowHandle, Action onUIClosed, CYROREXTaskViewModel cyrorexTaskViewModel ) {
			if ( instance != null )
				return;

			instance = new RibbonButtonSelectionWindow();

			var wih = new WindowInteropHelper( instance );
			wih.Owner = revitWindowHandle;
			instance.DataContext = cyrorexTaskViewModel;

			// Resolves to whatever the static field holds at lookup time, which is null once
			// CloseUI has run.
			DependencyInjector.Instance.AddLazy<System.Windows.Window>( ( x ) => {
				if ( instance != null ) {
					return instance;
				}
				return null;
			} );

			instance.Show();
		}

		/// <summary>
		/// Only forgets the instance, which lets a later OpenUI create a new window, and does not
		/// call Close itself.
		/// </summary>
		public static void CloseUI() {
			if ( instance == null || !instance.IsVisible )
				return;

			instance = null;
		}

		private void Window_Closing( object sender, System.ComponentModel.CancelEventArgs e ) {
			CloseUI();
		}

		private void OverallGrid_OnLoaded( object sender, RoutedEventArgs e ) {
			// Exceptions while building the page are swallowed, leaving the grid empty.
			try {
				var grid = sender as Grid;
				if ( grid == null ) return;
                // Expects the view model set on the window in OpenUI, and if the grid's
                // DataContext is anything else, no page is added.
                var cyrorexTaskViewModel = grid.DataContext as CYROREXTaskViewModel;
				if ( cyrorexTaskViewModel == null ) return;
				CYROREXState.Instance.IsCopilotUI = false;
                CYROREXState.Instance.IsRibbonUI = true;

				CYROREXPage cyrorexPage = new  CYROREXPage(
				  RevitState.CYROREXItemList,
				  new RevitBlazorRevitSide(),
				  cyrorexTaskViewModel.Task.CYROREXItemId.ToString()
				);

				grid.Children.Add( cyrorexPage );
			}
			catch ( Exception ) {
				
			}
		}

		public static RibbonButtonSelectionWindow GetWindow() {
		   return instance;
		}
	}
}
