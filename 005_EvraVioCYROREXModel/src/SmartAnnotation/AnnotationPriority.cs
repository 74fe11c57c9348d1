/*
 * Annotation ranks with pinned integers, from Equipment = 0 to Symbol = 4.
 */
namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    public enum AnnotationPriority
    {
        Equipment = 0,
        FixedElevation = 1,
        LinearRun = 2,
        PointElement = 3,
        Symbol = 4,
    }
}
