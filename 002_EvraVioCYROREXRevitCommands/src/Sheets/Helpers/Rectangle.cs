/*
 * Models an axis-aligned rectangle on a sheet plane in UV coordinates and derives its edges,
 * corners, edge midpoints and a flat Revit Outline from a center, width and height. Size and
 * location are set separately, and setting either one recomputes all derived points if a center
 * exists. GetAnchorPoint then turns an AnchorPoint value into one of those nine points.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.Enums;
using System;

namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
    public class Rectangle
    {
        /// <summary>
        /// Kept in step with the location: rebuilt on every SetLocation and set to null by
        /// UnsetLocation.
        /// </summary>
        public Outline Outline;
        public double Width { get; private set; }
        public double HalfWidth => this.Width / 2;
        public double Height { get; private set; }
        public double HalfHeight => this.Height / 2;

        protected UV Center { get; private set; }
        protected UV Corner_TopLeft { get; private set; }
        protected UV Corner_TopRight { get; private set; }
        protected UV Corner_BottomRight { get; private set; }
        protected UV Corner_BottomLeft { get; private set; }
        public double Top { get; private set; }
        public double Bottom { get; private set; }
        public double Left { get; private set; }
        public double Right { get; private set; }
        protected UV Center_Top { get; private set; }
        protected UV Center_Bottom { get; private set; }
        protected UV Center_Right { get; private set; }
        protected UV Center_Left { get; private set; }

        /// <summary>
        /// False for zero or negative sizes, so a degenerate rectangle cannot give anchor points.
        /// </summary>
        public bool HasSize => this.Width > 0 && this.Height > 0;
        public bool HasLocation => this.Center != null;

        public Rectangle(UV center, double width, double height)
        {
            this.SetSize(width, height);
            this.SetLocation(center);
        }

        /// <summary>
        /// Leaves the rectangle without a location, so all edges are zero and all points are null
        /// until SetLocation is called.
        /// </summary>
        public Rectangle(double width, double height)
        {
            this.SetSize(width, height);
        }

        public Rectangle() { }

        public void SetSizeAndLocation(UV center, double width, double height)
        {
            this.SetSize(width, height);
            this.SetLocation(center);
        }

        /// <summary>
        /// Re-runs SetLocation with the current center so that edges and corners follow the new
        /// size; without a center only the size is stored.
        /// </summary>
        protected void SetSize(double width, double height)
        {
            this.Width = width;
            this.Height = height;
            if (this.Center != null) this.SetLocation(Center);
        }

        /// <summary>
        /// The center must not be null, because its U and V are read at once. For center (10, 5),
        /// width 4 and height 2, this gives Top 6, Bottom 4, Right 12 and Left 8.
        /// </summary>
        public void SetLocation(UV center)
        {
            this.Center = center;
            this.Top = this.Center.V + this.HalfHeight;
            this.Bottom = this.Center.V - this.HalfHeight;
            this.Right = this.Center.U + this.HalfWidth;
            this.Left= this.Center.U - this.HalfWidth;

            this.Corner_TopLeft = new UV(this.Left, this.Top);
            this.Corner_TopRight = new UV(this.Right, this.Top);
            this.Corner_BottomRight = new UV(this.Right, this.Bottom);
            this.Corner_BottomLeft = new UV(this.Left, this.Bottom);
            
            this.Center_Top = new UV(this.Center.U, this.Top);
            this.Center_Bottom = new UV(this.Center.U, this.Bottom);
            this.Center_Right = new UV(this.Right, this.Center.V);
            this.Center_Left = new UV(this.Left, this.Center.V);

            // The Outline runs from the bottom-left corner to the top-right corner at Z = 0, for
            // example from (8, 4, 0) to (12, 6, 0).
            this.Outline = new Outline(new XYZ(this.Corner_BottomLeft.U, this.Corner_BottomLeft.V, 0), new XYZ(this.Corner_TopRight.U, this.Corner_TopRight.V, 0));
        }

        /// <summary>
        /// Clears the center, every derived point and the Outline, while Width and Height stay as
        /// they were.
        /// </summary>
        public void UnsetLocation()
        {
            this.Center = null;
            this.Top = 0;
            this.Bottom= 0;
            this.Right= 0;
            this.Left = 0;

            this.Corner_TopLeft = null;
            this.Corner_TopRight = null;
            this.Corner_BottomRight = null;
            this.Corner_BottomLeft = null;

            this.Center_Top = null;
            this.Center_Bottom = null;
            this.Center_Right = null;
            this.Center_Left = null;
            this.Outline = null;
        }

        /// <summary>
        /// Returns one of the stored UV objects itself rather than a new point. An unlisted enum
        /// value falls back to the top-left corner.
        /// </summary>
        public static UV GetAnchorPoint(Rectangle rectangle, AnchorPoint anchorPoint)
        {
            if (!rectangle.HasLocation || !rectangle.HasSize)
                throw new Exception("The given rectangle's anchor point cannot be calculated because the rectangle does not yet have it's size and/or location set");

            return anchorPoint switch
            {
                AnchorPoint.TopLeft => rectangle.Corner_TopLeft,
                AnchorPoint.TopCenter => rectangle.Center_Top,
                AnchorPoint.TopRight => rectangle.Corner_TopRight,
                AnchorPoint.CenterLeft => rectangle.Center_Left,
                AnchorPoint.Center => rectangle.Center,
                AnchorPoint.CenterRight => rectangle.Center_Right,
                AnchorPoint.BottomLeft => rectangle.Corner_BottomLeft,
                AnchorPoint.BottomCenter => rectangle.Center_Bottom,
                AnchorPoint.BottomRight => rectangle.Corner_BottomRight,
                _ => rectangle.Corner_TopLeft
            };
        }
    }
}
