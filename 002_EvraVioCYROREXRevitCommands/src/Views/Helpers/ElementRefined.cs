/*
 * Wraps a Revit element with derived plan geometry, so that plan and elevation crop regions can be
 * built around it. The constructor resolves a level, a bounding box, a horizontal facing vector
 * and a base curve, then lifts that curve by the wall base offset and the element height to get
 * bottom and top profile curves. The base curve comes from the element's location curve, from a
 * line through its location point perpendicular to its facing, or from the largest face of its
 * bounding box. The static crop builders turn either the bounding box or the two profile curves
 * into a closed four-line CurveLoop, widened by per-side offsets.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Views.Helpers
{
    /// <summary>
    /// Instances are built once per element. All derived fields are filled in the constructor, and
    /// the curves depend on values computed earlier in it.
    /// </summary>
    public class ElementRefined
    {
        /// <summary>
        /// Document used for assembly member lookups, level collection and the short-curve
        /// tolerance.
        /// </summary>
        private Document doc;
        public string Name;
        public Element Element;

        public XYZ LineMidpoint;
        /// <summary>
        /// Horizontal facing vector (Z forced to 0). The bounding-box fallback in
        /// FindDirectionOfElement overwrites it with the largest face's normal.
        /// </summary>
        public XYZ ElOrient;
        /// <summary>
        /// Direction of BaseCurve, used by the elevation crop to extend the crop past the curve's
        /// ends.
        /// </summary>
        public XYZ ElementDirection;

        /// <summary>
        /// Curve in the element's own plan position: its location curve or a curve derived from a
        /// point or a bounding box.
        /// </summary>
        public Curve BaseCurve;
        /// <summary>
        /// BaseCurve raised by the wall base offset, or the same curve for non-walls because the
        /// offset is 0.
        /// </summary>
        public Curve BottomProfileCurve;
        /// <summary>
        /// BottomProfileCurve raised by the element height, so each endpoint sits directly above
        /// the matching bottom endpoint.
        /// </summary>
        public Curve TopProfileCurve;

        public ElementId LevelId;
        public Level Level;
        /// <summary>
        /// Wall base offset in internal units; 0 for every other element.
        /// </summary>
        private double baseOffset;

        /// <summary>
        /// Model bounding box, or for assemblies the union of the members' boxes.
        /// </summary>
        public BoundingBoxXYZ ElementBoundingBox;

        /// <summary>
        /// The order matters: ElOrient must be set before GetOrCreateBaseLocationCurve, which reads
        /// it for assemblies, and BaseCurve must exist before the profile curves are derived from
        /// it.
        /// </summary>
        public ElementRefined(Document _doc, Element el)
        {
            doc = _doc;
            Name = el.Name;
            Element = el;
            LevelId = el.LevelId;

            // Elements without a hosting level get the level whose elevation is nearest their
            // location, or a type-specific level parameter.
            if (LevelId == ElementId.InvalidElementId)
            {
                LevelId = FindClosestLevel(el).Id;
            }

            ElementBoundingBox = GetElementBoundingBox(el);
            baseOffset = GetElementBaseOffset(el);

            ElOrient = GetElementOrientation(el);
            BaseCurve = GetOrCreateBaseLocationCurve(el);
            ElementDirection = BaseCurve.Direction();

            // Translating by baseOffset along Z keeps the plan position and only changes height.
            BottomProfileCurve = BaseCurve.CreateTransformed(Transform.CreateTranslation(baseOffset * XYZ.BasisZ));
            TopProfileCurve = BottomProfileCurve.CreateTransformed(
                Transform.CreateTranslation(GetElementHeight(el) * XYZ.BasisZ));

            // Midpoint of the bottom profile's two endpoints, which for an arc is the chord
            // midpoint, not a point on the curve.
            LineMidpoint = XYZMath.FindMidPoint(BottomProfileCurve.GetEndPoint(0), BottomProfileCurve.GetEndPoint(1));
        }

        /// <summary>
        /// Passing null to get_BoundingBox asks for the model-space box rather than a view-specific
        /// one. Assemblies go through the member union instead.
        /// </summary>
        public static BoundingBoxXYZ GetElementBoundingBox(Element el)
        {
            BoundingBoxXYZ wallBoundingBox;

            if (el is AssemblyInstance)
            {
                wallBoundingBox = GetAssemblyBoundingBox(el as AssemblyInstance);
            }
            else
            {
                wallBoundingBox = el.get_BoundingBox(null);
            }

            return wallBoundingBox;
        }

        /// <summary>
        ///     Facing orientation of element.
        /// </summary>
        /// <param name="el">Revit Element.</param>
        public XYZ GetElementOrientation(Element el)
        {
            XYZ elOrient = null;

            if (el is Wall wall)
            {
                elOrient = wall.Orientation;
            }
            else if (el is FamilyInstance familyInstance)
            {
                elOrient = familyInstance.FacingOrientation;
            }
            else if (el is AssemblyInstance assemblyInstance)
            {
                elOrient = GetFacingOrientationOfAssembly(assemblyInstance);
            }

            // Elements that are not walls, family instances or assemblies, and assemblies with no
            // family-instance members, reach this fallback.
            if (elOrient == null)
            {
                if (el.Location is LocationCurve lc)
                {
                    XYZ vectorAB = lc.Curve.Direction();
                    var cos = Math.Cos(Math.PI / 2);
                    var sin = Math.Sin(Math.PI / 2);

                    // Rotates the location curve direction 90° counterclockwise in plan: (x, y)
                    // becomes (-y, x). For example, direction (1,0,0) gives (0,1,0), apart from
                    // the tiny cos(π/2) residue.
                    elOrient = new XYZ(cos * vectorAB.X - sin * vectorAB.Y, sin * vectorAB.X + cos * vectorAB.Y, 0);
                }
                else
                {
                    // Elements without a location curve get +Y as a default facing.
                    elOrient = XYZ.BasisY;
                }
            }

            // Only the Z component is dropped; the vector is not renormalized, so a facing with a
            // vertical part comes out shorter than unit length.
            return new XYZ(elOrient.X, elOrient.Y, 0);
        }

        /// <summary>
        /// Builds a rectangular plan crop from the bottom face of the element's bounding box. Any
        /// exception is swallowed, so the caller may receive a partly built or empty loop.
        /// </summary>
        public static CurveLoop MakePlanCrop(ElementRefined element,
            (double top, double bottom, double left, double right) planOffsetTb)
        {
            var curveLoop = new CurveLoop();

            try
            {
                var elbox = element.ElementBoundingBox;

                // Bounding-box extremities.
                var boxMin = elbox.Min;
                // Moving Min along +Y by the box's Y extent gives (Min.X, Max.Y, Min.Z). Lowering
                // Max by the Z extent gives (Max.X, Max.Y, Min.Z). Moving Min along +X gives
                // (Max.X, Min.Y, Min.Z). All four corners lie at Min.Z.
                var boxMinBasisY = boxMin.MovePointByVectorAndDistance(XYZ.BasisY, elbox.Max.Y - elbox.Min.Y);
                var boxMaxBasisZmax = elbox.Max.MovePointByVectorAndDistance(XYZ.BasisZ.Negate(), elbox.Max.Z - elbox.Min.Z);
                var boxMinBasisX = boxMin.MovePointByVectorAndDistance(XYZ.BasisX, elbox.Max.X - elbox.Min.X);

                // Apply offsets.
                if (planOffsetTb.top != 0 || planOffsetTb.bottom != 0 || planOffsetTb.left != 0 || planOffsetTb.right != 0)
                {
                    // Offsets push each corner outward in plan: the two Min.X corners go toward
                    // -X, the two Max.X corners toward +X, and Y moves down or up to match. A
                    // tuple of all zeros skips this block.
                    var (top, left, bottom, right) = planOffsetTb;

                    // Bottom left corner.
                    boxMin = boxMin
                        .MovePointByVectorAndDistance(new XYZ(-1, 0, 0), right)
                        .MovePointByVectorAndDistance(new XYZ(0, -1, 0), bottom);

                    // Top left corner.
                    boxMinBasisY = boxMinBasisY
                        .MovePointByVectorAndDistance(new XYZ(-1, 0, 0), right)
                        .MovePointByVectorAndDistance(new XYZ(0, 1, 0), top);

                    // Top right corner.
                    boxMaxBasisZmax = boxMaxBasisZmax
                        .MovePointByVectorAndDistance(new XYZ(1, 0, 0), left)
                        .MovePointByVectorAndDistance(new XYZ(0, 1, 0), top);

                    // Bottom right corner.
                    boxMinBasisX = boxMinBasisX
                        .MovePointByVectorAndDistance(new XYZ(1, 0, 0), left)
                        .MovePointByVectorAndDistance(new XYZ(0, -1, 0), bottom);
                }

                // Repeating the first corner closes the rectangle. Corners run Min → (Min.X,
                // Max.Y) → Max in plan → (Max.X, Min.Y) → Min.
                var extremes = new List<XYZ>
                {
                    boxMin, boxMinBasisY, boxMaxBasisZmax, boxMinBasisX, boxMin
                };

                // Each consecutive pair becomes one edge, giving four lines that CurveLoop
                // requires to be end-to-start contiguous.
                for (var i = 0; i < extremes.Count() - 1; i++)
                {
                    var line = Line.CreateBound(extremes[i], extremes[i + 1]);
                    curveLoop.Append(line);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return curveLoop;
        }

        /// <summary>
        /// Same rectangle as MakePlanCrop but for a ModelElement, using its raw model bounding box.
        /// When the element sits in a linked file, the corners are mapped into the host document's
        /// coordinates.
        /// </summary>
        public static CurveLoop MakeRoomPlanCrop(ModelElement modelElement, (double top, double bottom, double left, double right) planOffsetTb)
        {
            var curveLoop = new CurveLoop();

            try
            {
                var elbox = modelElement.Element.get_BoundingBox(null);

                // Bounding-box extremities.
                var boxMin = elbox.Min;
                var boxMinBasisY = boxMin.MovePointByVectorAndDistance(XYZ.BasisY, elbox.Max.Y - elbox.Min.Y);
                var boxMaxBasisZmax = elbox.Max.MovePointByVectorAndDistance(XYZ.BasisZ.Negate(), elbox.Max.Z - elbox.Min.Z);
                var boxMinBasisX = boxMin.MovePointByVectorAndDistance(XYZ.BasisX, elbox.Max.X - elbox.Min.X);

                // Apply offsets.
                if (planOffsetTb.top != 0 || planOffsetTb.bottom != 0 || planOffsetTb.left != 0 || planOffsetTb.right != 0)
                {
                    // The offsets are applied before the link transform, so they are measured in
                    // the linked file's axes.
                    var (top, bottom, left, right) = planOffsetTb;

                    // Bottom left corner.
                    boxMin = boxMin
                        .MovePointByVectorAndDistance(new XYZ(-1, 0, 0), right)
                        .MovePointByVectorAndDistance(new XYZ(0, -1, 0), bottom);

                    // Top left corner.
                    boxMinBasisY = boxMinBasisY
                        .MovePointByVectorAndDistance(new XYZ(-1, 0, 0), right)
                        .MovePointByVectorAndDistance(new XYZ(0, 1, 0), top);

                    // Top right corner.
                    boxMaxBasisZmax = boxMaxBasisZmax
                        .MovePointByVectorAndDistance(new XYZ(1, 0, 0), left)
                        .MovePointByVectorAndDistance(new XYZ(0, 1, 0), top);

                    // Bottom right corner.
                    boxMinBasisX = boxMinBasisX
                        .MovePointByVectorAndDistance(new XYZ(1, 0, 0), left)
                        .MovePointByVectorAndDistance(new XYZ(0, -1, 0), bottom);
                }

                // Each corner is converted separately, using a key of the link document's title
                // and the link instance id joined by '@'.
                if (modelElement.IsLinkedElement)
                {
                    boxMin = CommandHelpers.TransformPointToCurrentDocumentCoordinates(boxMin, RevitState.Document,
                        $"{modelElement.RevitLinkInstance.GetLinkDocument().Title}@{modelElement.RevitLinkInstance.Id}");
                    boxMinBasisY = CommandHelpers.TransformPointToCurrentDocumentCoordinates(boxMinBasisY, RevitState.Document,
                        $"{modelElement.RevitLinkInstance.GetLinkDocument().Title}@{modelElement.RevitLinkInstance.Id}");
                    boxMaxBasisZmax = CommandHelpers.TransformPointToCurrentDocumentCoordinates(boxMaxBasisZmax, RevitState.Document,
                        $"{modelElement.RevitLinkInstance.GetLinkDocument().Title}@{modelElement.RevitLinkInstance.Id}");
                    boxMinBasisX = CommandHelpers.TransformPointToCurrentDocumentCoordinates(boxMinBasisX, RevitState.Document,
                        $"{modelElement.RevitLinkInstance.GetLinkDocument().Title}@{modelElement.RevitLinkInstance.Id}");
                }

                var extremes = new List<XYZ>
                {
                    boxMin, boxMinBasisY, boxMaxBasisZmax, boxMinBasisX, boxMin
                };

                for (var i = 0; i < extremes.Count() - 1; i++)
                {
                    var line = Line.CreateBound(extremes[i], extremes[i + 1]);
                    curveLoop.Append(line);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return curveLoop;
        }

        /// <summary>
        /// Builds a vertical crop in the element's own plane from the bottom and top profile
        /// curves. With a wall from (0,0,0) to (10,0,0), height 8 and every offset 1, the corners
        /// are (-1,0,-1), (-1,0,9), (11,0,9) and (11,0,-1).
        /// </summary>
        public static CurveLoop MakeElementRefinedElevationCrop(ElementRefined elementRefined,
            (double top, double bottom, double left, double right) elevOffsetTb)
        {
            var (top, left, bottom, right) = elevOffsetTb;

            var extremes = new List<XYZ>();

            // The start side is pushed back along ElementDirection and the end side forward.
            // Bottom corners drop by `bottom` and top corners rise by `top`.
            extremes.Add(elementRefined.BottomProfileCurve.GetEndPoint(0) - (elementRefined.ElementDirection * right) - (XYZ.BasisZ * bottom));
            extremes.Add(elementRefined.TopProfileCurve.GetEndPoint(0) - (elementRefined.ElementDirection * right) + (XYZ.BasisZ * top));
            extremes.Add(elementRefined.TopProfileCurve.GetEndPoint(1) + (elementRefined.ElementDirection * left) + (XYZ.BasisZ * top));
            extremes.Add(elementRefined.BottomProfileCurve.GetEndPoint(1) + (elementRefined.ElementDirection * left) - (XYZ.BasisZ * bottom));

            // Closing the list on its first point makes the loop return to where it started.
            extremes.Add(extremes.First());

            var curveLoop = new CurveLoop();

            for (int i = 0; i < extremes.Count - 1; i++)
            {
                var line = Line.CreateBound(extremes[i], extremes[i + 1]);
                curveLoop.Append(line);
            }

            return curveLoop;
        }

        /// <summary>
        /// Only walls contribute an offset, read from WALL_BASE_OFFSET. Other categories return 0.
        /// </summary>
        public double GetElementBaseOffset(Element element)
        {
            double baseOffset = 0;
            if (element is Wall wall)
            {
                baseOffset = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
            }

            return baseOffset;
        }

        /// <summary>
        /// The category id is cast to BuiltInCategory to pick a height source.
        /// </summary>
        public double GetElementHeight(Element element)
        {
            double height;
            switch ((BuiltInCategory)element.Category.Id.GetElementIdInteger())
            {
                case BuiltInCategory.OST_Doors:
                    // Doors without a DOOR_HEIGHT parameter fall back to the vertical extent of
                    // their model bounding box.
                    height = element.get_Parameter(BuiltInParameter.DOOR_HEIGHT) == null
                        ? element.get_BoundingBox(null).GetZHeight()
                        : element.get_Parameter(BuiltInParameter.DOOR_HEIGHT).AsDouble();
                    break;

                case BuiltInCategory.OST_Windows:
                    height = element.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();
                    break;

                default:
                    // Other categories use the assembly-aware bounding box, so assemblies measure
                    // the union of their members.
                    height = GetElementBoundingBox(element).GetZHeight();
                    break;
            }

            return height;
        }

        /// <summary>
        /// Returns the plan curve the profiles are built from. A location curve is used as is, and
        /// other locations are turned into a line across the bounding box.
        /// </summary>
        private Curve GetOrCreateBaseLocationCurve(Element element)
        {
            Curve baseCurve = null;

            var locationElement = element.Location;
            BoundingBoxXYZ elementBoundingBox = GetElementBoundingBox(element);

            switch (locationElement)
            {
                // Walls and other curve-based elements keep their own location curve, including
                // arcs.
                case LocationCurve curve:
                    baseCurve = curve.Curve;
                    break;

                case LocationPoint _:
                {
                    switch (element)
                    {
                        // A point-located family instance gets a line through its box center,
                        // perpendicular to its facing.
                        case FamilyInstance familyInstance:
                            var vector = familyInstance.FacingOrientation.Normalize();
                            baseCurve = CreateLocationCurveFromPoint(element, vector, elementBoundingBox);
                            break;

                        // Assemblies use ElOrient, which the constructor has already computed from
                        // the members' dominant facing. Any other element with a point location
                        // leaves the curve null.
                        case AssemblyInstance _:
                            baseCurve = CreateLocationCurveFromPoint(element, ElOrient, elementBoundingBox);
                            break;
                    }

                    break;
                }

                // A null location also lands here, since a type pattern never matches null.
                default:
                    baseCurve = CreateBaseCurveFromBoundingBox(elementBoundingBox);
                    break;
            }

            // For a null location, family instances replace the bounding-box curve with a
            // facing-based line. Everything else keeps the bounding-box curve.
            if (locationElement == null)
            {
                switch (element)
                {
                    case FamilyInstance familyInstance:
                        var vector = familyInstance.FacingOrientation.Normalize();
                        baseCurve = CreateLocationCurveFromPoint(element, vector, elementBoundingBox);
                        break;

                    case not null:
                        baseCurve = CreateBaseCurveFromBoundingBox(elementBoundingBox);
                        break;
                }
            }

            return baseCurve;
        }

        /// <summary>
        /// Returns the most common facing among family-instance members, comparing vectors rounded
        /// to 3 decimals. GroupBy keeps first-seen order and OrderByDescending is stable, so ties
        /// go to the group seen first.
        /// </summary>
        private XYZ GetFacingOrientationOfAssembly(AssemblyInstance assemblyInstance)
        {
            ICollection<ElementId> memberIds = assemblyInstance.GetMemberIds();

            List<XYZ> facingOrientations = new List<XYZ>();
            foreach (var id in memberIds)
            {
                if (doc.GetElement(id) is FamilyInstance famInst)
                {
                    facingOrientations.Add(famInst.FacingOrientation.Normalize());
                }
            }

            // Returns null when no member is a family instance, which sends GetElementOrientation
            // to its fallback.
            return facingOrientations.Count != 0
                ? facingOrientations
                    .GroupBy(o => (Math.Round(o.X, 3), Math.Round(o.Y, 3), Math.Round(o.Z, 3)))
                    .OrderByDescending(g => g.Count())
                    .First().First()
                : null!;
        }

        /// <summary>
        /// Centers a line on the bottom face of the box, oriented by FindDirectionOfElement and as
        /// long as the width it reports.
        /// </summary>
        private Curve CreateBaseCurveFromBoundingBox(BoundingBoxXYZ boundingBox)
        {
            // The midpoint of the box diagonal is the box center. Dropping it by (Z - Min.Z) puts
            // it at the bottom face.
            var midpoint = Line.CreateBound(boundingBox.Min, boundingBox.Max).Midpoint();
            var pt = midpoint.MovePointByVectorAndDistance(XYZ.BasisZ.Negate(), midpoint.Z - boundingBox.Min.Z);

            var elDirection = FindDirectionOfElement(boundingBox, out var width);

            return Line.CreateBound(pt.MovePointByVectorAndDistance(elDirection.Negate(), width / 2),
                pt.MovePointByVectorAndDistance(elDirection, width / 2));
        }

        /// <summary>
        ///     Returns a perpendicular element direction, and the element width.
        /// </summary>
        private XYZ FindDirectionOfElement(BoundingBoxXYZ boundingBox, out double width)
        {
            // The box is converted to a solid so its faces can be compared by area. A null solid
            // or one without faces falls back to the X axis and X extent.
            var revitSolid = boundingBox.ToSolid();

            if (revitSolid == null)
            {
                width = boundingBox.Max.X - boundingBox.Min.X;
                return XYZ.BasisX;
            }

            var faces = revitSolid.Faces;

            if (faces.Size.Equals(0))
            {
                width = boundingBox.Max.X - boundingBox.Min.X;
                return XYZ.BasisX;
            }

            var listOfFaces = new List<(double, Face)>();

            foreach (Face face in faces)
            {
                listOfFaces.Add((face.Area, face));
            }

            // Get face with largest area.
            var biggestFace = listOfFaces.FirstOrDefault(x => x.Item1.Equals(listOfFaces.Select(a => a.Item1).Max())).Item2;

            // The V extent of the face's UV bounding box is used as the width.
            var faceBoundingBox = biggestFace.GetBoundingBox();
            width = faceBoundingBox.Max.V - faceBoundingBox.Min.V;

            // Side effect: ElOrient becomes the largest face's normal, replacing the value
            // computed earlier in the constructor.
            ElOrient = biggestFace.FaceNormal();
            // The returned direction is the face normal rotated by -π/2, so it runs along the face
            // rather than across it.
            return biggestFace.FaceNormal().RotateUnitVector2D(-Math.PI / 2);
        }

        /// <summary>
        /// Builds a line through the box center along the facing vector rotated 90°, clipped to the
        /// box. If the result is not longer than the document's short-curve tolerance, the bottom
        /// diagonal of the box is returned instead.
        /// </summary>
        private Curve CreateLocationCurveFromPoint(Element element, XYZ vector, BoundingBoxXYZ bBox)
        {
            var bBoxCenter = bBox.GetBoundingBoxCenter();

            var pointElement = element.Location as LocationPoint;

            // Point-located non-assemblies keep their location point's elevation. Assemblies and
            // elements without a location point use the box bottom.
            var sPoint = pointElement != null && element is not AssemblyInstance
                ? new XYZ(bBoxCenter.X, bBoxCenter.Y, pointElement.Point.Z)
                : new XYZ(bBoxCenter.X, bBoxCenter.Y, bBox.Min.Z);

            // Same counterclockwise 90° rotation as in GetElementOrientation. A facing of (0,-1,0)
            // gives (1,0,0), which takes the X-parallel branch.
            var cos = Math.Cos(Math.PI / 2);
            var sin = Math.Sin(Math.PI / 2);
            var vector2 = new XYZ(cos * vector.X - sin * vector.Y, sin * vector.X + cos * vector.Y, 0);

            XYZ p1 = null!;
            XYZ p2 = null!;

            // Axis-aligned directions take half the box size on each side of the center. Other
            // directions are clipped against the box edges below.
            if (vector2.IsParallel(XYZ.BasisX))
            {
                p1 = sPoint + bBox.GetWidth() / 2 * vector2;
                p2 = sPoint + bBox.GetWidth() / 2 * vector2.Negate();
            }
            else if (vector2.IsParallel(XYZ.BasisY))
            {
                p1 = sPoint + bBox.GetHeight() / 2 * vector2;
                p2 = sPoint + bBox.GetHeight() / 2 * vector2.Negate();
            }
            else
            {
                // The four edges of the box's bottom face, traced around its corners.
                var bBoxLines = new List<Line>();
                bBoxLines.Add(Line.CreateBound(bBox.Min, new XYZ(bBox.Min.X, bBox.Max.Y, bBox.Min.Z)));
                bBoxLines.Add(Line.CreateBound(new XYZ(bBox.Min.X, bBox.Max.Y, bBox.Min.Z),
                    new XYZ(bBox.Max.X, bBox.Max.Y, bBox.Min.Z)));
                bBoxLines.Add(Line.CreateBound(new XYZ(bBox.Max.X, bBox.Max.Y, bBox.Min.Z),
                    new XYZ(bBox.Max.X, bBox.Min.Y, bBox.Min.Z)));
                bBoxLines.Add(Line.CreateBound(new XYZ(bBox.Max.X, bBox.Min.Y, bBox.Min.Z), bBox.Min));

                // The center is dropped to Min.Z so the unbound line lies in the same plane as the
                // edges.
                var modSp = new XYZ(sPoint.X, sPoint.Y, bBox.Min.Z);

                var intPts = new List<XYZ>();
                var pts = new List<(double x, double y)>();

                var modSpLine = Line.CreateUnbound(modSp, vector2);
                foreach (var bBoxLine in bBoxLines)
                {
                    var result = bBoxLine.Intersect(modSpLine, CurveIntersectResultOption.Detailed);

                    if (result.Result != SetComparisonResult.Overlap)
                    {
                        continue;
                    }

                    var intPt = result.GetOverlaps();

                    if (intPt == null || intPt.Count == 0)
                    {
                        continue;
                    }

                    var pt = intPt[0].Point;

                    // A line through a corner meets two edges at the same point. Rounding to 3
                    // decimals removes that duplicate.
                    if (pts.Contains((Math.Round(pt.X, 3), Math.Round(pt.Y, 3))))
                    {
                        continue;
                    }

                    intPts.Add(pt);
                    pts.Add((Math.Round(pt.X, 3), Math.Round(pt.Y, 3)));
                }

                // Only exactly two distinct hits define a crossing segment.
                if (intPts.Count == 2)
                {
                    p1 = new XYZ(intPts.FirstOrDefault()!.X, intPts.FirstOrDefault()!.Y, sPoint.Z);
                    p2 = new XYZ(intPts.LastOrDefault()!.X, intPts.LastOrDefault()!.Y, sPoint.Z);
                }
            }

            // Line.CreateBound rejects curves shorter than the application's short-curve
            // tolerance, so shorter spans fall through to the diagonal.
            if (p1.DistanceTo(p2) > doc.Application.ShortCurveTolerance)
            {
                return Line.CreateBound(p1, p2);
            }

            return Line.CreateBound(bBox.Min, new XYZ(bBox.Max.X, bBox.Max.Y, bBox.Min.Z));
        }

        /// <summary>
        /// Picks the level whose ProjectElevation is nearest the element's location height. If that
        /// fails, it reads level parameters on stairs, railings and topography, and otherwise takes
        /// the first level collected.
        /// </summary>
        private Level FindClosestLevel(Element element)
        {
            Level level = null;

            var locationElement = element.Location;
            // All non-type Level instances in the document are collected and then compared by
            // elevation.
            var levels = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Levels).WhereElementIsNotElementType()
                .OfType<Level>().ToList();

            switch (locationElement)
            {
                case LocationCurve curve:
                {
                    var point = curve.Curve.Midpoint();
                    // Curve-located elements are measured at their curve midpoint. With levels at
                    // 0 and 10 and a midpoint at Z 6, the differences are 6 and 4, so the level at
                    // 10 wins.
                    level = levels.OrderBy(item => Math.Abs(point.Z - item.ProjectElevation)).First();
                    break;
                }
                case LocationPoint point:
                {
                    var pointOnElement = point.Point;
                    level = levels.OrderBy(item => Math.Abs(pointOnElement.Z - item.ProjectElevation)).First();
                    break;
                }
            }

            // This is reached only for elements whose location is neither a curve nor a point.
            if (level == null)
            {
                switch (element)
                {
                    case Stairs stairs:
                        level = doc.GetElement(stairs.get_Parameter(BuiltInParameter.STAIRS_ACTUAL_BASE_LEVEL_PARAM)
                            .AsElementId()) as Level;
                        break;
                    case Railing railing:
                        level = doc.GetElement(railing.get_Parameter(BuiltInParameter.RAILING_BASE_LEVEL_PARAM).AsElementId())
                            as Level;
                        break;
                    case TopographySurface topographySurface:
                        level = doc.GetElement(topographySurface.LevelId) as Level;
                        break;
                }
            }

            // The final fallback is the first collected level, or null when the document has none.
            if (level == null)
            {
                level = levels.FirstOrDefault();
            }

            return level;
        }

        /// <summary>
        /// Unions the model bounding boxes of an assembly's members. It returns null if no member
        /// has a box.
        /// </summary>
        private static BoundingBoxXYZ GetAssemblyBoundingBox(AssemblyInstance assembly)
        {
            Document doc = assembly.Document;

            ICollection<ElementId> memberIds = assembly.GetMemberIds();

            BoundingBoxXYZ assemblyBoundingBox = null;

            foreach (var id in memberIds)
            {
                var boundingBox = doc.GetElement(id).get_BoundingBox(null);

                // Members without a model bounding box are skipped and do not shrink or reset the
                // union.
                if (boundingBox == null) continue;

                // The first usable member seeds a new box with its corners. Later members widen it
                // component by component.
                if (assemblyBoundingBox == null)
                {
                    assemblyBoundingBox = new BoundingBoxXYZ();
                    assemblyBoundingBox.Min = boundingBox.Min;
                    assemblyBoundingBox.Max = boundingBox.Max;
                }
                else
                {
                    assemblyBoundingBox.Min = new XYZ(Math.Min(assemblyBoundingBox.Min.X, boundingBox.Min.X),
                        Math.Min(assemblyBoundingBox.Min.Y, boundingBox.Min.Y),
                        Math.Min(assemblyBoundingBox.Min.Z, boundingBox.Min.Z));

                    assemblyBoundingBox.Max = new XYZ(Math.Max(assemblyBoundingBox.Max.X, boundingBox.Max.X),
                        Math.Max(assemblyBoundingBox.Max.Y, boundingBox.Max.Y),
                        Math.Max(assemblyBoundingBox.Max.Z, boundingBox.Max.Z));
                }
            }

            return assemblyBoundingBox;
        }
    }
}
