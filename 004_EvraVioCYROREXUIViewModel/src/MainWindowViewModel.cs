/*
 * Holds one shared main-window view model, exposed through a static property; closing and
 * construction do nothing.
 */
using System;
using System.Text.Json;

namespace EvraVio.CYROREX.UI.ViewModel {
    public class MainWindowViewModel : BaseViewModel {
        /// <summary>
        /// Created when the type initializes, so every read of Instance returns this same object.
        /// </summary>
        private static MainWindowViewModel instance = new MainWindowViewModel();
        private static String version;

        public static MainWindowViewModel Instance {
            get {
                return instance;
            }
        }
        public void OnClose() {

        }
        public MainWindowViewModel() {


  
        }
    }
}
