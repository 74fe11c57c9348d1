// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    /// <summary>Base of geometry items.</summary>
    public abstract class GeometryObject : APIObject
    {
        /// <summary>
        /// In Revit these GeometryObject properties can only be read; this stub gives them public
        /// setters so tests can fill them in.
        /// </summary>
        public bool IsElementGeometry { get; set; }
        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;
        public int Id { get; set; } = -1;
        public Visibility Visibility { get; set; } = Visibility.Visible;
    }

    /// <summary>A bound or unbound curve. Parameters are raw (length along a line, angle on an arc).</summary>
    public abstract class Curve : GeometryObject
    {
        protected double startParameter;
        protected double endParameter;
        protected bool isBound = true;

        /// <summary>The reference of the curve, if the model file or a test gave one.</summary>
        public Reference Reference { get; set; }

        internal Reference[] EndPointReferences { get; } = new Reference[2];

        public bool IsBound => isBound;
        public virtual bool IsCyclic => false;
        public virtual double Period => 0;

        public double Length => isBound ? ApproximateLength : double.PositiveInfinity;
        public double ApproximateLength => Math.Abs(endParameter - startParameter) * ParameterScale;

        /// <summary>Length per unit of raw parameter.</summary>
        protected abstract double ParameterScale { get; }

        /// <summary>The point at a raw parameter.</summary>
        protected abstract XYZ PointAt(double rawParameter);

        /// <summary>First derivative at a raw parameter.</summary>
        protected abstract XYZ FirstDerivativeAt(double rawParameter);

        /// <summary>Second derivative at a raw parameter.</summary>
        protected abstract XYZ SecondDerivativeAt(double rawParameter);

        protected abstract Curve CopyShape();

        public XYZ GetEndPoint(int index)
        {
            if (!isBound)
            {
                throw new InvalidOperationException("The curve is unbound.");
            }
            return PointAt(GetEndParameter(index));
        }

        public double GetEndParameter(int index)
        {
            switch (index)
            {
                case 0: return startParameter;
                case 1: return endParameter;
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        public Reference GetEndPointReference(int index) => EndPointReferences[index];

        public double ComputeRawParameter(double normalizedParameter) =>
            startParameter + normalizedParameter * (endParameter - startParameter);

        public double ComputeNormalizedParameter(double rawParameter) =>
            endParameter == startParameter ? 0 : (rawParameter - startParameter) / (endParameter - startParameter);

        public bool IsInside(double parameter) =>
            !isBound || (parameter >= startParameter - XYZ.Tolerance && parameter <= endParameter + XYZ.Tolerance);

        public XYZ Evaluate(double parameter, bool normalized)
        {
            return PointAt(normalized ? ComputeRawParameter(parameter) : parameter);
        }

        /// <summary>Origin = point, BasisX = first derivative, BasisY = second derivative, BasisZ = their normalized cross product.</summary>
        public Transform ComputeDerivatives(double parameter, bool normalized)
        {
            double raw = normalized ? ComputeRawParameter(parameter) : parameter;
            var t = Transform.Identity;
            t.Origin = PointAt(raw);
            XYZ d1 = FirstDerivativeAt(raw);
            XYZ d2 = SecondDerivativeAt(raw);
            if (normalized)
            {
                double span = endParameter - startParameter;
                d1 = d1 * span;
                d2 = d2 * (span * span);
            }
            t.BasisX = d1;
            t.BasisY = d2;
            XYZ z = d1.CrossProduct(d2);
            t.BasisZ = z.IsZeroLength() ? XYZ.Zero : z.Normalize();
            return t;
        }

        public void MakeBound(double startParameter, double endParameter)
        {
            this.startParameter = startParameter;
            this.endParameter = endParameter;
            isBound = true;
        }

        public virtual void MakeUnbound()
        {
            isBound = false;
        }

        public Curve Clone()
        {
            Curve copy = CopyShape();
            copy.startParameter = startParameter;
            copy.endParameter = endParameter;
            copy.isBound = isBound;
            copy.Reference = Reference;
            return copy;
        }

        public abstract Curve CreateTransformed(Transform transform);

        public abstract Curve CreateReversed();

        /// <summary>The closest point on the curve (clamped to its ends when bound).</summary>
        public IntersectionResult Project(XYZ point)
        {
            double raw = ClosestParameter(point);
            if (isBound)
            {
                raw = Math.Max(startParameter, Math.Min(endParameter, raw));
                // On closed or clamped curves the ends are candidates too.
                double best = raw;
                double bestDistance = PointAt(raw).DistanceTo(point);
                foreach (double candidate in new[] { startParameter, endParameter })
                {
                    double d = PointAt(candidate).DistanceTo(point);
                    if (d < bestDistance - 1.0e-12)
                    {
                        best = candidate;
                        bestDistance = d;
                    }
                }
                raw = best;
            }
            XYZ onCurve = PointAt(raw);
            return new IntersectionResult(onCurve) { Parameter = raw, Distance = onCurve.DistanceTo(point) };
        }

        public double Distance(XYZ point) => Project(point).Distance;

        protected abstract double ClosestParameter(XYZ point);

        public IList<XYZ> Tessellate()
        {
            var points = new List<XYZ>();
            if (this is Line)
            {
                points.Add(GetEndPoint(0));
                points.Add(GetEndPoint(1));
                return points;
            }
            // Revit picks the number of tessellation points from its own tolerance, but this stub
            // always returns 17 evenly spaced points for any curve that is not a Line. Point
            // counts therefore differ from Revit, and so does anything computed from them, such as
            // CurveLoop.GetPlane and IsCounterclockwise.
            const int segments = 16;
            for (int i = 0; i <= segments; i++)
            {
                points.Add(Evaluate((double)i / segments, true));
            }
            return points;
        }

        public SetComparisonResult Intersect(Curve curve)
        {
            return Intersect(curve, out _);
        }

        /// <summary>Line/line and line/arc intersections are computed; other pairs answer Disjoint.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = new IntersectionResultArray();
            if (this is Line a && curve is Line b)
            {
                return CurveIntersections.LineLine(a, b, resultArray);
            }
            if (this is Line line && curve is Arc arc)
            {
                return CurveIntersections.LineArc(line, arc, resultArray, false);
            }
            if (this is Arc arc2 && curve is Line line2)
            {
                return CurveIntersections.LineArc(line2, arc2, resultArray, true);
            }
            // Revit also computes arc/arc and other curve pairs. In this stub they report Disjoint
            // even where the curves actually cross, and resultArray stays empty.
            return SetComparisonResult.Disjoint;
        }
    }

    /// <summary>A straight line, bound or unbound.</summary>
    public class Line : Curve
    {
        private XYZ origin;
        private XYZ direction;

        private Line(XYZ origin, XYZ unitDirection)
        {
            this.origin = origin;
            direction = unitDirection;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double length = endpoint1.DistanceTo(endpoint2);
            if (length < Application.ShortCurveToleranceValue)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("The input points lie too close to each other.");
            }
            var line = new Line(endpoint1, (endpoint2 - endpoint1).Normalize());
            line.MakeBound(0, length);
            return line;
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The direction is zero length.");
            }
            var line = new Line(origin, direction.Normalize());
            line.MakeBound(0, 0);
            line.MakeUnbound();
            return line;
        }

        /// <summary>The start point of a bound line, or the origin given to an unbound one.</summary>
        public XYZ Origin => origin + direction * startParameter;

        public XYZ Direction => direction;

        protected override double ParameterScale => 1.0;
        protected override XYZ PointAt(double rawParameter) => origin + direction * rawParameter;
        protected override XYZ FirstDerivativeAt(double rawParameter) => direction;
        protected override XYZ SecondDerivativeAt(double rawParameter) => XYZ.Zero;
        protected override double ClosestParameter(XYZ point) => (point - origin).DotProduct(direction);
        protected override Curve CopyShape() => new Line(origin, direction);

        public override Curve CreateTransformed(Transform transform)
        {
            XYZ newOrigin = transform.OfPoint(origin);
            XYZ newDir = transform.OfVector(direction);
            double scale = newDir.GetLength();
            var line = new Line(newOrigin, newDir.Normalize());
            line.MakeBound(startParameter * scale, endParameter * scale);
            if (!isBound)
            {
                line.MakeUnbound();
            }
            line.Reference = Reference;
            return line;
        }

        public override Curve CreateReversed()
        {
            if (!isBound)
            {
                return CreateUnbound(origin, direction.Negate());
            }
            return CreateBound(GetEndPoint(1), GetEndPoint(0));
        }
    }

    /// <summary>A circular arc (or full circle). The raw parameter is the angle from XDirection toward YDirection.</summary>
    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            XDirection = xAxis.Normalize();
            YDirection = yAxis.Normalize();
            Normal = XDirection.CrossProduct(YDirection).Normalize();
        }

        public XYZ Center { get; private set; }
        public double Radius { get; private set; }
        public XYZ XDirection { get; private set; }
        public XYZ YDirection { get; private set; }
        public XYZ Normal { get; private set; }

        public override bool IsCyclic => true;
        public override double Period => 2 * Math.PI;

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (radius <= 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The radius must be positive.");
            }
            var arc = new Arc(center, radius, xAxis, yAxis);
            arc.MakeBound(startAngle, endAngle);
            return arc;
        }

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            return Create(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);
        }

        /// <summary>An arc from end0 to end1 passing through pointOnArc.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0;
            XYZ b = pointOnArc;
            XYZ c = end1;
            XYZ ab = b - a;
            XYZ ac = c - a;
            XYZ n = ab.CrossProduct(ac);
            if (n.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("The points are collinear.");
            }
            // Circumcenter of the triangle a, b, c.
            XYZ toCenter = (n.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(n) * ab.DotProduct(ab)) / (2 * n.DotProduct(n));
            XYZ center = a + toCenter;
            double radius = toCenter.GetLength();
            XYZ xAxis = (a - center).Normalize();
            XYZ normal = n.Normalize();
            XYZ yAxis = normal.CrossProduct(xAxis).Normalize();
            var arc = new Arc(center, radius, xAxis, yAxis);
            double endAngle = xAxis.AngleOnPlaneTo(c - center, normal);
            arc.MakeBound(0, endAngle);
            return arc;
        }

        public override void MakeUnbound()
        {
            startParameter = 0;
            endParameter = 2 * Math.PI;
            isBound = false;
        }

        protected override double ParameterScale => Radius;

        protected override XYZ PointAt(double rawParameter) =>
            Center + XDirection * (Radius * Math.Cos(rawParameter)) + YDirection * (Radius * Math.Sin(rawParameter));

        protected override XYZ FirstDerivativeAt(double rawParameter) =>
            XDirection * (-Radius * Math.Sin(rawParameter)) + YDirection * (Radius * Math.Cos(rawParameter));

        protected override XYZ SecondDerivativeAt(double rawParameter) =>
            XDirection * (-Radius * Math.Cos(rawParameter)) + YDirection * (-Radius * Math.Sin(rawParameter));

        protected override double ClosestParameter(XYZ point)
        {
            XYZ v = point - Center;
            double angle = Math.Atan2(v.DotProduct(YDirection), v.DotProduct(XDirection));
            while (angle < startParameter - XYZ.Tolerance)
            {
                angle += 2 * Math.PI;
            }
            if (isBound && angle > endParameter + XYZ.Tolerance)
            {
                // Pick the nearer end.
                double toEnd = angle - endParameter;
                double toStart = startParameter + 2 * Math.PI - angle;
                return toEnd < toStart ? endParameter : startParameter;
            }
            return angle;
        }

        protected override Curve CopyShape() => new Arc(Center, Radius, XDirection, YDirection);

        public override Curve CreateTransformed(Transform transform)
        {
            XYZ x = transform.OfVector(XDirection);
            XYZ y = transform.OfVector(YDirection);
            var arc = new Arc(transform.OfPoint(Center), Radius * x.GetLength(), x, y);
            arc.MakeBound(startParameter, endParameter);
            if (!isBound)
            {
                arc.MakeUnbound();
            }
            arc.Reference = Reference;
            return arc;
        }

        public override Curve CreateReversed()
        {
            // Same circle with the Y axis flipped: angle t becomes -t.
            var arc = new Arc(Center, Radius, XDirection, YDirection.Negate());
            arc.MakeBound(-endParameter, -startParameter);
            return arc;
        }
    }

    /// <summary>Line/line and line/arc intersection helpers.</summary>
    internal static class CurveIntersections
    {
        private const double Eps = 1.0e-9;

        internal static SetComparisonResult LineLine(Line a, Line b, IntersectionResultArray results)
        {
            XYZ p = a.Origin;
            XYZ d1 = a.Direction;
            XYZ q = b.Origin;
            XYZ d2 = b.Direction;
            XYZ cross = d1.CrossProduct(d2);
            XYZ w = q - p;

            if (cross.GetLength() < Eps)
            {
                // Parallel: check collinearity.
                if (w.CrossProduct(d1).GetLength() > 1.0e-7)
                {
                    return SetComparisonResult.Disjoint;
                }
                return CollinearOverlap(a, b, results);
            }

            // Coplanarity test.
            if (Math.Abs(w.DotProduct(cross)) > 1.0e-7 * Math.Max(1.0, w.GetLength()))
            {
                return SetComparisonResult.Disjoint;
            }

            double crossSq = cross.DotProduct(cross);
            double t = w.CrossProduct(d2).DotProduct(cross) / crossSq;
            double s = w.CrossProduct(d1).DotProduct(cross) / crossSq;
            double ta = t + a.GetEndParameter(0);
            double sb = s + b.GetEndParameter(0);
            if (a.IsBound && (t < -1.0e-7 || t > a.Length + 1.0e-7))
            {
                return SetComparisonResult.Disjoint;
            }
            if (b.IsBound && (s < -1.0e-7 || s > b.Length + 1.0e-7))
            {
                return SetComparisonResult.Disjoint;
            }
            XYZ point = p + d1 * t;
            results.Append(new IntersectionResult(point)
            {
                Parameter = ta,
                UVPoint = new UV(ta, sb),
                EdgeParameter = sb,
            });
            return SetComparisonResult.Overlap;
        }

        private static SetComparisonResult CollinearOverlap(Line a, Line b, IntersectionResultArray results)
        {
            if (!a.IsBound && !b.IsBound)
            {
                return SetComparisonResult.Equal;
            }
            if (!a.IsBound)
            {
                return SetComparisonResult.Superset;
            }
            if (!b.IsBound)
            {
                return SetComparisonResult.Subset;
            }
            XYZ p = a.GetEndPoint(0);
            XYZ d = a.Direction;
            double a0 = 0;
            double a1 = a.Length;
            double b0 = (b.GetEndPoint(0) - p).DotProduct(d);
            double b1 = (b.GetEndPoint(1) - p).DotProduct(d);
            if (b0 > b1)
            {
                double tmp = b0;
                b0 = b1;
                b1 = tmp;
            }
            double lo = Math.Max(a0, b0);
            double hi = Math.Min(a1, b1);
            if (hi < lo - 1.0e-7)
            {
                return SetComparisonResult.Disjoint;
            }
            if (Math.Abs(hi - lo) <= 1.0e-7)
            {
                results.Append(new IntersectionResult(p + d * lo) { Parameter = lo });
                return SetComparisonResult.Overlap;
            }
            bool sameA = Math.Abs(lo - a0) < 1.0e-7 && Math.Abs(hi - a1) < 1.0e-7;
            bool sameB = Math.Abs(lo - b0) < 1.0e-7 && Math.Abs(hi - b1) < 1.0e-7;
            results.Append(new IntersectionResult(p + d * lo) { Parameter = lo });
            results.Append(new IntersectionResult(p + d * hi) { Parameter = hi });
            if (sameA && sameB)
            {
                return SetComparisonResult.Equal;
            }
            if (sameA)
            {
                return SetComparisonResult.Subset;
            }
            if (sameB)
            {
                return SetComparisonResult.Superset;
            }
            return SetComparisonResult.Overlap;
        }

        internal static SetComparisonResult LineArc(Line line, Arc arc, IntersectionResultArray results, bool arcFirst)
        {
            XYZ n = arc.Normal;
            XYZ p = line.Origin;
            XYZ d = line.Direction;
            var candidates = new List<double>();
            double denom = d.DotProduct(n);
            if (Math.Abs(denom) > Eps)
            {
                double t = (arc.Center - p).DotProduct(n) / denom;
                XYZ hit = p + d * t;
                if (Math.Abs(hit.DistanceTo(arc.Center) - arc.Radius) < 1.0e-7)
                {
                    candidates.Add(t);
                }
            }
            else
            {
                if (Math.Abs((p - arc.Center).DotProduct(n)) > 1.0e-7)
                {
                    return SetComparisonResult.Disjoint;
                }
                XYZ f = p - arc.Center;
                double bq = 2 * f.DotProduct(d);
                double cq = f.DotProduct(f) - arc.Radius * arc.Radius;
                double disc = bq * bq - 4 * cq;
                if (disc < -1.0e-9)
                {
                    return SetComparisonResult.Disjoint;
                }
                disc = Math.Max(0, disc);
                double root = Math.Sqrt(disc);
                candidates.Add((-bq - root) / 2);
                if (root > 1.0e-9)
                {
                    candidates.Add((-bq + root) / 2);
                }
            }
            foreach (double t in candidates)
            {
                if (line.IsBound && (t < -1.0e-7 || t > line.Length + 1.0e-7))
                {
                    continue;
                }
                XYZ point = p + d * t;
                IntersectionResult onArc = arc.Project(point);
                if (onArc.Distance > 1.0e-7)
                {
                    continue;
                }
                double lineParam = t + line.GetEndParameter(0);
                results.Append(new IntersectionResult(point)
                {
                    Parameter = arcFirst ? onArc.Parameter : lineParam,
                    EdgeParameter = arcFirst ? lineParam : onArc.Parameter,
                });
            }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }
    }

    /// <summary>Several connected curves in a chain or loop.</summary>
    public class PolyLine : GeometryObject
    {
        private readonly List<XYZ> points;

        private PolyLine(IEnumerable<XYZ> points)
        {
            this.points = points.ToList();
        }

        public static PolyLine Create(IList<XYZ> coordinates) => new PolyLine(coordinates);

        public int NumberOfCoordinates => points.Count;
        public IList<XYZ> GetCoordinates() => points.ToList();
        public XYZ GetCoordinate(int index) => points[index];

        public Outline GetOutline()
        {
            var outline = new Outline(points[0], points[0]);
            foreach (XYZ p in points)
            {
                outline.AddPoint(p);
            }
            return outline;
        }
    }

    /// <summary>A point as a geometry object.</summary>
    public class Point : GeometryObject
    {
        private Point(XYZ coord)
        {
            Coord = coord;
        }

        public static Point Create(XYZ coord) => new Point(coord);
        public static Point Create(XYZ coord, ElementId graphicsStyleId) => new Point(coord) { GraphicsStyleId = graphicsStyleId };

        public XYZ Coord { get; }
        public Reference Reference { get; set; }
    }

    /// <summary>The result of a projection or intersection.</summary>
    public class IntersectionResult : APIObject
    {
        public IntersectionResult() { }

        public IntersectionResult(XYZ point)
        {
            XYZPoint = point;
        }

        public XYZ XYZPoint { get; set; }
        public UV UVPoint { get; set; }
        public double Parameter { get; set; }
        public double Distance { get; set; }
        public double EdgeParameter { get; set; }
        public Edge EdgeObject { get; set; }
    }

    /// <summary>A list of intersection results.</summary>
    public class IntersectionResultArray : APIObject, IEnumerable<IntersectionResult>
    {
        private readonly List<IntersectionResult> items = new List<IntersectionResult>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public IntersectionResult this[int index] => items[index];
        public void Append(IntersectionResult item) => items.Add(item);
        public void Clear() => items.Clear();
        public IEnumerator<IntersectionResult> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>One point of an intersection between two curves, built by the caller's compat helper.</summary>
    public class CurveOverlapPoint
    {
        public CurveOverlapPoint(XYZ point)
        {
            Point = point;
        }

        public CurveOverlapPoint(XYZ point, double firstParameter, double secondParameter)
        {
            Point = point;
            FirstParameter = firstParameter;
            SecondParameter = secondParameter;
        }

        public CurveOverlapPoint(XYZ point, double firstParameter, double secondParameter, CurveOverlapPointType type)
            : this(point, firstParameter, secondParameter)
        {
            Type = type;
        }

        public XYZ Point { get; }
        public double FirstParameter { get; }
        public double SecondParameter { get; }
        public CurveOverlapPointType Type { get; }
    }

    public enum CurveOverlapPointType
    {
        Intersection = 0,
        OverlapStart = 1,
        OverlapEnd = 2,
    }

    public enum CurveIntersectResultOption
    {
        Simple = 0,
        Detailed = 1,
    }

    public enum SetComparisonResult
    {
        LeftEmpty = 2,
        RightEmpty = 4,
        BothEmpty = 8,
        Disjoint = 16,
        Overlap = 32,
        Subset = 64,
        Superset = 128,
        Equal = 256,
    }

    /// <summary>A chain of curves that may close into a loop.</summary>
    public class CurveLoop : APIObject, IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();

        public CurveLoop() { }

        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (Curve c in curves)
            {
                loop.Append(c);
            }
            return loop;
        }

        public static CurveLoop CreateViaCopy(CurveLoop original) => Create(original.curves.Select(c => c.Clone()).ToList());

        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform) =>
            Create(loop.curves.Select(c => c.CreateTransformed(transform)).ToList());

        public int NumberOfCurves() => curves.Count;

        public void Append(Curve curve)
        {
            if (curves.Count > 0)
            {
                XYZ end = curves[curves.Count - 1].GetEndPoint(1);
                if (!end.IsAlmostEqualTo(curve.GetEndPoint(0), 1.0e-6))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The curve is not contiguous with the loop.");
                }
            }
            curves.Add(curve);
        }

        public bool IsOpen()
        {
            if (curves.Count == 0)
            {
                return true;
            }
            return !curves[curves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(curves[0].GetEndPoint(0), 1.0e-6);
        }

        public bool HasPlane()
        {
            try
            {
                return GetPlane() != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Plane GetPlane()
        {
            var points = curves.SelectMany(c => c.Tessellate()).ToList();
            if (points.Count < 3)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The loop does not define a plane.");
            }
            // Newell's method gives the normal of a polygon.
            XYZ normal = XYZ.Zero;
            for (int i = 0; i < points.Count; i++)
            {
                XYZ a = points[i];
                XYZ b = points[(i + 1) % points.Count];
                normal = normal + new XYZ((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (normal.IsZeroLength())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The loop does not define a plane.");
            }
            var plane = Plane.CreateByNormalAndOrigin(normal.Normalize(), points[0]);
            foreach (XYZ p in points)
            {
                if (Math.Abs((p - plane.Origin).DotProduct(plane.Normal)) > 1.0e-6)
                {
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("The loop is not planar.");
                }
            }
            return plane;
        }

        public double GetExactLength() => curves.Sum(c => c.Length);

        public bool IsCounterclockwise(XYZ normal)
        {
            var points = curves.SelectMany(c => c.Tessellate()).ToList();
            XYZ area = XYZ.Zero;
            for (int i = 0; i < points.Count; i++)
            {
                area = area + points[i].CrossProduct(points[(i + 1) % points.Count]);
            }
            return area.DotProduct(normal) > 0;
        }

        public void Transform(Transform transform)
        {
            for (int i = 0; i < curves.Count; i++)
            {
                curves[i] = curves[i].CreateTransformed(transform);
            }
        }

        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
    }

    /// <summary>A non-generic list of curves.</summary>
    public class CurveArray : APIObject, IEnumerable<Curve>
    {
        private readonly List<Curve> items = new List<Curve>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Curve this[int index] => items[index];
        public void Append(Curve curve) => items.Add(curve);
        public void Clear() => items.Clear();
        public IEnumerator<Curve> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A list of curve arrays.</summary>
    public class CurveArrArray : APIObject, IEnumerable<CurveArray>
    {
        private readonly List<CurveArray> items = new List<CurveArray>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Append(CurveArray item) => items.Add(item);
        public IEnumerator<CurveArray> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
