/*
 * Extension methods that return unit tangent directions and the parameter midpoint of Revit
 * curves, with normalized parameters where 0 is the start and 1 the end.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers.Extensions
{
    public static class CurveExtensions
    {
        public static XYZ Direction(this Curve c, out XYZ endDirection)
        {
            var startDir = c.Direction();
            // The end tangent is taken at normalized parameter 1. For a line it matches the start
            // direction, but for an arc it differs.
            endDirection = c.ComputeDerivatives(1, true).BasisX.Normalize();
            return startDir;
        }

        public static XYZ Direction(this Curve c)
        {
            return c.ComputeDerivatives(0, true).BasisX.Normalize();
        }

        public static XYZ Direction(this Line l)
        {
            return l.ComputeDerivatives(0, true).BasisX.Normalize();
        }

        public static XYZ Midpoint(this Curve c)
        {
            return c.Evaluate(0.5, true);
        }
    }
}
