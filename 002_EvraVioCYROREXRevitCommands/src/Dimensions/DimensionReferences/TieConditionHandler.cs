/*
 * Builds dimension references for a dimension string's tie condition: grids, levels, or a wall
 * joined to the wall that hosts a door or window. AddGridOrLevelsReferences is the entry point. It
 * first moves the perpendicular grid curves onto the dimension line's height. It then either
 * appends the one grid or wall reference the condition asks for and returns early, or appends
 * every grid and level the line crosses. GetClosestWallReference and GetHostedLevelReference each
 * return a single reference or null, and GetNearestLevelToDimElement supplies a level when the
 * dimensioned element has none of its own. The caller's ReferenceArray is appended to in place and
 * returned.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences
{
    /// <summary>
    /// Helper class to apply tie condition logic on Grids and Levels
    /// </summary>
    public static class TieConditionHandler
    {
        /// <summary>
        /// Adjusts discontinuous Grids or tie the Levels with its nearest/hosted Levels
        /// then appends the references to the ReferenceArray
        /// </summary>
        public static ReferenceArray AddGridOrLevelsReferences(
            View view,
            int categoryId,
            DimStringTieCondition tieCondition,
            WallLocationReference wallLocationReference,
            DimensionRefinery dimensionRefinery,
            ReferenceArray referenceArray,
            List<DimElement> grids,
            List<DimElement> levels
        )
        {
            // This is the same object as referenceArray, not a copy, so every Append below also
            // changes the caller's array, and either variable can be returned.
            var resultingReferenceArray = referenceArray;
            // Only grids perpendicular to the dimension line can be tied to its ends. The AllGrids
            // loop further down still walks the full grids list.
            var gridDimElementsOnLine = grids.Where(x => x.ElementCurve.Direction().IsPerpendicular(dimensionRefinery.Line.Direction)).ToList();
            // Conditions that need a perpendicular grid stop here when there is none.
            // TieToNearestWall, AllGridsAndLevels and the level-only conditions carry on, because
            // they do not depend on these grids.
            if ((gridDimElementsOnLine.Count == 0 && tieCondition == DimStringTieCondition.ClosestGridEnd)
            || (gridDimElementsOnLine.Count == 0 && tieCondition == DimStringTieCondition.AllGrids)
            || (gridDimElementsOnLine.Count == 0 && tieCondition == DimStringTieCondition.TieToNearestWallAndGrid))
            {
                return resultingReferenceArray;
            }

            // The Z of the dimension line's start point becomes the working height for the grid
            // distance and intersection checks that follow.
            var dimensionLineZ = dimensionRefinery.Line.GetEndPoint(0).Z;

            //Flattening all grids
            foreach (var gridDimElement in gridDimElementsOnLine)
            {
                // Each grid curve is rebuilt at the dimension line's Z, so the distance
                // comparisons below measure plan distance only.
                var endPointOne = gridDimElement.ElementCurve.GetEndPoint(0);
                var endPointTwo = gridDimElement.ElementCurve.GetEndPoint(1);

                var newEndPointOne = new XYZ(endPointOne.X, endPointOne.Y, dimensionLineZ);
                var newEndPointTwo = new XYZ(endPointTwo.X, endPointTwo.Y, dimensionLineZ);

                //If the new points are too close together, then a Curve will not be able to be made
                if (newEndPointOne.DistanceTo(newEndPointTwo) > view.Document.Application.ShortCurveTolerance)
                {
                    gridDimElement.ElementCurve = Line.CreateBound(newEndPointOne, newEndPointTwo);
                }
            }

            switch (tieCondition)
            {
                //Tie to the nearest joined wall
                case DimStringTieCondition.TieToNearestWall:
                    // Passing no grid makes GetClosestWallReference take the first perpendicular
                    // joined wall it finds, rather than the one nearest a grid.
                    var nearestWallToDoorWindowRef = GetClosestWallReference(view, dimensionRefinery, null, wallLocationReference);
                    if (nearestWallToDoorWindowRef == null)
                    {
                        return resultingReferenceArray;
                    }

                    resultingReferenceArray.Append(nearestWallToDoorWindowRef);
                    return resultingReferenceArray;

                //Join to closest grid (and nearest wall when linking to architectural elements)
                case DimStringTieCondition.ClosestGridEnd:
                case DimStringTieCondition.TieToNearestWallAndGrid:
                    // The dimension line's two ends are compared to find which one lies closer to
                    // any perpendicular grid.
                    var lineStartPoint = dimensionRefinery.Line.GetEndPoint(0);
                    var lineStartEnd = dimensionRefinery.Line.GetEndPoint(1);

                    var closestDistanceStartPointToGrids = gridDimElementsOnLine.Select(x => x.ElementCurve.Distance(lineStartPoint)).Min();
                    var closestDistanceEndPointToGrids = gridDimElementsOnLine.Select(x => x.ElementCurve.Distance(lineStartEnd)).Min();

                    // The strict less-than sends a tie to the end point. For example, if the start
                    // is 3 units from its nearest grid and the end is 5, the start's nearest grid
                    // is chosen. At 4 and 4, the end's nearest grid is chosen.
                    var nearestGrid = closestDistanceStartPointToGrids < closestDistanceEndPointToGrids
                        ? gridDimElementsOnLine.FirstOrDefault(x => x.ElementCurve.Distance(lineStartPoint) == closestDistanceStartPointToGrids)
                        : gridDimElementsOnLine.FirstOrDefault(x => x.ElementCurve.Distance(lineStartEnd) == closestDistanceEndPointToGrids);

                    // The grid is found again by exact equality with the minimum just computed
                    // from the same curves and point, so a match is expected whenever the list is
                    // non-empty.
                    if (nearestGrid is null)
                    {
                        return referenceArray;
                    }

                    // The reference is built from the grid element itself, not from a face or
                    // curve reference.
                    var nearestGridRef = new Reference(nearestGrid.ModelElement.Element);

                    if (nearestGridRef is not null)
                    {
                        resultingReferenceArray.Append(nearestGridRef);
                    }

                    // ClosestGridEnd stops after the grid. TieToNearestWallAndGrid goes on to also
                    // append the joined wall nearest that grid.
                    if (tieCondition != DimStringTieCondition.TieToNearestWallAndGrid)
                    {
                        return resultingReferenceArray;
                    }

                    var nearestWallToClosestGridRef = GetClosestWallReference(view, dimensionRefinery, nearestGrid, wallLocationReference);
                    if (nearestWallToClosestGridRef == null)
                    {
                        return resultingReferenceArray;
                    }

                    resultingReferenceArray.Append(nearestWallToClosestGridRef);
                    return resultingReferenceArray;
            }

            // Conditions that do not match a switch case fall through to here. Both the grid pass
            // and the level pass can run for AllGridsAndLevels.
            if (tieCondition == DimStringTieCondition.AllGrids || tieCondition == DimStringTieCondition.AllGridsAndLevels)
            {
                foreach (var gridDimElement in grids)
                {
                    var gridCurve = gridDimElement.ElementCurve;
                    // Three points give a plane through the grid curve and a point moved along the
                    // view direction from its first end. The plane therefore contains the grid and
                    // the viewing axis.
                    var gridPlane = Plane.CreateByThreePoints(gridCurve.GetEndPoint(0), gridCurve.GetEndPoint(1), XYZUtil.MovePointByVectorAndDistance(gridCurve.GetEndPoint(0), view.ViewDirection, 10));

                    // Find grid lines that draw strings should be tied to
                    if (view.UpDirection.IsParallel(XYZ.BasisZ))
                    {
                        if (LineUtil.DoPlaneAndLineIntersect(gridPlane, dimensionRefinery.Line))
                        {
                            resultingReferenceArray.Append(new Reference(gridDimElement.ModelElement.Element));
                        }
                    }
                    else
                    {
                        var result = dimensionRefinery.Line.Intersect(gridCurve, CurveIntersectResultOption.Detailed);
                        if (result.Result == SetComparisonResult.Overlap && result.GetOverlaps().Count != 0)
                        {
                            resultingReferenceArray.Append(new Reference(gridDimElement.ModelElement.Element));
                        }
                    }
                }
            }

            if (tieCondition == DimStringTieCondition.AllLevels || tieCondition == DimStringTieCondition.AllGridsAndLevels
              || tieCondition == DimStringTieCondition.HostedLevel)
            {
                // Levels are skipped only for a section view whose dimension line runs along the
                // view's right direction. In that case the line is horizontal and no level plane
                // would cross it.
                if (view.ViewType != ViewType.Section || !dimensionRefinery.Line.Direction.IsParallel(view.RightDirection))
                {
                    // Plan and elevation view types, and an empty levels list, bypass level
                    // references completely.
                    if (levels.Count != 0 && view.ViewType != ViewType.Elevation && view.ViewType != ViewType.FloorPlan && view.ViewType != ViewType.CeilingPlan && view.ViewType != ViewType.EngineeringPlan)
                    {
                        if (tieCondition == DimStringTieCondition.HostedLevel)
                        {
                            // HostedLevel adds just the base level of the dimensioned element's
                            // wall, and only when that wall's offset is zero.
                            var hostedLevelReference = GetHostedLevelReference(view, categoryId, dimensionRefinery, levels);
                            if (hostedLevelReference is not null)
                            {
                                resultingReferenceArray.Append(hostedLevelReference);
                            }
                        }
                        else
                        {
                            foreach (var level in levels)
                            {
                                var levelElement = level.ModelElement.Element as Level;

                                // The three points all sit at the level's project elevation, so
                                // the plane is horizontal at that height. An inclined dimension
                                // line that spans the elevation intersects it.
                                var levelPlane = Plane.CreateByThreePoints(
                                    new XYZ(0, 0, levelElement.ProjectElevation),
                                    new XYZ(0, 1, levelElement.ProjectElevation),
                                    new XYZ(1, 0, levelElement.ProjectElevation)
                                );

                                if (LineUtil.DoPlaneAndLineIntersect(levelPlane, dimensionRefinery.Line))
                                {
                                    resultingReferenceArray.Append(new Reference(levelElement));
                                }
                            }
                        }
                    }
                }
            }

            // Returns the caller's array, which now holds any references appended above.
            return referenceArray;
        }

        /// <summary>
        /// Finds the wall joined to the host wall of the first dimensioned door or window and
        /// returns one dimension reference on it. Returns null after logging a failed task when no
        /// usable wall exists.
        /// </summary>
        public static Reference GetClosestWallReference(View view, DimensionRefinery dimensionRefinery, DimElement gridDimElement, WallLocationReference wallLocationReference)
        {
            // Only the first dimensioned element is used. The precondition is that it is a
            // FamilyInstance whose host is a Wall.
            var firstElementBeingDimensioned = dimensionRefinery.ElementsBeingDimensioned.FirstOrDefault();

            if (firstElementBeingDimensioned?.ModelElement == null || firstElementBeingDimensioned.ModelElement.Element is not FamilyInstance doorOrWindow || doorOrWindow.Host is not Wall)
            {
                new TaskLog()
                {
                    ElementId = $"{view.Id}",
                    ElementName = view.Title ?? "",
                    ElementAction = ElementAction.DimensionTieCondition,
                    Status = Status.Failed,
                    Notes = "Only wall hosted categories can use the \"Tie To the Nearest Joined Wall\" option"
                }.Log();

                return null;
            }

            var wall = doorOrWindow.Host as Wall;
            // The out parameters for the start and end joined walls are not used here. Only the
            // combined list is filtered.
            var joinedWalls = WallUtil.GetJoinedWalls(wall, out var startJoinedWall, out var endJoinedWall);
            if (!joinedWalls.Any())
            {
                new TaskLog()
                {
                    ElementId = $"{view.Id} - Door or Window",
                    ElementName = view.Title + " - Door or Window",
                    ElementAction = ElementAction.DimensionTieCondition,
                    Status = Status.Failed,
                    Notes = "No Walls are joined to the hosted wall of the doors/windows"
                }.Log();

                return null;
            }

            // The angle between the wall's location curve and the dimension line is converted to
            // degrees and rounded to two places. For example, 90.003° rounds to 90.00 and is kept,
            // while 89.98° is dropped.
            var joinedWallsPerpendicularToDoorOrWindow = joinedWalls.Where(x => Math.Round(((LocationCurve)x.Location).Curve.Direction().AngleTo(dimensionRefinery.Line.Direction) * 180.0 / Math.PI, 2) == 90.0).ToList();
            if (!joinedWallsPerpendicularToDoorOrWindow.Any())
            {
                new TaskLog()
                {
                    ElementId = $"{view.Id} - Door or Window",
                    ElementName = view.Title + " - Door or Window",
                    ElementAction = ElementAction.DimensionTieCondition,
                    Status = Status.Failed,
                    Notes = "No Walls are perpendicular to the hosted wall of the doors/windows"
                }.Log();

                return null;
            }

            // Without a grid, list order decides. With a grid, the chosen wall's location curve
            // lies nearest the grid's first end point, which was flattened to the dimension line's
            // Z earlier.
            var closestJoinedWallPerpendicularToDoorOrWindow = gridDimElement == null
                ? joinedWallsPerpendicularToDoorOrWindow.FirstOrDefault()
                : joinedWallsPerpendicularToDoorOrWindow.OrderBy(x => ((LocationCurve)x.Location).Curve.Distance(gridDimElement.ElementCurve.GetEndPoint(0))).FirstOrDefault();

            var joinedWallDimElement = new List<DimElement>()
            {
                new DimElement(new ModelElement(closestJoinedWallPerpendicularToDoorOrWindow))
            };

            // The single requested wall location reference is passed as a one-entry array of its
            // int value. The first reference returned is taken, and an empty result is not checked
            // for before indexing.
            var wallLayerReferences = ArchitecturalReferenceExtractor.GetWallLayerDimensionReferences(view, dimensionRefinery, joinedWallDimElement, [(int)wallLocationReference], false);

            return wallLayerReferences[0];
        }

        /// <summary>
        /// Chooses the level the dimensioned element is based on, and returns a reference to it
        /// only when the element sits at zero offset from that level and the level is among
        /// levelsInView. Otherwise it returns null.
        /// </summary>
        public static Reference GetHostedLevelReference(View view, int categoryId, DimensionRefinery dimensionRefinery, List<DimElement> levelsInView)
        {
            var firstElementBeingDimensioned = dimensionRefinery.ElementsBeingDimensioned.FirstOrDefault();

            if (firstElementBeingDimensioned is null)
            {
                // A missing dimensioned element is a hard failure, raised as an exception rather
                // than a null result.
                throw new CYROREXException(Status.Failed, "Hosted Level could not be found.");
            }

            Wall doorOrWindowHostedWall = null;
            Level levelElement;
            // Conduits and conduit fittings take their level straight from the element's LevelId,
            // and an unset level throws.
            if (categoryId == (int)BuiltInCategory.OST_ConduitFitting || categoryId == (int)BuiltInCategory.OST_Conduit)
            {
                //Levels of the MEP ElementBeingDimensioned must be used
                var levelId = firstElementBeingDimensioned.ModelElement.Element.LevelId;

                if (levelId == ElementId.InvalidElementId)
                {
                    throw new CYROREXException(Status.Failed, "Hosted Level could not be found.");
                }

                levelElement = view.Document.GetElement(levelId) as Level;
            }
            else
            {
                ElementId levelIdOfWallOrMullion = null;

                if (firstElementBeingDimensioned.ModelElement?.Element is Wall wall)
                {
                    doorOrWindowHostedWall = wall;
                    // For a wall, the base constraint level comes first. The LevelId branch below
                    // can still replace it, because a wall also carries a LevelId.
                    levelIdOfWallOrMullion = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                }

                Wall mullionHostedWall = null;
                if (firstElementBeingDimensioned.ModelElement?.Element is Mullion mullion && mullion.Host is Wall wallInSystemFamily)
                {
                    mullionHostedWall = wallInSystemFamily;
                }

                // A mullion uses its curtain wall's base constraint, and that wall supplies the
                // base offset checked later.
                if (mullionHostedWall is not null)
                {
                    levelIdOfWallOrMullion = mullionHostedWall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                    doorOrWindowHostedWall = mullionHostedWall;
                }
                else if (firstElementBeingDimensioned.ModelElement?.Element.LevelId is not null
                  && firstElementBeingDimensioned.ModelElement.Element.LevelId != ElementId.InvalidElementId)
                {
                    levelIdOfWallOrMullion = firstElementBeingDimensioned.ModelElement.Element.LevelId;
                    // For a door or window, the element's own level is used, and its host wall
                    // supplies the offset check below.
                    if ((firstElementBeingDimensioned.ModelElement.Element as FamilyInstance)?.Host is Wall levelHostWall)
                    {
                        doorOrWindowHostedWall = levelHostWall;
                    }
                }
                else
                {
                    // The last source is the element's HostedElement, used when it is a wall.
                    if (firstElementBeingDimensioned.HostedElement is Wall hostedWall)
                    {
                        levelIdOfWallOrMullion = hostedWall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT).AsElementId();
                        doorOrWindowHostedWall = hostedWall;
                    }
                }

                // When no source gave a level id, it falls back to the level closest in height to
                // the element.
                if (levelIdOfWallOrMullion is null)
                {
                    levelIdOfWallOrMullion = GetNearestLevelToDimElement(firstElementBeingDimensioned, levelsInView);
                }


                if (levelIdOfWallOrMullion == ElementId.InvalidElementId || levelIdOfWallOrMullion is null)
                {
                    return null;
                }

                levelElement = view.Document.GetElement(levelIdOfWallOrMullion) as Level;
            }

            // No reference is returned unless both a level and a host wall were found.
            if (levelElement is not null && doorOrWindowHostedWall is not null)
            {
                //When base offset of the wall is **zero**, return the reference of the **level to which wall hosts to**
                var baseOffset = categoryId == (int)BuiltInCategory.OST_Walls || firstElementBeingDimensioned.ModelElement.Element is Mullion
                    ? doorOrWindowHostedWall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble()
                    : firstElementBeingDimensioned.ModelElement.Element.get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM).AsDouble();

                // The comparison is an exact zero, so an offset of 0.001 returns null.
                if (baseOffset == 0)
                {
                    // Levels are matched by UniqueId, so only a level shown in this view is
                    // returned.
                    var levelInViewElementIds = levelsInView.Select(x => x.ModelElement.Element.UniqueId);
                    if (levelInViewElementIds.Contains(levelElement.UniqueId))
                    {
                        return new Reference(levelElement);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the id of the level in levelsInView whose project elevation is closest to the
        /// element's height, or InvalidElementId when there is no element or the list is empty.
        /// </summary>
        private static ElementId GetNearestLevelToDimElement(DimElement dimElement, List<DimElement> levelsInView)
        {
            if (dimElement?.ModelElement?.Element == null || !levelsInView.Any())
            {
                return ElementId.InvalidElementId;
            }

            // The height is taken from the first source that exists, in this order: the element
            // point, the element curve's start, the location point, the location curve's start,
            // then the bounding-box midpoint. It stays at 0 when there is none.
            double elementZ = 0.0;
            if (dimElement.ElementPoint != null)
            {
                elementZ = dimElement.ElementPoint.Z;
            }
            else if (dimElement.ElementCurve != null)
            {
                elementZ = dimElement.ElementCurve.GetEndPoint(0).Z;
            }
            else if (dimElement.ModelElement.Element.Location is LocationPoint locationPoint)
            {
                elementZ = locationPoint.Point.Z;
            }
            else if (dimElement.ModelElement.Element.Location is LocationCurve locationCurve)
            {
                elementZ = locationCurve.Curve.GetEndPoint(0).Z;
            }
            else
            {
                // A null view asks for the model bounding box. For example, a box from Z 10 to Z
                // 20 gives a height of 15.
                var boundingBox = dimElement.ModelElement.Element.get_BoundingBox(null);
                if (boundingBox != null)
                {
                    elementZ = (boundingBox.Min.Z + boundingBox.Max.Z) / 2.0;
                }
            }

            _ = dimElement.ModelElement.IsLinkedElement;

            // For example, with levels at elevations 0 and 12 and an element at Z 5, the
            // differences are 5 and 7, so the level at 0 wins. OrderBy is stable, so on a tie the
            // earlier level in the list is chosen.
            var closestLevel = levelsInView
                .OrderBy(levelDimElement =>
                    Math.Abs((levelDimElement.ModelElement.Element as Level).ProjectElevation - elementZ))
                .FirstOrDefault();

            var closestLevelId = closestLevel?.ModelElement.Element.Id;
            // A null from the lookup becomes InvalidElementId, so callers check for one sentinel
            // value.
            closestLevelId ??= ElementId.InvalidElementId;
            return closestLevelId;
        }
    }
}
