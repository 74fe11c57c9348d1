/*
 * Pairs a Revit Dimension with the text boxes computed for each of its segments.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Revit.Commands.AnnotationCollision
{
    public class DimensionTextSizes
    {
        public DimensionTextSizes(Dimension dimension, List<DimensionSegmentText> segmentTexts)
        {
            Dimension = dimension;
            SegmentTexts = segmentTexts;
        }

        public Dimension Dimension { get; set; }
        public List<DimensionSegmentText> SegmentTexts { get; set; }
    }
}
