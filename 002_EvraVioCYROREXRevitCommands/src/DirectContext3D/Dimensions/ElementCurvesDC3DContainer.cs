/*
 * Collects curves for the elements of one category in a view, flattens them onto the view's sketch
 * plane, and on request finds which of them a given line crosses and returns red lines to draw
 * around those elements. The constructor sets the shared static ViewPlane first, then builds
 * curves by category, then projects them onto that plane. Pipes, ducts and walls use their
 * location curves, and grids use their view-specific curve. GenerateRenderLines tests a line
 * against each stored curve, builds render lines for each element it crosses, and saves the line
 * with the crossed elements in a static tuple. Both static properties are shared by every
 * instance, so the latest constructor or call sets them.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.DirectContext;
using CurtainGrid = Autodesk.Revit.DB.CurtainGrid;

namespace EvraVio.CYROREX.Revit.Commands.DirectContext3D.Dimensions
{
    public class ElementCurvesDC3DContainer : IRenderableDC3D
    {
        public List<ElementCurveDC3D> ElementCurvesDC3D { get; set; }

        /// <summary>
        /// Holds the last line passed to GenerateRenderLines and the elements it overlapped. Each
        /// constructor resets it to default, which is a null line and a null list.
        /// </summary>
        public static (Line line, List<Element> elementsCrossingLine) LineAndElementsCrossingLine { get; set; }

        /// <summary>
        /// Null when the view's up direction is parallel to Z or the view has no sketch plane. In
        /// that case MoveLinesToViewPlace returns an empty list, so the container holds no curves.
        /// </summary>
        public static Plane ViewPlane { get; set; }

        public ElementCurvesDC3DContainer(View view, Category category, List<Element> elements)
        {
            // Must run before ContructElementCurvesDC3D, because MoveLinesToViewPlace reads this
            // static plane.
            ViewPlane = GetViewPlane(view);
            ElementCurvesDC3D = ContructElementCurvesDC3D(view, category, elements);
            LineAndElementsCrossingLine = default;
        }

        private Plane GetViewPlane(View view)
        {
            if (view.UpDirection.IsParallel(XYZ.BasisZ) || view.SketchPlane == null)
                return null;

            return view.SketchPlane.GetPlane();
        }

        private List<ElementCurveDC3D> ContructElementCurvesDC3D(View view, Category category, List<Element> elements)
        {
            // Built-in categories have ids equal to their enum values, so the cast maps them
            // directly. Any other id falls through to the default branch.
            var builtInCategory = (BuiltInCategory)category.Id.GetElementIdInteger();
            var elementCurvesDc3d = new List<ElementCurveDC3D>();

            switch (builtInCategory)
            {
                case BuiltInCategory.OST_PipeCurves:
                case BuiltInCategory.OST_DuctCurves:
                    elementCurvesDc3d = CreateElementCurveDC3DForPlanLocationCurveDimensions(elements);
                    break;
                case BuiltInCategory.OST_Grids:
                    elementCurvesDc3d = CreateElementCurveDC3DForPlanGridDimensions(view, elements);
                    break;
                case BuiltInCategory.OST_Walls:
                    elementCurvesDc3d = CreateElementCurveDC3DForPlanLocationCurveDimensions(elements);
                    break;
                default:
                    // An unsupported category is logged as a failed task, and an empty list is
                    // returned without projection.
                    var taskLog = new TaskLog { ElementId = category.Id.ToString(), ElementName = category.Name ?? "", ElementAction = ElementAction.ByLineDimensions, Status = Status.Failed, Notes = "Category is not supported for byLine dimensioning" };
                    CYROREXLogger.Log(taskLog);
                    return new List<ElementCurveDC3D>();
            }

            return MoveLinesToViewPlace(elementCurvesDc3d);

        }

        private List<ElementCurveDC3D> MoveLinesToViewPlace(List<ElementCurveDC3D> previousElementCurvesDc3d)
        {

            var elementCurvesDc3d = new List<ElementCurveDC3D>();
            if (ViewPlane == null) return elementCurvesDc3d;
            foreach (var previousElementCurveDc3d in previousElementCurvesDc3d)
            {
                // Arcs are dropped because only the two endpoints are projected and rejoined as a
                // straight line.
                if (previousElementCurveDc3d.ElementCurve is Arc) continue;
                var xyz0 = ViewPlane.ProjectOnto(previousElementCurveDc3d.ElementCurve.GetEndPoint(0));
                var xyz1 = ViewPlane.ProjectOnto(previousElementCurveDc3d.ElementCurve.GetEndPoint(1));

                // A curve running almost perpendicular to the plane projects both ends to nearly
                // the same point. For example, a vertical pipe gives two points closer than the
                // short curve tolerance, which Line.CreateBound does not accept, so the curve is
                // skipped.
                if (xyz0.DistanceTo(xyz1) < RevitState.Document.Application.ShortCurveTolerance) continue;
                var line = Line.CreateBound(xyz0, xyz1);

                elementCurvesDc3d.Add(new ElementCurveDC3D(previousElementCurveDc3d.Element, line));
            }

            return elementCurvesDc3d;
        }

        /// <summary>
        /// For curtain walls whose location curve runs along the view's right direction, collects
        /// the full curve of every U and V grid line, each paired with its wall.
        /// </summary>
        private List<ElementCurveDC3D> CreateElementCurveDC3DForCurtainWallDimensions(View view,
            List<Element> elements)
        {
            List<ElementCurveDC3D> elementCurvesDc3d = new List<ElementCurveDC3D>();

            foreach (var elem in elements)
            {
                // Skips non-walls, stacked walls, non-curtain walls, walls without a location
                // curve or curtain grid, and walls not parallel to the view's right direction.
                if (elem is not Wall wall || elem.Location is not LocationCurve locationCurve ||
                    locationCurve.Curve is null || wall.IsStackedWall || wall.WallType.Kind != WallKind.Curtain ||
                    wall.CurtainGrid is null || !view.RightDirection.IsParallel(locationCurve.Curve.Direction()))
                {
                    continue;
                }

                CurtainGrid curtainGrid = wall.CurtainGrid;
                // Grid line ids are resolved through the view's document. Any id that does not
                // resolve to a CurtainGridLine becomes null and is skipped below.
                foreach (CurtainGridLine curtainGridLine in curtainGrid.GetUGridLineIds()
                             .Select(x => view.Document.GetElement(x) as CurtainGridLine))
                {
                    if (curtainGridLine is not null)
                    {
                        elementCurvesDc3d.Add(new ElementCurveDC3D(elem, curtainGridLine.FullCurve));
                    }
                }

                foreach (CurtainGridLine curtainGridLine in curtainGrid.GetVGridLineIds()
                             .Select(x => view.Document.GetElement(x) as CurtainGridLine))
                {
                    if (curtainGridLine is not null)
                    {
                        elementCurvesDc3d.Add(new ElementCurveDC3D(elem, curtainGridLine.FullCurve));
                    }
                }
            }

            return elementCurvesDc3d;
        }
        
        /// <summary>
        /// Used for pipes, ducts and walls alike. Pairs each non-null element with its location
        /// curve, and skips elements with no location curve or a null curve.
        /// </summary>
        private List<ElementCurveDC3D> CreateElementCurveDC3DForPlanLocationCurveDimensions(List<Element> elements)
        {
            List<ElementCurveDC3D> elementCurvesDc3d = new List<ElementCurveDC3D>();
            foreach (var wall in elements)
            {
                Curve curve = null;
                if (wall is not null)
                {
                    if (wall.Location is LocationCurve wallLocation)
                    {
                        curve = wallLocation.Curve;
                        if(curve == null) continue;
                    }
                    else continue;

                    elementCurvesDc3d.Add(new ElementCurveDC3D(wall, curve));
                }
            }

            return elementCurvesDc3d;
        }

        private List<ElementCurveDC3D> CreateElementCurveDC3DForPlanGridDimensions(View view, List<Element> elements)
        {
            var elementCurvesDc3d = new List<ElementCurveDC3D>();
            foreach (var element in elements)
            {
                Grid grid;
                if (element is not null)
                {
                    grid = element as Grid;
                    if (grid == null) continue;
                    // Takes only the first view-specific curve of the grid in the given view.
                    // Grids with no such curve are skipped.
                    var curve = grid.GetCurvesInView(DatumExtentType.ViewSpecific, view).FirstOrDefault();
                    if (curve == null) continue;
                    elementCurvesDc3d.Add(new ElementCurveDC3D(element, curve));
                }
            }

            return elementCurvesDc3d;
        }

        /// <summary>
        /// Each call replaces LineAndElementsCrossingLine with this line and the elements it
        /// crossed, even when that list is empty.
        /// </summary>
        public IList<RenderableLine> GenerateRenderLines(Line lineDirectContext)
        {
            try
            {
                var renderLines = new List<RenderableLine>();
                var elementsCrossingLine = new List<Element>();

                foreach (var elementCurveDc3D in ElementCurvesDC3D)
                {
                    // Only an Overlap result counts as a crossing. Disjoint curves and every other
                    // comparison result are skipped.
                    if (lineDirectContext.Intersect(elementCurveDc3D.ElementCurve, CurveIntersectResultOption.Simple).Result !=
                        SetComparisonResult.Overlap) continue;
                    renderLines.AddRange(CreateRenderableLinesAroundElement(elementCurveDc3D.Element,
                        elementCurveDc3D.ElementCurve));
                    elementsCrossingLine.Add(elementCurveDc3D.Element);
                }

                LineAndElementsCrossingLine = (lineDirectContext, elementsCrossingLine);

                return renderLines;
            }
            catch (Exception)
            {
                return new List<RenderableLine>();
            }
        }

        private List<RenderableLine> CreateRenderableLinesAroundElement(Element element, Curve elementCurve)
        {
            var renderableLines = new List<RenderableLine>();
            // Added to half the wall width on each side, in Revit internal units (feet). For a 0.5
            // wall, each outline sits 0.25 + 0.1 = 0.35 from the curve.
            double clearance = 0.1;

            if (element is Wall wall && wall.WallType is not null)
            {
                var wallType = wall.WallType;
                // A horizontal vector perpendicular to the curve, so the two copies below sit on
                // opposite faces of the wall.
                var rotatedVector = RotateVector90Degrees(elementCurve);

                var lineMovedInVector = Line.CreateBound(
                    elementCurve.GetEndPoint(0).MovePointByVectorAndDistance(rotatedVector, (wallType.Width / 2) + clearance),
                    elementCurve.GetEndPoint(1).MovePointByVectorAndDistance(rotatedVector, (wallType.Width / 2) + clearance)
                );
                // Red with transparency 0, so the outline is drawn opaque.
                renderableLines.Add(new RenderableLine(lineMovedInVector, new ColorWithTransparency(255, 0, 0, 0)));

                var lineMovedInOppositeVector = Line.CreateBound(
                    elementCurve.GetEndPoint(0).MovePointByVectorAndDistance(rotatedVector.Negate(), (wallType.Width / 2) + clearance),
                    elementCurve.GetEndPoint(1).MovePointByVectorAndDistance(rotatedVector.Negate(), (wallType.Width / 2) + clearance)
                );
                renderableLines.Add(new RenderableLine(lineMovedInOppositeVector, new ColorWithTransparency(255, 0, 0, 0)));
            }
            else
            {
                // Pipes, ducts and walls without a type get no render lines. A grid's curve is
                // fetched again from the document's active view, not from the projected curve, and
                // the as Line cast gives null for a non-line curve.
                var grid = element as Grid;
                if (grid is not null)
                {
                    var elementCurveGrid = grid.GetCurvesInView(DatumExtentType.ViewSpecific, grid.Document.ActiveView).FirstOrDefault();
                    renderableLines.Add(new RenderableLine(elementCurveGrid as Line, new ColorWithTransparency(255, 0, 0, 0)));
                }
            }

            return renderableLines;
        }

        private XYZ RotateVector90Degrees(Curve curve)
        {
            // Rotates the curve direction counterclockwise about Z using only X and Y, which gives
            // (-y, x, 0) up to rounding. For example, direction (1, 0, 0) becomes (0, 1, 0). A
            // vertical direction gives a near-zero vector before normalizing.
            var angleInRadians = Math.PI / 2; // 90 degrees in radians
            var cosTheta = Math.Cos(angleInRadians);
            var sinTheta = Math.Sin(angleInRadians);

            var rotatedVector = new XYZ(
                (cosTheta * curve.Direction().X) - (sinTheta * curve.Direction().Y),
                (sinTheta * curve.Direction().X) + (cosTheta * curve.Direction().Y),
                0
            );

            return rotatedVector.Normalize();
        }
    }
}
