/*
 * Geometry and filtering helpers for placing dimension lines in Revit views. Fixture points are
 * read from family instance locations or bounding boxes, and points from linked models are
 * converted into the host document's coordinates. Fixtures are grouped along lines through pairs
 * of points, and each group becomes a DimensionRefinery. Hosted doors and windows are filtered by
 * whether they are visible in the view and, in plans, whether they sit below the cut plane. The
 * static RevitState.Document serves as the host document, both for coordinate transforms and for
 * telling host elements from linked ones by document title.
 */
namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Shared;

using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

/// <summary>
/// All members shown are static, so none of them reads or needs an instance of the base refinery.
/// </summary>
public class DimensionRefineryUtilities : DimensionRefinery
{
    /// <summary>
    /// Get the point of the model element if it is family instance
    /// </summary>
    public static XYZ? GetFamilyInstanceModelElementPoint(ModelElement? modelElement)
    {
        // The result is null unless the element is a FamilyInstance placed by a point, so
        // curve-driven instances and other elements yield no point.
        LocationPoint? elementLocation = null;

        if (modelElement?.Element != null && modelElement.Element is FamilyInstance familyInstance)
        {
            elementLocation = familyInstance.Location as LocationPoint;
        }

        if (elementLocation == null)
        {
            return null;
        }

        var point = elementLocation.Point;

        // A linked element's point is in the link's coordinates; the transform helper identifies
        // the link by a "title@id" key built from the link document title and the link instance
        // id.
        if (modelElement.IsLinkedElement)
        {
            point = CommandHelpers.TransformPointToCurrentDocumentCoordinates(
                point,
                EvraVio.CYROREX.Core.State.RevitState.Document,
                (string) $"{modelElement.RevitLinkInstance!.GetLinkDocument().Title}@{modelElement.RevitLinkInstance.Id}"
            );
        }

        return point;
    }

    public static bool DirectionsAreSimilar(XYZ dir1, XYZ dir2)
    {
        // A cross product near zero means the directions are parallel, and a positive dot product
        // rules out opposite senses. For example, (1,0,0) and (-1,0,0) are parallel but not
        // similar. The vectors are not normalized, so the tolerance applies to a product scaled by
        // their lengths.
        return dir1.CrossProduct(dir2).IsAlmostEqualTo(XYZ.Zero) && dir1.DotProduct(dir2) > 0;
    }

    public static bool DirectionsAreParallel(XYZ dir1, XYZ dir2)
    {
        // This accepts both senses, so (1,0,0) and (-1,0,0) count as parallel.
        return dir1.CrossProduct(dir2).IsAlmostEqualTo(XYZ.Zero);
    }

    public static bool IsLineClose(Line line1, Line line2, double proximityThreshold)
    {
        var direction1 = line1.Direction.Normalize();
        var direction2 = line2.Direction.Normalize();

        // Non-parallel lines are never close, however near they come.
        if (!direction1.CrossProduct(direction2).IsZeroLength())
        {
            return false;
        }

        // Line.Distance on a bound line measures to the segment, so collinear segments far apart
        // along their axis stay apart. With a threshold of 0.5, segments (0,0)-(1,0) and
        // (0,0.3)-(2,0.3) return true because the first endpoint lies 0.3 from the second line.
        var distance1 =  line2.Distance(line1.GetEndPoint(0));
        var distance2 = line2.Distance(line1.GetEndPoint(1));
        var distance3 = line1.Distance(line2.GetEndPoint(0));
        var distance4 = line1.Distance(line2.GetEndPoint(1));

        return (distance1 <= proximityThreshold || distance2 <= proximityThreshold || distance3 <= proximityThreshold || distance4 <= proximityThreshold);
    }

