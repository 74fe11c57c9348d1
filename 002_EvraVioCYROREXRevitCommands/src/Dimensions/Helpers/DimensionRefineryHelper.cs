/*
 * Geometry helpers that shape dimension lines and pick the walls, edges, faces and grids a
 * dimension refers to in a Revit view. Line helpers snap, flatten and offset lines.
 * ShiftLineOutsideElementFaces and CreateOverallFaceToFaceRefinery both push a line away from the
 * averaged bounding-box centre of the dimensioned elements; the latter also builds a second
 * DimensionRefinery for an overall tier. Wall helpers pick extreme edges or walls along world X or
 * Y, and filter faces by the plan cut plane or by the wall ends. CollectGridElementsInTheView
 * turns view grids into DimElements, logging warnings through CYROREXLogger. Every method is
 * static and no state is kept between calls.
 */
#region

using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Revit.Commands.AnnotationCollision;

#endregion

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

public class DimensionRefineryHelper
{
    /// <summary>
    /// Snaps a nearly axis-aligned line to a one-unit line along world X or Y, and leaves diagonal
    /// lines as they are. The angle is measured against the view's right direction with its Z
    /// dropped, so it lies between 0 and 180 degrees.
    /// </summary>
    public static Line SimplifyLine(View view, Line line)
    {
        // Index of the end point the snapped line starts from. It is 1 when the direction has a
        // negative X or Y, so the result starts from the end that is lower in that coordinate.
        var sPIndex = 0;

        if (line.Direction.X < 0 || line.Direction.Y < 0)
        {
            sPIndex = 1;
        }

        var angle = new XYZ(view.RightDirection.X, view.RightDirection.Y, 0).AngleTo(line.Direction) * 180 / Math.PI;

        // Diagonal bands of 30–68 and 114–150 degrees keep the original line. For example, a line
        // at 45 degrees is returned unchanged.
        if ((!(angle < 30) && !(angle > 68)) || (!(angle < 114) && !(angle > 150)))
        {
            return line;
        }

        // Only angles above 68 are still possible in this band. Angles from 68 to 113 give a Y
        // line, so a 90 degree line yields a unit segment along BasisY. Angles below 30, between
        // 113 and 114, and above 150 fall to the X branch.
        if ((!(angle < 67) && !(angle > 113)))
        {
            return Line.CreateBound(line.GetEndPoint(sPIndex), XYZUtil.MovePointByVectorAndDistance(line.GetEndPoint(sPIndex), XYZ.BasisY, 1));
        }
        else
        {
            return Line.CreateBound(line.GetEndPoint(sPIndex), XYZUtil.MovePointByVectorAndDistance(line.GetEndPoint(sPIndex), XYZ.BasisX, 1));
        }
    }

    /// <summary>
    ///     This function takes a line and sets the start and end points to the same level, so the line is paralel to XY plane
    /// </summary>
    public static Line FlatLine(Line line)
    {
        var startPoint = line.GetEndPoint(0);
        var endPoint = line.GetEndPoint(1);

        // The end point takes the start point's Z. A purely vertical input line would collapse to
        // a single point, which Line.CreateBound does not accept.
        return Line.CreateBound(startPoint, new XYZ(endPoint.X, endPoint.Y, startPoint.Z));
    }

    /// <summary>
    ///     Generates a new line with the same length as base line but positioned with an offset in 2D space, considering the
    ///     line is paralel to XY plane
    ///     to create layers of dimensions in 2D view (x,y) representation
    /// </summary>
    public static Line OffsetLineIn2D(Line baseLine, double offset, bool inverted = false)
    {
        // Rotates the direction a quarter turn one way or the other, so the same offset places the
        // copy on opposite sides of the base line depending on inverted. Length and direction of
        // the copy match the base line.
        var angle = inverted == true ? Math.PI / 2 : -(Math.PI / 2);

        var newOrigin =
            XYZUtil.MovePointByVectorAndDistance(baseLine.GetEndPoint(0), XYZUtil.RotateUnitVector2D(baseLine.Direction, angle), offset);

        return Line.CreateBound(newOrigin, XYZUtil.MovePointByVectorAndDistance(newOrigin, baseLine.Direction, baseLine.Length));
    }

