using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Revit.Convert.Units
{
    /// <summary>
    /// Maps the project's display unit system to the unit system CYROREX shows values in.
    /// </summary>
    public static class RevitDisplayUnitConverter
    {
        public static RevitDisplayUnit ConvertRevitUnitsToCYROREXRevitUnits(DisplayUnit displayUnit)
        {
            return displayUnit == DisplayUnit.METRIC ? RevitDisplayUnit.Metric : RevitDisplayUnit.Imperial;
        }
    }
}