    public static XYZ GetPerpendicularDirection(XYZ direction, View? view = null)
    {
        if (view == null)
        {
            // Without a view, (x,y,z) maps to (y,-x,z), a quarter turn clockwise in the XY plane
            // with Z kept, so (1,0,0) becomes (0,-1,0).
            return new XYZ(direction.Y, -direction.X, direction.Z);
        }

        // Handle plans and ceiling plans
        if (view.ViewType == ViewType.FloorPlan ||
            view.ViewType == ViewType.CeilingPlan ||
            view.ViewType == ViewType.AreaPlan ||
            view.ViewType == ViewType.EngineeringPlan)
        {
            return new XYZ(direction.Y, -direction.X, direction.Z);
        }

        // Handle elevations and sections using view coordinates
        if (view.ViewType == ViewType.Elevation ||
            view.ViewType == ViewType.Section)
        {
            var viewRight = view.RightDirection;
            var viewUp = view.UpDirection;
            var viewNormal = view.ViewDirection;

            // Subtracting the component along the view normal projects the direction onto the view
            // plane, so the perpendicular lies in what the section or elevation shows.
            var directionInView = direction - direction.DotProduct(viewNormal) * viewNormal;

            // A direction pointing straight into the view has no in-plane part, so the view's
            // right direction is used instead.
            if (directionInView.IsZeroLength())
            {
                return viewRight;
            }

            var directionNormalized = directionInView.Normalize();
            // The normal crossed with an in-plane direction gives the in-plane direction at right
            // angles to it.
            var perpendicular = viewNormal.CrossProduct(directionNormalized);

            if (!perpendicular.IsZeroLength())
            {
                return perpendicular.Normalize();
            }

            return viewUp;
        }

        // Default fallback
        return new XYZ(direction.Y, -direction.X, direction.Z);
    }

    /// <summary>
    /// Duplicate elements are elements that are dimensioned in more than one line. It should be filtered out.
    /// </summary>
    public static List<DimensionRefinery> FilterOutDuplicatedLines(List<DimensionRefinery> dimensionRefineries)
    {
        // Entries with no dimensioned elements are dropped. Otherwise the first entry with a given
        // element set is kept and the input order is preserved.
        var refineryList = new List<DimensionRefinery>();

        var tracker = new List<string>();

        foreach (var dimensionRefinery in dimensionRefineries)
        {
            if (dimensionRefinery.ElementsBeingDimensioned.Count == 0)
            {
                continue;
            }

            // The key joins UniqueIds in list order, so the same elements listed in a different
            // order give different keys and are both kept.
            var dimensionReferenceTracker = string.Join("-", dimensionRefinery.ElementsBeingDimensioned.Select(
                x => x.ModelElement.Element.UniqueId).ToList().ToArray());

            if (tracker.Contains(dimensionReferenceTracker))
            {
                continue;
            }

            refineryList.Add(dimensionRefinery);

            tracker.Add(dimensionReferenceTracker);
        }

        return refineryList;
    }

    /// <summary>
    ///     Finds the furthest line from a given list of Line objects based on the
    ///     position of their midpoints along the perpendicular direction.
    /// </summary>
    /// <param name="lines">The list of Line objects to analyze.</param>
    public static Line GetFurthestLine(List<Line> lines)

    {
        // Callers must pass a non-empty list. A single line is returned as is.
        if (lines == null || lines.Count == 0)
        {
            throw new ArgumentException("The lines list cannot be null or empty.");
        }

        if (lines.Count == 1)
        {
            return lines[0];
        }

        // The first line's direction is used for every line, so the list should hold parallel
        // lines. Negating the viewless perpendicular (y,-x,z) gives (-y,x,-z). For lines along
        // (1,0,0) this is (0,1,0), so the line whose midpoint has the largest Y wins.
        var direction = lines.FirstOrDefault()!.Direction;
        var formPerpendicularDirection = GetPerpendicularDirection(direction);
        var formDirection = formPerpendicularDirection.Negate();

        Line? result = null;
        var maxDistance = double.NegativeInfinity;

        foreach (var line in lines)
        {
            var lineMidPoint = (line.GetEndPoint(0) + line.GetEndPoint(1)) * 0.5;
            var distance = lineMidPoint.DotProduct(formDirection);

            // The comparison is strict, so on a tie the earlier line wins. If no distance beats
            // negative infinity, for example when every distance is NaN, the first line is
            // returned.
            if (distance > maxDistance)
            {
                maxDistance = distance;
                result = line;
            }
        }

        return result ?? lines[0];
    }

