/*
 * Two-way layout direction, with Rows and Columns as aliases sharing Horizontal's and Vertical's
 * values.
 */
namespace EvraVio.CYROREX.Model.Settings.SheetSchema.Helper
{
    public enum Orientation
    {
        Horizontal,
        Vertical,
        Rows = Horizontal, Columns = Vertical
    }
}
