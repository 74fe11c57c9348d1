/*
 * Pairs a model element with one geometric handle used to place dimensions: a curve, an edge, a
 * face, a point, a point with a reference, or a line with end references. It also provides static
 * helpers that build and order such wrappers. Each constructor sets only the fields for its handle
 * and leaves the rest null. FindIntersectedElementsInLine writes DistanceToStartPoint onto the
 * wrappers it accepts and returns them sorted by it. Equality compares the wrapped elements'
 * UniqueId values.
 */
using System;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers
{
    public class DimElement
    {
        public ModelElement ModelElement { get; set; }
        public Curve ElementCurve { get; set; }
        public Line LineWithEndPointReferences { get; set; }
        public Point PointWithReference { get; set; }
        public XYZ ElementPoint { get; set; }
        public Element HostedElement { get; set; }
        public double DistanceToStartPoint { get; set; }
        public Edge Edge { get; set; }
        public Face Face { get; set; }
        public FamilyInstanceReferenceType FamilyInstanceReferenceType { get; set; }
        public string CustomReferencePlaneName { get; set; }

        /// <summary>
        /// When moveLineToZ0 is false, ElementCurve stays null. When it is true, ElementCurve is
        /// still null for elements without a location curve.
        /// </summary>
        public DimElement(ModelElement el, bool moveLineToZ0)
        {
            ModelElement = el;
            if (!moveLineToZ0) return;
            // Then we will Move the loc line to z = 0 and create a new ElementCurve if the loc is not null
            ElementCurve = MoveLocLineToZzero(el);
        }

        public DimElement(ModelElement el, Curve elementCurve)
        {
            ModelElement = el;
            ElementCurve = elementCurve;
        }

        public DimElement(ModelElement el, Edge edge)
        {
            ModelElement = el;
            Edge = edge;
        }

        public DimElement(ModelElement el, Edge edge, Curve elementCurve)
        {
            ModelElement = el;
            Edge = edge;
            ElementCurve = elementCurve;
        }

        public DimElement(ModelElement el, XYZ elementPoint)
        {
            ModelElement = el;
            ElementPoint = elementPoint;
        }

        public DimElement(ModelElement el, Point pointWithReference)
        {
            ModelElement = el;
            PointWithReference = pointWithReference;
        }

        public DimElement(ModelElement el, Line lineWithReferences)
        {
            ModelElement = el;
            LineWithEndPointReferences = lineWithReferences;
        }

        public DimElement(ModelElement el, Face face)
        {
            ModelElement = el;
            Face = face;
        }

        public DimElement(ModelElement el)
        {
            ModelElement = el;
        }
        /// <summary>
        /// Any object that is not a DimElement compares unequal; two wrappers of the same element
        /// are equal even if they hold different geometry.
        /// </summary>
        public override bool Equals(object obj)
        {
            var currentElement = obj as DimElement;
            return currentElement != null && ModelElement.Element.UniqueId == currentElement.ModelElement.Element.UniqueId;
        }
        /// <summary>
        /// Returns null when the element has no location curve. A linked element's curve is first
        /// moved into host document coordinates. Curves that run toward -Y or -X are then reversed,
        /// and the result is flattened to Z=0.
        /// </summary>
        public Curve MoveLocLineToZzero(ModelElement modelElement)
        {
            Curve moveCurve = null;
            // First we will get the location line
            if (modelElement.Element.Location is not LocationCurve locCurve || modelElement.Element.Location == null ||
                (moveCurve = locCurve.Curve) == null)
                return null;

            if (modelElement.IsLinkedElement)
                moveCurve =
                    CommandHelpers.TransformCurveToCurrentDocumentCoordinates(modelElement.RevitLinkInstance,
                        moveCurve);
            var curveDir = moveCurve.Direction();
            //Special Case where Y is parallel to Hostdirection and X == 0
            if (System.Math.Round(curveDir.X, 1) == 0 && curveDir.Y < 0 ||
                Math.Round(curveDir.Y, 1) == 0 && curveDir.X < 0)
            {
                moveCurve = moveCurve.CreateReversed();
            }

            // Only the start point's Z is checked. The rebuilt curve is a straight line between
            // the projected end points, so an arc would become its chord. A curve whose projection
            // is shorter than the short-curve tolerance, such as a vertical line, is returned
            // unflattened.
            if (System.Math.Round(moveCurve.GetEndPoint(0).Z, 1) != 0)
            {
                var firstPoint = new XYZ(moveCurve.GetEndPoint(0).X, moveCurve.GetEndPoint(0).Y, 0);
                var secondPoint = new XYZ(moveCurve.GetEndPoint(1).X, moveCurve.GetEndPoint(1).Y, 0);
                if (firstPoint.DistanceTo(secondPoint) > modelElement.Element.Document.Application.ShortCurveTolerance)
                    moveCurve = Line.CreateBound(firstPoint, secondPoint);
            }
            return moveCurve;
        }

        //Statics
        public static Curve ShortenCurveOnBothEnds(Document doc, Curve curve, double distance = .5)
        {
            // Curves under 1.5 long are returned as is. Otherwise both ends move inward by
            // distance along the curve's direction, so a 10-long line with the default 0.5 becomes
            // 9 long. If the result would fall below the short-curve tolerance, the original curve
            // is kept.
            if (curve.Length < 1.5) return curve;
            var endPoint1 = curve.GetEndPoint(0);
            var endPoint2 = curve.GetEndPoint(1);
            var modifiedStart = endPoint1.MovePointByVectorAndDistance(curve.Direction(), distance);
            var modifiedEnd = endPoint2.MovePointByVectorAndDistance(curve.Direction().Negate(), distance);
            return modifiedStart.DistanceTo(modifiedEnd) > doc.Application.ShortCurveTolerance ? Line.CreateBound(modifiedStart, modifiedEnd) : curve;
        }

        /// <summary>
        /// Returns the wrappers whose ElementCurve meets line l. Each accepted wrapper is stamped
        /// with its distance from l's start and the list is sorted by it. Wrappers without a curve,
        /// or whose element was already accepted, are skipped, so the first wrapper per UniqueId
        /// wins.
        /// </summary>
        public static List<DimElement> FindIntersectedElementsInLine(Line l, IList<DimElement> allElements)
        {

            List<DimElement> intersectedElements = new();
            HashSet<string> processedElementIds = new();

            foreach (var dimElement in allElements)
            {
                if (dimElement.ElementCurve == null || processedElementIds.Contains(dimElement.ModelElement.Element.UniqueId))
                    continue;

                try
                {
                    var intersectionResult = l.Intersect(dimElement.ElementCurve, CurveIntersectResultOption.Detailed);
                    if (intersectionResult.Result == SetComparisonResult.Disjoint)
                        continue;

                    var overlaps = intersectionResult.GetOverlaps();
                    if (overlaps != null && overlaps.Count > 0)
                    {
                        // The distance is measured to the first overlap point when one exists, or
                        // else to the element curve's normalized midpoint; for example, a crossing
                        // 3.14159 from l's start records 3.1416.
                        var overlapPoint = overlaps[0].Point;
                        dimElement.DistanceToStartPoint = Math.Round(l.GetEndPoint(0).DistanceTo(overlapPoint), 4);
                    }
                    else
                    {
                        var evaluatedPoint = dimElement.ElementCurve.Evaluate(0.5, true);
                        dimElement.DistanceToStartPoint = Math.Round(l.GetEndPoint(0).DistanceTo(evaluatedPoint), 4);
                    }

                    intersectedElements.Add(dimElement);
                    processedElementIds.Add(dimElement.ModelElement.Element.UniqueId);
                }
                catch (Exception)
                {
                    // If Intersect throws, the element is still accepted when its curve midpoint
                    // lies within 0.1 of l. Otherwise it is dropped silently.
                    try
                    {
                        var evaluatedPoint = dimElement.ElementCurve.Evaluate(0.5, true);
                        if (l.Distance(evaluatedPoint) < 0.1)
                        {
                            dimElement.DistanceToStartPoint = Math.Round(l.GetEndPoint(0).DistanceTo(evaluatedPoint), 4);
                            intersectedElements.Add(dimElement);
                            processedElementIds.Add(dimElement.ModelElement.Element.UniqueId);
                        }
                    }
                    catch
                    {
                        // Ignore elements that cause exceptions during the fallback evaluation.
                    }
                }
            }
            // Sorting ascending gives the order in which the elements lie along l from its start
            // point.
            return intersectedElements.OrderBy(x => x.DistanceToStartPoint).ToList();
        }

        //Linear Dimensions Specific

        public static List<DimElement> FindVerticalEdgesFromHorizontalEdge(ModelElement modElement,
            Edge horizontalEdge, IList<Edge> verticalEdges)
        {
            // For each end of the horizontal edge, this takes the first vertical edge whose start
            // point matches that end in X and Y, rounded to 2 decimals. Ends with no match are
            // dropped, so the result holds zero to two wrappers.
            var edges = new List<Edge>();
            var crv = horizontalEdge.AsCurve();
            edges.Add(verticalEdges.FirstOrDefault(x =>
                Math.Round(x.AsCurve().GetEndPoint(0).X, 2) == Math.Round(crv.GetEndPoint(0).X, 2) &&
                Math.Round(x.AsCurve().GetEndPoint(0).Y, 2) == Math.Round(crv.GetEndPoint(0).Y, 2)));
            edges.Add(verticalEdges.FirstOrDefault(x =>
                Math.Round(x.AsCurve().GetEndPoint(0).X, 2) == Math.Round(crv.GetEndPoint(1).X, 2) &&
                Math.Round(x.AsCurve().GetEndPoint(0).Y, 2) == Math.Round(crv.GetEndPoint(1).Y, 2)));
            var convertedEdges = new List<DimElement>();
            foreach (var edge in edges)
            {
                if (edge != null)
                    convertedEdges.Add(new DimElement(modElement, edge));
            }
            return convertedEdges;
        }

        //Casework Specific

        public static List<List<DimElement>> CreateAndGroupCaseworkDimElements(View view, IList<ModelElement> elements)
        {
            // Keeps family instances that face toward or away from the view direction. It wraps
            // each one at its location point, moved into host coordinates when linked, and returns
            // one list per level id.
            var result = new List<List<DimElement>>();
            var familyInstances = new List<DimElement>();
            foreach (var modelElement in elements)
            {
                var fi = modelElement.Element as FamilyInstance;
                if (fi == null) continue;
                // The angle is rounded in radians before conversion, so only two values pass.
                // Below 0.05 rad it rounds to 0, giving 0°. From 3.05 rad up to π it rounds to
                // 3.1, giving about 177.6°. Every other facing is excluded.
                var angle = Math.Round(fi.FacingOrientation.AngleTo(view.ViewDirection), 1) * 180 / System.Math.PI;
                if ((angle >= 177 && angle <= 183) || (angle >= -1 && angle <= .5))
                {
                    // Instances without a location point are skipped, so they never appear in any
                    // level group.
                    if (fi.Location is LocationPoint lp && lp.Point != null)
                    {
                        var currentPoint = lp.Point;
                        if (modelElement.IsLinkedElement)
                            currentPoint = CommandHelpers.TransformPointToCurrentDocumentCoordinates(currentPoint, view.Document,
                                $"{modelElement.RevitLinkInstance.GetLinkDocument().Title}@{modelElement.RevitLinkInstance.Id}");
                        familyInstances.Add(new DimElement(modelElement, currentPoint));
                    }
                }
            }

            var levelDictionary = new Dictionary<int, List<DimElement>>();
            foreach (var elementsInCurrentLevel in familyInstances)
            {
                var currIdInt = elementsInCurrentLevel.ModelElement.Element.LevelId.GetElementIdInteger();
                if (levelDictionary.ContainsKey(currIdInt))
                {
                    var currList = levelDictionary[currIdInt];
                    currList.Add(elementsInCurrentLevel);
                    levelDictionary[currIdInt] = currList;
                }
                else
                {
                    levelDictionary.Add(currIdInt, [elementsInCurrentLevel]);
                }
            }
            foreach (var firstLevelKey in levelDictionary.Keys)
            {
                result.Add(levelDictionary[firstLevelKey]);
            }

            return result;
        }
    }
}
