/*
 * Seven event states; Unknown is numbered zero, so it is the default value.
 */
namespace EvraVio.CYROREX.Analytics
{
    public enum AnalyticsEventStatus
    {
        Unknown,
        Started,
        Succeeded,
        SucceededWithWarnings,
        SucceededWithErrors,
        Cancelled,
        Failed
    }
}
