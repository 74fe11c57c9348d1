/*
 * Log entry for application-level actions, adding an AppAction to CYROREXLog.
 */
namespace EvraVio.CYROREX.Model.Logger
{
    public class AppLog : CYROREXLog
    {
        public AppAction AppAction { get; set; }
    }

}