    /// <summary>
    ///     Generates a new line with the same length as base line but positioned with an offset in 3D space to ensure it is
    ///     calculating the new line vertical position
    /// </summary>
    public static Line OffsetLineIn3D(XYZ upDirection, XYZ rightDirection, Line baseLine, double offset)
    {
        // Only the start point moves, along upDirection by offset. The copy keeps the base line's
        // direction and length, so it runs parallel at that distance.
        var newOrigin = XYZUtil.MovePointByVectorAndDistance(baseLine.GetEndPoint(0), upDirection, offset);

        return Line.CreateBound(newOrigin, XYZUtil.MovePointByVectorAndDistance(newOrigin, baseLine.Direction, baseLine.Length));
    }

    /// <summary>
    /// Shifts the dimension line outside the footprint of the dimensioned elements.
    /// </summary>
    public static Line? ShiftLineOutsideElementFaces(
        Line? baseLine,
        IList<DimElement> dimElements)
    {
        // Null or empty input gives the base line back unchanged, so callers can always use the
        // result in place of the original.
        if (baseLine == null || dimElements == null || !dimElements.Any())
        {
            return baseLine;
        }

        // If any element is dimensioned by an explicit edge, face or end-point line, the line is
        // not moved at all.
        if (dimElements.Any(d => d.Edge != null || d.Face != null || d.LineWithEndPointReferences != null))
        {
            return baseLine;
        }

        // Collect the bounding boxes of the dimensioned elements
        var elementBoxes = new List<BoundingBoxXYZ>();
        foreach (var d in dimElements)
        {
            // Grids and levels are skipped, so their extents do not widen the footprint.
            if (d.ModelElement?.Element is Grid || d.ModelElement?.Element is Level)
            {
                continue;
            }

            var bb = d.ModelElement?.Element?.get_BoundingBox(null);
            if (bb != null)
            {
                elementBoxes.Add(bb);
            }
        }

        if (!elementBoxes.Any())
        {
            return baseLine;
        }

        // Combined center of all dimensioned elements
        var combinedCenter = XYZ.Zero;
        foreach (var bb in elementBoxes)
        {
            // Adds the centre of each box; dividing by the count below gives the average of the
            // box centres, not the centre of their union.
            combinedCenter += (bb.Min + bb.Max) * 0.5;
        }

        combinedCenter /= elementBoxes.Count;

        // Compute a normal to baseLine, pointing away from the element center (in 2D, projected onto Z=0 plane)
        var lineDir = baseLine.Direction.Normalize();
        var toMidpoint = baseLine.GetEndPoint(0) - combinedCenter;
        // Removes the along-line part of the centre-to-start vector, leaving the perpendicular
        // that points from the element centre toward the line. Z is dropped so the shift stays in
        // plan.
        var perpComponent = toMidpoint - toMidpoint.DotProduct(lineDir) * lineDir;
        var perp2D = new XYZ(perpComponent.X, perpComponent.Y, 0);

        if (perp2D.GetLength() < 0.001)
        {
            return baseLine;  // Line passes directly through element center — cannot disambiguate
        }

        perp2D = perp2D.Normalize();

        // Project the bounding box onto the perpendicular axis to find the maximum extent
        var maxProjection = 0.0;
        foreach (var bb in elementBoxes)
        {
            // Half the box's width as seen along the perpendicular axis. For a box 4 wide in X and
            // 2 in Y with the perpendicular (0,1,0), this gives 0.5 × 2 = 1.
            var projExtent = Math.Abs(perp2D.X) * (bb.Max.X - bb.Min.X) * 0.5 +
                             Math.Abs(perp2D.Y) * (bb.Max.Y - bb.Min.Y) * 0.5;
            maxProjection = Math.Max(maxProjection, projExtent);
        }

        if (maxProjection < 0.001)
        {
            return baseLine;
        }

        // The line moves outward by the largest single half-extent. In the example above, both
        // ends move by 1 along +Y, whatever the line's current distance from the elements.
        var displacement = perp2D * maxProjection;

        return Line.CreateBound(
            baseLine.GetEndPoint(0) + displacement,
            baseLine.GetEndPoint(1) + displacement);
    }