    public static List<FamilyInstance> GetWallHostedElementsVisibleInView(View view, Wall wall)
    {
        var filter = new ElementClassFilter(typeof(FamilyInstance));
        // Hosted family instances are found as elements that depend on the wall, then looked up in
        // the wall's own document.
        var wallDependentElements = wall.GetDependentElements(filter);

        var allWallHostedFamilyInstance = new List<FamilyInstance>();

        foreach (var objectId in wallDependentElements)
        {
            var element = wall.Document.GetElement(objectId);

            FamilyInstance? instance = null;

            if (element != null)
            {
                instance = element as FamilyInstance;
            }

            if (instance != null)
            {
                allWallHostedFamilyInstance.Add(instance);
            }
        }

        if (!allWallHostedFamilyInstance.Any())
        {
            return new List<FamilyInstance>();
        }

        // Doors and windows are checked for visibility separately, each with its own category id.
        // Instances in any other hosted category are dropped here.
        var doorInViewList = GetElementsOfCategoryInView(
            view.Document,
            view.Id,
            new ElementId(BuiltInCategory.OST_Doors),
            allWallHostedFamilyInstance.Where(x =>
                FamilyElementUtil.GetElementIdInteger(x.Category.Id).Equals((int)BuiltInCategory.OST_Doors)));

        var windowInViewList = GetElementsOfCategoryInView(
            view.Document,
            view.Id,
            new ElementId(BuiltInCategory.OST_Windows),
            allWallHostedFamilyInstance.Where(x =>
                FamilyElementUtil.GetElementIdInteger(x.Category.Id).Equals((int)BuiltInCategory.OST_Windows)));

        var combinedList = new List<FamilyInstance>();
        combinedList.AddRange(doorInViewList.Select(x => x.Element).OfType<FamilyInstance>());
        combinedList.AddRange(windowInViewList.Select(x => x.Element).OfType<FamilyInstance>());

        if (!combinedList.Any())
        {
            return new List<FamilyInstance>();
        }

        // Sections, elevations and other non-plan views return the visible doors and windows with
        // no height test.
        if (view is not ViewPlan planView)
        {
            return combinedList;
        }

        // Retrieve the cut plane offset from the view
        var cutPlaneOffset = planView.GetViewRange().GetOffset(PlanViewPlane.CutPlane);
        var level = planView.GenLevel;
        if (level != null)
        {
            cutPlaneOffset += level.ProjectElevation;
        }

        var filteredInstances = new List<FamilyInstance>();

        foreach (var instance in combinedList)
        {
            XYZ? location = null;

            // Instances not placed by a point have no location and are left out of plan results.
            if (instance.Location is LocationPoint locPoint)
            {
                location = locPoint.Point;
            }

            // Check if the location exists and is lower than the cut plane offset
            if (location != null && location.Z <= cutPlaneOffset)
            {
                filteredInstances.Add(instance);
            }
        }

        return filteredInstances;
    }

