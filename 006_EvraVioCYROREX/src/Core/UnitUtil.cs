/*
 * Converts values between the project's display unit setting and the stored value. Under METRIC, a
 * value is multiplied by 3.048 in one direction and divided by it in the other, rounding to two
 * decimals. IMPERIAL and any other setting pass the value through unchanged.
 */
using Autodesk.Revit.DB;
using System;

namespace EvraVio.CYROREX.Core
{
    public static class UnitUtil
    {
        public static double GetCorrectUnitsBasedOnProjectUnits(DisplayUnit displayUnits, double value)
        {
            switch (displayUnits)
            {
                case DisplayUnit.METRIC:
                    // Example: 2.0 * 3.048 = 6.096, rounded to 6.1. Because of the rounding,
                    // converting back may not give the exact input.
                    return Math.Round(value * 3.048, 2);
                case DisplayUnit.IMPERIAL:
                    return value;
                default:
                    return value;
            }
        }

        public static double ConvertBackToDisplayUnitsBasedOnProjectUnits(DisplayUnit displayUnits, double value)
        {
            // A zero input returns before the switch, so no unit setting can change it.
            if (value == 0d)
            {
                return 0d;
            }
            
            switch (displayUnits)
            {
                case DisplayUnit.METRIC:
                    // Example: 6.1 / 3.048 = 2.00131..., rounded to 2.0.
                    return Math.Round(value / 3.048, 2);
                case DisplayUnit.IMPERIAL:
                    return value;
                default:
                    return value;
            }
        }
    }
}
