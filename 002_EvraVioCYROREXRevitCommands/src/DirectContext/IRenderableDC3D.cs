using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.DirectContext
{
    /// <summary>
    /// Implemented by items that can be drawn through the direct context as lines.
    /// </summary>
    public interface IRenderableDC3D
    {
        /// <summary>
        /// Converts the item to renderable lines.
        /// </summary>
        /// <param name="lineDirectContext"></param>
        IList<RenderableLine> GenerateRenderLines(Line lineDirectContext);
    }
}
