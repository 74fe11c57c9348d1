using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.DirectContext
{
    /// <summary>
    /// A line drawn through the direct context, with its colour.
    /// </summary>
    public class RenderableLine
    {
        public Line Line { get; set; }

        public ColorWithTransparency Color { get; set; }

        public RenderableLine(Line line, ColorWithTransparency color)
        {
            Line = line;
            Color = color;
        }
    }
}