    /// <summary>
    /// Builds a refinery for an overall face to face dimension, offset away from the dimensioned elements
    /// </summary>
    public static DimensionRefinery? CreateOverallFaceToFaceRefinery(Document doc, DimensionRefinery refinery, double tierOffset)
    {
        // Validation: Check we have enough references (at least 3)
        if (refinery == null ||
            refinery.References == null ||
            refinery.References.Size < 3 ||
            refinery.Line == null ||
            refinery.ElementsBeingDimensioned == null)
        {
            // Null means no overall dimension can be made. The same holds further down when no
            // element has a usable bounding box, no grid lies inside the extent, or the line
            // passes through the element centre.
            return null;
        }

        var dimensionDirection = refinery.Line.Direction.Normalize();

        // Compute the element extent (min, max) projected onto the dimension direction
        var elemMin = double.MaxValue;
        var elemMax = double.MinValue;
        var centerSum = XYZ.Zero;
        var validCount = 0;

        foreach (var d in refinery.ElementsBeingDimensioned)
        {
            if (d.ModelElement == null ||
                d.ModelElement.IsLinkedElement ||
                d.ModelElement.Element is Grid ||
                d.ModelElement.Element is Level)
            {
                continue;
            }

            var bb = d.ModelElement.Element?.get_BoundingBox(null);
            if (bb == null)
            {
                continue;
            }

            var center = (bb.Min + bb.Max) * 0.5;
            var centerProj = center.DotProduct(dimensionDirection);
            // Half the box's size along the dimension direction. With the centre's projection,
            // this gives the box's interval on that axis; elemMin and elemMax grow to cover every
            // box.
            var halfExtent = Math.Abs(dimensionDirection.X) * (bb.Max.X - bb.Min.X) * 0.5 +
                             Math.Abs(dimensionDirection.Y) * (bb.Max.Y - bb.Min.Y) * 0.5 +
                             Math.Abs(dimensionDirection.Z) * (bb.Max.Z - bb.Min.Z) * 0.5;

            elemMin = Math.Min(elemMin, centerProj - halfExtent);
            elemMax = Math.Max(elemMax, centerProj + halfExtent);
            centerSum += center;
            validCount++;
        }

        if (validCount == 0)
        {
            return null;
        }

        // Check if any grid reference falls strictly inside the element extent.
        var hasGridInsideExtent = false;
        foreach (var reference in refinery.References)
        {
            if (doc.GetElement(reference.ElementId) is Grid grid && grid.Curve != null)
            {
                var gridProj = grid.Curve.GetEndPoint(0).DotProduct(dimensionDirection);
                // A grid counts only if its curve start projects at least 0.01 inside both ends of
                // the element interval. A grid at exactly elemMin is treated as outside.
                if (gridProj > elemMin + 0.01 && gridProj < elemMax - 0.01)
                {
                    hasGridInsideExtent = true;
                    break;
                }
            }
        }

        if (!hasGridInsideExtent)
        {
            return null;
        }

        // Perpendicular offset: push line away from element center
        var elemCenter = centerSum / validCount;
        var lineDir = refinery.Line.Direction.Normalize();
        var toMidpoint = refinery.Line.GetEndPoint(0) - elemCenter;
        var perpComponent = toMidpoint - toMidpoint.DotProduct(lineDir) * lineDir;
        var perp2D = new XYZ(perpComponent.X, perpComponent.Y, 0);

        if (perp2D.GetLength() < 0.001)
        {
            return null;  // Line passes through element center in 2D — cannot determine perpendicular direction
        }

        var overallLineDirection = perp2D.Normalize() * Math.Max(Math.Abs(tierOffset), 0.01);

        // Create new refinery on the offset line
        var newRefinery = new DimensionRefinery(
            Line.CreateBound(
                refinery.Line.GetEndPoint(0) + overallLineDirection,
                refinery.Line.GetEndPoint(1) + overallLineDirection),
            refinery.ElementsBeingDimensioned);

        // Copy settings
        if (refinery.Settings != null)
        {
            // Only these three settings carry over. The source refinery's references are not
            // passed on, since the new one is built from the line and elements alone.
            newRefinery.Settings.CategoryId = refinery.Settings.CategoryId;
            newRefinery.Settings.UseStoredFamilyReferences = refinery.Settings.UseStoredFamilyReferences;
            newRefinery.Settings.DimensionReferenceType = refinery.Settings.DimensionReferenceType;
        }

        // Disable grid and level references on the new refinery
        newRefinery.Settings.AddGridLevelReference = false;

        // Grid and level references are switched off on the returned refinery.
        return newRefinery;
    }

