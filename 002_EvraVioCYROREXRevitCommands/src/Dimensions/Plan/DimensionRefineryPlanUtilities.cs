/*
 * Builds DimensionRefinery objects for plan views, each pairing a bound Line that sets a
 * dimension's direction and placement with the DimElements it measures. Location-curve elements
 * are matched line by line, and a line is kept only when it crosses several elements. Family
 * instances are routed by host. Unhosted selections go to the MEP lighting-fixture builder,
 * wall-hosted instances are batched per wall into one offset line, and other hosts get one line
 * per direction group of their selected references. Ungrouped instances get per-reference or
 * per-face lines, grouped ones get one line per group, and the wall helpers pick extreme vertical
 * edges by X or Y.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Shared;

#endregion

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Plan;

/// <summary>
/// Although it derives from DimensionRefinery, its members are static factories and geometry
/// helpers except GetAllWallsInViewIncludingLinked, which needs an instance to be called.
/// </summary>
public class DimensionRefineryPlanUtilities : DimensionRefinery
{
    #region LocationCurve

    /// <summary>
    /// A line yields a refinery only when it crosses two or more elements, and the surviving
    /// refineries are ranked by how many elements they hold before the final filter.
    /// </summary>
    public static List<DimensionRefinery> CreateLocCurveDimensionsRefineries(
        IList<Line> lines,
        IList<DimElement> elements,
        bool filterOutNearbyElements)
    {
        var refineries = new List<DimensionRefinery>();

        // The out value of the filter is discarded; the filtered list replaces the elements
        // argument for the rest of the method.
        if (filterOutNearbyElements)
            elements = DimensionRefineryFilters.FilterOutSplitOrNearbyElements(elements, out _);

        // A dimension needs at least two references, so one or zero elements ends the work before
        // any line is tested.
        if (elements.Count <= 1) return refineries;

        foreach (var curveLine in lines)
        {
            // Each line is tested against the whole element list independently, so the same
            // element can appear in refineries for several lines.
            var intersectedElements = DimElement.FindIntersectedElementsInLine(curveLine, elements);

            if (intersectedElements.Count <= 1) continue;
            refineries.Add(new DimensionRefinery(curveLine, intersectedElements));
        }

        if (refineries.Count == 0)
            return refineries;

        // The duplicate filter runs before ranking, and its result rather than refineries feeds
        // the remaining steps.
        var filteredLines = DimensionRefineryFilters.FilterOutDuplicatedLines(refineries);

        // OrderBy is stable and Reverse flips the whole sequence, so the refinery with the most
        // elements comes first and ties come out in reverse of their filtered order. For example,
        // counts 2, 4, 4 on lines A, B, C give the order C, B, A.
        var dimensionRefineries = filteredLines.OrderBy(x => x.ElementsBeingDimensioned.Count).Reverse().ToList();

        return DimensionRefineryFilters.FilterFinalLocationCurveDimensionRefineries(dimensionRefineries);
    }

    #endregion

    /// <summary>
    /// With DimensionGroupOption.None this delegates to the single-element or by-faces builder.
    /// Otherwise it builds one refinery per group returned by GroupFamilyInstancesInPlanView.
    /// </summary>
    public static List<DimensionRefinery> CreateFamilyInstanceWithGroupingDimensionRefineries(
        View view,
        IList<ModelElement> columnModelElements,
        List<int> references,
        double dimensionOffset,
        DimensionGroupOption groupDimOption,
        double groupProximityDistance,
        double groupedDirectionToleranceDistance,
        List<string> customReferences,
        DimensionReferenceType referenceType = DimensionReferenceType.Centerlines)
    {
        if (groupDimOption == DimensionGroupOption.None)
        {
            // Any reference type other than ByFaces, including the Centerlines default, takes the
            // single-element path with custom references; the ByFaces path is given only view,
            // elements, references and offset.
            if (referenceType != DimensionReferenceType.ByFaces)
                return CreateSingleElementDimensionRefineries(view, columnModelElements, references, dimensionOffset,
                    customReferences);

            return CreateByFacesPositionDimensionRefineries(view, columnModelElements, references, dimensionOffset);
        }

        var refineries = new List<DimensionRefinery>();
        var groupedElements =
            DimensionRefineryGrouping.GroupFamilyInstancesInPlanView(view, columnModelElements, groupDimOption,
                references, groupProximityDistance, groupedDirectionToleranceDistance, customReferences);

        foreach (var group in groupedElements)
        {
            // Only the first element of a group sets the line's direction and anchor. Null groups,
            // and groups whose first element has no ElementCurve or no model point, produce no
            // refinery.
            var referenceElement = group?.FirstOrDefault();
            if (referenceElement?.ElementCurve is null) continue;
            // The variable rotated holds the direction of the first element's curve as returned by
            // Direction(). The offset point moves along this direction, while the line itself runs
            // along its quarter-turn rotation below.
            var rotated = referenceElement.ElementCurve.Direction();
            var modelElementPoint =
                DimensionRefineryUtilities.GetFamilyInstanceModelElementPoint(referenceElement.ModelElement);
            if (modelElementPoint is null) continue;

            // Rotating by pi/2 in the XY plane gives a direction at a right angle to the curve, so
            // for a curve along X the dimension line runs along Y.
            var rotatedVector = XYZUtil.RotateUnitVector2D(rotated, Math.PI / 2);

            var offsetPoint = XYZUtil.MovePointByVectorAndDistance(modelElementPoint, rotated, dimensionOffset);

            // The line is one unit long, from the offset point along the perpendicular, and the
            // whole group is attached to it. UseStoredFamilyReferences is switched on through the
            // object initializer after construction.
            refineries.Add(new DimensionRefinery(Line.CreateBound(offsetPoint,
                    XYZUtil.MovePointByVectorAndDistance(offsetPoint, rotatedVector, 1)),
                group)
            {
                Settings =
                {
                    UseStoredFamilyReferences = true
                }
            });
        }

        return refineries;
    }

    /// <summary>
    /// Builds one refinery per element for each selected side (Top, Bottom, Left or Right). Each is
    /// a one-unit line pushed out from the element's point toward that side and running parallel to
    /// that side of the view.
    /// </summary>
    public static List<DimensionRefinery> CreateByFacesPositionDimensionRefineries(View view,
        IList<ModelElement> modelElements, List<int> references, double offset)
    {
        var refineries = new List<DimensionRefinery>();

        // A null list is treated as empty, values other than the four sides are dropped, and
        // duplicates collapse, so each side is used at most once per element.
        var referenceTypes = (references ?? new List<int>())
            .Select(x => (FamilyInstanceReferenceType)x)
            .Where(p =>
                p == FamilyInstanceReferenceType.Left ||
                p == FamilyInstanceReferenceType.Right ||
                p == FamilyInstanceReferenceType.Top ||
                p == FamilyInstanceReferenceType.Bottom)
            .Distinct()
            .ToList();

        // When no usable side is selected, Top and Left are dimensioned, giving one horizontal and
        // one vertical line per element.
        if (!referenceTypes.Any())
            referenceTypes = new List<FamilyInstanceReferenceType>
            {
                FamilyInstanceReferenceType.Top,
                FamilyInstanceReferenceType.Left
            };

        // The view axes are flattened to the XY plane. If the view's right or up direction is
        // vertical, its flattened vector has zero length and the method returns no refineries.
        var rightDirection = new XYZ(view.RightDirection.X, view.RightDirection.Y, 0);
        var upDirection = new XYZ(view.UpDirection.X, view.UpDirection.Y, 0);
        if (rightDirection.IsZeroLength() || upDirection.IsZeroLength())
            return refineries;

        rightDirection = rightDirection.Normalize();
        upDirection = upDirection.Normalize();
        // The sign of offset is ignored and small magnitudes are raised to 0.01. An offset of -0.5
        // gives 0.5 and an offset of 0 gives 0.01, which keeps the line off the element point.
        var normalizedOffset = Math.Max(Math.Abs(offset), 0.01);

        foreach (var modelElement in modelElements)
        {
            // Elements for which GetFamilyInstanceModelElementPoint gives no point are skipped.
            // The point is then flattened to Z = 0 to match the flattened view axes.
            var localCenter = DimensionRefineryUtilities.GetFamilyInstanceModelElementPoint(modelElement);
            if (localCenter is null) continue;

            var localCenterFlat = new XYZ(localCenter.X, localCenter.Y, 0);

            foreach (var referenceType in referenceTypes)
            {
                XYZ measurementDirection;
                XYZ sideDirection;

                // Top and Bottom measure along the view's right direction and shift the line up or
                // down; Left and Right measure along the up direction and shift it left or right.
                // For Top, with offset 0.5, an element at (2, 3), up +Y and right +X, the line
                // runs from (2, 3.5, 0) to (3, 3.5, 0).
                switch (referenceType)
                {
                    case FamilyInstanceReferenceType.Top:
                        measurementDirection = rightDirection;
                        sideDirection = upDirection;
                        break;
                    case FamilyInstanceReferenceType.Bottom:
                        measurementDirection = rightDirection;
                        sideDirection = upDirection.Negate();
                        break;
                    case FamilyInstanceReferenceType.Left:
                        measurementDirection = upDirection;
                        sideDirection = rightDirection.Negate();
                        break;
                    case FamilyInstanceReferenceType.Right:
                        measurementDirection = upDirection;
                        sideDirection = rightDirection;
                        break;
                    default:
                        continue;
                }

                var offsetPoint =
                    XYZUtil.MovePointByVectorAndDistance(localCenterFlat, sideDirection, normalizedOffset);
                var refineryLine =
                    Line.CreateBound(offsetPoint,
                        XYZUtil.MovePointByVectorAndDistance(offsetPoint, measurementDirection, 1));

                // Each refinery holds one DimElement tagged with its side through
                // FamilyInstanceReferenceType, so an element with two sides selected yields two
                // separate refineries.
                refineries.Add(new DimensionRefinery(refineryLine,
                    new List<DimElement>
                    {
                        new(modelElement)
                        {
                            FamilyInstanceReferenceType = referenceType
                        }
                    })
                {
                    Settings =
                    {
                        UseStoredFamilyReferences = true
                    }
                });
            }
        }

        return refineries;
    }

    /// <summary>
    ///     Returns the largest distance between any two curve midpoints.
    /// </summary>
    /// <param name="curves"></param>
    /// <returns></returns>
    public static double GetMaxDistanceBetweenCurveMidpoints(List<Curve> curves)
    {
        // Midpoints are evaluated at normalized parameter 0.5, halfway along each curve's
        // parameter range.
        var midPoints = new List<XYZ>();
        foreach (var curve in curves)
        {
            var midpoint = curve.Evaluate(0.5, true);
            midPoints.Add(midpoint);
        }

        var maxDistance = 0.0;
        // Each unordered pair is compared once because j starts after i, so four curves give six
        // distance checks. Fewer than two curves leave the result at 0.
        for (var i = 0; i < midPoints.Count; i++)
        for (var j = i + 1; j < midPoints.Count; j++)
        {
            var dist = midPoints[i].DistanceTo(midPoints[j]);
            if (dist > maxDistance)
                maxDistance = dist;
        }

        return maxDistance;
    }

    /// <summary>
    ///     Returns the centroid of all curve midpoints.
    /// </summary>
    /// <param name="curves">A list of curves to evaluate.</param>
    /// <returns>The XYZ point representing the center of all curve midpoints.</returns>
    public static XYZ GetCurvesCenter(List<Curve> curves)
    {
        var midPoints = new List<XYZ>();
        foreach (var curve in curves)
        {
            var midpoint = curve.Evaluate(0.5, true);
            midPoints.Add(midpoint);
        }

        // Coordinates are plain sums divided by the count, so midpoints (0,0,0) and (4,2,0) give
        // (2,1,0). An empty list makes count zero, and each coordinate comes out as NaN.
        double sumX = 0;
        double sumY = 0;
        double sumZ = 0;
        var count = midPoints.Count;

        foreach (var midpoint in midPoints)
        {
            sumX += midpoint.X;
            sumY += midpoint.Y;
            sumZ += midpoint.Z;
        }

        return new XYZ(sumX / count, sumY / count, sumZ / count);
    }

    /// <summary>
    /// Wall-hosted instances are batched per host wall into one refinery each. Instances hosted by
    /// other elements or by curtain walls get per-direction refineries instead, and grouping can
    /// then merge the results.
    /// </summary>
    public static List<DimensionRefinery> CreateFamilyInstanceDimensionRefineries(View view,
        IList<ModelElement> modelElements, List<int> references, double offsetFromElement, bool groupChecked,
        List<string> customReferences)
    {
        var refineries = new List<DimensionRefinery>();
        var familyInstances = modelElements.Select(x => x.Element).OfType<FamilyInstance>().ToList();

        // If any selected family instance has no host, the whole selection, hosted instances
        // included, is handed to the MEP lighting-fixture builder and none of the wall logic below
        // runs.
        if (familyInstances.Any(f => f.Host == null))
            return DimensionRefineryPlanMEP.CreateLightingFixturesDimensionRefineries(view, modelElements, references,
                offsetFromElement, customReferences);

        // The key is the host wall's UniqueId, so instances sharing a wall end up in one list in
        // selection order.
        var wallIdAndHostedInstances = new Dictionary<string, List<FamilyInstance>>();
        var subComponentsIdsToSkip = new List<ElementId>();
        foreach (var element in modelElements)
        {
            if (element.Element is not FamilyInstance familyInstance || familyInstance.Host is null)
                continue;

            // Subcomponent ids accumulate across the loop, and an instance's own subcomponents are
            // added before the check. As a result, a subcomponent is skipped only when its parent
            // appears earlier in modelElements.
            subComponentsIdsToSkip.AddRange(familyInstance.GetSubComponentIds().ToList());

            //if its a subcomponent skip it, the family instance host will be handled
            if (subComponentsIdsToSkip.Contains(familyInstance.Id))
                continue;

            // Hosts that are not walls, and curtain walls, bypass wall batching: their refineries
            // come straight from the per-instance direction groups.
            if (familyInstance.Host is not Wall wall || WallUtil.IsCurtainWall(wall))
            {
                refineries.AddRange(
                    CreateDimensionRefineryBasedOnNonHostWallFamilyInstance(view, element, familyInstance, references));
                continue;
            }

            if (!wallIdAndHostedInstances.ContainsKey(wall.UniqueId))
                wallIdAndHostedInstances.Add(wall.UniqueId, new List<FamilyInstance>());

            wallIdAndHostedInstances[wall.UniqueId].Add(familyInstance);
        }

        foreach ((var wallUniqueId, List<FamilyInstance> dictValue) in wallIdAndHostedInstances.Select(x => (x.Key, x.Value))
                     .ToList())
        {
            var instances = dictValue;
            LocationCurve? wallLocationCurve = null;

            // The wall is read from the first instance's host, since every instance in a batch was
            // keyed by that wall. Walls without a LocationCurve, or with a cyclic curve such as a
            // full circle, get no refinery.
            var oldWall = instances.FirstOrDefault()?.Host as Wall;
            if (oldWall?.Location is LocationCurve locationCurve) wallLocationCurve = locationCurve;

            if (wallLocationCurve is null)
                continue;

            var curve = wallLocationCurve.Curve;
            if (curve.IsCyclic)
                continue;

            // The line starts at the wall curve's start point, moved by offsetFromElement along
            // the wall's Orientation, and then runs along the curve direction for the wall's
            // Length(). For a wall from (0,0) to (10,0) with orientation (0,-1), offset 2 and
            // length 10, the line runs from (0,-2) to (10,-2).
            var wallOrientation = oldWall.Orientation;

            var newCurveStart =
                XYZUtil.MovePointByVectorAndDistance(curve.GetEndPoint(0), wallOrientation,
                    offsetFromElement);
            var newCurveEnd =
                XYZUtil.MovePointByVectorAndDistance(newCurveStart, curve.Direction(), oldWall.Length());

            var line = Line.CreateBound(newCurveStart, newCurveEnd);
            // With grouping on, the line is reversed before grouping. CreateReversed returns a
            // Curve, which is why there is a cast here and the null-forgiving operator below.
            if (groupChecked)
                line = line.CreateReversed() as Line;

            // Each instance is wrapped in a new ModelElement built from the FamilyInstance rather
            // than reusing the selection's wrapper.
            refineries.Add(new DimensionRefinery(line!,
                instances.Select(d => new DimElement(new ModelElement(d))).ToList()));
        }

        // Grouping runs over every refinery built so far, including those for non-wall hosts added
        // in the first loop.
        if (groupChecked) refineries = DimensionRefineryGrouping.GroupDimensionRefineries(refineries);

        return refineries;
    }

    /// <summary>
    /// Produces one refinery per direction group of the selected references. Each is placed at the
    /// instance's location point and runs perpendicular to the special reference line of the
    /// group's first reference type.
    /// </summary>
    public static List<DimensionRefinery> CreateDimensionRefineryBasedOnNonHostWallFamilyInstance(View view,
        ModelElement modelElement,
        FamilyInstance familyInstance, List<int> references)
    {
        var refineries = new List<DimensionRefinery>();
        var referencesTypes = references.Select(x => (FamilyInstanceReferenceType)x).ToList();
        // The references are cast value by value to FamilyInstanceReferenceType. Only the first
        // type in each group decides the reference line; the other types in the group do not
        // change the result.
        foreach ((var groupDirection, List<FamilyInstanceReferenceType> groupReferenceTypes) in DimensionRefineryGrouping
                     .GroupFamilyReferencesSelectedByDirection(view, modelElement, familyInstance, referencesTypes))
        {
            Line? curve;
            FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, modelElement, familyInstance,
                groupReferenceTypes.FirstOrDefault(), out curve);

            // A group is skipped when no reference line is found or when the instance is not
            // placed by a point.
            LocationPoint? locationPoint = null;
            if (curve is not null && familyInstance.Location is LocationPoint point)
                locationPoint = point;

            if (locationPoint is not null)
            {
                var transformedPoint = locationPoint.Point;
                // Linked points are mapped into the current document's coordinates. The link is
                // identified by a key made of the link document title and the link instance id,
                // joined by '@'.
                if (modelElement.IsLinkedElement)
                    transformedPoint = CommandHelpers.TransformPointToCurrentDocumentCoordinates(transformedPoint,
                        view.Document,
                        $"{modelElement.RevitLinkInstance.GetLinkDocument().Title}@{modelElement.RevitLinkInstance.Id}");

                // The cos/sin pair rotates the reference line's direction a quarter turn in XY, so
                // (x, y) becomes approximately (-y, x) and a direction of (1,0,0) yields about
                // (0,1,0). Z is dropped and the result is renormalized.
                const double angle = Math.PI / 2;
                var cosTheta = Math.Cos(angle);
                var sinTheta = Math.Sin(angle);

                var curveDirection = curve.Direction();
                var dir = curveDirection;
                var returnDir = new XYZ(cosTheta * dir.X - sinTheta * dir.Y, sinTheta * dir.X + cosTheta * dir.Y, 0)
                    .Normalize();

                // The one-unit line starts exactly at the location point; this builder applies no
                // offset.
                var returnedLine =
                    Line.CreateBound(transformedPoint,
                        XYZUtil.MovePointByVectorAndDistance(transformedPoint, returnDir, 1));

                // The DimElement wraps a new ModelElement built from the family instance, not the
                // modelElement that was passed in.
                refineries.Add(new DimensionRefinery(returnedLine,
                    new List<DimElement> { new(new ModelElement(familyInstance)) }));
            }
        }

        return refineries;
    }

    /// <summary>
    /// Collects ids of the given category that are visible in the view from the host document. It
    /// also adds every element of that category from each loaded link regardless of the view, and
    /// those ids belong to the link documents.
    /// </summary>
    public List<ElementId> GetAllWallsInViewIncludingLinked(Document doc, ElementId viewId, ElementId categoryId)
    {
        var ids = new List<ElementId>();

        // Get host walls
        var walls = new FilteredElementCollector(doc, viewId)
            .OfCategoryId(categoryId)
            .WhereElementIsNotElementType()
            .WhereElementIsViewIndependent()
            .ToList();

        ids.AddRange(walls.Select(w => w.Id));

        // Get walls from linked models
        var linkInstances = new FilteredElementCollector(doc)
            .OfClass(typeof(RevitLinkInstance))
            .Cast<RevitLinkInstance>();

        foreach (var link in linkInstances)
        {
            var linkDoc = link.GetLinkDocument();
            // A link whose document is not loaded returns null and contributes nothing.
            if (linkDoc == null) continue;

            // Get walls from linked document
            var linkedWalls = new FilteredElementCollector(linkDoc)
                .OfCategoryId(categoryId)
                .WhereElementIsNotElementType()
                .WhereElementIsViewIndependent()
                .ToList();

            ids.AddRange(linkedWalls.Select(w => w.Id));
        }

        return ids;
    }

    /// <summary>
    ///     Gets the edges of a wall's exterior corners that are intersected by or near the given line.
    /// </summary>
    /// <param name="wall">The wall to examine</param>
    /// <param name="line">The line that intersects with the desired wall corner</param>
    /// <param name="allExteriorWalls">All building's exterior walls.</param>
    /// <returns>List of edges at the intersected corner</returns>
    public static List<Edge>? GetWallCornerEdgesWithinExteriorLine(Wall wall, Line line,
        List<WallDataGroup> allExteriorWalls)
    {
        var edgeList = new List<Edge>();

        // Returns null, not an empty list, when the wall has no location curve, the curve is
        // cyclic, or line is null. An empty list means no external edges or no corner pair was
        // found.
        Curve? wallCurve = null;
        if (wall.Location is LocationCurve lc)
        {
            wallCurve = lc.Curve;
            if (wallCurve is null || wallCurve.IsCyclic || line is null)
                return null;
        }
        else
        {
            return null;
        }

        var wallWidth = wall.WallType.Width;

        // Only the second out list from GetWallEdges is used, for this wall and for the neighbors
        // below.
        WallUtil.GetWallEdges(wall, out _, out var allExternalWallEdges);
        if (!allExternalWallEdges.Any()) return edgeList;

        // The plane contains both line endpoints and a point one unit above the start, so it is
        // the vertical plane through line. Distance to it therefore measures how far an edge sits
        // from line in plan.
        var plane = Plane.CreateByThreePoints(line.GetEndPoint(0), line.GetEndPoint(1),
            XYZUtil.MovePointByVectorAndDistance(line.GetEndPoint(0), XYZ.BasisZ, 1));

        // Walls whose type Kind is WallKind.Exterior allow edges up to a full wall width from the
        // plane; any other kind allows half a width.
        var widthToCompare = wall.WallType.Kind == WallKind.Exterior ? wallWidth : wallWidth / 2;

        var exteriorVerticalEdges = allExternalWallEdges
            .Where(x => DimensionRefineryHelper.DistanceBetweenPlaneAndPoint(plane, x.AsCurve().GetEndPoint(0)) <
                        widthToCompare).ToList();

        // GetJoinedWalls also returns up to two neighbors through out parameters. An empty result
        // sends the wall to the free-standing case.
        var wallsJoinedToThisWall =
            WallUtil.GetJoinedWalls(wall, out var neighboringWall1, out var neighboringWall2, allExteriorWalls);

        // This limit applies only to neighbor edges in the joined cases, whereas this wall's own
        // edges were filtered by widthToCompare.
        var pointDistanceClose = 0.4;
        if (!wallsJoinedToThisWall.Any()) // basically the wall is not joined to anything
        {
            Edge? firstCornerEdge;
            Edge? secondCornerEdge;

            // A free-standing wall's corners are its extreme edges along its own axis: Y when the
            // wall runs along Y, and X otherwise. For example, edges starting at x = 0, 0, 10, 10
            // return the first edge at 10 and the first edge at 0.
            var wallCurveVector = wallCurve.Direction();
            if (wallCurveVector.IsParallel(XYZ.BasisY))
            {
                // Equals is an exact comparison, but the maximum is taken from the same start
                // points, so at least one edge matches whenever the list is not empty. An empty
                // list gives null and the empty result below.
                firstCornerEdge = exteriorVerticalEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).Y.Equals(
                        exteriorVerticalEdges.Select(e => e.AsCurve().GetEndPoint(0).Y).Max()));
                secondCornerEdge = exteriorVerticalEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).Y.Equals(
                        exteriorVerticalEdges.Select(e => e.AsCurve().GetEndPoint(0).Y).Min()));
            }
            else
            {
                firstCornerEdge = exteriorVerticalEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).X.Equals(
                        exteriorVerticalEdges.Select(e => e.AsCurve().GetEndPoint(0).X).Max()));
                secondCornerEdge = exteriorVerticalEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).X.Equals(
                        exteriorVerticalEdges.Select(e => e.AsCurve().GetEndPoint(0).X).Min()));
            }

            if (firstCornerEdge is null || secondCornerEdge is null)
                return edgeList;

            edgeList.Add(firstCornerEdge);
            edgeList.Add(secondCornerEdge);
            return edgeList;
        }

        // For a joined wall each side is handled separately: neighboringWall2 supplies the high-Y
        // corner and neighboringWall1 the low-Y corner. A neighbor only counts when its curve is
        // not parallel to this wall, as at an L or T junction.
        if (wallCurve.Direction().IsParallel(XYZ.BasisY))
        {
            Wall? neighboringWallOne = null;
            LocationCurve? neighboringLocationCurveOne;
            if (neighboringWall1 is not null)
            {
                neighboringLocationCurveOne = neighboringWall1.Location as LocationCurve;
                if (neighboringLocationCurveOne is not null)
                {
                    var neighboringCurveOne = neighboringLocationCurveOne.Curve.Direction();

                    if (!neighboringCurveOne.IsParallel(wallCurve.Direction()))
                        neighboringWallOne = neighboringWall1;
                }
            }

            Wall? neighboringWallTwo = null;
            LocationCurve? neighboringLocationCurveTwo;
            if (neighboringWall2 is not null)
            {
                neighboringLocationCurveTwo = neighboringWall2.Location as LocationCurve;
                if (neighboringLocationCurveTwo is not null)
                {
                    var neighboringCurveTwo = neighboringLocationCurveTwo.Curve.Direction();

                    if (!neighboringCurveTwo.IsParallel(wallCurve.Direction()))
                        neighboringWallTwo = neighboringWall2;
                }
            }

            Edge? firstCornerEdge;
            if (neighboringWallTwo is null)
            {
                firstCornerEdge = exteriorVerticalEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).Y.Equals(
                        exteriorVerticalEdges.Select(e => e.AsCurve().GetEndPoint(0).Y).Max()));
            }
            else
            {
                // Neighbor edges whose start lies within 0.4 of the plane join the candidates, so
                // the corner can be an edge of the neighboring wall when it reaches further in Y.
                WallUtil.GetWallEdges(neighboringWallTwo, out _, out var inneighboringWallTwoEdges);

                var allEdges = exteriorVerticalEdges.ToList();
                var secondCornerEdges = inneighboringWallTwoEdges
                    .Where(e => DimensionRefineryHelper.DistanceBetweenPlaneAndPoint(plane,
                        e.AsCurve().GetEndPoint(0)) <
                                pointDistanceClose).ToList();
                allEdges.AddRange(secondCornerEdges);

                firstCornerEdge = allEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).Y.Equals(
                        allEdges.Select(e => e.AsCurve().GetEndPoint(0).Y).Max()));
            }


            Edge? secondCornerEdge;
            if (neighboringWallOne is null)
            {
                secondCornerEdge = exteriorVerticalEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).Y.Equals(
                        exteriorVerticalEdges.Select(e => e.AsCurve().GetEndPoint(0).Y).Min()));
            }
            else
            {
                // This mirrors the high side: neighboringWall1's edges near the plane join the
                // candidates, and the lowest Y wins.
                WallUtil.GetWallEdges(neighboringWallOne, out _, out var inneighboringWallTwoEdges);

                var allEdges = exteriorVerticalEdges.ToList();
                var secondCornerEdges = inneighboringWallTwoEdges
                    .Where(e => DimensionRefineryHelper.DistanceBetweenPlaneAndPoint(plane,
                        e.AsCurve().GetEndPoint(0)) <
                                pointDistanceClose).ToList();
                allEdges.AddRange(secondCornerEdges);

                secondCornerEdge = allEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).Y.Equals(
                        allEdges.Select(e => e.AsCurve().GetEndPoint(0).Y).Min()));
            }

            // In this branch both corners are required, and if either is missing the still-empty
            // list is returned.
            if (secondCornerEdge is null || firstCornerEdge is null)
                return edgeList;

            edgeList.Add(firstCornerEdge);
            edgeList.Add(secondCornerEdge);
            return edgeList;
        }
        else
        {
            // Walls not parallel to Y follow the same steps on X, with neighboringWall2 giving the
            // highest X and neighboringWall1 the lowest.
            Wall? neighboringWallOne = null;
            LocationCurve? neighboringLocationCurveOne;
            if (neighboringWall1 is not null)
            {
                neighboringLocationCurveOne = neighboringWall1.Location as LocationCurve;
                if (neighboringLocationCurveOne is not null)
                {
                    var neighboringCurveOne = neighboringLocationCurveOne.Curve.Direction();

                    if (!neighboringCurveOne.IsParallel(wallCurve.Direction()))
                        neighboringWallOne = neighboringWall1;
                }
            }

            Wall? neighboringWallTwo = null;
            LocationCurve? neighboringLocationCurveTwo;
            if (neighboringWall2 is not null)
            {
                neighboringLocationCurveTwo = neighboringWall2.Location as LocationCurve;
                if (neighboringLocationCurveTwo is not null)
                {
                    var neighboringCurveTwo = neighboringLocationCurveTwo.Curve.Direction();

                    if (!neighboringCurveTwo.IsParallel(wallCurve.Direction()))
                        neighboringWallTwo = neighboringWall2;
                }
            }

            Edge? firstCornerEdge;
            if (neighboringWallTwo is null)
            {
                firstCornerEdge = exteriorVerticalEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).X.Equals(
                        exteriorVerticalEdges.Select(e => e.AsCurve().GetEndPoint(0).X).Max()));
            }
            else
            {
                WallUtil.GetWallEdges(neighboringWallTwo, out _, out var inneighboringWallTwoEdges);

                var allEdges = exteriorVerticalEdges.ToList();
                var secondCornerEdges = inneighboringWallTwoEdges
                    .Where(e => DimensionRefineryHelper.DistanceBetweenPlaneAndPoint(plane,
                        e.AsCurve().GetEndPoint(0)) <
                                pointDistanceClose).ToList();
                allEdges.AddRange(secondCornerEdges);

                firstCornerEdge = allEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).X.Equals(
                        allEdges.Select(e => e.AsCurve().GetEndPoint(0).X).Max()));
            }

            Edge? secondCornerEdge;
            if (neighboringWallOne is null)
            {
                secondCornerEdge = exteriorVerticalEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).X.Equals(
                        exteriorVerticalEdges.Select(e => e.AsCurve().GetEndPoint(0).X).Min()));
            }
            else
            {
                WallUtil.GetWallEdges(neighboringWallOne, out _, out var inneighboringWallTwoEdges);

                var allEdges = exteriorVerticalEdges.ToList();
                var secondCornerEdges = inneighboringWallTwoEdges
                    .Where(e => DimensionRefineryHelper.DistanceBetweenPlaneAndPoint(plane,
                        e.AsCurve().GetEndPoint(0)) <
                                pointDistanceClose).ToList();
                allEdges.AddRange(secondCornerEdges);

                secondCornerEdge = allEdges.FirstOrDefault(x =>
                    x.AsCurve().GetEndPoint(0).X.Equals(
                        allEdges.Select(e => e.AsCurve().GetEndPoint(0).X).Min()));
            }

            // Unlike the Y branch, each corner found is added on its own, so this branch can
            // return a single edge.
            if (firstCornerEdge is not null) edgeList.Add(firstCornerEdge);
            if (secondCornerEdge is not null) edgeList.Add(secondCornerEdge);
            return edgeList;
        }
    }


    /// <summary>
    ///     Finds the vertical edge with the largest or smallest coordinate along the chosen axis.
    /// </summary>
    /// <param name="wall">
    ///     the wall of which to find the edges.
    /// </param>
    /// <param name="yEdge">
    ///     <remarks>
    ///         Pass true to compare Y values, pass false to compare X values.
    ///     </remarks>
    /// </param>
    /// <param name="highestOrLongestEdge">
    ///     <remarks>
    ///         <para>
    ///             Pass true for the edge with the largest value, pass false for the edge with the smallest value.
    ///         </para>
    ///     </remarks>
    /// </param>
    /// <returns>edge</returns>
    public static Edge? FindWallEdge(Wall wall, bool yEdge, bool highestOrLongestEdge)
    {
        // Only the second out list of GetWallEdges is searched, and with no edges the result is
        // null.
        WallUtil.GetWallEdges(wall, out _, out var verEdges);
        if (!verEdges.Any()) return null;

        // Edges are ranked by their start point only. With yEdge true and highestOrLongestEdge
        // false on edges starting at y = 5, 2, 2, the value is 2 and the first edge at y = 2 is
        // returned.
        var yorXValue = yEdge
            ? highestOrLongestEdge
                ? verEdges.Select(x => x.AsCurve().GetEndPoint(0).Y).Max()
                : verEdges.Select(x => x.AsCurve().GetEndPoint(0).Y).Min()
            : highestOrLongestEdge
                ? verEdges.Select(x => x.AsCurve().GetEndPoint(0).X).Max()
                : verEdges.Select(x => x.AsCurve().GetEndPoint(0).X).Min();


        return verEdges.FirstOrDefault(x =>
        {
            return yEdge
                ? x.AsCurve().GetEndPoint(0).Y.Equals(yorXValue)
                : x.AsCurve().GetEndPoint(0).X.Equals(yorXValue);
        });
    }


    /// <summary>
    /// Builds refineries for each family instance on its own: one per non-blank custom reference
    /// plane name, plus one per direction group of the selected standard reference types. Both
    /// kinds can apply to the same instance.
    /// </summary>
    public static List<DimensionRefinery> CreateSingleElementDimensionRefineries(View view,
        IList<ModelElement> elements,
        List<int> references, double offset,
        List<string> customReferences)
    {
        var refineries = new List<DimensionRefinery>();
        var familyInstances = new List<DimElement>();
        foreach (var element in elements)
        {
            // Only family instances placed by a point are kept; any other element adds nothing.
            LocationPoint? locationPoint = null;
            if (element.Element is FamilyInstance instance && instance.Location is LocationPoint point)
                locationPoint = point;

            if (locationPoint is not null)
            {
                // The point is flattened to Z = 0 before any link transform and handed to
                // DimElement together with the model element; the lines below start at
                // element.ElementPoint.
                var localCenter = new XYZ(locationPoint.Point.X, locationPoint.Point.Y, 0);
                // Linked elements are mapped using a key of the element's document title and the
                // link instance id, joined by '@'.
                if (element.IsLinkedElement)
                    localCenter = CommandHelpers.TransformPointToCurrentDocumentCoordinates(localCenter, view.Document,
                        $"{element.Element.Document.Title}@{element.RevitLinkInstance.Id}");

                familyInstances.Add(new DimElement(element, localCenter));
            }
        }

        var referenceTypes = references.Select(x => (FamilyInstanceReferenceType)x).ToList();
        // Custom mode is on when at least one name is not blank; blank names are still skipped one
        // by one inside the loop.
        var isCustomReferenceMode = customReferences is not null &&
                                    customReferences.Any(name => !string.IsNullOrWhiteSpace(name));

        foreach (var element in familyInstances)
        {
            // The cast yields a FamilyInstance here, because only FamilyInstance elements were
            // added to the list above.
            var familyInstance = element.ModelElement.Element as FamilyInstance;

            if (isCustomReferenceMode)
            {
                foreach (var customReferenceName in customReferences)
                {
                    if (string.IsNullOrWhiteSpace(customReferenceName)) continue;

                    Line? refLine;
                    var refPlane = FamilyInstanceReferenceExtractor.GetCustomReferencePlaneByName(view,
                        element.ModelElement, familyInstance, customReferenceName, out refLine);
                    if (refPlane == null) continue;

                    // With a reference line, its direction is rotated by -pi/2. Without one, the
                    // instance's FacingOrientation is used directly, and a zero-length result
                    // skips the name.
                    XYZ direction = refLine != null
                        ? XYZUtil.RotateUnitVector2D(refLine.Direction, -Math.PI / 2)
                        : familyInstance.FacingOrientation;

                    if (direction == null || direction.IsZeroLength())
                        continue;

                    // The one-unit line starts at the element point, and a nonzero offset then
                    // shifts it with OffsetLineIn2D.
                    var line = Line.CreateBound(element.ElementPoint,
                        XYZUtil.MovePointByVectorAndDistance(element.ElementPoint, direction, 1));

                    if (offset != 0) line = DimensionRefineryHelper.OffsetLineIn2D(line, offset);

                    // Custom refineries carry the plane name twice, on the DimElement and in
                    // Settings.CustomReferencePlaneNames, and they set UseStoredFamilyReferences
                    // to false.
                    refineries.Add(new DimensionRefinery(line,
                        new List<DimElement>
                        {
                            new(element.ModelElement)
                            {
                                CustomReferencePlaneName = customReferenceName
                            }
                        })
                    {
                        Settings =
                        {
                            UseStoredFamilyReferences = false,
                            CustomReferencePlaneNames = new List<string> { customReferenceName }
                        }
                    });
                }
            }

            if (referenceTypes.Any())
            {
                var references2 = DimensionRefineryGrouping.GroupFamilyReferencesSelectedByDirection(view,
                    element.ModelElement, familyInstance, referenceTypes);
                if (references2 is not null)
                    foreach ((var groupDirection, List<FamilyInstanceReferenceType> groupReferenceTypes) in references2)
                    {
                        var elementsList = new List<DimElement>();
                        Line? line = null;

                        // Every reference type in the group becomes a DimElement, but the line
                        // comes from the first type that produces a direction; later types only
                        // add elements.
                        foreach (var item in groupReferenceTypes)
                        {
                            var dimElement = new DimElement(element.ModelElement) { FamilyInstanceReferenceType = item };
                            elementsList.Add(dimElement);

                            if (line is not null) continue;

                            XYZ direction;
                            // CenterFrontBack measures along FacingOrientation. CenterLeftRight
                            // measures along FacingOrientation turned by +pi/2, so a facing of
                            // (0,1,0) gives about (-1,0,0).
                            if (item.Equals(FamilyInstanceReferenceType.CenterFrontBack))
                            {
                                direction = familyInstance.FacingOrientation;
                            }
                            else if (item.Equals(FamilyInstanceReferenceType.CenterLeftRight))
                            {
                                var toRadians = Math.PI / 2;
                                var cosTheta = Math.Cos(toRadians);
                                var sinTheta = Math.Sin(toRadians);

                                var dirX = familyInstance.FacingOrientation.X;
                                var dirY = familyInstance.FacingOrientation.Y;

                                var rotated = new XYZ(cosTheta * dirX - sinTheta * dirY,
                                    sinTheta * dirX + cosTheta * dirY, 0);
                                // A facing vector with no XY part rotates to zero length. In that
                                // case the center reference line's direction, rotated by -pi/2, is
                                // used instead.
                                if (!rotated.IsZeroLength())
                                {
                                    direction = rotated.Normalize();
                                }
                                else
                                {
                                    FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view,
                                        element.ModelElement, familyInstance, item, out var centerReferenceLine);
                                    // Here continue moves on to the next reference type, while the
                                    // DimElement already added for this type stays in the list.
                                    if (centerReferenceLine is null) continue;
                                    direction = XYZUtil.RotateUnitVector2D(centerReferenceLine.Direction,
                                        -Math.PI / 2);
                                }
                            }
                            else
                            {
                                // Other types use their reference line rotated by -pi/2. If none
                                // is found, the orientation fallback vector for that type is
                                // rotated the same way, and the type is passed over when that
                                // vector is also null.
                                FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, element.ModelElement,
                                    familyInstance, item, out var referenceLine);
                                if (referenceLine is null)
                                {
                                    var orientationVector =
                                        DimensionRefineryGrouping.GetOrientationFallbackVector(familyInstance, item);
                                    if (orientationVector is null) continue;
                                    var toRadiansOrientation = -Math.PI / 2;
                                    direction = XYZUtil.RotateUnitVector2D(orientationVector, toRadiansOrientation);
                                }
                                else
                                {
                                    direction = XYZUtil.RotateUnitVector2D(referenceLine.Direction,
                                        -Math.PI / 2);
                                }
                            }

                            line = Line.CreateBound(element.ElementPoint,
                                XYZUtil.MovePointByVectorAndDistance(element.ElementPoint, direction, 1));

                            if (offset != 0) line = DimensionRefineryHelper.OffsetLineIn2D(line, offset);
                        }

                        // A group in which no type produced a direction is dropped together with
                        // its DimElements.
                        if (line is null) continue;

                        refineries.Add(new DimensionRefinery(line, elementsList)
                        {
                            Settings =
                            {
                                UseStoredFamilyReferences = true
                            }
                        });
                    }
            }
        }

        return refineries;
    }
}
