/*
 * Task actions with no labels or converter. Values follow declaration order from Create = 0 to
 * Transfer = 15.
 */
namespace EvraVio.CYROREX.Model.Enums
{
    public enum ItemAction
    {
        Create,
        Place,
        Tag,
        Dimension,
        Import,
        Bundle,
        SpotElevation,
        SpotCoordinate,
        SmartAnnotate,
        Undim,
        Archive,
        Delete,
        Duplicate,
        Evaluate,
        Filter,
        Transfer,
    }
}
