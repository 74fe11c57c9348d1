/*
 * Static helpers for Revit walls that find ordered end points, the midpoint and the centroid, pull
 * out the wall solid, and sort its faces and edges by how they sit against the location curve.
 * They also walk curtain grids and nested curtain walls, and raise a wall's top to the floor, roof
 * or level found above it. Most geometry methods start from GetWallSolid, which returns the first
 * solid with faces in the wall geometry. FindExteriorBuildingWallsInView draws a temporary
 * rectangle with a room around all walls in a view and reads that room's boundary to find the
 * outer walls. It then rolls everything back, so the model is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;

namespace EvraVio.CYROREX.Core.Elements
{
    public static class WallUtil
    {
        #region Wall Util methods

        /// <summary>
        /// Left and Right name the wall's ends after GetSpecifiedEndPointOfWall reorders them by
        /// orientation, so they need not match curve end indices 0 and 1.
        /// </summary>
        public enum WallEndPoint
        {
            Left = 0,
            Right = 1
        }

        /// <summary>
        /// Get the specified end point of the Wall's Location Curve after adjusting the curve's direction
        /// so that it is parallel to the direction of the wall
        /// </summary>
        public static XYZ GetSpecifiedEndPointOfWall(Wall wall, WallEndPoint wallEndPoint)
        {
            // The midpoint comes from the curve's two end points only, and the offset vector is
            // the orientation turned by -π/2 with RotateUnitVector2D. Curtain walls use the
            // adjusted orientation from GetCurtainWallOrientation.
            var midpoint = wall.Midpoint();
            var vectorToCenterLineOfBoundingBox =
                !wall.IsCurtainWall() ?
                wall.Orientation.RotateUnitVector2D(-Math.PI / 2) :
                GetCurtainWallOrientation(wall).RotateUnitVector2D(-Math.PI / 2);

            // A probe point one unit from the midpoint along the turned vector. Whichever raw end
            // lies closer to it is treated as the left end.
            var righthandSideOfCurve = midpoint + vectorToCenterLineOfBoundingBox;
            // The wall must have a curve-based location; otherwise the cast gives null and reading
            // Curve throws.
            var curve = (wall.Location as LocationCurve).Curve;

            var rawLeftEndPoint = curve.GetEndPoint(0);
            var rawRightEndPoint = curve.GetEndPoint(1);

            XYZ leftEndPoint;
            XYZ rightEndPoint;

            // Example: for a wall from (0,0,0) to (10,0,0), if the turned vector comes out as
            // (1,0,0), the probe is (6,0,0). End 0 is 6 away and end 1 is 4 away, so the ends are
            // swapped and end 1 becomes the left end. Equal distances also take the swapping
            // branch.
            if (rawLeftEndPoint.FindDistance(righthandSideOfCurve) < rawRightEndPoint.FindDistance(righthandSideOfCurve))
            {
                leftEndPoint = rawLeftEndPoint;
                rightEndPoint = rawRightEndPoint;
            }
            else
            {
                leftEndPoint = rawRightEndPoint;
                rightEndPoint = rawLeftEndPoint;
            }

            return wallEndPoint == WallEndPoint.Left ? leftEndPoint : rightEndPoint;
        }

        /// <summary>
        /// The midpoint of the Wall's Location Curve.
        /// </summary>
        public static XYZ Midpoint(this Wall wall)
        {
            // Like the other helpers here, this expects a LocationCurve and throws when the
            // location is point-based.
            var locationCurve = (wall.Location as LocationCurve).Curve;

            return XYZMath.FindMidPoint(locationCurve.GetEndPoint(0), locationCurve.GetEndPoint(1));
        }

        /// <summary>
        /// Wall cannot be a curtain wall.
        /// </summary>
        public static void UpdateWallLocationCurve(Wall w, Curve c)
        {
            // Walls without a curve-based location are left unchanged without any error. Setting
            // Curve needs the document to be in an open transaction.
            var loc = w.Location as LocationCurve;
            if (loc == null) return;

            loc.Curve = c;
        }

        /// <summary>
        /// If two or more walls are joined then there are two faces that are parallel to each other at
        /// the end of the wall. But only returns the outside one. The outside one is the furthest away from the centerline.
        /// </summary>
        public static Face GetParallelOutsideFaceOfJoinedWalls(Wall w, int index, out double distance)
        {
            // distance stays 0 and null is returned when the wall has no solid or no joined wall
            // gives a face.
            distance = 0;
            IList<Face> facesEncountered = new List<Face>();

            var wallLine = w.Location as LocationCurve;
            // index selects which end of the location curve (0 or 1) to examine, and the same
            // index is passed to get_ElementsAtJoin.
            var wallCurvePt = wallLine.Curve.GetEndPoint(index);

            var solid = GetWallSolid(w);
            if (solid != null)
            {
                // Faces are ordered by the distance from their center to the chosen end point, and
                // the nearest one whose center normal IsVertical does not report as vertical is
                // taken. First throws if every face is rejected.
                var originalWallFace = solid.Faces.Cast<Face>().OrderBy(f => f.Evaluate(f.GetFaceCenter()).DistanceTo(wallCurvePt)).First(f =>
                    !f.ComputeNormal(f.GetFaceCenter()).IsVertical());

                var originalWallFaceUv = originalWallFace.GetFaceCenter();
                var originPt = originalWallFace.Evaluate(originalWallFaceUv);
                var originalWallFaceNormal = originalWallFace.ComputeNormal(originalWallFaceUv);

                // Only other walls joined at the same end are considered. The wall itself and
                // non-wall elements are filtered out.
                var joinedWalls = wallLine.get_ElementsAtJoin(index).Cast<Element>().Where(e => e is Wall && e.Id != w.Id).Cast<Wall>().ToList();

                foreach (var joinedWall in joinedWalls)
                {
                    var curve = (joinedWall.Location as LocationCurve).Curve;
                    var dir = XYZMath.FindDirection(curve.GetEndPoint(0), curve.GetEndPoint(1));

                    // Joined walls running along the end face's normal are skipped. Only walls
                    // crossing that direction can carry a face parallel to it.
                    if (!dir.IsParallel(originalWallFaceNormal))
                    {
                        var joinedWallSolid = GetWallSolid(joinedWall);
                        // The joined wall's face whose normal at its center matches the original
                        // end face's normal, that is, a face parallel to it and facing the same
                        // way.
                        var joinedWallFace = joinedWallSolid.Faces.Cast<Face>().FirstOrDefault(f => f.ComputeNormal(f.GetFaceCenter()).IsAlmostEqualTo(originalWallFaceNormal));

                        if (joinedWallFace != null)
                        {
                            facesEncountered.Add(joinedWallFace);

                            // The center of the original end face is projected onto the joined
                            // face's surface, and rslt receives the projection distance.
                            joinedWallFace.GetSurface().Project(originPt, out _, out var rslt);
                            // Faces closer than 0.0001 are treated as coplanar with the original
                            // face and skipped. The first face beyond that distance is returned
                            // along with its distance.
                            if (rslt > 0.0001)
                            {
                                distance = rslt;
                                return joinedWallFace;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public static void ExtendWallToFloorOrRoofAbove(Document currentDoc, View3D view3d, Wall w, bool setTopConstraint)
        {
            // Only floors and roofs count as targets for the upward ray.
            var filter = new LogicalOrFilter(new ElementClassFilter(typeof(Floor)),
                new ElementClassFilter(typeof(RoofBase)));

            var wallCentroid = w.GetWallCentroid();

            // The ray is traced against what the given 3D view shows, so elements hidden in that
            // view are not hit.
            var refIntersector = new ReferenceIntersector(filter, FindReferenceTarget.Face, view3d);

            // Casts upward (+Z) from the wall solid's centroid and keeps the nearest floor or roof
            // face. GetWallCentroid throws if the wall has no solid.
            var refWithContext = refIntersector.FindNearest(wallCentroid, XYZ.BasisZ);

            if (refWithContext != null)
            {
                var reference = refWithContext.GetReference();
                var referencePoint = reference.GlobalPoint;

                // The level of the hit floor or roof. It decides whether the top can be tied to a
                // level.
                var levelId = currentDoc.GetElement(reference).LevelId;

                using (var t = new Transaction(currentDoc).SetErrorHandling())
                {
                    // A transaction is started only when the document is not already modifiable;
                    // otherwise the changes join the caller's open transaction, and the checks
                    // before Commit keep it away from a transaction that was never started.
                    if(!currentDoc.IsModifiable)
                        t.Start("Set Wall Top Constraint and Offset");

                    // Ties the wall top to the hit element's level with an offset equal to the hit
                    // height minus the level's project elevation. Example: a hit at Z = 12 above a
                    // level at 10 gives a top offset of 2.
                    if (setTopConstraint && levelId != ElementId.InvalidElementId)
                    {
                        var level = (Level) currentDoc.GetElement(levelId);

                        var offset = referencePoint.Z - level.ProjectElevation;

                        // Errors from setting the parameters are swallowed, so the wall can be
                        // left unchanged without notice.
                        try
                        {
                            w.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(levelId);
                            w.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET).Set(offset);
                        }
                        catch
                        {
                            // ignored
                        }

                        // Commits here only when this method started the transaction. Once
                        // committed, the status check below no longer sees Started, so no second
                        // commit happens.
                        if (t.HasStarted())
                            t.Commit();
                    }
                    else
                    {
                        GetTopAndBottomFacesOfWall(w, out var bottomFace, out var topFace);
                        var topFaceCenter = topFace.Evaluate(topFace.GetFaceCenter());

                        var offset = referencePoint.Z - topFaceCenter.Z;

                        // Without a usable level, the unconnected height parameter is set instead,
                        // using the vertical difference computed just above.
                        var unconnectedHeight = w.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);

                        try
                        {
                            unconnectedHeight.Set(offset);
                        }
                        catch
                        {
                            // ignored
                        }
                    }

                    // Commits only a transaction this method started. Changes made inside a
                    // caller's transaction are left for the caller to commit.
                    if(t.GetStatus() == TransactionStatus.Started)
                        t.Commit();
                }
            }
            else
            {
                // No floor or roof lies above, so the same upward ray is traced against levels
                // instead.
                var refIntersector2D = new ReferenceIntersector(new ElementClassFilter(typeof(Level)), FindReferenceTarget.Face, view3d);

                var nearestLevel = refIntersector2D.FindNearest(wallCentroid, XYZ.BasisZ);

                if (nearestLevel != null)
                {
                    var reference = nearestLevel.GetReference();

                    // As in the other branch, a transaction is started only when the document is
                    // not already modifiable.
                    using (var t = new Transaction(currentDoc).SetErrorHandling())
                    {
                        if (!currentDoc.IsModifiable)
                            t.Start("Set Wall Top Constraint");

                        // The wall top is constrained to the hit level. No offset is set in this
                        // branch.
                        w.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).Set(reference.ElementId);

                        if (t.GetStatus() == TransactionStatus.Started)
                            t.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Retrieve the most exterior face for the given wall. The wall must be vertical.
        /// It assumes that the constraints are locked.
        /// </summary>
        public static Face GetExteriorWallFace(Wall wall)
        {
            // Takes the first exterior side face reference from HostObjectUtils and returns null
            // when the wall reports none.
            var reference = HostObjectUtils.GetSideFaces(wall, ShellLayerType.Exterior).FirstOrDefault();

            // Resolves the reference back to its geometry object. The result is null if that
            // object is not a Face.
            return reference != null ? wall.Document.GetElement(reference).GetGeometryObjectFromReference(reference) as Face : null;
        }

        public static void GetWallEdges(Wall wall, out List<Edge> horizontalEdges, out List<Edge> verticalEdges)
        {
            // Both lists are created first, so callers always get empty lists, never null, when
            // the wall has no location curve.
            horizontalEdges = new List<Edge>();
            verticalEdges = new List<Edge>();
            if (!(wall.Location is LocationCurve locationCurve)) return;

            var curve = locationCurve.Curve;

            if (curve == null) return;

            // Curtain walls have no usable solid of their own, so their edges are gathered from
            // each panel's instance geometry instead.
            if (wall.WallType.Kind == WallKind.Curtain)
            {
                var panels = GetCurtainWallPanels(wall);
                if (panels == null || !panels.Any()) return;

                // ComputeReferences is set so edges carry references. Edges without one are
                // skipped below.
                var option = new Options() { ComputeReferences = true, IncludeNonVisibleObjects = false };

                foreach (var panel in panels)
                {
                    foreach (var geoObj in panel.get_Geometry(option))
                    {
                        if(!(geoObj is GeometryInstance geometryInstance)) continue;

                        foreach (var geo in geometryInstance.GetInstanceGeometry())
                        {
                            if (!(geo is Solid solid)) continue;

                            foreach (Edge solidEdge in solid.Edges)
                            {
                                var solidEdgeCurve = solidEdge.AsCurve();

                                // Closed curves such as full circles are skipped because they have
                                // no single direction.
                                if (solidEdgeCurve.IsCyclic) continue;
                           
                                if (solidEdge.Reference == null) continue;

                                var direction = solidEdgeCurve.Direction();

                                // Edges parallel to Z go in the vertical list, and edges parallel
                                // to the wall curve's direction go in the horizontal list. Edges
                                // in any other direction are dropped.
                                if (direction.IsParallel(XYZ.BasisZ))
                                    verticalEdges.Add(solidEdge);
                                else if (direction.IsParallel(curve.Direction()))
                                    horizontalEdges.Add(solidEdge);
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-curtain walls are read straight from the wall's own solids with the same
                // filtering as the curtain branch.
                var option = new Options() { ComputeReferences = true, IncludeNonVisibleObjects = false };

                foreach (var geoObj in wall.get_Geometry(option))
                {
                    if (!(geoObj is Solid solid)) continue;

                    foreach (Edge solidEdge in solid.Edges)
                    {
                        var solidEdgeCurve = solidEdge.AsCurve();

                        if (solidEdgeCurve.IsCyclic) continue;

                        if (solidEdge.Reference == null) continue;

                        var direction = solidEdgeCurve.Direction();

                        if (direction.IsParallel(XYZ.BasisZ))
                            verticalEdges.Add(solidEdge);
                        else if (direction.IsParallel(curve.Direction()))
                            horizontalEdges.Add(solidEdge);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts faces by their normal at the face center against the Z axis and the wall curve's
        /// direction. Faces fitting none of the three lists are dropped, as are faces without a
        /// reference.
        /// </summary>
        public static void GetWallFaces(Wall wall, out List<Face> horizontalFaces,
            out List<Face> exteriorAndInteriorFaces, out List<Face> verticalFaces)
        {
            horizontalFaces = new List<Face>();
            exteriorAndInteriorFaces = new List<Face>();
            verticalFaces = new List<Face>();

            if (!(wall.Location is LocationCurve locationCurve)) return;
            var curve = locationCurve.Curve;
            if (curve == null) return;

            if (wall.WallType.Kind == WallKind.Curtain)
            {
                var panels = GetCurtainWallPanels(wall);
                if (panels == null || !panels.Any()) return;

                var option = new Options { ComputeReferences = true, IncludeNonVisibleObjects = false };

                foreach (var panel in panels)
                {
                    foreach (var geoObj in panel.get_Geometry(option))
                    {
                        if(!(geoObj is GeometryInstance geometryInstance)) continue;

                        foreach (var geo in geometryInstance.GetInstanceGeometry())
                        {
                            if (!(geo is Solid solid)) continue;

                            foreach (Face face in solid.Faces)
                            {
                                if (face.Reference == null) continue;
                                var normal = face.ComputeNormal(face.GetFaceCenter());

                                // A normal along Z marks a top or bottom face, and a normal along
                                // the wall curve marks an end face, which goes in verticalFaces.
                                if (normal.IsParallel(XYZ.BasisZ))
                                    horizontalFaces.Add(face);
                                else if (normal.IsParallel(curve.Direction()))
                                    verticalFaces.Add(face);
                                else if (normal.IsPerpendicular(curve.Direction()) &&
                                         !normal.IsParallel(XYZ.BasisZ))
                                {
                                    // A normal across the wall curve and not along Z marks one of
                                    // the long side faces.
                                    exteriorAndInteriorFaces.Add(face);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                var option = new Options() { ComputeReferences = true, IncludeNonVisibleObjects = false };

                foreach (var geoObj in wall.get_Geometry(option))
                {
                    if (!(geoObj is Solid solid)) continue;

                    foreach (Face face in solid.Faces)
                    {
                        if (face.Reference == null) continue;
                        var normal = face.ComputeNormal(face.GetFaceCenter());

                        if (normal.IsParallel(XYZ.BasisZ))
                            horizontalFaces.Add(face);
                        else if (normal.IsParallel(curve.Direction()))
                            verticalFaces.Add(face);
                        else if (normal.IsPerpendicular(curve.Direction()) && !normal.IsParallel(XYZ.BasisZ))
                        {
                            exteriorAndInteriorFaces.Add(face);
                        }
                    }
                }
            }
        }

        public static IList<WallType> GetCurtainWallTypes(Document doc)
        {
            // Filters by WallKind.Curtain, so every curtain wall type in the document is returned,
            // whether or not any instance exists.
            return new FilteredElementCollector(doc).OfClass(typeof(WallType)).Cast<WallType>()
                .Where(w => w.Kind == WallKind.Curtain).ToList();
        }

        public static bool IsCurtainWall(this Wall wall)
        {
            // A wall counts as a curtain wall when it has a curtain grid, not by its type's
            // WallKind.
            return wall.CurtainGrid != null;
        }

        public static XYZ GetCurtainWallOrientation(Wall wall)
        {
            var ort = wall.Orientation;
            // For an unflipped curtain wall the orientation is turned by π in plan, reversing it.
            // A flipped curtain wall keeps its Orientation.
            if (!wall.Flipped)
            {
                ort = ort.RotateUnitVector2D(Math.PI);
            }

            return ort;
        }

        public static double CalcMullionWidth(this MullionType mullionType)
        {
            var paramSet = mullionType.Parameters;
            var width = 0.0;

            // Every parameter whose name contains "Width on side" is summed. Example: sides of 0.1
            // and 0.15 give 0.25. A type with no such parameter gives 0.
            foreach (Parameter param in paramSet)
            {
                if (param.Definition.Name.Contains("Width on side"))
                {
                    var paramWidth = param.AsDouble();
                    width += paramWidth;
                }
            }

            return width;
        }

        public static Wall GetHostCurtainWall(Document doc, Wall curtainWall)
        {
            var c = curtainWall;

            // Follows stacked-wall owner ids upward until the id integer is -1, the invalid id,
            // which means the wall has no owner.
            while (c.StackedWallOwnerId.GetElementIdInteger() != -1)
                c = doc.GetElement(c.StackedWallOwnerId) as Wall;

            return c;
        }

        public enum NnestedCurtainWallElementType
        {
            UGridlines = 0,
            VGridlines = 1,
            Mullions = 2
        }

        public static List<ElementId> GetNestedCurtainWallElements(Document doc, Wall curtainWall,
            NnestedCurtainWallElementType cwElementType)
        {
            var ids = new List<ElementId>();

            // Only the element kind matching cwElementType is collected from this wall's own grid.
            if (cwElementType == NnestedCurtainWallElementType.UGridlines) ids.AddRange(curtainWall.CurtainGrid.GetUGridLineIds());
            if (cwElementType == NnestedCurtainWallElementType.VGridlines) ids.AddRange(curtainWall.CurtainGrid.GetVGridLineIds());
            if (cwElementType == NnestedCurtainWallElementType.Mullions)
            {
                foreach (var elementId in curtainWall.CurtainGrid.GetMullionIds())
                {
                    if (!(doc.GetElement(elementId) is Mullion mullion)) continue;
                    // Invisible mullions are left out of the result.
                    if(mullion.Invisible) continue;

                    ids.Add(mullion.Id);
                }
            }

            // Panels whose host panel is a wall are nested curtain walls. Each is searched
            // recursively for the same kind, so ids from every nesting depth end up in one list.
            foreach (var elementId in curtainWall.CurtainGrid.GetPanelIds())
            {
                if (!(doc.GetElement(elementId) is Panel panel)) continue;

                var hostPanelId = panel.FindHostPanel();

                // A host id integer of -1 means the panel has no host, so there is nothing to
                // recurse into.
                if (hostPanelId.GetElementIdInteger() == -1) continue;


                if (doc.GetElement(hostPanelId) is Wall nestedCurtainWall)
                {
                    var id = GetNestedCurtainWallElements(doc, nestedCurtainWall, cwElementType);

                    if (id == null || id.Count() <= 0) continue;
                    ids.AddRange(id);
                }
            }

            return ids;
        }

        public static ICollection<Curve> GetGridLineSegments(Document doc, IEnumerable<ElementId> ids)
        {
            // Every id must resolve to a CurtainGridLine, and each line's AllSegmentCurves are
            // flattened into one list.
            IList<Curve> gridLineSegments = new List<Curve>();

            foreach (var elementId in ids)
            {
                var gridLine = doc.GetElement(elementId) as CurtainGridLine;
                foreach (Curve curve in gridLine.AllSegmentCurves)
                {
                    gridLineSegments.Add(curve);
                }
            }

            return gridLineSegments;
        }

        public static List<Panel> GetCurtainWallPanels(Wall curtainWall)
        {
            // The wall must have a curtain grid. Grid cells filled by something other than a Panel
            // are dropped by OfType.
            return curtainWall.CurtainGrid.GetPanelIds().Select(x => curtainWall.Document.GetElement(x)).OfType<Panel>()
                .ToList();
        }

        public static Solid GetWallSolid(Wall w)
        {
            return GetWallSolid(w, null);
        }

        public static Solid GetWallSolid(Wall w, Options o)
        {
            // By default, references are computed and non-visible geometry is included.
            var opt = o ?? new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };

            foreach (var obj in w.get_Geometry(opt))
            {
                if (!(obj is Solid geomSolid)) continue;
                // Solids with no faces are skipped, and the first solid that has faces is
                // returned. The result is null when no such solid exists.
                if (geomSolid.Faces.Size > 0) return geomSolid;
            }

            return null;
        }

        public static void GetTopAndBottomFacesOfWall(Wall w, out Face topFace, out Face bottomFace)
        {
            var solid = GetWallSolid(w);

            topFace = null;
            bottomFace = null;
            if (solid == null) return;

            // Faces are ordered by the height of their center point. The highest center gives the
            // top face and the lowest gives the bottom face. GetWallSolid only returns solids with
            // faces, so First and Last cannot fail on an empty list.
            IList<Face> allFaces = solid.Faces.ToList().OrderByDescending(f => f.Evaluate(f.GetFaceCenter()).Z).ToList();

            topFace = allFaces.First();
            bottomFace = allFaces.Last();
        }

        public static XYZ GetWallCentroid(this Wall w)
        {
            return GetWallSolid(w).ComputeCentroid();
        }

        public static double Length(this Wall w)
        {
            // The length is read from the wall's curve length parameter in internal units.
            return w.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();
        }

        public static List<List<WallDataGroup>> FindExteriorBuildingWallsInView(View view)
        {
            //create a room on this view level and set its boundary to contain all walls present in the view
            var doc = view.Document;

            // Margin added to each side of the walls' bounding box in X and Y, in internal units.
            var convert = 3.28084;

            var viewBoundingBox = GetBoundingBoxAroundAllWalls(doc, view);

            // Reached only for a null document or view. With no visible walls,
            // GetBoundingBoxAroundAllWalls still returns a default box.
            if (viewBoundingBox == null)
                return null;

            // Growing the box by the margin keeps the temporary boundary rectangle clear of every
            // wall, leaving a gap that the room can fill.
            var expansionOffset = convert * (XYZ.BasisX + XYZ.BasisY);

            viewBoundingBox.Min -= expansionOffset;
            viewBoundingBox.Max += expansionOffset;

            var points = viewBoundingBox.GetBottomCorners();

            var roomCurveArray = new CurveArray();

            // Joins corner i to corner i + 1, and the last corner back to the first, closing the
            // rectangle.
            for (var i = 0; i < 4; i++)
            {
                var nextIndex = i < 3 ? i + 1 : 0;

                roomCurveArray.Append(Line.CreateBound(points[i], points[nextIndex]));
            }

            // The transaction group is rolled back after the boundary is read, so the room and
            // boundary lines never stay in the model.
            using (var t = new TransactionGroup(doc))
            {
                Room room = null;
                t.Start("Find Outermost Walls");
                using (var tr = new Transaction(doc).SetErrorHandling())
                {
                    tr.Start("Create New Room Boundary Lines");
                    //warning about overlapping lines aconsidered harmless
                    var options = tr.GetFailureHandlingOptions();
                    // Warnings from the new boundary lines, such as overlaps, are handled by
                    // WarningErrorHandler so they do not stop the commit.
                    options.SetFailuresPreprocessor(new Handlers.WarningErrorHandler());
                    tr.SetFailureHandlingOptions(options);

                    // The view must have an associated level (GenLevel) for the sketch plane and
                    // the room.
                    var sketchPlane = SketchPlane.Create(doc, view.GenLevel.Id);

                    doc.Create.NewRoomBoundaryLines(sketchPlane, roomCurveArray, view);

                    var uvConvert = 1.9685;

                    // The room point lies 1.9685 inside the expanded box's minimum corner, which
                    // is within the 3.28084 margin and so between the rectangle and the walls.
                    // Example: a walls' box minimum of (0,0) expands to (-3.28084,-3.28084), and
                    // the room goes at (-1.31234,-1.31234).
                    var uv = new UV(viewBoundingBox.Min.X + uvConvert, viewBoundingBox.Min.Y + uvConvert);

                    // The room fills the ring between the rectangle and the building. Its inner
                    // boundary runs along the outer faces of the exterior walls.
                    room = doc.Create.NewRoom(view.GenLevel, uv);

                    if (room == null)
                    {
                        tr.RollBack();
                        return null;
                    }

                    tr.Commit();
                }

                // The boundary is read while the room still exists, before the rollback that
                // follows.
                var boundaryLines = RetrieveWallsGeneratingRoomBoundaries(doc, room);

                t.RollBack();

                return boundaryLines;
            }
        }

        /// <summary>
        /// Retrieve the bounding box sorrounding all walls visible in the given view and level
        /// </summary>
        public static BoundingBoxXYZ GetBoundingBoxAroundAllWalls(Document doc, View view)
        {
            if (doc == null || view == null) return null;

            var viewBoundingBox = new BoundingBoxXYZ();

            // Only walls that have a bounding box in the given view are included.
            var walls = new FilteredElementCollector(doc).OfClass(typeof(Wall)).Where(w => w.get_BoundingBox(view) != null).Select(x => x as Wall).ToList();

            foreach (var wall in walls)
            {
                viewBoundingBox.ExpandToContain(wall.get_BoundingBox(view));
            }

            return viewBoundingBox;
        }

        private static List<List<WallDataGroup>> RetrieveWallsGeneratingRoomBoundaries(Document doc, Room room)
        {
            var returnLines = new List<List<WallDataGroup>>();

            // Each boundary loop of the room becomes at most one inner list of the result.
            var segmentBoundaries = room.GetBoundarySegments(new SpatialElementBoundaryOptions());

            foreach (var boundary in segmentBoundaries)
            {
                var wallDataGroups = new List<WallDataGroup>();
                // Tracks UniqueIds so a wall that contributes several segments to one loop appears
                // only once, paired with its first line or arc segment.
                var done = new List<string>();

                foreach (var segment in boundary)
                {
                    var elem = doc.GetElement(segment.ElementId);

                    // Segments from non-wall elements, such as the temporary boundary lines, are
                    // skipped. This leaves the rectangle's loop empty.
                    if (elem == null || done.Contains(elem.UniqueId) || !(elem is Wall)) continue;

                    if (segment.GetCurve() is Line line)
                    {
                        wallDataGroups.Add(new WallDataGroup(elem as Wall, line));
                        done.Add(elem.UniqueId);
                    }
                    else if (segment.GetCurve() is Arc arc)
                    {
                        wallDataGroups.Add(new WallDataGroup(elem as Wall, arc));
                        done.Add(elem.UniqueId);
                    }
                }

                // Loops with no walls are not added.
                if (wallDataGroups.Any())
                    returnLines.Add(wallDataGroups);
            }

            return returnLines;
        }

        /// <summary>
        /// Get joined walls to the given wall
        /// </summary>
        public static List<Wall> GetJoinedWalls(Wall wall, out Wall leftOrLowWall, out Wall rightOrHighWall, List<WallDataGroup> exteriorWalls = null)
        {
            leftOrLowWall = null; rightOrHighWall = null;
            if (wall == null) return new List<Wall>();

            var loc = (LocationCurve)wall.Location;
            // Elements joined at both ends of the wall are gathered. A wall joined at both ends
            // appears twice in the list.
            var curve1 = loc.get_ElementsAtJoin(0);
            var curve2 = loc.get_ElementsAtJoin(1);

            var joinedWalls = curve1.Cast<object>().Select(x => x as Wall).Where(w => w != null && !w.UniqueId.Equals(wall.UniqueId)).Select(w => w).ToList();

            joinedWalls.AddRange(curve2.Cast<object>().Select(x => x as Wall).Where(w => w != null && !w.UniqueId.Equals(wall.UniqueId)).Select(w => w));

            if (!joinedWalls.Any()) return joinedWalls;

            // When exterior walls are given, only joined walls that appear among them are kept.
            if (exteriorWalls != null && exteriorWalls.Any())
                joinedWalls = joinedWalls.Where(w => exteriorWalls.Any(e => e.Wall.UniqueId.Equals(w.UniqueId))).ToList();

            // ptStart is the end with the lower Y when the wall runs along Y, and otherwise the
            // end with the lower X. ptEnd is the opposite end. Example: a wall from (10,0) to
            // (0,0) gives ptStart (0,0) and ptEnd (10,0).
            var ptStart =
                loc.Curve.Direction().IsParallel(XYZ.BasisY)
                    ? loc.Curve.GetEndPoint(0).Y < loc.Curve.GetEndPoint(1).Y ? loc.Curve.GetEndPoint(0) : loc.Curve.GetEndPoint(1)
                    : loc.Curve.GetEndPoint(0).X < loc.Curve.GetEndPoint(1).X ? loc.Curve.GetEndPoint(0) : loc.Curve.GetEndPoint(1);

            var ptEnd =
                loc.Curve.Direction().IsParallel(XYZ.BasisY)
                    ? loc.Curve.GetEndPoint(0).Y > loc.Curve.GetEndPoint(1).Y ? loc.Curve.GetEndPoint(0) : loc.Curve.GetEndPoint(1)
                    : loc.Curve.GetEndPoint(0).X > loc.Curve.GetEndPoint(1).X ? loc.Curve.GetEndPoint(0) : loc.Curve.GetEndPoint(1);

            foreach (var w in joinedWalls)
            {
                // The search stops once both neighbours are found. Until then, a later wall near
                // the same end replaces an earlier one.
                if (leftOrLowWall != null && rightOrHighWall != null)
                    break;

                var curve = (w.Location as LocationCurve)?.Curve;

                if (curve == null) continue;

                // A joined wall whose curve lies within 0.2 of an end counts as the neighbour at
                // that end. A wall near both ends can fill both outputs.
                if (curve.Distance(ptStart) < 0.2)
                    leftOrLowWall = w;

                if (curve.Distance(ptEnd) < 0.2)
                    rightOrHighWall = w;
            }

            return joinedWalls;
        }



        #endregion
    }
}
