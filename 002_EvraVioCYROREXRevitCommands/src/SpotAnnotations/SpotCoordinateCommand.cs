/*
 * Places spot coordinate annotations on design elements in two phases: a read-only planning pass
 * over every (view, element) pair, then one transaction that creates all planned spots. Planning
 * finds a host face per element, caching it across views, and derives a surface point for each
 * requested position from the element's bounding box in that view. It drops points that coincide
 * with spot coordinates already in the view or planned earlier in the same view. Creation applies
 * an optional spot type and writes one log entry per plan; progress runs 0–50 while planning and
 * 50–100 while creating.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.SpotAnnotations;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Core.Commands;
using EvraVio.CYROREX.Core.State;
using Transaction = Autodesk.Revit.DB.Transaction;

namespace EvraVio.CYROREX.Revit.Commands.SpotAnnotations
{
    /// <summary>
    /// Adds a Spot Coordinate (planar X/Y coordinate) to a chosen design element in each chosen
    /// view at one or more positions around the element.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SpotCoordinateCommand : CYROREXExternalCommand
    {
        /// <summary>
        /// Passed to IsDuplicate for both the pre-existing origins and the points planned earlier
        /// in this run.
        /// </summary>
        private const double DuplicateTolerance = 0.001; // feet — placement points closer than this are treated as the same point

        /// <summary>
        /// A single spot to place: its host face, origin and leader-bend/leader-end points.
        /// </summary>
        private sealed class SpotPlacement
        {
            /// <summary>
            /// Host face whose Reference the spot attaches to; every placement for the same element
            /// shares the cached face.
            /// </summary>
            public Autodesk.Revit.DB.Face Face;
            /// <summary>
            /// Surface point used as both the origin and the reference point of NewSpotCoordinate.
            /// </summary>
            public XYZ Point;
            /// <summary>
            /// Filled, together with End, through GetLeaderPoints' out parameters.
            /// </summary>
            public XYZ Bend;
            public XYZ End;
        }

        /// <summary>
        /// The work planned for one (view, element) pair: the spots to create plus pre-transaction notes.
        /// </summary>
        private sealed class SpotPlan
        {
            public View View;
            public string ElementName;
            public string ElementId;
            /// <summary>
            /// Holds only non-duplicate positions, so for any plan that reaches the list,
            /// Placements.Count + Skipped equals Requested.
            /// </summary>
            public List<SpotPlacement> Placements = new List<SpotPlacement>();
            /// <summary>
            /// Empty after planning; the creation pass adds exception messages and the BuildNotes
            /// summary, which are de-duplicated when logged.
            /// </summary>
            public List<string> Notes = new List<string>();
            public int Skipped;
            public int Requested;
        }

        public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
        {
            CYROREXLogger.ResetTraceBaseline();

            // A null settings object or one of another type falls back to default settings.
            SpotCoordinateSettings settings = taskSettings as SpotCoordinateSettings ?? new SpotCoordinateSettings();
            Document doc = RevitState.Document;

            var (views, elements) = SpotAnnotationDuplicateGuard.SplitViewsAndElements(doc, cyrorexElementUnits);
            // Only elements are checked; an empty view list produces no plans and an empty
            // transaction is still committed.
            if (elements.Count == 0)
            {
                throw new CYROREXException(Status.Warning, "No elements were selected.");
            }

            // A missing id, or one that does not resolve to a DimensionType, leaves spotType null,
            // so created spots keep their default type.
            DimensionType spotType = string.IsNullOrEmpty(settings.SpotTypeUniqueId)
                                    ? null : doc.GetElement(settings.SpotTypeUniqueId) as DimensionType;

            // Distinct keeps a repeated position from being counted as requested and then skipped
            // as a duplicate of itself.
            List<SpotAnnotationPosition> positions = settings.Positions != null
                                    ? settings.Positions.Distinct().ToList()
                                    : new List<SpotAnnotationPosition>();

            // Max(1, …) prevents division by zero in the progress calculation when there are no
            // views.
            int totalSteps = Math.Max(1, views.Count * elements.Count);
            int step = 0;

            // Host face cache — one geometry traversal per element.
            Dictionary<ElementId, Autodesk.Revit.DB.Face> faceCache = new Dictionary<ElementId, Autodesk.Revit.DB.Face>();

            // ---------- planning: read-only ----------
            List<SpotPlan> plans = new List<SpotPlan>();
            foreach (View view in views)
            {
                // Collected once per view and extended as points are planned, so two elements or
                // positions that resolve to the same point in this view produce a single spot.
                List<XYZ> existingOrigins = SpotAnnotationDuplicateGuard.CollectExistingOrigins(doc, view, DimensionStyleType.SpotCoordinate);

                foreach (Element element in elements)
                {
                    try
                    {
                        // A null bounding box for this view is treated as the element not being
                        // visible there.
                        BoundingBoxXYZ box = element.get_BoundingBox(view);
                        if (box == null)
                        {
                            CYROREXLogger.Log(new TaskLog
                            {
                                ElementAction = ElementAction.SpotCoordinatesCreated,
                                Status = Status.Warning,
                                ElementName = element.Name,
                                ElementId = element.Id.ToString(),
                                Notes = "Element is not visible in view \"" + view.Name + "\"; skipped."
                            });
                        }
                        else
                        {
                            // A null face is cached too, so an element with no usable face is
                            // traversed once; the warning is still logged for each view.
                            if (!faceCache.TryGetValue(element.Id, out Autodesk.Revit.DB.Face face))
                            {
                                List<Autodesk.Revit.DB.PlanarFace> planarFaces = SpotGeometryHelper.GetHorizontalFaces(element);
                                // Fallback order: top horizontal face, then bottom horizontal
                                // face, then the lowest of all faces that have references.
                                face = SpotGeometryHelper.GetTopFace(planarFaces)
                                       ?? SpotGeometryHelper.GetBottomFace(planarFaces)
                                       ?? SpotGeometryHelper.GetLowestFace(SpotGeometryHelper.GetAllReferencedFaces(element));
                                faceCache[element.Id] = face;
                            }
                            if (face == null)
                            {
                                CYROREXLogger.Log(new TaskLog
                                {
                                    ElementAction = ElementAction.SpotCoordinatesCreated,
                                    Status = Status.Warning,
                                    ElementName = element.Name + " — " + view.Name,
                                    ElementId = element.Id.ToString(),
                                    Notes = "No face with a usable reference was found on the element; skipped."
                                });
                            }
                            else
                            {
                                double averageZ = SpotGeometryHelper.GetFaceCentroid(face).Z;

                                SpotPlan plan = new SpotPlan
                                {
                                    View = view,
                                    ElementName = element.Name + " — " + view.Name,
                                    ElementId = element.Id.ToString(),
                                    Requested = positions.Count
                                };

                                foreach (SpotAnnotationPosition position in positions)
                                {
                                    XYZ corner = GetPlacementPoint(box, position);                                    // plan-view corner → X/Y
                                    // Example: box Min (0,0) and Max (10,4) with TopRight give
                                    // corner (10,0), so the seed (10, 0, averageZ) goes to
                                    // GetPointOnFace.
                                    XYZ point = SpotGeometryHelper.GetPointOnFace(face, new XYZ(corner.X, corner.Y, averageZ)); // true surface pick

                                    if (SpotAnnotationDuplicateGuard.IsDuplicate(existingOrigins, point, DuplicateTolerance))
                                    {
                                        plan.Skipped++;
                                        continue;
                                    }

                                    // Example: TopLeft yields (-1, -1) for the bend and end
                                    // directions passed to GetLeaderPoints.
                                    var (bendDir, endDir) = GetLeaderDirections(position);
                                    SpotPlacement placement = new SpotPlacement { Face = face, Point = point };
                                    SpotGeometryHelper.GetLeaderPoints(view, point, true, bendDir, endDir,
                                                                       out placement.Bend, out placement.End);

                                    existingOrigins.Add(point); // track new points for the duplicate guard
                                    plan.Placements.Add(placement);
                                }

                                // The plan is kept even when every position was skipped or none
                                // was requested, so the element still gets a log entry.
                                plans.Add(plan);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception while planning this pair discards the whole plan,
                        // including placements already computed, and logs it as Failed.
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementAction = ElementAction.SpotCoordinatesCreated,
                            Status = Status.Failed,
                            ElementName = element.Name + " — " + view.Name,
                            ElementId = element.Id.ToString(),
                            Notes = ex.Message
                        });
                    }

                    step++;
                    // Example: with 2 views and 3 elements, the third step reports 3*50/6 = 25.
                    updateProgressBar?.Invoke(step * 50 / totalSteps);
                }
            }

            // ---------- modification: single batched transaction ----------
            int planTotal = Math.Max(1, plans.Count);
            int planDone = 0;

            // One transaction covers all plans; each placement's creation is caught separately, so
            // one failure does not stop the others from being committed.
            using (Transaction t = TransactionUtilities.SetFailureHandling(new Transaction(doc, "Create Spot Coordinates")))
            {
                t.Start();

                foreach (SpotPlan plan in plans)
                {
                    int created = 0;
                    foreach (SpotPlacement placement in plan.Placements)
                    {
                        try
                        {
                            SpotDimension spot = doc.Create.NewSpotCoordinate(plan.View, placement.Face.Reference, placement.Point, placement.Bend, placement.End, placement.Point, true);

                            // The type is changed only when a spot type was resolved and differs
                            // from the type the new spot received.
                            if (spot != null && spotType != null && spot.GetTypeId() != spotType.Id)
                            {
                                spot.ChangeTypeId(spotType.Id);
                            }

                            created++;
                        }
                        catch (Exception ex)
                        {
                            // Messages from failed placements; identical messages collapse into
                            // one through Distinct when the entry is logged.
                            plan.Notes.Add(ex.Message);
                        }
                    }

                    // Returns the nothing-requested note when Requested is 0, an empty string when
                    // nothing was skipped, and otherwise one of two duplicate messages depending
                    // on whether anything was created.
                    string summary = SpotAnnotationDuplicateGuard.BuildNotes(created, plan.Skipped, plan.Requested,
                                                                              "spot coordinate", "No positions are selected in the task settings.");
                    if (!string.IsNullOrEmpty(summary))
                    {
                        plan.Notes.Add(summary);
                    }

                    // Only placements that threw count as failures, because skipped duplicates
                    // were never added to Placements.
                    bool anyFailed = created < plan.Placements.Count;
                    // Example: 2 created and 1 skipped gives Warning, 3 created and 0 skipped
                    // gives Success, and a plan with 0 requested also gives Warning.
                    CYROREXLogger.Log(new TaskLog
                    {
                        ElementAction = ElementAction.SpotCoordinatesCreated,
                        Status = anyFailed ? Status.Failed : (created > 0 && plan.Skipped == 0 ? Status.Success : Status.Warning),
                        ElementName = plan.ElementName,
                        ElementId = plan.ElementId,
                        Notes = string.Join(" ", plan.Notes.Distinct())
                    });

                    planDone++;
                    // Example: with 4 plans, finishing the second reports 50 + 2*50/4 = 75.
                    updateProgressBar?.Invoke(50 + planDone * 50 / planTotal);
                }

                t.Commit();
            }

            updateProgressBar?.Invoke(100);
            // The input units are returned unchanged.
            return cyrorexElementUnits;
        }

        /// <summary>
        /// Bend/end leader directions for the given position; the center position uses a
        /// horizontal leader.
        /// </summary>
        private static (double Bend, double End) GetLeaderDirections(SpotAnnotationPosition position)
        {
            // The default branch covers Center and any other enum value.
            switch (position)
            {
                case SpotAnnotationPosition.TopLeft:     return (-1, -1);
                case SpotAnnotationPosition.TopRight:    return ( 1, -1);
                case SpotAnnotationPosition.BottomLeft:  return (-1,  1);
                case SpotAnnotationPosition.BottomRight: return ( 1,  1);
                default:                                 return (-1,  0); // center
            }
        }

        /// <summary>
        /// Corner or center of the element bounding box, used as the plan-view X/Y for the
        /// host-surface pick.
        /// </summary>
        private static XYZ GetPlacementPoint(BoundingBoxXYZ box, SpotAnnotationPosition position)
        {
            // Only X and Y are used by the caller, which replaces Z with the face centroid's Z.
            double z = box.Min.Z;
            switch (position)
            {
                case SpotAnnotationPosition.TopLeft:     return new XYZ(box.Min.X, box.Min.Y, z);
                case SpotAnnotationPosition.TopRight:    return new XYZ(box.Max.X, box.Min.Y, z);
                case SpotAnnotationPosition.BottomLeft:  return new XYZ(box.Min.X, box.Max.Y, z);
                case SpotAnnotationPosition.BottomRight: return new XYZ(box.Max.X, box.Max.Y, z);
                // Example: Min (0,0) and Max (10,4) give (5,2,Min.Z).
                default:                                 return new XYZ((box.Min.X + box.Max.X) / 2, (box.Min.Y + box.Max.Y) / 2, z);
            }
        }

        /// <summary>
        /// As an iterator, nothing runs until it is enumerated. The first yield asks the router for
        /// the main thread, and Execute runs when enumeration resumes. An exception goes to onError
        /// and ends the enumeration; otherwise onComplete receives the results, or an empty list
        /// when they are null.
        /// </summary>
        public IEnumerable<ThreadRouter> ExecuteWithViewSwitching(
            ISDWTaskSettings taskSettings,
            List<CYROREXElementUnit> inputElementUnits,
            Action<int> updateProgressBar,
            Action<List<CYROREXElementUnit>> onComplete,
            Action<Exception> onError)
        {
            // Run the whole task step on the main thread.
            yield return ThreadRouter.Main;

            List<CYROREXElementUnit> results = null;
            Exception caughtException = null;
            try
            {
                results = Execute(taskSettings, inputElementUnits, updateProgressBar);
            }
            catch (Exception ex)
            {
                caughtException = ex;
            }
            if (caughtException != null)
            {
                onError(caughtException);
                yield break;
            }
            onComplete(results ?? new List<CYROREXElementUnit>());
        }
    }
}
