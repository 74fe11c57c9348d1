using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Helpers;
namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Plan
{
    /// <summary>
    /// Plan dimensioning for structural foundations and slab-like elements, split by element kind
    /// into face-edge dimensioning and family-instance grouping.
    /// </summary>
    public class DimensionRefineryPlanStructural : DimensionRefinery
    {
        /// <summary>
        /// Provides a list of Dimension Refineries for Structural Foundations(old-Family StructuralFoundations) in the active view.
        /// </summary>
        /// <param name="view">Active view</param>
        /// <param name="elements">Filtered structural foundations</param>
        /// <param name="references">Selected references for dimensioning</param>
        /// <param name="dimensionOffset">Dimension line offset</param>
        /// <param name="groupDimOption">Grouping option for coplanar structural foundations</param>
        /// <param name="groupProximityDistance">Proximity distance for grouping coplanar structural foundations</param>
        /// <param name="groupedDirectionToleranceDistance">DirectionTolerance (centers)</param>
        /// <param name="customReferences">Custom references</param>
        /// <returns>List of Dimension Refineries</returns>
        public static List<DimensionRefinery> CreateStructuralFoundationDimensionRefineries(View view,
           IList<ModelElement> elements,
           List<int> references,
           double dimensionOffset, DimensionGroupOption groupDimOption,
           double groupProximityDistance,
           double groupedDirectionToleranceDistance, List<string> customReferences, DimensionReferenceType referenceType = DimensionReferenceType.ByReferencePlanes)
        {
            var result = new List<DimensionRefinery>();

            var standardGeomElements = new List<ModelElement>();
            var structuralFoundation = new List<ModelElement>();
            //filter elements between Floors/WallFoundations and FamilyInstances with standard geometry
            foreach (var elem in elements)
            {
                // Family instances go to the grouping routine, which honours the reference
                // options; floors and wall foundations are dimensioned by their edges regardless
                // of those options. Other element types are dropped without a log entry.
                if (elem.Element is FamilyInstance)
                {
                    standardGeomElements.Add(elem);
                }
                else if (elem.Element is Floor || elem.Element is WallFoundation)
                {
                    structuralFoundation.Add(elem);
                }
            }
            //Floor or WallFoundation doesn't matter having rule strong/weak/centerline/opening
            result.AddRange(CreateFloorOrCeilingsDimensionRefineries(view, structuralFoundation, dimensionOffset, BuiltInCategory.OST_StructuralFoundation));
            result.AddRange(DimensionRefineryPlanUtilities.CreateFamilyInstanceWithGroupingDimensionRefineries(view,
                standardGeomElements, references, dimensionOffset, groupDimOption,
                groupProximityDistance, groupedDirectionToleranceDistance, customReferences, referenceType));
            return result;
        }

        /// <summary>
        /// Creates a list of Dimension Refineries for FloorOrCeilings in the specified view and category.
        /// </summary>
        /// <param name="view">The view to check FloorOrCeilings in.</param>
        /// <param name="elements">The elements to check.</param>
        /// <param name="dimensionOffset">Dimension Offset to Floor or Ceiling</param>
        /// <param name="builtInCategory">Which Builtin category</param>
        /// <returns>List of Dimensionrefineries</returns>
        public static List<DimensionRefinery> CreateFloorOrCeilingsDimensionRefineries(View view,
            IList<ModelElement> elements, double dimensionOffset, BuiltInCategory builtInCategory)
        {
            var dimensionRefineries = new List<DimensionRefinery>();
            var diagonalCounter = 0;

            foreach (var modElement in elements)
            {
                // Family instances are only logged here; the caller routes them to the grouping
                // routine instead.
                if (modElement.Element is FamilyInstance)
                {
                    TaskLog log = new TaskLog()
                    {
                        ElementId = $"{modElement.Element.Category.Id}",
                        ElementName = modElement.Element.Category.Name,
                        ElementAction = ElementAction.FamilyReference
                    };
                    log.Status = Status.Failed;
                    log.Notes = "Can't dimension family instances for this category. Please use native Revit families";
                    CYROREXLogger.Log(log);
                }
                else
                {
                    // ComputeReferences must be on so the edges carry references a dimension can
                    // attach to.
                    var geomElem = modElement.Element.get_Geometry(new Options() { ComputeReferences = true });
                    foreach (var geomObject in geomElem)
                    {
                        Solid solid = null;
                        Face floorFace = null;
                        if (geomObject.IsElementGeometry)
                        {
                            solid = geomObject as Solid;
                            if (solid is null) { continue; }

                            IList<Edge> horizontalEdges = new List<Edge>();
                            IList<Edge> verticalEdges = new List<Edge>();
                            var heights = new List<double>();
                            foreach (Edge solidEdge in solid.Edges)
                            {
                                var curve = solidEdge.AsCurve();
                                // Cyclic curves such as full circles are left out of both edge
                                // lists, so they are never dimensioned.
                                if (curve.IsCyclic)
                                {
                                    continue;
                                }
                                else if (curve.Direction().IsParallel(XYZ.BasisZ))
                                {
                                    verticalEdges.Add(solidEdge);
                                    heights.Add(solidEdge.AsCurve().GetEndPoint(0).Z);
                                    heights.Add(solidEdge.AsCurve().GetEndPoint(1).Z);
                                }
                                else
                                {
                                    horizontalEdges.Add(solidEdge);
                                }
                            }

                            // More than two distinct Z values among vertical edge endpoints means
                            // the element is not a flat slab (e.g. tops at 0.0 and 0.5 plus bottom
                            // -1.0 gives three), so it counts as sloped and the rest of its
                            // geometry is skipped.
                            if (heights.Distinct().ToList().Count > 2)
                            {
                                diagonalCounter++;
                                // This break leaves the geometry loop for the whole element, so a
                                // sloped element adds no refineries at all and is counted once.
                                break;
                            }
                            //This will find the upward-facing face of the floor
                            foreach (Face planarFace in solid.Faces)
                            {
                                // Only a face whose normalized normal has Z exactly 1.0 is taken;
                                // the area floor drops degenerate faces. If several faces qualify,
                                // the last one enumerated wins.
                                if (planarFace.Area >= 1e-5 &&
                                    planarFace.FaceNormal().Normalize().Z == 1.0)
                                {
                                    floorFace = planarFace;
                                }
                            }

                            // No upward-facing face is treated the same as a slope: the element is
                            // counted and skipped.
                            if (floorFace is null)
                            {
                                diagonalCounter++;
                                break;
                            }

                            foreach (EdgeArray floorBottomEdgesArray in floorFace.EdgeLoops)
                            {
                                var edgeLengths = floorBottomEdgesArray.OfType<Edge>().ToList().Select(x => x.AsCurve().Length).Distinct().ToList();

                                // A four-edge loop with at most two distinct lengths is treated as
                                // a rectangle, so one dimension per direction is enough; for a 10
                                // x 4 slab that gives two dimensions instead of four.
                                if (floorBottomEdgesArray.Size == 4 && edgeLengths.Count <= 2)
                                {
                                    var addedDirections = new List<XYZ>();
                                    foreach (Edge edge in floorBottomEdgesArray)
                                    {
                                        // Parallel edges are dimensioned once; the direction is
                                        // recorded only after a dimension is added, so an opposite
                                        // edge can still supply it if the first one lacked two
                                        // vertical edges.
                                        if (!addedDirections.Any(x => x.IsParallel(edge.AsCurve().Direction())))
                                        {
                                            var verticalEdgesFromHorizontalEdge =
                                                    DimElement.FindVerticalEdgesFromHorizontalEdge(modElement, edge, verticalEdges);

                                            // A dimension needs exactly two vertical edges as its
                                            // references; edges matching any other count are
                                            // silently skipped.
                                            if (verticalEdgesFromHorizontalEdge.Count == 2)
                                            {
                                                var bottomLine =
                                                 DimensionRefineryHelper.OffsetLineIn2D(
                                                     CommandHelpers.GetEdgeCurveBasedOnModelElement(modElement, edge) as Line,
                                                     dimensionOffset, false);
                                                dimensionRefineries.Add(new DimensionRefinery(bottomLine, verticalEdgesFromHorizontalEdge));
                                                addedDirections.Add(edge.AsCurve().Direction());
                                            }
                                        }
                                    }

                                    // Prevents the rectangle's edges from falling through to the
                                    // per-edge branch, which would add duplicate dimensions.
                                    continue;
                                }
                                else
                                {
                                    // Any other loop shape, including inner loops from openings,
                                    // gets one dimension per edge that has exactly two vertical
                                    // edges.
                                    foreach (Edge edge in floorBottomEdgesArray)
                                    {
                                        var verticalEdgesFromHorizontalEdge =
                                            DimElement.FindVerticalEdgesFromHorizontalEdge(modElement, edge, verticalEdges);

                                        if (verticalEdgesFromHorizontalEdge.Count == 2)
                                        {
                                            var bottomLine =
                                                DimensionRefineryHelper.OffsetLineIn2D(
                                                    CommandHelpers.GetEdgeCurveBasedOnModelElement(modElement, edge) as Line,
                                                    dimensionOffset, false);
                                            dimensionRefineries.Add(new DimensionRefinery(bottomLine, verticalEdgesFromHorizontalEdge));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Skipped elements are reported once per call as a single summary entry against the
            // view, not per element.
            if (diagonalCounter > 0)
            {
                var categoryName = "floor";
                // Categories other than the two named ones keep the "floor" wording in the
                // message.
                switch (builtInCategory)
                {
                    case BuiltInCategory.OST_StructuralFoundation:
                        categoryName = "structural foundation";
                        break;
                    case BuiltInCategory.OST_Ceilings:
                        categoryName = "ceiling";
                        break;
                }
                TaskLog log = new TaskLog() { ElementId = $"{view.Id}" };
                log.ElementName = view.Title ?? "";
                log.ElementAction = ElementAction.DimensionsCreated;
                log.Status = Status.Failed;
                var logNote = diagonalCounter != 1 ? $"{diagonalCounter} {categoryName}s were not dimensioned because they have a slope." : $"{diagonalCounter} {categoryName} was not dimensioned because it has a slope.";
                log.Notes = logNote;
                CYROREXLogger.Log(log);
            }

            return dimensionRefineries;
        }
        /// <summary>
        /// Creates a Dimension Refinery list for a Floor or Ceiling in the specified view.
        /// </summary>
        /// <param name="view">The view to check FloorOrCeilings in.</param>
        /// <param name="modElement">The Floor or Ceiling to check.</param>
        /// <param name="horizontalEdges">List of horizontal edges</param>
        /// <param name="verticalEdges">List of vertical edges</param>
        /// <param name="faces">List of faces</param>
        /// <param name="openings">List of openings</param>
        /// <param name="dimensionOffset">Dimension Offset</param>
        /// <returns>Dimension Refinery</returns>
        public static List<DimensionRefinery> CreateFloorOrCeilingsDimensionRefinery(View view,
          ModelElement modElement, IList<Edge> horizontalEdges, IList<Edge> verticalEdges, IList<Face> faces, List<Opening> openings,
          double dimensionOffset)
        {
            var dimensionRefineries = new List<DimensionRefinery>();

            // With exactly four horizontal edges, only the first two in list order are
            // dimensioned, on the assumption that they run in different directions.
            if (horizontalEdges.Count == 4)
            {
                var firstBottomEdge = horizontalEdges[0];
                var secondBottomEdge = horizontalEdges[1];

                var firstVerticalEdges =
                    DimElement.FindVerticalEdgesFromHorizontalEdge(modElement, firstBottomEdge, verticalEdges);
                var secondVerticalEdges =
                    DimElement.FindVerticalEdgesFromHorizontalEdge(modElement, secondBottomEdge, verticalEdges);

                // Here two or more vertical edges are accepted, unlike the exact-two rule used for
                // floor faces.
                if (firstVerticalEdges.Count >= 2)
                {
                    var firstLine =
             DimensionRefineryHelper.OffsetLineIn2D(
                 CommandHelpers.GetEdgeCurveBasedOnModelElement(modElement, firstBottomEdge) as Line,
                 dimensionOffset, false);
                    dimensionRefineries.Add(new DimensionRefinery(firstLine, firstVerticalEdges));
                }

                if (secondVerticalEdges.Count >= 2)
                {
                    var secondLine =
             DimensionRefineryHelper.OffsetLineIn2D(
                 CommandHelpers.GetEdgeCurveBasedOnModelElement(modElement, secondBottomEdge) as Line,
                 dimensionOffset, false);
                    dimensionRefineries.Add(new DimensionRefinery(secondLine, secondVerticalEdges));
                }

                return dimensionRefineries;
            }

            foreach (var edge in horizontalEdges)
            {
                var verticalEdgesFromHorizontalEdge =
                   DimElement.FindVerticalEdgesFromHorizontalEdge(modElement, edge, verticalEdges);

                // The general path dimensions every horizontal edge with more than one matching
                // vertical edge, so parallel edges can each produce a dimension.
                if (verticalEdgesFromHorizontalEdge.Count > 1)
                {
                    // Edges whose curve is not a Line are skipped by this pattern match.
                    if (CommandHelpers.GetEdgeCurveBasedOnModelElement(modElement, edge) is Line bottomLine)
                    {
                        var edgeLine = DimensionRefineryHelper.OffsetLineIn2D(bottomLine, dimensionOffset, false);
                        // Rounding to two decimals tolerates small Z drift; a dimension line with
                        // a visible Z component is flattened so it lies in the plan.
                        if (Math.Round(edgeLine.Direction.Z, 2) != 0)
                        {
                            edgeLine = DimensionRefineryHelper.FlatLine(edgeLine);
                        }
                        dimensionRefineries.Add(new DimensionRefinery(edgeLine, verticalEdgesFromHorizontalEdge));

                    }
                }
            }

            // Cylindrical faces are only logged; any straight edges they border are still
            // dimensioned above.
            if (faces.OfType<CylindricalFace>().ToList().Any())
            {
                TaskLog log = new TaskLog()
                {
                    ElementId = $"{modElement.Element.Category.Id}",
                    ElementName = modElement.Element.Category.Name,
                    ElementAction = ElementAction.FamilyReference
                };
                log.Status = Status.Failed;
                log.Notes = "Arcs cannot be dimensioned directly through the Revit API due to current limitations.";
                CYROREXLogger.Log(log);
            }

            return dimensionRefineries;
        }
    }
}