    /// <summary>
    /// Unsigned distance from the point to its projection on the plane, so points on either side
    /// give positive values.
    /// </summary>
    public static double DistanceBetweenPlaneAndPoint(Plane plane, XYZ testPoint)
    {
        return plane.ProjectOnto(testPoint).DistanceTo(testPoint);
    }

    /// <summary>
    /// Returns the corner edge whose start point has the smallest Y when the wall runs along world
    /// Y, and otherwise the smallest X. Walls without a location curve give null. cornerEdges must
    /// not be empty, because Min throws on an empty sequence. The exact Equals match works because
    /// the minimum is taken from the same start-point values.
    /// </summary>
    public static Edge? GetLeftOrLowestEdge(List<Edge> cornerEdges, Wall wall)
    {
        Curve? wallOrientation = null;

        if (wall.Location is not LocationCurve wallAxisCurve || (wallOrientation = wallAxisCurve.Curve) == null)
        {
            return null;
        }

        var isYparallel = wallOrientation.Direction().IsParallel(XYZ.BasisY);

        var xOrYMinEdgeValue = isYparallel == true
                                   ? cornerEdges.Select(x => x.AsCurve().GetEndPoint(0).Y).Min()
                                   : cornerEdges.Select(x => x.AsCurve().GetEndPoint(0).X).Min();

        return isYparallel == false
                   ? cornerEdges.FirstOrDefault(x => x.AsCurve().GetEndPoint(0).X.Equals(xOrYMinEdgeValue))
                   : cornerEdges.FirstOrDefault(x => x.AsCurve().GetEndPoint(0).Y.Equals(xOrYMinEdgeValue));
    }

    /// <summary>
    /// Mirror of GetLeftOrLowestEdge using Max. It returns the first edge whose start point has the
    /// largest Y for Y-parallel walls, and otherwise the largest X. The same non-empty and
    /// location-curve rules apply.
    /// </summary>
    public static Edge? GetRightOrHighestEdge(List<Edge> cornerEdges, Wall wall)
    {
        Curve? wallOrientation = null;

        if (wall.Location is not LocationCurve wallAxisCurve || (wallOrientation = wallAxisCurve.Curve) == null)
        {
            return null;
        }

        var isYparallel = wallOrientation.Direction().IsParallel(XYZ.BasisY);

        var xOrYMaxEdgeValue = isYparallel == true
                                   ? cornerEdges.Select(x => x.AsCurve().GetEndPoint(0).Y).Max()
                                   : cornerEdges.Select(x => x.AsCurve().GetEndPoint(0).X).Max();

        return isYparallel == false
                   ? cornerEdges.FirstOrDefault(x => x.AsCurve().GetEndPoint(0).X.Equals(xOrYMaxEdgeValue))
                   : cornerEdges.FirstOrDefault(x => x.AsCurve().GetEndPoint(0).Y.Equals(xOrYMaxEdgeValue));
    }

