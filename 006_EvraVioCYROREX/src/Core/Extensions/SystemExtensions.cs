/*
 * Converts an int to a Revit ElementId by widening it to long.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Extensions
{
    public static class SystemExtensions
    {
        public static ElementId ToElementId(this int id)
        {
            return new ElementId((long)id);
        }
    }
}
