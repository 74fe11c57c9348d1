// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>Base of the stand-in's API objects; disposing does nothing.</summary>
    public class APIObject : IDisposable
    {
        /// <summary>
        /// IsReadOnly is fixed at false in this stub, whereas on a Revit API object it reports
        /// whether that object may be modified.
        /// </summary>
        public virtual bool IsReadOnly => false;
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>A point or vector in 3D, immutable, computing for real.</summary>
    public class XYZ
    {
        internal const double Tolerance = 1.0e-9;

        public XYZ() : this(0, 0, 0) { }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                    default: throw new ArgumentOutOfRangeException(nameof(index));
                }
            }
        }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        /// <summary>
        /// A null argument fails here with a NullReferenceException, whereas Revit's XYZ methods
        /// check their arguments and throw Autodesk.Revit.Exceptions.ArgumentNullException; the
        /// same holds for the other arithmetic methods of XYZ and UV in this stub.
        /// </summary>
        public XYZ Add(XYZ source) => new XYZ(X + source.X, Y + source.Y, Z + source.Z);
        public XYZ Subtract(XYZ source) => new XYZ(X - source.X, Y - source.Y, Z - source.Z);
        public XYZ Multiply(double value) => new XYZ(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new XYZ(X / value, Y / value, Z / value);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);

        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;

        public XYZ CrossProduct(XYZ source) => new XYZ(
            Y * source.Z - Z * source.Y,
            Z * source.X - X * source.Z,
            X * source.Y - Y * source.X);

        public double TripleProduct(XYZ middle, XYZ right) => DotProduct(middle.CrossProduct(right));

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public double DistanceTo(XYZ source) => Subtract(source).GetLength();

        public bool IsZeroLength() => GetLength() < Tolerance;

        public bool IsUnitLength() => Math.Abs(GetLength() - 1.0) < Tolerance;

        /// <summary>The unit vector; a zero vector stays zero.</summary>
        public XYZ Normalize()
        {
            double length = GetLength();
            if (length < 1.0e-15)
            {
                return new XYZ(0, 0, 0);
            }
            return new XYZ(X / length, Y / length, Z / length);
        }

        /// <summary>The angle between two vectors, from 0 to pi.</summary>
        public double AngleTo(XYZ source)
        {
            double lengths = GetLength() * source.GetLength();
            if (lengths < 1.0e-15)
            {
                return 0;
            }
            double cos = DotProduct(source) / lengths;
            cos = Math.Max(-1.0, Math.Min(1.0, cos));
            return Math.Acos(cos);
        }

        /// <summary>The angle from this vector to the right one, counter-clockwise about normal, from 0 to 2 pi.</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = Subtract(n.Multiply(DotProduct(n)));
            XYZ b = right.Subtract(n.Multiply(right.DotProduct(n)));
            double angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            if (angle < 0)
            {
                angle += 2 * Math.PI;
            }
            return angle;
        }

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, Tolerance);

        public bool IsAlmostEqualTo(XYZ source, double tolerance)
        {
            // A null source gives false in this stub, unlike Revit, which throws
            // ArgumentNullException for a null argument.
            if (source is null)
            {
                return false;
            }
            return Math.Abs(X - source.X) <= tolerance
                && Math.Abs(Y - source.Y) <= tolerance
                && Math.Abs(Z - source.Z) <= tolerance;
        }

        public static bool IsWithinLengthLimits(XYZ point) =>
            Math.Abs(point.X) < 1.0e6 && Math.Abs(point.Y) < 1.0e6 && Math.Abs(point.Z) < 1.0e6;

        public static XYZ operator +(XYZ left, XYZ right) => left.Add(right);
        public static XYZ operator -(XYZ left, XYZ right) => left.Subtract(right);
        public static XYZ operator -(XYZ source) => source.Negate();
        public static XYZ operator *(XYZ left, double value) => left.Multiply(value);
        public static XYZ operator *(double value, XYZ right) => right.Multiply(value);
        public static XYZ operator /(XYZ left, double value) => left.Divide(value);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000}, {2:0.000000000})", X, Y, Z);
    }

    /// <summary>A 2D point or vector in a surface's parameter space, computing for real.</summary>
    public class UV
    {
        public UV() : this(0, 0) { }

        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }

        public static UV Zero => new UV(0, 0);
        public static UV BasisU => new UV(1, 0);
        public static UV BasisV => new UV(0, 1);

        public UV Add(UV source) => new UV(U + source.U, V + source.V);
        public UV Subtract(UV source) => new UV(U - source.U, V - source.V);
        public UV Multiply(double value) => new UV(U * value, V * value);
        public UV Divide(double value) => new UV(U / value, V / value);
        public UV Negate() => new UV(-U, -V);
        public double DotProduct(UV source) => U * source.U + V * source.V;
        public double CrossProduct(UV source) => U * source.V - V * source.U;
        public double GetLength() => Math.Sqrt(U * U + V * V);
        public double DistanceTo(UV source) => Subtract(source).GetLength();
        public bool IsZeroLength() => GetLength() < XYZ.Tolerance;
        public bool IsUnitLength() => Math.Abs(GetLength() - 1.0) < XYZ.Tolerance;

        public UV Normalize()
        {
            double length = GetLength();
            return length < 1.0e-15 ? new UV(0, 0) : new UV(U / length, V / length);
        }

        public double AngleTo(UV source)
        {
            double angle = Math.Atan2(CrossProduct(source), DotProduct(source));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public bool IsAlmostEqualTo(UV source) => IsAlmostEqualTo(source, XYZ.Tolerance);

        public bool IsAlmostEqualTo(UV source, double tolerance) =>
            source != null && Math.Abs(U - source.U) <= tolerance && Math.Abs(V - source.V) <= tolerance;

        public static UV operator +(UV left, UV right) => left.Add(right);
        public static UV operator -(UV left, UV right) => left.Subtract(right);
        public static UV operator -(UV source) => source.Negate();
        public static UV operator *(UV left, double value) => left.Multiply(value);
        public static UV operator *(double value, UV right) => right.Multiply(value);
        public static UV operator /(UV left, double value) => left.Divide(value);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.000000000}, {1:0.000000000})", U, V);
    }

    /// <summary>An affine transform: origin plus three basis vectors, computing for real.</summary>
    public class Transform : APIObject
    {
        private XYZ origin = XYZ.Zero;
        private XYZ basisX = XYZ.BasisX;
        private XYZ basisY = XYZ.BasisY;
        private XYZ basisZ = XYZ.BasisZ;

        public Transform(Transform source)
        {
            origin = source.Origin;
            basisX = source.BasisX;
            basisY = source.BasisY;
            basisZ = source.BasisZ;
        }

        private Transform() { }

        public static Transform Identity => new Transform();

        public XYZ Origin { get => origin; set => origin = value; }
        public XYZ BasisX { get => basisX; set => basisX = value; }
        public XYZ BasisY { get => basisY; set => basisY = value; }
        public XYZ BasisZ { get => basisZ; set => basisZ = value; }

        public XYZ get_Basis(int index)
        {
            switch (index)
            {
                case 0: return basisX;
                case 1: return basisY;
                case 2: return basisZ;
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        public void set_Basis(int index, XYZ value)
        {
            switch (index)
            {
                case 0: basisX = value; break;
                case 1: basisY = value; break;
                case 2: basisZ = value; break;
                default: throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        public bool IsIdentity =>
            origin.IsAlmostEqualTo(XYZ.Zero) && basisX.IsAlmostEqualTo(XYZ.BasisX)
            && basisY.IsAlmostEqualTo(XYZ.BasisY) && basisZ.IsAlmostEqualTo(XYZ.BasisZ);

        public bool IsTranslation =>
            basisX.IsAlmostEqualTo(XYZ.BasisX) && basisY.IsAlmostEqualTo(XYZ.BasisY) && basisZ.IsAlmostEqualTo(XYZ.BasisZ);

        public double Determinant => basisX.TripleProduct(basisY, basisZ);

        public bool HasReflection => Determinant < 0;

        public double Scale => basisX.GetLength();

        public static Transform CreateTranslation(XYZ vector)
        {
            return new Transform { origin = vector };
        }

        /// <summary>Rotation about an axis through the origin, angle in radians (right-hand rule).</summary>
        public static Transform CreateRotation(XYZ axis, double angle)
        {
            return CreateRotationAtPoint(axis, angle, XYZ.Zero);
        }

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            // A zero-length axis is not rejected here: Normalize turns it into the zero vector, so
            // Rotate yields each basis vector scaled by cos(angle) instead of a rotation. For
            // example, an angle of pi/2 gives all-zero bases. Revit instead throws an
            // ArgumentException for a zero-length axis.
            XYZ k = axis.Normalize();
            var t = new Transform
            {
                basisX = Rotate(XYZ.BasisX, k, angle),
                basisY = Rotate(XYZ.BasisY, k, angle),
                basisZ = Rotate(XYZ.BasisZ, k, angle),
            };
            // A rotation about a point p: x -> R(x - p) + p.
            t.origin = point - t.OfVector(point);
            return t;
        }

        public static Transform CreateReflection(Plane plane)
        {
            XYZ n = plane.Normal.Normalize();
            var t = new Transform
            {
                basisX = XYZ.BasisX - 2 * n.X * n,
                basisY = XYZ.BasisY - 2 * n.Y * n,
                basisZ = XYZ.BasisZ - 2 * n.Z * n,
            };
            t.origin = 2 * n.DotProduct(plane.Origin) * n;
            return t;
        }

        private static XYZ Rotate(XYZ v, XYZ k, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return v * cos + k.CrossProduct(v) * sin + k * (k.DotProduct(v) * (1 - cos));
        }

        public XYZ OfPoint(XYZ point) => origin + OfVector(point);

        public XYZ OfVector(XYZ vector) => basisX * vector.X + basisY * vector.Y + basisZ * vector.Z;

        /// <summary>This transform applied after the right one: (this * right)(p) = this(right(p)).</summary>
        public Transform Multiply(Transform right)
        {
            return new Transform
            {
                origin = OfPoint(right.Origin),
                basisX = OfVector(right.BasisX),
                basisY = OfVector(right.BasisY),
                basisZ = OfVector(right.BasisZ),
            };
        }

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        public Transform ScaleBasis(double scale)
        {
            return new Transform
            {
                origin = origin,
                basisX = basisX * scale,
                basisY = basisY * scale,
                basisZ = basisZ * scale,
            };
        }

        public Transform Inverse
        {
            get
            {
                double det = Determinant;
                if (Math.Abs(det) < 1.0e-15)
                {
                    throw new InvalidOperationException("The transform is not invertible.");
                }
                // Rows of the inverse matrix are the cross products of the columns over the determinant.
                XYZ r0 = basisY.CrossProduct(basisZ) / det;
                XYZ r1 = basisZ.CrossProduct(basisX) / det;
                XYZ r2 = basisX.CrossProduct(basisY) / det;
                var inv = new Transform
                {
                    basisX = new XYZ(r0.X, r1.X, r2.X),
                    basisY = new XYZ(r0.Y, r1.Y, r2.Y),
                    basisZ = new XYZ(r0.Z, r1.Z, r2.Z),
                };
                inv.origin = inv.OfVector(origin).Negate();
                return inv;
            }
        }

        public bool AlmostEqual(Transform right) =>
            origin.IsAlmostEqualTo(right.Origin) && basisX.IsAlmostEqualTo(right.BasisX)
            && basisY.IsAlmostEqualTo(right.BasisY) && basisZ.IsAlmostEqualTo(right.BasisZ);
    }
}