    /// <summary>
    /// Finds the wall reaching furthest in the positive and in the negative direction along one
    /// axis. Each wall is scored by its higher or lower end point coordinate, and the first wall
    /// with the extreme score wins ties. Example along X: wall A with ends at 0 and 5 and wall B
    /// with ends at 3 and 9 give B (9) as right and A (0) as left.
    /// </summary>
    public static void GetLeftAndRightWallWithinWallsGroup(
        List<WallDataGroup> wallsAndRoomBoundaryLines,
        out (Wall wall, Line? line, double orientationPoint) rightOrHighWall,
        out (Wall wall, Line? line, double orientationPoint) leftOrLowWall)
    {
        // Groups without a line are dropped before anything else. With none left, both outputs are
        // default tuples with a null wall.
        wallsAndRoomBoundaryLines = wallsAndRoomBoundaryLines.Where(x => x.Line != null).ToList();

        if (!wallsAndRoomBoundaryLines.Any())
        {
            rightOrHighWall = default;
            leftOrLowWall = default;

            return;
        }

        // The axis is chosen once from the first remaining group's line and applied to every wall.
        var isYparallel = wallsAndRoomBoundaryLines.FirstOrDefault().Line.Direction.IsParallel(XYZ.BasisY);

        var rightOrHighValues = wallsAndRoomBoundaryLines
                               .Select(
                                   x =>
                                   {
                                       // Each wall's location must be a LocationCurve; any other
                                       // location fails here.
                                       var wo = (x.Wall.Location as LocationCurve)!.Curve;

                                       var orientationValue =
                                           isYparallel
                                               ? wo.GetEndPoint(0).Y > wo.GetEndPoint(1).Y
                                                     ? wo.GetEndPoint(0).Y
                                                     : wo.GetEndPoint(1).Y
                                               : wo.GetEndPoint(0).X > wo.GetEndPoint(1).X
                                                   ? wo.GetEndPoint(0).X
                                                   : wo.GetEndPoint(1).X;

                                       return (x.Wall, x.Line, orientationValue);
                                   })
                               .ToList();

        var leftOrLowValues = wallsAndRoomBoundaryLines
                             .Select(
                                 x =>
                                 {
                                     var wo = (x.Wall.Location as LocationCurve)!.Curve;

                                     var orientationValue =
                                         isYparallel
                                             ? wo.GetEndPoint(0).Y < wo.GetEndPoint(1).Y
                                                   ? wo.GetEndPoint(0).Y
                                                   : wo.GetEndPoint(1).Y
                                             : wo.GetEndPoint(0).X < wo.GetEndPoint(1).X
                                                 ? wo.GetEndPoint(0).X
                                                 : wo.GetEndPoint(1).X;

                                     return (x.Wall, x.Line, orientationValue);
                                 })
                             .ToList();

        // The maximum is taken again inside the predicate, so the comparison always uses the exact
        // value stored in one of the tuples.
        rightOrHighWall = rightOrHighValues
                         .FirstOrDefault(
                             x => x.orientationValue
                                         .Equals(rightOrHighValues.Select(i => i.orientationValue).Max()));

        leftOrLowWall = leftOrLowValues
                       .FirstOrDefault(
                           x => x.orientationValue
                                       .Equals(leftOrLowValues.Select(i => i.orientationValue).Min()));
    }