    public static List<ModelElement> GetElementsOfCategoryInView(Document doc, ElementId viewId, ElementId categoryId,
        IEnumerable<Element> elementsToCheck)
    {
        // The input is enumerated several times below, so a lazy query passed in is evaluated
        // again each time.
        if (elementsToCheck == null || !elementsToCheck.Any())
        {
            return new List<ModelElement>();
        }

        var elementsInViewFilteredList = new List<ModelElement>();

        // Elements are split into host and linked by comparing document titles with the active
        // document's title.
        var allLinkedElements = elementsToCheck
            .Where(x => !x.Document.Title.Equals(EvraVio.CYROREX.Core.State.RevitState.Document.Title)).ToList();

        var allCurrentDocumentElements = elementsToCheck
            .Where(x => x.Document.Title.Equals(EvraVio.CYROREX.Core.State.RevitState.Document.Title)).ToList();

        var allAreElements = elementsToCheck.All(x => x is FamilyInstance);

        // When every element is a FamilyInstance, host elements are kept if they appear in the
        // view's collector of top-level instances. Nested instances with a SuperComponent are
        // excluded, and categoryId does not narrow the host results on this path.
        if (allAreElements)
        {
            if (allLinkedElements.Any())
            {
                var linkedElements = CommandHelpers.GetLinkedElementsVisibleInView(
                    viewId,
                    categoryId,
                    allLinkedElements);

                elementsInViewFilteredList.AddRange(linkedElements);
            }

            if (allCurrentDocumentElements.Any())
            {
                var listFamilyInstances = new FilteredElementCollector(doc, viewId)
                    .OfClass(typeof(FamilyInstance))
                    .Cast<FamilyInstance>()
                    .Where(a => a.SuperComponent == null)
                    .Select(x => x.Id)
                    .ToList();

                elementsInViewFilteredList.AddRange(
                    allCurrentDocumentElements
                        .Where(e => listFamilyInstances.Contains(e.Id))
                        .Select(x => new ModelElement(x))
                        .ToList());
            }

            return elementsInViewFilteredList;
        }

        if (allLinkedElements.Any())
        {
            // If any linked element is a Level, a warning is logged and no linked elements are
            // added at all, including those that are not levels.
            if (allLinkedElements.Any(x => x is Level))
            {
                CYROREXLogger.Log(new TaskLog()
                {
                    ElementId = "-1",
                    ElementName = "",
                    ElementAction = ElementAction.LinkedSupport,
                    Status = Status.Warning,
                    Notes = "CYROREX does not support linked level dimensions.",
                });
            }
            else
            {
                var linkedElements = CommandHelpers.GetLinkedElementsVisibleInView(
                    viewId,
                    categoryId,
                    allLinkedElements);

                elementsInViewFilteredList.AddRange(linkedElements);
            }
        }

        if (allCurrentDocumentElements.Any())
        {
            // In the general path, host elements must be non-type, view-independent elements of
            // the given category that the view collects.
            var elementsInView1 = doc.NewCollector(viewId)
                .OfCategoryId(categoryId)
                .WhereElementIsNotElementType()
                .WhereElementIsViewIndependent()
                .Select(el => el.Id)
                .ToList();

            elementsInViewFilteredList.AddRange(
                allCurrentDocumentElements
                    .Where(e => elementsInView1.Contains(e.Id))
                    .Select(x => new ModelElement(x))
                    .ToList());
        }

        return elementsInViewFilteredList;
    }

