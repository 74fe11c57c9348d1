/*
 * Converts between Revit model coordinates and sheet paper millimetres for a single view. It uses
 * the view's origin, right and up directions and its scale, all read once at construction. Points
 * are projected onto the view plane and lengths are scaled in both directions. A 3D box becomes
 * the paper rectangle that encloses its eight corners.
 */
using Autodesk.Revit.DB;
using Rect2D = EvraVio.CYROREX.Model.SmartAnnotation.Rect2D;
using Point2D = EvraVio.CYROREX.Model.SmartAnnotation.Point2D;
using System;

namespace EvraVio.CYROREX.Revit.Commands.SmartAnnotation
{
    internal sealed class SheetSpaceMapper
    {
        private const double FeetToMm = 304.8;
        private readonly global::Autodesk.Revit.DB.XYZ origin;
        private readonly global::Autodesk.Revit.DB.XYZ right;
        private readonly global::Autodesk.Revit.DB.XYZ up;
        /// <summary>
        /// Clamped to at least 1 so the paper conversions never divide by zero or by a negative
        /// scale.
        /// </summary>
        private readonly double scale;

        public SheetSpaceMapper(Autodesk.Revit.DB.View view)
        {
            origin = view.Origin;
            right = view.RightDirection;
            up = view.UpDirection;
            scale = Math.Max(1, view.Scale);
        }

        public Point2D ToPaper(global::Autodesk.Revit.DB.XYZ point)
        {
            var delta = point - origin;
            // Example: a point 10 ft along the right direction in a 1:100 view maps to X = 10 *
            // 304.8 / 100 = 30.48 mm.
            return new Point2D(delta.DotProduct(right) * FeetToMm / scale, delta.DotProduct(up) * FeetToMm / scale);
        }

        public global::Autodesk.Revit.DB.XYZ ToModel(Point2D point)
        {
            return origin + right * (point.X * scale / FeetToMm) + up * (point.Y * scale / FeetToMm);
        }

        public double LengthToPaperMm(double feet) => feet * FeetToMm / scale;
        public double LengthToModelFeet(double paperMm) => paperMm * scale / FeetToMm;

        public Rect2D ToPaper(global::Autodesk.Revit.DB.BoundingBoxXYZ box)
        {
            var transform = box.Transform ?? global::Autodesk.Revit.DB.Transform.Identity;
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            // Bits 0, 1 and 2 of i choose Max or Min for X, Y and Z, so i = 5 (binary 101) gives
            // the corner (Max.X, Min.Y, Max.Z).
            for (int i = 0; i < 8; i++)
            {
                var corner = transform.OfPoint(new global::Autodesk.Revit.DB.XYZ((i & 1) == 0 ? box.Min.X : box.Max.X, (i & 2) == 0 ? box.Min.Y : box.Max.Y, (i & 4) == 0 ? box.Min.Z : box.Max.Z));
                var point = ToPaper(corner);
                minX = Math.Min(minX, point.X); minY = Math.Min(minY, point.Y); maxX = Math.Max(maxX, point.X); maxY = Math.Max(maxY, point.Y);
            }
            return new Rect2D(minX, minY, maxX, maxY);
        }
    }
}
