/*
 * Holds an immutable sheet width and height together with the four border widths.
 */
namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
    public class SheetSizeData
    {
        public double Width { get; }
        public double Height { get; }
        public double BorderTop { get; }
        public double BorderLeft { get; }
        public double BorderBottom { get; }
        public double BorderRight { get; }



        /// <summary>
        /// Parameters come in the order right, top, left, bottom, which differs from the order of
        /// the properties.
        /// </summary>
        public SheetSizeData(double width, double height, double borderRight, double borderTop, double borderLeft, double borderBottom)
        {
            Width = width;
            Height = height;
            BorderTop = borderTop;
            BorderLeft = borderLeft;
            BorderBottom = borderBottom;
            BorderRight = borderRight;
        }
    }
}
