using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    /// <summary>
    /// Point and direction arithmetic on XYZ.
    /// </summary>
    public static class XYZMath
    {
        /// <summary>
        /// Halfway between the two points, e.g. (0,0,0) and (4,2,0) give (2,1,0).
        /// </summary>
        public static XYZ FindMidPoint(XYZ first, XYZ second)
        {
            return (first + second) / 2;
        }

        /// <summary>
        /// Unit vector from first toward second.
        /// </summary>
        public static XYZ FindDirection(XYZ first, XYZ second)
        {
            return (second - first).Normalize();
        }

        public static double FindDistance(this XYZ first, XYZ second)
        {
            return first.DistanceTo(second);
        }

        /// <summary>
        /// The up direction of a view looking along viewDirection: the model Z axis made square to
        /// it, or the Y axis when the view looks straight up or down.
        /// </summary>
        public static XYZ FindUpDirection(this XYZ viewDirection)
        {
            var dir = viewDirection.Normalize();
            var up = XYZ.BasisZ - dir * XYZ.BasisZ.DotProduct(dir);
            return up.IsZeroLength() ? XYZ.BasisY : up.Normalize();
        }

        /// <summary>
        /// The right direction of a view looking along viewDirection, so that right, up and
        /// viewDirection form a right-handed basis (right × up = viewDirection).
        /// </summary>
        public static XYZ FindRightDirection(this XYZ viewDirection)
        {
            var dir = viewDirection.Normalize();
            return dir.FindUpDirection().CrossProduct(dir).Normalize();
        }
    }
}
