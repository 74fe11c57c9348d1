/*
 * Measures the usable drawing area of a title block type by taking its bounds and subtracting the
 * border widths that SheetUtil reports.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Revit.Commands.Helpers;

namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
    public class TitleBlockDrawingArea
    {
        public int TitleBlockTypeId { get; }
        public double Width { get; }
        public double Height { get; }
        public double BorderLeft { get; }
        public double BorderBottom { get; }
        public bool DrawingAreaCalculatedSuccesfully { get; }

        public TitleBlockDrawingArea(FamilySymbol titleBlockType)
        {
            this.TitleBlockTypeId = FamilyElementUtil.GetElementIdInteger(titleBlockType.Id);
            // The success flag is recorded, but the sizes below are computed whatever it returns.
            this.DrawingAreaCalculatedSuccesfully = SheetUtil.GetTitleBlockBorderWidths(titleBlockType, out var _right, out var _top, out var _left, out var _bottom, out var _oclBounds);

            // For example, bounds U from 0 to 42 with a right border of 1 and a left border of 2
            // give a width of 39.
            this.Width = _oclBounds.Max.U - (_oclBounds.Min.U) - (_right + _left);
            this.Height = _oclBounds.Max.V - (_oclBounds.Min.V) - (_top + _bottom);

            this.BorderLeft = _left;
            this.BorderBottom = _bottom;
        }
    }
}
