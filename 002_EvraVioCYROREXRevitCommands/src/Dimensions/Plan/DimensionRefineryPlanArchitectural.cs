/*
 * Turns plan-view model elements into DimensionRefinery objects, each pairing a dimension line
 * with the DimElement list it should measure, for rooms, location-curve elements, element lengths
 * against grids, walls, grids and railings. The public entry points read Revit geometry, group
 * elements by direction through the grouping and utility helpers, lay out a line per group, and
 * then trim or offset that line; none of them creates dimensions in the document. Linked elements
 * have their curves moved into host coordinates and carry their link instance along. The wall
 * entry point runs each requested option in turn, raises the offset for each exterior string, and
 * logs failures per option instead of letting them escape.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.AnnotationCollision;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using Line = Autodesk.Revit.DB.Line;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Plan;

/// <summary>
/// Every member here is a static factory, and results are built as base DimensionRefinery
/// instances, so the code shown never creates an instance of this subclass.
/// </summary>
public class DimensionRefineryPlanArchitectural : DimensionRefinery
{
    /// <summary>
    /// For each room, turns its finish-face boundary segments into DimElements and groups them by
    /// parallel direction. Each group gets one DimensionRefinery whose line crosses the group a
    /// quarter turn from its direction, through the centre of its curves. Wall segments also get an
    /// interior or exterior finish-face reference, chosen by probing which side of the wall lies in
    /// the room. Rooms that yield no usable segments add nothing, and the method returns an empty
    /// list rather than throwing.
    /// </summary>
    public static List<DimensionRefinery> CreateRoomDimensionRefineriesInPlan(View view, IList<ModelElement> elements, double offset)
    {
        var dimensionLines = new List<DimensionRefinery>();

        #region Dimension Rooms

        if (!elements.Any()) return dimensionLines;

        // Finish location makes the segments follow the finish faces of bounding elements. This
        // matches the finish-face references chosen for walls further down.
        var spatialElementOptions = new SpatialElementBoundaryOptions
        {
            SpatialElementBoundaryLocation = SpatialElementBoundaryLocation.Finish,
            StoreFreeBoundaryFaces = false
        };

        foreach (var element in elements)
        {
            // Skips anything that is not a Room, and any room whose Location is not a
            // LocationPoint with a point, so rooms without a placement point are left out.
            if (element.Element is not Room room || room.Location is not LocationPoint { Point: not null }) continue;

            var dimELements = new List<DimElement>();
            // Returns one segment list per boundary loop, so segments from every loop of the room
            // feed the same direction groups.
            var boundaries = room.GetBoundarySegments(spatialElementOptions);

            foreach (var item in boundaries)
            {
                foreach (var segment in item.Cast<BoundarySegment>())
                {
                    // The id is resolved in the room's own document, which for a linked room is
                    // the link document. Segments whose id resolves to no element are dropped.
                    var roomBoundaryElement = room.Document.GetElement(segment.ElementId);
                    if (roomBoundaryElement == null) continue;

                    var boundaryElementCurve = segment.GetCurve();

                    // Each arc segment is logged as a warning against the room and skipped; the
                    // room's straight segments are still processed.
                    if (boundaryElementCurve is Arc)
                    {
                        var logInfo = new TaskLog
                        {
                            ElementId = element.Element.Id.ToString(),
                            ElementName = "Room",
                            ElementAction = ElementAction.ElementsBeingDimensioned,
                            Status = Status.Warning,
                            Notes = "Arc segments in room boundaries cannot be dimensioned."
                        };
                        CYROREXLogger.Log(logInfo);
                        continue;
                    }

                    // For linked rooms the segment curve is moved into host coordinates, so
                    // grouping, centring and the dimension line below all work in the host model's
                    // space.
                    if (element.IsLinkedElement)
                    {
                        boundaryElementCurve = CommandHelpers.TransformCurveToCurrentDocumentCoordinates(
                            element.RevitLinkInstance, boundaryElementCurve);
                    }

                    // Walls get a WallDimElement so a finish-face reference can be stored on it
                    // later. Any other bounding element becomes a plain DimElement carrying the
                    // segment curve.
                    switch (roomBoundaryElement)
                    {
                        case Wall wall:
                            {
                                var wallDimElement = new WallDimElement(wall) { ElementCurve = boundaryElementCurve };
                                if (element.IsLinkedElement)
                                {
                                    // The link instance is copied onto the wrapped element, so
                                    // later steps know that the wall comes from that link.
                                    wallDimElement.ModelElement.RevitLinkInstance = element.RevitLinkInstance;
                                }
                                dimELements.Add(wallDimElement);
                                break;
                            }
                        default:
                            {
                                var modelElement = new ModelElement(roomBoundaryElement);
                                if (element.IsLinkedElement)
                                {
                                    modelElement.RevitLinkInstance = element.RevitLinkInstance;
                                }
                                dimELements.Add(new DimElement(modelElement, boundaryElementCurve));
                                break;
                            }
                    }
                }
            }

            #region Group Dim Elements

            // Groups are keyed by the first direction seen. Each later segment joins the first key
            // that IsParallel accepts for its normalized direction; otherwise it starts a new
            // group.
            var dimGroups = new Dictionary<XYZ, List<DimElement>>();

            foreach (var dimElement in dimELements)
            {
                var dir = dimElement.ElementCurve.Direction().Normalize();

                if (dimGroups.Any(x => x.Key.IsParallel(dir)))
                {
                    dimGroups.FirstOrDefault(x => x.Key.IsParallel(dir))
                        .Value.Add(dimElement);
                }
                else
                {
                    dimGroups.Add(dir, new List<DimElement> { dimElement });
                }
            }

            foreach (var dimGroup in dimGroups)
            {
                var refinerylist = dimGroup.Value;
                
                // The group's centre and its largest midpoint-to-midpoint distance define the
                // dimension line. The line is centred on that point, runs along the direction a
                // quarter turn from the group key, and is as long as that distance.
                var centerofcurve = DimensionRefineryPlanUtilities.GetCurvesCenter(
                    refinerylist.Select(x => x.ElementCurve).ToList());

                var perpdir = XYZUtil.RotateUnitVector2D(dimGroup.Key, -Math.PI / 2);
                var curvelength = DimensionRefineryPlanUtilities.GetMaxDistanceBetweenCurveMidpoints(
                    refinerylist.Select(x => x.ElementCurve).ToList());

                // A single segment, or segments whose midpoints coincide, give a distance of zero,
                // so a length of 1 is used and a line can still be built. Example: two parallel
                // walls with midpoints 12 apart give a line running from 6 before the centre to 6
                // after it.
                if (curvelength == 0)
                    curvelength = 1;

                var point1 = XYZUtil.MovePointByVectorAndDistance(centerofcurve, perpdir.Negate(), curvelength / 2);
                var point2 = XYZUtil.MovePointByVectorAndDistance(centerofcurve, perpdir, curvelength / 2);

                // Line.CreateBound rejects curves shorter than the application's short-curve
                // tolerance, so such a group is skipped rather than failing the whole room.
                if (point1.DistanceTo(point2) < view.Document.Application.ShortCurveTolerance)
                    continue;

                Line line = Line.CreateBound(point1, point2);
                // The offset is applied after the line is sized and shifts it sideways in plan. An
                // offset of zero leaves the line through the centre.
                if (offset != 0)
                {
                    line = DimensionRefineryHelper.OffsetLineIn2D(line, offset);
                }

                // usedPlane holds one vertical plane per kept segment, built through the segment's
                // midpoint and containing both its direction and the Z axis. A later segment whose
                // midpoint lies within 0.01 of any stored plane (distance rounded to 3 decimals)
                // is dropped. Collinear pieces of one face, such as a wall split into two boundary
                // segments, are therefore measured once.
                var usedDimelements = new List<DimElement>();
                var usedPlane = new List<Plane>();

                foreach (var curve in refinerylist)
                {
                    var point = curve.ElementCurve.Midpoint();
                    if (usedPlane.Any(x => Math.Abs(Math.Round(x.SignedDistanceTo(point), 3)) <= 0.01))
                        continue;

                    var plane = Plane.CreateByThreePoints(
                        point,
                        XYZUtil.MovePointByVectorAndDistance(point, curve.ElementCurve.Direction(), 1),
                        XYZUtil.MovePointByVectorAndDistance(point, XYZ.BasisZ, 1));

                    usedPlane.Add(plane);

                    Wall? wall = null;
                    // Only a WallDimElement that wraps a Wall gets a stored finish-face reference;
                    // other elements are added unchanged.
                    if (curve is WallDimElement { ModelElement.Element: Wall w })
                    {
                        wall = w;
                    }

                    if (wall is not null)
                    {
                        // IsPointInRoom tests in the room's document coordinates, so for a linked
                        // room the host-space midpoint is mapped back through the inverse link
                        // transform. wall.Orientation also comes from the link document, which
                        // keeps both values in the same space.
                        var roomPoint = element.IsLinkedElement
                            ? element.RevitLinkInstance.GetTotalTransform().Inverse.OfPoint(point)
                            : point;
                        // A probe placed 0.5 from the midpoint along the wall's Orientation
                        // decides the face. If the probe falls inside the room, the interior
                        // finish face is stored; otherwise the exterior one is. UseStoredReference
                        // is set in both cases, so the stored face is the one used.
                        var offsetpoint = XYZUtil.MovePointByVectorAndDistance(roomPoint, wall.Orientation, 0.5);
                        if (room.IsPointInRoom(offsetpoint))
                        {
                            ((WallDimElement)curve).StoredReference = WallLocationReference.PlanFinishFaceInterior;
                            ((WallDimElement)curve).UseStoredReference = true; 
                        }
                        else
                        {
                            ((WallDimElement)curve).StoredReference = WallLocationReference.PlanFinishFaceExterior;
                            ((WallDimElement)curve).UseStoredReference = true; 
                        }
                    }

                    // Every segment that passes the plane check is measured, whether or not it is
                    // a wall.
                    usedDimelements.Add(curve);
                }

                // Each direction group yields at most one refinery, so the list grows by the
                // number of groups that produced a long enough line.
                dimensionLines.Add(new DimensionRefinery(line, usedDimelements));
            }

            #endregion
        }

        return dimensionLines;
        #endregion
    }

    /// <summary>
    /// Refines the locCurveDIR reference lines so that they are only as long as the elements being dimensioned.
    /// </summary>
    private static IList<DimensionRefinery> RefineDimensionLines(Document doc, List<DimensionRefinery> locCurveRefineries)
    {
        // Each refinery is changed in place, and the same list is returned. For every dimensioned
        // curve, the first overlap point with the dimension line is collected. When there are at
        // least two points, the line is rebuilt between the extreme points along its own
        // direction. Example: crossings that project to 3, 10 and 7 give a line from the point at
        // 3 to the point at 10.
        foreach (var refinery in locCurveRefineries)
        {
            var dimLine = refinery.Line;

            var intersectingPoints = new List<XYZ>();

            foreach (var curve in refinery.ElementsBeingDimensioned)
            {
                // A Detailed result is requested so that the overlap points can be read. Curves
                // that do not cross the line, or that report no overlap points, add nothing.
                var intLine = CurveIntersectCompatExtensions.Intersect(curve.ElementCurve, dimLine, CurveIntersectResultOption.Detailed);
                if (intLine.Result != SetComparisonResult.Overlap)
                {
                    continue;
                }

                var points = intLine.GetOverlaps();
                if (points is null or { Count: 0 })
                {
                    continue;
                }

                intersectingPoints.Add(points[0].Point);
            }

            // With fewer than two crossings there is no span to measure, so the candidate line is
            // kept as it was.
            if (intersectingPoints.Count < 2)
            {
                continue;
            }

            var groupOfPoints = PolyLine.Create(intersectingPoints);
            // start is the crossing furthest along the line direction and end the nearest, so the
            // rebuilt line from end to start keeps the original direction.
            var start = intersectingPoints.OrderBy(p => p.DotProduct(dimLine.Direction)).Last();
            var end = intersectingPoints.OrderBy(p => p.DotProduct(dimLine.Direction)).First();

            // Crossings that nearly coincide would make CreateBound fail, so in that case the line
            // is left unchanged.
            if (start.DistanceTo(end) > doc.Application.ShortCurveTolerance)
                refinery.Line = Line.CreateBound(end, start);
        }

        return locCurveRefineries;
    }


    /// <summary>
    /// Creates a list of <see cref="DimensionRefinery"/> objects based on the provided view, built-in category, elements, offset, and dimension options.
    /// </summary>
    /// <param name="view">The view in which the dimension refineries are created.</param>
    /// <param name="builtInCategory">The built-in category used for filtering elements.</param>
    /// <param name="elements">The model elements used for grouping.</param>
    /// <param name="dimensionOptions">The dimension options to apply.</param>
    /// <returns>A list of <see cref="DimensionRefinery"/> objects representing the created dimension refineries.</returns>
    public static List<DimensionRefinery> CreateLocationCurveDimensionRefineries(View view, BuiltInCategory builtInCategory, IList<ModelElement> elements, double offset, List<DimensionOption> dimensionOptions)
    {
        // Only direction groups with two or more elements are kept, since a location-curve string
        // needs at least two elements to measure between.
        var groups = DimensionRefineryGrouping.GroupLocationCurveElementsByDirection(view, elements)
            .Where(x => x.Count >= 2).ToList();

        if (!groups.Any())
        {
            // When this is called from CreateWallDimensionRefineries, the CYROREXException is
            // caught there and logged as a warning for that option.
            throw new CYROREXException($"There are no more than two elements that are parallel in the selected view.");
        }

        var dimensionLines = new List<DimensionRefinery>();

        // Each option makes its own pass over all groups. firstLocationBool is true for every
        // option except AllElements, and it is handed on to CreateLocCurveDimensionsRefineries.
        foreach (var dimensionOption in dimensionOptions)
        {
            var firstLocationBool = true;
            if (dimensionOption == DimensionOption.AllElements)
            {
                firstLocationBool = false;
            }
            foreach (var modelElements in groups)
            {
                // Candidate lines are a sweep across the group's plan bounding box. A group for
                // which no sweep can be built is skipped.
                var locCurveDimensionLines = CreatePossibleLocCurveDimensionLines(modelElements);

                if (!locCurveDimensionLines.Any()) continue;


                var dimElements = modelElements.Select(x => new DimElement(x, true)).ToList();

                // Under AllElements, structural framing curves are shortened on both ends, with
                // 0.5 as the amount, before any refinery is built from them.
                if (dimensionOption == DimensionOption.AllElements && builtInCategory == BuiltInCategory.OST_StructuralFraming)
                {
                    foreach (var x in dimElements)
                    {
                        x.ElementCurve =
                            DimElement.ShortenCurveOnBothEnds(view.Document, x.ElementCurve, 0.5);
                    }
                }

                var locCurveDimRefineries = DimensionRefineryPlanUtilities.CreateLocCurveDimensionsRefineries(locCurveDimensionLines, dimElements, firstLocationBool);
                // Trimming runs before the offset because it depends on where element curves cross
                // the candidate line. The offset then shifts the already trimmed line sideways.
                var refinedDimRefineries = RefineDimensionLines(view.Document, locCurveDimRefineries);

                if (offset != 0)
                {
                    foreach (var refinery in refinedDimRefineries)
                    {
                        refinery.Line = DimensionRefineryHelper.OffsetLineIn2D(refinery.Line, offset);
                    }
                }

                dimensionLines.AddRange(refinedDimRefineries);
            }
        }

        return dimensionLines;
    }


    /// <summary>
    /// Creates a list of <see cref="DimensionRefinery"/> objects representing dimensions for the location curve length of elements in the view.
    /// </summary>
    /// <param name="view">The view in which to create the dimensions.</param>
    /// <param name="elements">The model elements for which to create the dimensions.</param>
    /// <returns>A list of <see cref="DimensionRefinery"/> that defines how a dimension is placed around the elements located on the view.</returns>
    public static List<DimensionRefinery> CreateLocationCurveLengthDimensionRefineries(View view, IList<ModelElement> elements, double offset)
    {
        var locCurveLengthDims = new List<DimensionRefinery>();

        // Each grid in the view is paired with its first view-specific curve. Grids without such a
        // curve are dropped, so only grids drawn in this view can bound an element.
        var datumPlanes = ElementCollector.CollectGridsInView(view)
            .Select(grid => (grid, datum: grid.GetCurvesInView(DatumExtentType.ViewSpecific, view).FirstOrDefault()))
            .Where(x => x.datum != null)
            .ToList();

        foreach (var element in elements)
        {
            // Only elements whose location is a straight line are measured. Curved or
            // point-located elements are skipped, and so are lines that run parallel to Z.
            if (element.Element.Location is not LocationCurve locCurve || locCurve.Curve is not Line curve)
            {
                continue;
            }

            if (curve.Direction().IsParallel(XYZ.BasisZ))
            {
                continue;
            }

            // Both endpoints are projected onto the element's unit direction, which gives the
            // element's extent as a range. Example: ends at (2,0,0) and (10,0,0) along X give
            // minPoint 2 and maxPoint 10.
            var dir = curve.Direction().Normalize();
            var minPoint = Math.Min(curve.GetEndPoint(0).DotProduct(dir), curve.GetEndPoint(1).DotProduct(dir));
            var maxPoint = Math.Max(curve.GetEndPoint(0).DotProduct(dir), curve.GetEndPoint(1).DotProduct(dir));

            var dimelements = new List<DimElement> { new DimElement(element) };

            // A null grid marks that nothing has been found yet. The zero distance is never
            // compared while the grid is still null.
            var nearestOnMinEnd = (grid: (Grid)null!, datum: (Curve)null!, distance: 0.0);
            var nearestOnMaxEnd = (grid: (Grid)null!, datum: (Curve)null!, distance: 0.0);

            // A grid perpendicular to the element projects to the same value onto dir at every
            // point, so endpoint 0 stands for the whole grid. A grid at or before the min end
            // (within 0.01) competes for that end, and the largest such projection wins. A grid at
            // or after the max end competes for the other end, and the smallest wins. Example: an
            // element range of 5 to 25 with grids at 0, 4, 15 and 30 picks 4 and 30, while 15 lies
            // between the ends and is ignored.
            foreach (var (grid, datum) in datumPlanes)
            {
                if (!datum.Direction().IsPerpendicular(dir))
                    continue;

                var distance = datum.GetEndPoint(0).DotProduct(dir);
                if (distance <= minPoint + 0.01)
                {
                    if (nearestOnMinEnd.grid == null || distance > nearestOnMinEnd.distance)
                        nearestOnMinEnd = (grid, datum, distance);
                }

                if (distance >= maxPoint - 0.01)
                {
                    if (nearestOnMaxEnd.grid == null || distance < nearestOnMaxEnd.distance)
                        nearestOnMaxEnd = (grid, datum, distance);
                }
            }

            if (nearestOnMinEnd.grid is not null)
            {
                dimelements.Add(new DimElement(new ModelElement(nearestOnMinEnd.grid), nearestOnMinEnd.datum));
            }

            // A grid can pass both tests when the element range spans no more than 0.02, so it is
            // added only once.
            if (nearestOnMaxEnd.grid is not null && nearestOnMaxEnd.grid != nearestOnMinEnd.grid)
            {
                dimelements.Add(new DimElement(new ModelElement(nearestOnMaxEnd.grid), nearestOnMaxEnd.datum));
            }

            // The dimension line follows the element's own location line, flattened to Z = 0. The
            // offset, if any, moves it sideways.
            var start = new XYZ(curve.GetEndPoint(0).X, curve.GetEndPoint(0).Y, 0);
            var end = new XYZ(curve.GetEndPoint(1).X, curve.GetEndPoint(1).Y, 0);

            if (start.DistanceTo(end) <= view.Document.Application.ShortCurveTolerance) continue;
            
            var dimLine = Line.CreateBound(start, end);
            if (offset != 0)
            {
                dimLine = DimensionRefineryHelper.OffsetLineIn2D(dimLine, offset);
            }
            // The settings flag for adding a grid or level reference is switched off, so the
            // refinery holds the element plus whichever nearest grids were picked above.
            var dimLineRefinery = new DimensionRefinery(dimLine, dimelements)
            {
                Settings =
                {
                    AddGridLevelReference = false
                }
            };

            locCurveLengthDims.Add(dimLineRefinery);
        }

        return locCurveLengthDims;
    }


    /// <summary>
    /// Creates possible location curve dimension lines based on the provided model elements.
    /// </summary>
    /// <param name="modelElements">The list of model elements.</param>
    /// <returns>A list of possible location curve dimension lines.</returns>
    private static IList<Line> CreatePossibleLocCurveDimensionLines(IList<ModelElement> modelElements)
    {
        // The group direction comes from the first element with a non-vertical location curve, and
        // candidate lines are spread over the plan bounding box of all endpoints. X- and Y-aligned
        // groups get lines perpendicular to them at spacing 2. Other directions get lines at
        // spacing 3, turned a quarter turn from the group direction. A group with no usable
        // element returns an empty list.
        IList<Line> elems = new List<Line>();

        if (!modelElements.Any())
        {
            return elems;
        }

        var element = modelElements.FirstOrDefault(e => e.Element.Location is LocationCurve locCurve && locCurve.Curve is { } curve && !curve.Direction().IsParallel(XYZ.BasisZ));

        if (element == null)
        {
            return [];
        }

        if (element.Element.Location is not LocationCurve locationcurve)
        {
            return elems;
        }

        var linedir = locationcurve.Curve.Direction();

        #region Automatic View Dimension

        var listOfPoints = new List<XYZ>();

        foreach (var modelElement in modelElements)
        {
            // Elements without a location curve add no points. Linked elements add their endpoints
            // after those are moved into host coordinates.
            if (modelElement.Element.Location is not LocationCurve location) continue;
            if (modelElement.IsLinkedElement)
            {
                var transformedCurve = CommandHelpers.TransformCurveToCurrentDocumentCoordinates(modelElement.RevitLinkInstance, location.Curve);
                listOfPoints.Add(transformedCurve.GetEndPoint(0));
                listOfPoints.Add(transformedCurve.GetEndPoint(1));
            }
            else
            {
                listOfPoints.Add(location.Curve.GetEndPoint(0));
                listOfPoints.Add(location.Curve.GetEndPoint(1));
            }
        }


        // The bounding box is taken in plan with Z set to 0, so the candidate lines lie at Z = 0
        // whatever the elements' heights.
        var pntmin = new XYZ(
            listOfPoints.Select(x=>x.X).Min(),
            listOfPoints.Select(x=>x.Y).Min(),
            0);
        var pntmax = new XYZ(
            listOfPoints.Select(x=>x.X).Max(),
            listOfPoints.Select(x=>x.Y).Max(),
            0);

        // xMax and yMax are the box's width and height plus 2, and ydimlength is its diagonal plus
        // 2. ydimlength is the length given to every slanted line.
        double spacing = 2;

        var xMax = (pntmax.X - pntmin.X) + 2;

        var yMax = (pntmax.Y - pntmin.Y) + 2;

        var ydimlength = pntmin.DistanceTo(pntmax) + 2;

        // For an X-aligned group the lines run along Y, from 1 below the box to 1 above it, and
        // are stepped 2 along X starting at the box's minimum X. Example: a box 10 wide and 10
        // tall gives 6 lines, at X offsets 0, 2, 4, 6, 8 and 10, each 12 long.
        if (linedir.IsParallel(XYZ.BasisX))
        {
            double i = 0;

            var p = XYZUtil.MovePointByVectorAndDistance(pntmin, XYZ.BasisY.Negate(), 1);

            while (xMax - 2 >= i)
            {
                var pE = XYZUtil.MovePointByVectorAndDistance(p, XYZ.BasisY, yMax);
                var line = Line.CreateBound(p, pE);
                elems.Add(line);

                p += new XYZ(spacing, 0, 0);
                i += spacing;
            }
        }
        else if (linedir.IsParallel(XYZ.BasisY))
        {
            // For a Y-aligned group the lines run along X, from 1 left of the box to 1 past its
            // right side, and are stepped 2 along Y. The loop bound here is yMax itself, so a box
            // 10 tall gives 7 lines, at Y offsets 0 to 12.
            double j = 0;

            var p = XYZUtil.MovePointByVectorAndDistance(pntmin, XYZ.BasisX.Negate(), 1);

            while (yMax >= j)
            {
                var pE = XYZUtil.MovePointByVectorAndDistance(p, XYZ.BasisX, xMax);
                var line = Line.CreateBound(p, pE);
                elems.Add(line);

                p += new XYZ(0, spacing, 0);
                j += spacing;
            }
        }
        else
        {
            // Slanted groups use a step of 3. The group direction is flipped to point toward +X
            // (its X rounded to one decimal), and dir is that direction turned a quarter turn in
            // plan through the cos/sin rotation. Example: a direction of (0.707, -0.707) gives a
            // dir of about (0.707, 0.707).
            double k = 3;

            double cos = Math.Cos(Math.PI / 2);
            double sin = Math.Sin(Math.PI / 2);


            if (Math.Round(linedir.X,1) < 0)
            {
                linedir = linedir.Negate();
            }
            var dir = new XYZ(cos * linedir.X - sin * linedir.Y, sin * linedir.X + cos * linedir.Y, 0);


            // A direction that descends in Y gives a dir pointing up and to the right. Lines
            // therefore start from points up the left edge (1 left of the box) and along the
            // bottom edge, each stepped by 3 and drawn ydimlength along dir.
            if (linedir.Y < 0)
            {

                double j = 0;

                var p = XYZUtil.MovePointByVectorAndDistance(pntmin, XYZ.BasisX.Negate(), 1);
                var pstart = p;

                while (yMax >= j)
                {
                    var pE = XYZUtil.MovePointByVectorAndDistance(pstart, dir, ydimlength);
                    if (pstart.DistanceTo(pE) < modelElements.FirstOrDefault().Element.Document.Application.ShortCurveTolerance)
                        continue;

                    var line = Line.CreateBound(pstart, pE);
                    elems.Add(line);

                    pstart += new XYZ(0, k, 0);
                    j += k;
                }

                var pj = p;
                double i = 0;

                while (xMax >= i)
                {
                        var pE = XYZUtil.MovePointByVectorAndDistance(pj, dir, ydimlength);
                    if (pj.DistanceTo(pE) < modelElements.FirstOrDefault().Element.Document.Application.ShortCurveTolerance)
                        continue;

                    var line = Line.CreateBound(pj, pE);
                    elems.Add(line);

                    pj += new XYZ(k, 0, 0);
                    i += k;
                }
            }
            else
            {
                // Otherwise dir points up and to the left. One set of lines starts near the
                // bottom-right corner, moved by distance 2 along (1,-1), and steps up in Y. The
                // other starts near the bottom-left corner, moved by distance 2 along (-1,-1), and
                // steps along X. Each line is drawn ydimlength along dir.
                double j = 0;

                var p = XYZUtil.MovePointByVectorAndDistance(pntmin, new XYZ(-1, -1, 0), 2);
                var pp = XYZUtil.MovePointByVectorAndDistance(new XYZ(pntmax.X, pntmin.Y, 0),
                    new XYZ(1, -1, 0), 2);

                while (yMax >= j)
                {
                    var line = Line.CreateBound(pp, XYZUtil.MovePointByVectorAndDistance(pp, dir, ydimlength));
                    elems.Add(line);

                    pp += new XYZ(0, k, 0);
                    j += k;
                }

                var pk = p;
                double i = 0;

                while (xMax >= i)
                {
                    var line = Line.CreateBound(pk, XYZUtil.MovePointByVectorAndDistance(pk, dir, ydimlength));
                    elems.Add(line);

                    pk += new XYZ(k, 0, 0);
                    i += k;
                }
            }
        }

        return elems;
        #endregion

    }


    /// <summary>
    /// Creates dimension refineries for walls in the specified view.
    /// </summary>
    /// <param name="view">The view to create the dimension refineries in.</param>
    /// <param name="builtInCategory">The built-in category of the walls.</param>
    /// <param name="elements">The elements to create dimension refineries for.</param>
    /// <param name="dimensionWallOptions">The wall dimension options.</param>
    /// <param name="groupChecked">Indicates whether the dimension refineries should be grouped within the rough openings and location curve dimensions.</param>
    /// <param name="offset">The offset to apply to the dimension refineries.</param>
    /// <param name="annotationCollision">The annotation collision object.</param>
    /// <returns>A list of dimension refineries for walls.</returns>
    public static List<DimensionRefinery> CreateWallDimensionRefineries(View view, BuiltInCategory builtInCategory, IList<ModelElement> elements, List<DimensionOption> dimensionWallOptions, bool groupChecked, double offset,
        AnnotationCollision.AnnotationCollision annotationCollision, bool useCustomDatumGrids, List<string>? datumGridStringLabelsSelected)
    {
        var refineries = new List<DimensionRefinery>();
        // dimLineMultiplier stacks the exterior strings: each successful exterior option uses
        // offset times the current value and then increments it. Example: offset 3, with rough
        // openings processed before the overall building, places the lines at 3 and then 6.
        // Interior and wall-to-grid options use the plain offset and leave the multiplier
        // unchanged. An option that throws skips its increment, so the next exterior string takes
        // its place.
        var dimLineMultiplier = 1;

        // List.Reverse works in place, so the options run in reverse of the given order and the
        // caller's list is left reversed.
        dimensionWallOptions.Reverse();

        foreach (var dimensionWall in dimensionWallOptions)
        {
            // Each option has its own try block, so a failing option is logged and the loop moves
            // on to the remaining ones.
            try
            {
                if (dimensionWall == DimensionOption.InteriorDimensions)
                {
                    // Interior dimensions reuse the location-curve builder, restricted to
                    // AlignedElementsOnly, and flag each result with OverrideReferenceForGraphics.
                    // That builder throws when no group has two parallel walls, so this branch can
                    // also end in the warning handler.
                    var _refinaries = CreateLocationCurveDimensionRefineries(view, builtInCategory, elements, offset, [DimensionOption.AlignedElementsOnly]);

                    foreach (var dr in _refinaries)
                    {
                        dr.OverrideReferenceForGraphics = true;
                    }

                    if (!_refinaries.Any())
                    {
                        throw new CYROREXException($"Failed to create interior wall dimensions.");
                    }

                    refineries.AddRange(_refinaries);
                }
                else if (dimensionWall == DimensionOption.ExteriorRoughOpeningsDimensions)
                {

                    // The builder is also told whether the overall exterior wall option is in the
                    // list.
                    var refinaries = DimensionRefineryPlanExteriorWalls.CreateExteriorRoughOpeningsDimensionRefineries(view, elements, offset * dimLineMultiplier,
                        dimensionWallOptions.Contains(DimensionOption.OverallExteriorWallDimension));

                    if (!refinaries.Any())
                    {
                        throw new CYROREXException($"Failed to create exterior rough opening dimensions.");
                    }

                    // With grouping on, refineries are merged by GroupDimensionRefineries before
                    // being added. The overall building option below is not grouped.
                    if (groupChecked)
                    {
                        refinaries = DimensionRefineryGrouping.GroupDimensionRefineries(refinaries);
                    }

                    refineries.AddRange(refinaries);

                    dimLineMultiplier++;
                }
                else if (dimensionWall == DimensionOption.OverallExteriorWallAndCenterOpeningsDimension)
                {

                    var refinaries = DimensionRefineryPlanExteriorWalls.CreateOverallExteriorWallAndCenterOpeningDimensionRefineries(view, elements, offset * dimLineMultiplier);

                    if (!refinaries.Any())
                    {
                        throw new CYROREXException($"Failed to create exterior wall length dimensions.");
                    }

                    if (groupChecked)
                    {
                        refinaries = DimensionRefineryGrouping.GroupDimensionRefineries(refinaries);
                    }

                    // When the separate overall wall option is also requested, refineries that
                    // measure only walls are dropped here. Those with at least one non-wall
                    // element are kept, so the wall-only strings come from that other option.
                    if (dimensionWallOptions.Contains(DimensionOption.OverallExteriorWallDimension))
                    {
                        var filteredRefinaries = new List<DimensionRefinery>();

                        foreach (var dr in refinaries)
                        {
                            if (dr.ElementsBeingDimensioned.Any(x => x is not WallDimElement))
                            {
                                filteredRefinaries.Add(dr);
                            }
                        }

                        refinaries = filteredRefinaries;
                    }

                    refineries.AddRange(refinaries);

                    dimLineMultiplier++;
                }
                else if (dimensionWall == DimensionOption.OverallExteriorWallDimension)
                {

                    var refinaries = DimensionRefineryPlanExteriorWalls.CreateOverallExteriorWallDimensionRefineries(view, elements, offset * dimLineMultiplier);

                    if (!refinaries.Any())
                    {
                        throw new CYROREXException($"Failed to create exterior wall length dimensions.");
                    }

                    if (groupChecked)
                    {
                        refinaries = DimensionRefineryGrouping.GroupDimensionRefineries(refinaries);
                    }

                    refineries.AddRange(refinaries);

                    dimLineMultiplier++;
                }
                else if (dimensionWall == DimensionOption.OverallBuildingDimension)
                {
                    var refinaries = DimensionRefineryPlanExteriorWalls.CreateOverallBuildingWallDimensionRefineries(view, elements, offset * dimLineMultiplier);

                    if (!refinaries.Any())
                    {
                        throw new CYROREXException($"Failed to create exterior wall building dimensions");
                    }

                    refineries.AddRange(refinaries);

                    dimLineMultiplier++;
                }
                else if (dimensionWall == DimensionOption.WallToDatumGrid)
                {
                    var refinaries = CreateWallToDatumGridsDimensionRefineries(
                        view, elements, offset ,annotationCollision, useCustomDatumGrids, datumGridStringLabelsSelected
                    );

                    // The wall-to-grid builder logs its own warnings and may return an empty list.
                    // That result is accepted without raising, and it does not advance
                    // dimLineMultiplier.
                    if (refinaries is not null && refinaries.Any())
                    {
                        refineries.AddRange(refinaries);
                    }
                }
            }
            catch (CYROREXException e)
            {
                // Expected failures are logged as warnings that name the option. The ElementId
                // combines the view id with the integer walls category.
                var logInfo = new TaskLog
                {
                    ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_Walls}",
                    ElementName =  view.Title + " - Walls",
                    ElementAction = ElementAction.ElementsBeingDimensioned,
                    Status = Status.Warning,
                    Notes =
                        $"\"{dimensionWall.GetDescription()}\":  {e.Message}"
                };
                CYROREXLogger.Log(logInfo);
            }
            catch (Exception e)
            {
                // Any other exception is logged as Failed with its full text, again without
                // stopping the remaining options.
                var logInfo = new TaskLog
                {
                    ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_Walls}",
                    ElementName =  view.Title + " - Walls",
                    ElementAction = ElementAction.ElementsBeingDimensioned,
                    Status = Status.Failed,
                    Notes =
                        $"An error occurred while creating \"{dimensionWall.GetDescription()}\": {e.ToString()}."
                };
                CYROREXLogger.Log(logInfo);
            }
        }

        return refineries;
    }

    private static List<DimensionRefinery> CreateWallToDatumGridsDimensionRefineries(View view, IList<ModelElement> elements, double offset, AnnotationCollision.AnnotationCollision annotationCollision, bool useCustomDatumGrids, List<string>? datumGridStringLabelsSelected)
    {
        // Dimensions each non-stacked wall to a grid parallel to it, using a line of length 1 at
        // the wall's midpoint. In custom-grid mode one refinery is made per parallel grid;
        // otherwise only the nearest parallel grid is used. Missing labels, no elements or no
        // grids each end the method early with a warning and an empty list.
        var dimensionRefs = new List<DimensionRefinery>();   

        // The null check comes first in the OR, so Any is never called on a null label list.
        if ((useCustomDatumGrids && datumGridStringLabelsSelected == null) || 
            (useCustomDatumGrids && !datumGridStringLabelsSelected.Any()))
        {
            var logInfo = new TaskLog
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_Walls}",
                ElementName = view.Title + " - Walls",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "The 'Use Custom Datum Grids' option is checked, but no datum grid strings have been added.",
            };
            CYROREXLogger.Log(logInfo);

            return dimensionRefs;
        }
        if (!elements.Any())
        {
            var logInfo = new TaskLog
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_Walls}",
                ElementName = view.Title + " - Walls",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = $"There are no wall elements in the view.",
            };
            CYROREXLogger.Log(logInfo);

            return dimensionRefs;
        }

        //Get a list of datumplanes
        var datumplanes = DimensionRefineryHelper.CollectGridElementsInTheView(view, (int)BuiltInCategory.OST_Walls, annotationCollision, useCustomDatumGrids,datumGridStringLabelsSelected);
        // datumplanes holds DimElements whose ElementCurve is a grid curve. The view, the walls
        // category, the collision data and the custom labels all feed the helper's choice of
        // grids.
        if (!datumplanes.Any())
        {
            var logInfo = new TaskLog
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_Walls}",
                ElementName = view.Title + " - Walls",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "No datum grids are visible in the selected view.",
            };
            CYROREXLogger.Log(logInfo);

            return dimensionRefs;
        }

        // Walls with no parallel grid are counted rather than logged one by one, so that a single
        // summary warning is written after the loop.
        int countOfWallsNotDimensioned = 0;
        foreach (var element in elements)
        {
            if (element is not null)
            {
                if (element.Element is Wall wall)
                {
                    if (wall.Location is LocationCurve locationCurve)
                    {
                        var wallCurve = locationCurve.Curve;
                        // Cyclic curves and stacked walls are left out, so only walls with
                        // non-cyclic location curves are measured.
                        if (wallCurve is not null && !wallCurve.IsCyclic)
                        {
                            bool isStackedWall = wall.IsStackedWall;
                            if (!isStackedWall) 
                            {
                                if (element.IsLinkedElement)
                                {
                                    // Linked wall curves are moved into host coordinates so they
                                    // can be compared with the grid curves of the host view.
                                    wallCurve = CommandHelpers.TransformCurveToCurrentDocumentCoordinates(element.RevitLinkInstance, wallCurve);
                                    if (wallCurve is null) continue;
                                }

                                // The wall direction is flattened to plan. A curve that flattens
                                // to zero has no plan direction and is skipped.
                                var wallElementCurveDirection = new XYZ(wallCurve.Direction().X, wallCurve.Direction().Y, 0);

                                if (wallElementCurveDirection.X == 0 && wallElementCurveDirection.Y == 0) continue;

                                var datumLines = datumplanes.Where(x => x.ElementCurve.Direction().IsParallel(wallElementCurveDirection)).ToList();

                                if (!datumLines.Any())
                                {
                                    countOfWallsNotDimensioned++;
                                    continue;
                                }

                                var candidateDatum = datumLines.FirstOrDefault();
                                // Evaluate with a normalized parameter of 0.5 gives the midpoint
                                // of the wall curve. Its Z is replaced by the first parallel
                                // grid's Z, so the point and the grids share one plane for the
                                // distance checks.
                                var curvePointToCheck = wallCurve.Evaluate(0.5, true);
                                var curvepoint = new XYZ(curvePointToCheck.X, curvePointToCheck.Y, candidateDatum.ElementCurve.GetEndPoint(0).Z);

                                if (useCustomDatumGrids)
                                {
                                    // Custom mode dimensions the wall to every parallel grid. The
                                    // line starts at the midpoint, slid by offset along the
                                    // perpendicular of the point-to-grid direction, and runs 1
                                    // along that direction. It references the grid and the wall.
                                    foreach (var datumLine in datumLines)
                                    {
                                        var line = Line.CreateBound(datumLine.ElementCurve.GetEndPoint(0), datumLine.ElementCurve.GetEndPoint(1));

                                        var pointDirection = XYZUtil.GetDirectionBetweenPointAndLine(curvepoint, line);

                                        if (pointDirection == null) continue;

                                        var normalPoint = pointDirection.Normalize();

                                        var secondPerpDir = XYZUtil.RotateUnitVector2D(normalPoint, -Math.PI / 2);

                                        var pt = curvepoint;

                                        if (offset != 0)
                                        {
                                            pt = XYZUtil.MovePointByVectorAndDistance(curvepoint, secondPerpDir, offset);
                                        }

                                        var pt2 = XYZUtil.MovePointByVectorAndDistance(pt, normalPoint, 1);

                                        if (pt.DistanceTo(pt2) <= view.Document.Application.ShortCurveTolerance) continue;

                                        var dimensionLine =
                                            Line.CreateBound(pt, pt2);


                                        var elementReference = new DimElement(element);
                                        if (element.IsLinkedElement)
                                        {
                                            elementReference.ModelElement.RevitLinkInstance = element.RevitLinkInstance;
                                        }

                                        dimensionRefs.Add(new DimensionRefinery(dimensionLine,
                                            new List<DimElement> { datumLine, elementReference })
                                        {
                                            Settings =
                                            {
                                                AddGridLevelReference = false
                                            }
                                        });
                                    }
                                    // Custom mode stops here, so the nearest-grid path below is
                                    // not also applied to this wall.
                                    continue;
                                }

                                // indexOfNearestDatum acts only as a first-seen flag. The first
                                // grid sets the distance, and later grids replace it only when
                                // strictly closer, so ties keep the earlier grid. Example:
                                // distances of 8, 3 and 3 select the second grid.
                                if (datumLines.Count > 1)
                                {
                                    var distance = 0.0;
                                    var indexOfNearestDatum = 0;
                                    foreach (var dl in datumLines)
                                    {                                   
                                        var currentDistance = dl.ElementCurve.Distance(curvepoint);
                                        if (indexOfNearestDatum == 0)
                                        {
                                            distance = currentDistance;
                                            candidateDatum = dl;
                                            indexOfNearestDatum++;
                                        }
                                        else
                                        {
                                            if (currentDistance < distance)
                                            {
                                                distance = currentDistance;
                                                candidateDatum = dl;
                                                indexOfNearestDatum++;
                                            }
                                        }
                                    }
                                }

                                if (candidateDatum != null)
                                {                                 
                                    // The line runs 1 along the wall's perpendicular, which is
                                    // also perpendicular to the parallel grid, so it spans the gap
                                    // between them. A nonzero offset slides its start along the
                                    // wall direction instead.
                                    var secondPerpDir = XYZUtil.RotateUnitVector2D(wallElementCurveDirection, -Math.PI / 2);

                                    var pt = curvepoint;

                                    if (offset != 0)
                                    {
                                        pt = XYZUtil.MovePointByVectorAndDistance(curvepoint, wallElementCurveDirection,offset);
                                    }

                                    var pt2 = XYZUtil.MovePointByVectorAndDistance(pt, secondPerpDir, 1);

                                    if (pt.DistanceTo(pt2) <= view.Document.Application.ShortCurveTolerance) continue;

                                    var dimensionLine = Line.CreateBound(pt, pt2);


                                    var elementReference = new DimElement(element);
                                    if (element.IsLinkedElement)
                                    {
                                        elementReference.ModelElement.RevitLinkInstance = element.RevitLinkInstance;
                                    }

                                    dimensionRefs.Add(new DimensionRefinery(dimensionLine,
                                        new List<DimElement> { candidateDatum, elementReference })
                                    {
                                        Settings =
                                            {
                                                AddGridLevelReference = false
                                            }
                                    });
                                }                              
                            }                            
                        }
                    }
                }
            }
        }

        // One summary warning reports the count, with singular wording when the count is exactly
        // 1.
        if (countOfWallsNotDimensioned > 0)
        {
            var logInfo = new TaskLog
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_Walls}",
                ElementName = view.Title + " - Walls",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = countOfWallsNotDimensioned == 1
                    ? $"{countOfWallsNotDimensioned} wall was not dimensioned because there is no grid in the view that is parallel to the wall direction. Please add a grid to the view or modify the custom datum grid added."
                    : $"{countOfWallsNotDimensioned} walls were not dimensioned because there is no grid in the view that is parallel to the wall direction. Please add a grid to the view or modify the custom datum grid added."
            };
            CYROREXLogger.Log(logInfo);
        }

        return dimensionRefs;
    }


    /// <summary>
    /// Creates a grid dimension refinery based on the provided elements, options, and offset.
    /// </summary>
    /// <param name="view">The view in which the dimension refinery is created.</param>
    /// <param name="elements">The elements used to create the dimension refinery.</param>
    /// <param name="options">The dimension options to be included in the dimension refinery.</param>
    /// <param name="offset">The offset of the dimension refinery from the grid elements.</param>
    /// <returns>A list of dimension refineries.</returns>
    public static List<DimensionRefinery> CreateGridDimensionRefinery(View view, IList<(ModelElement, DatumEnds)>
        elements, List<DimensionOption> options, double offset)
    {
        // Builds up to two refineries for one group of parallel grids. GridOverall measures every
        // grid in the group. GridIndividual is built only when there are more than two grids, and
        // it measures the two grids at the extremes of the group. Both lines are placed just
        // beyond endpoint 0 of the first grid curve.
        var refineries = new List<DimensionRefinery>();

        // A null option list means both grid options. A list that contains neither option returns
        // nothing.
        options ??= new List<DimensionOption>
        {
            DimensionOption.GridOverall,
            DimensionOption.GridIndividual
        };

        var gridToModelExtents = options.Contains(DimensionOption.GridOverall);
        var gridToGridExtents = options.Contains(DimensionOption.GridIndividual);

        if (!gridToModelExtents && !gridToGridExtents)
        {
            return refineries;
        }

        var dimElements = new List<DimElement>();

        foreach (var elem in elements)
        {
            // Non-grid elements, and grids without a curve in this view, are skipped.
            if (elem.Item1.Element is not Grid)
                continue;

            var gridCurve = CommandHelpers.GetGridCurveBasedOnModelElement(elem.Item1, view);

            if (gridCurve is null)
                continue;

            // A curve is reversed unless DatumEnds.End0 was asked for, so endpoint 0 is the chosen
            // end and the dimension lines are placed beyond it.
            if (elem.Item2 != DatumEnds.End0)
            {
                gridCurve = gridCurve.CreateReversed();
            }

            dimElements.Add(new DimElement(elem.Item1, gridCurve));        
        }      

        if (dimElements.Count == 0)
        {
            return refineries;
        }

        var firstCurve = dimElements[0].ElementCurve;
        var viewRightDirectionParallelToGrids = true;
        XYZ curveRightDir;

        // When the view's up direction is along Z, the lines run along the view's right direction.
        // Otherwise they run a quarter turn from the first grid's direction, using the same
        // cos/sin rotation as elsewhere in this class.
        if (view.UpDirection.Normalize().IsParallel(XYZ.BasisZ))
        {
            curveRightDir = view.RightDirection;
            viewRightDirectionParallelToGrids = false;
        }
        else
        {
            var cos = Math.Cos(Math.PI / 2);
            var sin = Math.Sin(Math.PI / 2);

            curveRightDir = new XYZ(
                cos * firstCurve.Direction().X - sin * firstCurve.Direction().Y,
                sin * firstCurve.Direction().X + cos * firstCurve.Direction().Y, 0).Normalize();
        }

        // The distance beyond the grid end is |offset|, but never less than ten times the
        // short-curve tolerance, and it keeps the sign of offset. It is also the length of each
        // dimension line. Example: an offset of -2 gives a secondGridX of -2, and an offset of 0
        // gives a small positive value.
        var offsetToApply = view.Document.Application.ShortCurveTolerance * 10;
        var firstGridX = Math.Max(Math.Abs(offset), offsetToApply);
        var secondGridX = offset < 0 ? -firstGridX : firstGridX;
        var firstLocationOffset = secondGridX;
        var secondLocationOffset = secondGridX;

        // When both options apply to more than two grids, whichever one comes later in the options
        // list is pushed out to twice the distance, so the two strings do not overlap. Example:
        // offset 2 with GridOverall listed first puts the overall string at 2 and the individual
        // string at 4.
        if (gridToModelExtents && gridToGridExtents && dimElements.Count > 2)
        {
            if (options.IndexOf(DimensionOption.GridOverall) <
                options.IndexOf(DimensionOption.GridIndividual))
            {
                secondLocationOffset = secondGridX * 2;
            }
            else
            {
                firstLocationOffset = secondGridX * 2;
            }
        }

        if (gridToModelExtents)
        {
            // The start is moved along the first grid's direction from its endpoint 0, and the
            // line runs secondGridX along curveRightDir, so a negative offset also flips the
            // line's direction.
            var firstGridInitialPoint = XYZUtil.MovePointByVectorAndDistance(firstCurve.GetEndPoint(0), firstCurve.Direction().Normalize(), firstLocationOffset);
            refineries.Add(new DimensionRefinery(
                Line.CreateBound(firstGridInitialPoint, XYZUtil.MovePointByVectorAndDistance(firstGridInitialPoint, curveRightDir, secondGridX)), dimElements)
            {
                Settings =
                {
                    CategoryId = (int)BuiltInCategory.OST_Grids,
                    DimensionOption = DimensionOption.GridOverall
                }
            });
        }

        if (gridToGridExtents && dimElements.Count > 2)
        {
            var gridPoint1 = XYZUtil.MovePointByVectorAndDistance(firstCurve.GetEndPoint(0), firstCurve.Direction().Normalize(), secondLocationOffset);

            var line2 = Line.CreateBound(gridPoint1, XYZUtil.MovePointByVectorAndDistance(gridPoint1, curveRightDir, secondGridX));


            List<DimElement> gridsToUse = [];

            // The two extreme grids are picked by the X or Y of their endpoint 0, whichever axis
            // the grids are spread along. In the Z-up case this depends on whether the view's
            // right direction has a Y near zero (rounded to one decimal); otherwise on whether the
            // first grid runs along X. Exact Equals matching works because the min and max come
            // from those same values.
            if (!viewRightDirectionParallelToGrids)
            {
                if (Math.Round(view.RightDirection.Y, 1) == 0)
                {
                    var xMin = dimElements.Select(x => x.ElementCurve.GetEndPoint(0).X).Min();

                    var xMax = dimElements.Select(x => x.ElementCurve.GetEndPoint(0).X).Max();

                    var gridMin = dimElements.FirstOrDefault(x => x.ElementCurve.GetEndPoint(0).X.Equals(xMin));
                    var gridMax = dimElements.FirstOrDefault(x => x.ElementCurve.GetEndPoint(0).X.Equals(xMax));

                    gridsToUse.Add(gridMin);
                    gridsToUse.Add(gridMax);
                }
                else
                {
                    var yMin = dimElements.Select(x => x.ElementCurve.GetEndPoint(0).Y).Min();

                    var yMax = dimElements.Select(x => x.ElementCurve.GetEndPoint(0).Y).Max();

                    var gridMin = dimElements.FirstOrDefault(x => x.ElementCurve.GetEndPoint(0).Y.Equals(yMin));
                    var gridMax = dimElements.FirstOrDefault(x => x.ElementCurve.GetEndPoint(0).Y.Equals(yMax));

                    gridsToUse.Add(gridMin);
                    gridsToUse.Add(gridMax);
                }


            }
            else
            {
                if (Math.Round(firstCurve.Direction().Y, 1) == 0)
                {
                    var yMin = dimElements.Select(x => x.ElementCurve.GetEndPoint(0).Y).Min();

                    var yMax = dimElements.Select(x => x.ElementCurve.GetEndPoint(0).Y).Max();

                    var gridMin = dimElements.FirstOrDefault(x => x.ElementCurve.GetEndPoint(0).Y.Equals(yMin));
                    var gridMax = dimElements.FirstOrDefault(x => x.ElementCurve.GetEndPoint(0).Y.Equals(yMax));

                    gridsToUse.Add(gridMin);
                    gridsToUse.Add(gridMax);
                }
                else
                {
                    var xMin = dimElements.Select(x => x.ElementCurve.GetEndPoint(0).X).Min();

                    var xMax = dimElements.Select(x => x.ElementCurve.GetEndPoint(0).X).Max();

                    var gridMin = dimElements.FirstOrDefault(x => x.ElementCurve.GetEndPoint(0).X.Equals(xMin));
                    var gridMax = dimElements.FirstOrDefault(x => x.ElementCurve.GetEndPoint(0).X.Equals(xMax));

                    gridsToUse.Add(gridMin);
                    gridsToUse.Add(gridMax);
                }
            }

            refineries.Add(new DimensionRefinery(
                line2, gridsToUse)
            {
                Settings =
                {
                    CategoryId = (int)BuiltInCategory.OST_Grids,
                    DimensionOption = DimensionOption.GridIndividual
                }
            });
        }

        return refineries;
    }

    /// <summary>
    /// Creates dimension refineries based on the specified view, elements, and options. Groups based on directions </summary>
    /// <param name="view">The view in which the dimension refineries are created.</param>
    /// <param name="allElements">The elements used to create the dimension refineries.</param>
    /// <param name="options">The options for the dimension refineries.</param>
    /// <returns>A list of dimension refineries.</returns>
    public static IList<DimensionRefinery> CreateGridDimensionRefineries(View view,
        IList<ModelElement> allElements, List<DimensionOption> options, double offset)
    {

        // A null view, or a null or empty grid list, is logged as Failed and returns an empty
        // list.
        if (view is null || allElements is null || !allElements.Any())
        {
            var logInfo = new TaskLog
            {
                ElementId = "-1",
                ElementName = "Grids",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Failed,
                Notes = "Invalid view or empty grid collection"
            };
            CYROREXLogger.Log(logInfo);

            return [];
        }

        var dimensionRefineries = new List<DimensionRefinery>();

        // Grids are split by direction, and each group gets its own refineries with the same
        // options and offset.
        var groupedElements = DimensionRefineryGrouping.GroupGridsByDirection(view, allElements, true);

        foreach (var group in groupedElements)
        {
            dimensionRefineries.AddRange(CreateGridDimensionRefinery(view, group, options, offset));
        }

        return dimensionRefineries;
    }

    /// <summary>
    /// Creates a list of dimension refineries for railings based on the given view, elements and offsetFromElement.
    /// </summary>
    /// <param name="view">The view in which the dimensions are created.</param>
    /// <param name="elements">The elements representing the railings.</param>
    /// <returns>A list of dimension refineries representing the created dimensions.</returns>
    public static List<DimensionRefinery> CreateRailingsDimensionRefineries(View view, IList<ModelElement> elements, double offsetFromElement)
    {
        var dimensionRefinaries = new List<DimensionRefinery>();

        // All returns true on an empty list, so an empty input also logs this warning and returns
        // nothing.
        if (elements.All(x => x.IsLinkedElement))
        {
            var logInfo = new TaskLog
            {
                ElementId = "-1",
                ElementName = "",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes =
                    $"CYROREX does not support linked railing dimensions."
            };
            CYROREXLogger.Log(logInfo);

            return dimensionRefinaries;
        }

        foreach (var element in elements)
        {
            if (element.Element is not Railing railing) continue;

            var topRailId = railing.TopRail;
            var topRailElement = view.Document.GetElement(topRailId);

            // In a mixed selection, linked railings are skipped one by one without a warning.
            if (element.IsLinkedElement)
            {
                continue;
            }

            // A railing with no TopRail element is reported and skipped, because its dimensions
            // are built from top rail geometry.
            if (topRailElement == null || topRailElement is not TopRail topRailE)
            {
                var logInfo = new TaskLog
                {
                    ElementId = "-1",
                    ElementName = "",
                    ElementAction = ElementAction.ElementsBeingDimensioned,
                    Status = Status.Warning,
                    Notes =
                        $"Top Rail needs to be turned on."
                };
                CYROREXLogger.Log(logInfo);

                continue;
            }




            var path = railing.GetPath(); // Get the path of the railing.
            if (!path.Any()) continue;    // Skip if there is no path.

            // A single-curve path is dimensioned to the top rail faces that face along the path. A
            // multi-curve path gets one refinery per line in the top rail's geometry.
            if (path.Count == 1)
            {
                dimensionRefinaries.Add(CreateDimensionRefineryFromSingleRailingPath(view, topRailE,
                    path.FirstOrDefault(), offsetFromElement));
            }
            else
            {
                dimensionRefinaries.AddRange(CreateDimensionRefineriesFromMultipleRailingPaths(view,
                topRailE, path, offsetFromElement));
            }
        }

        return dimensionRefinaries; // Return the list of dimension refineries.
    }

    /// <summary>
    /// Creates a DimensionRefinery based on a given top rail and railing curve.
    /// </summary>
    /// <param name="view">The view to create the DimensionRefinery in.</param>
    /// <param name="topRail">The top rail element.</param>
    /// <param name="railingCurve">The railing curve.</param>
    /// <returns>A DimensionRefinery object.</returns>
    private static DimensionRefinery CreateDimensionRefineryFromSingleRailingPath(View view, TopRail topRail, Curve railingCurve, double offsetFromElement)
    {
        // ComputeReferences is set so that geometry faces carry references a dimension can use.
        var geoOptions = new Options
        {
            ComputeReferences = true
        };

        var node = topRail.get_Geometry(geoOptions);

        var listOfDimElements = new List<DimElement>();

        // Only geometry instances are searched, and within them only solids. Each face whose
        // normal is parallel to the railing curve is added as a DimElement on the top rail.
        foreach (var geomObject in node)
        {
            GeometryInstance? geomInstance = null;

            if (geomObject.IsElementGeometry)
            {
                geomInstance = geomObject as GeometryInstance;
            }

            if (geomInstance != null)
            {
                foreach (var obj in geomInstance.GetSymbolGeometry())
                {
                    if (obj is not Solid solid) continue;

                    var faceArray = solid.Faces;
                    var area = new List<double>();

                    foreach (Face face in faceArray)
                    {
                        if (face.FaceNormal().IsParallel(railingCurve.Direction()))
                        {
                            listOfDimElements.Add(new DimElement(new ModelElement(topRail), face));
                        }
                    }
                }
            }
        }

        // The line is placed beside the path by CreateRailingDimensionLineBasedOnRailingPath. The
        // refinery holds no elements if no face matched.
        return new DimensionRefinery(CreateRailingDimensionLineBasedOnRailingPath(view, railingCurve, offsetFromElement), listOfDimElements);
    }


    private static List<DimensionRefinery> CreateDimensionRefineriesFromMultipleRailingPaths(View view, TopRail topRail, IList<Curve> railingLines, double offsetFromElement)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        // Geometry is read for this view with non-visible objects included, then transformed by
        // the identity transform before it is iterated.
        var opt = new Options
        {
            ComputeReferences = true,
            View = view,
            IncludeNonVisibleObjects = true
        };

        var geom = topRail.get_Geometry(opt);
        var transformedGeom = geom.GetTransformed(Transform.Identity);

        foreach (var rawObj in transformedGeom)
        {
            GeometryInstance? inst = null;
            if (rawObj.IsElementGeometry)
            {
                inst = rawObj as GeometryInstance;
            }

            if (inst == null) continue;


            // Only Line objects in the symbol geometry are used; an instance without lines adds
            // nothing.
            var lines = inst.GetSymbolGeometry().OfType<Line>().ToList();

            if (!lines.Any()) continue;

            List<XYZ> usedPoints = new List<XYZ>();

            foreach (var line in lines)
            {

                // Cyclic lines, lines shorter than 0.2, and lines whose origin lies within 0.5 of
                // an already used origin are skipped, so near-duplicate edges give one dimension
                // between them.
                if (line.IsCyclic || line.Length < 0.2 || usedPoints.Any(p=> p.DistanceTo(line.Origin) < 0.5)) continue;

                usedPoints.Add(line.Origin);


                // The dimension line starts offsetFromElement to the side of the line's first
                // endpoint, along a -π/2 turn of its direction. It runs 1 along the line and
                // references only that line.
                var dir1 = line.Direction;
                var perpDir1 = XYZUtil.RotateUnitVector2D(dir1, -Math.PI / 2);
                var ptStart = XYZUtil.MovePointByVectorAndDistance(line.GetEndPoint(0), perpDir1, offsetFromElement);
                var dimLine = Line.CreateBound(ptStart, XYZUtil.MovePointByVectorAndDistance(ptStart, dir1, 1));
                var dimList = new List<DimElement> { new DimElement(new ModelElement(topRail), line) } ;

                dimensionRefineries.Add(new DimensionRefinery(dimLine, dimList));
            }
        }

        return dimensionRefineries;
    }

    /// <summary>
    /// Creates a railing dimension line based on a given railing path.
    /// </summary>
    /// <param name="view">The view to create the dimension line in.</param>
    /// <param name="railingCurve">The railing curve.</param>
    /// <returns>The created dimension line.</returns>
    private static Line CreateRailingDimensionLineBasedOnRailingPath(View view, Curve railingCurve, double offsetFromElement)
    {
        // Paths along the view's right direction are offset along the view's up direction, and
        // paths along the up direction are offset to the view's left. Other directions use the
        // quarter-turned direction, flipped so that its X (rounded to one decimal) is not
        // negative. Each result is a line of length 1 along the path direction, starting
        // offsetFromElement from path endpoint 0. Example: a path along the right direction with
        // an offset of 2 gives a line starting 2 above its first endpoint.
        var curveDir = railingCurve.Direction();

        if (view.RightDirection.IsParallel(curveDir))
        {
            var start = XYZUtil.MovePointByVectorAndDistance(railingCurve.GetEndPoint(0), view.UpDirection, offsetFromElement);
            return Line.CreateBound(start, XYZUtil.MovePointByVectorAndDistance(start, curveDir, 1));
        }

        if (view.UpDirection.IsParallel(curveDir))
        {
            var start = XYZUtil.MovePointByVectorAndDistance(railingCurve.GetEndPoint(0), view.RightDirection.Negate(), offsetFromElement);
            return Line.CreateBound(start, XYZUtil.MovePointByVectorAndDistance(start, curveDir, 1));
        }

        var dir = XYZUtil.RotateUnitVector2D(curveDir, -Math.PI / 2);
        var dir2 = (Math.Round(dir.X, 1) < 0) ? dir.Negate() : dir;
        var startPoint = XYZUtil.MovePointByVectorAndDistance(railingCurve.GetEndPoint(0), dir2, offsetFromElement);
        return Line .CreateBound(startPoint, XYZUtil.MovePointByVectorAndDistance(startPoint, curveDir, 1));
    }
}
