/*
 * Six review issue categories, covering placement failures and flow, slope and elevation checks,
 * each with a fixed integer.
 */
namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    public enum ReviewIssueKind
    {
        BestEffortPlacement = 0,
        NotPlaced = 1,
        UndefinedFlow = 2,
        SlopeMismatch = 3,
        ElevationAnomaly = 4,
        FlatOrPonding = 5,
    }
}
