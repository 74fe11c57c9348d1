/*
 * Builds a raster image of a Revit view in which black means occupied, then uses it to find free
 * positions for tags and dimension text. ExportImageAnnotationCollision works inside one
 * transaction group. It can fit a hidden crop box around the view's elements, give walls a black
 * solid cut fill, hide floors, grids and some other elements, and tighten the annotation crop. It
 * then exports the view as a JPEG, loads it into a Bitmap and paints existing spatial element tags
 * and dimension texts black. The returned AnnotationCollision holds the bitmap, the scale and two
 * crop edges, which every model-to-pixel conversion uses. IsTagPointFree and AreDimensionTextsFree
 * step a box across the bitmap, keep a position, and paint that box black, so each placement
 * affects the ones after it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Revit.Commands.Tags.Helpers;
using Bitmap = System.Drawing.Bitmap;
using Color = System.Drawing.Color;
using Transaction = Autodesk.Revit.DB.Transaction;

namespace EvraVio.CYROREX.Revit.Commands.AnnotationCollision;

/// <summary>
/// Holds the state that later placement calls share: the raster, the pixels-per-foot scale, and the
/// bottom and left crop edges that serve as the origin for pixel conversions. The placement methods
/// paint into ExportedImage, so the order in which callers place annotations changes the results.
/// </summary>
public class AnnotationCollision
{
    /**
     * 2D representation of the view
     * black <=> filled
     */
    public Bitmap ExportedImage { get; set; }
    /// <summary>
    /// When ExportImageAnnotationCollision builds the object, this is always 250. The plan branch
    /// of PixelPointToRevitPoint divides by the literal 250.0 instead of reading this value.
    /// </summary>
    public int Magnification { get; set; } //pixels per foot
    /// <summary>
    /// Carries the values from before ChangeViewGraphicsSettings made its changes: the wall
    /// overrides, the hidden ids and the annotation-crop state. When this method switched the crop
    /// box on, it also carries that flag and the original crop box. It is null when overrides are
    /// not allowed or no solid fill pattern exists.
    /// </summary>
    public CollisionGraphicsOverride CollisionOverrideGraphics { get; set; }
    public Curve CropBoxBottomCurve { get; set; } //CropBox bottom line curve
    public Curve CropBoxLeftCurve { get; set; } //CropBox left line curve
    public string ErrorMessage { get; set; }

    /// <summary>
    /// Constructor for new AnnotationCollision.
    /// </summary>
    /// <param name="exportedImage">The exported image of the view.</param>
    /// <param name="magnification">The magnification or scale factor.</param>
    /// <param name="collisionOverrideGraphics">Override graphics settings.</param>
    /// <param name="bottomCurve">The bottom curve of the view crop box.</param>
    /// <param name="leftCurve">The left curve of the view crop box.</param>
    public AnnotationCollision(Bitmap exportedImage, int magnification, CollisionGraphicsOverride collisionOverrideGraphics, Curve bottomCurve, Curve leftCurve)
    {
        // The bitmap is stored as given, and the placement methods paint directly into it.
        ExportedImage = exportedImage;
        Magnification = magnification;
        CollisionOverrideGraphics = collisionOverrideGraphics;
        CropBoxBottomCurve = bottomCurve;
        CropBoxLeftCurve = leftCurve;
    }

    /// <summary>
    /// Exports an image of the specified view and detects annotation collisions.
    /// </summary>
    /// <param name="view">The view for which to export the image.</param>
    /// <param name="errorMessage">Error message to be set if the export fails.</param>
    /// <returns>An AnnotationCollision object or null if an error occurs.</returns>
    public static AnnotationCollision ExportImageAnnotationCollision(View view, out string errorMessage)
    {
        // The crop box state is read before anything changes, so later steps can tell whether this
        // method activated the crop box.
        var isCropBoxActive = view.CropBoxActive;
        BoundingBoxXYZ? originalCropBox = null;
        errorMessage = "";
        // The group ties every edit for the export together. Any failure path rolls the whole
        // group back, and success assimilates it into one undo step.
        using (var transactionGroup = new TransactionGroup(view.Document))
        {
            transactionGroup.Start("collision Execute");
            // One Transaction object is reused for each step here and in
            // ChangeViewGraphicsSettings. Each Start is closed by Commit or RollBack before the
            // next Start.
            using (var t = TransactionUtilities.SetFailureHandling(new Transaction(view.Document)))
            {
                try
                {
                    // 250 pixels per foot. It sets the export size and is stored in the result.
                    // Example: a view outline 2 units wide requests a 500-pixel-wide image.
                    var maginification = 250;
                    if (!isCropBoxActive)
                    {
                        // A view whose up direction is model Z, such as an elevation or a section,
                        // is refused when its crop box is off. Other views go on to get a crop box
                        // fitted to their elements.
                        if (view.UpDirection.IsParallel(XYZ.BasisZ))
                        {
                            errorMessage = "CropBox needs to be active for elevations and sections. Please activate the CropBox and try again.";
                            transactionGroup.RollBack();
                            return null;
                        }

                        // The original box is kept here and later attached to the override object,
                        // so the caller gets it back.
                        originalCropBox = view.CropBox;
                        t.Start("Enable CropBox from elements");
                        // Every non-type element visible in the view contributes its view-specific
                        // bounding box to the fitted crop.
                        var elements = new FilteredElementCollector(view.Document, view.Id).WhereElementIsNotElementType().ToElements().ToList();
                        // Box corners are moved into the crop box's own coordinate system, because
                        // the Min and Max of the new crop box are set in that system.
                        var inverseTransform = view.CropBox.Transform.Inverse;
                        double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
                        double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;
                        bool hasBoundingBox = false;
                        foreach (var element in elements)
                        {
                            var bbox = element.get_BoundingBox(view);
                            if (bbox != null)
                            {
                                hasBoundingBox = true;
                                var min = bbox.Min;
                                var max = bbox.Max;
                                // The three low bits of i choose min or max on each axis, which
                                // lists all 8 corners. Example: i = 5 (binary 101) gives (max.X,
                                // min.Y, max.Z).
                                for (int i = 0; i < 8; i++)
                                {
                                    var p = new XYZ((i & 1) == 0 ? min.X : max.X,
                                        (i & 2) == 0 ? min.Y : max.Y,
                                        (i & 4) == 0 ? min.Z : max.Z);
                                    var transformedPoint = inverseTransform.OfPoint(p);
                                    if (transformedPoint.X < minX)
                                    {
                                        minX = transformedPoint.X;
                                    }

                                    if (transformedPoint.Y < minY)
                                    {
                                        minY = transformedPoint.Y;
                                    }
                                    if (transformedPoint.Z < minZ)
                                    {
                                        minZ = transformedPoint.Z;
                                    }
                                    if (transformedPoint.X > maxX)
                                    {
                                        maxX = transformedPoint.X;
                                    }
                                    if (transformedPoint.Y > maxY)
                                    {
                                        maxY = transformedPoint.Y;
                                    }
                                    if (transformedPoint.Z > maxZ)
                                    {
                                        maxZ = transformedPoint.Z;
                                    }
                                }
                            }
                        }

                        // No element had a bounding box, so no crop can be derived. The open
                        // transaction and the group are both rolled back, and null is returned
                        // with errorMessage still empty.
                        if (!hasBoundingBox)
                        {
                            t.RollBack();
                            transactionGroup.RollBack();
                            return null;
                        }

                        // Each side is padded by 2% of its extent, with a minimum of 0.1. Example:
                        // an X extent of 50 gives 1.0 of padding, while an extent of 3 gives 0.06,
                        // which is raised to 0.1.
                        var paddingX = (maxX - minX) * 0.02;
                        var paddingY = (maxY - minY) * 0.02;
                        var paddingZ = (maxZ - minZ) * 0.02;
                        if (paddingX < 0.1)
                        {
                            paddingX = 0.1;
                        }
                        if (paddingY < 0.1)
                        {
                            paddingY = 0.1;
                        }
                        if (paddingZ < 0.1)
                        {
                            paddingZ = 0.1;
                        }

                        var cropBox = view.CropBox;
                        cropBox.Min = new XYZ(minX - paddingX, minY - paddingY, minZ - paddingZ);
                        cropBox.Max = new XYZ(maxX + paddingX, maxY + paddingY, maxZ + paddingZ);
                        // The edited box is assigned back to the view to apply it. The crop box is
                        // then made active but invisible, so its frame does not appear in the
                        // export.
                        view.CropBox = cropBox;
                        view.CropBoxActive = true;
                        view.CropBoxVisible = false;
                        t.Commit();
                    }

                    // This call runs its own Start and Commit pairs on t. A null result means the
                    // graphics step was rolled back and left nothing behind.
                    var viewGraphicSettings = ChangeViewGraphicsSettings(view, t);
                    // The crop box facts can only be recorded when an override object exists to
                    // carry them.
                    if (!isCropBoxActive && viewGraphicSettings is not null)
                    {
                        viewGraphicSettings.WasCropBoxTurnedOn = true;
                        viewGraphicSettings.OriginalCropBox = originalCropBox;
                    }

                    CYROREXState.EnsureDirectoriesExist();
                    t.Start("Export Image");
                    var exportedImagePath = ExportViewImage(view, maginification);
                    t.Commit();

                    // ExportViewImage predicts the file name instead of getting it from Revit, so
                    // the file's existence is checked before loading it.
                    if (string.IsNullOrEmpty(exportedImagePath) || !System.IO.File.Exists(exportedImagePath))
                    {
                        errorMessage = "Failed to export view image for annotation collision detection.";
                        transactionGroup.RollBack();
                        return null;
                    }

                    // Declared outside the try so the catch can dispose a bitmap that was only
                    // partly set up.
                    Bitmap exportedImage = null!;
                    try
                    {
                        exportedImage = new Bitmap(exportedImagePath);
                        // These two crop edges are the reference frame for every later
                        // model-to-pixel conversion. The same pair is therefore painted with here
                        // and stored in the result.
                        var (bottomCurve, leftCurve) = AnnotationCollisionHelpers.GetViewBottomAndLeftCropBoxCurve(view);
                        // Existing spatial element tags and dimension texts are painted black
                        // before returning, so new placements treat their areas as occupied.
                        SetBlackPixels(view, exportedImage, bottomCurve, leftCurve, maginification);
                        // Assimilate is reached only on success. All transactions in the group
                        // become one undoable step, while every exit path rolls back instead.
                        transactionGroup.Assimilate();
                        return new AnnotationCollision(exportedImage, maginification, viewGraphicSettings, bottomCurve, leftCurve);
                    }
                    catch (Exception exception)
                    {
                        exportedImage?.Dispose();
                        errorMessage = "Failed to initialize annotation collision detection " + exception.Message;
                        // The exception is rethrown so the outer catch rolls back an open
                        // transaction. The outer catch then writes the same message prefix again.
                        throw;
                    }
                }
                catch (Exception exception)
                {
                    // t can still be open if the failure came between one of its Starts and the
                    // matching Commit.
                    if (t.HasStarted()) { t.RollBack(); }
                    errorMessage = "Failed to initialize annotation collision detection " + exception.Message;
                }
            }
            // Reached only after an exception. The changes made so far are rolled back, and null
            // is returned.
            transactionGroup.RollBack();
        }

        return null;
    }

    /// <summary>
    /// Paints the boxes of existing annotations into the bitmap. Spatial element tags use their
    /// view bounding box. Each segment text of a straight dimension uses the box estimated by
    /// GetDimensionTextBoundingBox. Both corners go through RevitPointToPixelPoint with the same
    /// curves and magnification that the later searches use, so the painted areas line up with the
    /// boxes those searches test.
    /// </summary>
    private static void SetBlackPixels(View view, Bitmap exportedImage, Curve bottomCurve, Curve leftCurve, int magnification)
    {
        var existedTags = new FilteredElementCollector(view.Document, view.Id)
            .OfClass(typeof(SpatialElementTag)).Cast<SpatialElementTag>().ToList();
        foreach (var spatialElementTag in existedTags)
        {
            var bbox = spatialElementTag.get_BoundingBox(view);
            if (bbox != null)
            {
                var maxPoint = bbox.Max;
                var minPoint = bbox.Min;
                var maxPlacementPoint = RevitPointToPixelPoint(view, maxPoint, bottomCurve, leftCurve, magnification);
                var minPlacementPoint = RevitPointToPixelPoint(view, minPoint, bottomCurve, leftCurve, magnification);
                PaintPixelsBetweenTwoPointsBlack(exportedImage, maxPlacementPoint, minPlacementPoint);
            }
        }

        var dimensions = new FilteredElementCollector(view.Document, view.Id).OfClass(typeof(Dimension)).Cast<Dimension>().ToList();
        foreach (var d in dimensions)
        {
            // Dimensions whose curve is not a Line are skipped, because
            // GetDimensionTextBoundingBox casts the curve to Line.
            if (d.Curve is Line == false)
            {
                continue;
            }
            var dimensionSegmentTextSizes = GetDimensionTextBoundingBox(view, d).SegmentTexts;
            foreach (var dimensionSegmentText in dimensionSegmentTextSizes)
            {
                var maxPlacementPoint = RevitPointToPixelPoint(view, dimensionSegmentText.BoundingBoxMax, bottomCurve, leftCurve, magnification);
                var minPlacementPoint = RevitPointToPixelPoint(view, dimensionSegmentText.BoundingBoxMin, bottomCurve, leftCurve, magnification);
                PaintPixelsBetweenTwoPointsBlack(exportedImage, maxPlacementPoint, minPlacementPoint);
            }
        }
    }

    /// <summary>
    /// Starts a transaction that the caller's transaction handle owns. The early null returns roll
    /// it back before returning.
    /// </summary>
    private static CollisionGraphicsOverride ChangeViewGraphicsSettings(View view, Transaction t)
    {
        // Gathers every element id to hide for the export. These are floors and grids, levels in
        // elevations and sections, elements the tightened annotation crop removed, and non-section
        // viewers whose box reaches outside the view's box. The ids go into the returned object
        // together with the original wall overrides and annotation-crop values.
        var elementIds = new List<ElementId>();

        t.Start("Change graphics");
        if (!view.AreGraphicsOverridesAllowed())
        {
            t.RollBack();
            return null;
        }

        // The wall overrides are read before they are replaced. They come from the view template
        // when one is assigned, because the new overrides are written to that same place below.
        var projectionLinetypeOverrides = view.GetCategoryOverrides(new ElementId(BuiltInCategory.OST_Walls));
        if (view.ViewTemplateId != ElementId.InvalidElementId && view.Document.GetElement(view.ViewTemplateId) as View is not null)
        {
            projectionLinetypeOverrides = (view.Document.GetElement(view.ViewTemplateId) as View)!.GetCategoryOverrides(new ElementId(BuiltInCategory.OST_Walls));
        }

        // Walls get a black solid cut pattern, so cut walls come out filled in the export and
        // count as occupied in the raster.
        var linetypeOverrides = new OverrideGraphicSettings();
        linetypeOverrides.SetCutForegroundPatternColor(new Autodesk.Revit.DB.Color(0, 0, 0));
        // The first fill pattern element whose pattern is solid is used. Without one, the override
        // cannot be built and the whole step is rolled back.
        var solidFillPatterns = new FilteredElementCollector(view.Document).OfClass(typeof(FillPatternElement))
            .WhereElementIsNotElementType().OfType<FillPatternElement>().ToList();
        FillPatternElement fillPattern = null;
        foreach (var patternElement in solidFillPatterns)
        {
            var pattern = patternElement.GetFillPattern();
            if (pattern is not null && pattern.IsSolidFill)
            {
                fillPattern = patternElement;
                break;
            }
        }

        if (fillPattern is null)
        {
            t.RollBack();
            return null;
        }

        linetypeOverrides.SetCutForegroundPatternId(fillPattern.Id);
        // When a view template is assigned, the wall override is written to the template rather
        // than to the view, so the change applies through the template.
        if (view.ViewTemplateId == ElementId.InvalidElementId)
        {
            view.SetCategoryOverrides(new ElementId(BuiltInCategory.OST_Walls), linetypeOverrides);
        }
        else
        {
            (view.Document.GetElement(view.ViewTemplateId) as View)!.SetCategoryOverrides(new ElementId(BuiltInCategory.OST_Walls), linetypeOverrides);
        }

        // Floors and grids are hidden in every view type. Levels are added only for elevations and
        // sections.
        elementIds.AddRange(new FilteredElementCollector(view.Document, view.Id).OfCategory(BuiltInCategory.OST_Floors).Select(x => x.Id).ToList());
        elementIds.AddRange(new FilteredElementCollector(view.Document, view.Id).OfCategory(BuiltInCategory.OST_Grids).Select(x => x.Id).ToList());
        if (view.ViewType == ViewType.Elevation || view.ViewType == ViewType.Section)
        {
            elementIds.AddRange(new FilteredElementCollector(view.Document, view.Id).OfCategory(BuiltInCategory.OST_Levels).Select(x => x.Id).ToList());
        }

        // The view element's own model bounding box is taken before the crop changes. Viewer boxes
        // are compared against this bound further down.
        var boundingBox = view.get_BoundingBox(null);
        var minPoint = boundingBox.Min;
        var maxPoint = boundingBox.Max;
        // A snapshot of the ids visible before the annotation crop is tightened. The difference
        // from the snapshot taken after the commit gives the elements that the crop removed.
        var collectAllElementsInViewBeforeAnnotationCrop = new FilteredElementCollector(view.Document, view.Id).ToElements().Select(x => x.Id).ToList();
        // The annotation-crop on/off parameter. When it is missing or read-only, it is left alone
        // and the stored original stays 0 with zero offsets.
        var p = view.get_Parameter(BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE);

        var cropManager = view.GetCropRegionShapeManager();
        // Tuple fields are the original on/off value, then the top, right, bottom and left
        // offsets. The offsets are recorded only when annotation crop was already on (value 1);
        // otherwise they stay 0.
        var origValue = new Tuple<int, double, double, double, double>(0, 0, 0, 0, 0);
        if (p is not null && p.IsReadOnly is false)
        {
            var originalOffsetValue = p.AsInteger();
            origValue = new Tuple<int, double, double, double, double>(originalOffsetValue, 0, 0, 0, 0);
            if (originalOffsetValue.Equals(1))
            {
                origValue = new Tuple<int, double, double, double, double>(originalOffsetValue, cropManager.TopAnnotationCropOffset, cropManager.RightAnnotationCropOffset, cropManager.BottomAnnotationCropOffset, cropManager.LeftAnnotationCropOffset);
            }

            // Annotation crop is switched on so that the offsets set below take effect.
            p.Set(1);
        }

        // Every side gets the same small offset, which pulls the annotation crop in close to the
        // model crop. This is done only when the crop manager supports an annotation crop.
        if (cropManager.CanHaveAnnotationCrop)
        {
            cropManager.BottomAnnotationCropOffset = 0.010416667;
            cropManager.TopAnnotationCropOffset = 0.010416667;
            cropManager.LeftAnnotationCropOffset = 0.010416667;
            cropManager.RightAnnotationCropOffset = 0.010416667;
        }

        // The commit comes before the second collection, so that collection sees the view with the
        // new annotation crop.
        t.Commit();
        var collectAllElementsInViewAfterAnnotationCrop = new FilteredElementCollector(view.Document, view.Id).ToElements().Select(x => x.Id).ToList();
        // Ids that were present before but are missing afterwards are the ones the annotation crop
        // removed. They are added so they are also hidden explicitly.
        elementIds.AddRange(collectAllElementsInViewBeforeAnnotationCrop.Where(x => !collectAllElementsInViewAfterAnnotationCrop.Contains(x)));

        // Viewer-category elements in the view are examined next. Those whose type is not a
        // ViewFamilyType, or whose family is Section, are skipped.
        var elementIdsAfterCropBoxIsOn = new FilteredElementCollector(view.Document, view.Id).WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Viewers)).WhereElementIsNotElementType().ToElements().ToList();
        foreach (var elementFilter in elementIdsAfterCropBoxIsOn)
        {
            var typeId = elementFilter.GetTypeId();
            if (typeId == null)
            {
                continue;
            }

            if (view.Document.GetElement(typeId) is not ViewFamilyType elementType || elementType.ViewFamily == ViewFamily.Section)
            {
                continue;
            }

            var boxOfElement = elementFilter.get_BoundingBox(view);
            if (boxOfElement is null)
            {
                continue;
            }

            // In plan views only X and Y are compared. A viewer is hidden when its box extends
            // past the view's box on either axis. Other view types compare Z as well.
            if (view.ViewType is ViewType.FloorPlan or ViewType.CeilingPlan or ViewType.AreaPlan or ViewType.EngineeringPlan)
            {
                if (boxOfElement.Max.X > maxPoint.X || boxOfElement.Max.Y > maxPoint.Y || boxOfElement.Min.X < minPoint.X || boxOfElement.Min.Y < minPoint.Y)
                {
                    elementIds.Add(elementFilter.Id);
                }
            }
            else
            {
                if (boxOfElement.Max.X > maxPoint.X || boxOfElement.Max.Y > maxPoint.Y || boxOfElement.Max.Z > maxPoint.Z
                               || boxOfElement.Min.X < minPoint.X || boxOfElement.Min.Y < minPoint.Y || boxOfElement.Min.Z < minPoint.Z)
                {
                    elementIds.Add(elementFilter.Id);
                }
            }
        }

        // Hiding happens in a second transaction, after the graphics transaction has committed,
        // and only when there is at least one id.
        if (elementIds.Any())
        {
            t.Start("Change graphics");
            view.HideElements(elementIds);
            t.Commit();
        }

        // The override object receives the wall overrides and annotation-crop tuple captured
        // before the changes, together with every hidden id.
        return new CollisionGraphicsOverride(projectionLinetypeOverrides, elementIds, origValue.Item1, origValue.Item2, origValue.Item3, origValue.Item4, origValue.Item5);
    }

    /// <summary>
    /// Exports only this view, fit to a page width of outline width times magnification. It returns
    /// the path the code expects Revit to write, which the caller then checks for existence. A null
    /// view gives an empty string.
    /// </summary>
    private static string ExportViewImage(View view, int magnification)
    {
        if (view == null)
        {
            return "";
        }

        var exportCollisionDirectoryToken = CYROREXState.AnnotationCollisionDirectory;
        // A random number from 0 to 999999 forms the file-name prefix. The same prefix is used
        // again when the expected path is rebuilt below.
        var interval = $"{new Random().Next(0, 1000000)}".ToString();
        var imageExtensionType = ".jpg";
        var fileExportPath = Path.Combine(exportCollisionDirectoryToken!, interval + imageExtensionType);

        var outline = view.Outline;
        // The outline's width along U, measured from Min to (Max.U, Min.V). Example: a width of
        // 1.6 at magnification 250 gives a PixelSize of 400.
        var max = outline.Min.DistanceTo(new UV(outline.Max.U, outline.Min.V));
        var imageExportOptions = new ImageExportOptions
        {
            ZoomType = ZoomFitType.FitToPage
        };
        imageExportOptions.PixelSize = Convert.ToInt32(max * magnification);
        imageExportOptions.FilePath = fileExportPath;
        imageExportOptions.ViewName = view.Name;
        imageExportOptions.SetViewsAndSheets(new List<ElementId> { view.Id });
        imageExportOptions.ImageResolution = ImageResolution.DPI_300;
        imageExportOptions.ShadowViewsFileType = ImageFileType.JPEGLossless;
        imageExportOptions.ExportRange = ExportRange.SetOfViews;
        imageExportOptions.FitDirection = FitDirectionType.Horizontal;
        view.Document.ExportImage(imageExportOptions);
        // The expected file name is the prefix, then " - ", then the view title with ": " turned
        // into " - ", with the .jpg extension.
        var replaceViewTitle = view.Title.Replace(": ", " - ");
        var exportedImagePath = Path.Combine(exportCollisionDirectoryToken, interval + " - " + replaceViewTitle + imageExtensionType);
        return exportedImagePath;
    }

    /// <summary>
    /// Overload that reads the crop edges and magnification from an AnnotationCollision that has
    /// already been built.
    /// </summary>
    public static (int, int) RevitPointToPixelPoint(View view, XYZ pointToCompare, AnnotationCollision annotationCollision)
    {
        return RevitPointToPixelPoint(view, pointToCompare, annotationCollision.CropBoxBottomCurve, annotationCollision.CropBoxLeftCurve, annotationCollision.Magnification);
    }


    /// <summary>
    /// Overload that uses the stored bitmap's width and height as the image extent.
    /// </summary>
    public static XYZ PixelPointToRevitPoint(View view, AnnotationCollision annotationCollision, (int, int) newPixelValue)
    {
        return PixelPointToRevitPoint(view, annotationCollision.ExportedImage.Width, annotationCollision.ExportedImage.Height, annotationCollision.CropBoxBottomCurve, annotationCollision.CropBoxLeftCurve, newPixelValue);
    }

    /// <summary>
    /// Convert revit point to pixel point
    /// </summary>
    /// <param name="view"></param>
    /// <param name="pointToCompare"></param>
    /// <param name="bottomCurve"></param>
    /// <param name="leftCurve"></param>
    /// <param name="magnification"></param>
    /// <returns>Pixel point pixel * magnification</returns>
    public static (int, int) RevitPointToPixelPoint(View view, XYZ pointToCompare, Curve bottomCurve, Curve leftCurve, int magnification)
    {
        // There are two mappings, chosen by view orientation. When up is not model Z, the point's
        // X and Y are scaled by the ratio of the outline's lower-right corner to the crop box's
        // lower-right corner. They are then shifted by the outline Min and by the outline height,
        // and Abs makes rows count downward. Otherwise the point is measured from the crop's
        // lower-left corner as a fraction of the crop edge lengths.
        var cropBox = view.CropBox;
        var ptX = new XYZ(cropBox.Max.X, cropBox.Min.Y, 0);
        var outline = view.Outline;
        if (!view.UpDirection.IsParallel(XYZ.BasisZ))
        {
            var ptY = new XYZ(outline.Max.U, outline.Min.V, 0);
            var relativePoint = new XYZ(pointToCompare.X * ptY.X / ptX.X, pointToCompare.Y * ptY.Y / ptX.Y, 0)
                .MovePointByVectorAndDistance(
                    new XYZ(outline.Min.U, outline.Min.V, 0).FindDirection(new XYZ(0, 0, 0)),
                    new XYZ(outline.Min.U, outline.Min.V, 0).DistanceTo(new XYZ(0, 0, 0))).MovePointByVectorAndDistance(XYZ.BasisY.Negate(), outline.Max.V - outline.Min.V);
            return (Math.Abs(Convert.ToInt32((relativePoint.X) * magnification)), Math.Abs(Convert.ToInt32((relativePoint.Y) * magnification)));
        }
        var (cropBoxBottomCurve, cropBoxLeftCurve) = (bottomCurve, leftCurve);
        // Both curves null gives (0,0). IsTagPointFree treats (0,0) as a failed conversion.
        if (cropBoxBottomCurve == null && cropBoxLeftCurve == null)
        {
            return (0, 0);
        }
        var startCropPoint = cropBoxLeftCurve.GetEndPoint(0);
        var endCropPoint = cropBoxLeftCurve.GetEndPoint(1);
        // The lower end of the left crop edge, the one with the smaller Z, is the origin of the
        // measurement.
        var startPoint = startCropPoint.Z > endCropPoint.Z ? endCropPoint : startCropPoint;
        // Three planes pass through the origin: the view plane (right and up), a plane spanned by
        // the view direction and right, and a plane spanned by the view direction and up.
        // Projecting onto the view plane and then onto each of the other two keeps only the
        // horizontal or only the vertical offset from the corner.
        var viewDirectionPlane = Plane.CreateByThreePoints(startPoint, startPoint.MovePointByVectorAndDistance(view.RightDirection, 1), startPoint.MovePointByVectorAndDistance(view.UpDirection, 1));
        var viewUpDirectionPlane = Plane.CreateByThreePoints(startPoint, startPoint.MovePointByVectorAndDistance(view.ViewDirection, 1), startPoint.MovePointByVectorAndDistance(view.RightDirection, 1));
        var distanceHorizontal = cropBoxBottomCurve.Length;
        var distanceVertical = cropBoxLeftCurve.Length;
        var widthPixel = outline.Max.U - outline.Min.U;
        var heightPixel = outline.Max.V - outline.Min.V;
        var projectVerticalPlane = Plane.CreateByThreePoints(startPoint, startPoint.MovePointByVectorAndDistance(view.ViewDirection, 1), startPoint.MovePointByVectorAndDistance(view.UpDirection, 1));
        var projectPoint = viewDirectionPlane.ProjectOnto(pointToCompare);

        var projectPointVertical = projectVerticalPlane.ProjectOnto(projectPoint);
        var project2DPoint = viewUpDirectionPlane.ProjectOnto(projectPoint);
        // Distances become percentages of the crop edge lengths and then outline units. Example: 5
        // feet along a 20-foot bottom edge is 25%. With an outline width of 0.8, x is 0.2, and
        // ×250 gives pixel 50.
        var distanceHorizontalBetweenTwoPoint = startPoint.DistanceTo(project2DPoint) * 100 / distanceHorizontal;
        var distanceVerticalBetweenTwoPoint = startPoint.DistanceTo(projectPointVertical) * 100 / distanceVertical;
        // Y is flipped because bitmap rows grow downward. A point level with the corner gives
        // heightPixel, which is the bottom of the image.
        var ptY2 = new XYZ(
            distanceHorizontalBetweenTwoPoint * widthPixel / 100,
            heightPixel - (distanceVerticalBetweenTwoPoint * heightPixel / 100),
            0);
        return (Math.Abs(Convert.ToInt32(ptY2.X * magnification)), Math.Abs(Convert.ToInt32(ptY2.Y * magnification)));
    }

    /// <summary>
    /// convert pixel point to RevitPoint from view
    /// </summary>
    /// <param name="view"></param>
    /// <param name="imageWidth">pixel count in x direction</param>
    /// <param name="imageHeight">pixel count in y direction</param>
    /// <param name="cropBoxBottomCurve"></param>
    /// <param name="cropBoxLeftCurve"></param>
    /// <param name="newPixelValue">pixel x and pixel y (include magnification)</param>
    /// <returns>point in R3 World</returns>
    public static XYZ PixelPointToRevitPoint(View view, int imageWidth, int imageHeight, Curve cropBoxBottomCurve, Curve cropBoxLeftCurve, (int, int) newPixelValue)
    {
        // Reverses RevitPointToPixelPoint. Plans undo the scaling, shift and flip and return a
        // point with Z of 0. Other views walk from the bottom edge's first end point along
        // RightDirection and UpDirection.
        var cropBox = view.CropBox;
        var outline = view.Outline;
        double heightPercentage;
        double widthPercentage;
        if (!view.UpDirection.IsParallel(XYZ.BasisZ))
        {
            var p = new XYZ(cropBox.Max.X, cropBox.Min.Y, 0);
            var direction = new XYZ(outline.Min.U, outline.Min.V, 0).FindDirection(new XYZ(0, 0, 0));
            var distance = new XYZ(outline.Min.U, outline.Min.V, 0).DistanceTo(new XYZ(0, 0, 0));
            var p2 = new XYZ(outline.Max.U, outline.Min.V, 0);
            // The pixel is divided by the literal 250 and its row is negated. It is then raised by
            // the outline height and shifted back by the outline Min. Finally it is rescaled by
            // the crop-box-to-outline ratio, which mirrors the forward plan mapping.
            var tempMovement = new XYZ(Convert.ToDouble(newPixelValue.Item1) / 250.0, -Convert.ToDouble(newPixelValue.Item2) / 250.0, 0);
            var tempPtY = tempMovement.MovePointByVectorAndDistance(XYZ.BasisY, outline.Max.V - outline.Min.V);
            tempPtY = tempPtY.MovePointByVectorAndDistance(direction.Negate(), distance);
            return new XYZ(tempPtY.X * p.X / p2.X, tempPtY.Y * p.Y / p2.Y, 0);
        }

        // point --> percentage on x and y
        heightPercentage = Convert.ToDouble(newPixelValue.Item2) * 100 / imageHeight;
        widthPercentage = Convert.ToDouble(newPixelValue.Item1) * 100 / imageWidth;
        // Example: pixel x 100 on a 400-wide image is 25%, so the point lies a quarter of the
        // bottom edge's length along RightDirection. The row is flipped with 100 −
        // heightPercentage before the point moves along UpDirection.
        var horizontalDistance = widthPercentage * cropBoxBottomCurve.Length / 100;
        var pointXValue = cropBoxBottomCurve.GetEndPoint(0).MovePointByVectorAndDistance(view.RightDirection, horizontalDistance);
        var verticalDistance = (100 - heightPercentage) * cropBoxLeftCurve.Length / 100;
        var pointYValue = pointXValue.MovePointByVectorAndDistance(view.UpDirection, verticalDistance);
        return pointYValue;
    }

    /// <summary>
    /// Fills the pixel set that QuadrantSquare.GetPixelsBetweenTwoPixel returns for the two
    /// corners. The first item of each entry is the pixel coordinate. An empty set leaves the image
    /// unchanged.
    /// </summary>
    public static void PaintPixelsBetweenTwoPointsBlack(Bitmap image, (int, int) maxPlacementPoint, (int, int) minPlacementPoint)
    {
        var pixelBetweenTwoPixel = QuadrantSquare.GetPixelsBetweenTwoPixel(image, maxPlacementPoint, minPlacementPoint).Select(x => x.Item1).ToList();
        if (!pixelBetweenTwoPixel.Any())
        {
            return;
        }

        foreach (var item in pixelBetweenTwoPixel)
        {
            PaintPixelBlack(image, item.Item1, item.Item2);
        }
    }

    /// <summary>
    /// Paint pixel in image black
    /// </summary>
    /// <param name="image"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    private static void PaintPixelBlack(Bitmap image, int x, int y)
    {
        // Border pixels and anything outside the image are ignored. x must lie from 1 to Width−2
        // and y from 1 to Height−2, so SetPixel never receives an out-of-range coordinate.
        if (x >= image.Width - 1 || y >= image.Height - 1 || x <= 0 || y <= 0)
        {
            return;
        }

        image.SetPixel(x, y, Color.Black);
    }

    /// <summary>
    /// return the movement that places the dimension texts where they do not collide with any element in Revitview
    /// black <=> filled
    /// </summary>
    /// <param name="view"></param>
    /// <param name="exportedImage"></param>
    /// <param name="dimension"></param>
    /// <param name="bottomCurve"></param>
    /// <param name="leftCurve"></param>
    /// <param name="magnification"></param>
    /// <returns></returns>
    public static XYZ AreDimensionTextsFree(View view, Bitmap exportedImage, Dimension dimension, Curve bottomCurve, Curve leftCurve, int magnification)
    {
        // Only straight dimensions are handled. Null is also returned when there are no segment
        // texts or no candidate directions.
        if (dimension.Curve is Line == false)
        {
            return null;
        }

        var dimensionDirection = (dimension.Curve as Line)!.Direction;
        var sizes = GetDimensionTextBoundingBox(view, dimension);
        if (!sizes.SegmentTexts.Any())
        {
            return null;
        }

        // The first segment's text origin is the anchor pixel. The returned distance is measured
        // from it.
        var textOrigin = sizes.SegmentTexts.FirstOrDefault()!.Origin;
        var possibleNewPoint = RevitPointToPixelPoint(view, textOrigin, bottomCurve, leftCurve, magnification);
        var originPixelPoint = possibleNewPoint;
        // The search stops as soon as the average of the segment boxes' QuadrantSquare ratios is
        // 20 or less.
        var minimumWantedValue = 20.0;
        var lastUsedValue = 1000.0;
        var segmentTextsCount = sizes.SegmentTexts.Count;
        var movedDistanceFromOrigin = 0;
        // Always two opposite candidate directions, tried in list order starting from the origin
        // each time.
        var movementDirections = GetDimensionMovementsBasedOnCategoryAndViewType(view, dimensionDirection);
        if (!movementDirections.Any())
        {
            return null;
        }

        var lastMovementDirection = movementDirections.FirstOrDefault();
        var (xDirValue, yDirValue) = DimensionDirectionToPixelStep(view, lastMovementDirection!);
        var segmentWithPixelValues = BuildDimensionSegmentAndPixelPoint(view, bottomCurve, leftCurve, magnification, sizes.SegmentTexts);
        var currentChoice = 0;
        var bestQuadrants = new List<QuadrantSquare>();
        var allQuadrants = new List<(double, (int, int), List<QuadrantSquare>, XYZ)>();
        // Each pass shifts every segment box by movedDistanceFromOrigin steps in the current
        // direction and averages their ratios. Offsets 0 to 6 are tested per direction. After both
        // directions, at most 14 positions in all, the lowest recorded average wins.
        while (lastUsedValue > minimumWantedValue)
        {
            if (movedDistanceFromOrigin > 6)
            {
                if (currentChoice == 1)
                {
                    // On a tie, the earliest recorded entry wins. Its point, boxes and direction
                    // replace the current ones.
                    var bestDirection = allQuadrants.Min(x => x.Item1);
                    (_, possibleNewPoint, bestQuadrants, lastMovementDirection) = allQuadrants.FirstOrDefault(x => x.Item1.Equals(bestDirection));
                    break;
                }

                currentChoice++;
                var nextMovement = movementDirections.ElementAtOrDefault(currentChoice);
                if (nextMovement is null)
                {
                    break;
                }

                (xDirValue, yDirValue) = DimensionDirectionToPixelStep(view, nextMovement);
                lastMovementDirection = nextMovement;
                movedDistanceFromOrigin = 0;
                possibleNewPoint = originPixelPoint;
            }

            var sumResult = 0.0;
            var currentQuadrantSquares = new List<QuadrantSquare>();
            foreach (var segmentValue in segmentWithPixelValues)
            {
                var maxPt = segmentValue.Item2;
                var minPt = segmentValue.Item3;
                // The row step is subtracted because bitmap rows grow downward while a positive up
                // component means moving up.
                var maxPlacementPoint = (maxPt.Item1 + (xDirValue * movedDistanceFromOrigin), maxPt.Item2 - (yDirValue * movedDistanceFromOrigin));
                var minPlacementPoint = (minPt.Item1 + (xDirValue * movedDistanceFromOrigin), minPt.Item2 - (yDirValue * movedDistanceFromOrigin));
                var quadSquare = new QuadrantSquare(exportedImage, maxPlacementPoint, minPlacementPoint);
                sumResult += quadSquare.Ratio;
                currentQuadrantSquares.Add(quadSquare);
            }

            // Example: ratios of 10 and 40 over two segments average 25, which is above 20, so the
            // search moves one more step.
            lastUsedValue = sumResult / segmentTextsCount;
            if (lastUsedValue <= minimumWantedValue)
            {
                bestQuadrants = currentQuadrantSquares;
                break;
            }

            allQuadrants.Add((lastUsedValue, possibleNewPoint, currentQuadrantSquares, lastMovementDirection));
            // possibleNewPoint is set to the offset tested next, measured from the original text
            // pixel in the same way as the segment boxes.
            possibleNewPoint = (originPixelPoint.Item1 + (xDirValue * (movedDistanceFromOrigin + 1)), originPixelPoint.Item2 - (yDirValue * (movedDistanceFromOrigin + 1)));
            movedDistanceFromOrigin++;
        }

        var lastPoint = PixelPointToRevitPoint(view, exportedImage.Width, exportedImage.Height, bottomCurve, leftCurve, possibleNewPoint);
        var distanceMoved = PixelPointToRevitPoint(view, exportedImage.Width, exportedImage.Height, bottomCurve, leftCurve, originPixelPoint).DistanceTo(lastPoint);
        // A box that fits at the origin gives a zero vector. Otherwise the direction is scaled by
        // the model distance between the original pixel and the chosen pixel, each converted back
        // through PixelPointToRevitPoint.
        var moveMovement = movedDistanceFromOrigin == 0 ? new XYZ(0, 0, 0) : lastMovementDirection;
        // The chosen boxes are painted before returning, so later searches on the same bitmap
        // treat them as occupied.
        PaintQuadrantPixelsBlack(exportedImage, bestQuadrants);
        return moveMovement! * distanceMoved;
    }

    /// <summary>
    /// Rounds a unit direction to a pixel step of −1, 0 or 1 on each axis. Example: a direction of
    /// (0.7, 0.7, 0) in a plan gives (1,1), a diagonal step.
    /// </summary>
    private static (int, int) DimensionDirectionToPixelStep(View view, XYZ direction)
    {
        // Plans map model X and Y straight to pixels; other views use their right and up directions.
        if (!view.UpDirection.IsParallel(XYZ.BasisZ))
        {
            return (Convert.ToInt32(direction.X), Convert.ToInt32(direction.Y));
        }

        return (Convert.ToInt32(direction.DotProduct(view.RightDirection)), Convert.ToInt32(direction.DotProduct(view.UpDirection)));
    }

    /// <summary>
    /// Paints the pixels held by each chosen box. The first item of each Pixeles entry is the
    /// coordinate.
    /// </summary>
    private static void PaintQuadrantPixelsBlack(Bitmap image, List<QuadrantSquare> quadrantSquares)
    {
        foreach (var quadrantSquare in quadrantSquares)
        {
            foreach (var (item1, _) in quadrantSquare.Pixeles)
            {
                PaintPixelBlack(image, item1.Item1, item1.Item2);
            }
        }
    }

    /// <summary>
    /// Converts each segment box's corners to pixels once. The search then shifts these fixed
    /// pixels instead of converting again for every step.
    /// </summary>
    private static List<(DimensionSegmentText, (int, int), (int, int))> BuildDimensionSegmentAndPixelPoint(View view, Curve bottomCurve, Curve leftCurve, int magnification, List<DimensionSegmentText> dimensionSegmentTexts)
    {
        var buildList = new List<(DimensionSegmentText, (int, int), (int, int))>();
        foreach (var dimensionSegmentText in dimensionSegmentTexts)
        {
            var possibleMaxPoint = RevitPointToPixelPoint(view, dimensionSegmentText.BoundingBoxMax, bottomCurve, leftCurve, magnification);
            var possibleMinPoint = RevitPointToPixelPoint(view, dimensionSegmentText.BoundingBoxMin, bottomCurve, leftCurve, magnification);
            buildList.Add((dimensionSegmentText, possibleMaxPoint, possibleMinPoint));
        }

        return buildList;
    }

    /// <summary>
    /// get Dimension bounding box size
    /// return a class with width, height
    /// </summary>
    /// <param name="view"></param>
    /// <param name="dimension"></param>
    /// <returns></returns>
    public static DimensionTextSizes GetDimensionTextBoundingBox(View view, Dimension dimension)
    {
        // Estimates a box for each segment text: the height comes from the view scale and text
        // size, and the width from the character count. A dimension with zero segments yields one
        // entry built from the dimension itself; otherwise there is one entry per segment.
        var dimensionType = dimension.DimensionType;
        var textTypeSize = 1.0;
        var textFromText = dimensionType.get_Parameter(BuiltInParameter.TEXT_SIZE);
        if (textFromText != null)
        {
            // TEXT_SIZE is divided by 1/12. Example: 0.0078125 gives 0.09375.
            textTypeSize = textFromText.AsDouble() / 0.08333333333333333;
        }

        var movement = (dimension.Curve as Line)!.Direction;
        // The same height is used for every segment, and the movement is the dimension line's
        // direction.
        var heightOfText = FiguredOutActualHeightOfDimensionTypeText(view, textTypeSize);
        var containList = new List<DimensionSegmentText>();
        if (dimension.NumberOfSegments.Equals(0))
        {
            var tpos = dimension.TextPosition; //this is the text point, possibly not the same as the origin of the bounding box
            var valueString = dimension.ValueString;
            var widthOfText = FiguredOutActualWidthOfDimension(dimensionType.GetAlternateUnitsFormatOptions(), view.Document.DisplayUnitSystem, heightOfText, valueString);
            containList.Add(new DimensionSegmentText(view.RightDirection, view.UpDirection, movement, dimension.TextPosition, dimension.Origin, heightOfText, widthOfText));
            return new DimensionTextSizes(dimension, containList);
        }

        foreach (DimensionSegment dimensionSegment in dimension.Segments)
        {
            var tpos = dimensionSegment.TextPosition; //this is the text point, possibly not the same as the origin of the bounding box
            var valueString = dimensionSegment.ValueString;
            var widthOfText = FiguredOutActualWidthOfDimension(dimensionType.GetAlternateUnitsFormatOptions(), view.Document.DisplayUnitSystem, heightOfText, valueString);
            containList.Add(new DimensionSegmentText(view.RightDirection, view.UpDirection, movement, tpos, dimensionSegment.Origin, heightOfText, widthOfText));
        }

        return new DimensionTextSizes(dimension, containList);
    }

    private static double FiguredOutActualHeightOfDimensionTypeText(View view, double textTypeSize)
    {
        // For non-metric documents the height is 10 divided by the metric scale parameter, and
        // textTypeSize is not used. For metric documents it is textTypeSize × scale / 12. Example:
        // scale 100 and size 0.09375 give 0.09375 / 0.12 ≈ 0.78.
        if (view.Document.DisplayUnitSystem != DisplayUnit.METRIC)
        {
            return 10.0 / view.get_Parameter(BuiltInParameter.VIEW_SCALE_PULLDOWN_METRIC).AsInteger();
        }

        var textTypeSizeToMilimeter = 12.0 / view.get_Parameter(BuiltInParameter.VIEW_SCALE).AsInteger();
        return textTypeSize * 1 / textTypeSizeToMilimeter;
    }

    private static double FiguredOutActualWidthOfDimension(FormatOptions alternateFormatOptions, DisplayUnit displayUnits, double heightOfText, string valueString)
    {
        double calculatedValue = 0;
        // The width is 0.75 × height per character plus a constant 0.75. Example: "2500" at height
        // 0.5 gives 4 × 0.375 + 0.75 = 2.25. An empty string gives 0.75.
        foreach (var c in valueString)
        {
            _ = c;
            calculatedValue = 0.75 * heightOfText / 1 + calculatedValue; //0.75 font type
        }

        return calculatedValue + 0.75;
    }

    private static List<XYZ> GetDimensionMovementsBasedOnCategoryAndViewType(View view, XYZ dimensionDirection)
    {
        var movementDirections = new List<XYZ>();
        // Plan views use model Y for dimensions parallel to the view's right direction and model X
        // otherwise. Other views use model Z or the view's right direction. The positive direction
        // is listed first and is tried first.
        if (!view.UpDirection.IsParallel(XYZ.BasisZ))
        {
            if (dimensionDirection.IsParallel(view.RightDirection))
            {
                movementDirections.Add(XYZ.BasisY);
                movementDirections.Add(XYZ.BasisY.Negate());
            }
            else
            {
                movementDirections.Add(XYZ.BasisX);
                movementDirections.Add(XYZ.BasisX.Negate());
            }

            return movementDirections;
        }

        if (dimensionDirection.IsParallel(view.RightDirection))
        {
            movementDirections.Add(XYZ.BasisZ);
            movementDirections.Add(XYZ.BasisZ.Negate());
        }
        else
        {
            movementDirections.Add(view.RightDirection);
            movementDirections.Add(view.RightDirection.Negate());
        }

        return movementDirections;
    }

    /// <summary>
    /// Searches the bitmap for a tag box position with no black pixels by stepping from the
    /// proposed point in each candidate direction. A maxValueAwayFromElement of 0 returns the point
    /// without searching. Null is returned when a corner converts to (0,0) or the anchor pixel
    /// falls outside the image. The box from the last iteration is painted black before returning.
    /// </summary>
    public static XYZ IsTagPointFree(View view, AnnotationCollision annotationCollision, XYZ elementTagDirection, XYZ possibleTagPoint, TagTypeSize tagFamilySize, int elementCategory, double maxValueAwayFromElement)
    {
        if (maxValueAwayFromElement.Equals(0))
        {
            return possibleTagPoint;
        }

        // The tag box corners come from the tag type's stored direction and distance from its
        // insertion point to its bounding box max and min.
        var maxPt = possibleTagPoint.MovePointByVectorAndDistance(tagFamilySize.DirectionFromPointToBBmax, tagFamilySize.DistanceFromPointToBBmax);
        var minPt = possibleTagPoint.MovePointByVectorAndDistance(tagFamilySize.DirectionFromPointToBBmin, tagFamilySize.DistanceFromPointToBBmin);
        var testPointLocation = RevitPointToPixelPoint(view, possibleTagPoint, annotationCollision);
        var maxPlacementPoint = RevitPointToPixelPoint(view, maxPt, annotationCollision);
        var minPlacementPoint = RevitPointToPixelPoint(view, minPt, annotationCollision);
        // RevitPointToPixelPoint returns (0,0) when both crop curves are null, so this value is
        // treated as a failed conversion.
        if (testPointLocation.Item1 == 0 && testPointLocation.Item2 == 0)
        {
            return null;
        }

        if (maxPlacementPoint.Item1 == 0 && maxPlacementPoint.Item2 == 0)
        {
            return null;
        }

        if (minPlacementPoint.Item1 == 0 && minPlacementPoint.Item2 == 0)
        {
            return null;
        }

        if (testPointLocation.Item1 < 0 || testPointLocation.Item2 < 0 || testPointLocation.Item1 > annotationCollision.ExportedImage.Width || testPointLocation.Item2 > annotationCollision.ExportedImage.Height)
        {
            return null;
        }

        var minimumWantedValue = 0.0;
        var lastUsedValue = 1000.0;
        var lastMaxPoint = maxPlacementPoint;
        var lastMinPoint = minPlacementPoint;
        var lastTestPoint = testPointLocation;
        // A direction not along model X or Y is passed to FindClosestNormalDirection first.
        var direction = elementTagDirection.Normalize();
        if (!direction.IsParallel(XYZ.BasisX) && !direction.IsParallel(XYZ.BasisY))
        {
            direction = AnnotationCollisionHelpers.FindClosestNormalDirection(elementTagDirection.Normalize());
        }

        var movementDirections = GetTagMovementsBasedOnCategoryAndViewType(view, direction, elementCategory, view.ViewType);
        // The steps use the direction's model X and Y rounded to −1, 0 or 1. Z is not read.
        var xDirValue = Convert.ToInt32(movementDirections.FirstOrDefault()!.X);
        var yDirValue = Convert.ToInt32(movementDirections.FirstOrDefault()!.Y);
        var allPercentages = new List<((int, int), double)>();
        var currentDirection = 0;
        // The model length of one pixel is the bottom crop edge length divided by the image width.
        // Example: 40 over 2000 pixels is 0.02.
        var minimumWidthInPixel = PixelWidthInRevitCoordinates(annotationCollision.ExportedImage.Width, annotationCollision.CropBoxBottomCurve.Length);
        // Maximum number of steps per direction. For metric and imperial documents it is ceil(1.5
        // / pixel length) × maxValueAwayFromElement; with a pixel length of 0.02 and a value of 2
        // this is 75 × 2 = 150. Other unit systems keep 10.
        var selectedValueFromPixel = 10;
        if (view.Document.DisplayUnitSystem == DisplayUnit.METRIC)
        {
            selectedValueFromPixel = Convert.ToInt32(Convert.ToInt32(Math.Ceiling(1.5 / minimumWidthInPixel)) * maxValueAwayFromElement);
        }
        else if (view.Document.DisplayUnitSystem == DisplayUnit.IMPERIAL)
        {
            selectedValueFromPixel = Convert.ToInt32(Convert.ToInt32(Math.Ceiling(1.5 / minimumWidthInPixel)) * maxValueAwayFromElement);
        }

        // FastBitmap wraps ExportedImage for both the ratio reads and the final paint, which
        // happens before the wrapper is disposed.
        using (var fastBitmap = new FastBitmap(annotationCollision.ExportedImage))
        {
            int movedDistanceFromOrigin = 1;
            // Once the step count passes the limit, a pass either switches direction and resets
            // the box to its start, or ends the search. Otherwise it records (anchor pixel, black
            // ratio) for the current box and advances one step. The loop ends on a ratio of 0, a
            // corner coordinate of −1, or running out of directions.
            while (lastUsedValue > minimumWantedValue && lastMaxPoint.Item1 != -1 && lastMaxPoint.Item2 != -1 && lastMinPoint.Item1 != -1 && lastMinPoint.Item2 != -1)
            {
                if (movedDistanceFromOrigin > selectedValueFromPixel)
                {
                    currentDirection++;
                    var nextMovement = movementDirections.ElementAtOrDefault(currentDirection);
                    if (nextMovement is null)
                    {
                        // All directions are exhausted, so the test point with the lowest recorded
                        // ratio is used. lastMaxPoint and lastMinPoint are moved with it, so its
                        // box is the one painted below.
                        var minPercentageValue = allPercentages.Select(p => p.Item2).Min();
                        lastTestPoint = allPercentages.FirstOrDefault(x => x.Item2.Equals(minPercentageValue)).Item1;
                        lastMaxPoint = (maxPlacementPoint.Item1 + lastTestPoint.Item1 - testPointLocation.Item1, maxPlacementPoint.Item2 + lastTestPoint.Item2 - testPointLocation.Item2);
                        lastMinPoint = (minPlacementPoint.Item1 + lastTestPoint.Item1 - testPointLocation.Item1, minPlacementPoint.Item2 + lastTestPoint.Item2 - testPointLocation.Item2);
                        break;
                    }

                    lastMaxPoint = maxPlacementPoint;
                    lastMinPoint = minPlacementPoint;
                    lastTestPoint = testPointLocation;
                    movedDistanceFromOrigin = 1;
                    xDirValue = Convert.ToInt32(nextMovement.X);
                    yDirValue = Convert.ToInt32(nextMovement.Y);
                }
                else
                {
                    lastUsedValue = fastBitmap.BlackRatioInRect(lastMaxPoint, lastMinPoint);
                    allPercentages.Add((lastTestPoint, lastUsedValue));
                    if (lastUsedValue < minimumWantedValue)
                    {
                        break;
                    }

                    lastMaxPoint = (maxPlacementPoint.Item1 + (xDirValue * movedDistanceFromOrigin), maxPlacementPoint.Item2 - (yDirValue * movedDistanceFromOrigin));
                    lastMinPoint = (minPlacementPoint.Item1 + (xDirValue * movedDistanceFromOrigin), minPlacementPoint.Item2 - (yDirValue * movedDistanceFromOrigin));
                    lastTestPoint = (testPointLocation.Item1 + (xDirValue * movedDistanceFromOrigin), testPointLocation.Item2 - (yDirValue * movedDistanceFromOrigin));
                    movedDistanceFromOrigin++;
                }
            }

            // The final box is painted black, so later tag searches on this bitmap treat it as
            // taken.
            fastBitmap.PaintRectBlack(lastMaxPoint, lastMinPoint);
        }

        var returnPoint = possibleTagPoint;
        // The point is converted back only when the anchor pixel moved. Otherwise the original
        // point, including its Z, is returned.
        if (lastTestPoint.Item1 != testPointLocation.Item1 || lastTestPoint.Item2 != testPointLocation.Item2)
        {
            returnPoint = PixelPointToRevitPoint(view, annotationCollision, lastTestPoint);
        }

        return returnPoint;
    }

    private static double PixelWidthInRevitCoordinates(int widthPixels, double bottomCurveLength)
    {
        var singlePixel = bottomCurveLength / widthPixels;
        return singlePixel;
    }

    /// <summary>
    /// The given direction is tried first, then its reverse. Plan views add rotations by π/4, 3π/4,
    /// 5π/4 and 7π/4, and for categories other than walls and duct curves they also add the two
    /// perpendiculars. Walls and duct curves get 6 entries and other categories get 8.
    /// </summary>
    private static List<XYZ> GetTagMovementsBasedOnCategoryAndViewType(View view, XYZ movementDirection, int categoryId, ViewType viewType)
    {
        var directions = new List<XYZ>();
        directions.Add(movementDirection);
        if (viewType == ViewType.FloorPlan || viewType == ViewType.CeilingPlan || viewType == ViewType.AreaPlan || viewType == ViewType.EngineeringPlan)
        {
            if (categoryId.Equals((int)BuiltInCategory.OST_Walls) || categoryId.Equals((int)BuiltInCategory.OST_DuctCurves))
            {
                directions.Add(movementDirection.RotateUnitVector2D(Math.PI));
                directions.Add(movementDirection.RotateUnitVector2D(Math.PI / 4));
                directions.Add(movementDirection.RotateUnitVector2D(3 * Math.PI / 4));
                directions.Add(movementDirection.RotateUnitVector2D(5 * Math.PI / 4));
                directions.Add(movementDirection.RotateUnitVector2D(7 * Math.PI / 4));
            }
            else
            {
                directions.Add(movementDirection.RotateUnitVector2D(Math.PI));
                directions.Add(movementDirection.RotateUnitVector2D(3 * Math.PI / 2));
                directions.Add(movementDirection.RotateUnitVector2D(Math.PI / 2));
                directions.Add(movementDirection.RotateUnitVector2D(Math.PI / 4));
                directions.Add(movementDirection.RotateUnitVector2D(3 * Math.PI / 4));
                directions.Add(movementDirection.RotateUnitVector2D(5 * Math.PI / 4));
                directions.Add(movementDirection.RotateUnitVector2D(7 * Math.PI / 4));
            }

            return directions;
        }

        directions.Add(movementDirection.RotateUnitVector2D(Math.PI));
        // In other views, X and Y come from RightDirection and Z is ±1. IsTagPointFree rounds only
        // the X and Y of these vectors.
        directions.Add(new XYZ(view.RightDirection.X, view.RightDirection.Y, 1));
        directions.Add(new XYZ(-view.RightDirection.X, -view.RightDirection.Y, 1));
        directions.Add(new XYZ(-view.RightDirection.X, -view.RightDirection.Y, -1));
        directions.Add(new XYZ(view.RightDirection.X, view.RightDirection.Y, -1));
        return directions;
    }
}
