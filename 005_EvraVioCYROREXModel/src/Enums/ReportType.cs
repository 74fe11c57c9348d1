/*
 * Outcome kinds for a report: Success is 0, Notification is 1 and Fail is 2.
 */
namespace EvraVio.CYROREX.Model.Enums
{
    public enum ReportType
    {
        Success,
        Notification,
        Fail 
    }
}
