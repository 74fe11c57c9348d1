/*
 * Annotation kinds, numbered from 0 in declaration order.
 */
namespace EvraVio.CYROREX.Revit.Commands.SmartAnnotation
{
    internal enum OrderKind : int
    {
        Tag,
        SlopeTag,
        SpotElevation,
        Note
    }
}
