/*
 * Computes, for one element in one view, where a tag should sit, the point it is measured from,
 * where its leader ends, which way the element faces and, for rebar, which subelement to
 * reference. The constructor drives the whole flow. It finds the element's center, moving it into
 * host coordinates for linked elements, and picks a plan or an elevation/section placement rule by
 * view type. It then shifts the tag by the user offsets and records leader and facing data. Center
 * finding falls through element-specific rules down to geometry centroids and bounding boxes, so
 * it can yield null, which leaves the tag point null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.CommandSettings.Tags;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Tags.Helpers
{
	/// <summary>
	/// Holds the placement data for one tag; all values are fixed in the constructor from the
	/// element, view and settings.
	/// </summary>
	public class TagElement
	{
		#region Public Properties
		/// <summary>
		/// Tag head position in host-document coordinates; null when no center was found or the
		/// view type has no placement rule.
		/// </summary>
		public XYZ TagPoint { get; set; }
		/// <summary>
		/// Point the tag offset is measured from; in elevation and section views it can differ in Z
		/// from the element center.
		/// </summary>
		public XYZ OriginPoint { get; set; }
		/// <summary>
		/// Null for room tags; otherwise the element center, found separately from the tag point.
		/// </summary>
		public XYZ LeaderEndPoint { get; set; }
		public Element ElementBeingTagged { get; set; }
		public XYZ FacingDirection { get; set; }
		public Element TagType { get; set; }
		public BuiltInCategory TagCategory { get; set; }
		public BuiltInCategory CategoryBeingTagged { get; set; }
		public bool IsLinkedElement { get; set; }
		public string LinkedModelName { get; set; }
		/// <summary>
		/// Set only when tagging rebar, and then only if a subelement reference was found.
		/// </summary>
		public Reference StoredReference { get; set; }
		#endregion

		#region Constructor
		public TagElement(
			Element element,
			Element tagType,
			View view,
			BuiltInCategory tagCategory,
			BuiltInCategory categoryBeingTagged,
			TagCreationSetting settings,
			bool isLinkedElement = false, string linkedName = "")
		{
			ElementBeingTagged = element;
			// The rebar reference must be known before placement, since it depends only on the
			// element's subelements.
			StoredReference = categoryBeingTagged == BuiltInCategory.OST_Rebar ? GetRebarSubElementReference(element) : null;
			IsLinkedElement = isLinkedElement;
			LinkedModelName = linkedName;

			(XYZ OriginPoint, TagPoint) = CreateTagPoint(element, IsLinkedElement, LinkedModelName, view, settings);
			if (TagPoint is not null)
			{
				// Offsets follow the view's own axes, so a horizontal offset of 2 in an elevation
				// moves the tag 2 units along the view's right direction, not along world X.
				if (settings.HorizontalOffset != 0 || settings.VerticalOffset != 0)
				{
					TagPoint += view.RightDirection * settings.HorizontalOffset + view.UpDirection * settings.VerticalOffset;
				}
			}

			this.OriginPoint = OriginPoint;
			TagCategory = tagCategory;
			CategoryBeingTagged = categoryBeingTagged;
			TagType = tagType;

			// LeaderEndPoint repeats the center search rather than reusing OriginPoint, because
			// elevation rules may have moved the origin.
			LeaderEndPoint = tagCategory != BuiltInCategory.OST_RoomTags ?
				FindElementCenter(element, view, IsLinkedElement, LinkedModelName) :
				null;
			FacingDirection = FindElementFacingOrientation(view, element);
		}
		#endregion

		/// <summary>
		/// Returns both points null when no center exists. Views that are neither plan-like nor
		/// elevation-like, such as 3D views, keep the center as origin but get a null tag point.
		/// </summary>
		private (XYZ OriginPoint, XYZ TagPoint) CreateTagPoint(Element el, bool isLinkedElement, string linkedName, View view, TagCreationSetting settings)
		{
			XYZ point = FindElementCenter(el, view, isLinkedElement, linkedName);
			if (point == null) return default;

			ViewType viewType = view.ViewType;

			XYZ tagPoint = null;

			// Detail views are split by orientation: when the up direction is not vertical they
			// are treated as plans, and when it is vertical they are treated as elevations.
			if ((viewType == ViewType.FloorPlan ||
				viewType == ViewType.EngineeringPlan ||
				viewType == ViewType.AreaPlan ||
				viewType == ViewType.CeilingPlan) ||
				(viewType == ViewType.Detail && !GeometryExtensions.IsParallel(view.UpDirection, XYZ.BasisZ)))
			{
				tagPoint = this.CreateTagPointForPlanView(point, view, el, settings.OffsetFromTag);
			}

			if (viewType == ViewType.Elevation ||
				viewType == ViewType.Section ||
				(viewType == ViewType.Detail && GeometryExtensions.IsParallel(view.UpDirection, XYZ.BasisZ)))
			{
				// The elevation rule can change the origin's Z, so its pair is returned whole
				// instead of reusing the center.
				return CreateTagPointForElevationAndSection(point, view, el, settings.OffsetFromTag, isLinkedElement, linkedName);
			}

			return (point, tagPoint);
		}

		/// <summary>
		/// Picks one rebar subelement to tag, preferring the middle of the set so the tag lands
		/// mid-run.
		/// </summary>
		private Reference GetRebarSubElementReference(Element element)
		{
			if (element is not Autodesk.Revit.DB.Structure.Rebar) return null;
			IList<Subelement> subelements = element.GetSubelements();
			if (subelements.Count == 0)
				return null;
			// With one or two subelements the first one is used.
			if (subelements.Count == 1 || subelements.Count == 2)
				return subelements.FirstOrDefault().GetReference();
			if (subelements.Count <= 2)
				return null;
			// Integer division picks the middle: 5 subelements give index 2, and 4 also give index
			// 2.
			int mid = subelements.Count / 2;
			return subelements.ElementAt(mid).GetReference();
		}

		/// <summary>
		/// Direction defaults to straight down; family instances may flip it upward and re-center
		/// the origin vertically before the offset is applied along it.
		/// </summary>
		private (XYZ originPoint, XYZ tagPoint) CreateTagPointForElevationAndSection(XYZ point, View view, Element el, double offsetFromTag, bool isLinkedElement, string linkedNameAndId)
		{
			XYZ originPoint = point;

			XYZ direction = XYZ.BasisZ.Negate();
			// special handling for categories in wall elevation
			if (el is FamilyInstance fi)
			{
				// Structural columns always tag upward from their mid-height in this view, e.g. a
				// box from 0 to 12 gives origin Z 6.
				if (FamilyElementUtil.GetElementIdInteger(el.Category.Id).Equals((int)BuiltInCategory.OST_StructuralColumns))
				{
					direction = XYZ.BasisZ;
					BoundingBoxXYZ bBox = fi.get_BoundingBox(view);
					if (bBox != null)
						originPoint = new(originPoint.X, originPoint.Y, bBox.Min.Z + (bBox.Max.Z - bBox.Min.Z) / 2);
				}
				else if (fi.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM) is not null)
				{
					// An instance with a nonzero elevation parameter is treated as raised, so the
					// tag goes above its bounding-box center.
					if (fi.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM).AsDouble() is not 0)
					{
						direction = XYZ.BasisZ;
						BoundingBoxXYZ bBox = fi.get_BoundingBox(view);
						if (bBox != null)
						{
							XYZ center = (bBox.Max + bBox.Min) / 2;
							originPoint = new(originPoint.X, originPoint.Y, center.Z);
						}
					}
				}
				else if (fi.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM) is not null)
				{
					// check the elevation relative to the level
					ElementId levelId = fi.get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM).AsElementId();
					if (levelId is not null && !ElementId.InvalidElementId.Equals(levelId))
					{
						if (view.Document.GetElement(levelId) is Level level)
						{
							double heightAboveLevel = level.ProjectElevation;
							// Level-hosted instances whose origin sits above the level elevation
							// tag upward from the top of their bounding box.
							if(originPoint.Z>heightAboveLevel)
							{
								direction = XYZ.BasisZ;
								BoundingBoxXYZ bBox = fi.get_BoundingBox(view);
								if (bBox != null)
									originPoint = new(originPoint.X, originPoint.Y, bBox.Max.Z);
							}
						}
					}
				}

				if (offsetFromTag != 0)
				{
					// A zero offset returns the origin itself, so the tag sits on the element.
					return (originPoint, Transform.CreateTranslation(direction * offsetFromTag).OfPoint(originPoint));
				}
				else
					return (originPoint, originPoint);
			}

			if (offsetFromTag == 0)
				return (originPoint, originPoint);

			Curve curve = null;

			// walls
			if (el is Wall wallElement && wallElement.Location is LocationCurve wallCurve && (curve = wallCurve.Curve) is not null)
			{
				// A wall seen end-on in a section runs along the view direction, so an upward
				// offset would overlap it; the tag moves sideways instead.
				if (view.ViewType == ViewType.Section && GeometryExtensions.IsParallel(CurveExtensions.Direction(curve), view.ViewDirection))
				{
					return (originPoint, Transform.CreateTranslation(view.RightDirection * offsetFromTag).OfPoint(originPoint));
				}

				return (originPoint, Transform.CreateTranslation(view.UpDirection * offsetFromTag).OfPoint(originPoint));
			}

			// ceiling and floors
			if (el is Ceiling || el is Floor)
			{
				// Negating the downward default places ceiling, floor and room tags above the
				// element.
				return (originPoint, Transform.CreateTranslation((direction.Negate()) * offsetFromTag).OfPoint(originPoint));
			}

			// rooms and spaces
			if (el is Autodesk.Revit.DB.Architecture.Room)
			{
				return (originPoint, Transform.CreateTranslation((direction.Negate()) * offsetFromTag).OfPoint(originPoint));
			}

			// rebar
			if (el is Autodesk.Revit.DB.Structure.Rebar)
			{
				return (originPoint, Transform.CreateTranslation(direction * offsetFromTag).OfPoint(originPoint));
			}

			// generic 
			if (el.Location is LocationCurve locationCurve && (curve = locationCurve.Curve) is not null)
			{
				// Rotating the curve direction by -90° about the view direction gives a
				// perpendicular lying in the view plane, so the tag stands beside the run.
				XYZ newDirection = XYZUtil.RotateUnitVector3D(curve.Direction(), view.ViewDirection, -(Math.PI / 2));
				return (originPoint, XYZUtil.MovePointByVectorAndDistance(originPoint, newDirection, offsetFromTag));
			}

			// fabrication
			if (el is not FabricationPart fabricationPart)
				return (originPoint, Transform.CreateTranslation(direction.Negate() * offsetFromTag).OfPoint(originPoint));

			if (fabricationPart.Location is LocationCurve fabCurve && (curve = fabCurve.Curve) is not null)
			{
				XYZ newDirection = XYZUtil.RotateUnitVector3D(curve.Direction(), view.ViewDirection, -(Math.PI / 2));
				return (originPoint, XYZUtil.MovePointByVectorAndDistance(originPoint, newDirection, offsetFromTag));
			}

			// A fabrication part without its own curve borrows its host's curve direction; with no
			// usable host it falls back to the view's right direction.
			FabricationHostedInfo info = fabricationPart.GetHostedInfo();
			if (info is not null &&
				fabricationPart.Document.GetElement(info.HostId) is FabricationPart hostpart &&
				hostpart.Location is LocationCurve hostedCurveElement &&
				(curve = hostedCurveElement.Curve) is not null)
			{
				XYZ newDirection = XYZUtil.RotateUnitVector3D(curve.Direction(), view.ViewDirection, -(Math.PI / 2));
				return (originPoint, XYZUtil.MovePointByVectorAndDistance(originPoint, newDirection, offsetFromTag));
			}

			else
				return (originPoint, XYZUtil.MovePointByVectorAndDistance(originPoint, view.RightDirection, offsetFromTag));
		}

		/// <summary>
		/// Plan placement works in the XY plane; zero offset keeps the tag on the center.
		/// </summary>
		private XYZ CreateTagPointForPlanView(XYZ centerPoint, View view, Element el, double offsetFromTag)
		{
			XYZ xYZ = centerPoint;
			if (offsetFromTag == 0)
				return centerPoint;

			if (el is FamilyInstance familyInstance)
			{
				XYZ facingOrientation = familyInstance.FacingOrientation.Normalize();
				// When facing orientation rounds to zero in both X and Y it points mostly
				// vertically, so the hand orientation is used as the in-plan direction.
				if (Math.Round(facingOrientation.X, 0) == 0 && Math.Round(facingOrientation.Y, 0) == 0)
					facingOrientation = familyInstance.HandOrientation.Normalize();

				return Transform.CreateTranslation(facingOrientation * offsetFromTag).OfPoint(centerPoint);
			}
			else if (el is Wall wall)
			{
				// Walls are tagged on the side opposite their orientation vector.
				return Transform.CreateTranslation(wall.Orientation.Normalize().Negate() * offsetFromTag).OfPoint(centerPoint);

			}
			else if (el is Autodesk.Revit.DB.Architecture.Room)
			{
				return Transform.CreateTranslation(view.RightDirection * offsetFromTag).OfPoint(xYZ);
			}

			Curve curve = null;

			if (el.Location is LocationCurve locationCurve && (curve = locationCurve.Curve) != null)
			{
				// For curve-based elements the 2D rotation gives the perpendicular in plan, e.g. a
				// pipe running along +X gets a tag offset along -Y.
				XYZ newDirection = XYZUtil.RotateUnitVector2D(curve.Direction(), -Math.PI / 2);
				return xYZ.MovePointByVectorAndDistance(newDirection, offsetFromTag);
			}

			// Elements without a curve that are not fabrication parts get no offset in plan.
			if (el is not FabricationPart fabricationPart)
			{
				return xYZ;
			}
			else if (fabricationPart.Location is LocationCurve fabricationCurve && (curve = fabricationCurve.Curve) != null)
			{
				XYZ newDirection = XYZUtil.RotateUnitVector3D(curve.Direction(), view.ViewDirection, -Math.PI / 2);
				return xYZ.MovePointByVectorAndDistance(newDirection, offsetFromTag);
			}

			FabricationHostedInfo info = fabricationPart.GetHostedInfo();

			if (info is not null &&
				fabricationPart.Document.GetElement(info.HostId) is FabricationPart hostpart &&
				hostpart.Location is LocationCurve hostedCurveElement &&
				(curve = hostedCurveElement.Curve) is not null
			   )
			{
				XYZ newDirection = XYZUtil.RotateUnitVector3D(curve.Direction(), view.ViewDirection, -Math.PI / 2);
				return xYZ.MovePointByVectorAndDistance(newDirection, offsetFromTag);
			}

			// Final fallback for fabrication parts is world X.
			return xYZ.MovePointByVectorAndDistance(XYZ.BasisX, offsetFromTag);
		}

		/// <summary>
		/// Plan views return an in-plan direction; all other view types, detail views included,
		/// return a vertical one or the wall orientation.
		/// </summary>
		public XYZ FindElementFacingOrientation(View view, Element element)
		{
			//check if the view is 2d then set the facing direction accordingly
			if (view.ViewType == ViewType.FloorPlan ||
				view.ViewType == ViewType.CeilingPlan ||
				view.ViewType == ViewType.EngineeringPlan ||
				view.ViewType == ViewType.AreaPlan)
			{
				XYZ facingOrientation;
				if (element is FamilyInstance fi)
				{
					facingOrientation = fi.FacingOrientation.Normalize();
					// Same vertical-facing fallback to hand orientation as in plan placement.
					if (Math.Round(facingOrientation.X, 0) == 0 && Math.Round(facingOrientation.Y, 0) == 0)
						facingOrientation = fi.HandOrientation.Normalize();
					return facingOrientation;
				}
				else if (element is Wall wall)
				{
					return wall.Orientation.Normalize();
				}
				else
				{
					return XYZ.BasisX;
				}
			}
			else//for section,elevation or 3d
			{
				XYZ facingOrientation = XYZ.BasisZ.Negate();
				if (element is FamilyInstance || element is Wall)
				{
					if (element is FamilyInstance fi)
					{
						// Only an instance whose elevation parameter exists and is exactly zero
						// faces down; a missing parameter or any nonzero value faces up.
						if (fi.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM) is not null &&
							fi.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM).AsDouble() is 0)
						{
							return facingOrientation;
						}
						return XYZ.BasisZ;
					}
					else if (element is Wall wall)
					{
						return wall.Orientation.Normalize();
					}
				}
				return facingOrientation;

			}
		}

		/// <summary>
		/// Returns a center in the element's own document coordinates. The rules are tried in
		/// order, and the first match wins.
		/// </summary>
		private static XYZ FindElementCenterInOriginalCoordinates(Element el, View view)
		{
			XYZ centerPt = null;

			if (el is FamilyInstance fi)
			{
				LocationCurve locationCurve = null;

				// Doors hosted in curve-based walls are centered on their view bounding box. When
				// no solid can be made from it, the midpoint is dropped to the height of the wall
				// line's start.
				if (FamilyElementUtil.GetElementIdInteger(fi.Category.Id).Equals((int)BuiltInCategory.OST_Doors) &&
					fi.Host is Wall wall &&
					(locationCurve = wall.Location as LocationCurve) is not null
					)
				{
					BoundingBoxXYZ box = fi.get_BoundingBox(view);
					if (box == null)
					{
						return null;
					}

					if (box.ToSolid() != null)
					{
						return box.ToSolid().ComputeCentroid();
					}
					else
					{
						XYZ xYZ1 = Line.CreateBound(box.Min, box.Max).Midpoint();
						return new XYZ(xYZ1.X, xYZ1.Y, locationCurve.Curve.GetEndPoint(0).Z);
					}
				}

				// Curve-based family instances use the midpoint of their own curve.
				if (fi.Location is LocationCurve ownLocationCurve)
					return ownLocationCurve.Curve.Midpoint();

				if (fi.Location is not LocationPoint loc)
					return GetFamilyInstanceCenterPoint(fi, view);

				XYZ locationPoint = loc.Point;

				// Z values just below zero, e.g. -0.004, are snapped to 0; -0.02 is left as is.
				if (locationPoint.Z < 0 && locationPoint.Z > -0.01)
				{
					locationPoint = new(locationPoint.X, locationPoint.Y, 0);
				}

				return locationPoint;
			}

			bool isThisViewParallelToXYZ;
			// The view test runs before the room test, so its result is also available to the wall
			// rule below.
			if ((isThisViewParallelToXYZ = view.UpDirection.IsParallel(XYZ.BasisZ)) && el is Autodesk.Revit.DB.Architecture.Room room)
			{
				BoundingBoxXYZ bb = room.get_BoundingBox(view);
				if (bb != null)
				{
					return new(((bb.Max.X - bb.Min.X) / 2) + bb.Min.X, ((bb.Max.Y - bb.Min.Y) / 2) + bb.Min.Y, ((bb.Max.Z - bb.Min.Z) / 2) + bb.Min.Z);
				}
				else if (el.Location is LocationPoint locationPoint)
				{
					// Without a bounding box, a room is centered half its unbounded height above
					// its location point.
					return XYZUtil.MovePointByVectorAndDistance(locationPoint.Point, XYZ.BasisZ, room.UnboundedHeight / 2);
				}
			}

			XYZ hostCurveSpot = null;
			if (el is Wall elWall && isThisViewParallelToXYZ && el.Location is LocationCurve locationCurve1 && (hostCurveSpot = locationCurve1.Curve.Midpoint()) is not null)
			{
				// Wall top is taken as the base plus the user height. The tag height is the middle
				// of the span, clipped to the crop box. For example, base 0 with height 10
				// and crop 2–8 gives 2 + (8-2)/2 = 5.
				double wallTop = hostCurveSpot.Z + elWall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
				double wallBottom = hostCurveSpot.Z;

				XYZ adjustedHost = XYZUtil.MovePointByVectorAndDistance(hostCurveSpot, XYZ.BasisZ, (wallTop - wallBottom) / 2);

				if (view.CropBoxActive)
				{
					BoundingBoxXYZ cropbox = CommandHelpers.GetViewBoundingBox(view);
					if (cropbox is not null)
					{
						if (wallBottom >= cropbox.Min.Z && wallTop <= cropbox.Max.Z)
							hostCurveSpot = adjustedHost;
						else
						{
							if (wallTop > cropbox.Max.Z)//the top of the wall is at a higher elevation that the crop box
								wallTop = cropbox.Max.Z;
							if (wallBottom < cropbox.Min.Z)//the bottom of the wall is at a lower elevation that the crop box
								wallBottom = cropbox.Min.Z;
							hostCurveSpot = new XYZ(hostCurveSpot.X, hostCurveSpot.Y, wallBottom + (wallTop - wallBottom) / 2);
						}
					}
				}
				else
					hostCurveSpot = adjustedHost;

				return hostCurveSpot;
			}
			if (el.Location is LocationPoint locationPoint1)
			{
				return locationPoint1.Point;
			}

			if (el.Location is LocationCurve elementLocationCurve)
			{
				return elementLocationCurve.Curve.Midpoint();
			}

			if (el is Grid grid)
			{
				return grid.Curve.Midpoint();
			}

			if (el is Autodesk.Revit.DB.Architecture.Railing railing)
			{
				return railing.GetPath().FirstOrDefault().Midpoint();
			}

			if (el is Autodesk.Revit.DB.Structure.Rebar rbEl)
			{
				BoundingBoxXYZ box = rbEl.get_BoundingBox(view);
				if (box is not null)
					centerPt = (box.Max + box.Min) / 2;
			}

			// The first solid or geometry instance decides the result; objects that throw are
			// skipped.
			foreach (GeometryObject geoCurve in el.get_Geometry(new Options()))
			{
				try
				{
					if (geoCurve is Solid solid)
					{
						XYZ centroid = solid.ComputeCentroid();
						// For ceilings the centroid keeps its X and Y, but Z is rebuilt as level
						// elevation plus height above level.
						if (el is Ceiling ceiling)//lvale not returning correct result for some base points
						{
							Level ceilingLevel = ceiling.Document.GetElement(ceiling.LevelId) as Level;
							double zCord = ceiling.get_Parameter(BuiltInParameter.CEILING_HEIGHTABOVELEVEL_PARAM).AsDouble() + ceilingLevel.ProjectElevation;
							centroid = new(centroid.X, centroid.Y, zCord);
						}
						else if (el is Floor floor)//floor point return was unexpected, also returned some point that were not actually from the floor
						{
							// For floors the same rebuild uses the floor's height-above-level
							// parameter.
							Level floorLevel = floor.Document.GetElement(floor.LevelId) as Level;
							double zCord = floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).AsDouble() + floorLevel.ProjectElevation;
							centroid = new(centroid.X, centroid.Y, zCord);
						}
						return centroid;

					}
					else if (geoCurve is GeometryInstance)
					{
						GeometryInstance instance = geoCurve as GeometryInstance;
						// For nested geometry the instance transform's origin is used, not the
						// centroid of its contents.
						return instance.Transform.Origin;
					}
				}
				catch (Exception)
				{
				}
			}

			// The rebar bounding-box center is only returned when the geometry loop produced
			// nothing; any element left without a center falls back to its view bounding box.
			if (centerPt is null)
			{
				BoundingBoxXYZ xyz = el.get_BoundingBox(view);
				if (xyz is not null)
					centerPt = (xyz.Max + xyz.Min) / 2;
			}
			return centerPt;
		}

		/// <summary>
		/// Public entry point; for linked elements the center is converted through the named link
		/// into the current document's coordinates.
		/// </summary>
		public static XYZ FindElementCenter(Element el, View view, bool isLinkedElement, string linkedNameAndId)
		{
			XYZ location = FindElementCenterInOriginalCoordinates(el, view);

			if (location is null)
				return null;
			if (!isLinkedElement)
				return location;
			return CommandHelpers.TransformPointToCurrentDocumentCoordinates(location, view.Document, linkedNameAndId);
		}

		/// <summary>
		/// Centers a family instance on its largest solid by surface area, using X and Y from its
		/// location point.
		/// </summary>
		private static XYZ GetFamilyInstanceCenterPoint(FamilyInstance familyInstance, View view)
		{
			if (familyInstance == null)
			{
				return null;
			}

			// Non-visible objects are included so solids hidden in this view still count.
			GeometryElement geometryElement = familyInstance.get_Geometry(new Options()
			{
				View = view,
				IncludeNonVisibleObjects = true
			});


			List<Solid> solids = [];
			foreach (
				var geoInstance in geometryElement)
			{
				if (geoInstance is not GeometryInstance instance)
					continue;
				foreach (
					GeometryObject geoSolid
					in instance.GetSymbolGeometry())
				{
					try
					{
						// Solids without edges or without a centroid are left out; a solid that
						// throws is skipped.
						if (geoSolid is Solid solid &&
							!solid.Edges.IsEmpty &&
							solid.ComputeCentroid() is not null)
						{
							solids.Add(solid);
						}
					}
					catch (Exception exception)
					{
					}
				}
			}

			// When several solids share the largest area, the first one is taken.
			Solid largestSolid = solids.FirstOrDefault(x => x.SurfaceArea.Equals(solids.Select(s => s.SurfaceArea).Max()));

			// null solids when the element is selected from a linked model
			if (!solids.Any() || largestSolid == null)
			{
				// With no usable solid, the location point is the answer, or null if there is
				// none.
				if (familyInstance.Location is not LocationPoint locationPoint)
				{
					return null;
				}
				return locationPoint.Point;
			}


			LocationPoint locPoint = familyInstance.Location as LocationPoint;
			XYZ locPt = null;

			if (locPoint is not null)
			{
				locPt = locPoint.Point;
			}
			else
			{
				// may happen with elements not owned by this model
				BoundingBoxXYZ boundingBoxXYZ = familyInstance.get_BoundingBox(view);
				// With no location point the bounding-box midpoint is returned and the solid is
				// not used.
				if (boundingBoxXYZ is not null)
					return Line.CreateBound(boundingBoxXYZ.Max, boundingBoxXYZ.Min).Midpoint();
			}

			// convert the centroid to a point on the same plane as the location poin
			XYZ centroid = largestSolid.ComputeCentroid();
			ElementId lvlId = familyInstance.LevelId;
			Level lvl = familyInstance.Document.GetElement(lvlId) as Level;
			XYZ newPt;

			double newZ = centroid.Z;
			if (lvl is not null)
			{
				newZ = lvl.ProjectElevation + centroid.Z;
			}

			// Only Z comes from the solid; X and Y stay at the location point.
			newPt = new XYZ(locPt.X, locPt.Y, newZ);
			return newPt;
		}
	}
}
