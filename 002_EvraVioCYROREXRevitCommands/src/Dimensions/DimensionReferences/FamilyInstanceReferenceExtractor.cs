/*
 * Builds Revit dimension references for family instances from their stored reference types, named
 * reference planes and planar faces. GetFamilyInstanceReferences is the main entry point: it first
 * gathers named reference planes, then picks a strategy by category id, view type and
 * DimensionReferenceType. GetSpecialFamilyReference and GetCustomReferencePlaneByName find the
 * symbol-geometry line whose stable representation matches the requested reference, move it into
 * model space, fit it to the view with AdjustReferenceLineForView, and rebuild the reference
 * through the link instance for linked elements. The face path walks nested geometry and keeps the
 * outermost two faces along the dimension line.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences;
/// <summary>
/// Holds no state; the stable-representation dedup and linked-reference parsing go through
/// RevitState.Document, so it must be the document the dimension is created in.
/// </summary>
public static class FamilyInstanceReferenceExtractor
{
    /// <summary>
    /// Returns the reference of the symbol-geometry line that matches the instance's first
    /// reference of refType, and sets referencePlaneLine to that line in model space, fitted to the
    /// view. The result is null when the instance has no such reference, has no GeometryInstance,
    /// no line matches, or the line collapses in this view; referencePlaneLine is null whenever the
    /// result is null.
    /// </summary>
    public static Reference GetSpecialFamilyReference(View view, ModelElement modelElement, FamilyInstance inst, FamilyInstanceReferenceType refType, out Line referencePlaneLine)
    {
        var doc = view.Document;
        // Cleared first so that every early return leaves the out line null.
        referencePlaneLine = null;
        // get the first reference
        Reference refe = inst.GetReferences(refType).FirstOrDefault();
        if (refe == null)
            return null;

        // we need to convert the reference to linear
        string stableReferenceSaved = refe.ConvertToStableRepresentation(inst.Document).Replace("SURFACE", "LINEAR");
        // ComputeReferences gives each line a Reference to compare; IncludeNonVisibleObjects is
        // needed so non-visible lines such as reference plane lines appear in the geometry at all.
        Options options = new Options()
        {
            ComputeReferences = true,
            View = view,
            IncludeNonVisibleObjects = true
        };
        var geomElement = inst.get_Geometry(options);
        // Only the first GeometryInstance at the top level is searched; geometry nested deeper is
        // not walked here.
        var geomInstance = geomElement?.FirstOrDefault(g => g is GeometryInstance) as GeometryInstance;
        if (geomInstance == null)
            return null;

        // Symbol geometry is in family coordinates, which is why a matched line is transformed by
        // the instance's total transform below.
        var symbolGeometry = geomInstance.GetSymbolGeometry();
        if (symbolGeometry == null)
            return null;

        foreach (GeometryObject obj in symbolGeometry)
        {
            if (obj is Line line)
            {
                var geomReference = line.Reference;
                if (geomReference == null) continue;
                string stableReference = geomReference.ConvertToStableRepresentation(inst.Document);
                // The first line whose stable form equals the rewritten one wins; later lines with
                // the same string are never reached.
                if (stableReference.Equals(stableReferenceSaved))
                {
                    // we need to adjust the points for our view
                    referencePlaneLine = line.CreateTransformed(inst.GetTotalTransform()) as Line;
                    // for the plan view, we need to change the z coordinates. we can ignore the the stored z
                    var normalized = referencePlaneLine.Direction.Normalize();
                    // A null result means the line cannot be drawn usefully in this view; breaking
                    // out then makes the method return null.
                    referencePlaneLine = AdjustReferenceLineForView(view, referencePlaneLine, normalized);
                    if (referencePlaneLine == null)
                        break;

                    // if the division point is the model element, we want to convert the reference so it can be linked correctly to the linked element
                    if (modelElement == null || !modelElement.IsLinkedElement)
                        return geomReference;
                    // convert reference back to one that references the selected element and convert the calculated line object to the linked document
                    var elements = stableReference.Split(':');
                    string linkedElementId = elements[3];
                    var reference_element = modelElement.Element.Document.GetElement(linkedElementId);
                    string reference_string = elements[4];
                    // The seven slots are filled with the link instance UniqueId, "0:RVTLINK", the
                    // selected element's id, 0, "INSTANCE", the resolved element's id and the
                    // copied tail, so the parsed reference points through the link instance into
                    // the linked geometry.
                    string format = $"{{0}}:{{1}}:{{2}}:{{3}}:{{4}}:{{5}}:{{6}}";
                    string link_id = modelElement.RevitLinkInstance.UniqueId;
                    string link_string = $"0:RVTLINK";
                    string instance_string = $"INSTANCE";
                    string base_element_id = modelElement.Element.Id.ToString();
                    string combined = format;
                    object[] value = new object[] { link_id, link_string, base_element_id, 0, instance_string, reference_element.Id, reference_string };
                    var converted_reference = Reference.ParseFromStableRepresentation(RevitState.Document, string.Format(combined, value));
                    // The line is still in linked-document coordinates, so it is moved into the
                    // current document to match the converted reference.
                    var transformed_line = CommandHelpers.TransformCurveToCurrentDocumentCoordinates(modelElement.RevitLinkInstance, referencePlaneLine);
                    referencePlaneLine = transformed_line as Line;
                    return converted_reference;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Plan views: the line is kept when its direction has Z exactly 0, when the view's up
    /// direction is parallel to Z, or when the line is purely vertical; otherwise both ends are
    /// dropped to Z = 0. For example, (0,0,0)-(3,4,5) becomes (0,0,0)-(3,4,0), length 5. Elevation
    /// and section views project the line instead, and other view types get it back unchanged.
    /// </summary>
    private static Line AdjustReferenceLineForView(View view, Line referencePlaneLine, XYZ normalized)
    {
        if (view.ViewType == ViewType.FloorPlan || view.ViewType == ViewType.CeilingPlan || view.ViewType == ViewType.AreaPlan || view.ViewType == ViewType.EngineeringPlan)
        {
            // && binds tighter than ||, so the last test is "X and Y both exactly 0"; the zero
            // checks are exact, so even a tiny nonzero Z leads to flattening.
            if (normalized.Z == 0 || view.UpDirection.IsParallel(XYZ.BasisZ) || normalized.Y == 0 && normalized.X == 0)
                return referencePlaneLine;

            var iP = new XYZ(referencePlaneLine.GetEndPoint(0).X, referencePlaneLine.GetEndPoint(0).Y, 0);
            var jP = new XYZ(referencePlaneLine.GetEndPoint(1).X, referencePlaneLine.GetEndPoint(1).Y, 0);
            // A flattened line no longer than ShortCurveTolerance cannot be built with
            // Line.CreateBound, so null is returned instead.
            if (iP.DistanceTo(jP) > view.Document.Application.ShortCurveTolerance)
                return Line.CreateBound(iP, jP);
            else
                return null;
        }
        else if (view.ViewType == ViewType.Elevation || view.ViewType == ViewType.Section)
        {
            var viewNormal = view.ViewDirection;
            // |dot| > 0.95 means the line is within about 18 degrees of the viewing axis, so it
            // would appear nearly as a point; such lines are rejected.
            if (Math.Abs(normalized.DotProduct(viewNormal)) > 0.95)
                return null;

            // Project line onto the plane defined by ViewDirection
            return ProjectReferenceLineOntoViewPlane(view, referencePlaneLine);
        }

        return referencePlaneLine;
    }

    /// <summary>
    /// Removes each endpoint's component along ViewDirection, p − (p·n)n, which projects onto the
    /// plane through the model origin normal to the view. With n = (0,1,0), p = (2,5,3) gives
    /// (2,0,3). Returns null when the projected ends are within ShortCurveTolerance, and the
    /// unprojected line if any step throws.
    /// </summary>
    private static Line ProjectReferenceLineOntoViewPlane(View view, Line referenceLine)
    {
        try
        {
            var normal = view.ViewDirection;

            var p0 = referenceLine.GetEndPoint(0);
            var p1 = referenceLine.GetEndPoint(1);

            var projectedP0 = p0 - p0.DotProduct(normal) * normal;
            var projectedP1 = p1 - p1.DotProduct(normal) * normal;

            return projectedP0.DistanceTo(projectedP1) <= view.Document.Application.ShortCurveTolerance ? null : Line.CreateBound(projectedP0, projectedP1);
        }
        catch
        {
            return referenceLine;
        }
    }

    /// <summary>
    /// Order: named reference planes from CustomReferencePlaneName are appended first. With no
    /// selected indexes only those are returned. Otherwise the category and view checks below pick
    /// one strategy. The branches at 174, 178 and 187 return new arrays, dropping the named-plane
    /// references collected here.
    /// </summary>
    public static ReferenceArray GetFamilyInstanceReferences(View view, int categoryId, DimensionRefinery dimensionRefinery, List<int> referenceIndexesSelected, List<string> customReferences = null, DimensionReferenceType referenceType = default)
    {
        // The integers are cast straight to FamilyInstanceReferenceType, so callers must pass that
        // enum's numeric values.
        List<FamilyInstanceReferenceType> referencesSelected = referenceIndexesSelected.Select(x => (FamilyInstanceReferenceType)x).ToList();
        ReferenceArray references = new ReferenceArray();
        foreach (var dimOjb in dimensionRefinery.ElementsBeingDimensioned)
        {
            if (dimOjb.ModelElement.Element is not FamilyInstance familyInstance)
                continue;
            // A reference is appended only when name, reference and line are all present; a named
            // plane found without a matching view line, or one that collapses in the view, is
            // skipped just like a missing one.
            if (!string.IsNullOrWhiteSpace(dimOjb.CustomReferencePlaneName))
            {
                var (key, refPlane, orgLine) = GetCustomReferencePlanes(view, dimOjb.ModelElement, familyInstance, dimOjb.CustomReferencePlaneName);

                if (key == null && refPlane == null && orgLine == null)
                    continue;
                if (key != null && refPlane != null && orgLine != null)
                    references.Append(refPlane);
            }
        }
        if (!referencesSelected.Any())
            return references;
        // For category -2001000 in plan views, each element's own FamilyInstanceReferenceType is
        // used and unmatched elements are silently skipped; other views choose by the view axis
        // the dimension line mostly follows.
        if (categoryId == -2001000)
        {
            if (view.ViewType == ViewType.FloorPlan || view.ViewType == ViewType.CeilingPlan || view.ViewType == ViewType.AreaPlan || view.ViewType == ViewType.EngineeringPlan)
            {
                foreach (var dimOjb in dimensionRefinery.ElementsBeingDimensioned)
                {
                    var familyInstance = dimOjb.ModelElement.Element as FamilyInstance;
                    if (familyInstance is not null)
                    {
                        Reference refernce_line = GetSpecialFamilyReference(view, dimOjb.ModelElement, familyInstance, dimOjb.FamilyInstanceReferenceType, out Line line);
                        if (refernce_line != null)
                            references.Append(refernce_line);
                    }
                }
                return references;
            }
            else
            {
                var dimLineDirection = dimensionRefinery.Line.Direction;
                // E.g. a direction of (0.9,0,0.1) with right (1,0,0) and up (0,0,1) gives 0.9 >
                // 0.1, so the left/right extractor is used.
                if (Math.Abs(dimLineDirection.DotProduct(view.RightDirection)) > Math.Abs(dimLineDirection.DotProduct(view.UpDirection)))
                {
                    return ArchitecturalReferenceExtractor.GetLeftAndRightCaseworkReferences(view, dimensionRefinery.ElementsBeingDimensioned);
                }
                else
                {
                    return ArchitecturalReferenceExtractor.GetBottomAndTopCaseworkReferences(view, dimensionRefinery.ElementsBeingDimensioned, true);
                }
            }
        }

        // In elevations and sections, categories -2000100 and -2001330 switch to face references
        // as soon as any element carries a Face.
        if ((view.ViewType == ViewType.Elevation || view.ViewType == ViewType.Section) && (categoryId == -2000100 || categoryId == -2001330))
        {
            if (dimensionRefinery.ElementsBeingDimensioned.Any(d => d.Face != null))
            {
                return ReferenceExtractorUtil.GetFaceReferences(dimensionRefinery.ElementsBeingDimensioned);
            }
        }

        bool isPlanView =
            view.ViewType == ViewType.FloorPlan ||
            view.ViewType == ViewType.CeilingPlan ||
            view.ViewType == ViewType.AreaPlan ||
            view.ViewType == ViewType.EngineeringPlan;

        bool isElevationOrSection =
            view.ViewType == ViewType.Elevation ||
            view.ViewType == ViewType.Section;

        // Only dimension lines with almost no vertical component (|Z| < 0.01 after normalizing)
        // count here, so vertical dimensions in elevations skip the ByFaces branch.
        bool isElevation = isElevationOrSection &&
                          Math.Abs(dimensionRefinery.Line.Direction.Normalize().Z) < 0.01;

        // Each element first tries its outermost faces along the dimension line; when it has none,
        // it falls back to GetFamilyInstanceReference. Null fallbacks are skipped without the
        // logging done in the final loop.
        if (referenceType == DimensionReferenceType.ByFaces && (isPlanView || isElevation))
        {
            var dimLineDirection = dimensionRefinery.Line.Direction.Normalize();
            var alreadyAdded = new HashSet<string>();

            foreach (var dimElement in dimensionRefinery.ElementsBeingDimensioned)
            {
                // Linked elements and non-family-instance elements get an empty list and therefore
                // go straight to the fallback.
                var faceReferences = (dimElement.ModelElement != null
                                      && !dimElement.ModelElement.IsLinkedElement
                                      && dimElement.ModelElement.Element is FamilyInstance familyInstance)
                                     ? GetPlanFaceReferencesPerpendicularToDimensionLine(familyInstance, dimLineDirection)
                                     : new List<Reference>();

                if (faceReferences.Any())
                {
                    foreach (var faceRef in faceReferences)
                    {
                        // HashSet.Add returns false for a stable string already seen, so a face
                        // reached from several elements is appended once.
                        if (alreadyAdded.Add(faceRef.ConvertToStableRepresentation(RevitState.Document)))
                            references.Append(faceRef);
                    }

                    continue;
                }

                var reference = GetFamilyInstanceReference(view, dimElement, categoryId, dimensionRefinery, referencesSelected);
                if (reference != null)
                    references.Append(reference);
            }

            return references;
        }

        // Default path: one reference per element, and every element yielding none is logged as a
        // failed family-reference action against this view and category.
        foreach (var dimElement in dimensionRefinery.ElementsBeingDimensioned)
        {
            var reference = GetFamilyInstanceReference(view, dimElement, categoryId, dimensionRefinery, referencesSelected);
            if (reference is null)
            {
                var log = new TaskLog()
                {
                    ElementId = FamilyElementUtil.GetElementIdInteger(view.Id).ToString(),
                    ElementName = $"{view.Title} - {categoryId}",
                    ElementAction = Model.Logger.ElementAction.FamilyReference,
                    Status = Model.Logger.Status.Failed,
                    Notes = "Some References selected are not visible in the view",
                };
                CYROREXLogger.Log(log);
                continue;
            }
            references.Append(reference);
        }
        return references;
    }

    /// <summary>
    /// Gets the references to the faces of a family instance that are perpendicular to the viewed plan.
    /// The Dimension Line Direction will determine the references/face that align with the plan.
    /// E.g. If the dimension line direction is in the X, the faces that is in Y direction will be selected.
    /// This method is suitable for caseworks and columns.
    /// </summary>
    /// <param name="view"></param>
    /// <param name="dimensionRefinery"></param>
    /// <returns></returns>
    public static ReferenceArray GetFramingFaceReferences(View view, DimensionRefinery dimensionRefinery)
    {
        // Unlike GetFamilyInstanceReferences, there is no per-element failure logging and the
        // fallback is ReferenceExtractorUtil.GetElementReference.
        ReferenceArray referenceArray = new ReferenceArray();
        // Despite the name, elevation and section views are included, so faces are tried in every
        // one of the listed view types.
        bool isPlanLikeView = view.ViewType == ViewType.FloorPlan ||
                              view.ViewType == ViewType.CeilingPlan ||
                              view.ViewType == ViewType.AreaPlan ||
                              view.ViewType == ViewType.EngineeringPlan ||
                              view.ViewType == ViewType.Elevation ||
                              view.ViewType == ViewType.Section;

        var dimensionDirection = dimensionRefinery.Line.Direction.Normalize();
        var alreadyAdded = new HashSet<string>();

        foreach (var dimOjb in dimensionRefinery.ElementsBeingDimensioned)
        {
            var faceReferences = (isPlanLikeView && dimOjb.ModelElement is not null && !dimOjb.ModelElement.IsLinkedElement && dimOjb.ModelElement.Element is FamilyInstance familyInstance)
                                         ? GetPlanFaceReferencesPerpendicularToDimensionLine(familyInstance, dimensionDirection)
                                         : new List<Reference>();

            if (faceReferences.Any())
            {
                foreach (var faceReference in faceReferences)
                {
                    if (alreadyAdded.Add(faceReference.ConvertToStableRepresentation(RevitState.Document)))
                        referenceArray.Append(faceReference);
                }

                continue;
            }

            var reference = ReferenceExtractorUtil.GetElementReference(dimOjb, view);
            if (reference is not null)
                referenceArray.Append(reference);
        }
        return referenceArray;
    }

    /// <summary>
    /// Reads model geometry without a view and collects planar faces whose normals lie along the
    /// dimension direction, then returns the face with the smallest position and, if there are two
    /// or more, the largest. For a box 2 wide along X centred at x = 5, positions 4 and 6 give both
    /// side faces; a single match returns one reference and none returns an empty list.
    /// </summary>
    public static List<Reference> GetPlanFaceReferencesPerpendicularToDimensionLine(FamilyInstance familyInstance, XYZ dimensionDirection)
    {
        var references = new List<Reference>();
        var alignedFaces = new List<(Reference Reference, double Position)>();
        var geometryElement = familyInstance.get_Geometry(new Options { ComputeReferences = true });

        if (geometryElement is null)
            return references;

        CollectPerpendicularFaces(geometryElement, Transform.Identity, dimensionDirection, alignedFaces);

        if (!alignedFaces.Any())
            return references;

        // OrderBy is stable, so among faces at equal positions the one met first in the geometry
        // walk is kept.
        var orderedFaces = alignedFaces.OrderBy(f => f.Position).ToList();
        references.Add(orderedFaces.First().Reference);

        if (orderedFaces.Count > 1)
            references.Add(orderedFaces.Last().Reference);

        return references;
    }

    /// <summary>
    /// Recurses through nested GeometryInstances, composing transforms so normals and origins are
    /// measured in the coordinates of the top-level geometry. Top-level calls pass
    /// Transform.Identity.
    /// </summary>
    private static void CollectPerpendicularFaces(
        GeometryElement? geometryElement,
        Transform transform,
        XYZ dimensionDirection,
        List<(Reference Reference, double Position)> alignedFaces)
    {
        if (geometryElement is null)
            return;

        foreach (var geometryObject in geometryElement)
        {
            // A Solid with no faces falls through to the GeometryInstance test, which it fails, so
            // it adds nothing.
            if (geometryObject is Solid solid && solid.Faces.Size > 0)
            {
                foreach (Face face in solid.Faces)
                {
                    if (face is not PlanarFace planarFace || planarFace.Reference is null)
                        continue;

                    var transformedNormal = transform.OfVector(planarFace.FaceNormal).Normalize();
                    // Math.Abs accepts both opposite normals, so both sides of a part qualify;
                    // 0.99 allows about 8 degrees of tilt.
                    if (Math.Abs(transformedNormal.DotProduct(dimensionDirection)) < 0.99)
                        continue;

                    var transformedOrigin = transform.OfPoint(planarFace.Origin);
                    // Position is the face origin's distance along the dimension direction from
                    // the model origin; every point of a face exactly normal to the direction
                    // gives the same value.
                    alignedFaces.Add((planarFace.Reference, transformedOrigin.DotProduct(dimensionDirection)));
                }
                continue;
            }

            if (geometryObject is GeometryInstance geometryInstance)
            {
                // The outer transform is applied after the instance's own, matching symbol
                // geometry that sits in the nested family's coordinates.
                var combinedTransform = transform.Multiply(geometryInstance.Transform);
                CollectPerpendicularFaces(geometryInstance.GetSymbolGeometry(), combinedTransform, dimensionDirection, alignedFaces);
            }
        }
    }

    /// <summary>
    /// Precedence: with UseStoredFamilyReferences the element's stored type decides alone; category
    /// -2001120 then tries whichever centre line is perpendicular to the dimension; finally the
    /// selected list is checked, preferring CenterLeftRight over CenterFrontBack. Null means no
    /// reference was found.
    /// </summary>
    public static Reference GetFamilyInstanceReference(View view, DimElement dimElement, int categoryId, DimensionRefinery dimensionRefinery, List<FamilyInstanceReferenceType> referencesSelected)
    {
        Reference reference = null!;
        FamilyInstance familyInstance = dimElement.ModelElement.Element as FamilyInstance;
        if (familyInstance == null)
            return reference;
        if (dimensionRefinery.Settings != null && dimensionRefinery.Settings.UseStoredFamilyReferences)
        {
            Reference refernce_line = GetSpecialFamilyReference(view, dimElement.ModelElement, familyInstance, dimElement.FamilyInstanceReferenceType, out Line line);
            if (refernce_line != null)
                reference = refernce_line;
            return reference;
        }


        if (categoryId == -2001120)
        {
            Reference refernce_line1 = GetSpecialFamilyReference(view, dimElement.ModelElement, familyInstance, FamilyInstanceReferenceType.CenterLeftRight, out Line line1);
            Reference refernce_line2 = GetSpecialFamilyReference(view, dimElement.ModelElement, familyInstance, FamilyInstanceReferenceType.CenterFrontBack, out Line line2);
            // Both centre lines must resolve, or null is returned without trying the selected
            // types.
            if (line1 == null || line2 == null)
                return null;
            // When neither centre line is perpendicular, control falls through to the
            // selected-type checks below.
            if (IsReferencePerpendiculiarToDimensionLine(view, line1.Direction, dimensionRefinery.Line.Direction))
                return refernce_line1;
            else if (IsReferencePerpendiculiarToDimensionLine(view, line2.Direction, dimensionRefinery.Line.Direction))
                return refernce_line2;
        }

        if (referencesSelected.Contains(FamilyInstanceReferenceType.CenterLeftRight))
        {
            Reference refernce_line1 = GetSpecialFamilyReference(view, dimElement.ModelElement, familyInstance, FamilyInstanceReferenceType.CenterLeftRight, out Line line1);
            reference = refernce_line1;
        }
        else if (referencesSelected.Contains(FamilyInstanceReferenceType.CenterFrontBack))
        {
            Reference refernce_line1 = GetSpecialFamilyReference(view, dimElement.ModelElement, familyInstance, FamilyInstanceReferenceType.CenterFrontBack, out Line line1);
            reference = refernce_line1;
        }
        return reference;
    }

    /// <summary>
    /// The first condition reduces to "any view other than elevation or section", which uses a 3D
    /// perpendicular test. Elevations and sections compare the directions after removing their
    /// components along ViewDirection. For example, with view direction (0,−1,0), a reference along
    /// (0,1,0) projects to zero length and returns false.
    /// </summary>
    private static bool IsReferencePerpendiculiarToDimensionLine(View view, XYZ referenceDirection, XYZ dimensionDirection)
    {
        if (view.ViewType == ViewType.FloorPlan
                              || view.ViewType == ViewType.CeilingPlan
                              || view.ViewType == ViewType.AreaPlan
                              || view.ViewType == ViewType.EngineeringPlan
                              || (view.ViewType != ViewType.Elevation && view.ViewType != ViewType.Section))
        {
            return referenceDirection.IsPerpendicular(dimensionDirection);
        }

        var viewDirection = view.ViewDirection;
        var referenceProjected = referenceDirection - referenceDirection.DotProduct(viewDirection) * viewDirection;
        var dimensionProjected = dimensionDirection - dimensionDirection.DotProduct(viewDirection) * viewDirection;

        if (referenceProjected.IsZeroLength() || dimensionProjected.IsZeroLength())
            return false;

        return referenceProjected.Normalize().IsPerpendicular(dimensionProjected.Normalize());
    }

    /// <summary>
    /// The out type is set even when the result is false; the result is true only when the instance
    /// has at least one reference of that type.
    /// </summary>
    public static bool DoesReferencePlaneExistInFamily(FamilyInstance uniqueFamilyInstance, int referenceIndexSelected, out FamilyInstanceReferenceType referenceTypeSelected)
    {
        var values = Enum.GetValues(typeof(FamilyInstanceReferenceTypeCYROREX));
        // The index is read from the FamilyInstanceReferenceTypeCYROREX values and cast to
        // FamilyInstanceReferenceType, so the two enums must list their members in matching order;
        // an index out of range throws.
        referenceTypeSelected = (FamilyInstanceReferenceType)values.GetValue(referenceIndexSelected)!;
        var refPlane = uniqueFamilyInstance.GetReferences(referenceTypeSelected).FirstOrDefault();
        // Check if the reference plane exists
        return refPlane != null;
    }

    /// <summary>
    /// Gets a reference to a custom reference plane by its name in a FamilyInstance.
    /// This method retrieves the reference plane directly from the family instance
    /// without modifying any parameter values.
    /// </summary>
    /// <param name="view">The view context for geometry options</param>
    /// <param name="familyInstance">The family instance containing the reference plane</param>
    /// <param name="customReferencePlaneName">The name of the reference plane (e.g., "Center (Front/Back)", "Center (Left/Right)")</param>
    /// <returns>Reference to the custom reference plane, or null if not found</returns>
    public static Reference? GetCustomReferencePlaneByName(View view, ModelElement modelElement, FamilyInstance familyInstance, string customReferencePlaneName, out Line? referencePlaneLine)
    {
        referencePlaneLine = null;
        if (familyInstance == null || string.IsNullOrWhiteSpace(customReferencePlaneName))
            return null;

        // Get reference directly from FamilyInstance (no parameter modification)
        Reference customRef = familyInstance.GetReferenceByName(customReferencePlaneName);
        if (customRef == null)
            return null;

        // Get the line geometry for the reference
        Options opt = new Options()
        {
            ComputeReferences = true,
            View = view,
            IncludeNonVisibleObjects = true
        };
        GeometryElement geomElement = familyInstance.get_Geometry(opt);
        GeometryInstance? geomInstance = geomElement?.FirstOrDefault(g => g is GeometryInstance) as GeometryInstance;

        if (geomInstance == null)
            return customRef;

        GeometryElement symbolGeometry = geomInstance.GetSymbolGeometry();
        if (symbolGeometry == null)
            return customRef;

        // Find the line with matching reference
        string customRefStable = customRef.ConvertToStableRepresentation(familyInstance.Document)
            .Replace("SURFACE", "LINEAR");

        foreach (GeometryObject obj in symbolGeometry)
        {
            if (obj is not Line line)
                continue;

            Reference geomReference = line.Reference;
            if (geomReference == null)
                continue;

            string stableRef = geomReference.ConvertToStableRepresentation(familyInstance.Document);
            if (!stableRef.Equals(customRefStable))
                continue;

            // we need to adjust the points for our view
            referencePlaneLine = line.CreateTransformed(familyInstance.GetTotalTransform()) as Line;
            XYZ normalized = referencePlaneLine.Direction.Normalize();
            referencePlaneLine = AdjustReferenceLineForView(view, referencePlaneLine, normalized);
            if (referencePlaneLine == null)
                break;

            // if the division point is the model element, we want to convert the reference so it can be linked correctly to the linked element
            if (modelElement == null || !modelElement.IsLinkedElement)
                return geomReference;
            // convert reference back to one that references the selected element and convert the calculated line object to the linked document
            var elements = stableRef.Split(':');
            if (elements.Length < 5)
                return geomReference;

            string linkedElementId = elements[3];
            var reference_element = modelElement.Element.Document.GetElement(linkedElementId);
            if (reference_element == null)
                return geomReference;
            string reference_string = elements[4];
            string format = $"{{0}}:{{1}}:{{2}}:{{3}}:{{4}}:{{5}}:{{6}}";
            string link_id = modelElement.RevitLinkInstance.UniqueId;
            string link_string = $"0:RVTLINK";
            string instance_string = $"INSTANCE";
            string base_element_id = modelElement.Element.Id.ToString();
            string combined = format;
            object[] value = new object[] { link_id, link_string, base_element_id, 0, instance_string, reference_element.Id, reference_string };
            var converted_reference = Reference.ParseFromStableRepresentation(RevitState.Document, string.Format(combined, value));
            var transformed_line = CommandHelpers.TransformCurveToCurrentDocumentCoordinates(modelElement.RevitLinkInstance, referencePlaneLine);
            referencePlaneLine = transformed_line as Line;
            return converted_reference;
        }

        return customRef;
    }

    /// <summary>
    /// Gets a custom reference plane from a FamilyInstance by its name.
    /// This method retrieves the reference plane directly from the family instance without modifying
    /// any parameter values.
    /// </summary>
    /// <param name="view">The view context for geometry options</param>
    /// <param name="familyInstance">The family instance containing the reference plane</param>
    /// <param name="customReferencePlaneName">The name of the reference plane (e.g., "Center (Front/Back)", "Center (Left/Right)")</param>
    /// <returns>Tuple of (reference name, Reference, Line) if found; Tuple of (null, null, null) if not found</returns>
    public static (string?, Reference?, Line?) GetCustomReferencePlanes(View view, ModelElement modelElement, FamilyInstance familyInstance, string customReferencePlaneName)
    {
        if (familyInstance == null || string.IsNullOrWhiteSpace(customReferencePlaneName))
            return (null, null, null);

        // Try to get the custom reference plane
        Reference? customRef = GetCustomReferencePlaneByName(view, modelElement, familyInstance, customReferencePlaneName, out Line? customLine);
        if (customRef == null)
            return (null, null, null);

        return (customReferencePlaneName, customRef, customLine);
    }

    /// <summary>
    /// Gets the edge closest to the point above the placement point of the family instance, raised by the height of the instance in the view.
    /// </summary>
    public static Curve? GetFamilyInstanceTopWallEdge(View view, FamilyInstance familyInstance, List<Edge?> horizontalEdges)
    {
        if (familyInstance.Location is not LocationPoint locationPoint)
            return null;

        XYZ placement = locationPoint.Point;

        var bb = familyInstance.get_BoundingBox(view);
        var movedPoint = XYZUtil.MovePointByVectorAndDistance(placement, XYZ.BasisZ, bb.Max.Z - bb.Min.Z);
        // order the edges by their distance from the point where the family instance is located
        var parallelEdges = horizontalEdges.Select(x => x.AsCurve()).OrderBy(x => x.Distance(movedPoint)).ToList();
        if (parallelEdges.Any())
            return parallelEdges.FirstOrDefault();

        return null;
    }
}