    /// <summary>
    /// In plan views, keeps only edges that cross the cut plane; other views get the list back
    /// unchanged.
    /// </summary>
    public static List<Edge> VerticalEdgesCuttingTheView(View view, List<Edge> edges)
    {
        if (view is not ViewPlan viewplan)
        {
            return edges;
        }

        // The cut plane height is the view's associated level elevation plus the view range cut
        // offset. The plane is spanned by the view's right and up directions through that point.
        var offset = viewplan.GetViewRange().GetOffset(PlanViewPlane.CutPlane);

        var point = new XYZ(0, 0, view.GenLevel.ProjectElevation + offset);

        var plane = Plane.CreateByThreePoints(
            point,
            XYZUtil.MovePointByVectorAndDistance(point, view.RightDirection, 1),
            XYZUtil.MovePointByVectorAndDistance(point, view.UpDirection, 1));

        var filteredEdges = new List<Edge>();

        foreach (var edge in edges)
        {
            // Each edge is passed as a Line, so non-linear edges reach the intersection test as
            // null.
            if (LineUtil.DoPlaneAndLineIntersect(plane, edge.AsCurve() as Line))
            {
                filteredEdges.Add(edge);
            }
        }

        return filteredEdges;
    }

    /// <summary>
    /// Same cut-plane test as VerticalEdgesCuttingTheView, applied per face: a face is kept when
    /// any edge of any of its loops crosses the plane.
    /// </summary>
    public static List<Face> VerticalFacesCuttingTheView(View view, List<Face> faces)
    {
        if (view is not ViewPlan viewplan)
        {
            return faces;
        }

        var offset = viewplan.GetViewRange().GetOffset(PlanViewPlane.CutPlane);
        var point = new XYZ(0, 0, view.GenLevel.ProjectElevation + offset);

        var plane = Plane.CreateByThreePoints(
            point,
            XYZUtil.MovePointByVectorAndDistance(point, view.RightDirection, 1),
            XYZUtil.MovePointByVectorAndDistance(point, view.UpDirection, 1));

        var filteredFaces = new List<Face>();

        foreach (var face in faces)
        {
            var keepFace = false;

            // The inner break alone would only end the current loop; this second check stops
            // scanning the remaining loops once a crossing is found.
            foreach (EdgeArray edgeArray in face.EdgeLoops)
            {
                foreach (Edge edge in edgeArray)
                {
                    if (LineUtil.DoPlaneAndLineIntersect(plane, edge.AsCurve() as Line))
                    {
                        keepFace = true;
                        break;
                    }
                }

                if (keepFace)
                {
                    break;
                }
            }

            if (keepFace)
            {
                filteredFaces.Add(face);
            }
        }

        return filteredFaces;
    }

    /// <summary>
    /// Keeps faces whose centre, projected onto the wall curve, lies more than half the wall width
    /// plus 0.1 from both curve ends.
    /// </summary>
    public static List<Face> FilterOutWallEndFaces(Wall wall, List<Face> faces, Curve wallCurve)
    {
        var facesNotInWallEnd = new List<Face>();

        var startPoint = wallCurve.GetEndPoint(0);
        var endPoint = wallCurve.GetEndPoint(1);
        // Example: a 0.5 wide wall gives a threshold of 0.35. An end face projects onto an end
        // point at distance near 0 and is dropped, while a side face centred mid-wall is kept.
        var minthreshold = (wall.Width / 2) + 0.1;

        foreach (var face in faces)
        {
            var faceCenter = FaceUtil.GetFaceCenter(face);
            var facePoint = face.Evaluate(faceCenter);
            // The face centre parameter comes from FaceUtil and is evaluated to a model point,
            // then projected onto the wall curve.
            var projectedPoint = wallCurve.Project(facePoint).XYZPoint;

            var distanceToStart = projectedPoint.DistanceTo(startPoint);
            var distanceToEnd = projectedPoint.DistanceTo(endPoint);

            // Filter out faces at either end of the wall
            if (distanceToStart > minthreshold && distanceToEnd > minthreshold)
            {
                facesNotInWallEnd.Add(face);
            }
        }

        return facesNotInWallEnd;
    }

