using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class JtPlaneExtensionMethods
    {
        /// <summary>
        /// Signed distance of p to plane.
        /// </summary>
        public static double SignedDistanceTo(
            this Plane plane,
            XYZ p)
        {
            XYZ v = p - plane.Origin;
            // Positive on the side the normal points to, given a unit normal.
            return plane.Normal.DotProduct(v);
        }

        /// <summary>
        /// Projection of p onto plane.
        /// </summary>
        public static XYZ ProjectOnto(
            this Plane plane,
            XYZ p)
        {
            double d = plane.SignedDistanceTo(p);
            return p - (d * plane.Normal);
        }

        /// <summary>
        /// Project a point from 3D space onto the 2D plane.
        /// </summary>
        public static UV ProjectInto(
          this Plane plane,
          XYZ p)
        {
            XYZ v = plane.ProjectOnto(p) - plane.Origin;
            // Coordinates along XVec and YVec: origin (0,0,5), normal Z and p (1,2,9) project to
            // (1,2,5), giving (1,2) when XVec is X and YVec is Y.
            return new UV(v.DotProduct(plane.XVec), v.DotProduct(plane.YVec));
        }
    }
}
