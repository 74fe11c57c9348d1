/*
 * Extends a viewport's box outline with its label outline, giving one outline for the whole
 * viewport on the sheet.
 */
using Autodesk.Revit.DB;
using System;

namespace EvraVio.CYROREX.Revit.Commands.Helpers
{
    public static class ViewportUtil
    {
        /// <summary>
        /// If the label outline cannot be read, it is ignored and the box outline alone is
        /// returned. If the box outline fails, the error is rethrown wrapped, with the original
        /// exception kept as the inner exception.
        /// </summary>
        public static Outline GetBoxAndLabelOutline(this Viewport viewport)
        {
            Outline labelOutline;
            try
            {
                labelOutline = viewport.GetBoxOutline();
                try
                {
                    Outline viewportOutline = viewport.GetLabelOutline();
                    labelOutline.AddPoint(viewportOutline.MinimumPoint);
                    labelOutline.AddPoint(viewportOutline.MaximumPoint);
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not computer combined label and box viewport outline", ex);
            }
            return labelOutline;
        }
    }
}