    public static List<DimensionRefinery> CreateGridOfElementsCrossingLines(View view, List<DimElement> allFixtures,
        double offsetFromElement)
    {
        var fixturesDirectionAndPoints = new Dictionary<Line, List<DimElement>>();

        foreach (var dimElement1 in allFixtures)
        {
            // Each ordered pair of fixtures yields a line, so A–B and B–A both create entries. The
            // duplicates are merged by the sorted-id check further down.
            for (var i = 0; i < allFixtures.Count - 1; i++)
            {
                if (dimElement1.ModelElement.Element.Id == allFixtures[i].ModelElement.Element.Id)
                {
                    continue;
                }

                // Pairs closer than the short-curve tolerance are skipped because Line.CreateBound
                // cannot build a line that short.
                if (dimElement1.ElementPoint.DistanceTo(allFixtures[i].ElementPoint) <
                    view.Document.Application.ShortCurveTolerance)
                {
                    continue;
                }

                var ls = Line.CreateBound(
                    dimElement1.ElementPoint,
                    allFixtures[i].ElementPoint);

                var connectedFixtures = new List<DimElement>();
                connectedFixtures.Add(dimElement1);
                connectedFixtures.Add(allFixtures[i]);

                foreach (var dimElement in allFixtures)
                {
                    if (connectedFixtures.Contains(dimElement))
                    {
                        continue;
                    }

                    // Any other fixture within 0.8 internal units of the segment joins the group,
                    // so a line collects every fixture lying roughly along it.
                    if (ls.Distance(dimElement.ElementPoint) > 0.8)
                    {
                        continue;
                    }

                    connectedFixtures.Add(dimElement);
                }

                fixturesDirectionAndPoints.Add(
                    ls,
                    connectedFixtures);
            }
        }

        //order the dimensions so that the largest affected elements get dimensioned first
        var fixturesDirectionAndPointsOrderedDict = fixturesDirectionAndPoints
            .OrderByDescending(entry => entry.Value.Count)
            .ToDictionary(pair => pair.Key, pair => pair.Value);

        var fixturesDirectionAndPointsOrdered = new List<(Line, List<DimElement>)>();

        // remove duplicate dictionary records
        var tracker = new List<string>();

        foreach (var pair in fixturesDirectionAndPointsOrderedDict)
        {
            // Sorting the UniqueIds makes the key independent of the order in which fixtures were
            // collected.
            var dimensionReferenceTracker = string.Join(",",
                pair.Value
                    .Select(x => x.ModelElement.Element.UniqueId)
                    .OrderBy(x => x)
                    .ToList());

            // The substring test also skips a group whose key appears inside an earlier, larger
            // key. With "A,B,C" kept, "A,B" and "B,C" are skipped, but "A,C" is not.
            var trackerCheck = tracker.FirstOrDefault(x => x.Contains(dimensionReferenceTracker));

            if (trackerCheck != null)
            {
                continue;
            }

            tracker.Add(dimensionReferenceTracker);

            fixturesDirectionAndPointsOrdered.Add((pair.Key, pair.Value));
        }

        var dimRefineryList = new List<DimensionRefinery>();

        var allElementIdUsed = new List<string>();

        foreach (var (key, value) in fixturesDirectionAndPointsOrdered)
        {
            if (!value.Any())
            {
                continue;
            }

            var filteredSecond = new List<DimElement>();

            var counter = 0;
            // Fixtures already placed on an earlier and larger line are excluded, so each fixture
            // is dimensioned on at most one line.
            foreach (var dimElement in value)
            {
                var elmId = dimElement.ModelElement.Element.UniqueId;

                if (!allElementIdUsed.Contains(elmId))
                {
                    filteredSecond.Add(dimElement);
                }

                counter++;
            }

            var line = key;
            // The offset side starts as the line direction turned by a quarter turn. It is turned
            // the other way when the first fixture faces a negative direction.
            var perpendicularDirection =
                XYZUtil.RotateUnitVector2D(line.Direction, Math.PI / 2);

            // if this will be flipped then the parameters will say not to move the line below instead of above
            if (value.FirstOrDefault()?.ModelElement?.Element is FamilyInstance element)
            {
                // The X component rounded to one decimal is tested first, and Y only when X shows
                // no minus sign. For example, X = -0.7 gives "-0.7" and flips the side.
                var facingOrientation = Math.Round(element.FacingOrientation.X, 1);

                if (facingOrientation.ToString().Contains('-'))
                {
                    perpendicularDirection = XYZUtil.RotateUnitVector2D(line.Direction, -(Math.PI / 2));
                }
                else
                {
                    facingOrientation = Math.Round(element.FacingOrientation.Y, 1);

                    if (facingOrientation.ToString().Contains('-'))
                    {
                        perpendicularDirection = XYZUtil.RotateUnitVector2D(line.Direction, -(Math.PI / 2));
                    }
                }
            }

            if (filteredSecond.Count >= 1)
            {
                // With a non-zero offset, the line is rebuilt from the original start point moved
                // sideways by the offset, keeping the same direction and length. A zero offset
                // keeps the line through the fixture points.
                if (offsetFromElement != 0)
                {
                    var startPoint =
                        key.GetEndPoint(0).MovePointByVectorAndDistance(perpendicularDirection, offsetFromElement);

                    var endPoint =
                        startPoint.MovePointByVectorAndDistance(line.Direction, line.Length);

                    line = Line.CreateBound(
                        startPoint,
                        endPoint);
                }

                // Recording these ids lets later, smaller groups skip them. The refinery holds
                // only the unused fixtures, not the whole group.
                allElementIdUsed.AddRange(filteredSecond.Select(e => e.ModelElement.Element.UniqueId).ToList());

                dimRefineryList.Add(new DimensionRefinery(DimensionRefineryHelper.SimplifyLine(view, line), filteredSecond));
            }
        }

        return dimRefineryList;
    }

