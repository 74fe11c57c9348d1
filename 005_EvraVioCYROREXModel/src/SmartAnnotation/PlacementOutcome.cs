/*
 * Three placement results (placed, best-effort placed, skipped) with fixed integer values.
 */
namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    public enum PlacementOutcome
    {
        Placed = 0,
        PlacedBestEffort = 1,
        Skipped = 2,
    }
}
