/*
 * Sets and reshapes view crop regions in a Revit document: cropping a view to a planar loop,
 * assigning a scope box, and resizing an elevation's crop rectangle to a vertical range. Each
 * elevation helper derives a bottom and a top elevation and passes them to
 * AdjustElevationCropBoundaryToElevations, which rebuilds the rectangle from the lowest crop edge.
 * The bottom and top come from a wall's level and height, from a room's level and height, or from
 * the nearest floor or roof above a point, found by ray casting in a temporary 3D view. The room
 * overload picks its wall by ray casting inside a rolled-back sub-transaction and otherwise falls
 * back to the room height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers.Math;
using Autodesk.Revit.DB.Analysis;
using EvraVio.CYROREX.Core.UI;

namespace EvraVio.CYROREX.Revit.Commands.Helpers
{
    public static class ViewCropUtil
    {
        /// <summary>
        /// Rejects open or non-planar loops with a dialog, and returns silently when the crop
        /// manager rejects the shape. It starts its own transaction only when the document is not
        /// already modifiable; otherwise the edits join the caller's open transaction.
        /// </summary>
        public static void CropViewToCurveLoop(View v, CurveLoop loop)
        {
            if (loop.IsOpen() || !loop.HasPlane())
            {
                UIUtil.ShowRevitDialogMessage("Error with CurveLoop in {CropViewToCurveLoop} method", "Loop is either open or non-planar.");
                return;
            }

            Document doc = v.Document;
            ViewCropRegionShapeManager viewCroppRegion = v.GetCropRegionShapeManager();
            if (!viewCroppRegion.IsCropRegionShapeValid(loop))
                return;

            using (Transaction tr = new Transaction(doc).SetErrorHandling())
            {
                if (!doc.IsModifiable)
                    tr.Start("Crop View");
                v.CropBoxActive = true;
                viewCroppRegion.SetCropShape(loop);
                // When the caller owns the transaction, the crop changes stay pending in it and
                // nothing is committed here.
                if (!tr.HasStarted())
                    return;
                tr.Commit();
            }
        }

        /// <summary>
        /// Writes the scope box id to the view's VIEWER_VOLUME_OF_INTEREST_CROP parameter and
        /// returns the result of Set. It follows the same rule as CropViewToCurveLoop, opening and
        /// committing its own transaction only if none is already open.
        /// </summary>
        public static bool SetViewScopeBox(View v, ElementId scopeBoxId)
        {
            Document doc = v.Document;
            bool isSet = false;
            using (Transaction tr = new Transaction(doc).SetErrorHandling())
            {
                if (!doc.IsModifiable)
                    tr.Start("Set Scope Box");
                isSet = v.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).Set(scopeBoxId);
                if (tr.HasStarted())
                    tr.Commit();
            }
            return isSet;
        }
        /// <summary>
        /// Bottom is the wall's level elevation plus its base offset, or 0 when the level cannot be
        /// found; top adds the user height. Example: a level at 10 ft, a base offset of 1 ft and a
        /// height of 9 ft give a crop from 11 ft to 20 ft.
        /// </summary>
        public static ViewSection AdjustElevationCropBoundaryToTopOfWall(ViewSection elevation, Wall wall, (double top, double right, double bottom, double left) viewCropOffset = default)
        {
            double wallToLevelOffset = wall.Document.GetElement(wall.LevelId) is Level level ? level.ProjectElevation + wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble() : 0;
            double wallHeight = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
            double wallTopElevation = wallToLevelOffset + wallHeight;
            return AdjustElevationCropBoundaryToElevations(elevation, wallToLevelOffset, wallTopElevation, viewCropOffset: viewCropOffset);
        }

        /// <summary>
        /// Finds the wall the elevation faces from the room's centroid and crops to that wall's
        /// height, or to the room height when no wall is found or any step throws. It needs an open
        /// transaction, since the sub-transaction nests inside it, and every model change made here
        /// is rolled back before the crop is set.
        /// </summary>
        public static ViewSection AdjustElevationCropBoundaryToTopOfWall(ViewSection elevation, Room r, (double top, double right, double bottom, double left) viewCropOffset = default)
        {
            Document doc = elevation.Document;
            Wall targetWall = null;

            using (SubTransaction subT = new SubTransaction(doc))
            {
                try
                {
                    subT.Start();

                    SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();
                    // Flattens all boundary loops into one segment list; walls among them are
                    // remembered so that ray hits can later be matched to the room's own boundary.
                    List<BoundarySegment> boundarySegments = r.GetBoundarySegments(options).SelectMany(x => x.Select(y => y)).ToList();
                    List<ElementId> boundaryWallsInRoom = new List<ElementId>();

                    foreach (BoundarySegment bs in boundarySegments)
                    {
                        Element elem = null;
                        // Segments from linked models are skipped, so only host-document walls
                        // count as boundary walls.
                        if (bs.LinkElementId == ElementId.InvalidElementId)
                        {
                            elem = doc.GetElement(bs.ElementId);
                            if (elem is Wall)
                                boundaryWallsInRoom.Add(bs.ElementId);
                        }
                        if (elem is HostObject ho)
                        {
                            // Deletes the inserts found on each boundary host before the ray cast,
                            // including rectangular openings and embedded walls but excluding
                            // shadows and shared embedded inserts; the deletion lasts only until
                            // the rollback.
                            var familyInstList = ho.FindInserts(true, false, true, false);
                            foreach (ElementId inst in familyInstList)
                                doc.Delete(inst);
                        }
                    }

                    // Tries the named 3D view type first and falls back to the first
                    // three-dimensional view family type, because ReferenceIntersector needs a 3D
                    // view to run.
                    View3D view3D = View3D.CreatePerspective(doc, ViewUtil.GetViewTypeIdByName(doc, "3D View"));
                    if (view3D is null)
                    {
                        FilteredElementCollector fec = new FilteredElementCollector(doc);
                        view3D = View3D.CreateIsometric(doc, fec.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(k => k.ViewFamily == ViewFamily.ThreeDimensional).Id);
                    }
                    view3D.IsSectionBoxActive = false;

                    XYZ origin = new SpatialElementGeometryCalculator(doc).CalculateSpatialElementGeometry(r).GetGeometry().ComputeCentroid();
                    ElementFilter elFilter = new LogicalOrFilter(new List<ElementFilter> { new ElementCategoryFilter(BuiltInCategory.OST_Walls), new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels), new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions) });
                    // Casts from the room centroid opposite the elevation's view direction,
                    // hitting walls, curtain panels and mullions.
                    IList<ReferenceWithContext> references = new ReferenceIntersector(elFilter, FindReferenceTarget.Element, view3D).Find(origin, elevation.ViewDirection.Negate());
                    if (view3D != null)
                        doc.Delete(view3D.Id);

                    if (references is not null)
                    {
                        List<Tuple<Wall, double, bool>> elems = new List<Tuple<Wall, double, bool>>();
                        foreach (ReferenceWithContext r1 in references)
                        {
                            Wall w = null;
                            Reference reference = r1.GetReference();
                            Element elem = reference.LinkedElementId == ElementId.InvalidElementId ?
                                doc.GetElement(reference.ElementId) :
                                doc.GetElementFromLinkElement(reference);
                            // Panels and mullions are mapped to their host wall, so curtain wall
                            // hits resolve to the Wall that owns them.
                            switch (elem.Category.Id.GetElementIdInteger())
                            {
                                case ((int)BuiltInCategory.OST_CurtainWallMullions):
                                    if (elem is Mullion m)
                                        w = m.Host as Wall;
                                    break;
                                case ((int)BuiltInCategory.OST_CurtainWallPanels):
                                    if (elem is Panel p)
                                        w = p.Host as Wall;
                                    break;
                                default:
                                    w = elem as Wall;
                                    break;
                            }
                            if (w is not null)
                            {
                                Tuple<Wall, double, bool> item = new Tuple<Wall, double, bool>(w, r1.Proximity, boundaryWallsInRoom.Contains(w.Id));
                                elems.Add(item);
                            }
                        }

                        // Among hits on the room's own boundary walls it takes the farthest one;
                        // with none of those, it takes the nearest hit of any wall. An empty hit
                        // list makes First throw, and the catch turns that into the room-height
                        // fallback. Example: hits at 2 ft (not a boundary wall), 8 ft and 12 ft
                        // (both boundary walls) choose the 12 ft wall.
                        var targetWallList = elems.Where(x => x.Item3);
                        targetWall = !targetWallList.Any() ?
                                            elems.OrderBy(x => x.Item2).First().Item1 :
                                            targetWallList.OrderByDescending(x => x.Item2).First().Item1;
                    }

                    // Rolling back restores the deleted inserts and discards the temporary 3D
                    // view, leaving the model as it was before the sub-transaction.
                    subT.RollBack();
                }
                catch (Exception)
                {
                    if (subT.HasStarted())
                        subT.RollBack();
                }
            }

            if (targetWall is not null)
                return AdjustElevationCropBoundaryToTopOfWall(elevation, targetWall, viewCropOffset: viewCropOffset);
            else
                return AdjustElevationCropBoundaryToRoomHeight(elevation, r, viewCropOffset: viewCropOffset);
        }

        /// <summary>
        /// Bottom is the room's level elevation plus its base offset; top adds UnboundedHeight.
        /// Example: a level at 0, an offset of 0.5 ft and a height of 9 ft give 0.5 ft to 9.5 ft.
        /// </summary>
        public static ViewSection AdjustElevationCropBoundaryToRoomHeight(ViewSection elevation, Room r, (double top, double right, double bottom, double left) viewCropOffset = default)
        {
            double LevelElevation = r.Level.ProjectElevation + r.BaseOffset;
            double topElevation = LevelElevation + r.UnboundedHeight;
            return AdjustElevationCropBoundaryToElevations(elevation, LevelElevation, topElevation, viewCropOffset);
        }

        /// <summary>
        /// Uses the room's location point and expects Location to be a LocationPoint.
        /// </summary>
        public static ViewSection AdjustElevationCropBoundaryToFloorRoofAbove(ViewSection elevation, Room r, (double top, double right, double bottom, double left) viewCropOffset = default)
        {
            XYZ pt = (r.Location as LocationPoint).Point;
            return AdjustElevationCropBoundaryToFloorRoofAbove(elevation, pt, viewCropOffset);
        }

        /// <summary>
        /// Casts upward from just above the point (offset by InToFt(0.5)) to the nearest floor or
        /// roof face and uses that hit's Z as the top; the bottom is the point's own Z. It creates
        /// and deletes a temporary 3D view directly, so the caller must have a transaction open.
        /// </summary>
        public static ViewSection AdjustElevationCropBoundaryToFloorRoofAbove(ViewSection elevation, XYZ originPt, (double top, double right, double bottom, double left) viewCropOffset = default)
        {
            Document doc = elevation.Document;
            // Stays 1 ft above the point when no floor or roof is hit above it.
            double topElevation = originPt.Z + 1;

            View3D v = View3D.CreatePerspective(doc, ViewUtil.GetViewTypeIdByName(doc, "3D View"));
            if (v is null)
            {
                FilteredElementCollector fec = new FilteredElementCollector(doc);
                v = View3D.CreateIsometric(doc, fec.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(k => k.ViewFamily == ViewFamily.ThreeDimensional).Id);
            }

            ElementFilter elFilter = new LogicalOrFilter(new ElementCategoryFilter(BuiltInCategory.OST_Floors), new ElementCategoryFilter(BuiltInCategory.OST_Roofs));
            ReferenceWithContext reference = new ReferenceIntersector(elFilter, FindReferenceTarget.Face, v).FindNearest(originPt + XYZ.BasisZ * EvraVio.CYROREX.Core.Helpers.Math.Math.InToFt(0.5), XYZ.BasisZ);
            if (reference != null)
                topElevation = reference.GetReference().GlobalPoint.Z;
            if (v is not null)
                doc.Delete(v.Id);
            return AdjustElevationCropBoundaryToElevations(elevation, originPt.Z, topElevation, viewCropOffset: viewCropOffset);
        }

        /// <summary>
        /// Collects elements whose ID_PARAM value equals the view's id and returns the first one
        /// that is not the view itself, or null when none matches.
        /// </summary>
        public static ElementId GetCropBoxForView(View view)
        {
            ElementParameterFilter pf = new ElementParameterFilter(new FilterElementIdRule(new ParameterValueProvider(new ElementId(BuiltInParameter.ID_PARAM)), new FilterNumericEquals(), view.Id));
            return new FilteredElementCollector(view.Document).WherePasses(pf).ToElementIds().FirstOrDefault(a => a.GetElementIdInteger() != view.Id.GetElementIdInteger());
        }

        /// <summary>
        /// Replaces the first crop loop with a rectangle that keeps the horizontal span of its
        /// lowest edge and runs from bottomElevation to topElevation. It turns on and shows the
        /// crop box, and it needs an open transaction from the caller.
        /// </summary>
        public static ViewSection AdjustElevationCropBoundaryToElevations(ViewSection elevation, double bottomElevation, double topElevation, (double top, double right, double bottom, double left) viewCropOffset = default)
        {
            elevation.CropBoxActive = true;
            elevation.CropBoxVisible = true;
            var cropBox = elevation.GetCropRegionShapeManager();

            var shape = cropBox.GetCropShape().First();
            if (shape == null) return elevation;

            // The lowest edge is the curve with the smallest start-point Z, with ties broken by
            // end-point Z; its X and Y ends fix the rectangle's width.
            Curve c = shape.OrderBy(c => c.GetEndPoint(0).Z).ThenBy(c => c.GetEndPoint(1).Z).ToList().FirstOrDefault();
            if (c == null) return elevation;

            XYZ endPoint0 = c.GetEndPoint(0);
            XYZ endPoint1 = c.GetEndPoint(1);
            // pt1 and pt2 lie on the bottom edge, pt3 sits above pt2 and pt4 above pt1, so the
            // four points form a closed loop in order.
            XYZ pt1 = new XYZ(endPoint0.X, endPoint0.Y, bottomElevation);
            XYZ pt2 = new XYZ(endPoint1.X, endPoint1.Y, bottomElevation);
            XYZ pt3 = new XYZ(pt2.X, pt2.Y, topElevation);
            XYZ pt4 = new XYZ(pt1.X, pt1.Y, topElevation);

            // The default tuple is all zeros, so without offsets the rectangle matches the given
            // span exactly.
            if (viewCropOffset.left != 0 || viewCropOffset.bottom != 0 || viewCropOffset.right != 0 || viewCropOffset.top != 0)
            {
                double left = viewCropOffset.left;
                double right = viewCropOffset.right;
                double bottom = viewCropOffset.bottom;
                double top = viewCropOffset.top;
                XYZ rightDirection = elevation.RightDirection;
                // Makes rightDirection point from pt2 toward pt1 and swaps left and right to
                // match, so each side moves outward by its own offset whichever way the bottom
                // edge runs. Example: if the view's right runs from pt1 to pt2, it is negated and
                // the caller's left value now moves pt1, which is the left end.
                if ((pt2 - pt1).DotProduct(rightDirection) > 0)
                {
                    rightDirection = rightDirection.Negate();
                    (left, right) = (right, left);
                }

                // Positive offsets grow the rectangle: each bottom corner moves outward
                // horizontally and down by bottom, and each top corner moves outward and up by
                // top. Example: top 1 with the others 0 raises only the top edge, by 1 ft.
                pt1 = pt1 - rightDirection.Negate() * right - elevation.UpDirection * bottom;
                pt2 = pt2 - rightDirection * left - elevation.UpDirection * bottom;
                pt3 = pt3 + rightDirection.Negate() * left + elevation.UpDirection * top;
                pt4 = pt4 + rightDirection * right + elevation.UpDirection * top;
            }

            var newShape = CurveLoop.Create(new List<Curve>() { Line.CreateBound(pt1, pt2), Line.CreateBound(pt2, pt3), Line.CreateBound(pt3, pt4), Line.CreateBound(pt4, pt1) });

            if (newShape is null) return elevation;

            cropBox.SetCropShape(newShape);

            return elevation;
        }
    }
}