    /// <summary>
    /// Used to find an "average" point between elements to help determine
    /// dimension line placement when it is not a straight line or to account
    /// for the size of the element.
    /// </summary>
    public static XYZ FindAverageOfAllFamilyInstanceLocationInElevation(View view, List<DimElement>? dimElements)
    {
        // XYZ.Zero stands for no result, both for empty input and when no element is a
        // point-placed family instance, so callers cannot tell it from a real origin.
        if (dimElements == null || !dimElements.Any())
        {
            return XYZ.Zero;
        }

        var locs = new List<XYZ>();

        foreach (var dimElement in dimElements)
        {
            LocationPoint? location = null;
            var familyInstance = dimElement.ModelElement?.Element as FamilyInstance;

            if (familyInstance != null)
            {
                location = familyInstance.Location as LocationPoint;
            }

            if (location != null)
            {
                var locationPoint = location.Point;
                // The centre of the view-specific bounding box replaces the insertion point when
                // one exists, so the element's size is taken into account.
                var boundingBoxXyz = familyInstance.get_BoundingBox(view);

                if (boundingBoxXyz != null)
                {
                    locationPoint = BoundingBoxUtil.GetBoundingBoxCenter(boundingBoxXyz);
                }

                if (dimElement.ModelElement.IsLinkedElement)
                {
                    // Linked points are moved into host coordinates with the same "title@id" key
                    // format used for single elements.
                    locationPoint = CommandHelpers.TransformPointToCurrentDocumentCoordinates(
                        locationPoint,
                        view.Document,
                        (string) $"{dimElement.ModelElement.Element.Document.Title}@{dimElement.ModelElement.RevitLinkInstance!.Id}");
                }

                locs.Add(locationPoint);
            }
        }

        if (locs.Any())
        {
            return CalculateAveragePoint(locs);
        }

        return XYZ.Zero;
    }

    public static XYZ CalculateAveragePoint(List<XYZ> points)
    {
        // This returns the mean of each coordinate, so (0,0,0) and (2,4,6) give (1,2,3). An empty
        // or null list gives XYZ.Zero.
        if (points == null || !points.Any())
        {
            return XYZ.Zero;
        }

        double sumX = 0;
        double sumY = 0;
        double sumZ = 0;
        var count = points.Count;

        foreach (var point in points)
        {
            sumX += point.X;
            sumY += point.Y;
            sumZ += point.Z;
        }

        return new XYZ(sumX / count, sumY / count, sumZ / count);
    }

    /// <summary>
    /// Used to recreate the position of a dim line when moving a line above the first prior positioned line
    /// </summary>
    public static Line CreateRepositionedLine(
        View view,
        Line originalLine,
        XYZ storedBasePosition,
        double layerOffset,
        XYZ direction)
    {
        // The stored base position plus the view-aware perpendicular of the given direction,
        // scaled by the layer offset, becomes the new start. The original line supplies only its
        // direction and length. For example, in a plan with direction (1,0,0), a layer offset of
        // 2, base (0,0,0) and length 5, the result runs from (0,-2,0) to (5,-2,0).
        var upDirection = GetPerpendicularDirection(direction, view) * layerOffset;

        var point1 = originalLine.GetEndPoint(0);
        var point2 = originalLine.GetEndPoint(1);

        var lineDirection = originalLine.Direction;
        var lineLength = originalLine.Length;

        var start = storedBasePosition + upDirection;

        var end = start + (lineDirection * lineLength);

        return Line.CreateBound(start, end);
    }
}
