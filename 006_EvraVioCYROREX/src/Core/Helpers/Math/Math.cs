/*
 * Numeric helpers for angle and inch-to-foot conversion, tolerance comparison, rounding to a step
 * and an inclusive floating-point range. The geometry extensions use IsAlmostZero for their
 * vertical test.
 */
using System.Collections.Generic;

namespace EvraVio.CYROREX.Core.Helpers.Math
{
    public static class Math
    {
        public static double Angle2Rads(double angle)
        {
            return angle * (System.Math.PI / 180);
        }

        public static double Rads2Angle(double rads)
        {
            // 360/(2π) equals 180/π, so π radians gives 180.
            return 360 / (System.Math.PI * 2) * rads;
        }

        public static double InToFt(this double inches)
        {
            return inches / 12;
        }

        public static bool IsAlmostEqual(this double a, double b, double tolerance = 0.000001)
        {
            return System.Math.Abs(a - b) < tolerance;
        }

        public static bool IsAlmostZero(double x, double tolerance = 0.000001)
        {
            return IsAlmostEqual(x, 0, tolerance);
        }

        public static double RoundTo(double value, double interval)
        {
            // Math.Round rounds halves to even by default. RoundTo(7.3, 0.5) gives 7.5, but
            // RoundTo(1.25, 0.5) gives 1.0.
            return System.Math.Round(value / interval) * interval;
        }

        public static IEnumerable<double> Range(double min, double max, double step)
        {
            var i = min;
            // Values almost equal to max are left out of the loop so that max is yielded once,
            // exactly, afterwards. Range(0, 1, 0.3) yields 0, 0.3, 0.6, 0.9 and then 1.
            for (; i <= max && !IsAlmostEqual(i, max); i += step)
                yield return i;

            // for floating point round off errors, see: https://stackoverflow.com/q/18502666/3837223
            if (i != max + step)
                yield return max;
        }
    }
}
