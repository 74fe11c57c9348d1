/*
 * Holds one dimension segment's text position and an axis-aligned box around its text. The box is
 * built from the view's right and up directions. Text along the view's right direction is boxed
 * horizontally, and other dimension directions get the box turned a quarter, with width along up.
 */
using EvraVio.CYROREX.Core.Helpers.Extensions;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Helpers;

namespace EvraVio.CYROREX.Revit.Commands.AnnotationCollision
{
    public class DimensionSegmentText
    {
        public DimensionSegmentText(XYZ viewRightDirection, XYZ viewUpDirection, XYZ dimensionDirection, XYZ textPosition, XYZ origin, double heightOfText, double widthOfText)
        {
            TextPosition = textPosition;
            // Z is flattened to 0 unless the view's up direction is along Z.
            Origin = viewUpDirection.IsParallel(XYZ.BasisZ) ? origin : new XYZ(origin.X, origin.Y, 0);
            HeightOfText = heightOfText;
            WidthOfText = widthOfText;
            // The height is padded by 0.5 in Revit internal units before the box is built. The
            // tuple comes back as (max, min).
            var (item1, item2) = FindDimensionTextCorners(viewRightDirection, viewUpDirection, dimensionDirection, textPosition, heightOfText + 0.5, widthOfText);
            BoundingBoxMax = item1;
            BoundingBoxMin = item2;
        }

        public XYZ TextPosition { get; set; }
        public XYZ Origin { get; set; }
        public XYZ BoundingBoxMax { get; set; }
        public XYZ BoundingBoxMin { get; set; }
        public double HeightOfText { get; set; }
        public double WidthOfText { get; set; }
        public (XYZ, XYZ) FindDimensionTextCorners(XYZ viewRightDirection, XYZ viewUpDirection, XYZ dimensionDirection, XYZ textPosition, double heightOfText, double widthOfText)
        {
            // In views whose up direction is not along Z, the box extends the full width to each
            // side of the text position. Views with up along Z use half the width. For example, in
            // a Z-up view with right along X, text at the origin, width 2 and padded height 1.5
            // gives a max of (1,0,1.5) and a min of (-1,0,0).
            if (!viewUpDirection.IsParallel(XYZ.BasisZ))
            {
                if (dimensionDirection.IsParallel(viewRightDirection))
                {
                    var lowerRight = XYZUtil.MovePointByVectorAndDistance(textPosition, viewRightDirection.Negate(), widthOfText);
                    return (XYZUtil.MovePointByVectorAndDistance(XYZUtil.MovePointByVectorAndDistance(textPosition, viewRightDirection, widthOfText), viewUpDirection, heightOfText), lowerRight);
                }
                else
                {
                    // For non-horizontal text, the min corner goes back one width along up and one
                    // height against right. The max corner goes one width along up.
                    var lowerRight = XYZUtil.MovePointByVectorAndDistance(XYZUtil.MovePointByVectorAndDistance(textPosition, viewUpDirection.Negate(), widthOfText), viewRightDirection.Negate(), heightOfText);
                    return (XYZUtil.MovePointByVectorAndDistance(textPosition, viewUpDirection, widthOfText), lowerRight);
                }
            }
            else
            {
                if (dimensionDirection.IsParallel(viewRightDirection))
                {
                    var lowerRight = XYZUtil.MovePointByVectorAndDistance(textPosition, viewRightDirection.Negate(), widthOfText / 2);
                    return (XYZUtil.MovePointByVectorAndDistance(XYZUtil.MovePointByVectorAndDistance(textPosition, viewRightDirection, widthOfText / 2), viewUpDirection, heightOfText), lowerRight);
                }
                else
                {
                    var lowerRight = XYZUtil.MovePointByVectorAndDistance(XYZUtil.MovePointByVectorAndDistance(textPosition, viewUpDirection.Negate(), widthOfText / 2), viewRightDirection.Negate(), heightOfText);
                    return (XYZUtil.MovePointByVectorAndDistance(textPosition, viewUpDirection, widthOfText / 2), lowerRight);
                }
            }
        }
    }
}
