using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Core.Helpers
{
    //http://thebuildingcoder.typepad.com/blog/2015/11/an-alternative-visibility-algorithm.html
    public static class JtEdgeArrayExtensionMethods
    {
        /// <summary>
        /// Tessellate the given edge array into a 
        /// polygon without a repetition of the 
        /// start vertex at the end of the polygon.
        /// </summary>
        public static List<XYZ> GetPolygon(
            this EdgeArray ea)
        {
            List<XYZ> polygon
              = new List<XYZ>(ea.Size);

            foreach (Edge e in ea)
            {
                IList<XYZ> tessellatedEdge = e.Tessellate();
                int n = polygon.Count;

                // Each tessellated edge starts at the previous edge's end point, so that shared
                // point is kept only once.
                if (0 < n)
                {
                    // Remove repetition of 
                    // same start and end point.

                    polygon.RemoveAt(n - 1);
                }
                polygon.AddRange(tessellatedEdge);
            }

            // Remove loop closing duplicated 
            // start/end vertex point.

            int last = polygon.Count;
            // Expects at least one edge; with none, RemoveAt(-1) throws.
            polygon.RemoveAt(last - 1);

            return polygon;
        }
    }
}
