/*
 * Resizes the crop region of an elevation or section view so its vertical extent runs between two
 * heights taken from the model: a wall's base and top, a room's base plus unbounded height, or the
 * floor, roof or ceiling hit by an upward ray from a room's location point. Each Adjust method
 * works out a bottom and top elevation and passes them to AdjustElevationCropBoundaryToElevations,
 * which rebuilds the crop rectangle on the view's existing bottom edge and applies optional
 * per-side offsets. The ray-based methods create a temporary 3D view for ReferenceIntersector and
 * delete it afterwards. When nothing is hit, the Adjust variants fall back to the room-height
 * method. Because these methods create and delete elements and change the crop shape, callers need
 * an open transaction on the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using static EvraVio.CYROREX.Core.Helpers.Math.Math;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.Core.Elements;

namespace EvraVio.CYROREX.Revit.Commands.Views.Helpers {

  public static class ViewCropUtil {

    /// <summary>
    /// Crops the elevation to the wall's own vertical extent, measured from its base level and
    /// offsets.
    /// </summary>
    public static ViewSection AdjustElevationCropBoundaryToTopOfWall(ViewSection elevation, Wall wall, (double cOTop, double cOBottom, double cOLeft, double cORight) viewCropOffset = default) {

      // Bottom is the wall level's project elevation plus the wall's base offset; if the wall's
      // LevelId does not resolve to a Level, both are dropped and the bottom is 0. Example: level
      // at 10, base offset 0.5 and height 9 give bottom 10.5 and top 19.5.
      double bottomElevation =
                elevation.Document.GetElement(wall.LevelId) is Level wallLevel
                    ? wallLevel.ProjectElevation + wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble()
                    : 0;
      double height = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
      double topElevation = bottomElevation + height;

      return AdjustElevationCropBoundaryToElevations(elevation, bottomElevation, topElevation, viewCropOffset);
    }

    /// <summary>
    /// Finds the wall that the elevation looks at from inside the room and crops to that wall's
    /// height; if no wall is found, it crops to the room's height instead.
    /// </summary>
    public static ViewSection AdjustElevationCropBoundaryToTopOfWall(ViewSection elevation, ModelElement modelElement, Level roomLevel, (double cOTop, double cOBottom, double cOLeft, double cORight) viewCropOffset = default) {
      Document doc = elevation.Document;
      Wall closestWall = default;
      Room room = modelElement.Element as Room;
      // The probing changes the model by deleting inserts and creating a 3D view. It runs in a
      // SubTransaction that is always rolled back, so only closestWall survives. SubTransaction
      // needs an enclosing Transaction that is already open.
      using (var trans = new SubTransaction(doc)) {
        try {
          trans.Start();

          SpatialElementBoundaryOptions spatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
          var res1 = room.GetBoundarySegments(spatialElementBoundaryOptions).SelectMany(x => x.Select(y => y))
            .ToList();
          // Ids of walls that bound the room. They are used later to prefer a bounding wall over
          // other walls the ray crosses.
          List<ElementId> wallDeleteIds = [];

          foreach (Autodesk.Revit.DB.BoundarySegment seg in res1) {
            Element curveEl = null;
            // Only segments from the host document are used; segments from a linked model leave
            // curveEl null and are skipped.
            if (seg.LinkElementId == ElementId.InvalidElementId) {
              curveEl = doc.GetElement(seg.ElementId);
              if (curveEl is Wall) {
                wallDeleteIds.Add(seg.ElementId);
              }
            }
            if (curveEl is HostObject hostObject) {
              // Deletes the doors, windows and other inserts hosted in each boundary element. This
              // removes the openings they cut, so the ray from the room centre can strike the wall
              // where an opening would otherwise let it through.
              var hostInsertsToDelete = hostObject.FindInserts(true, false, true, false);
              foreach (ElementId insertId in hostInsertsToDelete) {
                doc.Delete(insertId);
              }
            }
          }

          // ReferenceIntersector needs a View3D, so a temporary one is made from the type found by
          // name. If that gives null, an isometric view is made from the first three-dimensional
          // ViewFamilyType.
          View3D view3D =
                View3D.CreatePerspective(
                    doc,
                    ViewUtil.GetViewTypeIdByName(doc, "3D View")
                );
          if (view3D == null) {
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            view3D = View3D.CreateIsometric(
                doc,
                fec.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(k => k.ViewFamily == ViewFamily.ThreeDimensional).Id
            );
          }
          // Turns the section box off so it cannot clip the geometry the ray has to reach.
          view3D.IsSectionBoxActive = false;

          // The ray starts at the centroid of the room's calculated solid, which lies inside the
          // room.
          XYZ pt = new SpatialElementGeometryCalculator(doc).CalculateSpatialElementGeometry(
                          (SpatialElement)room).GetGeometry().ComputeCentroid();

          // Find returns every wall, curtain panel and mullion along the ray, not just the
          // nearest. The ray points along the negated ViewDirection, which is away from the viewer
          // and toward the wall being elevated.
          var refright = new ReferenceIntersector(
              new LogicalOrFilter(new List<ElementFilter>() {
                    new ElementCategoryFilter(BuiltInCategory.OST_Walls),
                    new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels),
                    new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions)
              }),
              FindReferenceTarget.Element,
              view3D
          )
          .Find(pt, elevation.ViewDirection.Negate());

          // The temporary view is deleted here, and the rollback below also undoes its creation.
          if (view3D != null) {
            doc.Delete(view3D.Id);
          }

          if (refright != null) {
            var closestWallList = new List<Tuple<Wall, double, bool>>();
            foreach (ReferenceWithContext rfrc in refright) {
              Wall innerWall = null;
              var rf = rfrc.GetReference();
              // A reference into a linked model is resolved through LinkUtil; other references are
              // resolved in the host document.
              Element el = rf.LinkedElementId == ElementId.InvalidElementId ? doc.GetElement(rf.ElementId) : LinkUtil.GetElementFromLinkElement(doc, rf);
              // A hit on a curtain mullion or panel is mapped to its host curtain wall, so curtain
              // walls are treated like other walls.
              switch (el.Category.Id.GetElementIdInteger()) {
                case (int)BuiltInCategory.OST_CurtainWallMullions:
                  if (el is Mullion mull) {
                    innerWall = mull.Host as Wall;
                  }
                  break;
                case (int)BuiltInCategory.OST_CurtainWallPanels:
                  if (el is Panel panel) {
                    innerWall = panel.Host as Wall;
                  }
                  break;
                default:
                  innerWall = el as Wall;
                  break;
              }
              if (innerWall != null) {
                // Each tuple holds the wall, its distance along the ray, and whether the wall
                // bounds the room.
                var curveTuple = new Tuple<Wall, double, bool>(innerWall, rfrc.Proximity, wallDeleteIds.Contains(innerWall.Id));
                closestWallList.Add(curveTuple);
              }
            }
            var curementWallList = closestWallList.Where(x => x.Item3);
            // If any hit wall bounds the room, the farthest of those is chosen; otherwise the
            // nearest hit wall is used. Example: bounding walls at 2 and 5 and a non-bounding wall
            // at 1 select the wall at 5. An empty list makes First throw, which the catch below
            // handles, leaving closestWall null.
            closestWall = !curementWallList.Any() ? closestWallList.OrderBy(x => x.Item2).First().Item1 : curementWallList.OrderByDescending(x => x.Item2).First().Item1;
          }
          // Undoes the insert deletions and the view creation, leaving the model as it was before
          // the probe.
          trans.RollBack();
        }
        catch (Exception) {
          if (trans.HasStarted()) {
            trans.RollBack();
          }
        }
      }
      if (closestWall != null) {
        return ViewCropUtil.AdjustElevationCropBoundaryToTopOfWall(elevation, closestWall, viewCropOffset);
      }
      return ViewCropUtil.AdjustElevationCropBoundaryToRoomHeight(elevation, modelElement, roomLevel, viewCropOffset);
    }

    /// <summary>
    /// Returns the view unchanged when the element is not a Room.
    /// </summary>
    public static ViewSection AdjustElevationCropBoundaryToRoomHeight(
        ViewSection elevation,
        ModelElement modelElement,
        Level level,
        (double cOTop, double cOBottom, double cOLeft, double cORight) viewCropOffset = default

    ) {
      if (modelElement.Element is not Room room) {
        return elevation;
      }
      // Example: level at 0, base offset 0.25 and unbounded height 8 give a crop from 0.25 to
      // 8.25.
      double bottomElevation = level.ProjectElevation + room.BaseOffset;
      double topElevation = bottomElevation + room.UnboundedHeight;

      return AdjustElevationCropBoundaryToElevations(elevation, bottomElevation, topElevation, viewCropOffset);
    }

    public static ViewSection AdjustElevationCropBoundaryToFloorRoofAbove(ViewSection elevation, ModelElement modelElement, Level level, (double cOTop, double cOBottom, double cOLeft, double cORight) viewCropOffset = default) {
      // Uses the room's location point as the origin for the upward ray.
      XYZ originPt = ((modelElement.Element as Room).Location as LocationPoint).Point;
      return AdjustElevationCropBoundaryToFloorRoofAbove(elevation, modelElement, level, originPt, viewCropOffset);
    }

    public static ViewSection AdjustElevationCropBoundaryToFloorRoofAbove(ViewSection elevation, ModelElement modelElement, Level level, XYZ originPt, (double cOTop, double cOBottom, double cOLeft, double cORight) viewCropOffset = default) {
      Document doc = elevation.Document;
      // Overwritten by the hit height when the ray finds something. When it finds nothing, this
      // value is never used, because the room-height fallback is taken.
      double floorRooBottomf = 1;
      View3D view3D =
                View3D.CreatePerspective(
                    doc,
                    ViewUtil.GetViewTypeIdByName(doc, "3D View")
                );
      if (view3D == null) {
        FilteredElementCollector fec = new FilteredElementCollector(doc);
        view3D = View3D.CreateIsometric(
            doc,
            fec.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(k => k.ViewFamily == ViewFamily.ThreeDimensional).Id
        );
      }
      // Casts a ray straight up from just above the origin (0.5 passed through InToFt) so the
      // floor at the origin's own height is not the face found. The first floor or roof face hit
      // is taken as the crop top.
      var refup = new ReferenceIntersector(
          new LogicalOrFilter(
            new ElementCategoryFilter(BuiltInCategory.OST_Floors),
            new ElementCategoryFilter(BuiltInCategory.OST_Roofs)
          ),
          FindReferenceTarget.Face,
          view3D
      )
      .FindNearest(originPt + (XYZ.BasisZ * 0.5.InToFt()), XYZ.BasisZ);
      if (refup != null) {
        floorRooBottomf = refup.GetReference().GlobalPoint.Z;
      }
      if (view3D != null) {
        doc.Delete(view3D.Id);
      }

      if (refup != null) {
        // The bottom of the crop is the origin's Z, not the level elevation.
        return AdjustElevationCropBoundaryToElevations(elevation, originPt.Z, floorRooBottomf, viewCropOffset);
      }
      return AdjustElevationCropBoundaryToRoomHeight(elevation, modelElement, level, viewCropOffset);
    }

    public static ViewSection AdjustElevationCropBoundaryToBottomOfCeilingOrFloorAbove(
        ViewSection elevation,
        ModelElement modelElement,
        Level level,
        (double cOTop, double cOBottom, double cOLeft, double cORight) viewCropOffset = default

    ) {
      // Same ray as the floor/roof variant, but it stops at floors and ceilings, so the crop top
      // is the underside of the nearest one above the room point.
      XYZ originPt = ((modelElement.Element as Room).Location as LocationPoint).Point;
      Document doc = elevation.Document;
      double floorCeilingBottomf = 1;
      View3D view3D =
                View3D.CreatePerspective(
                    doc,
                    ViewUtil.GetViewTypeIdByName(doc, "3D View")
                );
      if (view3D == null) {
        FilteredElementCollector fec = new FilteredElementCollector(doc);
        view3D = View3D.CreateIsometric(
            doc,
            fec.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(k => k.ViewFamily == ViewFamily.ThreeDimensional).Id
        );
      }
      var refup = new ReferenceIntersector(
          new LogicalOrFilter(
            new ElementCategoryFilter(BuiltInCategory.OST_Floors),
            new ElementCategoryFilter(BuiltInCategory.OST_Ceilings)
          ),
          FindReferenceTarget.Face,
          view3D
      )
      .FindNearest(originPt + (XYZ.BasisZ * 0.5.InToFt()), XYZ.BasisZ);
      if (refup != null) {
        floorCeilingBottomf = refup.GetReference().GlobalPoint.Z;
      }
      if (view3D != null) {
        doc.Delete(view3D.Id);
      }
      if (refup == null) {
        return AdjustElevationCropBoundaryToRoomHeight(elevation, modelElement, level, viewCropOffset);
      }
      return AdjustElevationCropBoundaryToElevations(elevation, originPt.Z, floorCeilingBottomf, viewCropOffset);
    }

    public static ViewSection AdjustElevationCropBoundaryToTopOfCeilingOrFloorAbove(
        ViewSection elevation,
        ModelElement modelElement,
        Level level,
        (double cOTop, double cOBottom, double cOLeft, double cORight) viewCropOffset = default
    ) {
      // Like the ceiling-bottom variant, but it adds the hit element's compound-structure width to
      // the hit height to reach the element's top.
      Room room = modelElement.Element as Room;
      XYZ originPt = (room.Location as LocationPoint).Point;

      Document doc = elevation.Document;
      double floorCeilingTopf = 1;
      View3D view3D =
                View3D.CreatePerspective(
                    doc,
                    ViewUtil.GetViewTypeIdByName(doc, "3D View")
                );
      if (view3D == null) {
        FilteredElementCollector fec = new FilteredElementCollector(doc);
        view3D = View3D.CreateIsometric(
            doc,
            fec.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(k => k.ViewFamily == ViewFamily.ThreeDimensional).Id
        );
      }
      var refup = new ReferenceIntersector(
          new LogicalOrFilter(
            new ElementCategoryFilter(BuiltInCategory.OST_Floors),
            new ElementCategoryFilter(BuiltInCategory.OST_Ceilings)
          ),
          FindReferenceTarget.Face,
          view3D
      )
      .FindNearest(originPt + (XYZ.BasisZ * 0.5.InToFt()), XYZ.BasisZ);

      if (refup != null) {
        var rf = refup.GetReference();
        double thickness = 0;
        Element element = null;

        if (rf != null) {
          // The element is looked up by the reference's ElementId in the room's document.
          element = room.Document.GetElement(rf.ElementId);
        }

        if (element != null) {
          // Only ceilings, floors and footprint roofs give a thickness; any other element leaves
          // thickness at 0, so the hit height is used as is.
          switch (element) {
            case Ceiling ceiling: {
                ElementId typeId = ceiling.GetTypeId();
                CeilingType ceilingType = null;

                if (rf != null) {
                  ceilingType = room.Document.GetElement(typeId) as CeilingType;
                }

                if (ceilingType != null) {
                  CompoundStructure compound = ceilingType.GetCompoundStructure();
                  if (compound != null) {
                    thickness = compound.GetWidth();
                  }
                }
                break;
              }
            case Floor floor: {
                FloorType floorType = floor.FloorType;
                if (floorType != null) {
                  CompoundStructure compound = floorType.GetCompoundStructure();
                  if (compound != null) {
                    thickness = compound.GetWidth();
                  }
                }
                break;
              }
            case FootPrintRoof roof: {
                RoofType roofType = roof.RoofType;
                if (roofType != null) {
                  CompoundStructure compound = roofType.GetCompoundStructure();
                  if (compound != null) {
                    thickness = compound.GetWidth();
                  }
                }
                break;
              }
          }
        }

        // Example: a ray hitting the underside of a ceiling at 9.0 whose type is 0.1 thick sets
        // the top to 9.1.
        floorCeilingTopf = rf.GlobalPoint.Z + thickness;
      }
      if (view3D != null) {
        doc.Delete(view3D.Id);
      }

      if (refup == null) {
        return AdjustElevationCropBoundaryToRoomHeight(elevation, modelElement, level, viewCropOffset);
      }
      return AdjustElevationCropBoundaryToElevations(elevation, originPt.Z, floorCeilingTopf, viewCropOffset);
    }

    /// <summary>
    /// Returns the height of the first floor or ceiling face above originPt without changing any
    /// view. It returns 0 when nothing is hit.
    /// </summary>
    public static double GetFloorOrCeilingRoomElevations(View view, XYZ originPt) {
      Document doc = view.Document;
      double floorCeilingBottomf = 0;
      View3D view3D =
                View3D.CreatePerspective(
                    doc,
                    ViewUtil.GetViewTypeIdByName(doc, "3D View")
                );
      if (view3D == null) {
        FilteredElementCollector fec = new FilteredElementCollector(doc);
        view3D = View3D.CreateIsometric(
            doc,
            fec.OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(k => k.ViewFamily == ViewFamily.ThreeDimensional).Id
        );
      }
      var refup = new ReferenceIntersector(
          new LogicalOrFilter(
            new ElementCategoryFilter(BuiltInCategory.OST_Floors),
            new ElementCategoryFilter(BuiltInCategory.OST_Ceilings)
          ),
          FindReferenceTarget.Face,
          view3D
      )
      .FindNearest(originPt + (XYZ.BasisZ * 0.5.InToFt()), XYZ.BasisZ);
      if (refup != null) {
        floorCeilingBottomf = refup.GetReference().GlobalPoint.Z;
      }
      if (view3D != null) {
        doc.Delete(view3D.Id);
      }

      return floorCeilingBottomf;
    }

    /// <summary>
    /// Rebuilds the crop region as a rectangle with the same plan position as the current bottom
    /// edge, spanning bottomElevation to topElevation. The default offset tuple of all zeros leaves
    /// the rectangle unexpanded.
    /// </summary>
    public static ViewSection AdjustElevationCropBoundaryToElevations(
        ViewSection elevation,
        double bottomElevation,
        double topElevation,
        (double cOTop, double cOBottom, double cOLeft, double cORight) viewCropOffset = default
    ) {
      elevation.CropBoxActive = true;
      elevation.CropBoxVisible = true;
      ViewCropRegionShapeManager vcrsm = elevation.GetCropRegionShapeManager();
      // Only the first loop of the crop shape is used.
      var cloop = vcrsm.GetCropShape().First();
      if (cloop == null) {
        return elevation;
      }

      // Picks the bottom edge of the crop rectangle. Sorting by start Z and then end Z puts the
      // horizontal bottom edge, with both ends at the lowest Z, ahead of a side edge that starts
      // at that Z but ends higher.
      var lr = cloop.OrderBy(c => c.GetEndPoint(0).Z).ThenBy(c => c.GetEndPoint(1).Z).ToList().FirstOrDefault();
      if (lr == default(Line)) {
        return elevation;
      }
      XYZ leftBottomIn = lr.GetEndPoint(0);
      XYZ rightBottomIn = lr.GetEndPoint(1);

      // The four corners keep the bottom edge's X and Y and take their Z from the requested
      // elevations, so the new rectangle stays in the view's plane.
      XYZ leftBottomOut = new XYZ(leftBottomIn.X, leftBottomIn.Y, bottomElevation);
      XYZ rightBottomOut = new XYZ(rightBottomIn.X, rightBottomIn.Y, bottomElevation);
      XYZ rightTopInOut = new XYZ(rightBottomOut.X, rightBottomOut.Y, topElevation);
      XYZ leftTopOut = new XYZ(leftBottomOut.X, leftBottomOut.Y, topElevation);

      // Positive offsets enlarge the rectangle. Top and bottom move along UpDirection, and left
      // and right move along RightDirection. Example: (1, 0.5, 0, 0) raises the top by 1 and
      // lowers the bottom by 0.5.
      if (viewCropOffset.cOTop != 0 || viewCropOffset.cOBottom != 0 || viewCropOffset.cOLeft != 0 || viewCropOffset.cORight != 0) {
        double tOffset = viewCropOffset.cOTop;
        double bOffset = viewCropOffset.cOBottom;
        double lOffset = viewCropOffset.cOLeft;
        double rOffset = viewCropOffset.cORight;
        // When the bottom edge runs against RightDirection its first end is the right one.
        XYZ rightDirection = elevation.RightDirection;
        if ((rightBottomOut - leftBottomOut).DotProduct(rightDirection) < 0) {
          rightDirection = rightDirection.Negate();
          (lOffset, rOffset) = (rOffset, lOffset);
        }

        leftBottomOut -= rightDirection * lOffset;
        leftBottomOut -= elevation.UpDirection * bOffset;

        rightBottomOut += rightDirection * rOffset;
        rightBottomOut -= elevation.UpDirection * bOffset;

        rightTopInOut += rightDirection * rOffset;
        rightTopInOut += elevation.UpDirection * tOffset;

        leftTopOut -= rightDirection * lOffset;
        leftTopOut += elevation.UpDirection * tOffset;
      }

      CurveLoop loop = CurveLoop.Create(
        new List<Curve>{
          Line.CreateBound(leftBottomOut, rightBottomOut),
          Line.CreateBound(rightBottomOut, rightTopInOut),
          Line.CreateBound(rightTopInOut, leftTopOut),
          Line.CreateBound(leftTopOut, leftBottomOut)
        }
      );
      if (loop == null) {
        return elevation;
      }

      // Replacing the crop shape changes the view, so this needs the caller's open transaction.
      vcrsm.SetCropShape(loop);
      return elevation;
    }
  }
}
