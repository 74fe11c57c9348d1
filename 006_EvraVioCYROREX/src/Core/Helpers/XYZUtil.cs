/*
 * Vector helpers for Revit XYZ values: rotation in the XY plane or about any axis, the
 * perpendicular offset from a line to a point, moving a point a set distance, and the unit
 * direction between two points. Angles are in radians.
 */
using Autodesk.Revit.DB;
using System;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class XYZUtil
    {
        public static XYZ RotateUnitVector2D(this XYZ unitVector, double angle)
        {
            // Create corresponding rotation matrix and multiply unit vector to get rotated XYZ (2D)
            var cos = System.Math.Cos(angle);
            var sin = System.Math.Sin(angle);
            var x = unitVector.X;
            var y = unitVector.Y;
            // Rotation about Z keeps Z as it is. For (1,0,0) and π/2 the result is about (0,1,0).
            return new XYZ(x * cos - y * sin, x * sin + y * cos, unitVector.Z);
        }

        public static XYZ RotateUnitVector3D(this XYZ unitVector, XYZ axis, double angle)
        {
            axis = axis.Normalize();
            var dot = axis.DotProduct(unitVector);
            // The exact comparison catches only a dot product of exactly ±1. Nearly aligned
            // vectors go through the formula, which returns them almost unchanged.
            if (System.Math.Abs(dot) == 1) // do no rotate if unitVector is the same direction/reverse as the axis 
            {
                return unitVector;
            }

            var cos = System.Math.Cos(angle);
            var sin = System.Math.Sin(angle);
            var cross = axis.CrossProduct(unitVector);
            // This is Rodrigues' rotation formula. Rotating (1,0,0) about Z by π/2 gives dot 0 and
            // cross (0,1,0), so the result is (0,1,0).
            return (unitVector * cos) + (cross * sin) + (axis * dot * (1 - cos));
        }

        public static XYZ GetDirectionBetweenPointAndLine(XYZ point, Line line)
        {
            var dir = line.Direction;
            var pointLineFirstPoint = point - line.Origin;
            var dotProduct = pointLineFirstPoint.DotProduct(dir);
            var pointOnFirstDir = dir.Multiply(dotProduct);
            // The part of point−origin along the line is removed, leaving an unnormalized vector
            // from the line toward the point. For origin (0,0,0), direction X and point (3,4,0),
            // the result is (0,4,0).
            return pointLineFirstPoint - pointOnFirstDir;
        }

        public static XYZ MovePointByVectorAndDistance(this XYZ point, XYZ moveVector, double distance)
        {
            if (point is null || moveVector is null)
                return null;
            // A zero distance returns the same instance. A negative distance moves against
            // moveVector.
            if (distance == 0)
                return point;

            // moveVector is normalized, so only its direction counts. Moving (1,1,0) by (2,0,0) a
            // distance of 3 gives (4,1,0).
            return Transform.CreateTranslation(moveVector.Normalize() * distance).OfPoint(point);
        }


        public static XYZ FindDirection(this XYZ first, XYZ second)
        {
            return (second - first).Normalize();
        }
    }

}
