/*
 * Records the graphics state of a view before the collision pass changed it, so that
 * AnnotationCollisionHelpers.ReturnToOriginalGraphics can restore it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.AnnotationCollision
{
    public class CollisionGraphicsOverride
    {
        public CollisionGraphicsOverride(OverrideGraphicSettings existingWallOverride, List<ElementId> elementsHiddenFromView, 
            int existingAnnotationCropValue, double topAnnotation, double rightAnnotation, double bottomAnnotation, double leftAnnotation)
        {
            PreviousWallOverrideGraphicSettings = existingWallOverride;
            ElementsHiddenFromView = elementsHiddenFromView;
            WasAnnotationCropTurnedOn = existingAnnotationCropValue;
            TopAnnotationCrop = topAnnotation;
            RightAnnotationCrop = rightAnnotation;
            BottomAnnotationCrop = bottomAnnotation;
            LeftAnnotationCrop = leftAnnotation;
        }
        public List<ElementId> ElementsHiddenFromView { get; set; } 
        public OverrideGraphicSettings PreviousWallOverrideGraphicSettings { get; set; } 
         
        /// <summary>
        /// Read as a flag: ReturnToOriginalGraphics restores the offsets only when this equals 1.
        /// </summary>
        public int WasAnnotationCropTurnedOn;
        public double TopAnnotationCrop;
        public double RightAnnotationCrop;
        public double BottomAnnotationCrop;
        public double LeftAnnotationCrop;
        /// <summary>
        /// Not set by the constructor. It must be assigned separately, together with
        /// OriginalCropBox.
        /// </summary>
        public bool WasCropBoxTurnedOn { get; set; } = false;
        public BoundingBoxXYZ OriginalCropBox { get; set; } 
    }
}
