using Autodesk.Revit.DB;

using Xunit;

// The commands read the active document from the static RevitState, so test classes must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvraVio.CYROREX.Tests.Commands
{
    /// <summary>
    /// Elements for the spot, tag and dimension tests: a level with a floor plan, and boxes whose solids carry
    /// faces with references (the stand-in takes their geometry from the model).
    /// </summary>
    internal static class AnnotationTestModel
    {
        public const string Level = "{ \"id\": 311, \"class\": \"Level\", \"name\": \"Level 1\", \"elevation\": 0 }";
        public const string PlanType = "{ \"id\": 400, \"class\": \"ViewFamilyType\", \"name\": \"Floor Plan\", \"viewFamily\": \"FloorPlan\" }";
        public const string Plan = "{ \"id\": 500, \"class\": \"ViewPlan\", \"name\": \"Level 1\", \"level\": 311, \"type\": 400, \"scale\": 96 }";

        /// <summary>A box element from (x0,y0,z0) to (x1,y1,z1) whose solid has a top face SURFACE:1 and a bottom face SURFACE:2.</summary>
        public static string Box(long id, string cls, string category, double x0, double y0, double z0, double x1, double y1, double z1, string extra = "")
        {
            string f(double v) => v.ToString(System.Globalization.CultureInfo.InvariantCulture);
            double w = x1 - x0, d = y1 - y0;
            return "{ \"id\": " + id + ", \"class\": \"" + cls + "\", \"category\": \"" + category + "\", \"name\": \"Box " + id + "\", \"level\": 311," +
                   " \"boundingBox\": { \"min\": [" + f(x0) + "," + f(y0) + "," + f(z0) + "], \"max\": [" + f(x1) + "," + f(y1) + "," + f(z1) + "] }," +
                   " \"geometry\": [ { \"solid\": { \"faces\": [" +
                   " { \"origin\": [" + f(x0) + "," + f(y0) + "," + f(z1) + "], \"x\": [1,0,0], \"y\": [0,1,0], \"box\": [0,0," + f(w) + "," + f(d) + "], \"area\": " + f(w * d) + ", \"reference\": \"SURFACE:1\" }," +
                   " { \"origin\": [" + f(x0) + "," + f(y1) + "," + f(z0) + "], \"x\": [1,0,0], \"y\": [0,-1,0], \"box\": [0,0," + f(w) + "," + f(d) + "], \"area\": " + f(w * d) + ", \"reference\": \"SURFACE:2\" }" +
                   " ] } } ]" + extra + " }";
        }

        public static int Count<T>(this Document doc, View view) where T : Element =>
            new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().Count(e => e.OwnerViewId == view.Id);
    }
}
