/*
 * Builds DimensionRefinery objects for MEP elements in a plan view: lighting fixtures, ducts,
 * pipes, cable trays, fabrication pipework and fabrication hangers. Each refinery pairs a short
 * bound dimension line with the DimElement references it should measure. The public Create methods
 * check the options and inputs first. When a check fails they write a warning TaskLog through
 * CYROREXLogger and return an empty list; otherwise they run a private builder for each recognised
 * DimensionOption and concatenate the results. Builders take grid references from
 * DimensionRefineryHelper.CollectGridElementsInTheView, pick an anchor point, shift it by the
 * offset, extend it by 1 along the measuring direction, and keep the line only when it is longer
 * than the application's ShortCurveTolerance. The two helpers at the end collapse references that
 * sit at the same position along a dimension line.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Revit.Commands.AnnotationCollision;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Plan;

/// <summary>
/// Holds only static factories, so each call builds fresh lists and nothing is shared between calls
/// apart from the logger. The returned refineries carry a line and its references; no dimension is
/// created in this class.
/// </summary>
public class DimensionRefineryPlanMEP : DimensionRefinery
{
    /// <summary>
    /// Splits the fixtures into groups and sends each group down one of two paths. When the view
    /// shows no rooms, every point-located fixture forms one group with a null room. Otherwise
    /// DimensionRefineryGrouping.GroupElementsByRoom forms the room groups, and the fixtures it did
    /// not place form one extra null-room group. A group of two or more fixtures gets crossing
    /// lines from DimensionRefineryUtilities. A group of zero or one goes to the single-element
    /// path, which is the only place references and customReferences are used.
    /// </summary>
    public static List<DimensionRefinery> CreateLightingFixturesDimensionRefineries(
        View view,
        IList<ModelElement> elements,
        List<int> references,
        double offsetFromElement,
        List<string> customReferences)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        // Collecting with the view id keeps only rooms visible in this view. The exact type
        // comparison keeps Room itself and drops the other SpatialElement kinds, such as areas and
        // spaces, so a plan with spaces but no rooms takes the no-room branch.
        var rooms = new FilteredElementCollector(view.Document, view.Id)
            .OfClass(typeof(SpatialElement))
            .Where(e => e.GetType() == typeof(Room))
            .ToList();

        // Item1 is the room a group belongs to, and null marks fixtures not tied to any room.
        // Item2 holds the fixtures together with their flattened reference points.
        var groupedLists = new List<(Room Item1, List<DimElement> Item2)>();

        if (!rooms.Any())
        {
            var dimElements = new List<DimElement>();

            foreach (var modelElement in elements)
            {
                LocationPoint referencePoint = null;
                // Only family instances placed by a single point can be dimensioned this way.
                // Line-based instances and any other element leave referencePoint null and are
                // dropped without a warning.
                if (modelElement.Element is FamilyInstance instance && instance.Location is LocationPoint point)
                {
                    referencePoint = point;
                }

                if (referencePoint != null)
                {
                    // Z is zeroed so the group layout is worked out in plan, whatever the mounting
                    // height of each fixture.
                    var referencePointXY = new XYZ(referencePoint.Point.X, referencePoint.Point.Y, 0);
                    if (modelElement.IsLinkedElement)
                    {
                        // The key joins the linked document's title and the RevitLinkInstance id
                        // with an @, so two instances of the same linked file yield different
                        // keys.
                        var linkedDocKey = $"{modelElement.Element.Document.Title}@{modelElement.RevitLinkInstance.Id}";
                        referencePointXY = CommandHelpers.TransformPointToCurrentDocumentCoordinates(referencePointXY, view.Document, linkedDocKey);
                    }
                    dimElements.Add(new DimElement(modelElement, referencePointXY));
                }
            }

            // The group is added even when it is empty, which then sends an empty list to the
            // single-element path further down.
            groupedLists.Add((Item1: null, Item2: dimElements));
        }
        else
        {
            groupedLists = DimensionRefineryGrouping.GroupElementsByRoom(rooms, elements);

            // UniqueIds of every fixture already placed in a room group; the loop below uses them
            // to find the leftovers. Contains on a List is a linear scan, so this pass costs the
            // number of fixtures times the number of grouped fixtures.
            var groupedElementIds = groupedLists
                .SelectMany(x => x.Item2)
                .Select(x => x.ModelElement.Element.UniqueId)
                .ToList();

            var dimElements = new List<DimElement>();

            foreach (var modelElement in elements)
            {
                LocationPoint referencePoint = null;
                // A fixture already in a room group leaves referencePoint null here, so it is not
                // repeated in the leftover group.
                if (!groupedElementIds.Contains(modelElement.Element.UniqueId))
                {
                    if (modelElement.Element is FamilyInstance instance && instance.Location is LocationPoint point)
                    {
                        referencePoint = point;
                    }
                }

                if (referencePoint != null)
                {
                    var referencePointXY = new XYZ(referencePoint.Point.X, referencePoint.Point.Y, 0);
                    if (modelElement.IsLinkedElement)
                    {
                        var linkedDocKey = $"{modelElement.Element.Document.Title}@{modelElement.RevitLinkInstance.Id}";
                        referencePointXY = CommandHelpers.TransformPointToCurrentDocumentCoordinates(referencePointXY, view.Document, linkedDocKey);
                    }
                    dimElements.Add(new DimElement(modelElement, referencePointXY));
                }
            }

            // Unlike the no-room branch, an empty leftover group is not added, so when every
            // fixture sits in a room only the room groups remain.
            if (dimElements.Any())
            {
                groupedLists.Add((Item1: null, Item2: dimElements));
            }
        }

        // Worked case: a room with three fixtures gives one call to
        // CreateGridOfElementsCrossingLines with all three. A room with one fixture, or a leftover
        // group of one, calls CreateSingleElementDimensionRefineries with that fixture's
        // ModelElement together with references and customReferences.
        foreach (var groupedList in groupedLists)
        {
            if (groupedList.Item2.Count > 1)
            {
                dimensionRefineries.AddRange(
                    DimensionRefineryUtilities.CreateGridOfElementsCrossingLines(
                        view, groupedList.Item2, offsetFromElement));
            }
            else
            {
                dimensionRefineries.AddRange(
                    DimensionRefineryPlanUtilities.CreateSingleElementDimensionRefineries(
                        view,
                        groupedList.Item2.Select(x => x.ModelElement).ToList(),
                        references,
                        offsetFromElement,
                        customReferences));
            }
        }

        return dimensionRefineries;
    }


    /// <summary>
    /// Runs three guards in order. Each logs a warning under the view id and the duct category and
    /// returns an empty list: no options; custom grids with no labels while DuctsToDatumGrid is
    /// requested; no elements. Because the options check comes first, an empty option list is
    /// reported even when there are no ducts. After the guards, each listed option adds its own
    /// refineries to one combined list.
    /// </summary>
    public static List<DimensionRefinery> CreateDuctDimensionRefineries(
        View view, IList<ModelElement> modelElements, List<DimensionOption> dimensionOptions, List<string> datumGridStringLabelsSelected, bool useCustomDatumGrids, 
        double offset, AnnotationCollision.AnnotationCollision annotationCollision)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        // ElementId is the view id, a dash and the integer value of the category, so every warning
        // from one view and category shares the same id.
        if (dimensionOptions.Any() is false)
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_DuctCurves}",
                ElementName = view.Title + " - Ducts",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "No dimension options have been selected."
            });

            // Returning here means only the first failing guard is reported, giving at most one
            // guard warning per call.
            return dimensionRefineries;
        }

        // Each clause checks the flag first, so null labels are reported only when custom grids
        // are on; the second clause passes over a null list, which the first reports.
        if (useCustomDatumGrids && datumGridStringLabelsSelected is null && dimensionOptions.Contains(DimensionOption.DuctsToDatumGrid) ||
            useCustomDatumGrids && datumGridStringLabelsSelected?.Any() is false && dimensionOptions.Contains(DimensionOption.DuctsToDatumGrid))
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_DuctCurves}",
                ElementName = view.Title + " - Ducts",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = $"The 'Use Custom Datum Grids' option is checked, but no datum grid strings have been added."
            });

            return dimensionRefineries;
        }

        if (modelElements.Any() is false)
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_DuctCurves}",
                ElementName = view.Title + " - Ducts",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "There are no duct elements in the view."
            });

            return dimensionRefineries;
        }

        // get the options
        foreach (var dimensionOption in dimensionOptions)
        {
            // Options other than DuctsToDatumGrid and DuctsLength fall through without effect. An
            // option listed twice runs its builder twice and gives duplicate refineries.
            switch (dimensionOption)
            {
                case DimensionOption.DuctsToDatumGrid:
                    dimensionRefineries.AddRange(
                        CreateDuctDimensionRefineriesDuctToDatumGrid(
                            view, modelElements, datumGridStringLabelsSelected, useCustomDatumGrids, offset, annotationCollision));
                    break;
                case DimensionOption.DuctsLength:
                    dimensionRefineries.AddRange(
                        CreateDuctDimensionRefineriesLength(view, modelElements, offset));
                    break;
            }
        }

        return dimensionRefineries;
    }

    /// <summary>
    /// Uses the same guard order as the duct entry: no options, then custom grids without labels
    /// while PipesToDatumGrid is requested, then no elements. Each guard returns an empty list
    /// after its warning.
    /// </summary>
    public static List<DimensionRefinery> CreatePipeDimensionRefineries(
        View view, IList<ModelElement> modelElements, List<DimensionOption> dimensionOptions, List<string> datumGridStringLabelsSelected, bool useCustomDatumGrids, 
        double offset, AnnotationCollision.AnnotationCollision annotationCollision)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        if (dimensionOptions.Any() is false)
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_DuctCurves}",
                ElementName = view.Title + " - Ducts",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "No dimension options have been selected."
            });

            return dimensionRefineries;
        }

        // A null label list counts as no labels.
        if (datumGridStringLabelsSelected?.Any() is not true & useCustomDatumGrids && dimensionOptions.Contains(DimensionOption.PipesToDatumGrid))
        {
            // The condition groups as (no labels & flag) && PipesToDatumGrid requested, because &
            // binds tighter than &&. With the flag off the block is skipped whatever the labels
            // are.
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_DuctCurves}",
                ElementName = view.Title + " - Ducts",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = $"The 'Use Custom Datum Grids' option is checked, but no datum grid strings have been added."
            });

            return dimensionRefineries;
        }

        if (modelElements.Any() is false)
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_DuctCurves}",
                ElementName = view.Title + " - Ducts",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "There are no duct elements in the view."
            });

            return dimensionRefineries;
        }

        // get the options
        foreach (var dimensionOption in dimensionOptions)
        {
            // Only PipesToDatumGrid and PipesLength have builders here; any other option in the
            // list is ignored.
            switch (dimensionOption)
            {
                case DimensionOption.PipesToDatumGrid:
                    dimensionRefineries.AddRange(
                        CreatePipeDimensionRefineriesDuctToDatumGrid(
                            view, modelElements, datumGridStringLabelsSelected, useCustomDatumGrids, offset, annotationCollision));
                    break;
                case DimensionOption.PipesLength:
                    dimensionRefineries.AddRange(
                        CreatePipeDimensionRefineriesLength(view, modelElements, offset));
                    break;
            }
        }

        return dimensionRefineries;
    }


    /// <summary>
    /// For each Pipe with a location curve that passes the diameter check, builds lines from an
    /// anchor on the pipe toward a grid reference. With custom datum grids every collected grid
    /// gets its own line; otherwise only the grid nearest the anchor is used. Each refinery lists
    /// the grid first and the pipe second.
    /// </summary>
    private static List<DimensionRefinery> CreatePipeDimensionRefineriesDuctToDatumGrid(
        View view, IList<ModelElement> modelElements, List<string> datumGridStringLabelsSelected, bool useCustomDatumGrids, double offset,
        AnnotationCollision.AnnotationCollision annotationCollision)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        // The category passed in is OST_PipeCurves. The returned DimElements are the grids
        // measured to, and their ElementCurve is read below for distance and direction.
        var referenceElements = DimensionRefineryHelper
            .CollectGridElementsInTheView(view,
                (int)BuiltInCategory.OST_PipeCurves, annotationCollision, useCustomDatumGrids, datumGridStringLabelsSelected);

        var elementsWithoutParallelGridCount = 0;
        foreach (var modelElement in modelElements)
        {
            Curve pipeModelElementCurve = null;
            if (modelElement?.Element is Pipe pipeModelElement &&
                pipeModelElement.Location is LocationCurve pipeLocationCurve &&
                (pipeModelElementCurve = pipeLocationCurve.Curve) is not null)
            {
                // Get the diameter parameter
                var pipeDiameterParameter = pipeModelElement.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                var pipeDiameterValue = pipeDiameterParameter.AsDouble();

                // draw pipes that have diameter greater than 10 feet as Curve
                if (pipeDiameterParameter.HasValue & pipeDiameterValue > 10)
                {
                    // compute the start point of the dimension line
                    var gridCurve = referenceElements.FirstOrDefault();
                    // The anchor takes X and Y from the pipe curve and Z from the first end point
                    // of the first grid, or 0 when there is no grid. The anchor and the grid lines
                    // therefore share one height when distances and directions are measured.
                    var startPoint = new XYZ(
                        pipeModelElementCurve.Evaluate(0.5, false).X,
                        pipeModelElementCurve.Evaluate(0.5, false).Y,
                        gridCurve?.ElementCurve.GetEndPoint(0).Z ?? 0);

                    if (useCustomDatumGrids)
                    {
                        foreach (var refElement in referenceElements)
                        {
                            // A grid for which no direction comes back is skipped without a line;
                            // the other grids are still processed.
                            var dirToRefLine =
                                XYZUtil.GetDirectionBetweenPointAndLine(startPoint, refElement.ElementCurve as Line);
                            if (dirToRefLine is not null)
                            {
                                // GetDirectionBetweenPointAndLine does spit out unit vectors
                                var dirToMeshLineTrunk = dirToRefLine.Normalize();

                                // The trunk points from the anchor toward the grid, so the branch
                                // runs parallel to that grid. The offset below therefore moves the
                                // line sideways along the grid rather than nearer to or farther
                                // from it.
                                var dirToMeshLinBranch = XYZUtil.RotateUnitVector2D(dirToMeshLineTrunk, -Math.PI / 2);

                                if (offset > 0 || offset < 0)
                                {
                                    startPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dirToMeshLinBranch, offset);
                                }

                                // The end point lies 1 along the trunk. Line.CreateBound throws
                                // when its two points are closer than the application's
                                // ShortCurveTolerance, so the distance check must come before the
                                // line is created.
                                var endPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dirToMeshLineTrunk, 1);

                                if (startPoint.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                                {
                                    var meshUnlabelledLine = Line.CreateBound(startPoint, endPoint);
                                    dimensionRefineries.Add(new DimensionRefinery(meshUnlabelledLine,
                                        new List<DimElement>
                                            { refElement, new DimElement(modelElement) })
                                    {
                                        Settings = { AddGridLevelReference = false }
                                    });
                                }
                            }
                        }
                    }
                    else
                    {
                        // get only one element as reference
                        // get from the reference elements only the one that is nearest
                        if (referenceElements.Count > 1)
                        {
                            // Nearest-grid search: the first grid seeds closestDistance, and a
                            // later grid replaces it only when strictly closer, so ties keep the
                            // earlier grid. Example: distances 5, 3, 3 and 7 select the second
                            // grid. n only marks the first pass. With exactly one grid this loop
                            // is skipped and the FirstOrDefault choice stands; with none,
                            // gridCurve stays null and no line is made.
                            var closestDistance = 0.0;
                            var n = 0;
                            foreach (var refElement in referenceElements)
                            {
                                var distance = refElement.ElementCurve.Distance(startPoint);

                                if (n == 0)
                                {
                                    closestDistance = distance;
                                    gridCurve = refElement;
                                    n++;
                                }
                                else
                                {
                                    if (distance < closestDistance)
                                    {
                                        closestDistance = distance;
                                        gridCurve = refElement;
                                        n++;
                                    }
                                }
                            }
                        }

                        if (gridCurve != null)
                        {
                            var dirToRefLine =
                                XYZUtil.GetDirectionBetweenPointAndLine(startPoint, gridCurve.ElementCurve as Line);
                            if (dirToRefLine is not null)
                            {
                                // GetDirectionBetweenPointAndLine does spit out unit vectors
                                var dirToMeshLineTrunk = dirToRefLine.Normalize();

                                var dirToMeshLineBranch = XYZUtil.RotateUnitVector2D(dirToMeshLineTrunk, -Math.PI / 2);

                                if (offset > 0 || offset < 0)
                                {
                                    startPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dirToMeshLineBranch, offset);
                                }

                                var endPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dirToMeshLineTrunk, 1);
                                if (startPoint.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                                {
                                    var meshUnlabelledLine = Line.CreateBound(startPoint, endPoint);
                                    dimensionRefineries.Add(new DimensionRefinery(meshUnlabelledLine,
                                        new List<DimElement>
                                            { gridCurve, new DimElement(modelElement) })
                                    {
                                        Settings = { AddGridLevelReference = false }
                                    });
                                }
                            }
                        }
                    }
                }
            }
        }

        if (elementsWithoutParallelGridCount > 0)
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_DuctCurves}",
                ElementName = view.Title + " - Ducts",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = $"{elementsWithoutParallelGridCount} pipes were not dimensioned because there is no grid in the view that is parallel to the direction of the pipes. Please add a grid to the view or modify the custom datum grid added."
            });
        }

        return dimensionRefineries;
    }

    /// <summary>
    /// Dimensions a pipe between the planar faces of its solid whose normals are parallel to the
    /// pipe direction. The dimension line runs along the pipe and sits beside it by the offset.
    /// Pipes skipped for slope are counted and reported together in one warning after the loop.
    /// </summary>
    private static List<DimensionRefinery> CreatePipeDimensionRefineriesLength(
        View view, IList<ModelElement> modelElements, double offset)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        var fromStructuralCoordinates = false;

        // ComputeReferences makes the faces carry references a dimension can use. In coarse floor
        // and ceiling plans pipes are drawn as single lines, so hidden geometry is included there
        // to reach the solid. Every other view type and detail level uses visible geometry only.
        var options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = false };

        if (view.ViewType == ViewType.FloorPlan && view.DetailLevel == ViewDetailLevel.Coarse ||
            view.ViewType == ViewType.CeilingPlan && view.DetailLevel == ViewDetailLevel.Coarse)
        {
            options.IncludeNonVisibleObjects = true;
        }

        var count = 0;
        foreach (var modelElement in modelElements)
        {
            Curve pipeModelElementCurve = null;
            if (modelElement?.Element is Pipe pipeModelElement &&
                pipeModelElement.Location is LocationCurve pipeLocationCurve &&
                (pipeModelElementCurve = pipeLocationCurve.Curve) is not null)
            {
                var direction = pipeModelElementCurve.Direction();
                // Get the slope parameter
                var pipeSlopeParameter = pipeModelElement.get_Parameter(BuiltInParameter.RBS_PIPE_SLOPE);
                var pipeSlopeValue = pipeSlopeParameter.AsDouble();

                // skip pipes that have a slope greater than zero, but less than or equal to 10, in fine views
                if (pipeSlopeParameter.HasValue && (pipeSlopeValue <= 10 && pipeSlopeValue > 0) &&
                    view.DetailLevel == ViewDetailLevel.Fine)
                {
                    // Skipped pipes are only counted. The count decides whether the warning after
                    // the loop is written and whether it uses the singular or plural wording.
                    count++;
                    continue;
                }

                // for building links
                Line line = null;
                var faceReferences = new List<Face>();

                var geometryObjectOfPipe = pipeModelElement.get_Geometry(options);
                // Only element geometry is searched. For a solid, cylindrical faces are excluded,
                // and a planar face is kept when its normal is parallel to the pipe direction.
                // Example: for a pipe running along X, the candidates are the end caps, whose
                // normals lie along X; the curved wall is left out.
                foreach (GeometryObject gObj in geometryObjectOfPipe)
                {
                    if (!gObj.IsElementGeometry)
                        continue;

                    // Element Geometry for linked Pipes
                    if (gObj is Line line2 && fromStructuralCoordinates)
                    {
                        line = line2;
                    }

                    // Element Geometry for project Pipes
                    if (gObj is Solid solid && fromStructuralCoordinates == false)
                    {
                        foreach (Face f in solid.Faces)
                        {
                            // Get Faces from Solid
                            if (f is not CylindricalFace && (f as PlanarFace)?.FaceNormal is { } currentFace &&
                                currentFace.IsParallel(direction))
                            {
                                faceReferences.Add(f);
                            }
                        }
                    }
                }

                // without a reference line or two parallel faces there is nothing to dimension
                if (line is null && fromStructuralCoordinates || faceReferences.Count < 2 && !fromStructuralCoordinates)
                    continue;

                // get the direction of the element
                var elementDir = new XYZ(direction.X, direction.Y, 0);
                // The direction is flattened to plan before the quarter turn, so dir is the
                // sideways direction in plan. The offset moves the start beside the pipe, while
                // the line itself runs along the flattened pipe direction so the faces are
                // measured along it.
                var dir = XYZUtil.RotateUnitVector2D(elementDir, -Math.PI / 2);

                // find the start and end point of our dim line
                var startPoint = pipeModelElementCurve.Evaluate(0.5, false);
                if (offset > 0 || offset < 0)
                {
                    // find the start and end point of our dim line
                    startPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dir, offset);
                }

                var endPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, elementDir, 1);

                // The points are 1 apart by construction, so this check only rules out a case
                // where the move produced no usable separation before Line.CreateBound runs.
                if (startPoint.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                {
                    // create the bounded line where we will create the linear dimension
                    var unlabelledLine = Line.CreateBound(startPoint, endPoint);

                    // Each kept face becomes its own DimElement on the same ModelElement, so a
                    // pipe with two end faces gives one refinery with two references.
                    var refElements = new List<DimElement>();
                    if (fromStructuralCoordinates)
                    {
                        refElements = new List<DimElement> { new DimElement(modelElement, line) };
                    }
                    else
                    {
                        if (faceReferences.Any())
                        {
                            refElements = faceReferences.Select(x => new DimElement(modelElement, x)).ToList();
                        }
                    }

                    if (refElements.Any())
                    {
                        dimensionRefineries.Add(new DimensionRefinery(unlabelledLine, refElements));
                    }
                }
            }
        }

        // create CYROREX Log
        if (count > 0) CYROREXLogger.Log(new TaskLog()
        {
            ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_PipeCurves}",
            ElementName = view.Title + " - Pipes",
            ElementAction = ElementAction.ElementsBeingDimensioned,
            Status = Status.Warning,
            Notes = count == 1
                ? $"{count} pipe was not dimensioned because it has a slope greater than 0."
                : $"{count} pipes were not dimensioned because they have a slope greater than 0."
        });

        return dimensionRefineries;
    }

    /// <summary>
    /// Measures each duct's distance to a datum grid running in the same plan direction. The ducts
    /// first pass through DimensionRefineryFilters.FilterOutSplitOrNearbyElements, and only the
    /// DimElements it returns are processed. A duct with no parallel grid is counted and reported
    /// in one warning after the loop. An exactly vertical duct is skipped without a warning.
    /// </summary>
    private static List<DimensionRefinery> CreateDuctDimensionRefineriesDuctToDatumGrid(
        View view, IList<ModelElement> modelElements, List<string> datumGridStringLabelsSelected, bool useCustomDatumGrids, double offset, 
        AnnotationCollision.AnnotationCollision annotationCollision)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        var referenceElementsPerpendicularToDuct = DimensionRefineryHelper
            .CollectGridElementsInTheView(view,
                (int)BuiltInCategory.OST_DuctCurves, annotationCollision, useCustomDatumGrids, datumGridStringLabelsSelected);
        
        List<List<DimElement>> notWorkingListOfDimElements;
        var newDimElements =
            DimensionRefineryFilters.FilterOutSplitOrNearbyElements(
                modelElements.Select(x =>
                {
                    var duct = x.Element.Location as LocationCurve;
                    return new DimElement(x, duct.Curve);
                }).ToList(), out notWorkingListOfDimElements, 5);

        var elementsWithoutParallelGridCount = 0;
        // The loop runs over the filtered DimElements, not the raw model elements. The DimElement
        // placed in each refinery is therefore the one the filter returned, carrying the duct's
        // location curve.
        foreach (var dimElement in newDimElements)
        {
            Curve ductCurve = null;
            if (dimElement?.ModelElement.Element is Autodesk.Revit.DB.Mechanical.Duct duct &&
                duct.Location is LocationCurve ductLocationCurve &&
                (ductCurve = ductLocationCurve.Curve) is not null)
            {
                var ductCurveDirection = new XYZ(ductCurve.Direction().X, ductCurve.Direction().Y, 0);
                // process ducts that are not vertical
                if (ductCurve.Direction().X != 0 || ductCurve.Direction().Y != 0)
                {
                    // A grid qualifies when its curve direction is parallel to the duct's plan
                    // direction, and the dimension then measures the perpendicular gap between
                    // them. Example: a duct running along X can be measured to grids along X,
                    // while a grid along Y is ignored for it.
                    var refGridElements = referenceElementsPerpendicularToDuct
                        .Where(x => x.ElementCurve.Direction().IsParallel(ductCurveDirection)).ToList();

                    // if no reference lines are found...
                    if (refGridElements.Any() is false)
                    {
                        // The count feeds the warning after the loop; the duct itself gets no
                        // refinery.
                        elementsWithoutParallelGridCount++;
                        continue;
                    }

                    // get the first element
                    var element = refGridElements.FirstOrDefault();

                    // get the midpoint of the duct
                    var midpoint = new XYZ(ductCurve.Evaluate(0.5, false).X, ductCurve.Evaluate(0.5, false).Y,
                        element.ElementCurve.GetEndPoint(0).Z);
                    
                    // Same nearest-grid rule as for pipes: a later grid wins only when strictly
                    // closer to the anchor. The anchor's Z was already taken from the first
                    // parallel grid, so it stays the same when a nearer grid is picked.
                    if (refGridElements.Count > 1)
                    {
                        // get the closest element
                        var closestDistance = 0.0;
                        var n = 0;
                        foreach (var refElement in refGridElements)
                        {
                            var distance = refElement.ElementCurve.Distance(midpoint);

                            if (n == 0)
                            {
                                closestDistance = distance;
                                element = refElement;
                                n++;
                            }
                            else
                            {
                                if (distance < closestDistance)
                                {
                                    closestDistance = distance;
                                    element = refElement;
                                    n++;
                                }
                            }
                        }
                    }

                    var dirToMeshLineTrunk =
                        XYZUtil.RotateUnitVector2D(ductCurveDirection, -Math.PI / 2);

                    if (offset > 0 || offset < 0)
                    {
                        midpoint = XYZUtil.MovePointByVectorAndDistance(midpoint, ductCurveDirection, offset);
                    }

                    var endPoint = XYZUtil.MovePointByVectorAndDistance(midpoint, dirToMeshLineTrunk, 1);
                    if (midpoint.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                    {
                        var unlabelledLine = Line.CreateBound(midpoint, endPoint);
                        // The nearest grid comes first and the filtered duct DimElement second.
                        dimensionRefineries.Add(new DimensionRefinery(unlabelledLine,
                            new List<DimElement>
                                { element, dimElement })
                        {
                            Settings = { AddGridLevelReference = false }
                        });
                    }
                }
            }
        }

        // create CYROREX Log
        if (elementsWithoutParallelGridCount > 0) CYROREXLogger.Log(new TaskLog()
        {
            ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_DuctCurves}",
            ElementName = view.Title + " - Ducts",
            ElementAction = ElementAction.ElementsBeingDimensioned,
            Status = Status.Warning,
            Notes = elementsWithoutParallelGridCount == 1
                ? $"{elementsWithoutParallelGridCount} duct was not dimensioned because there is no grid in the view that is parallel to the direction of the duct. Please add a grid to the view or modify the custom datum grid added."
                : $"{elementsWithoutParallelGridCount} ducts were not dimensioned because there is no grid in the view that is parallel to the direction of the ducts. Please add a grid to the view or modify the custom datum grid added."
        });

        return dimensionRefineries;
    }

    /// <summary>
    /// Uses the same face-to-face measurement as for pipes, applied to Duct elements. A duct is
    /// considered only when its slope parameter has a value; a duct without one is neither
    /// dimensioned nor counted. Ducts with a slope above 0 and up to 10 are skipped and counted
    /// when the view is not at Fine detail.
    /// </summary>
    private static List<DimensionRefinery> CreateDuctDimensionRefineriesLength(
        View view, IList<ModelElement> modelElements, double offset)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        // Unlike pipes and cable trays, hidden geometry is never included for ducts, at any detail
        // level.
        var options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = false };

        var count = 0;
        foreach (var ductModelElement in modelElements)
        {
            Curve ductCurve = null;
            if (ductModelElement?.Element is Autodesk.Revit.DB.Mechanical.Duct duct &&
                duct.Location is LocationCurve ductLocationCurve &&
                (ductCurve = ductLocationCurve.Curve) is not null)
            {
                var direction = ductCurve.Direction();
                // Get the slope parameter
                var ductSlopeParameter = duct.get_Parameter(BuiltInParameter.RBS_DUCT_SLOPE);

                if (ductSlopeParameter.HasValue)
                {
                    var ductSlopeValue = ductSlopeParameter.AsDouble();

                    // skip ducts that have a slope greater than zero, but less than or equal to 10
                    if (ductSlopeParameter.HasValue && (ductSlopeValue <= 10 && ductSlopeValue > 0) &&
                        view.DetailLevel != ViewDetailLevel.Fine)
                    {
                        // Counted ducts are reported together after the loop, in the singular or
                        // plural wording depending on the count.
                        count++;
                        continue;
                    }

                    var faceReferences = new List<Face>();

                    var geometryObjectOfDuct = duct.get_Geometry(options);
                    foreach (GeometryObject gObj in geometryObjectOfDuct)
                    {
                        if (!gObj.IsElementGeometry)
                            continue;

                        // Element Geometry for project Ducts
                        if (gObj is Solid solid)
                        {
                            // For a straight duct the kept faces are those facing along the run.
                            // Side, top and bottom faces have normals across the run and are left
                            // out.
                            foreach (Face f in solid.Faces)
                            {
                                // Get Faces from Solid
                                if (f is not CylindricalFace && (f as PlanarFace)?.FaceNormal is { } currentFace &&
                                    currentFace.IsParallel(direction))
                                {
                                    faceReferences.Add(f);
                                }
                            }
                        }
                    }

                    // at least two parallel faces are needed
                    if (faceReferences.Count < 2)
                        continue;

                    // get the direction of the element
                    var elementDir = new XYZ(direction.X, direction.Y, 0);
                    // As for pipes, dir is the plan perpendicular used only for the sideways
                    // offset; the line itself runs along the duct.
                    var dir = XYZUtil.RotateUnitVector2D(elementDir, -Math.PI / 2);

                    // find the start and end point of our dim line
                    var startPoint = ductCurve.Evaluate(0.5, false);
                    if (offset > 0 || offset < 0)
                    {
                        startPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dir, offset);
                    }

                    var endPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, elementDir, 1);
                    if (startPoint.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                    {
                        // create the bounded line where we will create the linear dimension
                        var unlabelledLine = Line.CreateBound(startPoint, endPoint);

                        var refGridElements = new List<DimElement>();
                        // Each kept face becomes a reference on the same duct. The list cannot be
                        // empty here, because a duct with fewer than two faces was already
                        // skipped.
                        refGridElements = faceReferences.Select(x => new DimElement(ductModelElement, x)).ToList();

                        if (refGridElements.Any())
                        {
                            dimensionRefineries.Add(new DimensionRefinery(unlabelledLine, refGridElements));
                        }
                    }
                }  
            }
        }

        // create CYROREX Log
        if (count > 0) CYROREXLogger.Log(new TaskLog()
        {
            ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_PipeCurves}",
            ElementName = view.Title + " - Pipes",
            ElementAction = ElementAction.ElementsBeingDimensioned,
            Status = Status.Warning,
            Notes = count == 1
                ? $"{count} duct was not dimensioned because it has a slope greater than 0."
                : $"{count} ducts were not dimensioned because they have a slope greater than 0."
        });

        return dimensionRefineries;
    }

    /// <summary>
    /// Has two guards, no options and then no elements, and acts only on CableTraysLength. Any
    /// other option in the list adds nothing.
    /// </summary>
    public static List<DimensionRefinery> CreateCableTrayDimensionRefineries(
        View view, IList<ModelElement> modelElements, List<DimensionOption> dimensionOptions,
        List<string> datumGridStringLabelsSelected, bool useCustomDatumGrids, double offset, 
        AnnotationCollision.AnnotationCollision annotationCollision)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        if (dimensionOptions.Any() is false)
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_CableTray}",
                ElementName = view.Title + " - Cable Tray",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "No dimension options have been selected."
            });

            return dimensionRefineries;
        }

        if (modelElements.Any() is false)
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_CableTray}",
                ElementName = view.Title + " - Cable Tray",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "There are no cable trays elements in the view."
            });

            return dimensionRefineries;
        }

        // get the options
        foreach (var dimensionOption in dimensionOptions)
        {
            if (dimensionOption == DimensionOption.CableTraysLength)
                dimensionRefineries.AddRange(
                    CreateCableTrayDimensionRefineriesLength(view, modelElements, offset));
        }

        return dimensionRefineries;
    }

    /// <summary>
    /// Measures each level cable tray between the planar faces of its solid whose normals are
    /// parallel to the tray run. Hidden geometry is included in any coarse view, not only in floor
    /// and ceiling plans as for pipes. Trays that fail the level test are counted for the warning
    /// after the loop.
    /// </summary>
    private static List<DimensionRefinery> CreateCableTrayDimensionRefineriesLength(
        View view, IList<ModelElement> modelElements, double offset)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        var options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = false };

        if (view.DetailLevel == ViewDetailLevel.Coarse)
        {
            options.IncludeNonVisibleObjects = true;
        }

        var count = 0;
        foreach (var ductModelElement in modelElements)
        {
            Curve ductCurve = null;
            if (ductModelElement?.Element is Autodesk.Revit.DB.Electrical.CableTray duct &&
                duct.Location is LocationCurve ductLocationCurve &&
                (ductCurve = ductLocationCurve.Curve) is not null)
            {
                var direction = ductCurve.Direction();

                // skip cable trays that are not level
                if (!duct.CurveNormal.IsParallel(XYZ.BasisZ))
                {
                    // CurveNormal is the tray's up direction. Only a tray whose up direction is
                    // parallel to Z is measured, so sloped trays and trays rolled about their run
                    // are counted and skipped here.
                    count++;
                    continue;
                }

                var faceReferences = new List<Face>();

                var geometryObjectOfDuct = duct.get_Geometry(options);
                foreach (GeometryObject gObj in geometryObjectOfDuct)
                {
                    if (!gObj.IsElementGeometry)
                        continue;

                    // Element Geometry for project Cable Trays
                    if (gObj is Solid solid)
                    {
                        foreach (Face f in solid.Faces)
                        {
                            // Get Faces from Solid
                            if (f is not CylindricalFace && (f as PlanarFace)?.FaceNormal is { } currentFace &&
                                currentFace.IsParallel(direction))
                            {
                                faceReferences.Add(f);
                            }
                        }
                    }
                }

                // at least two parallel faces are needed
                if (faceReferences.Count < 2)
                    continue;

                // get the direction of the element
                var elementDir = new XYZ(direction.X, direction.Y, 0);
                // The perpendicular is used only to push the line beside the tray by the offset;
                // the line runs along the flattened tray direction.
                var dir = XYZUtil.RotateUnitVector2D(elementDir, -Math.PI / 2);

                // find the start and end point of our dim line
                var startPoint = ductCurve.Evaluate(0.5, false);
                if (offset > 0 || offset < 0)
                {
                    startPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dir, offset);
                }

                var endPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, elementDir, 1);
                if (startPoint.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                {
                    // create the bounded line where we will create the linear dimension
                    var unlabelledLine = Line.CreateBound(startPoint, endPoint);

                    var refGridElements = new List<DimElement>();
                    // Each kept face of the tray becomes one reference, so a tray with more than
                    // two matching faces yields a refinery with more than two references.
                    refGridElements = faceReferences.Select(x => new DimElement(ductModelElement, x)).ToList();

                    if (refGridElements.Any())
                    {
                        dimensionRefineries.Add(new DimensionRefinery(unlabelledLine, refGridElements));
                    }
                }
            }
        }

        // create CYROREX Log
        if (count > 0) CYROREXLogger.Log(new TaskLog()
        {
            ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_CableTray}",
            ElementName = view.Title + " - Cable Tray",
            ElementAction = ElementAction.ElementsBeingDimensioned,
            Status = Status.Warning,
            Notes = count == 1
                ? $"{count} cable tray was not dimensioned because it has a slope greater than 0."
                : $"{count} cable trays were not dimensioned because they have a slope greater than 0."
        });

        return dimensionRefineries;
    }

    /// <summary>
    /// Uses the same guards as the other entries, but the custom-grid check fires when either the
    /// vertical or the horizontal datum-grid option is requested. Each option runs its own builder
    /// with the same grouping settings, so asking for both gives separate refineries for vertical
    /// and horizontal runs.
    /// </summary>
    public static List<DimensionRefinery> CreateFabricationPipeworkDimensionRefineries(
        View view, IList<ModelElement> modelElements, List<DimensionOption> dimensionOptions, DimensionGroupOption dimensionGroupOption, 
        double groupProximityDistance, double groupedDirectionToleranceDistance, List<string> datumGridStringLabelsSelected, bool useCustomDatumGrids, 
        double offset, AnnotationCollision.AnnotationCollision annotationCollision)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        if (dimensionOptions.Any() is false)
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationPipework}",
                ElementName = view.Title + " - Fabrication Pipework",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "No dimension options have been selected."
            });

            return dimensionRefineries;
        }

        // A null label list counts as no labels.
        if (datumGridStringLabelsSelected?.Any() is not true & useCustomDatumGrids && dimensionOptions.Contains(DimensionOption.MEPFabricationPipeworkVerticalToDatumGrid) ||
            datumGridStringLabelsSelected?.Any() is not true & useCustomDatumGrids && dimensionOptions.Contains(DimensionOption.MEPFabricationPipeworkHorizontalToDatumGrid))
        {
            // Each clause groups as (no labels & flag) && option requested, so with the flag off
            // neither clause can hold.
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationPipework}",
                ElementName = view.Title + " - Fabrication Pipework",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = $"The 'Use Custom Datum Grids' option is checked, but no datum grid strings have been added."
            });

            return dimensionRefineries;
        }

        if (modelElements.Any() is false)
        {
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationPipework}",
                ElementName = view.Title + " - Fabrication Pipework",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "There are no Fabrication Pipework elements in the view."
            });

            return dimensionRefineries;
        }

        // get the options
        foreach (var dimensionOption in dimensionOptions)
        {
            switch (dimensionOption)
            {
                case DimensionOption.MEPFabricationPipeworkVerticalToDatumGrid:
                    dimensionRefineries.AddRange(
                        CreateFabricationPipeworkVerticalDimensionRefineriesDuctToDatumGrid(
                            view, modelElements, dimensionGroupOption, groupProximityDistance, groupedDirectionToleranceDistance, 
                            datumGridStringLabelsSelected, useCustomDatumGrids, offset, annotationCollision));
                    break;
                case DimensionOption.MEPFabricationPipeworkHorizontalToDatumGrid:
                    dimensionRefineries.AddRange(
                        CreateFabricationPipeworkHorizontalDimensionRefineriesDuctToDatumGrid(
                            view, modelElements, dimensionGroupOption, groupProximityDistance, groupedDirectionToleranceDistance, 
                            datumGridStringLabelsSelected, useCustomDatumGrids, offset, annotationCollision));
                    break;
            }
        }

        return dimensionRefineries;
    }

    /// <summary>
    /// Dimensions vertical straight fabrication pipework, which shows in plan as a point, by
    /// grouping the risers and measuring across each group. Every kept part gets a DimElement whose
    /// reference is the line from its symbol geometry and whose ElementCurve is its location curve.
    /// Each group then yields lines toward every grid when custom grids are used, or toward the
    /// nearest grid otherwise. With no grids at all, a group of two or more members gets a line
    /// through the group itself.
    /// </summary>
    private static List<DimensionRefinery> CreateFabricationPipeworkVerticalDimensionRefineriesDuctToDatumGrid(
        View view, IList<ModelElement> modelElements, DimensionGroupOption dimensionGroupOption, double groupProximityDistance, 
        double groupedDirectionToleranceDistance, List<string> datumGridStringLabelsSelected, bool useCustomDatumGrids, double offset,
        AnnotationCollision.AnnotationCollision annotationCollision)
    {
        // Grids are collected once per call and shared by every group below.
        var dimensionRefineries = new List<DimensionRefinery>();

        var gridElements = DimensionRefineryHelper
            .CollectGridElementsInTheView(view,
                (int)BuiltInCategory.OST_FabricationPipework, annotationCollision, useCustomDatumGrids, datumGridStringLabelsSelected);

        var verticalFabricationElements = new List<DimElement>();

        foreach (var modelElement in modelElements)
        {
            Curve fabCurve = null;
            if (modelElement?.Element is FabricationPart fabPart &&
                fabPart.Location is LocationCurve fabPartLocationCurve &&
                (fabCurve = fabPartLocationCurve.Curve) is not null)
            {
                // Only straights whose location direction is parallel to Z are kept; fittings and
                // sloped or horizontal runs are left out. A part with no line in its symbol
                // geometry is also dropped.
                if (fabPart.IsAStraight() && fabCurve.Direction().IsParallel(XYZ.BasisZ))
                {
                    var line = GetReferenceLineFromFabricationPipeWork(modelElement);

                    if (line != null)
                        verticalFabricationElements.Add(new DimElement(modelElement, line) { ElementCurve = fabCurve });
                }

            }
        }

        // do not support grouping of lines in the vertical plane by direction
        if (dimensionGroupOption == DimensionGroupOption.GroupByDirection || dimensionGroupOption == DimensionGroupOption.GroupByProximityAndDirection)
        {
            // A vertical run has no plan direction to group by, so both direction-based options
            // fall back to proximity grouping. The change is logged once per call whenever such an
            // option was requested, even when no risers were found.
            dimensionGroupOption = DimensionGroupOption.GroupByProximity;
            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationPipework}",
                ElementName = view.Title + " - Ducts",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "Vertical fabrication pipes cannot be grouped by direction."
            });
        }

        // Grouping returns pairs of a direction and its DimElements. A group can come back empty,
        // and the loop skips it.
        var groupedElementToBeDimensioned =
            DimensionRefineryGrouping.GroupLinesBasedOnDimensionGroupOptionAndContinuity(
                verticalFabricationElements, dimensionGroupOption, groupProximityDistance, groupedDirectionToleranceDistance
                );

        var elementsWithoutParallelGridCount = 0;
        foreach (var (ductCurveDirection, dimElements) in groupedElementToBeDimensioned)
        {
            if (dimElements.Any() is false)
                continue;

            // The anchor is the Midpoint() of the first member's location curve when the group has
            // one member, or CalculateGroupMidpoint over the whole group; its Z is then replaced
            // by the first grid's height.
            var thatPointForCalcMidPointInCaseOneDimElementInGroup = dimElements.FirstOrDefault().ElementCurve.Midpoint();

            if (dimElements.Count > 1)
            {
                thatPointForCalcMidPointInCaseOneDimElementInGroup = DimensionRefineryGrouping.CalculateGroupMidpoint(dimElements);
            }

            var crossesGridLineZ = gridElements.FirstOrDefault()?.ElementCurve.GetEndPoint(0).Z ?? 0; // 0 for safety
            var crossesGridLine = new XYZ(thatPointForCalcMidPointInCaseOneDimElementInGroup.X, thatPointForCalcMidPointInCaseOneDimElementInGroup.Y, crossesGridLineZ);
            // Working copy of the group. The dedupe helper can return the very list it is given,
            // and the ToList calls after it add the grid to a fresh list, so the group's own list
            // is left unchanged.
            var dimElementsMissingClosestValue = new List<DimElement>();
            dimElementsMissingClosestValue.AddRange(dimElements);

            // The three branches are exclusive: grids present; otherwise a group of two or more
            // members; otherwise a warning.
            if (gridElements.Any())
            {
                if (useCustomDatumGrids)
                {
                    foreach (var gridElement in gridElements)
                    {
                        // The grid curve is rebuilt as a bound Line between its two end points, so
                        // GetDirectionBetweenPointAndLine always receives a Line; for a curve that
                        // is not straight, this is its chord.
                        var gridLine = Line.CreateBound(gridElement.ElementCurve.GetEndPoint(0), gridElement.ElementCurve.GetEndPoint(1));
                        var dirToReferenceLine =
                            XYZUtil.GetDirectionBetweenPointAndLine(crossesGridLine, gridLine);
                        if (dirToReferenceLine is not null)
                        {
                            var dirToMeshLineTrunk = dirToReferenceLine.Normalize();

                            // Members at the same position along the trunk, within 0.01, collapse
                            // to one reference. For risers the location curves are vertical, so an
                            // exactly vertical curve has a plan length of 0, and then the first
                            // member of each cluster is the one kept.
                            var dimElementsWithGrid = RemoveElementsWithSamePerpendicularDistanceKeepingLongest(
                                dimElementsMissingClosestValue, dirToMeshLineTrunk, crossesGridLine, 0.01).ToList();
                            dimElementsWithGrid.Add(gridElement);

                            var dirToMeshLineBranch =
                                XYZUtil.RotateUnitVector2D(dirToMeshLineTrunk, -Math.PI / 2);

                            if (offset > 0 || offset < 0)
                            {
                                crossesGridLine = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, dirToMeshLineBranch, offset);
                            }

                            var endPoint =
                                XYZUtil.MovePointByVectorAndDistance(crossesGridLine, dirToMeshLineTrunk, 1);
                            if (crossesGridLine.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                            {
                                dimensionRefineries.Add(new DimensionRefinery(
                                    Line.CreateBound(crossesGridLine, endPoint),
                                    dimElementsWithGrid)
                                { Settings = { AddGridLevelReference = false } });
                            }
                        }
                    }
                }
                else
                {
                    // get only one element as reference
                    // get from the reference elements only the one that is nearest
                    var gridElement = gridElements.FirstOrDefault();
                    // Nearest grid to the anchor, with ties going to the earlier grid. Unlike the
                    // pipe version, this loop also runs for a single grid and simply selects it.
                    var closestDistance = 0.0;
                    var n = 0;
                    foreach (var refElement in gridElements)
                    {
                        var distance = refElement.ElementCurve.Distance(crossesGridLine);

                        if (n == 0)
                        {
                            closestDistance = distance;
                            gridElement = refElement;
                            n++;
                        }
                        else
                        {
                            if (distance < closestDistance)
                            {
                                closestDistance = distance;
                                gridElement = refElement;
                                n++;
                            }
                        }
                    }

                    if (gridElement != null)
                    {
                        var gridLine = Line.CreateBound(gridElement.ElementCurve.GetEndPoint(0), gridElement.ElementCurve.GetEndPoint(1));
                        var dirToReferenceLine =
                            XYZUtil.GetDirectionBetweenPointAndLine(crossesGridLine, gridLine);
                        if (dirToReferenceLine is not null)
                        {
                            var dirToMeshLineTrunk = dirToReferenceLine.Normalize();

                            var dimMiddleStroke = RemoveElementsWithSamePerpendicularDistanceKeepingLongest(
                                dimElementsMissingClosestValue, dirToMeshLineTrunk, crossesGridLine, 0.01).ToList();
                            dimMiddleStroke.Add(gridElement);

                            var dirToMeshLineBranch =
                                XYZUtil.RotateUnitVector2D(dirToMeshLineTrunk, -Math.PI / 2);

                            if (offset > 0 || offset < 0)
                            {
                                crossesGridLine = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, dirToMeshLineBranch, offset);
                            }
                            
                            var endPoint = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, dirToMeshLineTrunk, 1);
                            if (crossesGridLine.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                            {
                                dimensionRefineries.Add(new DimensionRefinery(
                                    Line.CreateBound(crossesGridLine, endPoint),
                                    dimMiddleStroke)
                                { Settings = { AddGridLevelReference = false } });
                            }
                        }
                    }
                }
            }
            else if (dimElements.Count >= 2)
            {
                // With no grids but two or more risers, the last member's location curve stands in
                // for a grid. The direction from the anchor to that line sets the measuring
                // direction.
                var lastElementCurve = dimElements.LastOrDefault().ElementCurve;
                var referenceLine = Line.CreateBound(lastElementCurve.GetEndPoint(0), lastElementCurve.GetEndPoint(1));

                var dirToReferenceLine =
                            XYZUtil.GetDirectionBetweenPointAndLine(crossesGridLine, referenceLine);

                if (dirToReferenceLine is not null)
                {
                    var middleStroke = RemoveElementsWithSamePerpendicularDistanceKeepingLongest(
                        dimElementsMissingClosestValue, dirToReferenceLine, crossesGridLine, 0.01);

                    // Fewer than two distinct positions leave nothing to measure between, so no
                    // line is made for this group.
                    if (middleStroke.Count >= 2)
                    {
                        var dirToMeshLineBranch =
                            XYZUtil.RotateUnitVector2D(dirToReferenceLine, -Math.PI / 2);

                        if (dirToMeshLineBranch is not null)
                        {
                            var unitDir = dirToMeshLineBranch.Normalize();

                            if (offset > 0 || offset < 0)
                            {
                                crossesGridLine = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, unitDir, offset);
                            }

                            var endPoint = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, dirToReferenceLine, 1);

                            if (crossesGridLine.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                            {
                                dimensionRefineries.Add(new DimensionRefinery(
                                    Line.CreateBound(crossesGridLine, endPoint),
                                    middleStroke)
                                { Settings = { AddGridLevelReference = false } });
                            }
                        }
                    }
                }
            }
            else if (gridElements.Any() is false)
            {
                // Reached only when there are no grids and the group has one member, so a lone
                // riser with nothing to measure to is reported rather than dimensioned.
                CYROREXLogger.Log(new TaskLog()
                {
                    ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationPipework}",
                    ElementName = view.Title + " - Fabrication Pipework",
                    ElementAction = ElementAction.ElementsBeingDimensioned,
                    Status = Status.Warning,
                    Notes = "One or more datum grids added are not visible in the selected view."
                });
            }
        }

        // create CYROREX Log
        if (elementsWithoutParallelGridCount > 0) CYROREXLogger.Log(new TaskLog()
        {
            ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationPipework}",
            ElementName = view.Title + " - Fabrication Pipework",
            ElementAction = ElementAction.ElementsBeingDimensioned,
            Status = Status.Warning,
            Notes = $"{elementsWithoutParallelGridCount} fabrication pipework elements were not dimensioned because there is no grid in the view that is parallel to the direction of the pipework. Please add a grid to the view or modify the custom datum grid added."
        });

        return dimensionRefineries;
    }

    /// <summary>
    /// Dimensions straight, non-vertical fabrication pipework whose run is no steeper than 60
    /// degrees, grouped by the chosen group option. For each group, grids parallel to the group
    /// direction serve as references, and the dimension line crosses the runs at right angles.
    /// Without a parallel grid, the runs are measured against each other when at least two lateral
    /// positions remain.
    /// </summary>
    private static List<DimensionRefinery> CreateFabricationPipeworkHorizontalDimensionRefineriesDuctToDatumGrid(
        View view, IList<ModelElement> modelElements, DimensionGroupOption dimensionGroupOption, double groupProximityDistance, 
        double groupedDirectionToleranceDistance, List<string> datumGridStringLabelsSelected, bool useCustomDatumGrids, double offset,
        AnnotationCollision.AnnotationCollision annotationCollision)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        var gridElements = DimensionRefineryHelper
            .CollectGridElementsInTheView(view,
                (int)BuiltInCategory.OST_FabricationPipework, annotationCollision, useCustomDatumGrids, datumGridStringLabelsSelected);

        var horizontalFabricationElements = new List<DimElement>();

        foreach (var modelElement in modelElements)
        {
            Curve fabCurve = null;
            if (modelElement?.Element is FabricationPart fabPart &&
                fabPart.Location is LocationCurve fabPartLocationCurve &&
                (fabCurve = fabPartLocationCurve.Curve) is not null)
            {
                if (fabPart.IsAStraight())
                {
                    if (fabCurve.Direction().IsParallel(XYZ.BasisZ) is false)
                    {
                        // the slope limit solves the problem of the following cases
                        // 1. there is a branching
                        // 2. the layout is offset
                        // 3. the pipework element is very short
                        // however there might be an edge case which is that an element is pretty short and its slope is very steep

                        var zRisePerFoot = Math.Sin(Math.PI / 3);
                        // For a unit direction, the Z component is the sine of the angle above
                        // horizontal, and sin(π/3) ≈ 0.866 corresponds to 60 degrees. Example: a
                        // run rising at 45 degrees has |Z| ≈ 0.707 and is kept; one rising at 70
                        // degrees has |Z| ≈ 0.940 and is dropped.
                        if (Math.Abs(fabCurve.Direction().Z) <= zRisePerFoot)
                        {
                            var line = GetReferenceLineFromFabricationPipeWork(modelElement);

                            if (line != null)
                                horizontalFabricationElements.Add(new DimElement(modelElement, line) { ElementCurve = fabCurve });
                        }
                    }
                }
            }
        }

        var groupedElementToBeDimensioned =
            DimensionRefineryGrouping.GroupLinesBasedOnDimensionGroupOptionAndContinuity(
                horizontalFabricationElements, dimensionGroupOption, groupProximityDistance, groupedDirectionToleranceDistance);

        var elementsWithoutParallelGridCount = 0;
        // Each pair gives the group's run direction, which selects the parallel grids and the
        // crossing direction, together with the group's members.
        foreach (var (ductCurveDirection, dimElements) in groupedElementToBeDimensioned)
        {
            if (dimElements.Any() is false)
                continue;

            var thatPointForCalcMidPointInCaseOneDimElementInGroup = dimElements.FirstOrDefault().ElementCurve.Midpoint();

            if (dimElements.Count > 1)
            {
                thatPointForCalcMidPointInCaseOneDimElementInGroup = DimensionRefineryGrouping.CalculateGroupMidpoint(dimElements);
            }

            var crossesGridLineZ = gridElements.FirstOrDefault()?.ElementCurve.GetEndPoint(0).Z ?? 0; // 0 for safety
            var crossesGridLine = new XYZ(thatPointForCalcMidPointInCaseOneDimElementInGroup.X, thatPointForCalcMidPointInCaseOneDimElementInGroup.Y, crossesGridLineZ);
            var referenceLines = new List<DimElement>();
            var dimElementsMissingClosestValue = new List<DimElement>();
            dimElementsMissingClosestValue.AddRange(dimElements);

            // Only grids parallel to the group direction can be measured to across the runs; the
            // rest are ignored for this group.
            foreach (var gridLine in gridElements)
            {
                if (gridLine.ElementCurve.Direction().IsParallel(ductCurveDirection))
                {
                    referenceLines.Add(gridLine);
                }
            }

            // Perpendicular to the runs in plan. Members at the same lateral position, within
            // 0.01, collapse to the one longest in plan, so collinear pieces of one run give a
            // single reference. Example: two collinear segments with plan lengths 4 and 6 keep the
            // one of length 6.
            var perpendicularDirection = XYZUtil.RotateUnitVector2D(ductCurveDirection, -Math.PI / 2);
            var middleStroke = RemoveElementsWithSamePerpendicularDistanceKeepingLongest(dimElementsMissingClosestValue, perpendicularDirection, crossesGridLine, 0.01);

            if (referenceLines.Any())
            {
                if (useCustomDatumGrids)
                {
                    // One line per parallel grid, each with its own copy of the deduped members
                    // plus that grid. The offset moves the anchor along the run direction, so the
                    // crossing line slides lengthwise along the runs.
                    foreach (var gridElement in referenceLines)
                    {
                        var dimElementsWithGrid = middleStroke.ToList();
                        dimElementsWithGrid.Add(gridElement);

                        var dirToMeshLineBranch =
                            XYZUtil.RotateUnitVector2D(ductCurveDirection, -Math.PI / 2);

                        if (dirToMeshLineBranch is not null)
                        {
                            var unitDir = dirToMeshLineBranch.Normalize();

                            if (offset > 0 || offset < 0)
                            {
                                crossesGridLine = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, ductCurveDirection, offset);
                            }

                            var endPoint =
                                XYZUtil.MovePointByVectorAndDistance(crossesGridLine, unitDir, 1);
                            if (crossesGridLine.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                            {
                                dimensionRefineries.Add(new DimensionRefinery(
                                    Line.CreateBound(crossesGridLine, endPoint),
                                    dimElementsWithGrid)
                                { Settings = { AddGridLevelReference = false } });
                            }
                        }
                    }
                }
                else
                {
                    // get only one element as reference
                    var gridElement = referenceLines.FirstOrDefault();
                    if (referenceLines.Any())
                    {
                        // The deduped members are copied before the grid is added, so middleStroke
                        // itself stays as the helper returned it.
                        var proximityReferenceLines = middleStroke.ToList();
                        var closestDistance = 0.0;
                        var n = 0;
                        // Nearest parallel grid to the anchor, with ties going to the earlier grid
                        // in collection order.
                        foreach (var refElement in referenceLines)
                        {
                            var distance = refElement.ElementCurve.Distance(crossesGridLine);

                            if (n == 0)
                            {
                                closestDistance = distance;
                                gridElement = refElement;
                                n++;
                            }
                            else
                            {
                                if (distance < closestDistance)
                                {
                                    closestDistance = distance;
                                    gridElement = refElement;
                                    n++;
                                }
                            }
                        }

                        if (gridElement != null)
                        {
                            proximityReferenceLines.Add(gridElement);

                            var dirToMeshLineBranch =
                                XYZUtil.RotateUnitVector2D(ductCurveDirection, -Math.PI / 2);

                            if (dirToMeshLineBranch is not null)
                            {
                                var unitDir = dirToMeshLineBranch.Normalize();

                                if (offset > 0 || offset < 0)
                                {
                                    crossesGridLine = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, ductCurveDirection, offset);
                                }

                                var endPoint = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, unitDir, 1);
                                if (crossesGridLine.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                                {
                                    dimensionRefineries.Add(new DimensionRefinery(
                                        Line.CreateBound(crossesGridLine, endPoint),
                                        proximityReferenceLines)
                                    { Settings = { AddGridLevelReference = false } });
                                }
                            }
                        }
                    }
                }
            }
            else if (middleStroke.Count >= 2)
            {
                // No parallel grid: the runs are dimensioned against each other, which needs two
                // or more distinct lateral positions. The line is built the same way, across the
                // runs from an anchor moved along them by the offset.
                var dirToMeshLineBranch =
                    XYZUtil.RotateUnitVector2D(ductCurveDirection, -Math.PI / 2);

                if (dirToMeshLineBranch is not null)
                {
                    var unitDir = dirToMeshLineBranch.Normalize();

                    if (offset > 0 || offset < 0)
                    {
                        crossesGridLine = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, ductCurveDirection, offset);
                    }

                    var endPoint = XYZUtil.MovePointByVectorAndDistance(crossesGridLine, unitDir, 1);

                    if (crossesGridLine.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                    {
                        dimensionRefineries.Add(new DimensionRefinery(
                            Line.CreateBound(crossesGridLine, endPoint),
                            middleStroke)
                        { Settings = { AddGridLevelReference = false } });
                    }
                }
            }
            else if (gridElements.Any() is false)
            {
                // A warning is written only when the view has no grids at all. When grids exist
                // but none is parallel and fewer than two positions remain, the group is passed
                // over without a message.
                CYROREXLogger.Log(new TaskLog()
                {
                    ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationPipework}",
                    ElementName = view.Title + " - Fabrication Pipework",
                    ElementAction = ElementAction.ElementsBeingDimensioned,
                    Status = Status.Warning,
                    Notes = "One or more datum grids added are not visible in the selected view."
                });
            }
        }

        // create CYROREX Log
        if (elementsWithoutParallelGridCount > 0) CYROREXLogger.Log(new TaskLog()
        {
            ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationPipework}",
            ElementName = view.Title + " - Fabrication Pipework",
            ElementAction = ElementAction.ElementsBeingDimensioned,
            Status = Status.Warning,
            Notes = $"{elementsWithoutParallelGridCount} fabrication pipework elements were not dimensioned because there is no grid in the view that is parallel to the direction of the pipework. Please add a grid to the view or modify the custom datum grid added."
        });

        return dimensionRefineries;
    }

    /// <summary>
    /// Finds the line used as a fabrication part's dimension reference. It reads SymbolGeometry
    /// from element-geometry GeometryInstance objects and keeps the last Line in the first instance
    /// that has any. Null comes back for an element that is not a FabricationPart, or when no line
    /// exists. SymbolGeometry is in the symbol's own coordinates, and ComputeReferences lets the
    /// line carry a reference.
    /// </summary>
    private static Line GetReferenceLineFromFabricationPipeWork(ModelElement modelElement)
    {
        if (modelElement.Element is not FabricationPart part)
        {
            return null;
        }

        // Get the geometry of the part
        var options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };
        // No View is set on these Options, so the geometry does not depend on the current view's
        // detail level or visibility settings.
        var geomElement = part.get_Geometry(options);

        Line horizontalLine = null;

        // Loop through the geometry to find the GeometryInstance for the symbol
        foreach (GeometryObject geomObj in geomElement)
        {
            if (geomObj is GeometryInstance geomInstance)
            {
                // The symbol geometry is contained in the GeometryInstance
                GeometryElement symbolGeomElement = null;
                if (geomInstance.IsElementGeometry && (symbolGeomElement = geomInstance.SymbolGeometry) is not null)
                {
                    // Now we can analyze the symbol's geometry to find the line
                    foreach (GeometryObject symbolGeomObj in symbolGeomElement)
                    {
                        // Each Line overwrites the previous one, so the last Line in the symbol
                        // geometry wins.
                        if (symbolGeomObj is Line line)
                        {
                            horizontalLine = line;
                        }
                    }
                    // Stops at the first instance that held any Line; instances without one are
                    // passed over.
                    if (horizontalLine is not null)
                    {
                        break; // Exit the loop as we have found the line
                    }
                }
            }
        }

        return horizontalLine;
    }

    /// <summary>
    /// Dimensions fabrication hangers by the point in their geometry, grouped along the line they
    /// sit on. Each hanger's DimElement takes that point as its reference, and the line from
    /// GetReferenceLineAndReferencePointFromFabricationHanger as its ElementCurve, which drives
    /// grouping and the anchor. Per group the branches match horizontal pipework: every parallel
    /// grid with custom grids, the nearest parallel grid otherwise, or the hangers against each
    /// other. All lines are flattened to Z = 0.
    /// </summary>
    public static List<DimensionRefinery> CreateFabricationHangerDimensionRefineriesCenterToDatumGrid(
        View view, IList<ModelElement> modelElements, DimensionGroupOption groupOption, double groupProximityDistance, 
        double groupedDirectionToleranceDistance, List<string> datumGridStringLabelsSelected, bool useCustomDatumGrids,
        double offset, AnnotationCollision.AnnotationCollision annotationCollision)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        // for hangers, get the references from curves, not points. Because let's say that the hangers are not arranged in an universal grid, it's very easy to get errors.
        // whereas by getting curves (the elements they are hanging from), we can get a much more accurate reference.

        var referenceElements = DimensionRefineryHelper
           .CollectGridElementsInTheView(view,
               (int)BuiltInCategory.OST_FabricationHangers, annotationCollision, useCustomDatumGrids, datumGridStringLabelsSelected);

        var verticalFabricationElements = new List<DimElement>();

        foreach (var modelElement in modelElements)
        {
            // Non-fabrication elements and fabrication parts that are not hangers are skipped
            // without a warning.
            if (modelElement?.Element is not FabricationPart part || part.IsAHanger() is false) continue;

            // get the reference line and reference point. The reference line is the main element that the focused element is nested on, typically a duct or a pipe
            var lineAndPoint = GetReferenceLineAndReferencePointFromFabricationHanger(part);

            // When the helper finds no point it returns (null, null), so the DimElement gets
            // neither a point nor a curve. A group whose first member is such an element is
            // skipped below.
            verticalFabricationElements.Add(new DimElement(modelElement, lineAndPoint.referencePoint) { ElementCurve = lineAndPoint.referenceLine });
        }

        var groupedElementToBeDimensioned =
            DimensionRefineryGrouping.GroupLinesBasedOnDimensionGroupOptionAndContinuity(
                verticalFabricationElements, groupOption, groupProximityDistance, groupedDirectionToleranceDistance, false);

        var elementsWithoutParallelGridCount = 0;
        foreach (var (ductCurveDirection, dimElements) in groupedElementToBeDimensioned)
        {
            // A group is also skipped when its first member has no curve, because the anchor is
            // derived from that curve.
            if (dimElements.Any() is false || dimElements.FirstOrDefault().ElementCurve is null)
                continue;

            var thatPointForCalcMidPointInCaseOneDimElementInGroup = dimElements.FirstOrDefault().ElementCurve.Midpoint();

            if (dimElements.Count > 1)
            {
                thatPointForCalcMidPointInCaseOneDimElementInGroup = DimensionRefineryGrouping.CalculateGroupMidpoint(dimElements);
            }

            // The anchor's X and Y come from the group's curve midpoint; its height comes from the
            // first grid collected for hangers, or 0 when there is none.
            var crossesGridLineZ = referenceElements.FirstOrDefault()?.ElementCurve.GetEndPoint(0).Z ?? 0; // 0 for safety
            var pointOnRoutedFabSystem = new XYZ(thatPointForCalcMidPointInCaseOneDimElementInGroup.X, thatPointForCalcMidPointInCaseOneDimElementInGroup.Y, crossesGridLineZ);
            var dimElementsMissingClosestValue = new List<DimElement>();
            dimElementsMissingClosestValue.AddRange(dimElements);

            var referenceLines = new List<DimElement>();
            foreach (var gridLine in referenceElements)
            {
                if (gridLine.ElementCurve.Direction().IsParallel(ductCurveDirection))
                {
                    referenceLines.Add(gridLine);
                }
            }

            // Dedupe direction: perpendicular to the first parallel grid when one exists,
            // otherwise the group's own direction. It is passed to
            // DimensionRefineryGrouping.RemoveElementsWithSamePerpendicularDistance together with
            // the anchor.
            var direction = ductCurveDirection;

            // apply perpendicular transform
            if (referenceLines.Any())
            {
                direction = XYZUtil.RotateUnitVector2D(referenceLines.FirstOrDefault().ElementCurve.Direction(), -Math.PI / 2);
            }

            var middleStroke =
                DimensionRefineryGrouping.RemoveElementsWithSamePerpendicularDistance(dimElementsMissingClosestValue,
                    direction, pointOnRoutedFabSystem);


            if (referenceLines.Any())
            {                
                // get grid using the proximity algorithm
                if (useCustomDatumGrids)
                {
                    foreach (var gridElement in referenceLines)
                    {
                        var dimElementsWithGrid = middleStroke.ToList();
                        dimElementsWithGrid.Add(gridElement);
                        // The grid curve is rebuilt as a chord Line, and the direction from the
                        // anchor to that line becomes the trunk of the dimension line.
                        var directionFromRoutedSystemToReferenceLine =
                            XYZUtil.GetDirectionBetweenPointAndLine(pointOnRoutedFabSystem, Line.CreateBound(gridElement.ElementCurve.GetEndPoint(0), gridElement.ElementCurve.GetEndPoint(1)));
                        if (directionFromRoutedSystemToReferenceLine is not null)
                        {
                            // GetDirectionBetweenPointAndLine does spit out unit vectors
                            var dirTrunk = directionFromRoutedSystemToReferenceLine.Normalize();

                            var dirBranch =
                                XYZUtil.RotateUnitVector2D(dirTrunk, -Math.PI / 2);

                            // The start is flattened to Z = 0 before the offset, and both ends are
                            // flattened again when the line is created. Hanger lines therefore
                            // always lie at Z = 0, whatever grid height was used for the anchor.
                            var startPoint = new XYZ(pointOnRoutedFabSystem.X, pointOnRoutedFabSystem.Y, 0);
                            if (offset > 0 || offset < 0)
                            {
                                startPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dirBranch, offset);
                            }

                            var endPoint =
                                XYZUtil.MovePointByVectorAndDistance(startPoint, dirTrunk, 1);
                            if (startPoint.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                            {
                                dimensionRefineries.Add(new DimensionRefinery(
                                    Line.CreateBound(new XYZ(startPoint.X, startPoint.Y, 0),
                                        new XYZ(endPoint.X, endPoint.Y, 0)),
                                    dimElementsWithGrid)
                                { Settings = { AddGridLevelReference = false } });
                            }
                        }
                    }
                }
                else
                {
                    // get only one element as reference
                    var dimElemList = middleStroke.ToList();
                    // Nearest parallel grid to the anchor, with ties going to the earlier grid;
                    // the chosen grid is appended after the hangers.
                    var gridElement = referenceLines.FirstOrDefault();
                    if (referenceLines.Any())
                    {
                        var closestDistance = 0.0;
                        var n = 0;
                        foreach (var refElement in referenceLines)
                        {
                            var distance = refElement.ElementCurve.Distance(pointOnRoutedFabSystem);

                            if (n == 0)
                            {
                                closestDistance = distance;
                                gridElement = refElement;
                                n++;
                            }
                            else
                            {
                                if (distance < closestDistance)
                                {
                                    closestDistance = distance;
                                    gridElement = refElement;
                                    n++;
                                }
                            }
                        }
                    }

                    if (gridElement != null)
                    {
                        dimElemList.Add(gridElement);

                        var directionFromRoutedSystemToReferenceLine =
                            XYZUtil.GetDirectionBetweenPointAndLine(pointOnRoutedFabSystem, Line.CreateBound(gridElement.ElementCurve.GetEndPoint(0), gridElement.ElementCurve.GetEndPoint(1)));
                        if (directionFromRoutedSystemToReferenceLine is not null)
                        {
                            // GetDirectionBetweenPointAndLine does spit out unit vectors
                            var dirTrunk = directionFromRoutedSystemToReferenceLine.Normalize();

                            var dirBranch = XYZUtil.RotateUnitVector2D(dirTrunk, -Math.PI / 2);

                            var startPoint = new XYZ(pointOnRoutedFabSystem.X, pointOnRoutedFabSystem.Y, 0);
                            if (offset > 0 || offset < 0)
                            {
                                startPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dirBranch, offset);
                            }
                            var endPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, dirTrunk, 1);

                            if (startPoint.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                            {
                                dimensionRefineries.Add(new DimensionRefinery(
                                    Line.CreateBound(new XYZ(startPoint.X, startPoint.Y, 0),
                                        new XYZ(endPoint.X, endPoint.Y, 0)),
                                    dimElemList)
                                { Settings = { AddGridLevelReference = false } });
                            }
                        }
                    }
                }
            }
            else if (middleStroke.Count >= 2)
            {
                // at least two elements are needed, the same way the 'Face to Face' group is calculated beforehand

                var start = middleStroke.LastOrDefault().ElementCurve.GetEndPoint(0);
                // The last member's curve serves as the reference line. It is rebuilt at the
                // anchor's Z, so the direction from the anchor to the line is measured within one
                // horizontal plane.
                var end = middleStroke.LastOrDefault().ElementCurve.GetEndPoint(1);

                if (start.DistanceTo(end) <= middleStroke.LastOrDefault().ModelElement.Element.Document.Application.ShortCurveTolerance)
                    break;

                var referenceLine = Line.CreateBound(new XYZ(start.X, start.Y, pointOnRoutedFabSystem.Z),
                    new XYZ(end.X, end.Y, pointOnRoutedFabSystem.Z));

                var directionFromRoutedSystemToReferenceLine =
                    XYZUtil.GetDirectionBetweenPointAndLine(pointOnRoutedFabSystem, referenceLine);

                // The offset direction is perpendicular to the anchor-to-line direction, and the
                // line runs from the anchor toward the reference line.
                var perpendicularDirectionTotoReferenceLine = XYZUtil.RotateUnitVector2D(directionFromRoutedSystemToReferenceLine, -Math.PI / 2);

                if (perpendicularDirectionTotoReferenceLine is not null)
                {
                    var unitPerpendicularDirectionTotoReferenceLine = perpendicularDirectionTotoReferenceLine.Normalize();

                    var startPoint = new XYZ(pointOnRoutedFabSystem.X, pointOnRoutedFabSystem.Y, 0);
                    if (offset > 0 || offset < 0)
                    {
                        startPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, unitPerpendicularDirectionTotoReferenceLine, offset);
                    }

                    var endPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, directionFromRoutedSystemToReferenceLine, 1);

                    if (startPoint.DistanceTo(endPoint) > view.Document.Application.ShortCurveTolerance)
                    {
                        // check if the two points are within the short curve tolerance
                        if (new XYZ(startPoint.X, startPoint.Y, 0).DistanceTo(new XYZ(endPoint.X, endPoint.Y, 0)) <=
                            middleStroke.LastOrDefault().ModelElement.Element.Document.Application.ShortCurveTolerance)
                            break;

                        dimensionRefineries.Add(new DimensionRefinery(
                           Line.CreateBound(
                               new XYZ(startPoint.X, startPoint.Y, 0),
                               new XYZ(endPoint.X, endPoint.Y, 0)),
                            middleStroke)
                        { Settings = { AddGridLevelReference = false } });
                    }
                }
            }
            else if (referenceElements.Any() is false)
            {
                CYROREXLogger.Log(new TaskLog()
                {
                    ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationHangers}",
                    ElementName = view.Title + " - Fabrication Hangers",
                    ElementAction = ElementAction.ElementsBeingDimensioned,
                    Status = Status.Warning,
                    Notes = "One or more datum grids added are not visible in the selected view."
                });
            }
        }

        // create CYROREX Log
        if (elementsWithoutParallelGridCount > 0) CYROREXLogger.Log(new TaskLog()
        {
            ElementId = $"{view.Id} - {(int)BuiltInCategory.OST_FabricationHangers}",
            ElementName = view.Title + " - Fabrication Hangers",
            ElementAction = ElementAction.ElementsBeingDimensioned,
            Status = Status.Warning,
            Notes = $"{elementsWithoutParallelGridCount} fabrication hangers were not dimensioned because there is no grid in the view that is parallel to the direction of the hangers. Please add a grid to the view or modify the custom datum grid added."
        });

        return dimensionRefineries;
    }

    /// <summary>
    /// Returns a reference line and point for a hanger. The line starts as the host's location
    /// curve, found through GetHostedInfo, but is replaced by a line from the hanger origin along
    /// its instance transform's BasisY as soon as an element-geometry GeometryInstance is met. The
    /// point is the last Point in that instance's GetInstanceGeometry. Without a point both values
    /// come back null, so the line is discarded as well.
    /// </summary>
    private static (Curve referenceLine, Point referencePoint) GetReferenceLineAndReferencePointFromFabricationHanger(FabricationPart part)
    {
        // hosted info will bring me the duct or pipe where the hanger is nested
        var hostedInfo = part.GetHostedInfo();

        // bring the reference line of the main hosted duct or pipe
        Curve referenceLine = null;

        Curve currentCurve = null;
        // The host is used only when it is itself a FabricationPart with a location curve;
        // otherwise the line stays null until the geometry loop sets it.
        if (part.Document.GetElement(hostedInfo.HostId) is FabricationPart fabPart &&
                fabPart.Location is LocationCurve locationCurve &&
                (currentCurve = locationCurve.Curve) is not null)
        {
            referenceLine = currentCurve;
        }

        // Get the geometry of the part
        Options options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };
        GeometryElement geomElement = part.get_Geometry(options);

        // Get the origin of the part
        var origin = part.Origin;
        XYZ projectedOriginForThoseHostedByLocationCurve;

        // Loop through geometry to find the reference point (Autodesk.Revit.DB.Point)
        Point referencePoint = null;
        foreach (GeometryObject geomObj in geomElement)
        {
            if (geomObj is GeometryInstance geomInstance)
            {
                if (geomInstance.IsElementGeometry)
                {
                    // bring the transform
                    var projectedBasicY = geomInstance.Transform.BasisY.Normalize();
                    if (projectedBasicY is null)
                        break;

                    // Perform the translation (move 1 in the direction of basicY)
                    projectedOriginForThoseHostedByLocationCurve = XYZUtil.MovePointByVectorAndDistance(origin, projectedBasicY, 1);

                    // Example: origin (10, 5, 3) and BasisY (0, 1, 0) give the line from (10, 5,
                    // 3) to (10, 6, 3), moving 1 along BasisY.
                    referenceLine = Line.CreateBound(origin, projectedOriginForThoseHostedByLocationCurve);

                    // continue with the points
                    GeometryElement symbolGeometry = null;
                    // GetInstanceGeometry returns the instance's objects already transformed into
                    // model coordinates, so the point can be measured against model-space grids.
                    if (geomInstance.IsElementGeometry && (symbolGeometry = geomInstance.GetInstanceGeometry()) is not null)
                    {
                        // you can have more points, not just one
                        foreach (GeometryObject symbolObject in symbolGeometry)
                        {
                            if (symbolObject is Point point)
                            {
                                // Each Point overwrites the previous one, so the final Point in
                                // the instance geometry is the one used.
                                referencePoint = point;
                            }
                        }

                        if (referencePoint is not null)
                        {
                            break;
                        }
                    }
                }
            }
        }

        return referencePoint is null ? (null, null) : (referenceLine, referencePoint);
    }


    /// <summary>
    /// Removes elements with same perpendicular distance from the dim line to the reference point, and keep only the longest one of them.
    /// It handles both lines and points
    /// </summary>
    private static List<DimElement> RemoveElementsWithSamePerpendicularDistanceKeepingLongest(
        List<DimElement> dimElements,
        XYZ dimensionDirection,
        XYZ referencePoint,
        double tolerance = 0.01)
    {
        // A null list gives a new empty list, and a list of zero or one item comes back as the
        // same instance. Callers that add to the result therefore copy it first.
        if (dimElements is null || dimElements.Count <= 1)
            return dimElements ?? new List<DimElement>();

        // Without a usable direction or reference point nothing is filtered and the input list is
        // returned unchanged. A purely vertical direction ends the same way after flattening, at
        // the check below.
        if (dimensionDirection is null || dimensionDirection.IsZeroLength() || referencePoint is null)
            return dimElements;

        var dimDir2D = new XYZ(dimensionDirection.X, dimensionDirection.Y, 0);
        if (dimDir2D.IsZeroLength())
            return dimElements;

        // The reference point is flattened as well, so distances depend only on plan positions.
        var unitDimDir = dimDir2D.Normalize();
        var referencePoint2D = new XYZ(referencePoint.X, referencePoint.Y, 0);

        var distanceInfoList = new List<(DimElement element, double perpendicularDistance, double length)>();

        foreach (var element in dimElements)
        {
            var referencePointAtZ0 = GetDimElementReferencePointAtZ0(element);
            if (referencePointAtZ0 != null)
            {
                // Signed distance of the member's plan point along the unit direction from the
                // reference point, rounded to 4 decimals. Example: reference (0, 0), direction (1,
                // 0), and members at x = 2.004, 2.009 and 5 give 2.004, 2.009 and 5; the first two
                // fall within 0.01 and merge. Members with no reference point never enter the list
                // and are left out of the result.
                var perpendicularDistance = Math.Round((referencePointAtZ0 - referencePoint2D).DotProduct(unitDimDir), 4);

                // Plan length of the member's curve, or 0 for members with only a point; it
                // decides which member of a cluster survives.
                double length = 0;
                if (element.ElementCurve != null)
                {
                    var p0 = element.ElementCurve.GetEndPoint(0);
                    var p1 = element.ElementCurve.GetEndPoint(1);
                    length = new XYZ(p0.X, p0.Y, 0).DistanceTo(new XYZ(p1.X, p1.Y, 0));
                }

                distanceInfoList.Add((element, perpendicularDistance, length));
            }
        }

        // Keys are the first distance seen in each cluster, and later distances are matched
        // against the keys only, not against each other. Example with tolerance 0.01: 0 creates a
        // key and 0.008 joins it. 0.016 then starts a new key, because it is 0.016 from key 0,
        // even though it is only 0.008 from the previous value.
        var processedDistances = new Dictionary<double, (DimElement element, double length)>();

        foreach (var (element, distance, length) in distanceInfoList)
        {
            // Find a key that is "close enough"
            double? matchedKey = null;
            foreach (var key in processedDistances.Keys)
            {
                if (Math.Abs(key - distance) <= tolerance)
                {
                    matchedKey = key;
                    break;
                }
            }

            // A member replaces the stored one only when strictly longer, so among equal lengths
            // the earliest member is kept.
            if (matchedKey.HasValue)
            {
                // Compare lengths if we found a close enough key
                if (length > processedDistances[matchedKey.Value].length)
                {
                    // outwardly it looks like I am overriding the matched key but in a dictionary, the key remains the same
                    processedDistances[matchedKey.Value] = (element, length);
                }
            }
            else
            {
                // No close key found, add a new one
                processedDistances[distance] = (element, length);
            }
        }

        // Ordering by key sorts the survivors along the dimension direction, whatever the input
        // order; for example, keys −3, 0 and 2 come out in that order.
        var resultingElements = processedDistances
            .OrderBy(kvp => kvp.Key)
            .Select(kvp => kvp.Value.element)
            .ToList();

        return resultingElements;
    }

    /// <summary>
    /// Reduces a DimElement to one plan point. A curve contributes its point at normalized
    /// parameter 0.5. The result is flattened to Z = 0, and null is returned when none of the three
    /// sources is set.
    /// </summary>
    private static XYZ GetDimElementReferencePointAtZ0(DimElement dimElement)
    {
        if (dimElement == null)
            return null;

        XYZ referencePointAt3D = null;

        // Priority: ElementCurve > ElementPoint > LineWithEndPointReferences
        if (dimElement.ElementCurve != null)
        {
            referencePointAt3D = dimElement.ElementCurve.Evaluate(0.5, true);
        }
        else if (dimElement.ElementPoint != null)
        {
            referencePointAt3D = dimElement.ElementPoint;
        }
        else if (dimElement.LineWithEndPointReferences != null)
        {
            referencePointAt3D = dimElement.LineWithEndPointReferences.Evaluate(0.5, true);
        }

        if (referencePointAt3D == null)
            return null;

        // Members at different heights but the same plan position therefore get the same distance
        // in the dedupe above.
        return new XYZ(referencePointAt3D.X, referencePointAt3D.Y, 0);
    }
}
