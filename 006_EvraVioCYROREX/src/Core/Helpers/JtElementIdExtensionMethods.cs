/*
 * Extension that reports whether an ElementId equals ElementId.InvalidElementId.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    //http://thebuildingcoder.typepad.com/blog/2015/11/an-alternative-visibility-algorithm.html
    public static class JtElementIdExtensionMethods
    {
        /// <summary>
        /// Checks if ElementId is invalid
        /// </summary>
        public static bool IsInvalid(
            this ElementId id)
        {
            return ElementId.InvalidElementId == id;
        }
    }
}