    /// <summary>
    /// Sorts the solid faces of a wall into two lists by normal. Anything that is not a wall with a
    /// location curve gives (null, null).
    /// </summary>
    public static (List<Face>? outer, List<Face>? inner) GetOverallCurtainWallFaces(Element element)
    {
        if (element is not Wall wall || wall.Location is not LocationCurve { Curve: { } oc })
        {
            return default;
        }

        // References are computed so the collected faces can be used as dimension references. Only
        // Solid objects at the top level of this geometry are read.
        var es = element.get_Geometry(new Options { ComputeReferences = true, IncludeNonVisibleObjects = true });

        var outsideFaces = new List<Face>();
        var insideFaces = new List<Face>();

        foreach (GeometryObject geo in es)
        {
            if (geo is Solid so)
            {
                foreach (Face face in so.Faces)
                {
                    var normal = face.FaceNormal();

                    // Faces with normals along Z go to the inner list, and faces whose normals run
                    // along the wall curve go to the outer list. Faces with any other normal, such
                    // as the long sides, are left out of both.
                    if (normal.IsParallel(XYZ.BasisZ))
                    {
                        insideFaces.Add(face);
                    }
                    else if (normal.IsParallel(oc.Direction()))
                    {
                        outsideFaces.Add(face);
                    }
                }
            }
        }

        return (outsideFaces, insideFaces);
    }

    #region References

