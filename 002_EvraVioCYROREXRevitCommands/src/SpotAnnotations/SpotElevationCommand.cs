/*
 * Creates spot elevations on the top and bottom faces of the selected elements in every selected
 * view, in two passes. The first pass only reads: for each view and element it finds faces through
 * SpotGeometryHelper, picks a point near the element's centre in that view, drops points that are
 * already annotated, and records a plan. The second pass creates every planned spot elevation
 * inside one transaction and logs one result per plan. Progress runs from 0 to 50 in the first
 * pass and from 50 to 100 in the second, and face lists are cached per element so each element's
 * geometry is extracted once across all views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.SpotAnnotations;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Core.Commands;

namespace EvraVio.CYROREX.Revit.Commands.SpotAnnotations
{
    /// <summary>
    /// Places Revit spot elevations on the top and/or bottom faces of each selected element,
    /// once for every selected view.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    // ReSharper disable once UnusedType.Global
    public class SpotElevationCommand : CYROREXExternalCommand
    {
        /// <summary>
        /// Tolerance handed to the duplicate check, both for spot elevations already in the view
        /// and for points planned earlier in this run.
        /// </summary>
        private const double DuplicateTolerance = 0.001;

        /// <summary>One planned spot elevation: a face and the point to dimension.</summary>
        private sealed class SpotPlacement
        {
            public Face Face;
            public XYZ Point;
            /// <summary>
            /// Bend and End stay null unless leaders are enabled; GetLeaderPoints fills them during
            /// planning.
            /// </summary>
            public XYZ Bend;
            public XYZ End;
        }

        /// <summary>The placements planned for one (element, view) selection.</summary>
        private sealed class SpotPlan
        {
            public View View;
            public string ElementName;
            public string ElementId;
            /// <summary>
            /// Number of faces dropped because their point matched an existing or already planned
            /// spot elevation; pass 2 reports it as a note.
            /// </summary>
            public int Skipped;
            public List<SpotPlacement> Placements = new List<SpotPlacement>();
            public List<string> Notes = new List<string>();
        }

        public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
        {
            CYROREXLogger.ResetTraceBaseline();
            // A null settings object, or one of another type, makes the `as` cast yield null, so
            // default settings are used instead.
            var settings = taskSettings as SpotElevationSettings ?? new SpotElevationSettings();
            var document = RevitState.Document;

            // Separate views from 3D elements and treat each selected view as its own target plan.
            (List<View> targetViews, List<Element> elements) = SpotAnnotationDuplicateGuard.SplitViewsAndElements(document, cyrorexElementUnits);
            if (!elements.Any())
            {
                throw new CYROREXException(Status.Failed, "No elements were selected.");
            }

            // An empty id, or one that does not resolve to a DimensionType, leaves spotType null,
            // and the created spots then keep the type Revit gives them.
            DimensionType spotType = string.IsNullOrEmpty(settings.SpotTypeUniqueId) ? null : document.GetElement(settings.SpotTypeUniqueId) as DimensionType;
            // Denominator for pass-1 progress, kept at least 1 so an empty view list cannot divide
            // by zero. Example: 2 views and 3 elements give 6 steps, and after the third step the
            // bar shows 3 * 50 / 6 = 25.
            int step = Math.Max(1, targetViews.Count * elements.Count);
            int stepId = 0;
            // Both caches are keyed by element, not by view, because the geometry options carry no
            // view, so the same faces serve every target view.
            var faceCache = new Dictionary<ElementId, List<PlanarFace>>();
            var referencedFaceCache = new Dictionary<ElementId, List<Face>>();
            // Referenced faces are only needed when no suitable horizontal face exists, so this
            // lazy helper skips that extraction for most elements.
            List<Face> GetReferencedFaces(Element me)
            {
                if (!referencedFaceCache.TryGetValue(me.Id, out var cached))
                {
                    referencedFaceCache[me.Id] = cached = SpotGeometryHelper.GetAllReferencedFaces(me);
                }
                return cached;
            }

            var plans = new List<SpotPlan>();

            // Pass 1 — plan each selection (read-only), reporting progress.
            foreach (var targetView in targetViews)
            {
                // Existing spot elevations are collected per view. The set then grows as points
                // are planned, so duplicates inside the same run are caught too.
                var existingOrigins = SpotAnnotationDuplicateGuard.CollectExistingOrigins(document, targetView, DimensionStyleType.SpotElevation);
                foreach (var element in elements)
                {
                    try
                    {
                        var bounds = element.get_BoundingBox(targetView);
                        // A null view bounding box means the element is not visible in this view.
                        // The element is logged as failed and no plan is made for it.
                        if (bounds == null)
                        {
                            CYROREXLogger.Log(new TaskLog { ElementAction = ElementAction.SpotElevationsCreated, Status = Status.Failed, ElementName = element.Name, ElementId = element.Id.ToString(), Notes = $"Element is not visible in view \"{targetView.Name}\"; skipped." });
                        }
                        else
                        {
                            if (!faceCache.TryGetValue(element.Id, out var horizontalFaces))
                            {
                                faceCache[element.Id] = horizontalFaces = SpotGeometryHelper.GetHorizontalFaces(element);
                            }

                            // The pick point is the centre of the element's box as seen in this
                            // view; each face later replaces the Z with its own centroid height.
                            double pickX = (bounds.Min.X + bounds.Max.X) / 2;
                            double pickY = (bounds.Min.Y + bounds.Max.Y) / 2;
                            var plan = new SpotPlan { View = targetView, ElementName = $"{element.Name} — {targetView.Name}", ElementId = element.Id.ToString() };
                            List<Face> faces = new List<Face>();
                            if (settings.TopLevel)
                            {
                                // Prefers the highest upward-facing planar face. If there is none,
                                // it falls back to the referenced face with the highest centroid,
                                // whatever that face's orientation.
                                var topFace = SpotGeometryHelper.GetTopFace(horizontalFaces) ?? SpotGeometryHelper.GetHighestFace(GetReferencedFaces(element));
                                if (topFace != null)
                                {
                                    faces.Add(topFace);
                                }
                                else plan.Notes.Add("No face with a usable reference found for the top spot elevation.");
                            }
                            if (settings.BottomLevel)
                            {
                                var bottomFace = SpotGeometryHelper.GetBottomFace(horizontalFaces) ?? SpotGeometryHelper.GetLowestFace(GetReferencedFaces(element));
                                if (bottomFace != null)
                                {
                                    faces.Add(bottomFace);
                                }
                                else plan.Notes.Add("No face with a usable reference found for the bottom spot elevation.");
                            }
                            // With both levels off, the plan is still added with no placements,
                            // and this note makes pass 2 log it as failed.
                            if (!settings.TopLevel && !settings.BottomLevel)
                            {
                                plan.Notes.Add("Both top level and bottom level are disabled in the task settings.");
                            }

                            foreach (var face in faces)
                            {
                                // Example: for a slab whose top-face centroid is at Z = 3, the
                                // target is (pickX, pickY, 3). The target is moved slightly toward
                                // the centroid and then projected onto the face.
                                var point = SpotGeometryHelper.GetPointOnFace(face, new XYZ(pickX, pickY, SpotGeometryHelper.GetFaceCentroid(face).Z));
                                if (SpotAnnotationDuplicateGuard.IsDuplicate(existingOrigins, point, DuplicateTolerance))
                                {
                                    plan.Skipped++;
                                    continue;
                                }
                                var placement = new SpotPlacement { Face = face, Point = point };
                                if (settings.UseLeader)
                                {
                                    SpotGeometryHelper.GetLeaderPoints(targetView, point, settings.LeaderStyle == SpotLeaderStyle.Shoulder, 1, 1, out placement.Bend, out placement.End);
                                }
                                existingOrigins.Add(point); // guard a later element placing on the same spot
                                plan.Placements.Add(placement);
                            }

                            plans.Add(plan);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception while planning one element in one view is logged, and the
                        // loop continues with the next element.
                        CYROREXLogger.Log(new TaskLog { ElementAction = ElementAction.SpotElevationsCreated, Status = Status.Failed, ElementName = $"{element.Name} — {targetView.Name}", ElementId = element.Id.ToString(), Notes = ex.Message });
                    }
                    stepId++;
                    updateProgressBar?.Invoke(stepId * 50 / step);
                }
            }

            // Pass 2 — create every planned spot elevation inside one transaction.
            int total = Math.Max(1, plans.Count);
            int done = 0;
            // All creations share one transaction. A placement that throws is caught and noted, so
            // the other placements are still created and committed.
            using (var tx = TransactionUtilities.SetFailureHandling(new Transaction(document, "Create Spot Elevations")))
            {
                tx.Start();
                foreach (var plan in plans)
                {
                    int created = 0;
                    foreach (var placement in plan.Placements)
                    {
                        try
                        {
                            // Without a leader, the point is passed as origin, bend, end and
                            // reference point with the leader flag false. With a leader, the
                            // planned bend and end are used.
                            var spot = settings.UseLeader
                                ? document.Create.NewSpotElevation(plan.View, placement.Face.Reference, placement.Point, placement.Bend, placement.End, placement.Point, true)
                                : document.Create.NewSpotElevation(plan.View, placement.Face.Reference, placement.Point, placement.Point, placement.Point, placement.Point, false);
                            // The type is only changed when a configured type was found and it
                            // differs from the type Revit assigned.
                            if (spot != null && spotType != null && spot.GetTypeId() != spotType.Id)
                            {
                                spot.ChangeTypeId(spotType.Id);
                            }
                            created++;
                        }
                        catch (Exception ex)
                        {
                            plan.Notes.Add(ex.Message);
                        }
                    }
                    if (plan.Skipped > 0)
                    {
                        plan.Notes.Add($"Skipped {plan.Skipped} spot elevation(s) already present at the same point.");
                    }
                    // A plan that fails to place anything must not log as Success.
                    bool anyFailed = created < plan.Placements.Count;
                    // Success requires every placement to be created, at least one creation, and
                    // no notes. Skipped duplicates, missing faces, disabled levels or creation
                    // errors all give Failed. Notes are de-duplicated before they are joined.
                    CYROREXLogger.Log(new TaskLog { ElementAction = ElementAction.SpotElevationsCreated, Status = anyFailed ? Status.Failed : (created > 0 && !plan.Notes.Any() ? Status.Success : Status.Failed), ElementName = plan.ElementName, ElementId = plan.ElementId, Notes = string.Join(" ", plan.Notes.Distinct()) });
                    done++;
                    updateProgressBar?.Invoke(50 + done * 50 / total);
                }
                tx.Commit();
            }
            updateProgressBar?.Invoke(100);
            return cyrorexElementUnits;
        }

        public IEnumerable<ThreadRouter> ExecuteWithViewSwitching(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> inputElementUnits, Action<int> updateProgressBar, Action<List<CYROREXElementUnit>> onComplete, Action<Exception> onError)
        {
            // The first yield hands control to the main thread. The work below only runs when the
            // caller advances the enumerator again, and any error goes to onError instead of being
            // thrown.
            yield return ThreadRouter.Main;
            List<CYROREXElementUnit> result = null;
            Exception error = null;
            try
            {
                result = Execute(taskSettings, inputElementUnits, updateProgressBar);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            if (error != null)
            {
                onError(error);
            }
            else
            {
                // A null result is replaced by an empty list, so onComplete always receives a
                // list.
                onComplete(result ?? new List<CYROREXElementUnit>());
            }
        }
    }
}
