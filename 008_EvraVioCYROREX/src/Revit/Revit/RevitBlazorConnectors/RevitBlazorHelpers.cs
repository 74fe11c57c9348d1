using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using EvraVio.CYROREX.Core.State;

namespace EvraVio.CYROREX.Revit.Revit.RevitBlazorConnectors
{
    /// <summary>
    /// Helpers for the panel's buttons that act on Revit itself rather than on the model.
    /// </summary>
    public static class RevitBlazorHelpers
    {
        private const uint WM_KEYDOWN = 0x0100;
        private const uint WM_KEYUP = 0x0101;
        private const int VK_RETURN = 0x0D;
        private const int VK_ESCAPE = 0x1B;

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Ends the element pick that PickElements started (Selection.PickObjects, waiting in Revit):
        /// "Finish" (or "true") presses Enter in Revit's window, so the pick returns what was picked;
        /// anything else presses Escape, so the pick is cancelled and the panel is told so.
        /// Returns whether a key was sent; without a Revit window (or off Windows) nothing is sent.
        /// </summary>
        public static bool FinishOrCancelSelection(string value)
        {
            var finish = string.Equals(value?.Trim(), "Finish", StringComparison.OrdinalIgnoreCase)
                         || string.Equals(value?.Trim(), bool.TrueString, StringComparison.OrdinalIgnoreCase);
            var key = new IntPtr(finish ? VK_RETURN : VK_ESCAPE);

            try
            {
                var revitWindow = RevitState.UiApplication?.MainWindowHandle ?? IntPtr.Zero;
                if (revitWindow == IntPtr.Zero)
                    revitWindow = Process.GetCurrentProcess().MainWindowHandle;
                if (revitWindow == IntPtr.Zero)
                    return false;

                SetForegroundWindow(revitWindow);
                return PostMessage(revitWindow, WM_KEYDOWN, key, IntPtr.Zero)
                       && PostMessage(revitWindow, WM_KEYUP, key, IntPtr.Zero);
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return false;
            }
        }
    }
}
