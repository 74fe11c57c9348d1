/*
 * Turns arc walls in a plan view into radial and arc-length dimensions, in two phases.
 * CreateArcWallDimensionRefineries keeps walls whose location curve is an arc and moves linked
 * arcs into host coordinates. From each wall's geometry it gathers a side-face or centerline
 * reference, plus an arc-edge reference and that arc's two endpoint references.
 * ProcessArcDimensionRefineries then creates a radial dimension for each refinery, and an
 * arc-length dimension when all three arc-length references exist. Each dimension gets its own
 * transaction, so one failure does not undo the other, and one success log counts the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.ModelBeingDimensioned.Dimensions;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Plan
{
    public static class ArcWallDimensionProcessor
    {
        /// <summary>
        /// Returns one refinery per usable arc wall, in input order; a skipped wall leaves no
        /// entry.
        /// </summary>
        public static List<ArcDimensionRefinery> CreateArcWallDimensionRefineries(
            View view,
            List<ModelElement> arcWallElements,
            int wallLocationReferenceIndex)
        {
            var arcRefineries = new List<ArcDimensionRefinery>();

            foreach (var modelElement in arcWallElements)
            {
                Arc arc = null;
                // Non-walls, walls without a location curve, and walls whose location curve is not
                // an arc are skipped without a log entry; wall and locationCurve stay assigned for
                // the rest of the loop because the else branch always continues.
                if (modelElement.Element is Wall wall && wall.Location is LocationCurve locationCurve)
                {
                    arc = locationCurve.Curve as Arc;
                    if (arc == null)
                        continue;
                }
                else
                {
                    continue;
                }

                var curve = locationCurve.Curve;
                // The refinery keeps this host-space arc for drawing the dimension, while
                // ExtractArcWallReferences swaps it locally for the link-space arc when matching
                // geometry.
                if (modelElement.IsLinkedElement)
                {
                    if (CommandHelpers.TransformCurveToCurrentDocumentCoordinates(modelElement.RevitLinkInstance, curve) is not Arc transformedArc)
                        continue;

                    arc = transformedArc;
                }

                // An exception for one wall is logged as Failed and the loop moves on to the next
                // wall.
                try
                {
                    var arcRefinery = new ArcDimensionRefinery(arc, modelElement, wallLocationReferenceIndex);
                    ExtractArcWallReferences(view, wall, modelElement, arc, wallLocationReferenceIndex, arcRefinery);

                    // Only the radial reference decides whether the wall is kept; a kept entry may
                    // still lack arc-length references, which are checked again before that
                    // dimension is made.
                    if (arcRefinery.ArcReferenceForRadial != null)
                    {
                        arcRefineries.Add(arcRefinery);
                    }
                    else
                    {
                        var tskLog = new TaskLog
                        {
                            ElementId = FamilyElementUtil.GetElementIdInteger(wall.Id).ToString(),
                            ElementName = "Arc Wall - " + wall.Name,
                            ElementAction = ElementAction.DimensionsCreated,
                            Status = Status.Warning,
                            Notes = "Could not extract valid references for arc wall dimension."
                        };
                        CYROREXLogger.Log(tskLog);
                    }
                }
                catch (Exception ex)
                {
                    var tskLog = new TaskLog
                    {
                        ElementId = FamilyElementUtil.GetElementIdInteger(wall.Id).ToString(),
                        ElementName = "Arc Wall - " + wall.Name,
                        ElementAction = ElementAction.DimensionsCreated,
                        Status = Status.Failed,
                        Notes = "Error creating arc dimension refinery: " + ex.Message
                    };
                    CYROREXLogger.Log(tskLog);
                }
            }
            return arcRefineries;
        }

        /// <summary>
        /// Writes the four references onto the refinery in place; if the wall returns no geometry
        /// it exits before any assignment, so the caller logs a warning.
        /// </summary>
        private static void ExtractArcWallReferences(View view, Wall wall, ModelElement modelElement, Arc arc, int wallLocationReferenceIndex, ArcDimensionRefinery arcRefinery)
        {
            Reference wallOffsetSideReference = null;

            // Values outside the enum fall through to the default case and use the exterior side
            // face.
            var wallLocationReference = (WallLocationReference)wallLocationReferenceIndex;
            // Any exception in the face lookup is swallowed; the radial reference then stays null
            // and the wall is reported as a warning rather than failing the run.
            try
            {
                Reference faceReference;
                switch (wallLocationReference)
                {
                    case WallLocationReference.PlanCenterline:
                    case WallLocationReference.PlanCoreCenterline:
                        // Centerline choices rebuild a reference from a stable representation
                        // string for the chosen wall surface type, parsed against the active
                        // document.
                        faceReference = Reference.ParseFromStableRepresentation(RevitState.Document, ReferenceExtractorUtil.GetStableRepresentationString(modelElement,
                            wallLocationReference == WallLocationReference.PlanCoreCenterline
                                ? (int)WallSurfaceTypes.WallCoreCenterLine
                                : (int)WallSurfaceTypes.WallReferenceLine));
                        break;

                    case WallLocationReference.PlanCoreExterior:
                    case WallLocationReference.PlanFinishFaceExterior:
                        // Core and finish-face choices on the same side both take the first side
                        // face of that side, so they give the same reference here.
                        faceReference = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior).FirstOrDefault();
                        break;

                    case WallLocationReference.PlanFinishFaceInterior:
                    case WallLocationReference.PlanCoreInterior:
                        faceReference = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Interior).FirstOrDefault();
                        break;

                    default:
                        faceReference = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior).FirstOrDefault();
                        break;
                }

                if (faceReference != null)
                {
                    wallOffsetSideReference = faceReference;
                }
            }
            catch
            {
            }

            // ComputeReferences makes the returned geometry carry references usable in dimensions;
            // non-visible objects are also requested.
            var options = new Options
            {
                ComputeReferences = true,
                IncludeNonVisibleObjects = true
            };

            // The host view is set only for walls in this document; linked walls get geometry read
            // without a view.
            if (!modelElement.IsLinkedElement)
            {
                options.View = view;
            }

            var geometry = wall.get_Geometry(options);
            if (geometry == null) return;

            // Linked geometry is read in the link's own coordinates, so it is matched against the
            // wall's untransformed location arc.
            if (modelElement.IsLinkedElement && wall.Location is LocationCurve localCurve && localCurve.Curve is Arc localArc)
                arc = localArc;

            Reference archLengthReference = null;
            Reference firstEndReference = null;
            Reference secondEndReference = null;

            // Tracks the longest matching arc edge found on any solid, used only if no standalone
            // arc matches.
            Edge fallbackEdge = null;
            double maxArcLength = 0;

            // The first standalone arc that has a reference and matches wins and ends the scan;
            // solids seen before it still add edge candidates.
            foreach (var geomObj in geometry)
            {
                if (geomObj is Arc wallGeomArc && wallGeomArc.Reference != null)
                {
                    if (IsMatchingArc(wall.WallType, arc, wallGeomArc))
                    {
                        archLengthReference = wallGeomArc.Reference;
                        firstEndReference = wallGeomArc.GetEndPointReference(0);
                        secondEndReference = wallGeomArc.GetEndPointReference(1);
                        break;
                    }
                }
                else if (geomObj is Solid solid && solid.Faces.Size > 0)
                {
                    // Among matching edges the longest is kept; edges of length 10 and 12 keep the
                    // 12, and on a tie the first stays because the test is strictly greater.
                    foreach (Edge edge in solid.Edges)
                    {
                        var curve = edge.AsCurve();
                        if (curve is Arc edgeArc &&
                            IsMatchingArc(wall.WallType, arc, edgeArc) &&
                            curve.Length > maxArcLength)
                        {
                            maxArcLength = curve.Length;
                            fallbackEdge = edge;
                        }
                    }
                }
            }

            // The fallback edge supplies the arc reference; if its endpoint references throw, both
            // ends are reset to null for the search below.
            if (archLengthReference == null && fallbackEdge != null)
            {
                archLengthReference = fallbackEdge.Reference;
                try
                {
                    firstEndReference = fallbackEdge.GetEndPointReference(0);
                    secondEndReference = fallbackEdge.GetEndPointReference(1);
                }
                catch
                {
                    firstEndReference = null;
                    secondEndReference = null;
                }
            }

            // Fills each missing end separately from the first matching edge that yields it, so
            // the two ends may come from different edges; an edge that throws is skipped and the
            // next one is tried.
            if (firstEndReference == null || secondEndReference == null)
            {
                if (archLengthReference != null)
                {
                    foreach (var geomObj in geometry)
                    {
                        if (geomObj is Solid solid && solid.Faces.Size > 0)
                        {
                            foreach (Edge edge in solid.Edges)
                            {
                                var edgeArc = edge.AsCurve() as Arc;
                                if (edgeArc != null && IsMatchingArc(wall.WallType, arc, edgeArc))
                                {
                                    try
                                    {
                                        if (firstEndReference == null) firstEndReference = edge.GetEndPointReference(0);
                                        if (secondEndReference == null) secondEndReference = edge.GetEndPointReference(1);
                                    }
                                    catch { }

                                    if (firstEndReference != null && secondEndReference != null)
                                        break;
                                }
                            }
                            if (firstEndReference != null && secondEndReference != null)
                                break;
                        }
                    }
                }
            }

            // Last resort is a reference to the whole wall; the endpoints may still be null, and
            // then no arc-length dimension is made.
            if (archLengthReference == null)
            {
                try
                {
                    archLengthReference = new Reference(wall);
                }
                catch { }
            }

            // References taken from a linked wall's geometry belong to the link document and are
            // wrapped through the link instance; null references stay null through the ?. calls.
            if (modelElement.IsLinkedElement && modelElement.RevitLinkInstance != null)
            {
                archLengthReference = archLengthReference?.CreateLinkReference(modelElement.RevitLinkInstance);
                firstEndReference = firstEndReference?.CreateLinkReference(modelElement.RevitLinkInstance);
                secondEndReference = secondEndReference?.CreateLinkReference(modelElement.RevitLinkInstance);
                if (wallOffsetSideReference != null && wallOffsetSideReference.LinkedElementId == ElementId.InvalidElementId)
                    wallOffsetSideReference = wallOffsetSideReference.CreateLinkReference(modelElement.RevitLinkInstance);
            }

            // The radial reference is the side face, wrapped for links like the three references
            // above unless it already refers into the link.
            arcRefinery.ArcReferenceForRadial = wallOffsetSideReference;
            arcRefinery.ArcReferenceForArchLength = archLengthReference;
            arcRefinery.FirstEndReference = firstEndReference;
            arcRefinery.SecondEndReference = secondEndReference;
        }

        /// <summary>
        /// The radius may differ by up to half the wall width plus 0.01, and the centers may be up
        /// to 0.5 apart. Start and end angles are not compared. Example: width 0.8 gives a
        /// tolerance of 0.41, so location radius 20 matches a face arc of radius 19.6 but not one
        /// of 20.5.
        /// </summary>
        private static bool IsMatchingArc(WallType wallType, Arc wallArc, Arc candidateArc)
        {
            double wallToleranceTolerance = (wallType.Width / 2.0) + 0.01;
            double centerTolerance = 0.5;
            double radiusDiff = Math.Abs(wallArc.Radius - candidateArc.Radius);
            double centerDist = wallArc.Center.DistanceTo(candidateArc.Center);

            return radiusDiff <= wallToleranceTolerance && centerDist <= centerTolerance;
        }

        /// <summary>
        /// Creates the dimensions for refineries built by CreateArcWallDimensionRefineries and
        /// returns every dimension that was created and committed, radial and arc-length mixed.
        /// </summary>
        public static List<Dimension> ProcessArcDimensionRefineries(
            Document doc,
            View view,
            List<ArcDimensionRefinery> arcRefineries,
            DimensionCategorySetting dimensionCategorySetting)
        {
            var createdDimensions = new List<Dimension>();

            // An empty list returns at once, with no type lookup and no log.
            if (!arcRefineries.Any()) return createdDimensions;

            // If the id does not resolve to a DimensionType, this is null and the new dimensions
            // keep their default type.
            var dimType = doc.GetElement(dimensionCategorySetting.DimStyleTypeId) as DimensionType;

            foreach (var arcRefinery in arcRefineries)
            {
                // A refinery without an arc or a radial reference is skipped entirely, including
                // its arc-length dimension.
                if (arcRefinery.Arc == null || arcRefinery.ArcReferenceForRadial == null) continue;

                // 1. Create Radial Dimension
                {
                    using var t1 = TransactionUtilities.SetFailureHandling(new Transaction(doc));
                    try
                    {
                        t1.Start("Create Radial Dimension");
                        var radialDim = RadialDimension.Create(doc, view, arcRefinery.ArcReferenceForRadial, false);

                        if (radialDim != null && radialDim.IsValidObject)
                        {
                            if (dimType != null)
                            {
                                // A failure to assign the type is ignored; the dimension is kept
                                // with its default type.
                                try { radialDim.DimensionType = dimType; } catch { }
                            }
                            createdDimensions.Add(radialDim);
                        }
                        t1.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rolling back discards the partial radial dimension; a warning is logged
                        // against the view and the arc-length step is still tried.
                        if (t1.HasStarted()) t1.RollBack();

                        var tskLog = new TaskLog
                        {
                            ElementId = FamilyElementUtil.GetElementIdInteger(view.Id).ToString(),
                            ElementName = view.Title + " - Wall",
                            ElementAction = ElementAction.DimensionsCreated,
                            Status = Status.Warning,
                            Notes = "Failed to create radial dimension for arc wall: " + ex.Message
                        };
                        CYROREXLogger.Log(tskLog);
                    }
                }

                // 2. Create Arc Length Dimension
                if (arcRefinery.FirstEndReference != null &&
                    arcRefinery.SecondEndReference != null &&
                    arcRefinery.ArcReferenceForArchLength != null)
                {
                    // Runs whether or not the radial dimension succeeded, but only when both
                    // endpoints and the arc reference are present.
                    using var t2 = TransactionUtilities.SetFailureHandling(new Transaction(doc));
                    try
                    {
                        t2.Start("Create Arc Length Dimension");
                        IList<Reference> references = new List<Reference> { arcRefinery.FirstEndReference, arcRefinery.SecondEndReference };

                        double offset = dimensionCategorySetting.DimensionOffset;
                        Arc curveForDimension = arcRefinery.Arc;
                        // The dimension line follows a concentric arc with the same angles and
                        // axes, shifted by the offset. Example: radius 20 and offset 2 give 22, a
                        // negative offset moves it inward, and offset -25 gives -5, which fails
                        // the tolerance check so the wall arc itself is used.
                        if (offset != 0)
                        {
                            double newRadius = curveForDimension.Radius + offset;
                            if (newRadius > doc.Application.ShortCurveTolerance)
                            {
                                curveForDimension = Arc.Create(
                                    curveForDimension.Center,
                                    newRadius,
                                    curveForDimension.GetEndParameter(0),
                                    curveForDimension.GetEndParameter(1),
                                    curveForDimension.XDirection,
                                    curveForDimension.YDirection);
                            }
                        }

                        var arcLengthDim = ArcLengthDimension.Create(doc, view, curveForDimension, arcRefinery.ArcReferenceForArchLength, references);
                        if (arcLengthDim != null && arcLengthDim.IsValidObject)
                        {
                            if (dimType != null)
                            {
                                try { arcLengthDim.DimensionType = dimType; } catch { }
                            }
                            createdDimensions.Add(arcLengthDim);
                        }
                        t2.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rollback and warning here affect only the arc-length dimension; a
                        // committed radial dimension for the same wall stays in the list.
                        if (t2.HasStarted()) t2.RollBack();

                        var tskLog = new TaskLog
                        {
                            ElementId = FamilyElementUtil.GetElementIdInteger(view.Id).ToString(),
                            ElementName = view.Title + " - Walls",
                            ElementAction = ElementAction.DimensionsCreated,
                            Status = Status.Warning,
                            Notes = "Failed to create arc length dimension for arc wall: " + ex.Message
                        };
                        CYROREXLogger.Log(tskLog);
                    }
                }
            }

            // The count mixes both dimension types, and the processed figure counts every refinery
            // passed in, skipped ones included. Example: three walls that each get both dimensions
            // log "6 arc wall dimensions created (3 arc walls processed)".
            if (createdDimensions.Any())
            {
                var tskLog = new TaskLog
                {
                    ElementId = FamilyElementUtil.GetElementIdInteger(view.Id).ToString(),
                    ElementName = view.Title + " - Walls",
                    ElementAction = ElementAction.DimensionsCreated,
                    Status = Status.Success,
                    Notes = $"{createdDimensions.Count} arc wall dimensions created ({arcRefineries.Count} arc walls processed)"
                };
                CYROREXLogger.Log(tskLog);
            }

            return createdDimensions;
        }
    }
}
