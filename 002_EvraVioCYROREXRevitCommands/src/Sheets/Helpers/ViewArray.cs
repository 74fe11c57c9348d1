/*
 * Groups placed views into a row or column and measures them through their common bounding box. It
 * reports that box's length along and across the arrangement direction and the position of the
 * configured anchor point on it.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.Enums;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
    public class ViewArray
    {
        public List<ViewTracker> PlacedViews { get; } = new List<ViewTracker>();
        public double ArrayDirectionLength { get => CalcLength(this.PlacedViews, this.Orientation, true); }
        public double PerpendicularDirectionLength { get => CalcLength(this.PlacedViews, this.Orientation, false); }
        private AnchorPoint AnchorPoint { get; }
        public UV AnchorPointPosition { get => CalcAnchorPointPosition(); }

        /// <summary>
        /// Builds a Rectangle centered on the bounding box. With no views, or with views that span
        /// zero width or height, the rectangle has no size, so GetAnchorPoint throws.
        /// </summary>
        UV CalcAnchorPointPosition()
        {
            var _boundingBox = CalcBoundingBox(this.PlacedViews);
            return Rectangle.GetAnchorPoint(new Rectangle(new UV((_boundingBox.Min.U + _boundingBox.Max.U) / 2, (_boundingBox.Min.V + _boundingBox.Max.V) / 2), (_boundingBox.Max.U - _boundingBox.Min.U), (_boundingBox.Max.V - _boundingBox.Min.V)), AnchorPoint);
        }

        ZoneArrangeOrientation Orientation { get; }

        public ViewArray(ZoneArrangeOrientation orientation, AnchorPoint anchorPoint)
        {
            this.Orientation = orientation;
            this.AnchorPoint = anchorPoint;
        }

        /// <summary>
        /// For Columns the primary length is the height (V). Any other orientation uses the width
        /// (U) instead. Views spanning U from 2 to 8 and V from 1 to 4 in Columns give a primary
        /// length of 3 and a perpendicular length of 6.
        /// </summary>
        private static double CalcLength(List<ViewTracker> views, ZoneArrangeOrientation orientation, bool InPrimaryDirection)
        {
            var _bb = CalcBoundingBox(views);

            return orientation switch
            {
                ZoneArrangeOrientation.Columns => InPrimaryDirection ? _bb.Max.V - _bb.Min.V : _bb.Max.U - _bb.Min.U,
                _ => InPrimaryDirection ? _bb.Max.U - _bb.Min.U : _bb.Max.V - _bb.Min.V,
            };
        }

        private static BoundingBoxUV CalcBoundingBox(List<ViewTracker> views)
        {
            // An empty list gives an all-zero box, so both lengths read 0.
            if (!views.Any()) return new BoundingBoxUV(0, 0, 0, 0);

            var _minU = views.Select(v => v.Left).Min();
            var _maxU = views.Select(v => v.Right).Max();
            var _minV = views.Select(v => v.Bottom).Min();
            var _maxV = views.Select(v => v.Top).Max();

            var _bb = new BoundingBoxUV(_minU, _minV, _maxU, _maxV);
            return _bb;
        }

    }
}
