/*
 * Caches a mullion with its location curve and point, both read once at construction; the
 * mullion's Location must be a LocationPoint, or reading Point throws.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

public class MullionDimElement
{
    public Mullion Mullion { get; set; }
    public XYZ MullionPoint { get; set; }
    public Curve MullionCurve { get; set; }

    public MullionDimElement(Mullion mullion)
    {
        Mullion = mullion;
        MullionCurve = mullion.LocationCurve;
        MullionPoint = (mullion.Location as LocationPoint).Point;
    }
}
