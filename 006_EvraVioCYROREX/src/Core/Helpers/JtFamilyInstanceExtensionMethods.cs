/*
 * Extension that reads a column's location mark from the built-in COLUMN_LOCATION_MARK parameter
 * of a family instance.
 */
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class JtFamilyInstanceExtensionMethods
    {
        //http://thebuildingcoder.typepad.com/blog/2014/09/columns-schedules-and-hacking-the-punchlist.html#9
        /// <summary>
        /// Retrieve column location mark via private built-in parameter.
        /// </summary>
        public static string GetColumnLocationMark(
          this FamilyInstance f)
        {
            Parameter p = f.get_Parameter(
              BuiltInParameter.COLUMN_LOCATION_MARK);

            // An instance without this parameter yields an empty string rather than null.
            return (null == p)
              ? string.Empty
              : p.AsString();
        }
    }
}
