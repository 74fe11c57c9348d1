/*
 * Shows Revit TaskDialogs for plain messages, parameter input errors and exceptions, with the
 * automatic title prefix turned off. Every dialog is skipped while the static HaltInternalDialogs
 * flag is true.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace EvraVio.CYROREX.Core.UI
{
    public static class UIUtil
    {
        /// <summary>
        /// Shared by every caller in the process, so setting it silences all dialogs from this
        /// class until it is reset.
        /// </summary>
        public static bool HaltInternalDialogs { get; set; } = false;

        public static void ShowRevitDialogMessage(string title, string message)
        {
            if (HaltInternalDialogs) return;
            var d = new TaskDialog(title) { MainInstruction = message, TitleAutoPrefix = false };
            d.Show();
        }

        public static void ShowRevitDialogMessage(string title, string message, string details)
        {
            if (HaltInternalDialogs) return;
            var d = new TaskDialog(title) { MainInstruction = message, TitleAutoPrefix = false, ExpandedContent = details };
            d.Show();
        }

        /// <summary>
        /// Returns false whether or not the dialog is shown. For example, a Double parameter given
        /// "abc" reports "needs input of Double. Input value was abc of type System.String." A null
        /// oldParameter throws at GetType before any dialog appears.
        /// </summary>
        public static bool ShowRevitParameterError(Parameter newParam, object oldParameter)
        {
            var paramName = newParam.Definition.Name;
            var oldType = oldParameter.GetType();
            ShowRevitDialogMessage("Parameter Not Set", "The input value to the parameter was not valid.",
                $"Parameter {paramName} needs input of {newParam.StorageType}. Input value was {oldParameter} of type {oldType}.");

            return false;
        }

        public static void ShowRevitDialogExceptionError(System.Exception e)
        {
            if (HaltInternalDialogs) return;
            var td = new TaskDialog("Error!")
            {
                TitleAutoPrefix = false,
                MainContent = e.Message + System.Environment.NewLine + "Stack trace:" + System.Environment.NewLine + e.StackTrace
            };
            td.Show();
        }
    }
}
