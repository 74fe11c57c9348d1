/*
 * Two sort layouts with no labels: Rows is 0 and the default, and Columns is 1.
 */
namespace EvraVio.CYROREX.Model.Enums
{
    public enum SortStyle
    {
        Rows, Columns
    }
}