    /// <summary>
    /// Returns the grids visible in the view as DimElements, each built from its first
    /// view-specific curve reversed. When custom datum grids are on, only the grids named in
    /// datumGridStringLabelsSelected are kept.
    /// </summary>
    public static List<DimElement> CollectGridElementsInTheView(
        View view,
        int categoryId,
        AnnotationCollision.AnnotationCollision annotationCollision,
        bool useCustomDatumGrids,
        List<string> datumGridStringLabelsSelected)
    {
        var gridsInView = new List<DimElement>();
        var andKindOfElement = string.Empty;

        // The category only picks a wording for the log messages. Other categories leave it empty.
        switch (categoryId)
        {
            case (int)BuiltInCategory.OST_FabricationPipework:
                andKindOfElement = "MEP Pipework";
                break;
            case (int)BuiltInCategory.OST_FabricationHangers:
                andKindOfElement = "MEP Hangers";
                break;
            case (int)BuiltInCategory.OST_PipeCurves:
                andKindOfElement = "Pipe";
                break;
            case (int)BuiltInCategory.OST_DuctCurves:
                andKindOfElement = "Ducts";
                break;
            case (int)BuiltInCategory.OST_Walls:
                andKindOfElement = "Walls";
                break;
        }

        // Elements hidden earlier by the collision pass are unhidden in their own transaction
        // before grids are collected, then hidden again in a second transaction.
        if (annotationCollision is { CollisionOverrideGraphics.ElementsHiddenFromView: not null } &&
            annotationCollision.CollisionOverrideGraphics.ElementsHiddenFromView.Any())
        {
            // The using declaration disposes the transaction when the method returns. The same
            // object is started and committed twice below.
            using var ot = TransactionUtilities.SetFailureHandling(new Transaction(view.Document));

            try
            {
                ot.Start("UnHide elements");
                view.UnhideElements(annotationCollision.CollisionOverrideGraphics.ElementsHiddenFromView);
                ot.Commit();

                gridsInView = ElementCollector
                             .CollectGridsInView(view)
                             .Select(
                                 grid =>
                                 {
                                     var curve = grid.GetCurvesInView(DatumExtentType.ViewSpecific, view).FirstOrDefault();
                                     if (curve == null)
                                     {
                                         return null;
                                     }

                                     // Grids with no curve in this view were mapped to null and
                                     // are removed by the Where.
                                     return new DimElement(new ModelElement(grid), curve.CreateReversed());
                                 })
                             .Where(crv => crv != null)
                             .ToList();

                ot.Start("Hide");
                view.HideElements(annotationCollision.CollisionOverrideGraphics.ElementsHiddenFromView);
                ot.Commit();
            }
            catch (Exception)
            {
                // Any exception is swallowed after rolling back the open transaction. If it
                // happens before the grids are collected, the list stays empty and the warning
                // below is logged.
                if (ot.HasStarted())
                {
                    ot.RollBack();
                }
            }
        }
        else
        {
            gridsInView = ElementCollector
                         .CollectGridsInView(view)
                         .Select(
                             grid =>
                             {
                                 var curve = grid.GetCurvesInView(DatumExtentType.ViewSpecific, view).FirstOrDefault();

                                 if (curve == null)
                                 {
                                     return null;
                                 }

                                 return new DimElement(new ModelElement(grid), curve.CreateReversed());
                             })
                         .Where(crv => crv != null)
                         .ToList();
        }

        // With no grids, a warning is logged and the empty list is returned.
        if (!gridsInView.Any())
        {
            var taskLog = new TaskLog
            {
                ElementId = $"{view.Id} - {categoryId}",
                ElementName = $"{view.Title} - {andKindOfElement}",
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = $"There are no grid elements in this view. To create a dimension, at least two elements are required—one {andKindOfElement} and one grid."
            };

            CYROREXLogger.Log(taskLog);

            return gridsInView;
        }

        var result = new List<DimElement>();

        // Labels are uppercased here but the selected labels are compared as given, so a selection
        // matches only in upper case. For example, grid "a1" is stored as "A1" and matches "A1"
        // but not "a1".
        if (useCustomDatumGrids)
        {
            var gridsWithStringLabel = new List<(string key, DimElement elem)>();
            var stringLabels = new List<string>();
            foreach (var gridInView in gridsInView)
            {
                if (gridInView.ModelElement != null && gridInView.ModelElement.Element is Grid)
                {
                    // The label comes from the grid's DATUM_TEXT parameter.
                    var stringLabel = gridInView.ModelElement.Element.get_Parameter(BuiltInParameter.DATUM_TEXT).AsString();
                    gridsWithStringLabel.Add((stringLabel.ToUpper(), gridInView));
                    stringLabels.Add(stringLabel.ToUpper());
                }
            }

            if (!gridsWithStringLabel.Any())
            {
                var taskLog = new TaskLog
                {
                    ElementId = $"{view.Id} - {categoryId}",
                    ElementName = $"{view.Title} - {andKindOfElement}",
                    ElementAction = ElementAction.ElementsBeingDimensioned,
                    Status = Status.Warning,
                    Notes = $"There are no grids in the view that match the custom datum grids added."
                };

                CYROREXLogger.Log(taskLog);

                return gridsInView;
            }

            foreach (var datumGrid in datumGridStringLabelsSelected)
            {
                if (string.IsNullOrEmpty(datumGrid) || string.IsNullOrWhiteSpace(datumGrid))
                {
                    var taskLog = new TaskLog
                    {
                        ElementId = $"{view.Id} - {categoryId}",
                        ElementName = $"{view.Title} - {andKindOfElement}",
                        ElementAction = ElementAction.ElementsBeingDimensioned,
                        Status = Status.Warning,
                        Notes = $"One or more datum grids added are null or empty."
                    };

                    CYROREXLogger.Log(taskLog);
                    continue;
                }

                // Selections that are blank or not among the view's labels are logged and skipped.
                // If every selection is skipped, the result is empty.
                if (!stringLabels.Contains(datumGrid))
                {
                    var taskLog = new TaskLog
                    {
                        ElementId = $"{view.Id} - {categoryId}",
                        ElementName = $"{view.Title} - {andKindOfElement}",
                        ElementAction = ElementAction.ElementsBeingDimensioned,
                        Status = Status.Warning,
                        Notes = $"One or more datum grids added are not visible in the selected view."
                    };

                    CYROREXLogger.Log(taskLog);
                    continue;
                }

                // The first grid with the label wins among duplicates, and a label selected twice
                // adds the same grid twice.
                var (key, elem) = gridsWithStringLabel.FirstOrDefault(x => x.key == datumGrid);

                if (key != null || elem != null)
                {
                    result.Add(elem);
                }
            }
        }
        else
        {
            result = gridsInView;
        }

        return result;
    }

    #endregion
}
