/*
 * Extension that returns the centre of a face's UV bounding box as Max minus half the span; for
 * example, Min (0,0) and Max (4,2) give (2,1).
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class FaceUtil
    {
        private static readonly Options opsWithRefs = new Options() { ComputeReferences = true };

        public static UV GetFaceCenter(this Face f)
        {
            UV bboxMax = f.GetBoundingBox().Max;
            UV bboxMin = f.GetBoundingBox().Min;
            UV diff = (bboxMax - bboxMin) / 2;
            return bboxMax - diff;
        }
    }
}
