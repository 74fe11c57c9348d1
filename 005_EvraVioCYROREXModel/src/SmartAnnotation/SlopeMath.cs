using System;
using System.Globalization;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// Gravity slope as a pure per-mm ratio, e.g. 0.02 = 2% = 1:50.
    public static class SlopeMath
    {
        /// <summary>
        /// Geometric slope of a run from its endpoint Z values and the
        /// horizontal run length. Returns 0 for a zero-length run.
        /// </summary>
        public static double FromPoints(double z1, double z2, double horizontalRun)
        {
            if (horizontalRun <= 0) return 0.0;
            // The result is unsigned; direction of fall is dropped. Both inputs must be in the
            // same units, for example 20 mm over 1000 mm gives 0.02.
            return Math.Abs(z2 - z1) / horizontalRun;
        }

        /// <summary>
        /// Formats a per-mm slope for display.
        ///   percent : "2%"   (0.005 -> "0.5%")
        ///   ratio   : "1:50" (0.02  -> "1:50")
        /// </summary>
        public static string Format(double slope, bool asRatio)
        {
            if (slope <= 0)
                return asRatio ? "1:∞" : "0%";

            if (!asRatio)
            {
                double pct = slope * 100.0;
                // Below 1% two decimals are kept, so 0.005 shows as "0.5%". At 1% or more one is
                // kept, so 0.0125 shows as "1.3%". The negated test also sends NaN to the first
                // branch.
                return !(pct >= 1) ? string.Format(CultureInfo.InvariantCulture, "{0:0.##}%", pct)
                                   : string.Format(CultureInfo.InvariantCulture, "{0:0.#}%", pct);
            }

            double oneIn = 1.0 / slope;
            // The ratio is rounded to a whole number: 0.03 gives 33.3, which shows as "1:33".
            return string.Format(CultureInfo.InvariantCulture, "1:{0:0}", Math.Round(oneIn));
        }

        /// <summary>True if two slopes differ by more than the tolerance (relative).</summary>
        public static bool IsMismatch(double geometricSlope, double parameterSlope,
                                      double relativeTolerance = 0.05)
        {
            // Two flat or negative slopes never count as a mismatch.
            if (parameterSlope <= 0 && geometricSlope <= 0) return false;
            double reference = Math.Max(Math.Abs(parameterSlope), Math.Abs(geometricSlope));
            if (reference <= 0) return false;
            // Relative to the larger slope: 0.02 against 0.021 is about 4.8%, which is within the
            // default 5%.
            return Math.Abs(geometricSlope - parameterSlope) / reference > relativeTolerance;
        }
    }
}
