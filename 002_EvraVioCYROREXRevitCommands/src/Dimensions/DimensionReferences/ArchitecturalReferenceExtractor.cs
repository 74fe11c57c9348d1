/*
 * Builds Revit ReferenceArray collections that dimension commands use to place dimensions on
 * walls, curtain mullions and grid lines, casework, railings, doors, windows and rooms.
 * GetWallDimensionReferences and GetRoomReferences walk a DimensionRefinery's elements and pass
 * wall elements to GetWallLayerDimensionReferences, which maps integer codes to per-layer getters.
 * The finish-face getters take side faces from HostObjectUtils, and
 * ShouldOverrideReferenceForGraphics can swap the side based on wall direction and flip. For
 * linked elements, references are rebuilt in the current document from stable representation
 * strings. The core-face and casework getters change the document temporarily, through trial
 * dimensions or sketch planes, inside transactions that they roll back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.ModelBeingDimensioned.Dimensions;
using Autodesk.Revit.DB;


namespace EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences
{
    /// <summary>
    /// Holds no state. Each call builds and returns a new collection, and its context comes only
    /// from the parameters and from RevitState.Document.
    /// </summary>
    public static class ArchitecturalReferenceExtractor
    {
        /// <summary>
        /// Failure preprocessor for the probing transactions. DeleteAllWarnings removes warnings
        /// raised by trial dimensions so they do not interrupt the command, and Continue lets
        /// failure processing go on. Errors are not deleted, because DeleteAllWarnings only touches
        /// warnings.
        /// </summary>
        public class HidePasteErrorsPreprocessor : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                failuresAccessor.DeleteAllWarnings();

                return FailureProcessingResult.Continue;
            }
        }

        /// <summary>
        /// For each element, a picked edge takes priority, then a picked face, and only then the
        /// wall-layer references chosen by the codes. For example, with referenceSelected {0, 2},
        /// an element with no edge or face adds its wall centerline and then its exterior
        /// finish-face reference. The refinery's OverrideReferenceForGraphics flag is passed to
        /// every layer lookup.
        /// </summary>
        public static ReferenceArray GetWallDimensionReferences(View view, DimensionRefinery dimensionRefinery,
            List<int> referenceSelected)
        {
            var elements = dimensionRefinery.ElementsBeingDimensioned;

            var referenceArray = new ReferenceArray();

            foreach (var element in elements)
                if (element.Edge != null)
                {
                    referenceArray.Append(element.Edge.Reference);
                }
                else if (element.Face != null)
                {
                    referenceArray.Append(element.Face.Reference);
                }
                else
                {
                    if (element is WallDimElement wallElement && wallElement.UseStoredReference)
                    {
                        var storedReference = wallElement.StoredReference;
                        List<DimElement> elementsBeingDimensioned = new List<DimElement>() { element };
                        // The stored value is cast to int so it uses the same numbering as the
                        // switch in GetWallLayerDimensionReferences, where 0 means centerline, 1
                        // means core centerline, and so on.
                        var referenceList = new List<int>() { (int)wallElement.StoredReference };
                        foreach (var reference in GetWallLayerDimensionReferences(view, dimensionRefinery,
                                     elementsBeingDimensioned, referenceList,
                                     dimensionRefinery.OverrideReferenceForGraphics))
                            referenceArray.Append(reference);
                        // Skips the general pass below, so a wall using its stored reference adds
                        // only that one layer and ignores referenceSelected.
                        continue;
                    }

                    foreach (var reference in GetWallLayerDimensionReferences(view, dimensionRefinery,
                                 new List<DimElement>() { element }, referenceSelected,
                                 dimensionRefinery.OverrideReferenceForGraphics)) referenceArray.Append(reference);
                }

            return referenceArray;
        }

        /// <summary>
        /// Processes the codes in list order and appends every result to one array, so repeated
        /// codes add repeated references and an empty list returns an empty array. Any code outside
        /// 0 to 8 falls back to the wall centerline. For example, {1, 99} yields the core
        /// centerline and then the wall centerline. Codes 4 and 5 open and roll back their own
        /// transaction, so this method must not run while another transaction on the same document
        /// is open.
        /// </summary>
        public static ReferenceArray GetWallLayerDimensionReferences(View view, DimensionRefinery dimensionRefinery,
            IList<DimElement> elementsBeingDimension, List<int> referenceSelected, bool overrideReferenceForGraphics)
        {
            var references = new ReferenceArray();

            foreach (var reference in referenceSelected)
                switch (reference)
                {
                    case 0:
                        // AddWallReferencesToArray appends in place and returns the same instance,
                        // so this reassignment keeps the same array.
                        references = AddWallReferencesToArray(references,
                            GetWallCenterLineReferences(elementsBeingDimension));
                        break;
                    case 1:
                        references = AddWallReferencesToArray(references,
                            GetWallCoreCenterLineReferences(elementsBeingDimension));
                        break;
                    case 2:
                        references = AddWallReferencesToArray(references,
                            GetWallFinishFaceExteriorReferences(elementsBeingDimension,
                                overrideReferenceForGraphics));
                        break;
                    case 3:
                        references = AddWallReferencesToArray(references,
                            GetWallFinishFaceInteriorReferences(elementsBeingDimension,
                                overrideReferenceForGraphics));
                        break;
                    case 4:
                        references = AddWallReferencesToArray(references,
                            GetWallCoreExteriorReferencesWithOverrideSetting(view, dimensionRefinery,
                                elementsBeingDimension, overrideReferenceForGraphics));
                        break;
                    case 5:
                        references = AddWallReferencesToArray(references,
                            GetWallCoreInteriorReferencesWithOverrideSetting(view, dimensionRefinery,
                                elementsBeingDimension, overrideReferenceForGraphics));
                        break;
                    case 6: // Wall Sweeps
                        // Unlike the other cases, this one does not read wall geometry. It only
                        // takes each element's picked edge or face.
                        references =
                            AddWallReferencesToArray(references, GetWallSectionReferences(elementsBeingDimension));
                        break;
                    case 7: // Mullion Face to Face
                        references = AddWallReferencesToArray(references,
                            GetMullionWidthsReferences(view, elementsBeingDimension));
                        break;
                    case 8: // Mullion Centerline
                        // The refinery's dimension line is needed because the mullion getter
                        // removes duplicates by Z or by plan position, depending on whether that
                        // line is vertical.
                        references = AddWallReferencesToArray(references,
                            GetMullionCenterLineReferences(elementsBeingDimension, dimensionRefinery.Line));
                        break;
                    default:
                        references = AddWallReferencesToArray(references,
                            GetWallCenterLineReferences(elementsBeingDimension));
                        break;
                }

            return references;
        }

        /// <summary>
        /// Appends each non-null entry of the second array to the first and returns the first, so a
        /// getter that yields no reference for an element adds no empty slot.
        /// </summary>
        private static ReferenceArray AddWallReferencesToArray(ReferenceArray referenceArray,
            ReferenceArray referenceArrayToAdd)
        {
            foreach (Reference reference in referenceArrayToAdd)
                if (reference != null)
                {
                    referenceArray.Append(reference);
                }

            return referenceArray;
        }

        /// <summary>
        /// Looks for the planar face of the wall's solid geometry that lies at the core boundary on
        /// the given side, and returns null when no face matches. The expected offset from the
        /// centre of the assembly comes from GetBoundaryOffsetFromCenter. Each face parallel to the
        /// wall orientation is then measured from the midpoint of the location curve along that
        /// orientation and compared with a tolerance of 0.0001 feet.
        /// </summary>
        private static Reference? FindCoreBoundaryFaceReference(Wall wall, ShellLayerType side)
        {
            var cs = wall.WallType.GetCompoundStructure();
            int boundaryIndex = cs.GetCoreBoundaryLayerIndex(side);
            double boundaryOffsetFromCenter = GetBoundaryOffsetFromCenter(cs, boundaryIndex);

            // ComputeReferences is required, or planar.Reference would not be available for
            // dimensioning. Fine detail level makes the layer faces part of the geometry.
            var opt = new Options { ComputeReferences = true, DetailLevel = ViewDetailLevel.Fine };
            var geo = wall.get_Geometry(opt);
            var wallNormal = wall.Orientation;
            // Normalized parameter 0.5 gives the midpoint of the location curve, which the face
            // offsets are measured from.
            var midPoint = (wall.Location as LocationCurve).Curve.Evaluate(0.5, true);

            foreach (var obj in geo)
            {
                if (obj is Solid solid && solid.Faces.Size > 0)
                    foreach (Face face in solid.Faces)
                    {
                        // The absolute dot product is compared with 1, so faces whose normal
                        // points either way along the wall orientation are accepted.
                        if (face is PlanarFace planar &&
                            Math.Abs(Math.Abs(planar.FaceNormal.DotProduct(wallNormal)) - 1) < 0.0001)
                        {
                            var projectedOffset = (planar.Origin - midPoint).DotProduct(wallNormal);
                            // A flipped wall has its layers mirrored, so the expected offset
                            // changes sign. For example, with a boundary offset of -0.25, a
                            // flipped wall looks for a face at +0.25.
                            if (Math.Abs(projectedOffset - (wall.Flipped ? -boundaryOffsetFromCenter : boundaryOffsetFromCenter)) < 0.0001)
                                return planar.Reference;
                        }
                    }
            }

            return null;
        }

        /// <summary>
        /// Sums the widths of the layers before boundaryIndex, in compound-structure order, and
        /// subtracts half the total width, giving the signed offset from the middle of the
        /// assembly. For example, layers 0.1, 0.5 and 0.1 (total 0.7) with boundaryIndex 1 give 0.1
        /// - 0.35 = -0.25. Index 0 gives -0.35, which is the outer face itself.
        /// </summary>
        private static double GetBoundaryOffsetFromCenter(CompoundStructure cs, int boundaryIndex)
        {
            double totalWidth = cs.GetWidth();
            double offsetFromStart = 0;

            for (int i = 0; i < boundaryIndex; i++)
                offsetFromStart += cs.GetLayerWidth(i);

            return offsetFromStart - (totalWidth / 2);
        }

        /// <summary>
        /// For each element that has a model element, builds two stable representation strings from
        /// its UniqueId and fixed indices, parses both and appends them, so each mullion adds a
        /// pair of references. Elements without a model element are skipped.
        /// </summary>
        public static ReferenceArray GetMullionWidthsReferences(View view, IList<DimElement> elements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var element in elements)
                if (element.ModelElement != null && element.ModelElement.Element != null)
                {
                    // The placeholders are filled as UniqueId, index 0, INSTANCE, UniqueId again,
                    // a surface index and SURFACE. The two strings differ only in the fifth field.
                    var stableRepresentationString = "{0}:{1}:{2}:{3}:{4}:{5}";
                    var elementUniqueId = element.ModelElement.Element.UniqueId;
                    var instanceRef = "INSTANCE";
                    var surface = "SURFACE";
                    var surfaceIndex = 0;
                    var surfaceIndex1 = 13;
                    var surfaceIndex2 = 5;

                    var mullionOneStableRepresentation = string.Format(stableRepresentationString,
                        elementUniqueId, surfaceIndex, instanceRef, elementUniqueId, surfaceIndex1, surface);
                    var mullionTwoStableRepresentation = string.Format(stableRepresentationString,
                        elementUniqueId, surfaceIndex, instanceRef, elementUniqueId, surfaceIndex2, surface);

                    // Parsed against the view's document, whereas the wall getters parse against
                    // RevitState.Document.
                    referenceArray.Append(Reference.ParseFromStableRepresentation(view.Document,
                        mullionOneStableRepresentation));
                    referenceArray.Append(Reference.ParseFromStableRepresentation(view.Document,
                        mullionTwoStableRepresentation));
                }

            return referenceArray;
        }

        /// <summary>
        /// Picked faces are appended directly. For curtain grid lines, every line segment in the
        /// grid line geometry is examined, and a segment's reference is appended only if its start
        /// point has not been seen before. For a vertical dimension line, the key is the exact
        /// start Z. Otherwise it is the start (Y, X), each rounded to two decimals.
        /// </summary>
        public static ReferenceArray GetMullionCenterLineReferences(IList<DimElement> elementsBeingDimension,
            Line dimensionLine)
        {
            var referenceArray = new ReferenceArray();

            var endPointsList = new List<double>();

            var dimensionLineIsVertical = dimensionLine.Direction.IsParallel(XYZ.BasisZ);

            // IncludeNonVisibleObjects makes grid line segments that are not drawn still come back
            // as Line objects.
            var geom = new Options
                { ComputeReferences = true, IncludeNonVisibleObjects = true };

            // Both duplicate lists live outside the element loop, so duplicates are removed across
            // the whole selection, not per grid line.
            var endPoints = new List<(double y, double x)>();


            foreach (var dimElement in elementsBeingDimension)
                if (dimElement.Face != null)
                {
                    referenceArray.Append(dimElement.Face.Reference);
                }
                else if (dimElement.ModelElement != null && dimElement.ModelElement.Element is CurtainGridLine
                    cgl)
                {
                    var gec = cgl.get_Geometry(geom);

                    foreach (var geomObject in gec)
                        if (geomObject is Line line)
                        {
                            if (!dimensionLineIsVertical)
                            {
                                // For example, segments starting at (X 3.001, Y 10.004) and (X
                                // 2.998, Y 10.0) both round to the key (10.00, 3.00), so only the
                                // first segment's reference is kept.
                                if (!endPoints.Contains((Math.Round(line.GetEndPoint(0).Y, 2),
                                        Math.Round(line.GetEndPoint(0).X, 2))))
                                {
                                    referenceArray.Append(line.Reference);
                                    endPoints.Add((Math.Round(line.GetEndPoint(0).Y, 2),
                                        Math.Round(line.GetEndPoint(0).X, 2)));
                                }

                                continue;
                            }

                            // No rounding is applied here, so only segments starting at exactly
                            // the same elevation count as duplicates.
                            if (endPointsList.Contains(line.GetEndPoint(0).Z)) continue;

                            referenceArray.Append(line.Reference);

                            endPointsList.Add(line.GetEndPoint(0).Z);
                        }
                }

            return referenceArray;
        }

        /// <summary>
        /// Each non-null element adds its picked edge, or else its picked face. Elements with
        /// neither add nothing.
        /// </summary>
        public static ReferenceArray GetWallSectionReferences(IList<DimElement> elements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var element in elements)
                if (element != null)
                {
                    if (element.Edge != null)
                    {
                        referenceArray.Append(element.Edge.Reference);
                    }
                    else if (element.Face != null)
                    {
                        referenceArray.Append(element.Face.Reference);
                    }
                }

            return referenceArray;
        }

        /// <summary>
        /// Curtain walls use the wall reference line code instead of the core centerline code.
        /// Either way, the stable string is built by ReferenceExtractorUtil and parsed against
        /// RevitState.Document. Elements that are not walls add nothing.
        /// </summary>
        public static ReferenceArray GetWallCoreCenterLineReferences(IList<DimElement> elements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in elements)
                if (dimElement.ModelElement != null)
                    if (dimElement.ModelElement.Element is Wall wall)
                    {
                        // Walls whose curve is an Arc are skipped, so curved walls never get a
                        // reference from this method.
                        if (wall.GetCurve() is Arc) continue;

                        var wallReferenceStableRepresentationString = wall.WallType.Kind != WallKind.Curtain
                            ? ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement,
                                (int)WallSurfaceTypes.WallCoreCenterLine)
                            : ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement,
                                (int)WallSurfaceTypes.WallReferenceLine);
                        var reference = Reference.ParseFromStableRepresentation(RevitState.Document,
                            wallReferenceStableRepresentationString);
                        referenceArray.Append(reference);
                    }
            return referenceArray;
        }

        /// <summary>
        /// Same lookup as the core centerline method, but every straight wall, including curtain
        /// walls, uses the wall reference line code.
        /// </summary>
        public static ReferenceArray GetWallCenterLineReferences(IList<DimElement> elements)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in elements)
                if (dimElement.ModelElement != null)
                    if (dimElement.ModelElement.Element is Wall wall)
                    {
                        if (wall.GetCurve() is Arc) continue;
                        var wallReferenceStableRepresentationString =
                            ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement,
                                (int)WallSurfaceTypes.WallReferenceLine);
                        var reference = Reference.ParseFromStableRepresentation(RevitState.Document,
                            wallReferenceStableRepresentationString);

                        referenceArray.Append(reference);
                    }

            return referenceArray;
        }

        /// <summary>
        /// Collects one interior finish reference per element and drops the elements that give
        /// null.
        /// </summary>
        public static ReferenceArray GetWallFinishFaceInteriorReferences(IList<DimElement> elements,
            bool overrideReferenceForGraphics)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in elements)
            {
                var reference = GetWallFinishFaceInteriorReference(dimElement, overrideReferenceForGraphics);

                if (reference != null)
                    referenceArray.Append(reference);
            }

            return referenceArray;
        }

        /// <summary>
        /// Returns null when there is no model element, when the element is not a wall, or when the
        /// wall is an arc. A curtain wall gets the stable index 0 reference. Without the override,
        /// the first side face from the Exterior shell layer is returned. With the override,
        /// ShouldOverrideReferenceForGraphics (isExterior true) picks Interior side faces when it
        /// returns true and Exterior ones otherwise. For linked walls, the chosen face is rebuilt
        /// for the current document.
        /// </summary>
        public static Reference? GetWallFinishFaceInteriorReference(DimElement element, bool overrideReferenceForGraphics)
        {
            Wall? wall;
            if (element.ModelElement != null)
                if (element.ModelElement.Element is Wall wallEl)
                    if (wallEl.GetCurve() is not Arc)
                        wall = wallEl;
                    else
                        return null;
                else
                    return null;
            else
                return null;

            var wallLine = wall.Location as LocationCurve;

            var line = wallLine.Curve as Line;
            if (wall.WallType.Kind == WallKind.Curtain)
                return Reference.ParseFromStableRepresentation(RevitState.Document,
                    ReferenceExtractorUtil.GetStableRepresentationString(element.ModelElement, 0));

            if (overrideReferenceForGraphics == false)
            {
                var references = HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Exterior).ToList();
                // A linked wall with no side faces skips the rebuild and falls through to
                // FirstOrDefault, which returns null.
                if (element.ModelElement.IsLinkedElement && references.Any())
                {
                    // For a linked wall, the host document's reference cannot be used directly. A
                    // face index is read from the linked stable representation: the text
                    // after the UniqueId and one separator, up to the next. The reference is then
                    // rebuilt for the current document with that index.
                    var reference = references.FirstOrDefault()
                        .ConvertToStableRepresentation(wall.Document).Remove(0, wall.UniqueId.Length).Split(':')[1];
                    // For example, a linked stable string "UID:5:SURFACE" becomes ":5:SURFACE"
                    // once the UniqueId is removed. Splitting gives "", "5" and "SURFACE", so
                    // index 5 is passed on.
                    return Reference.ParseFromStableRepresentation(RevitState.Document,
                        ReferenceExtractorUtil.GetStableRepresentationString(element.ModelElement,
                            Convert.ToInt32(reference)));
                }

                return references.FirstOrDefault();
            }

            // True from the helper means the opposite shell side from the one used without the
            // override.
            var wallReference =
                ShouldOverrideReferenceForGraphics(wall, line, true)
                    ? HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Interior)
                        .FirstOrDefault()
                    : HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Exterior)
                        .FirstOrDefault();


            // The same index rebuild as above is applied to whichever face the override branch
            // chose.
            if (element.ModelElement.IsLinkedElement)
            {
                var reference = wallReference.ConvertToStableRepresentation(wall.Document)
                    .Remove(0, wall.UniqueId.Length).Split(':')[1];
                wallReference = Reference.ParseFromStableRepresentation(RevitState.Document,
                    ReferenceExtractorUtil.GetStableRepresentationString(element.ModelElement,
                        Convert.ToInt32(reference)));
            }

            return wallReference;
        }

        /// <summary>
        /// Mirrors the interior method with the sides swapped. Without the override it returns the
        /// first Interior side face, and with the override a true result from the helper selects
        /// the Exterior side. Null, non-wall and arc cases return null, and a curtain wall gets
        /// stable index 0.
        /// </summary>
        public static Reference? GetWallFinishFaceExteriorReference(DimElement element, bool overrideReferenceForGraphics)
        {
            Wall? wall;
            if (element.ModelElement != null)
                if (element.ModelElement.Element is Wall wallEl)
                    if (wallEl.GetCurve() is not Arc)
                        wall = wallEl;
                    else
                        return null;
                else
                    return null;
            else
                return null;

            if (wall.WallType.Kind == WallKind.Curtain)
                return Reference.ParseFromStableRepresentation(RevitState.Document,
                    ReferenceExtractorUtil.GetStableRepresentationString(element.ModelElement, 0));

            var wallLine = wall.Location as LocationCurve;

            var line = wallLine.Curve as Line;

            Reference? wallReference;
            if (overrideReferenceForGraphics == false)
            {
                var references = HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Interior).ToList();
                if (element.ModelElement.IsLinkedElement && references.Any())
                {
                    var reference = references.FirstOrDefault()
                        .ConvertToStableRepresentation(wall.Document).Remove(0, wall.UniqueId.Length).Split(':')[1];
                    wallReference = Reference.ParseFromStableRepresentation(RevitState.Document,
                        ReferenceExtractorUtil.GetStableRepresentationString(element.ModelElement,
                            Convert.ToInt32(reference)));
                    return wallReference;
                }

                return references.FirstOrDefault();
            }

            // This holds the chosen face whichever side it comes from: Exterior when the helper
            // returns true, Interior otherwise.
            var interiorReference =
                ShouldOverrideReferenceForGraphics(wall, line, true)
                    ? HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Exterior)
                        .FirstOrDefault()
                    : HostObjectUtils.GetSideFaces((HostObject)wall, ShellLayerType.Interior)
                        .FirstOrDefault();

            if (element.ModelElement.IsLinkedElement)
            {
                var reference = interiorReference.ConvertToStableRepresentation(wall.Document)
                    .Remove(0, wall.UniqueId.Length).Split(':')[1];
                interiorReference = Reference.ParseFromStableRepresentation(RevitState.Document,
                    ReferenceExtractorUtil.GetStableRepresentationString(element.ModelElement,
                        Convert.ToInt32(reference)));
            }

            return interiorReference;
        }

        /// <summary>
        /// Collects one exterior finish reference per element and drops the elements that give
        /// null.
        /// </summary>
        public static ReferenceArray GetWallFinishFaceExteriorReferences(IList<DimElement> elements, bool overrideReferenceForGraphics)
        {
            var referenceArray = new ReferenceArray();

            foreach (var dimElement in elements)
            {
                var reference =  GetWallFinishFaceExteriorReference(dimElement, overrideReferenceForGraphics);
                if (reference != null)
                    referenceArray.Append(reference);
            }

            return referenceArray;
        }

        /// <summary>
        /// The result is always either isExterior or its negation. It depends on the sign of the
        /// line's X (or Y, when X rounds to zero) and on wall.Flipped. Both sub-branches of the
        /// opposite-sign test return the same values, so for non-vertical lines only the sign of X
        /// and Flipped matter. For example, an unflipped wall drawn along +X with isExterior true
        /// returns false, so the default side is kept. The same wall drawn along -X returns true.
        /// </summary>
        private static bool ShouldOverrideReferenceForGraphics(Wall el, Line ln, bool isExterior)
        {
            if (Math.Round(ln.Direction.X, 1) != 0)
            {
                if ((ln.Direction.X >= 0) != (ln.Direction.Y >= 0))
                {
                    if (ln.Direction.X >= 0)
                    {
                        if (!el.Flipped)
                            return !isExterior;

                        return isExterior;
                    }

                    if (el.Flipped)
                        return !isExterior;

                    return isExterior;
                }

                if (ln.Direction.X >= 0)
                {
                    if (!el.Flipped)
                        return !isExterior;

                    return isExterior;
                }

                if (el.Flipped)
                    return !isExterior;

                return isExterior;
            }


            // This branch is reached when X rounds to 0 at one decimal, that is |X| < 0.05, so a
            // direction such as (0.04, 0.999) counts as vertical.
            if (ln.Direction.Y < 0)
            {
                if (!el.Flipped)
                    return !isExterior;

                return isExterior;
            }

            if (el.Flipped)
                return !isExterior;

            return isExterior;
        }

        /// <summary>
        /// Finds a core interior reference for each straight wall. Non-walls, arcs and walls with
        /// no compound structure are skipped, and curtain walls get stable index 0. The target
        /// distance is the total width of the layers before the last core layer index. With the
        /// override and a true helper result, it is instead the width through the first core layer,
        /// inclusive. Starting from the first Interior side face, candidate references are probed
        /// with trial dimensions. When no candidate matches, a side face index is used.
        /// </summary>
        public static ReferenceArray GetWallCoreInteriorReferencesWithOverrideSetting(View view, DimensionRefinery dimensionRefinery,
    IList<DimElement> elements, bool overrideReferenceForGraphics)
        {
            var referenceArray = new ReferenceArray();



            var doc = view.Document;
            // A transaction is needed because trial dimensions modify the document. It is rolled
            // back at the end, so the document is left unchanged.
            using (var t = new Transaction(doc))
            {
                t.Start("Core Interior Probing");

                // Suppress all warnings
                var options = t.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new HidePasteErrorsPreprocessor());
                t.SetFailureHandlingOptions(options);


                foreach (var dimElement in elements)
                {
                    // After this check the pattern variable wall is definitely assigned, since
                    // every other case continues.
                    if (dimElement.ModelElement == null || !(
                            (dimElement.ModelElement.Element is Wall wall && wall.GetCurve() is not Arc)))
                        continue;

                    var line = (wall.Location as LocationCurve)?.Curve as Line;

                    if (wall.WallType.Kind == WallKind.Curtain)
                    {
                        var reference = Reference.ParseFromStableRepresentation(RevitState.Document,
                            ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement, 0));
                        referenceArray.Append(reference);
                        continue;
                    }

                    if (wall.WallType.GetCompoundStructure() == null)
                        continue;

                    // For example, layer widths 0.05, 0.2, 0.4, 0.2 with the last core layer at
                    // index 2 give a target of 0.05 + 0.2 = 0.25 feet.
                    var coreInteriorReference = wall.WallType.GetCompoundStructure().GetLastCoreLayerIndex();

                    var exteriorCoreDimension = 0d;
                    for (var i = 0; i < coreInteriorReference; i++)
                    {
                        exteriorCoreDimension += wall.WallType.GetCompoundStructure().GetLayerWidth(i);
                    }

                    var shouldOverrideReferenceForGraphics = false;

                    if (overrideReferenceForGraphics)
                    {
                        var showExterior = Math.Round(line.Direction.Y, 1);
                        var dir = showExterior.ToString();
                        var showExterior2 = Math.Round(line.Direction.X, 1);
                        var dir2 = showExterior2.ToString();
                        // isExterior is false here, unlike the exterior core method and the
                        // finish-face getters, which pass true.
                        var shouldOverride = ShouldOverrideReferenceForGraphics(wall, line, false);
                        shouldOverrideReferenceForGraphics = shouldOverride;

                        if (shouldOverride)
                        {
                            // The loop includes the first core layer itself (i <= index). With the
                            // layers above and the first core index 2, the target becomes 0.05 +
                            // 0.2 + 0.4 = 0.65 feet.
                            var interiorLayerReference = wall.WallType.GetCompoundStructure().GetFirstCoreLayerIndex();
                            var assemblyThickness = wall.WallType.GetCompoundStructure().GetWidth();

                            var interiorCoreDimension = 0d;

                            for (var i = 0; i <= interiorLayerReference; i++)
                            {
                                interiorCoreDimension += wall.WallType.GetCompoundStructure().GetLayerWidth(i);
                            }

                            exteriorCoreDimension = interiorCoreDimension;
                        }
                    }

                    // Robust approach: Try to find the actual face reference first, then probe
                    Reference? directFaceReference = null;
                    
                    // Any exception leaves directFaceReference null, and the wall then contributes
                    // nothing, because no branch below handles that case.
                    try 
                    {
                        var sideFaces = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior);
                        directFaceReference = sideFaces.FirstOrDefault();
                    }
                    catch {}

                    if (directFaceReference != null)
                    {
                        // Try the direct face reference with offsets
                        Reference? foundReference = null;
                        
                        // Candidates 1 to 15 are tried in order, and the first one whose trial
                        // dimension matches the target wins.
                        var offsets = Enumerable.Range(1, 15).ToList();

                        using (var subTrans = new SubTransaction(doc))
                        {
                            // The sub-transaction groups this wall's trial dimensions so they can
                            // be rolled back before the next wall is probed.
                            subTrans.Start();
                            foreach (var offset in offsets)
                            {
                                try 
                                {
                                    // Create a phantom reference (Extension -9999)
                                    string phantomStr = $"{wall.UniqueId}:-9999:{offset}";
                                    var phantomRef = Reference.ParseFromStableRepresentation(doc, phantomStr);

                                    var refs = new ReferenceArray();
                                    refs.Append(directFaceReference);
                                    refs.Append(phantomRef);
                                    
                                    var dirLine = line;
                                    var dir = dirLine.Direction.Normalize();
                                    var perp = new XYZ(-dir.Y, dir.X, 0);
                                    var pt = dirLine.Evaluate(0.5, true);
                                    var end = pt + perp * 1.0;
                                    var ln = Line.CreateBound(pt, end);
                                    // An invalid candidate reference makes NewDimension throw, and
                                    // the empty catch moves on to the next offset.
                                    var dim = doc.Create.NewDimension(view, ln, refs);

                                    if (dim != null && dim.Value != null)
                                    {
                                        var val = Math.Abs(dim.Value.Value);
                                        // Dimension values are in internal units (feet), the same
                                        // units as the layer widths, and are compared with a
                                        // tolerance of 0.001.
                                        if (Math.Abs(val - exteriorCoreDimension) < 0.001)
                                        {
                                            foundReference = phantomRef;
                                            break;
                                        }
                                    }
                                }
                                catch { }
                            }
                            // The rollback deletes every trial dimension. foundReference was
                            // parsed from a string, so it stays usable after the rollback.
                            subTrans.RollBack();
                        }

                        if (foundReference != null)
                        {
                            referenceArray.Append(foundReference);
                            continue;
                        }
                        else 
                        {
                            // When no probe matched, a side face's index is taken from its stable
                            // representation. The text right after the "UniqueId:" prefix, up to
                            // the next separator, is used.
                            var directStr = directFaceReference.ConvertToStableRepresentation(wall.Document);
                            var sideFaces = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior).ToList();
                            var exteriorStr = sideFaces[0].ConvertToStableRepresentation(wall.Document);
                            var prefix = wall.UniqueId + ":";
                            
                            // The prefix includes the colon, so index 0 of the split is the face
                            // index. For example, "UID:7:SURFACE" becomes "7:SURFACE" and then
                            // "7". The finish-face getters remove only the UniqueId and take index
                            // 1 instead.
                            var dirIndexStr = directStr.Remove(0, prefix.Length).Split(':')[0];
                            var extIndexStr = exteriorStr.Remove(0, prefix.Length).Split(':')[0];
                            
                            var o = Math.Round(line.Direction.Y, 1);
                            var directionString = o.ToString();
                            
                            // With the override in effect, the Interior side face index is used;
                            // otherwise the Exterior side face index is used.
                            var finalIndexStr = shouldOverrideReferenceForGraphics ? dirIndexStr : extIndexStr;
                            
                            // The reference is rebuilt through ReferenceExtractorUtil against
                            // RevitState.Document, in the same way as the linked-wall paths of the
                            // finish-face getters.
                            var reference = Reference.ParseFromStableRepresentation(RevitState.Document,
                                ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement,
                                    Convert.ToInt32(finalIndexStr)));
                                    
                            referenceArray.Append(reference);
                            continue;
                        }
                    }
                }

                // Discards everything the probing left in the outer transaction.
                t.RollBack();
            }



            return referenceArray;
        }

        /// <summary>
        /// Exterior counterpart of the core interior method. The target is the total width of the
        /// layers before the first core layer. With the override and a true helper result
        /// (isExterior true), it is the width through the last core layer, inclusive. Probing still
        /// starts from the first Interior side face. In the fallback, the index choice is the
        /// reverse of the interior method: the Exterior index with the override, the Interior index
        /// otherwise.
        /// </summary>
        public static ReferenceArray GetWallCoreExteriorReferencesWithOverrideSetting(View view, DimensionRefinery dimensionRefinery,
    IList<DimElement> elements, bool overrideReferenceForGraphics)
        {
            var referenceArray = new ReferenceArray();

            var doc = view.Document;
            using (var t = new Transaction(doc))
            {
                t.Start("Core Interior Probing");

                // Suppress all warnings
                var options = t.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new HidePasteErrorsPreprocessor());
                t.SetFailureHandlingOptions(options);

                foreach (var dimElement in elements)
                {
                    if (dimElement.ModelElement == null || !(
                            (dimElement.ModelElement.Element is Wall wall && wall.GetCurve() is not Arc)))
                        continue;

                    var line = (wall.Location as LocationCurve)?.Curve as Line;

                    if (wall.WallType.Kind == WallKind.Curtain)
                    {
                        var reference = Reference.ParseFromStableRepresentation(RevitState.Document,
                            ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement, 0));
                        referenceArray.Append(reference);
                        continue;
                    }

                    if (wall.WallType.GetCompoundStructure() == null)
                        continue;

                    // For example, layers 0.05, 0.2, 0.4, 0.2 with the first core layer at index 1
                    // give a target of 0.05 feet. With the override and the last core index 2, it
                    // becomes 0.05 + 0.2 + 0.4 = 0.65 feet.
                    var coreExteriorReference = wall.WallType.GetCompoundStructure().GetFirstCoreLayerIndex();

                    var exteriorCoreDimension = 0d;
                    for (var i = 0; i < coreExteriorReference; i++)
                    {
                        exteriorCoreDimension += wall.WallType.GetCompoundStructure().GetLayerWidth(i);
                    }

                    var shouldOverrideReferenceForGraphics = false;
                    // The override flag and the helper result are tested together here, so
                    // shouldOverrideReferenceForGraphics is true only when both hold.
                    if (overrideReferenceForGraphics &&
                        ShouldOverrideReferenceForGraphics(wall, line, true))
                    {
                        var exteriorLayerReference = wall.WallType.GetCompoundStructure().GetLastCoreLayerIndex();
                        var assemblyThickness = wall.WallType.GetCompoundStructure().GetWidth();

                        var interiorCoreDimension = 0d;

                        for (var i = 0; i <= exteriorLayerReference; i++)
                        {
                            interiorCoreDimension += wall.WallType.GetCompoundStructure().GetLayerWidth(i);
                        }

                        exteriorCoreDimension = interiorCoreDimension;
                        shouldOverrideReferenceForGraphics = true;

                    }

                    
                    // Robust approach: Try to find the actual face reference first
                    Reference? directFaceReference = null;
                    
                    try 
                    {
                        var sideFaces = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior);
                        directFaceReference = sideFaces.FirstOrDefault();
                    }
                    catch {}

                    if (directFaceReference != null)
                    {
                        // Try the direct face reference with a range of potential offsets
                        Reference? foundReference = null;
                        
                        var offsets = Enumerable.Range(1, 15).ToList();

                        using (var subTrans = new SubTransaction(doc))
                        {
                            subTrans.Start();
                            foreach (var offset in offsets)
                            {
                                try 
                                {
                                    // Create a "phantom" reference that doesn't exist in the doc
                                    string phantomStr = $"{wall.UniqueId}:-9999:{offset}";
                                    var phantomRef = Reference.ParseFromStableRepresentation(doc, phantomStr);

                                    var refs = new ReferenceArray();
                                    refs.Append(directFaceReference);
                                    refs.Append(phantomRef);
                                    
                                    var dirLine = line;
                                    var dir = dirLine.Direction.Normalize();
                                    var perp = new XYZ(-dir.Y, dir.X, 0);
                                    var pt = dirLine.Evaluate(0.5, true);
                                    var end = pt + perp * 1.0;
                                    var ln = Line.CreateBound(pt, end);
                                    var dim = doc.Create.NewDimension(view, ln, refs);

                                    if (dim != null && dim.Value != null)
                                    {
                                        var val = Math.Abs(dim.Value.Value);
                                        if (Math.Abs(val - exteriorCoreDimension) < 0.001)
                                        {
                                            foundReference = phantomRef;
                                            break;
                                        }
                                    }
                                }
                                catch { }
                            }
                            subTrans.RollBack();
                        }

                        if (foundReference != null)
                        {
                            referenceArray.Append(foundReference);
                            continue;
                        }
                        else 
                        {
                             var directStr = directFaceReference.ConvertToStableRepresentation(wall.Document);
                             var sideFaces = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior).ToList();
                             var exteriorStr = sideFaces[0].ConvertToStableRepresentation(wall.Document);
                             var prefix = wall.UniqueId + ":";
                             
                             var dirIndexStr = directStr.Remove(0, prefix.Length).Split(':')[0];
                             var extIndexStr = exteriorStr.Remove(0, prefix.Length).Split(':')[0];
                             
                             var o = Math.Round(line.Direction.Y, 1);
                             var directionString = o.ToString();
                             
                             // The index choice is the reverse of the interior method: Exterior
                             // with the override, Interior otherwise.
                             var finalIndexStr = shouldOverrideReferenceForGraphics ? extIndexStr : dirIndexStr;
                             
                             var reference = Reference.ParseFromStableRepresentation(RevitState.Document,
                                ReferenceExtractorUtil.GetStableRepresentationString(dimElement.ModelElement,
                                    Convert.ToInt32(finalIndexStr)));
                                    
                            referenceArray.Append(reference);
                            continue;
                        }
                    }
                }
                
                t.RollBack();
            }

            return referenceArray;
        }

        /// <summary>
        /// Records the midpoint of the wall's straight location line in the refinery settings'
        /// PointsToReviseWallReferences list. The null-forgiving operators mean the wall is
        /// expected to have a Line location.
        /// </summary>
        private static void AddFallbackPoint(Wall? el,  DimensionRefinery refinery)
        {
            var wallLine = el.Location as LocationCurve;

            var curve = wallLine!.Curve as Line;

            var mid = curve!.Evaluate(0.5, true);

            refinery.Settings.PointsToReviseWallReferences.Add(mid);
        }
        
        /// <summary>
        /// Gets each family instance's Left and then Right reference, by name or through
        /// GetSpecialFamilyReference for linked elements. A sketch plane is created on each
        /// reference to read its origin, and the reference is kept only if that origin's rounded
        /// coordinate is new. The coordinate is Y when the view's right direction has X rounding to
        /// 0, and X otherwise. The transaction is rolled back, so the sketch planes do not remain.
        /// </summary>
        public static ReferenceArray GetLeftAndRightCaseworkReferences(View view, IList<DimElement> elements)
        {
            var referenceArray = new ReferenceArray();

            List<double> doubles = new();

            using (var trans = TransactionUtilities.SetFailureHandling(new Transaction(view.Document, "Create sketchplane")))
            {
                trans.Start();
                foreach (DimElement element in elements)
                {
                    if (element.ModelElement.Element is not FamilyInstance fi) continue;

                    Reference reference;
                    Line? line;
                    
                    if (element.ModelElement.IsLinkedElement)
                        reference = FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, element.ModelElement, fi, FamilyInstanceReferenceType.Left, out line);
                    else
                        reference = fi.GetReferenceByName("Left");

                    if (reference != null)
                    {
                        // SketchPlane.Create changes the document, which is why this runs inside
                        // the transaction. Its plane origin gives the reference's position.
                        SketchPlane sp = SketchPlane.Create(view.Document, reference);
                    
                        if (sp != null)
                        {
                            XYZ org = sp.GetPlane().Origin;
                        
                            switch (Math.Round(view.RightDirection.X, 1) == 0)
                            {
                                case true:
                                    // Math.Round without digits rounds to whole feet, with ties to
                                    // even. For example, 10.4 and 10.3 both give 10, so the second
                                    // reference is dropped, and 10.5 also gives 10.
                                    if (!doubles.Contains(Math.Round(org.Y)))
                                    {
                                        referenceArray.Append(reference);
                                        doubles.Add(Math.Round(org.Y));
                                    }
                                    break;
                                default:
                                    if (!doubles.Contains(Math.Round(org.X)))
                                    {
                                        referenceArray.Append(reference);
                                        doubles.Add(Math.Round(org.X));
                                    }
                                    break;
                            }
                        }
                    }

                    // Left and Right share the doubles list, so a Right reference at the same
                    // rounded position as any earlier Left or Right reference is dropped.
                    if (element.ModelElement.IsLinkedElement)
                        reference = FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, element.ModelElement, fi, FamilyInstanceReferenceType.Right, out line);
                    else
                        reference = fi.GetReferenceByName("Right");

                    if (reference != null)
                    {
                        SketchPlane sp = SketchPlane.Create(view.Document ,reference);

                        if (sp != null)
                        {
                            XYZ org = sp.GetPlane().Origin;

                            switch (Math.Round(view.RightDirection.X, 1) == 0)
                            {
                                case true:
                                    if (!doubles.Contains(Math.Round(org.Y)))
                                    {
                                        referenceArray.Append(reference);
                                        doubles.Add(Math.Round(org.Y));
                                    }
                                    break;
                                default:
                                    if (!doubles.Contains(Math.Round(org.X)))
                                    {
                                        referenceArray.Append(reference);
                                        doubles.Add(Math.Round(org.X));
                                    }
                                    break;
                            }
                        }
                    }
                }
                trans.RollBack();
            }

            return referenceArray;
        }

        /// <summary>
        /// Same approach as the Left/Right method, using the first Bottom and Top references and
        /// removing duplicates by rounded Z. With startTransaction false, the transaction is
        /// neither started nor rolled back here. The sketch planes are then created in whatever
        /// transaction the caller has open, and they stay there unless the caller rolls back.
        /// </summary>
        public static ReferenceArray GetBottomAndTopCaseworkReferences(View view, IList<DimElement> elements,
            bool startTransaction = true)
        {
            var referenceArray = new ReferenceArray();

            List<double> doubles = new();

            using (var trans = TransactionUtilities.SetFailureHandling(new Transaction(view.Document, "Create sketchplane")))
            {
                if(startTransaction)
                    trans.Start();
                
                foreach (DimElement element in elements)
                {
                    if (element.ModelElement.Element is not FamilyInstance fi) continue;

                    Reference reference;
                    Line? line;
                    
                    if (element.ModelElement.IsLinkedElement)
                        reference = FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, element.ModelElement, fi, FamilyInstanceReferenceType.Bottom, out line);
                    else
                        reference = fi.GetReferences(FamilyInstanceReferenceType.Bottom).FirstOrDefault();
                    
                    if (reference != null)
                    {

                        SketchPlane sp = SketchPlane.Create(view.Document, reference);
                        
                        if (sp != null)
                        {
                            XYZ org = sp.GetPlane().Origin;
                        
                            if (!doubles.Contains(Math.Round(org.Z)))
                            {
                                referenceArray.Append(reference);
                                doubles.Add(Math.Round(org.Z));
                            }
                        }
                    }

                    if (element.ModelElement.IsLinkedElement)
                        reference = FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, element.ModelElement, fi, FamilyInstanceReferenceType.Top, out line);
                    else
                        reference = fi.GetReferences(FamilyInstanceReferenceType.Top).FirstOrDefault();

                    
                    if (reference != null)
                    {
                        SketchPlane sp = SketchPlane.Create(view.Document, reference);

                        if (sp != null)
                        {
                            XYZ org = sp.GetPlane().Origin;

                            if (!doubles.Contains(Math.Round(org.Z)))
                            {
                                referenceArray.Append(reference);
                                doubles.Add(Math.Round(org.Z));
                            }
                        }
                    }
                }
                if(startTransaction)
                    trans.RollBack();
            }

            return referenceArray;
        }

        /// <summary>
        /// The decision is based only on the first element. An empty list gives an empty array. A
        /// first element with a face sends the whole list to GetFaceReferences. Otherwise the two
        /// end point references of the first element's line are returned, and the remaining
        /// elements are ignored.
        /// </summary>
        public static ReferenceArray GetRailingReferences(IList<DimElement> dimElements)
        {
            var first = dimElements.FirstOrDefault();

            if (first == null)
            {
                return new ReferenceArray();
            }

            if (first.Face != null)
            {
                return ReferenceExtractorUtil.GetFaceReferences(dimElements);
            }

            if (first.LineWithEndPointReferences == null)
            {
                return new ReferenceArray();
            }


            var refArray = new ReferenceArray();

            refArray.Append(first.LineWithEndPointReferences.GetEndPointReference(0));
            refArray.Append(first.LineWithEndPointReferences.GetEndPointReference(1));

            return refArray;
        }

        /// <summary>
        /// Views whose up direction is parallel to Z go to the elevation variant. Otherwise the
        /// codes are de-duplicated. With exactly one distinct code, only the count matters: each
        /// element adds its family reference of the type found by DoesReferencePlaneExistInFamily.
        /// With any other count, each element adds its rough opening pair, but only when both
        /// references were found.
        /// </summary>
        public static ReferenceArray GetDoorOrWindowReferences(View view, IList<DimElement> dimElements,
            Line dimensionLine, List<int> references)
        {
            if (view.UpDirection.IsParallel(XYZ.BasisZ))
                return GetDoorOrWindowElevationReferences(view, dimElements, dimensionLine);

            var referenceArray = new ReferenceArray();

            // Reassigns the local parameter only, so the caller's list is not changed.
            references = references.Distinct().ToList();

            foreach (var dimElement in dimElements)
            {
                if (references.Count.Equals(1))
                {
                    if (FamilyInstanceReferenceExtractor.DoesReferencePlaneExistInFamily(
                            dimElement.ModelElement.Element as FamilyInstance,
                            1, out var refType))
                    {
                        referenceArray.Append(FamilyInstanceReferenceExtractor.GetSpecialFamilyReference
                        (view, dimElement.ModelElement, dimElement.ModelElement.Element as FamilyInstance, refType,
                            out var line));
                    }
                }
                else
                {
                    var rList = GetRoughOpeningsDoorOrWindowReference(view, dimElement);

                    if (rList.Count == 2)
                        foreach (var roughOpeningReference in rList)
                        {
                            referenceArray.Append(roughOpeningReference);
                        }
                }
            }

            return referenceArray;
        }

        /// <summary>
        /// Looks only at the first element and returns an empty array unless it is a family
        /// instance. For a vertical dimension line, three sources are tried in turn: symbol
        /// geometry lines, then instance geometry lines, then the host wall's horizontal edges. A
        /// horizontal dimension line uses the rough opening references of the first element.
        /// </summary>
        public static ReferenceArray GetDoorOrWindowElevationReferences(View view, IList<DimElement> dimElements,
            Line dimensionLine)
        {
            var first = dimElements.FirstOrDefault();
            FamilyInstance? fi = null;

            if (first != null && first.ModelElement != null)
            {
                fi = first.ModelElement.Element as FamilyInstance;
                if (fi == null) return new ReferenceArray();
            }

            if (fi == null) return new ReferenceArray();

            var refArray = new ReferenceArray();

            if (dimensionLine.Direction.IsParallel(XYZ.BasisZ))
            {
                // The View option limits geometry to what this view shows, and
                // IncludeNonVisibleObjects also returns lines that are not drawn.
                var geometryElement = fi.get_Geometry(new Options
                    { ComputeReferences = true, IncludeNonVisibleObjects = true, View = view });

                foreach (var obj in geometryElement)
                    if (obj is GeometryInstance gi)
                    {
                        var geometryLines = gi.GetSymbolGeometry()!
                            .OfType<Line>()
                            .Where(l => l.Reference != null && l.Direction.IsParallel(view.RightDirection))
                            .ToList();

                        if (geometryLines.Any())
                        {
                            // The lines are sorted by origin Z, and the lowest and highest give
                            // the bottom and top references. With a single line, First and Last
                            // are the same, so it is appended twice.
                            var sortedGeometryLines = geometryLines.OrderBy(x => x.Origin.Z)
                                .ToList();
                            refArray.Append(sortedGeometryLines.First().Reference);
                            refArray.Append(sortedGeometryLines.Last().Reference);

                            return refArray;
                        }
                    }

                // Second source: instance geometry, keeping only element geometry lines with a
                // reference that run along the view's right direction.
                foreach (var obj in geometryElement)
                    if (obj is GeometryInstance instance)
                    {
                        var geometryLines = instance.GetInstanceGeometry()
                            .OfType<Line>()
                            .Where(l => l.IsElementGeometry && l.Reference != null &&
                                        l.Direction.IsParallel(view.RightDirection))
                            .ToList();

                        if (geometryLines.Any())
                        {
                            var sortedGeometryLines = geometryLines.OrderBy(x => x.Origin.Z)
                                .ToList();
                            refArray.Append(sortedGeometryLines.First().Reference);
                            refArray.Append(sortedGeometryLines.Last().Reference);

                            return refArray;
                        }
                    }

                // Last source: horizontal edges of the host wall, limited to those near the
                // instance's view bounding box.
                if (fi.Host is Wall hostWallOpt3)
                {
                    WallUtil.GetWallEdges(hostWallOpt3, out var horizontalEdges, out _);

                    var bbox = fi.get_BoundingBox(view);
                    if (bbox != null && horizontalEdges.Any())
                    {
                        // Find edges that are spatially close to the family instance
                        // Use the family instance's bounding box midpoint for comparison
                        var bboxMidXY = new XYZ(
                            (bbox.Min.X + bbox.Max.X) / 2,
                            (bbox.Min.Y + bbox.Max.Y) / 2,
                            0
                        );

                        var nearbyEdges = horizontalEdges.Where(e =>
                        {
                            if (e.Reference == null) return false;
                            var curve = e.AsCurve();
                            var edgeMidXY = new XYZ(
                                (curve.GetEndPoint(0).X + curve.GetEndPoint(1).X) / 2,
                                (curve.GetEndPoint(0).Y + curve.GetEndPoint(1).Y) / 2,
                                0
                            );
                            // Check if edge is within reasonable distance of family instance bbox
                            var dist = (bbox.Max.X - bbox.Min.X + bbox.Max.Y - bbox.Min.Y) / 2;
                            return edgeMidXY.DistanceTo(bboxMidXY) <= dist + 1;
                        }).ToList();

                        // If no nearby edges found, fall back to all edges with reference
                        if (!nearbyEdges.Any())
                        {
                            nearbyEdges = horizontalEdges.Where(e => e.Reference != null).ToList();
                        }

                        // The top edge is the one whose start Z is nearest the box top. The bottom
                        // edge is the one nearest the box bottom, excluding any edge whose stable
                        // representation equals the top edge's, so one edge cannot fill both
                        // roles.
                        var topEdge = nearbyEdges.OrderBy(e =>
                                Math.Abs(e.AsCurve().GetEndPoint(0).Z - bbox.Max.Z))
                            .FirstOrDefault();
                        var bottomEdge = nearbyEdges.OrderBy(e =>
                                Math.Abs(e.AsCurve().GetEndPoint(0).Z - bbox.Min.Z))
                            .Where(e => topEdge == null ||
                                        !e.Reference.ConvertToStableRepresentation(hostWallOpt3.Document).Equals(
                                            topEdge.Reference.ConvertToStableRepresentation(hostWallOpt3.Document)))
                            .FirstOrDefault();

                        if (topEdge != null)
                        {
                            refArray.Append(topEdge.Reference);
                        }

                        if (bottomEdge != null)
                        {
                            refArray.Append(bottomEdge.Reference);
                        }
                    }
                }

                // If none of the three sources produced references, this returns an empty array.
                return refArray;
            }

            var references = GetRoughOpeningsDoorOrWindowReference(view, first);

            if (!references.Any())
            {
                return refArray;
            }

            foreach (var reference in references)
            {
                refArray.Append(reference);
            }


            return refArray;
        }

        /// <summary>
        /// Returns up to two references that flank a wall-hosted opening. The width comes from the
        /// top wall edge above the opening, or from GENERIC_WIDTH on the instance and then on its
        /// type. Two probe points are set half that width to either side of the midpoint, along the
        /// wall. Planar wall faces within 0.5 feet of either point are collected, stopping at two.
        /// When fewer than two are found, the interior edges nearest each point are used instead.
        /// Elements that are not family instances, unhosted openings and non-point locations return
        /// an empty list.
        /// </summary>
        public static List<Reference> GetRoughOpeningsDoorOrWindowReference(View view,
            DimElement dimElement)
        {
            Wall? hostWall = null;

            if (dimElement.ModelElement.Element is FamilyInstance fi)
            {
                hostWall = fi.Host as Wall;
                if (hostWall == null)
                    return new List<Reference>();
            }
            else
                return new List<Reference>();

            var refs = new List<Reference>();

            LocationCurve? wallLocation;

            if (fi.Location is LocationPoint locationPoint)
            {
                wallLocation = hostWall.Location as LocationCurve;

                if (wallLocation == null)
                    return refs;
            }
            else
            {
                return refs;
            }

            WallUtil.GetWallEdges(hostWall, out var exteriorEdges, out var interiorEdges);

            WallUtil.GetWallFaces(hostWall, out _, out _, out var faces);

            if (!faces.Any())
                return refs;

            var topEdge = FamilyInstanceReferenceExtractor.GetFamilyInstanceTopWallEdge(view, fi, exteriorEdges);

            var woWidth = topEdge != null
                ? topEdge.Length
                : (fi.get_Parameter(BuiltInParameter.GENERIC_WIDTH)
                   ?? fi.Symbol.get_Parameter(BuiltInParameter.GENERIC_WIDTH)).AsDouble();

            // The top edge midpoint is preferred over the insertion point when the edge exists.
            var midpoint = topEdge != null ? topEdge.Midpoint() : locationPoint.Point;

            // Calculate points to the left and right of the window opening
            var rightPoint = midpoint
                .MovePointByVectorAndDistance(wallLocation.Curve.Direction(), woWidth / 2);

            // For example, a width of 3 feet places the probe points 1.5 feet to either side of
            // the midpoint, along the wall's direction.
            var leftPoint = midpoint
                .MovePointByVectorAndDistance(wallLocation.Curve.CreateReversed().Direction(), (woWidth / 2));

            foreach (var face in faces)
            {
                if (face is not PlanarFace planarFace) continue;

                // The face origin takes the probe point's Z, so only the plan distance counts
                // against the 0.5 foot tolerance.
                var faceOrigin =
                    new XYZ(planarFace.Origin.X,
                        planarFace.Origin.Y, rightPoint.Z);

                if (faceOrigin.DistanceTo(rightPoint) < 0.5 ||
                    faceOrigin.DistanceTo(leftPoint) < 0.5)
                {
                    refs.Add(face.Reference);

                    if (refs.Count == 2)
                    {
                        return refs;
                    }
                }
            }

            // With fewer than two faces, the interior edges closest to each probe point are used.
            // With no interior edges, the faces found so far are returned.
            if (refs.Count > 1) return refs;
            if (!interiorEdges.Any()) return refs;

            // Each list is sorted by distance from one probe point, so the first entry is the
            // interior edge nearest that side.
            var sortedInterior = interiorEdges.OrderBy(e => e.AsCurve().Distance(rightPoint)).ToList();
            var sortedInterior2 = interiorEdges.OrderBy(e => e.AsCurve().Distance(leftPoint)).ToList();

            // Any single face found earlier is replaced, so the result is two edge references. The
            // same edge appears twice if it is nearest to both points.
            refs = new List<Reference>();
            refs.Add(sortedInterior.FirstOrDefault().Reference);
            refs.Add(sortedInterior2.FirstOrDefault().Reference);

            return refs;
        }

        /// <summary>
        /// Each wall element goes through GetWallLayerDimensionReferences with its StoredReference
        /// code and the override off, and only the first resulting reference is kept. Other
        /// elements use ReferenceExtractorUtil.GetElementReference, and null results are skipped.
        /// </summary>
        public static ReferenceArray GetRoomReferences(View view, DimensionRefinery dimensionRefinery)
        {
            var referenceArray = new ReferenceArray();

            foreach (var element in dimensionRefinery.ElementsBeingDimensioned)
                if (element is WallDimElement wallElement)
                {
                    var reference = new List<int>() { (int)wallElement.StoredReference };
                    var wallRef = GetWallLayerDimensionReferences(view, dimensionRefinery,
                        new List<DimElement>() { wallElement }, reference, false);

                    // Codes that return a pair, such as the mullion face-to-face pair, contribute
                    // only their first reference here.
                    if (wallRef != null && wallRef.Size >= 1) referenceArray.Append(wallRef[0]);
                }
                else
                {
                    var reference = ReferenceExtractorUtil.GetElementReference(element, view);

                    if (reference != null)
                        referenceArray.Append(reference);
                }

            return referenceArray;
        }
    }
}
