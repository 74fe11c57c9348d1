using EvraVio.CYROREX.Model.Enums;

using System;

namespace EvraVio.CYROREX.Model.Converters
{
    /// <summary>
    /// Converts values between the project's display units on the model side; imperial values pass through unchanged.
    /// </summary>
    public static class UnitUtil
    {
        /// <summary>
        /// The default value in imperial units that callers get when they give none (2 ft: the default dimension offset).
        /// </summary>
        public const double DefaultValue = 2d;

        public static double GetCorrectUnitsBasedOnProjectUnits(RevitDisplayUnit displayUnits, double value)
        {
            switch (displayUnits)
            {
                case RevitDisplayUnit.Metric:
                    return Math.Round(value * 3.048, 2);
                default:
                    return value;
            }
        }

        public static double ConvertBackToDisplayUnitsBasedOnProjectUnits(RevitDisplayUnit displayUnits, double value = DefaultValue)
        {
            if (value == 0d)
            {
                return 0d;
            }

            switch (displayUnits)
            {
                case RevitDisplayUnit.Metric:
                    return Math.Round(value / 3.048, 2);
                default:
                    return value;
            }
        }
    }
}
