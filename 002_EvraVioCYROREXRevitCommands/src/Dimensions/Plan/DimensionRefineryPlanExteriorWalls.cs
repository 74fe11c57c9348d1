/*
 * Builds DimensionRefinery objects, each a dimension line plus the references it measures, for the
 * exterior walls of a plan view. Each public entry point asks
 * WallUtil.FindExteriorBuildingWallsInView for groups of exterior walls and keeps only the
 * selected walls whose curves are not cyclic. It then produces one of four kinds of dimension:
 * overall building length and width, overall length of each straight wall run, those runs plus
 * hosted family instances, or rough openings. Within a group, walls are split by direction and by
 * DimensionRefineryFilters into runs. A run of one wall goes through the single-wall helper and a
 * longer run through the multiple-walls helper, and the rough-opening helpers reuse both to get
 * the two end references before adding wall faces.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Plan
{
    /// <summary>
    /// Every member is static, so the class is used as a set of factory methods and no instance
    /// state is involved.
    /// </summary>
    public class DimensionRefineryPlanExteriorWalls : DimensionRefinery
    {
        /// <summary>
        /// Makes two refineries per exterior wall group: one measuring between the walls at the Y
        /// extremes, and one measuring between the walls at the X extremes. A group contributes
        /// only when every step yields exactly two items. If no group contributes, an exception is
        /// thrown instead of returning an empty list.
        /// </summary>
        public static List<DimensionRefinery> CreateOverallBuildingWallDimensionRefineries(View view, IList<ModelElement> elements, double offset)
        {
            List<DimensionRefinery> dimensionRefineries = new List<DimensionRefinery>();
            // A null result means the exterior walls could not be traced at all, which is reported
            // as an exception rather than an empty result.
            List<List<WallDataGroup>> exteriorBuildingWalls = WallUtil.FindExteriorBuildingWallsInView(view);
            if (exteriorBuildingWalls == null)
                throw new CYROREXException("Unable to find exterior building wall around the building(s).");
            // The selection is matched by UniqueId, so a wall counts as selected only if its
            // UniqueId appears among the passed elements.
            List<string> walls = elements.Select(x => x.Element.UniqueId).ToList();
            foreach (List<WallDataGroup> wallGroup in exteriorBuildingWalls)
            {
                // Groups of a single wall are skipped, since an overall building dimension needs
                // walls on opposite sides.
                if (wallGroup.Count > 1)
                {
                    // The whole group must be selected: one unselected wall is enough to skip that
                    // group entirely.
                    bool areAllWallsPartTOfSelected = true;
                    foreach (WallDataGroup x in wallGroup)
                    {
                        if (!walls.Contains(x.Wall.UniqueId))
                            areAllWallsPartTOfSelected = false;
                    }
                    if (areAllWallsPartTOfSelected)
                    {
                        // Cyclic location curves are left out, because the extreme search below
                        // reads the two endpoints of each curve.
                        List<(Wall, Curve)> wallAndCurveIgnoringCyclic = [];
                        foreach (WallDataGroup wall in wallGroup)
                        {
                            LocationCurve locationCurve = wall.Wall.Location as LocationCurve;
                            // The cast to LocationCurve is not null-checked, so every wall in a
                            // selected group is expected to have a curve location.
                            if (!locationCurve.Curve.IsCyclic)
                            {
                                wallAndCurveIgnoringCyclic.Add((wall.Wall, locationCurve.Curve));
                            }
                        }

                        // If every wall in the group was cyclic there is nothing to measure, and
                        // the group is skipped without error.
                        if (wallAndCurveIgnoringCyclic.Any())
                        {
                            List<WallDimElement> lengthDimensionElements = GetOverallBuildingLengthDimensionElements(view, wallAndCurveIgnoringCyclic);
                            // Exactly two references (Y maximum and Y minimum) are required before
                            // the width search is attempted.
                            if (lengthDimensionElements != null && lengthDimensionElements.Count == 2)
                            {
                                List<WallDimElement> widthDimensionElements = GetOverallBuildingWidthDimensionElements(view, wallAndCurveIgnoringCyclic);
                                // The width step likewise needs exactly two references (X maximum
                                // and X minimum).
                                if (widthDimensionElements != null && widthDimensionElements.Count() == 2)
                                {
                                    // The Y-extreme list goes in as the first list and the
                                    // X-extreme list as the second, which fixes which line each
                                    // set is placed on.
                                    List<DimensionRefinery> newDimensionRefineryList = CreateOverallBuildingDimensionRefineries(view, lengthDimensionElements, widthDimensionElements, offset);
                                    // Both refineries must be created for the group to contribute;
                                    // a partial result is dropped.
                                    if (newDimensionRefineryList != null && newDimensionRefineryList.Count == 2)
                                    {
                                        dimensionRefineries.AddRange(newDimensionRefineryList);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // An empty result usually means no group passed the checks, for example when some of
            // its walls were not among the selected elements.
            if (!dimensionRefineries.Any())
                throw new CYROREXException("The entire building needs to be within the boundaries of the view.");
            // The list holds two refineries per contributing group, in the order built by
            // CreateOverallBuildingDimensionRefineries.
            return dimensionRefineries;
        }

        /// <summary>
        /// Finds the two walls with the highest and lowest endpoint Y and turns each into a
        /// reference. The list is returned as [Y max, Y min], and null is returned when no entry is
        /// found.
        /// </summary>
        private static List<WallDimElement> GetOverallBuildingLengthDimensionElements(
            View view,
            List<(Wall Wall, Curve Curve)> buildingExteriorWalls)
        {
            var extremes = new List<(Wall Wall, Curve Curve, double Y)>();

            // Each wall contributes two entries, one per endpoint, with Y rounded to one decimal.
            // For example, endpoints at Y 10.04 and Y 9.96 both become 10.0, so near-equal walls
            // compare as equal.
            var leftmost = buildingExteriorWalls
                .Select(t => (t.Wall, t.Curve, Y: Math.Round(t.Curve.GetEndPoint(0).Y,1)))
                .ToList();
            extremes.AddRange(leftmost);

            var rightmost = buildingExteriorWalls
                .Select(t => (t.Wall, t.Curve, Y: Math.Round(t.Curve.GetEndPoint(1).Y, 1)))
                .ToList();
            extremes.AddRange(rightmost);

            // Groups by whether the wall runs along the view's right direction. Both groups are
            // added back below, so no entry is lost, but entries of parallel walls come first.
            var grouped = extremes.GroupBy(x => x.Curve.Direction().IsParallel(view.RightDirection)).ToList();
            var horizontalWalls = new List<(Wall Wall, Curve Curve, double Y)>();
            // FirstOrDefault on the grouping yields null when no wall falls in that group, so each
            // group is added only if it exists.
            if (grouped.FirstOrDefault(x => x.Key.Equals(true)) != null)
            {
                horizontalWalls.AddRange(grouped.FirstOrDefault(x => x.Key.Equals(true)));
            }

            if (grouped.FirstOrDefault(x => x.Key.Equals(false)) != null)
            {
                horizontalWalls.AddRange(grouped.FirstOrDefault(x => x.Key.Equals(false)));
            }

            // Max and Min operate on the rounded values; the caller passes a non-empty wall list,
            // so there are always two entries per wall here.
            double yMaxValue = horizontalWalls.Select(x => x.Y).Max();
            double yMinValue = horizontalWalls.Select(x => x.Y).Min();

            // The first entry with the extreme value wins. Because parallel walls were added
            // first, a wall along the right direction is chosen over a slanted or perpendicular
            // wall at the same rounded Y.
            var yMaxEntry = horizontalWalls.FirstOrDefault(x => x.Y.Equals(yMaxValue));
            var yMinEntry = horizontalWalls.FirstOrDefault(x => x.Y.Equals(yMinValue));

            (Wall yMaxWall, Curve yMaxCurve, double yMaxY) = yMaxEntry;
            (Wall yMinWall, Curve yMinCurve, double yMinY) = yMinEntry;
            // A tuple with a null wall, a null curve and zero is what FirstOrDefault returns for
            // no match on a value tuple, so it is treated as "not found".
            if (yMaxWall == null && yMaxCurve == null && yMaxY.Equals(0) ||
                (yMinWall == null && yMinCurve == null && yMinY.Equals(0)))
                return null;


            List<WallDimElement> dimElements = new List<WallDimElement>();
            // A wall running along the right direction can be referenced as a whole wall. Any
            // other wall gets an edge from FindWallEdge, with the last argument true for the
            // Y-maximum wall.
            if (yMaxCurve.Direction().IsParallel(view.RightDirection))
            {
                dimElements.Add(new WallDimElement(yMaxWall));
            }
            else
            {
                dimElements.Add(new WallDimElement(yMaxWall) { UseEdgeReference = true, Edge = DimensionRefineryPlanUtilities.FindWallEdge(yMaxWall, true, true) });
            }

            if (yMinCurve.Direction().IsParallel(view.RightDirection))
            {
                dimElements.Add(new WallDimElement(yMinWall));
            }
            else
            {
                // Same as the Y-maximum case, but the last argument is false for the Y-minimum
                // wall.
                dimElements.Add(new WallDimElement(yMinWall) { UseEdgeReference = true, Edge = DimensionRefineryPlanUtilities.FindWallEdge(yMinWall, true, false) });
            }

            // Order matters: index 1 (the Y minimum) is read by
            // CreateOverallBuildingDimensionRefineries.
            return dimElements;
        }

        /// <summary>
        /// Mirror of the length search on the X axis. It picks walls with the highest and lowest
        /// rounded endpoint X, prefers walls parallel to the view's up direction on ties, and
        /// returns [X max, X min] or null.
        /// </summary>
        private static List<WallDimElement> GetOverallBuildingWidthDimensionElements(View view, List<(Wall Wall, Curve Curve)> buildingExteriorWalls)
        {
            var extremes = new List<(Wall Wall, Curve Curve, double X)>();

            var leftmost = buildingExteriorWalls
                .Select(t => (t.Wall, t.Curve, X: Math.Round(t.Curve.GetEndPoint(0).X, 1)))
                .ToList();
            extremes.AddRange(leftmost);

            var rightmost = buildingExteriorWalls
                .Select(t => (t.Wall, t.Curve, X: Math.Round(t.Curve.GetEndPoint(1).X, 1)))
                .ToList();
            extremes.AddRange(rightmost);

            // Grouping against the up direction puts walls that run vertically in the view first,
            // so they win ties in the FirstOrDefault lookups below.
            var grouped = extremes.GroupBy(x => x.Curve.Direction().IsParallel(view.UpDirection)).ToList();
            var verticalWalls = new List<(Wall Wall, Curve Curve, double X)>();

            if (grouped.FirstOrDefault(x => x.Key.Equals(true)) != null)
            {
                verticalWalls.AddRange(grouped.FirstOrDefault(x => x.Key.Equals(true)).ToList());
            }

            if (grouped.FirstOrDefault(x => x.Key.Equals(false)) != null)
            {
                verticalWalls.AddRange(grouped.FirstOrDefault(x => x.Key.Equals(false)).ToList());
            }

            double xMaxValue = verticalWalls.Select(x => x.X).Max();
            double xMinValue = verticalWalls.Select(x => x.X).Min();

            // With equal rounded X values, the first matching entry is taken, which is a vertical
            // wall if one exists at that value.
            var xMaxEntry = verticalWalls.FirstOrDefault(x => x.X.Equals(xMaxValue));
            var xMinEntry = verticalWalls.FirstOrDefault(x => x.X.Equals(xMinValue));

            (Wall xMaxWall, Curve xMaxCurve, double xMaxX) = xMaxEntry;
            (Wall xMinWall, Curve xMinCurve, double xMinX) = xMinEntry;
            // A default tuple (null, null, 0) means no match; null is returned and the caller
            // skips the group.
            if (xMaxWall == null && xMaxCurve == null && xMaxX.Equals(0) ||
                (xMinWall == null && xMinCurve == null && xMinX.Equals(0)))
                return null;

            List<WallDimElement> dimElements = new List<WallDimElement>();
            // A vertical wall is referenced whole; otherwise FindWallEdge supplies an edge, with
            // the second argument false here for the X axis.
            if (xMaxCurve.Direction().IsParallel(view.UpDirection))
            {
                dimElements.Add(new WallDimElement(xMaxWall));
            }
            else
            {
                dimElements.Add(new WallDimElement(xMaxWall) { UseEdgeReference = true, Edge = DimensionRefineryPlanUtilities.FindWallEdge(xMaxWall, false, true) });
            }

            if (xMinCurve.Direction().IsParallel(view.UpDirection))
            {
                dimElements.Add(new WallDimElement(xMinWall));
            }
            else
            {
                dimElements.Add(new WallDimElement(xMinWall) { UseEdgeReference = true, Edge = DimensionRefineryPlanUtilities.FindWallEdge(xMinWall, false, false) });
            }

            // Index 1 of this list (the X minimum) is used to place the horizontal dimension line.
            return dimElements;
        }

        /// <summary>
        /// Builds the two refineries from the references. The first parameter receives the
        /// Y-extreme references from the caller, and the second receives the X-extreme references.
        /// </summary>
        private static List<DimensionRefinery> CreateOverallBuildingDimensionRefineries(
            View view,
            List<WallDimElement> verticalWallDimElements,
            List<WallDimElement> horizontalWallDimElements,
            double offset)
        {
            List<DimensionRefinery> dimensionRefineries = new List<DimensionRefinery>();

            // Index 1 of each list is its minimum entry, so both dimension lines are placed off
            // the lowest or leftmost wall.
            WallDimElement horizontalLowestWallDimElement = horizontalWallDimElements[1];
            WallDimElement verticalWallDimElement = verticalWallDimElements[1];

            XYZ horizontalDimensionLineStartPoint = null;
            Curve horizontalCurve = null;
            // Pattern matching stops at the first failure, leaving the start point null when the
            // element is not a wall with a curve location.
            if (horizontalLowestWallDimElement.ModelElement.Element is Wall horizontalWall && horizontalWall.Location is LocationCurve locationCurve && (horizontalCurve = locationCurve.Curve) != null)
            {
                // Takes the endpoint with the smaller X of the X-minimum wall. For example, for
                // ends at (3,0) and (3,40) with equal X, the ternary falls to endpoint 1.
                horizontalDimensionLineStartPoint = horizontalCurve.GetEndPoint(0).X < horizontalCurve.GetEndPoint(1).X ? horizontalCurve.GetEndPoint(0) : horizontalCurve.GetEndPoint(1);
            }
            XYZ verticalDimensionLineStartPoint = null;
            Curve verticalCurve = null;
            if (verticalWallDimElement.ModelElement.Element is Wall verticalWall && verticalWall.Location is LocationCurve leftLocationCurve && (verticalCurve = leftLocationCurve.Curve) != null)
            {
                // Takes the endpoint with the smaller Y of the Y-minimum wall, so the second line
                // starts at its lower end.
                verticalDimensionLineStartPoint = verticalCurve.GetEndPoint(0).Y < verticalCurve.GetEndPoint(1).Y ? verticalCurve.GetEndPoint(0) : verticalCurve.GetEndPoint(1);
            }

            // Shifts the start point against the view's right direction by offset. For example, a
            // start at (3,0) with offset 4 and a right direction of +X becomes (-1,0), and the end
            // point is one unit up at (-1,1).
            var horizontalInitialDimensionLineStartPoint = XYZUtil.MovePointByVectorAndDistance(horizontalDimensionLineStartPoint, view.RightDirection.Negate(), offset);
            var horizontalInitialDimensionLineEndPoint = XYZUtil.MovePointByVectorAndDistance(horizontalInitialDimensionLineStartPoint, view.UpDirection, 1);
            var horizontalDimensionLine = Line.CreateBound(horizontalInitialDimensionLineStartPoint, horizontalInitialDimensionLineEndPoint);

            // This line runs along the up direction to the left of the building and carries the
            // Y-extreme references, so it measures the building's extent in Y.
            dimensionRefineries.Add(new DimensionRefinery(horizontalDimensionLine, ConvertWallDimElementsToDimElements(verticalWallDimElements.ToList())));

            // The second line starts offset below the Y-minimum wall's lower endpoint and runs one
            // unit along the right direction.
            var verticalInitialDimensionLineStartPoint = XYZUtil.MovePointByVectorAndDistance(verticalDimensionLineStartPoint, view.UpDirection.Negate(), offset);
            var verticalintialDimensionLineEndPoint = XYZUtil.MovePointByVectorAndDistance(verticalInitialDimensionLineStartPoint, view.RightDirection, 1);
            var verticalDimRefineryLine = Line.CreateBound(verticalInitialDimensionLineStartPoint, verticalintialDimensionLineEndPoint);

            // This line runs horizontally below the building and carries the X-extreme references,
            // so it measures the building's extent in X.
            dimensionRefineries.Add(new DimensionRefinery(verticalDimRefineryLine, ConvertWallDimElementsToDimElements(horizontalWallDimElements.ToList())));

            // The result always has two entries, Y extent first and X extent second, which is the
            // count the caller checks.
            return dimensionRefineries;
        }

        /// <summary>
        /// Makes one overall-length refinery for each straight run of selected exterior walls.
        /// Single walls are handled separately from runs of several aligned walls. Throws when no
        /// selected exterior wall survives the filters.
        /// </summary>
        public static List<DimensionRefinery> CreateOverallExteriorWallDimensionRefineries(View view, IList<ModelElement> elements, double offset)
        {
            List<DimensionRefinery> dimensionRefineries = new List<DimensionRefinery>();

            List<List<WallDataGroup>> exteriorBuildingWalls = WallUtil.FindExteriorBuildingWallsInView(view);
            if (exteriorBuildingWalls == null)
                throw new CYROREXException("Unable to find exterior building wall around the building(s).");
            List<string> walls = elements.Select(x => x.Element.UniqueId).ToList();
            // Collects, per exterior group, the selected walls that have an exterior line and a
            // non-cyclic curve; groups with no such wall are dropped.
            List<List<WallDataGroup>> filteredWallGroup_PartOfExteriorButDoesntHaveRoughOpeningForExteriorDimension = [];
            foreach (List<WallDataGroup> wallGroup in exteriorBuildingWalls)
            {
                List<WallDataGroup> filteredWallsInGroup = [];
                foreach (WallDataGroup wall in wallGroup)
                {
                    if (walls.Contains(wall.Wall.UniqueId) && wall.Line != null)
                    {
                        // The null-conditional makes a wall without a LocationCurve pass this
                        // test, since null is not equal to true; only a curve that is cyclic is
                        // excluded.
                        if ((wall.Wall.Location as LocationCurve)?.Curve.IsCyclic != true)
                        {
                            // A new WallDataGroup is built from just the wall and its exterior
                            // line, so only those two values are kept for later use.
                            filteredWallsInGroup.Add(new WallDataGroup(wall.Wall, wall.Line));
                        }
                    }
                }
                if (filteredWallsInGroup.Any())
                {
                    filteredWallGroup_PartOfExteriorButDoesntHaveRoughOpeningForExteriorDimension.Add(filteredWallsInGroup);
                }
            }
            // Reached when none of the selected walls lies on a traced exterior line.
            if (!filteredWallGroup_PartOfExteriorButDoesntHaveRoughOpeningForExteriorDimension.Any())
                throw new CYROREXException("No exterior building walls are present in your view or CYROREX was unable to find exterior building wall around the building. You may have a fence/walls around your building.");

            foreach (var exteriorWallsInView in filteredWallGroup_PartOfExteriorButDoesntHaveRoughOpeningForExteriorDimension)
            {
                // Splits the group's walls into lists by direction relative to the view, so each
                // list can share one dimension line.
                List<List<ModelElement>> groupedLists = DimensionRefineryGrouping.GroupLocationCurveElementsByDirection(view, exteriorWallsInView.Select(x => new ModelElement(x.Wall)).ToList()).ToList();
                foreach (List<ModelElement> modelElements in groupedLists)
                {
                    var dimElements = modelElements.Select(x =>
                    {
                        var cs = x.Element.Location as LocationCurve;
                        return new DimElement(x, cs.Curve);
                    }).ToList();
                    // Further splits each direction list into runs. Split or nearby walls end up
                    // together, so that a list longer than one is dimensioned as one continuous
                    // run.
                    DimensionRefineryFilters.FilterOutSplitOrNearbyElements(dimElements, out List<List<DimElement>> filteredElements, 1);
                    foreach (List<DimElement> listOfElements in filteredElements)
                    {
                        if (listOfElements.Any())
                        {
                            // A single wall uses its own corner edges or joined walls as ends; a
                            // longer run uses the outermost walls of the run.
                            if (listOfElements.Count == 1)
                            {
                                var wall = listOfElements.FirstOrDefault().ModelElement.Element as Wall;
                                var wallDataGroup = exteriorWallsInView.FirstOrDefault(x => x.Wall.Id.Equals(wall.Id));
                                Curve overallWallCurve = null;
                                // The wall must still be in this group and have a curve location;
                                // the curve is kept for the length comparison below.
                                if (wallDataGroup != null && wall.Location is LocationCurve  && (overallWallCurve = (wall.Location as LocationCurve).Curve) != null)
                                {
                                    // A null result means no end reference could be found, and
                                    // nothing is added for this wall.
                                    DimensionRefinery dimRefinery = CreateOverallExteriorWallDimensionRefineriesForSingleWall(exteriorWallsInView, wallDataGroup, offset);
                                    if (dimRefinery != null)
                                    {
                                        var overallWallsDimensionLine = wallDataGroup.Line;
                                        // When the exterior line is more than 2 shorter than the
                                        // location curve, the dimension line is rebuilt from the
                                        // location curve. For example, an exterior line of 8
                                        // against a curve of 12 gives 8 < 10, so it is replaced;
                                        // 11 against 12 is kept.
                                        if (wallDataGroup.Line.Length < overallWallCurve.Length - 2)
                                        {
                                            var line = overallWallCurve as Line ?? wallDataGroup.Line;
                                            // The location line is reversed before the half-width
                                            // offset when it points along negative X (or Y) while
                                            // the exterior line points along non-negative X (or
                                            // Y). For example, directions (-1,0,0) and (1,0,0)
                                            // give -1 < 0 and 1 >= 0, so it is reversed.
                                            overallWallsDimensionLine = (line.Direction.IsParallel(XYZ.BasisX) && Math.Round(line.Direction.X, 1) < 0 && Math.Round(wallDataGroup.Line.Direction.X, 1) >= 0) ||
                                                 (line.Direction.IsParallel(XYZ.BasisY) && Math.Round(line.Direction.Y, 1) < 0 && Math.Round(wallDataGroup.Line.Direction.Y, 1) >= 0) ?
                                                DimensionRefineryHelper.OffsetLineIn2D(line.CreateReversed() as Line, wall.Width / 2, true) : DimensionRefineryHelper.OffsetLineIn2D(line, wall.Width / 2, true);
                                        }

                                        // The base line is then moved out by the caller's offset
                                        // to give the final dimension line position.
                                        Line dimensionLineForTheOverallWalls =
                                            DimensionRefineryHelper.OffsetLineIn2D(overallWallsDimensionLine, offset, true);

                                        // The refinery keeps its references but takes the line
                                        // computed here.
                                        dimRefinery.Line = dimensionLineForTheOverallWalls;

                                        dimensionRefineries.Add(dimRefinery);
                                    }
                                }
                            }
                            else
                            {
                                // Maps each element of the run back to its WallDataGroup. A wall
                                // not found in the group yields null, which the multiple-walls
                                // helper filters out.
                                List<WallDataGroup> wallsForFinalDimension = listOfElements.Select(d =>
                                {
                                    var wall = d.ModelElement.Element as Wall;
                                    return exteriorWallsInView.FirstOrDefault(x => x.Wall.Id.Equals(wall.Id));
                                }).ToList();

                                // Null means the run did not yield two end references; such a run
                                // is skipped.
                                DimensionRefinery dimRefinery = CreateOverallExteriorWallDimensionRefineriesForMultipleWalls(exteriorWallsInView, wallsForFinalDimension, offset);
                                if (dimRefinery != null)
                                {
                                    dimensionRefineries.Add(dimRefinery);
                                }
                            }
                        }
                    }
                }
            }

            // The list may be empty here without an exception, unlike the building-overall path.
            return dimensionRefineries;
        }

        /// <summary>
        /// Same as CreateOverallExteriorWallDimensionRefineries, and in addition adds the family
        /// instances hosted by the dimensioned walls and visible in the view as extra references on
        /// each refinery.
        /// </summary>
        public static List<DimensionRefinery> CreateOverallExteriorWallAndCenterOpeningDimensionRefineries(View view, IList<ModelElement> elements, double offset)
        {
            List<DimensionRefinery> dimensionRefineries = new List<DimensionRefinery>();

            List<List<WallDataGroup>> exteriorBuildingWalls = WallUtil.FindExteriorBuildingWallsInView(view);
            if (exteriorBuildingWalls == null)
                throw new CYROREXException("Unable to find exterior building wall around the building(s).");
            List<string> walls = elements.Select(x => x.Element.UniqueId).ToList();
            // The selected walls are filtered per group by the same rules as the overall-wall
            // path: an exterior line present and a non-cyclic curve.
            List<List<WallDataGroup>> filteredWallGroup_PartOfExteriorButDoesntHaveRoughOpeningForExteriorDimension = new List<List<WallDataGroup>>();
            foreach (List<WallDataGroup> wallGroup in exteriorBuildingWalls)
            {
                List<WallDataGroup> filteredWallsInGroup = new List<WallDataGroup>();
                foreach (WallDataGroup wall in wallGroup)
                {
                    if (walls.Contains(wall.Wall.UniqueId) && wall.Line != null)
                    {
                        if ((wall.Wall.Location as LocationCurve)?.Curve.IsCyclic != true)
                        {
                            filteredWallsInGroup.Add(new WallDataGroup(wall.Wall, wall.Line));
                        }
                    }
                }
                if (filteredWallsInGroup.Any())
                {
                    filteredWallGroup_PartOfExteriorButDoesntHaveRoughOpeningForExteriorDimension.Add(filteredWallsInGroup);
                }
            }
            // If every group filtered to nothing, the same exception as the overall-wall path is
            // thrown.
            if (!filteredWallGroup_PartOfExteriorButDoesntHaveRoughOpeningForExteriorDimension.Any())
                throw new CYROREXException("No exterior building walls are present in your view or CYROREX was unable to find exterior building wall around the building. You may have a fence/walls around your building.");

            foreach (var exteriorWallsInView in filteredWallGroup_PartOfExteriorButDoesntHaveRoughOpeningForExteriorDimension)
            {
                // Walls are grouped by direction and then split into runs, exactly as in the
                // overall-wall path.
                List<List<ModelElement>> groupedLists = DimensionRefineryGrouping.GroupLocationCurveElementsByDirection(view, exteriorWallsInView.Select(x => new ModelElement(x.Wall)).ToList()).ToList();
                foreach (List<ModelElement> modelElements in groupedLists)
                {
                    var dimElements = modelElements.Select(x =>
                    {
                        var cs = x.Element.Location as LocationCurve;
                        return new DimElement(x, cs.Curve);
                    }).ToList();
                    DimensionRefineryFilters.FilterOutSplitOrNearbyElements(dimElements, out List<List<DimElement>> filteredElements, 1);
                    foreach (List<DimElement> listOfElements in filteredElements)
                    {
                        if (listOfElements.Any())
                        {
                            if (listOfElements.Count == 1)
                            {
                                var wall = listOfElements.FirstOrDefault().ModelElement.Element as Wall;
                                var wallDataGroup = exteriorWallsInView.FirstOrDefault(x => x.Wall.Id.Equals(wall.Id));
                                Curve overallWallCurve = null;
                                if (wallDataGroup != null && wall.Location is LocationCurve && (overallWallCurve = (wall.Location as LocationCurve).Curve) != null)
                                {
                                    DimensionRefinery dimRefinery = CreateOverallExteriorWallDimensionRefineriesForSingleWall(exteriorWallsInView, wallDataGroup, offset);
                                    if (dimRefinery != null)
                                    {
                                        var overallWallsDimensionLine = wallDataGroup.Line;
                                        // This line rule is the same as in the overall-wall path:
                                        // a gap of more than 2 between the lengths switches to the
                                        // half-width offset location line.
                                        if (wallDataGroup.Line.Length < overallWallCurve.Length - 2)
                                        {
                                            var line = overallWallCurve as Line ?? wallDataGroup.Line;
                                            overallWallsDimensionLine = (line.Direction.IsParallel(XYZ.BasisX) && Math.Round(line.Direction.X, 1) < 0 && Math.Round(wallDataGroup.Line.Direction.X, 1) >= 0) ||
                                                 (line.Direction.IsParallel(XYZ.BasisY) && Math.Round(line.Direction.Y, 1) < 0 && Math.Round(wallDataGroup.Line.Direction.Y, 1) >= 0) ?
                                                DimensionRefineryHelper.OffsetLineIn2D(line.CreateReversed() as Line, wall.Width / 2, true) : DimensionRefineryHelper.OffsetLineIn2D(line, wall.Width / 2, true);
                                        }

                                        Line dimensionLineForTheOverallWalls =
                                            DimensionRefineryHelper.OffsetLineIn2D(overallWallsDimensionLine, offset, true);

                                        dimRefinery.Line = dimensionLineForTheOverallWalls;

                                        // Each visible hosted instance is added as a plain element
                                        // reference with no edge or face, after the two end
                                        // references.
                                        foreach (FamilyInstance doorAndWindow in DimensionRefineryUtilities.GetWallHostedElementsVisibleInView(view, wall))
                                        {
                                            dimRefinery.ElementsBeingDimensioned.Add(new DimElement(new CYROREX.Revit.Commands.Dimensions.Helpers.ModelElement(doorAndWindow)));
                                        }

                                        dimensionRefineries.Add(dimRefinery);
                                    }
                                }
                            }
                            else
                            {
                                List<WallDataGroup> wallsForFinalDimension = listOfElements.Select(d =>
                                {
                                    var wall = d.ModelElement.Element as Wall;
                                    return exteriorWallsInView.FirstOrDefault(x => x.Wall.Id.Equals(wall.Id));
                                }).ToList();

                                // Multiple-wall runs get end references from the outermost walls
                                // of the run.
                                DimensionRefinery dimRefinery = CreateOverallExteriorWallDimensionRefineriesForMultipleWalls(exteriorWallsInView, wallsForFinalDimension, offset);
                                if (dimRefinery != null)
                                {
                                    // Hosted instances of every wall in the run are added, so one
                                    // dimension string covers openings across the whole run.
                                    foreach (WallDataGroup wallData in wallsForFinalDimension)
                                    {
                                        foreach (FamilyInstance doorAndWindow in DimensionRefineryUtilities.GetWallHostedElementsVisibleInView(view, wallData.Wall))
                                        {
                                            dimRefinery.ElementsBeingDimensioned.Add(new DimElement(new CYROREX.Revit.Commands.Dimensions.Helpers.ModelElement(doorAndWindow)));
                                        }
                                    }
                                    dimensionRefineries.Add(dimRefinery);
                                }
                            }
                        }
                    }
                }
            }

            return dimensionRefineries;
        }

        /// <summary>
        /// Calculates the overall wall dim refinery for a single exterior wall and its exterior wall line.
        /// </summary>
        /// <param name="allExteriorWalls">A <see cref="List{T}"/> of <see cref="WallDataGroup"/> of the exterior walls in the group.</param>
        /// <param name="wallAndRoomBoundaryLine">The <see cref="WallDataGroup"/> of the wall being dimensioned.</param>
        /// <param name="offset">The distance away from the origin point.</param>
        /// <returns>A <see cref="DimensionRefinery"/> or null if something goes wrong.</returns>
        private static DimensionRefinery CreateOverallExteriorWallDimensionRefineriesForSingleWall(List<WallDataGroup> allExteriorWalls, WallDataGroup wallAndRoomBoundaryLine, double offset)
        {
            Wall wall = wallAndRoomBoundaryLine.Wall;
            Curve overallWallCurve = null;
            // Returns null when the wall, its exterior line or its curve location is missing, or
            // when the curve is cyclic.
            if (wall != null && wallAndRoomBoundaryLine.Line != null && wall.Location is LocationCurve locationCurve &&
                (overallWallCurve = locationCurve.Curve) != null && !overallWallCurve.IsCyclic)
            {
                // Only walls with an exterior line are passed on, which the corner-edge search
                // uses alongside this wall's line.
                var wallAndLine = allExteriorWalls.Where(x => x.Line != null).ToList();

                // Corner edges lying within the exterior line are the fallback references when a
                // wall end is not closed by a perpendicular joined wall.
                List<Edge> edges = DimensionRefineryPlanUtilities.GetWallCornerEdgesWithinExteriorLine(wallAndRoomBoundaryLine.Wall, wallAndRoomBoundaryLine.Line, wallAndLine);
                List<WallDimElement> wallDimElements = [];
                Edge leftOrLowestEdge = null;
                Edge rightOrHighestEdge = null;
                // With no edges, both edge references stay null and only joined walls or curtain
                // faces can supply ends.
                if (edges.Any())
                {
                    leftOrLowestEdge = DimensionRefineryHelper.GetLeftOrLowestEdge(edges, wall);
                    rightOrHighestEdge = DimensionRefineryHelper.GetRightOrHighestEdge(edges, wall);
                }

                // Gets the walls joined at each end, searched among the group's exterior walls.
                WallUtil.GetJoinedWalls(wall, out Wall left, out Wall right, allExteriorWalls);

                // The wall's own end is used unless a non-cyclic joined wall meets it at a right
                // angle, in which case that joined wall is referenced instead.
                if (left == null || left.GetCurve().IsCyclic || !left.GetCurve().Direction().IsPerpendicular(overallWallCurve.Direction()))
                {
                    // Curtain walls use a face. For a wall along X it is the vertical face whose
                    // centre has the smallest X; for any other direction it is the one with the
                    // smallest Y.
                    if (wall.WallType.Kind == WallKind.Curtain)
                    {
                        (List<Face> verticalFaces, _) = DimensionRefineryHelper.GetOverallCurtainWallFaces(wall);
                        Face verticalFace = overallWallCurve.Direction().IsParallel(XYZ.BasisX) ?
                            verticalFaces.FirstOrDefault(
                                x => x.FaceCenterXYZ().X.Equals(verticalFaces.Select(y => y.FaceCenterXYZ().X).Min())) :
                            verticalFaces.FirstOrDefault(
                                x => x.FaceCenterXYZ().Y.Equals(verticalFaces.Select(y => y.FaceCenterXYZ().Y).Min()));
                        wallDimElements.Add(new WallDimElement(wall) { Face = verticalFace });
                    }
                    else if (leftOrLowestEdge != null)
                    {
                        wallDimElements.Add(new WallDimElement(wall) { Edge = leftOrLowestEdge, UseEdgeReference = true });
                    }
                }
                else
                {
                    // The perpendicular joined wall is referenced as a whole element.
                    wallDimElements.Add(new WallDimElement(left));
                }

                // Mirror of the left end: the right joined wall is checked, and curtain walls take
                // the face whose centre has the largest X or Y.
                if (right == null || right.GetCurve().IsCyclic || !right.GetCurve().Direction().IsPerpendicular(overallWallCurve.Direction()))
                {
                    if (wall.WallType.Kind == WallKind.Curtain)
                    {
                        (List<Face> verticalFaces, _) = DimensionRefineryHelper.GetOverallCurtainWallFaces(wall);
                        Face verticalFace = overallWallCurve.Direction().IsParallel(XYZ.BasisX) ?
                            verticalFaces.FirstOrDefault(
                                x => x.FaceCenterXYZ().X.Equals(verticalFaces.Select(y => y.FaceCenterXYZ().X).Max())) :
                            verticalFaces.FirstOrDefault(
                                x => x.FaceCenterXYZ().Y.Equals(verticalFaces.Select(y => y.FaceCenterXYZ().Y).Max()));
                        wallDimElements.Add(new WallDimElement(wall) { Face = verticalFace });
                    }
                    else if (rightOrHighestEdge != null)
                    {
                        wallDimElements.Add(new WallDimElement(wall) { Edge = rightOrHighestEdge, UseEdgeReference = true });
                    }
                }
                else
                {
                    wallDimElements.Add(new WallDimElement(right));
                }

                // With no reference on either side there is nothing to dimension. A result with a
                // single reference is still returned, and callers that need two must check the
                // count.
                if (!wallDimElements.Any())
                    return null;

                var overallWallsDimensionLine = wallAndRoomBoundaryLine.Line;
                // Same rule as in the callers: an exterior line more than 2 shorter than the curve
                // is swapped for the location line offset by half the wall width.
                if (wallAndRoomBoundaryLine.Line.Length < overallWallCurve.Length - 2)
                {
                    // The cast assumes a straight wall. A curved location curve falls back to the exterior line.
                    var lineDirectionBasedOnOverallWallsDimension = overallWallCurve as Line ?? wallAndRoomBoundaryLine.Line;
                    // Reversal happens only when the location line points along negative X or Y
                    // and the exterior line points along non-negative X or Y on the same axis.
                    overallWallsDimensionLine = (lineDirectionBasedOnOverallWallsDimension.Direction.IsParallel(XYZ.BasisX) && Math.Round(lineDirectionBasedOnOverallWallsDimension.Direction.X, 1) < 0 && Math.Round(wallAndRoomBoundaryLine.Line.Direction.X, 1) >= 0) ||
                         (lineDirectionBasedOnOverallWallsDimension.Direction.IsParallel(XYZ.BasisY) && Math.Round(lineDirectionBasedOnOverallWallsDimension.Direction.Y, 1) < 0 && Math.Round(wallAndRoomBoundaryLine.Line.Direction.Y, 1) >= 0) ?
                        DimensionRefineryHelper.OffsetLineIn2D(lineDirectionBasedOnOverallWallsDimension.CreateReversed() as Line, wall.Width / 2, true) : DimensionRefineryHelper.OffsetLineIn2D(lineDirectionBasedOnOverallWallsDimension, wall.Width / 2, true);
                }

                // The base line is moved by the caller's offset to give the final dimension line.
                Line dimensionLineForTheOverallWalls =
                    DimensionRefineryHelper.OffsetLineIn2D(overallWallsDimensionLine, offset, true);

                // References are converted so that edge or face choices carry over into plain
                // DimElements.
                return new DimensionRefinery(dimensionLineForTheOverallWalls, ConvertWallDimElementsToDimElements(wallDimElements));
            }
            return null;
        }

        /// <summary>
        /// Turns a DimElement back into a WallDimElement, keeping its edge and face and setting
        /// UseEdgeReference exactly when an edge is present.
        /// </summary>
        private static WallDimElement ConvertToDimElementToWallDimElement(DimElement dimElement)
        {
            return new WallDimElement(dimElement.ModelElement)
            {
                Edge = dimElement.Edge ?? dimElement.Edge,
                Face = dimElement.Face ?? dimElement.Face,
                UseEdgeReference = dimElement.Edge == null ? false : true
            };
        }

        /// <summary>
        /// Turns WallDimElements into DimElements for a refinery, carrying at most one geometric
        /// reference each.
        /// </summary>
        private static List<DimElement> ConvertWallDimElementsToDimElements(List<WallDimElement> wallDimElements)
        {
            List<DimElement> dimElements = [];
            foreach (WallDimElement wallDimelement in wallDimElements)
            {
                var dimelement = new DimElement(wallDimelement.ModelElement);
                // The edge is copied only when UseEdgeReference is set. Otherwise the face is
                // copied if there is one, and an element with neither is referenced as a whole.
                if (wallDimelement.UseEdgeReference)
                {
                    dimelement.Edge = wallDimelement.Edge;
                }
                else if (wallDimelement.Face != null)
                {
                    dimelement.Face = wallDimelement.Face;
                }
                dimElements.Add(dimelement);
            }
            return dimElements;
        }


        /// <summary>
        /// For grouping walls, by walls that share the same starting point and end point in the exterior wall line where dim extension line would hit the wall.
        /// </summary>
        private static DimensionRefinery CreateOverallExteriorWallDimensionRefineriesForMultipleWalls(List<WallDataGroup> exteriorWallsInView, List<WallDataGroup> wallsAndRoomBoundaryLines, double offset)
        {
            // Entries with no matching wall, or with a wall lacking an exterior line, are removed.
            // An empty remainder yields null.
            wallsAndRoomBoundaryLines = wallsAndRoomBoundaryLines.Where(x => x != null && x.Line != null).ToList();
            if (!wallsAndRoomBoundaryLines.Any())
                return null;

            // The helper returns the two end walls of the run as tuples of wall, exterior line and
            // a number.
            DimensionRefineryHelper.GetLeftAndRightWallWithinWallsGroup(wallsAndRoomBoundaryLines, out var firstWallAndLine, out var lastWallAndLine);

            // A tuple with a null wall, a null line and zero is the default value, meaning an end
            // was not found, so null is returned.
            if (firstWallAndLine.Item1 == null && firstWallAndLine.Item2 == null && firstWallAndLine.Item3.Equals(0) ||
                (lastWallAndLine.Item1 == null && lastWallAndLine.Item2 == null && lastWallAndLine.Item3.Equals(0)))
                return null;

            // The axis for comparing edge positions comes from the first wall's exterior line: Y
            // when it runs along Y, otherwise X.
            var isYparallel = wallsAndRoomBoundaryLines.FirstOrDefault().Line.Direction.IsParallel(XYZ.BasisY);
            List<WallDimElement> wallDimElements = new List<WallDimElement>();
            // The corner-edge search sees every exterior wall in the group that has a line, not
            // only the walls of this run.
            var wallsForFinalDimension = exteriorWallsInView.Where(x => x.Line != null).ToList();
            // The end wall taken from lastWallAndLine supplies the low end. Among its corner
            // edges, the one whose start point has the smallest coordinate on the axis is chosen.
            var edgesFirstElement = DimensionRefineryPlanUtilities.GetWallCornerEdgesWithinExteriorLine(lastWallAndLine.Item1, lastWallAndLine.Item2, wallsForFinalDimension);
            if (edgesFirstElement.Any())
            {
                var dimElementValue = edgesFirstElement.Min(e => isYparallel ? e.AsCurve().GetEndPoint(0).Y : e.AsCurve().GetEndPoint(0).X);
                // The first edge whose start coordinate equals that minimum is taken, so ties
                // resolve by list order.
                var edge = edgesFirstElement.FirstOrDefault(e => (isYparallel ? e.AsCurve().GetEndPoint(0).Y : e.AsCurve().GetEndPoint(0).X).Equals(dimElementValue));
                WallUtil.GetJoinedWalls(lastWallAndLine.Item1, out Wall left, out Wall right, wallsForFinalDimension);
                // As in the single-wall case, a perpendicular, non-cyclic left joined wall
                // replaces the edge as the reference.
                if (left == null || left.GetCurve().IsCyclic || !left.GetCurve().Direction().IsPerpendicular(lastWallAndLine.Item1.GetCurve().Direction()))
                {
                    wallDimElements.Add(new WallDimElement(lastWallAndLine.Item1)
                    {
                        Edge = edge,
                        UseEdgeReference = true
                    });
                }
                else
                {
                    wallDimElements.Add(new WallDimElement(left));
                }
            }

            // The end wall taken from firstWallAndLine supplies the high end, using the edge whose
            // start point has the largest coordinate on the axis.
            var edgesSecondElement = DimensionRefineryPlanUtilities.GetWallCornerEdgesWithinExteriorLine(firstWallAndLine.Item1, firstWallAndLine.Item2, wallsForFinalDimension);
            if (edgesSecondElement.Any())
            {
                var dimElementValue = edgesSecondElement.Max(e => isYparallel ? e.AsCurve().GetEndPoint(0).Y : e.AsCurve().GetEndPoint(0).X);
                var edge = edgesSecondElement.FirstOrDefault(e => (isYparallel ? e.AsCurve().GetEndPoint(0).Y : e.AsCurve().GetEndPoint(0).X).Equals(dimElementValue));
                WallUtil.GetJoinedWalls(firstWallAndLine.Item1, out Wall left, out Wall right, wallsForFinalDimension);
                // The right joined wall of the high-end wall replaces the edge when it is
                // perpendicular and not cyclic.
                if (right == null || right.GetCurve().IsCyclic || !right.GetCurve().Direction().IsPerpendicular(firstWallAndLine.Item1.GetCurve().Direction()))
                {
                    wallDimElements.Add(new WallDimElement(firstWallAndLine.Item1)
                    {
                        Edge = edge,
                        UseEdgeReference = true
                    });
                }
                else
                {
                    wallDimElements.Add(new WallDimElement(right));
                }
            }

            // Both ends must have produced a reference; one end alone returns null.
            if (wallDimElements.Count > 1)
            {
                // The dimension line spans both end walls' exterior lines and is then moved by the
                // offset.
                return new DimensionRefinery(DimensionRefineryHelper.OffsetLineIn2D(
                    CreateExtendedWallLineBasedOnTwoWalls(firstWallAndLine.Item2, lastWallAndLine.Item2), offset, true),
                        ConvertWallDimElementsToDimElements(wallDimElements));
            }

            return null;
        }

        /// <summary>
        /// Makes rough-opening refineries: for each run of selected exterior walls, the two overall
        /// end references plus the vertical wall faces that cut the view. When the overall-length
        /// option is also selected, a result with a single reference is suppressed.
        /// </summary>
        public static List<DimensionRefinery> CreateExteriorRoughOpeningsDimensionRefineries(View view, IList<ModelElement> elements, double offset, bool wasOverallLengthOptionAlsoSelected)
        {
            List<DimensionRefinery> dimensionRefineries = [];

            List<List<WallDataGroup>> exteriorBuildingWalls = WallUtil.FindExteriorBuildingWallsInView(view);
            if (exteriorBuildingWalls == null)
                throw new CYROREXException("Unable to find exterior building wall around the building(s).");
            List<string> walls = elements.Select(x => x.Element.UniqueId).ToList();
            foreach (List<WallDataGroup> wallGroup in exteriorBuildingWalls)
            {
                List<WallDataGroup> exteriorWallsInView = [];
                foreach (WallDataGroup wall in wallGroup)
                {
                    Wall wallElement = wall.Wall;
                    // GetCurve is called directly here, so these walls must have a curve location;
                    // cyclic curves are excluded.
                    if (walls.Contains(wallElement.UniqueId) && wall.Line != null && !wallElement.GetCurve().IsCyclic)
                    {
                        exteriorWallsInView.Add(new WallDataGroup(wallElement, wall.Line));
                    }
                }

                // Groups without any selected, non-cyclic wall that has an exterior line are
                // skipped silently.
                if (exteriorWallsInView.Any())
                {
                    List<List<ModelElement>> groupedLists = DimensionRefineryGrouping.GroupLocationCurveElementsByDirection(view, exteriorWallsInView.Select(x => new ModelElement(x.Wall)).ToList()).ToList();
                    foreach (List<ModelElement> modelElements in groupedLists)
                    {
                        var dimElements = modelElements.Select(x =>
                        {
                            var cs = x.Element.Location as LocationCurve;
                            return new DimElement(x, cs.Curve);
                        }
                    ).ToList();
                        DimensionRefineryFilters.FilterOutSplitOrNearbyElements(dimElements, out List<List<DimElement>> filteredElements, 1);

                        foreach (List<DimElement> listOfElements in filteredElements)
                        {
                            if (listOfElements.Any())
                            {
                                // A single wall builds its references through the single-wall
                                // helper; a run of several walls uses the multiple-walls helper.
                                if (listOfElements.Count == 1)
                                {
                                    var wall = listOfElements.FirstOrDefault().ModelElement.Element as Wall;
                                    var wallDataGroup = exteriorWallsInView.FirstOrDefault(x => x.Wall.Id.Equals(wall.Id));
                                    Curve overallWallCurve = null;
                                    if (wallDataGroup != null && wall.Location is LocationCurve &&
                                        (overallWallCurve = (wall.Location as LocationCurve).Curve) != null)
                                    {
                                        // The list can be empty, either because no references were
                                        // found or because the overall-length option suppressed a
                                        // lone reference.
                                        List<WallDimElement> roughOpeningElements = CreateRoughOpeningsDimElementsForSingleWallGroup(view, exteriorWallsInView, wallDataGroup, offset, wasOverallLengthOptionAlsoSelected);
                                        // An empty result for a single wall is skipped, whereas an
                                        // empty result for a multiple-wall run throws below.
                                        if (roughOpeningElements.Any())
                                        {
                                            var overallWallsDimensionLine = wallDataGroup.Line;
                                            // The line rule matches the overall-wall path: an
                                            // exterior line more than 2 shorter than the curve is
                                            // replaced by the half-width offset location line.
                                            if (wallDataGroup.Line.Length < overallWallCurve.Length - 2)
                                            {
                                                var line = overallWallCurve as Line ?? wallDataGroup.Line;
                                                overallWallsDimensionLine = (line.Direction.IsParallel(XYZ.BasisX) && Math.Round(line.Direction.X, 1) < 0 && Math.Round(wallDataGroup.Line.Direction.X, 1) >= 0) ||
                                                     (line.Direction.IsParallel(XYZ.BasisY) && Math.Round(line.Direction.Y, 1) < 0 && Math.Round(wallDataGroup.Line.Direction.Y, 1) >= 0) ?
                                                    DimensionRefineryHelper.OffsetLineIn2D(line.CreateReversed() as Line, wall.Width / 2, true) : DimensionRefineryHelper.OffsetLineIn2D(line, wall.Width / 2, true);
                                            }

                                            var wallsDimRefineryLine = DimensionRefineryHelper.OffsetLineIn2D(overallWallsDimensionLine, offset, true);
                                            dimensionRefineries.Add(new DimensionRefinery(wallsDimRefineryLine, ConvertWallDimElementsToDimElements(roughOpeningElements)));
                                        }
                                    }
                                }
                                else
                                {
                                    // Unmatched walls and walls without an exterior line are
                                    // removed before the run is processed.
                                    List<WallDataGroup> wallsForDim = listOfElements.Select(d =>
                                    {
                                        var wall = d.ModelElement.Element as Wall;
                                        return exteriorWallsInView.FirstOrDefault(x => x.Wall.Id.Equals(wall.Id));
                                    }).Where(x => x != null && x.Line != null).ToList();

                                    if (wallsForDim.Any())
                                    {
                                        List<WallDimElement> roughOpeningElements = GetWallRoughOpeningsEdgesWithinExteriorLineForMultipleWallsGroup(view, exteriorWallsInView, wallsForDim, offset, wasOverallLengthOptionAlsoSelected);
                                        // A null result means the overall end references were not
                                        // exactly two, and an empty result can come from the
                                        // option check. Both abort the whole command with this
                                        // exception.
                                        if (roughOpeningElements == null || !roughOpeningElements.Any())
                                            throw new CYROREXException("Unable to create rough openings dimensions.");

                                        // The dimension line comes from the first wall's exterior
                                        // line alone, moved by the offset, without extending it
                                        // over the rest of the run.
                                        var wallsDimRefineryLine = DimensionRefineryHelper.OffsetLineIn2D(wallsForDim.FirstOrDefault().Line, offset, true);
                                        dimensionRefineries.Add(new DimensionRefinery(wallsDimRefineryLine, ConvertWallDimElementsToDimElements(roughOpeningElements)));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // May be empty when every single wall produced no references.
            return dimensionRefineries;
        }

        /// <summary>
        /// Gets the rough opening measurements for a grouping of walls where the grouping is based on the starting point being equal to the end point of the previous line group
        /// </summary>
        private static List<WallDimElement> GetWallRoughOpeningsEdgesWithinExteriorLineForMultipleWallsGroup(View view, List<WallDataGroup> exteriorWallsInView, List<WallDataGroup> wallGroup,
            double offset, bool wasOverallLengthOptionAlsoSelected)
        {
            // The two end references come first, followed by the face references for each wall in
            // the run.
            List<WallDimElement> dimElements = new List<WallDimElement>();

            DimensionRefinery overallWallsDimensionRefinery = CreateOverallExteriorWallDimensionRefineriesForMultipleWalls(exteriorWallsInView, wallGroup, offset);
            // Exactly two end references are required; otherwise null is returned, and the caller
            // turns that into an exception.
            if (overallWallsDimensionRefinery == null || overallWallsDimensionRefinery.ElementsBeingDimensioned.Count != 2)
                return null;

            List<DimElement> overallWallDimensionelements = overallWallsDimensionRefinery.ElementsBeingDimensioned.ToList();
            DimElement firstElement = overallWallDimensionelements.FirstOrDefault();
            if (firstElement != null)
            {
                // The element is carried over together with the edge or face that was chosen for
                // the overall dimension, as in the single-wall path, which converts the full
                // reference.
                dimElements.Add(ConvertToDimElementToWallDimElement(firstElement));
            }
            DimElement lastElement = overallWallDimensionelements.LastOrDefault();
            if (lastElement != null)
            {
                dimElements.Add(ConvertToDimElementToWallDimElement(lastElement));
            }

            // Each wall contributes the faces that cut the view, apart from faces at its own ends.
            foreach (WallDataGroup wallAndLine in wallGroup)
            {
                Wall wall = wallAndLine.Wall;

                List<Face> verticalFaces = new List<Face>();
                Curve overallWallLocationCurve = null;
                // Walls without a curve location add no faces, but the loop continues with the
                // rest of the run.
                if (wall.Location is LocationCurve locationCurve && (overallWallLocationCurve = locationCurve.Curve) != null)
                {
                    // Only the lowest faces from GetWallFaces are used; they are narrowed to
                    // vertical faces that cut the view, and then end faces along the location
                    // curve are removed.
                    WallUtil.GetWallFaces(wall, out _, out _, out List<Face> lowestFaceReferences);
                    verticalFaces = DimensionRefineryHelper.VerticalFacesCuttingTheView(view, lowestFaceReferences);
                    List<Face> filteredFaces = DimensionRefineryHelper.FilterOutWallEndFaces(wall, verticalFaces, overallWallLocationCurve);
                    // Faces are added with UseEdgeReference false, so
                    // ConvertWallDimElementsToDimElements copies the face.
                    dimElements.AddRange(filteredFaces.Select(e => new WallDimElement(wall) { Face = e, UseEdgeReference = false }));
                }
            }

            // When the overall-length option is also selected and only one reference exists, an
            // empty list is returned so that no one-reference dimension is made.
            return wasOverallLengthOptionAlsoSelected && dimElements.Count == 1 ? new List<WallDimElement>() : dimElements;
        }

        /// <summary>
        /// 
        /// Gets the rough opening measurements for a grouping of walls where the grouping is based on the connecting walls
        /// 
        /// </summary>
        private static List<WallDimElement> CreateRoughOpeningsDimElementsForSingleWallGroup(View view, List<WallDataGroup> allExteriorWalls, WallDataGroup wallAndLine, double offset, bool wasOverallLengthOptionAlsoSelected)
        {
            // A wall without a curve location yields an empty list instead of throwing.
            LocationCurve locationCurve = (wallAndLine.Wall.Location as LocationCurve);
            if (locationCurve == null || locationCurve.Curve == null)
                return [];

            Curve wallCurve = locationCurve.Curve;
            Wall wall = wallAndLine.Wall;
            List<WallDimElement> returnedElements = new List<WallDimElement>();

            // The end references are optional here: unless the overall helper found exactly two,
            // none are added, and only face references are returned.
            DimensionRefinery overallWallsDimensionRefinery = CreateOverallExteriorWallDimensionRefineriesForSingleWall(allExteriorWalls, wallAndLine, offset);
            if (overallWallsDimensionRefinery != null && overallWallsDimensionRefinery.ElementsBeingDimensioned.Count == 2)
            {
                List<DimElement> overallWallDimensionelements = overallWallsDimensionRefinery.ElementsBeingDimensioned.ToList();
                var firstElement = overallWallDimensionelements.FirstOrDefault();
                // The first end reference keeps the edge or face chosen by the overall helper.
                if (firstElement != null)
                {
                    returnedElements.Add(ConvertToDimElementToWallDimElement(firstElement));
                }
                var lastElement = overallWallDimensionelements.LastOrDefault();
                if (lastElement != null)
                {
                    returnedElements.Add(ConvertToDimElementToWallDimElement(lastElement));
                }
            }

            // Opening faces are found the same way as in the multiple-wall case, from the lowest
            // faces that cut the view minus the wall's end faces.
            WallUtil.GetWallFaces(wall, out _, out _, out List<Face> lowestFaces);
            List<Face> verticalFaces = DimensionRefineryHelper.VerticalFacesCuttingTheView(view, lowestFaces);
            List<Face> filteredFaces = DimensionRefineryHelper.FilterOutWallEndFaces(wall, verticalFaces, wallCurve);

            returnedElements.AddRange(filteredFaces.Select(e => new WallDimElement(wall) { Face = e, UseEdgeReference = false }));

            // For example, with no end references and one opening face the count is 1. With the
            // overall option selected an empty list is returned, and the caller then adds nothing
            // for this wall.
            return wasOverallLengthOptionAlsoSelected && returnedElements.Count == 1 ? new List<WallDimElement>() : returnedElements;
        }

        /// <summary>
        /// Builds a line covering both input lines along line1's axis: it starts at the lowest
        /// extreme point and runs along line1's direction for the distance between the two
        /// extremes.
        /// </summary>
        private static Line CreateExtendedWallLineBasedOnTwoWalls(Line line1, Line line2)
        {
            // All four endpoints are considered, so the result spans the outer ends whatever the
            // order or direction of the two lines.
            var points = new List<XYZ>() { line1.GetEndPoint(0), line1.GetEndPoint(1), line2.GetEndPoint(0), line2.GetEndPoint(1) };

            XYZ leftLowestPoint;
            XYZ RightHighestPoint;
            // Lines along Y compare Y coordinates; every other direction compares X, the first
            // point matching each extreme being taken.
            if (line1.Direction.IsParallel(XYZ.BasisY))
            {
                leftLowestPoint = points.FirstOrDefault(x => x.Y.Equals(points.Min(b => b.Y)));
                RightHighestPoint = points.FirstOrDefault(x => x.Y.Equals(points.Max(b => b.Y)));
            }
            else
            {
                leftLowestPoint = points.FirstOrDefault(x => x.X.Equals(points.Min(b => b.X)));
                RightHighestPoint = points.FirstOrDefault(x => x.X.Equals(points.Max(b => b.X)));
            }

            // With a non-empty point list these lookups match, so the fallback to line1 applies
            // only if neither extreme is found.
            if (leftLowestPoint == null || RightHighestPoint == null)
                return line1;
            // For example, with line1 from (0,0) to (5,0) and line2 from (8,0) to (12,0), the
            // extremes are (0,0) and (12,0), at a distance of 12. Moving along +X gives a line
            // from (0,0) to (12,0).
            var overallLength = leftLowestPoint.DistanceTo(RightHighestPoint);
            var newEndpoint = XYZUtil.MovePointByVectorAndDistance(leftLowestPoint, line1.Direction, overallLength);
            return Line.CreateBound(leftLowestPoint, newEndpoint);
        }
    }
}
