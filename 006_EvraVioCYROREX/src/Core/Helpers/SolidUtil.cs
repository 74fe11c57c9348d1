/*
 * Combines Revit solids by Boolean union and finds which face of a solid lies under a given point.
 * SolidByUnion unites the first solid with the union of the rest, so n solids take n-1 union
 * calls. GetFaceFromSolid projects the point onto each face in turn.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class SolidUtil
    {
        /// <summary>
        /// Recursively unites the solids in the list into a single solid
        /// </summary>
        public static Solid SolidByUnion(List<Solid> solids)
        {
            // With three or more solids, each call drops the first one and recurses until two
            // remain, so [A,B,C] becomes A ∪ (B ∪ C).
            if (solids.Count > 2)
            {
                // Remove first from list
                var remainingSolids = solids.GetRange(1, solids.Count - 1).ToList();

                return BooleanOperationsUtils.ExecuteBooleanOperation(solids[0], SolidByUnion(remainingSolids), BooleanOperationsType.Union);
            }

            // Exactly two solids are united directly, and a single solid is returned unchanged.
            return solids.Count != 1
                ? BooleanOperationsUtils.ExecuteBooleanOperation(solids[0], solids[1], BooleanOperationsType.Union)
                : solids.First();
        }

        public static Face GetFaceFromSolid(Solid s, XYZ pickedPt)
        {
            Face faceRef = null;

            foreach (Face f in s.Faces)
            {
                try
                {
                    var intersectionPoint = f.Project(pickedPt)?.XYZPoint;
                    // A face counts only when the projection lands within 1e-7 of the point. The
                    // first such face wins, and null is returned if none matches.
                    if (intersectionPoint != null && intersectionPoint.DistanceTo(pickedPt) < 0.0000001)
                    {
                        faceRef = f;
                        break;
                    }
                }
                catch (System.NullReferenceException)
                {
                    // This may not always work...
                }
            }

            return faceRef;
        }
    }
}
