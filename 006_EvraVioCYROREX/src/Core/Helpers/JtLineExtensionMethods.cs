using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class JtLineExtensionMethods
    {
        public static bool Contains(this Line line, XYZ p, double tolerance = 1E-09)
        {
            XYZ p0 = line.GetEndPoint(0);
            XYZ p1 = line.GetEndPoint(1);
            double d = p0.DistanceTo(p1);
            // By the triangle inequality, the distances to the two ends sum to at least d. For
            // ends (0,0,0) and (2,0,0), p=(1,0,0) gives 0 and passes, while p=(1,1,0) gives about
            // -1.66 and fails.
            return ((d - (p0.DistanceTo(p) + p.DistanceTo(p1))) * d) > -tolerance;
        }
    }
}
