/*
 * Four obstacle categories with explicit integers, so stored or compared numbers stay fixed.
 */
namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    public enum ObstacleKind
    {
        ModelGeometry = 0,
        ExistingAnnotation = 1,
        PlacedTag = 2,
        CropMargin = 3,
    }
}
