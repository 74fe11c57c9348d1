/*
 * Static helpers for an annotation collision pass. Two helpers clear stored images from the
 * directory in CYROREXState.AnnotationCollisionDirectory. One snaps a direction to the nearest of
 * eight horizontal directions, and another picks a view's bottom and left crop-box edges.
 * ReturnToOriginalGraphics undoes the view changes recorded in an AnnotationCollision's
 * CollisionGraphicsOverride, using a series of separately committed transactions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Model;

namespace EvraVio.CYROREX.Revit.Commands.AnnotationCollision
{
    public class AnnotationCollisionHelpers
    {
        /// <summary>
        /// Removes the directory and everything under it. Any exception is swallowed, so the
        /// directory may still exist afterwards.
        /// </summary>
        public static void EnsureAnnotationCollisionDirectoryIsDeleted()
        {
            try
            {
                if (!Directory.Exists(CYROREXState.AnnotationCollisionDirectory))
                    return;
                Directory.Delete(CYROREXState.AnnotationCollisionDirectory, true);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        /// <summary>
        /// Compares the given direction with eight horizontal directions spaced 45 degrees apart,
        /// starting at +Y and going clockwise. Diagonals are returned unnormalized, with length √2.
        /// For example, (0.9, 0.1, 0) is about 6.3° from BasisX and 38.7° from (1,1,0), so BasisX
        /// is returned. On a tie, the earlier entry in the list wins.
        /// </summary>
        public static XYZ FindClosestNormalDirection(XYZ facingDirection)
            {
                List<(double, XYZ)> listOfAngles = new List<(double, XYZ)>()
                {
                    (XYZ.BasisY.AngleTo(facingDirection), XYZ.BasisY),
                    (new XYZ(1,1,0).AngleTo(facingDirection), new XYZ(1,1,0)),
                    (XYZ.BasisX.AngleTo(facingDirection), XYZ.BasisX),
                    (new XYZ(1,-1,0).AngleTo(facingDirection), new XYZ(1,-1,0)),
                    (XYZ.BasisY.Negate().AngleTo(facingDirection), XYZ.BasisY.Negate()),
                    (new XYZ(-1,-1,0).AngleTo(facingDirection), new XYZ(-1,-1,0)),
                    (XYZ.BasisX.Negate().AngleTo(facingDirection), XYZ.BasisX.Negate()),
                    (new XYZ(-1,1,0).AngleTo(facingDirection), new XYZ(-1,1,0)),
                };

                var minValue = listOfAngles.Select(x => x.Item1).Min();

                // Exact equality always finds a match here, because minValue was taken from this
                // same list.
                return listOfAngles.FirstOrDefault(x => x.Item1.Equals(minValue)).Item2;
            }

        /// <summary>
        /// Only the first curve loop of the crop shape is examined. If there is no loop, or no edge
        /// of either orientation, the method returns (null, null).
        /// </summary>
        public static (Curve, Curve) GetViewBottomAndLeftCropBoxCurve(View view)
        {
            var viewCropRegionMngr = view.GetCropRegionShapeManager();
            if (viewCropRegionMngr.GetCropShape().FirstOrDefault() is not  { } cropRegionCurves)
                return (null, null);

            var upCropBoxCurves = new List<Curve>();
            var rightCropBoxCurves = new List<Curve>();
            foreach (var curve in cropRegionCurves)
            {
                // Edges along the view's up direction are the vertical ones and go into
                // rightCropBoxCurves. Edges along the right direction are horizontal and go into
                // upCropBoxCurves.
                if(curve.Direction().IsParallel(view.UpDirection))
                    rightCropBoxCurves.Add(curve);
                else if(curve.Direction().IsParallel(view.RightDirection))
                    upCropBoxCurves.Add(curve);
            }

            if (!upCropBoxCurves.Any() || !rightCropBoxCurves.Any()) 
                return (null, null);

            // The horizontal edge whose start point has the lowest Z is taken as the bottom. Where
            // all the edges share a Z, the first one in loop order is taken.
            var minZValue = upCropBoxCurves.Select(x => x.GetEndPoint(0).Z).Min();
            // Reversing the bottom edge swaps its ends. The left edge is then the vertical edge
            // nearest to this new start point.
            Curve bottomCurve = upCropBoxCurves.FirstOrDefault(x => x.GetEndPoint(0).Z.Equals(minZValue)).CreateReversed();
            var distanceFromStartPointToCurve = rightCropBoxCurves.Select(x => x.Distance(bottomCurve.GetEndPoint(0))).ToList();

            Curve leftCurve = rightCropBoxCurves.FirstOrDefault(x => x.Distance(bottomCurve.GetEndPoint(0)).Equals(distanceFromStartPointToCurve.Min()));
            return (bottomCurve, leftCurve);
        }

        /// <summary>
        /// Restores, in order: hidden elements, wall category overrides, annotation crop, and
        /// finally the crop box. One Transaction object is started and committed several times. If
        /// an exception occurs, only the transaction still open is rolled back, and the earlier
        /// commits remain.
        /// </summary>
        public static void ReturnToOriginalGraphics(View view, AnnotationCollision annotationCollision)
        {
            using var transaction = TransactionUtilities.SetFailureHandling(new Transaction(view.Document));
            try
            {
                var collisionOverrideGraphic = annotationCollision.CollisionOverrideGraphics;
                if (collisionOverrideGraphic.ElementsHiddenFromView.Any())
                {
                    transaction.Start("UnHide elements");
                    view.UnhideElements(collisionOverrideGraphic.ElementsHiddenFromView);
                    transaction.Commit();
                }

                transaction.Start("ComeBack To Wall graphics");
                // When a view template is assigned, the wall overrides are written to the template
                // element instead of the view.
                if (view.ViewTemplateId == ElementId.InvalidElementId)
                    view.SetCategoryOverrides(new ElementId(BuiltInCategory.OST_Walls), collisionOverrideGraphic.PreviousWallOverrideGraphicSettings);
                else (view.Document.GetElement(view.ViewTemplateId) as View).SetCategoryOverrides(new ElementId(BuiltInCategory.OST_Walls), collisionOverrideGraphic.PreviousWallOverrideGraphicSettings);
                transaction.Commit();

                var viewCropRegionMngr = view.GetCropRegionShapeManager();
                // A stored value of 1 restores the four annotation crop offsets; nothing happens
                // if the view can no longer have an annotation crop. Any other value switches
                // annotation crop off through the parameter, if that parameter is writable.
                if (collisionOverrideGraphic.WasAnnotationCropTurnedOn.Equals(1))
                {
                    if (viewCropRegionMngr.CanHaveAnnotationCrop)
                    {
                        transaction.Start("ComeBack To annotationCrop");
                        viewCropRegionMngr.BottomAnnotationCropOffset = collisionOverrideGraphic.BottomAnnotationCrop;
                        viewCropRegionMngr.TopAnnotationCropOffset = collisionOverrideGraphic.TopAnnotationCrop;
                        viewCropRegionMngr.LeftAnnotationCropOffset = collisionOverrideGraphic.LeftAnnotationCrop;
                        viewCropRegionMngr.RightAnnotationCropOffset = collisionOverrideGraphic.RightAnnotationCrop;
                        transaction.Commit();
                    }
                }
                else if (view.get_Parameter(BuiltInParameter.VIEW_ANNOTATION_CROP_ACTIVE) is { } param && !param.IsReadOnly)
                {
                    transaction.Start("ComeBack To annotationCrop Off");
                    param.Set(0);
                    transaction.Commit();
                }

                // The crop box is only touched when the flag says it was turned on. Otherwise the
                // method ends here.
                if (!collisionOverrideGraphic.WasCropBoxTurnedOn) 
                    return;
                
                transaction.Start("Restore CropBox");
                if (collisionOverrideGraphic.OriginalCropBox is not null) 
                    view.CropBox = collisionOverrideGraphic.OriginalCropBox; 
                // After any stored box is put back, the crop is deactivated and hidden.
                view.CropBoxActive = false;
                view.CropBoxVisible = false;
                transaction.Commit();

            }
            catch (Exception)
            {
                // Rollback is only attempted when a transaction is open at the time of the
                // failure.
                if (!transaction.HasStarted()) 
                    return;
                transaction.RollBack();
            }
        }

        /// <summary>
        /// Deletes only the files at the top level, not subdirectories. Attributes are reset to
        /// Normal first, so read-only files can be removed. The first failure silently stops the
        /// loop.
        /// </summary>
        public static void DeleteStoredAnnotationCollisionImages()
        {
            try
            {
                foreach (string annotation in Directory.GetFiles(CYROREXState.AnnotationCollisionDirectory))
                {
                    File.SetAttributes(annotation, FileAttributes.Normal);
                    File.Delete(annotation);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

    }
}
