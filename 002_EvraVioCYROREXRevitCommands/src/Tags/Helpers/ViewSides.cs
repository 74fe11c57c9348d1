/*
 * Two sides of a view: left and right.
 */
namespace EvraVio.CYROREX.Revit.Commands.Tags.Helpers
{
    public enum ViewSides
    {
        Left,
        Right
    }
}
