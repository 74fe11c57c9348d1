using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Core.Elements
{
    /// <summary>
	/// Family Element Utility class that grants access to Revit Family Element functionalities.
	/// </summary>
    public static class FamilyElementUtil
    {
        /// <summary>
        /// Narrows the 64-bit id value to int; ids beyond int range wrap around, so equality checks
        /// against (int)BuiltInCategory values rely on category ids fitting in int.
        /// </summary>
        public static int GetElementIdInteger(this ElementId elementId)
        {
            return (int)elementId.Value;
        }

        public static int GetElementIdInteger(this ScheduleFieldId elementId)
        {
            return elementId.IntegerValue;
        }
    }
}
