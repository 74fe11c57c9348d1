/*
 * Builds lists of DimensionRefinery objects for elevation and section views. Each refinery pairs a
 * placement line with the DimElements it should measure, and covers one of these: levels,
 * casework, walls cut by a section, curtain walls, or wall-hosted doors and windows. All methods
 * are static and share no state, and none writes to the document. Each method returns a new list,
 * which is empty when nothing qualifies. CreateWallElevationDimensionRefineries hands each
 * qualifying curtain wall to either the mullion-width method or the curtain-grid method, depending
 * on the requested wall reference.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.ElevationSection
{
    /// <summary>
    /// Represents a class to extract architectural dimensions for an elevation view.
    /// </summary>
    public class DimensionRefineryElevationArchitectural : DimensionRefinery
    {
        /// <summary>
        /// Builds up to two vertical level dimensions, both placed to one side of the first level's
        /// datum curve. One is a chain through every level; the other (the spot-elevation option)
        /// measures only the lowest and highest level. The position of each option in the options
        /// list decides which line sits nearer the levels.
        /// </summary>
        public static List<DimensionRefinery> CreateLevelDimensionRefineries(View view, IList<ModelElement> elements, List<DimensionOption> options, double offset)
        {
            #region Dimension the levels

            #region Create Levels DimensionRefineries

            List<DimensionRefinery> levelsDimensionRefinery = new();

            // A null options list means both kinds are wanted, with the individual level chain
            // listed first.
            options ??= [DimensionOption.LevelIndividual, DimensionOption.SpotElevation];
            bool isLinear = options.Contains(DimensionOption.LevelIndividual);
            bool isSpotElevation = options.Contains(DimensionOption.SpotElevation);

            // An options list that names neither kind gives a logged warning and an empty result
            // rather than an exception.
            if (!isLinear && !isSpotElevation)
            {
                CYROREXLogger.Log(new TaskLog() { ElementId = $"{view.Id} - {-2000240}", ElementName = $"{view.Title} - Levels", ElementAction = ElementAction.DimensionsCreated, Status = Model.Logger.Status.Warning, Notes = "No dimension option was selected." });
                return levelsDimensionRefinery;
            }

            List<DimElement> levelElements = new();

            // Levels are sorted by ProjectElevation, so levelElements[0] is the lowest level and
            // Last() is the highest. The code reads levelElements[0] later, so at least one level
            // is expected here.
            foreach (Level level in elements.Select(l => l.Element as Level).OrderBy(x => x.ProjectElevation).ToList())
            {
                // Only the first view-specific datum curve of each level is used. It is reversed,
                // so GetEndPoint(0) further down is the original curve's end point.
                levelElements.Add(new DimElement(new ModelElement(level), level.GetCurvesInView(DatumExtentType.ViewSpecific, view).FirstOrDefault().CreateReversed()));
            }

            // The offset's size is raised to at least ten times the application's short curve
            // tolerance, and its sign is kept. If that product were 0.03, an offset of 0.01 would
            // become 0.03, -0.01 would become -0.03, and -5 would stay -5. This keeps the
            // placement point from landing on the level curve itself.
            var viewOffset = view.Document.Application.ShortCurveTolerance * 10;
            var actualOffset = Math.Max(Math.Abs(offset), viewOffset);
            var newOffset = offset < 0 ? -actualOffset : actualOffset;

            Curve curveOne = levelElements[0].ElementCurve;

            XYZ viewRight = view.RightDirection.Negate();
            XYZ dimensionDirection = XYZ.BasisZ.Negate();

            var sumOffset = newOffset;

            var offsetOne = sumOffset;
            var offsetTwo = offsetOne;
            var offsetThree = offsetOne;

            // When both kinds are requested, the option listed first stays at the base offset and
            // the other one moves out by diff. For example, with offset 3 and options
            // [LevelIndividual, SpotElevation], the chain sits at 3 and the spot line at 6. An
            // offset under 0.001 uses a fixed gap of 2 instead, since newOffset would then only be
            // the tolerance-sized minimum.
            if (isLinear && isSpotElevation)
            {
                double diff = Math.Abs(offset) < 0.001 ? 2 : newOffset;

                if (options.IndexOf(DimensionOption.LevelIndividual) < options.IndexOf(DimensionOption.SpotElevation))
                {
                    offsetThree = sumOffset + diff;
                }
                else
                {
                    offsetTwo = sumOffset + diff;
                }
            }

            if (isLinear)
            {
                // The placement point is the start of the reversed first level curve, moved
                // against the view's right direction. The line then points straight down with
                // length 1, so only its direction and position matter.
                XYZ p_a = XYZUtil.MovePointByVectorAndDistance(curveOne.GetEndPoint(0), viewRight, offsetTwo);
                Line l_a = Line.CreateBound(p_a, XYZUtil.MovePointByVectorAndDistance(p_a, dimensionDirection, 1));

                levelsDimensionRefinery.Add(new DimensionRefinery(l_a, levelElements));
            }

            // The overall level dimension is only made with three or more levels. With exactly
            // two, it would repeat the chain's single segment.
            if (isSpotElevation && levelElements.Count > 2)
            {
                List<DimElement> spotElevationDimElements = new();
                spotElevationDimElements.Add(levelElements.First());
                spotElevationDimElements.Add(levelElements.Last());

                XYZ p_b = XYZUtil.MovePointByVectorAndDistance(curveOne.GetEndPoint(0), viewRight, offsetThree);
                Line l_b = Line.CreateBound(p_b, XYZUtil.MovePointByVectorAndDistance(p_b, dimensionDirection, 1));

                levelsDimensionRefinery.Add(new DimensionRefinery(l_b, spotElevationDimElements));
            }

            #endregion Create Levels DimensionRefineries

            #endregion Dimension the levels

            return levelsDimensionRefinery;
        }

        /// <summary>
        /// For each casework group, builds a horizontal line below the lower cabinets, a horizontal
        /// line above the upper cabinets, and one vertical line beside the group. Cabinets are
        /// sorted into upper and lower by their type name alone.
        /// </summary>
        public static List<DimensionRefinery> CreateCaseworkDimensionRefineries(View view, IList<ModelElement> elements)
        {
            #region Create Casework DimensionRefineries

            List<DimensionRefinery> dimensionRefinery = new();

            var caseWorkGroup = DimElement.CreateAndGroupCaseworkDimElements(view, elements);

            foreach (var item in caseWorkGroup)
            {
                List<DimElement> upperCabinets = new();
                List<DimElement> lowerCabinets = new();

                foreach (var dimElement in item)
                {
                    if (dimElement.ModelElement.IsLinkedElement)
                    {
                        var linkDoc = dimElement.ModelElement.RevitLinkInstance.GetLinkDocument();
                        // A type name containing "UPPER" in any case marks an upper cabinet. For a
                        // linked element, the type is looked up in the link document. When that
                        // document is null, the element goes to the upper list.
                        if (linkDoc is not null && !linkDoc.GetElement(dimElement.ModelElement.Element.GetTypeId()).Name.ToUpper().Contains("UPPER"))
                        {
                            lowerCabinets.Add(dimElement);
                        }
                        else
                        {
                            upperCabinets.Add(dimElement);
                        }
                    }
                    else
                    {
                        if (!view.Document.GetElement(dimElement.ModelElement.Element.GetTypeId()).Name.ToUpper().Contains("UPPER"))
                        {
                            lowerCabinets.Add(dimElement);
                        }
                        else
                        {
                            upperCabinets.Add(dimElement);
                        }
                    }
                }

                if (lowerCabinets.Count >= 1)
                {
                    // The lower line starts 2 units below the first lower cabinet's ElementPoint
                    // and runs along the view's right direction. The order inside the group
                    // therefore decides its height.
                    XYZ lowerCabinetStartPoint = XYZUtil.MovePointByVectorAndDistance(lowerCabinets[0].ElementPoint, XYZ.BasisZ.Negate(), 2);
                    Line lowerCabinetBaseLine = Line.CreateBound(lowerCabinetStartPoint, XYZUtil.MovePointByVectorAndDistance(lowerCabinetStartPoint, view.RightDirection, 1));
                    dimensionRefinery.Add(new DimensionRefinery(lowerCabinetBaseLine, lowerCabinets));
                }

                if (upperCabinets.Count >= 1)
                {
                    // The upper line starts 2 units above the view-space bounding box maximum of
                    // the first upper cabinet. That puts it over the cabinet's top.
                    XYZ upperCabinetBoundingBoxMaxPoint = upperCabinets[0].ModelElement.Element.get_BoundingBox(view).Max;
                    XYZ upperCabinetStartPoint = XYZUtil.MovePointByVectorAndDistance(upperCabinetBoundingBoxMaxPoint, XYZ.BasisZ, 2);
                    Line upperCabinetBaseLine = Line.CreateBound(upperCabinetStartPoint, XYZUtil.MovePointByVectorAndDistance(upperCabinetStartPoint, view.RightDirection, 1));

                    dimensionRefinery.Add(new DimensionRefinery(upperCabinetBaseLine, upperCabinets));
                }

                if (item.Count >= 1)
                {
                    XYZ viewOriging = view.Origin;

                    // First finds the largest distance from the view origin among the group's
                    // points. It then sets viewPoint that far from the origin along the view's
                    // left. The item chosen next is the one whose point, with Z dropped to 0, is
                    // farthest from viewPoint.
                    double maxDistance = item.Max(x => x.ElementPoint.DistanceTo(viewOriging));

                    XYZ viewPoint = XYZUtil.MovePointByVectorAndDistance(view.Origin, view.RightDirection.Negate(), maxDistance);

                    maxDistance = item.Max(x => new XYZ(x.ElementPoint.X, x.ElementPoint.Y, 0).DistanceTo(viewPoint));

                    // The comparison is an exact equality with the maximum just computed from the
                    // same expression, so it matches at least one item. If several items tie, the
                    // first one wins.
                    var maxItem = item.FirstOrDefault(x => new XYZ(x.ElementPoint.X, x.ElementPoint.Y, 0).DistanceTo(viewPoint) == maxDistance);

                    // The model bounding box (null view) is in the linked file's coordinates for a
                    // linked element. The next step moves it into the host document through the
                    // title@instance-id key.
                    var maxItemBoxMaxPoint = maxItem.ModelElement.Element.get_BoundingBox(null).Max;

                    if (maxItem.ModelElement.IsLinkedElement)
                    {
                        maxItemBoxMaxPoint = CommandHelpers.TransformPointToCurrentDocumentCoordinates(maxItemBoxMaxPoint, view.Document, $"{maxItem.ModelElement.Element.Document.Title}@{maxItem.ModelElement.RevitLinkInstance.Id}");
                    }

                    // The vertical line starts 2 units to the right of the chosen item's box
                    // maximum and points up, beside the whole group.
                    XYZ maxItemBoxMaxPointOffset = XYZUtil.MovePointByVectorAndDistance(maxItemBoxMaxPoint, view.RightDirection, 2);
                    DimensionRefinery maxLevel = new DimensionRefinery(Line.CreateBound(maxItemBoxMaxPointOffset, XYZUtil.MovePointByVectorAndDistance(maxItemBoxMaxPointOffset, XYZ.BasisZ, 1)), item);
                    // Every item is switched to bottom references. These are the same DimElement
                    // instances placed in the upper and lower lists above, so the setting is
                    // carried on those objects too.
                    foreach (var dim in item)
                    {
                        dim.FamilyInstanceReferenceType = FamilyInstanceReferenceType.Bottom;
                    }
                    dimensionRefinery.Add(maxLevel);
                }
            }

            #endregion Create Casework DimensionRefineries

            return dimensionRefinery;
        }

        /// <summary>
        /// Dimensions the faces of walls cut by the section, as one vertical chain with one
        /// reference per distinct face height. When there are more than two such faces, it adds an
        /// overall dimension from the lowest face to the highest.
        /// </summary>
        public static List<DimensionRefinery> CreateWallSectionDimensionRefineries(View view, IList<ModelElement> wallElements, double offset)
        {
            List<DimensionRefinery> wallDimensionRefinery = new();

            IList<Wall> walls = new List<Wall>();

            foreach (ModelElement item in wallElements)
            {
                // Only walls with a location curve running along the view direction are kept.
                // These are walls that pass through the section rather than lie in it.
                if (item.Element is Wall wall)
                {
                    if (wall.Location is LocationCurve locationCurve)
                    {
                        if (view.ViewDirection.IsParallel(locationCurve.Curve.Direction()))
                        {
                            walls.Add(wall);
                        }
                    }
                }
            }

            //Plane is created in the center horizontally.
            Plane customPlane = Plane.CreateByThreePoints(view.Origin, XYZUtil.MovePointByVectorAndDistance(view.Origin, view.RightDirection, 1), XYZUtil.MovePointByVectorAndDistance(view.Origin, view.UpDirection, 1));

            List<Wall> intersectedWalls = new();

            foreach (Wall item in walls)
            {
                if (item.Location is LocationCurve locationCurve)
                {
                    // The location curve is cast to Line, so the intersection test receives null
                    // for an arc-shaped wall.
                    if (LineUtil.DoPlaneAndLineIntersect(customPlane, locationCurve.Curve as Line))
                    {
                        intersectedWalls.Add(item);
                    }
                }
            }

            if (intersectedWalls.Count == 0)
            {
                return wallDimensionRefinery;
            }

            // ComputeReferences is needed so the faces collected below can serve as dimension
            // references. IncludeNonVisibleObjects also brings hidden geometry into the solids
            // loop.
            Options wallOptions = new();
            wallOptions.ComputeReferences = true;
            wallOptions.IncludeNonVisibleObjects = true;
            var wallDimElements = new List<DimElement>();
            var checkY = new List<double>();

            //We check the intersection based on the location of the wall in relation to the center of the view.
            foreach (Wall wall in intersectedWalls)
            {
                foreach (GeometryObject gObj in wall.get_Geometry(wallOptions))
                {
                    if (gObj is Solid solid)
                    {
                        // The face search runs once for each element solid of a non-curtain wall.
                        // A wall with several solids therefore revisits the same faces, and the
                        // checkY test below keeps those repeats out.
                        if (gObj.IsElementGeometry && solid != null)
                        {
                            if (wall.WallType.Kind != WallKind.Curtain)
                            {
                                WallUtil.GetWallFaces(wall, out List<Face> wallFaces, out _, out _);

                                foreach (Face cFace in wallFaces)
                                {
                                    bool foundFace = false;

                                    XYZ resultPoint = null;
                                    // A face qualifies when any straight, non-cyclic edge runs
                                    // along the view direction and crosses the view plane. Its
                                    // point is the face evaluated at the centre of its UV bounding
                                    // box.
                                    foreach (EdgeArray cEdgeArray in cFace.EdgeLoops)
                                    {
                                        foreach (Edge cEdge in cEdgeArray)
                                        {
                                            Curve curve = cEdge.AsCurve();
                                            if (curve is null)
                                            {
                                                continue;
                                            }
                                            XYZ direction = curve.Direction();

                                            if (curve.IsCyclic == true)
                                            {
                                                continue;
                                            }
                                            if (direction.IsParallel(view.ViewDirection) && LineUtil.DoPlaneAndLineIntersect(customPlane, curve as Line))
                                            {
                                                if (resultPoint == null)
                                                {
                                                    BoundingBoxUV bbox_f = cFace.GetBoundingBox();

                                                    UV center_uv = new(
                                                        (bbox_f.Min.U + bbox_f.Max.U) / 2,
                                                        (bbox_f.Min.V + bbox_f.Max.V) / 2);

                                                    resultPoint = cFace.Evaluate(center_uv);
                                                }

                                                foundFace = true;
                                                break;
                                            }
                                        }

                                        if (foundFace)
                                        {
                                            break;
                                        }
                                    }

                                    if (foundFace && resultPoint is not null)
                                    {
                                        // Faces are grouped by Z rounded to two decimals, and only
                                        // the first face at each height is kept, across all walls.
                                        // For example, faces at Z 10.004 and 10.001 both round to
                                        // 10.00, so the second one is dropped.
                                        double yForCheck = Math.Round(resultPoint.Z, 2);

                                        if (!checkY.Contains(yForCheck))
                                        {
                                            wallDimElements.Add(new DimElement(new ModelElement(wall), cFace) { ElementPoint = resultPoint });
                                            checkY.Add(yForCheck);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // At least two distinct heights are needed for a dimension segment.
            if (wallDimElements.Count <= 1)
            {
                return wallDimensionRefinery;
            }

            XYZ startPoint;
            XYZ endPoint;
            //The wall base lines are projected.
            if (intersectedWalls.Count == 1)
            {
                LocationCurve location = intersectedWalls[0].Location as LocationCurve;
                // With a single cut wall, the line is placed from that wall's location start point
                // projected onto the view plane.
                startPoint = customPlane.ProjectOnto(location.Curve.GetEndPoint(0));
            }
            else
            {
                List<XYZ> projectedPoints = new();

                foreach (var item in intersectedWalls)
                {
                    LocationCurve locationCurve = item.Location as LocationCurve;
                    projectedPoints.Add(customPlane.ProjectOnto(locationCurve.Curve.GetEndPoint(0)));
                }

                XYZ direction = view.ViewDirection;

                // With several walls, the extreme projected start point is chosen. When the
                // rounded X of the view direction is not zero, the smallest X is used for a
                // non-negative value and the largest X for a negative value. Otherwise the rounded
                // X is zero, so checkZ >= 0 always holds there and the smallest Y is taken.
                if (Math.Round(direction.X, 1) != 0)
                {
                    double checkZ = Math.Round(direction.X, 1);
                    if (checkZ >= 0)
                    {
                        startPoint = projectedPoints.FirstOrDefault(x => x.X.Equals(projectedPoints.Select(y => y.X).Min()));
                    }
                    else
                    {
                        startPoint = projectedPoints.FirstOrDefault(x => x.X.Equals(projectedPoints.Select(y => y.X).Max()));
                    }
                }
                else
                {
                    double checkZ = Math.Round(direction.X, 1);
                    if (checkZ >= 0)
                    {
                        startPoint = projectedPoints.FirstOrDefault(x => x.Y.Equals(projectedPoints.Select(y => y.Y).Min()));
                    }
                    else
                    {
                        startPoint = projectedPoints.FirstOrDefault(x => x.Y.Equals(projectedPoints.Select(y => y.Y).Max()));
                    }
                }
            }

            //A starting point is offset from the wall.
            endPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, view.RightDirection, offset);

            //The vertical dimension line is made
            XYZ wallDimLinePt = new(endPoint.X, endPoint.Y, checkY.Min() - 10);
            Line wall_dim_line = Line.CreateBound(wallDimLinePt, new XYZ(wallDimLinePt.X, wallDimLinePt.Y, checkY.Max() + 0.5));

            DimensionRefinery dimensionRefineriesWalls = new DimensionRefinery(wall_dim_line, wallDimElements);
            wallDimensionRefinery.Add(dimensionRefineriesWalls);

            if (wallDimElements.Count > 2)
            {
                // The overall line sits 1.5 units further along the view's right than the chain
                // line. It takes the faces with the highest and lowest ElementPoint Z, and the
                // first one found wins on a tie.
                XYZ endPt = XYZUtil.MovePointByVectorAndDistance(wallDimLinePt, view.RightDirection, 1.5);
                Line dim_overall = Line.CreateBound(endPt, XYZUtil.MovePointByVectorAndDistance(endPt, XYZ.BasisZ, 1));

                var overallDimElements = new List<DimElement>();
                var maxDim = wallDimElements.FirstOrDefault(x => x.ElementPoint.Z.Equals(wallDimElements.Select(y => y.ElementPoint.Z).Max()));
                var minDim = wallDimElements.FirstOrDefault(x => x.ElementPoint.Z.Equals(wallDimElements.Select(y => y.ElementPoint.Z).Min()));

                overallDimElements.Add(maxDim);
                overallDimElements.Add(minDim);

                DimensionRefinery overallRefinery = new DimensionRefinery(dim_overall, overallDimElements)
                {
                    Settings = { DimensionOption = DimensionOption.SectionWallOpenings }
                };

                wallDimensionRefinery.Add(overallRefinery);
            }

            return wallDimensionRefinery;
        }

        /// <summary>
        /// Collects the curtain walls lying in the view plane, meaning their location curve is
        /// parallel to the view's right direction. It builds each wall's refineries by mullion
        /// widths or by curtain grid. Any other wall kind or orientation is ignored.
        /// </summary>
        public static List<DimensionRefinery> CreateWallElevationDimensionRefineries(View view, IList<ModelElement> wallElements, WallLocationReference wallReference, double offset)
        {
            List<DimensionRefinery> wallDimensionRefinery = new();

            IList<DimElement> curWallDimElements = new List<DimElement>();

            foreach (ModelElement item in wallElements)
            {
                if (item.Element is Wall wall)
                {
                    if (wall.Location is LocationCurve locationCurve)
                    {
                        if (view.RightDirection.IsParallel(locationCurve.Curve.Direction())
                            && locationCurve.Curve.Direction().IsParallel(view.RightDirection) && wall.WallType.Kind == WallKind.Curtain)
                        {
                            curWallDimElements.Add(new CurtainWallDimElement(wall, locationCurve.Curve));
                        }
                    }
                }
            }

            if (curWallDimElements.Count == 0)
            {
                return wallDimensionRefinery;
            }

            foreach (DimElement dim in curWallDimElements)
            {
                CurtainWallDimElement cwDim = dim as CurtainWallDimElement;

                if (cwDim != null)
                {
                    if (wallReference == WallLocationReference.ElevationMullionWidths)
                    {
                        // The same offset is passed as both the distance from the wall and the
                        // overall distance. The overall line therefore sits twice as far out as
                        // the detail line.
                        wallDimensionRefinery.AddRange(CreateWallElevationMullionWidthRefineries(cwDim, offset, offset));
                    }
                    else
                    {
                        wallDimensionRefinery.AddRange(CreateWallElevationCurtainGridRefineries(cwDim, offset, offset));
                    }
                }
            }

            return wallDimensionRefinery;
        }

        /// <summary>
        /// Create mullion width refinery.
        /// </summary>
        /// <param name="curtainWallDimElement"></param>
        /// <param name="distanceFromWall"></param>
        /// <param name="overallDistance"></param>
        public static List<DimensionRefinery> CreateWallElevationMullionWidthRefineries(CurtainWallDimElement curtainWallDimElement, double distanceFromWall, double overallDistance)
        {
            List<DimensionRefinery> dimensionRefineries = new();

            //Vertical Dimension One

            XYZ mullionVerPoint = XYZUtil.MovePointByVectorAndDistance(curtainWallDimElement.WallTopCurve.GetEndPoint(0), XYZ.BasisZ, distanceFromWall);
            // The vertical-mullion line starts distanceFromWall above the start of the wall's top
            // curve. It runs along the location curve for its full length. For example, a distance
            // of 2 puts it 2 units above that point.
            Line mullionVerOrientLine = Line.CreateBound(mullionVerPoint, XYZUtil.MovePointByVectorAndDistance(mullionVerPoint, curtainWallDimElement.ElementCurve.Direction(), curtainWallDimElement.ElementCurve.Length));

            dimensionRefineries.Add(new DimensionRefinery(mullionVerOrientLine, curtainWallDimElement.FinalVerticalMullions
                .Select(x => new DimElement(new ModelElement(x.Mullion), false) as DimElement).ToList()));

            #region Vertical Dimension Two

            if (curtainWallDimElement.FinalVerticalMullions.Count > 2)
            {
                // The overall line is a further overallDistance above the chain line. With both
                // distances equal to 2, it sits 4 units above the top curve.
                XYZ curtainGridVerOverallPt = XYZUtil.MovePointByVectorAndDistance(mullionVerPoint, XYZ.BasisZ, overallDistance);
                Line curtainGridVerOverallLine = Line.CreateBound(curtainGridVerOverallPt, XYZUtil.MovePointByVectorAndDistance(curtainGridVerOverallPt, curtainWallDimElement.ElementCurve.Direction(), curtainWallDimElement.ElementCurve.Length));

                var verOverallDims = new List<DimElement>();

                // The extreme mullions are found by Y when the top curve runs along Y, and by X
                // otherwise. A wall running along both axes at an angle is therefore still ranked
                // by X only.
                if (curtainWallDimElement.WallTopCurve.Direction().IsParallel(XYZ.BasisY))
                {
                    var yValue = curtainWallDimElement.FinalVerticalMullions.Select(x => x.MullionPoint.Y).ToList();
                    verOverallDims.Add(new DimElement(new ModelElement(curtainWallDimElement.FinalVerticalMullions.FirstOrDefault(x => x.MullionPoint.Y.Equals(yValue.Max())).Mullion), false) as DimElement);
                    verOverallDims.Add(new DimElement(new ModelElement(curtainWallDimElement.FinalVerticalMullions.FirstOrDefault(x => x.MullionPoint.Y.Equals(yValue.Min())).Mullion), false) as DimElement);
                }
                else
                {
                    var xValue = curtainWallDimElement.FinalVerticalMullions.Select(x => x.MullionPoint.X).ToList();
                    verOverallDims.Add(new DimElement(new ModelElement(curtainWallDimElement.FinalVerticalMullions.FirstOrDefault(x => x.MullionPoint.X.Equals(xValue.Max())).Mullion), false) as DimElement);
                    verOverallDims.Add(new DimElement(new ModelElement(curtainWallDimElement.FinalVerticalMullions.FirstOrDefault(x => x.MullionPoint.X.Equals(xValue.Min())).Mullion), false) as DimElement);
                }

                dimensionRefineries.Add(new DimensionRefinery(curtainGridVerOverallLine, verOverallDims));
            }

            #endregion Vertical Dimension Two

            #region Horizontal Dimension One

            // The horizontal-mullion line starts distanceFromWall past the end of the top curve,
            // along that curve's direction. It rises WHeight units from there.
            XYZ mullionHorPoint = XYZUtil.MovePointByVectorAndDistance(curtainWallDimElement.WallTopCurve.GetEndPoint(1), curtainWallDimElement.WallTopCurve.Direction(), distanceFromWall);
            Line mullionHorOrientLine = Line.CreateBound(mullionHorPoint, XYZUtil.MovePointByVectorAndDistance(mullionHorPoint, XYZ.BasisZ, curtainWallDimElement.WHeight));

            dimensionRefineries.Add(new DimensionRefinery(mullionHorOrientLine, curtainWallDimElement.FinalHorizontalMullions
                .Select(x => new DimElement(new ModelElement(x.Mullion), false) as DimElement).ToList()));

            #endregion Horizontal Dimension One

            #region Horizontal Dimension Two

            if (curtainWallDimElement.FinalHorizontalMullions.Count > 2)
            {
                XYZ curtainGridHorOverallPt = XYZUtil.MovePointByVectorAndDistance(mullionHorPoint, curtainWallDimElement.WallTopCurve.Direction(), overallDistance);
                Line curtainGridHorOverallLine = Line.CreateBound(curtainGridHorOverallPt, XYZUtil.MovePointByVectorAndDistance(curtainGridHorOverallPt, XYZ.BasisZ, curtainWallDimElement.WHeight));

                // The overall horizontal dimension takes only the highest and lowest horizontal
                // mullions by MullionPoint Z. It is tagged CurtainWallDimension so it can be told
                // apart from the chains.
                DimensionRefinery curtainGridHorOverallDimRefinery = new(curtainGridHorOverallLine,
                    [new DimElement(new ModelElement(curtainWallDimElement.FinalHorizontalMullions.FirstOrDefault(x => x.MullionPoint.Z.Equals(curtainWallDimElement.FinalHorizontalMullions.Select(j => j.MullionPoint.Z).Max())).Mullion), false),
                    new DimElement(new ModelElement(curtainWallDimElement.FinalHorizontalMullions.FirstOrDefault(x => x.MullionPoint.Z.Equals(curtainWallDimElement.FinalHorizontalMullions.Select(j => j.MullionPoint.Z).Min())).Mullion), false)])
                {
                    Settings = { DimensionOption = DimensionOption.CurtainWallDimension }
                };
                dimensionRefineries.Add(curtainGridHorOverallDimRefinery);
            }

            #endregion Horizontal Dimension Two

            return dimensionRefineries;
        }

        /// <summary>
        /// Create curtain grid refinery.
        /// </summary>
        /// <param name="curtainWallDimElement"></param>
        /// <param name="distanceFromWall"></param>
        /// <param name="overallDistance"></param>
        public static List<DimensionRefinery> CreateWallElevationCurtainGridRefineries(CurtainWallDimElement curtainWallDimElement, double distanceFromWall, double overallDistance)
        {
            List<DimensionRefinery> dimensionRefineries = new();

            Options curWallOptions = new();
            curWallOptions.ComputeReferences = true;
            curWallOptions.IncludeNonVisibleObjects = true;

            // The outer faces serve as the boundaries of the vertical chain and the inner faces as
            // the boundaries of the horizontal chain.
            var gridFaces = DimensionRefineryHelper.GetOverallCurtainWallFaces(curtainWallDimElement.ModelElement.Element);

            List<Face> verticalCurWallFaces = gridFaces.outer;
            List<Face> horizontalCurWallFaces = gridFaces.inner;

            #region Vertical Dimension One

            XYZ curtainGridVerPoint = XYZUtil.MovePointByVectorAndDistance(curtainWallDimElement.WallTopCurve.GetEndPoint(0), XYZ.BasisZ, distanceFromWall);
            Line curtainGridVerOrientLine = Line.CreateBound(curtainGridVerPoint, XYZUtil.MovePointByVectorAndDistance(curtainGridVerPoint, curtainWallDimElement.ElementCurve.Direction(), curtainWallDimElement.ElementCurve.Length));

            // Grid lines and wall faces are both given the curtain wall as HostedElement, so every
            // reference in the chain is tied to the same host.
            var verCurtainDimEleList = curtainWallDimElement.VerticalCurtainGridLines.Select(x => new DimElement(new ModelElement(x), false) { HostedElement = curtainWallDimElement.ModelElement.Element } as DimElement).ToList();
            var verCurWallFaces = verticalCurWallFaces.Select(x => new DimElement(curtainWallDimElement.ModelElement, x) { HostedElement = curtainWallDimElement.ModelElement.Element } as DimElement).ToList();

            verCurtainDimEleList.AddRange(verCurWallFaces);

            dimensionRefineries.Add(new DimensionRefinery(curtainGridVerOrientLine, verCurtainDimEleList));

            #endregion Vertical Dimension One

            #region Vertical Dimension Two

            // The overall vertical dimension uses the wall faces only, without grid lines. It is
            // made only when there is at least one vertical grid line.
            if (curtainWallDimElement.VerticalCurtainGridLines.Count >= 1)
            {
                XYZ curtainGridVerOverallPt = XYZUtil.MovePointByVectorAndDistance(curtainGridVerPoint, XYZ.BasisZ, overallDistance);
                Line curtainGridVerOverallLine = Line.CreateBound(curtainGridVerOverallPt, XYZUtil.MovePointByVectorAndDistance(curtainGridVerOverallPt, curtainWallDimElement.ElementCurve.Direction(), curtainWallDimElement.ElementCurve.Length));

                DimensionRefinery curtainGridVerOverallDimRefinery = new DimensionRefinery(curtainGridVerOverallLine, verCurWallFaces)
                {
                    Settings = { DimensionOption = DimensionOption.CurtainWallDimension }
                };
                dimensionRefineries.Add(curtainGridVerOverallDimRefinery);
            }

            #endregion Vertical Dimension Two

            #region Horizontal Dimension One

            // Unlike the mullion method, the horizontal line starts from the end of the location
            // curve rather than the top curve. It then moves along the curve by distanceFromWall
            // and rises WHeight.
            XYZ curtainGridHorPoint = XYZUtil.MovePointByVectorAndDistance(curtainWallDimElement.ElementCurve.GetEndPoint(1), curtainWallDimElement.ElementCurve.Direction(), distanceFromWall);
            Line curtainGridHorOrientLine = Line.CreateBound(curtainGridHorPoint, XYZUtil.MovePointByVectorAndDistance(curtainGridHorPoint, XYZ.BasisZ, curtainWallDimElement.WHeight));

            var horCurtainDimEleList = curtainWallDimElement.HorizontalCurtainGridLines.Select(x => new DimElement(new ModelElement(x), false) { HostedElement = curtainWallDimElement.ModelElement.Element } as DimElement).ToList();
            var horCurWallFaces = horizontalCurWallFaces.Select(x => new DimElement(curtainWallDimElement.ModelElement, x) { HostedElement = curtainWallDimElement.ModelElement.Element } as DimElement).ToList();

            horCurtainDimEleList.AddRange(horCurWallFaces);

            #endregion Horizontal Dimension One

            #region Horizontal Dimension Two

            if (curtainWallDimElement.HorizontalCurtainGridLines.Count >= 1)
            {
                XYZ curtainGridHorOverallPt = XYZUtil.MovePointByVectorAndDistance(curtainGridHorPoint, curtainWallDimElement.ElementCurve.Direction(), overallDistance);
                Line curtainGridHorOverallLine = Line.CreateBound(curtainGridHorOverallPt, XYZUtil.MovePointByVectorAndDistance(curtainGridHorOverallPt, XYZ.BasisZ, curtainWallDimElement.WHeight));

                DimensionRefinery curtainGridHorOverallDimRefinery = new DimensionRefinery(curtainGridHorOverallLine, horCurWallFaces)
                {
                    Settings = { DimensionOption = DimensionOption.CurtainWallDimension }
                };
                dimensionRefineries.Add(curtainGridHorOverallDimRefinery);
            }

            #endregion Horizontal Dimension Two

            // The horizontal chain is added after the overall refineries, so it comes last in the
            // returned list.
            dimensionRefineries.Add(new DimensionRefinery(curtainGridHorOrientLine, horCurtainDimEleList));

            return dimensionRefineries;
        }

        /// <summary>
        /// For each wall-hosted family instance with a point location, builds a horizontal line
        /// above the instance's top edge and a vertical line beside it. Each of the two refineries
        /// references only that instance.
        /// </summary>
        public static List<DimensionRefinery> CreateDoorAndWindowsDimensionRefineriesInElevation(View view, IList<ModelElement> elements, double offsetFromElement)
        {
            List<DimensionRefinery> dimensionRefineries = new();

            foreach (ModelElement item in elements)
            {
                LocationCurve wallLocationCurve = null;

                // Elements that are not point-located family instances hosted by a wall, and hosts
                // without a location curve, are skipped.
                if (item.Element is FamilyInstance hostedElement && hostedElement.Location is LocationPoint locationPoint && hostedElement.Host is Wall wall)
                {
                    wallLocationCurve = wall.Location as LocationCurve;
                    if (wallLocationCurve is null)
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }

                // Only walls lying in the view, parallel to its right direction and not cyclic,
                // are handled. Instances in other walls get no dimensions.
                if (wallLocationCurve.Curve.Direction().IsParallel(view.RightDirection) && wallLocationCurve.Curve.IsCyclic == false)
                {
                    WallUtil.GetWallEdges(wall, out List<Edge> wallEdgesBottom, out List<Edge> wallEdgesTop);

                    // The top edge of the opening is looked up from the wall's bottom edges. When
                    // none is found, the instance is skipped.
                    var closestElementTopEdge = FamilyInstanceReferenceExtractor.GetFamilyInstanceTopWallEdge(view, hostedElement, wallEdgesBottom);

                    if (closestElementTopEdge is null)
                    {
                        continue;
                    }

                    XYZ offsetTopPoint = XYZUtil.MovePointByVectorAndDistance(closestElementTopEdge.Midpoint(), XYZ.BasisZ, offsetFromElement);

                    Line wireLine = Line.CreateBound(XYZUtil.MovePointByVectorAndDistance(
                           offsetTopPoint, view.RightDirection,
                                                    closestElementTopEdge.Length / 2),
                                                XYZUtil.MovePointByVectorAndDistance(
                            offsetTopPoint, view.RightDirection.Negate(), closestElementTopEdge.Length / 2));

                    // The vertical line's length is the distance from the instance's location
                    // point to the top edge midpoint. It starts offsetFromElement plus half the
                    // edge length to the right of that midpoint, which is 2.5 in the example
                    // above, and runs down.
                    double verticalLength = locationPoint.Point.DistanceTo(closestElementTopEdge.Midpoint());

                    XYZ verticalWireLinePoint = XYZUtil.MovePointByVectorAndDistance(
                        closestElementTopEdge.Midpoint(), view.RightDirection,
                        offsetFromElement + (closestElementTopEdge.Length / 2));

                    Line verticalWireLine = Line.CreateBound(verticalWireLinePoint,
                        XYZUtil.MovePointByVectorAndDistance(verticalWireLinePoint, XYZ.BasisZ.Negate(), verticalLength));

                    // A separate DimElement is created for each line, although both wrap the same
                    // instance.
                    dimensionRefineries.Add(new DimensionRefinery(wireLine, [new DimElement(new ModelElement(hostedElement))]));
                    dimensionRefineries.Add(new DimensionRefinery(verticalWireLine, [new DimElement(new ModelElement(hostedElement))]));
                }
            }

            return dimensionRefineries;
        }
    }
}
