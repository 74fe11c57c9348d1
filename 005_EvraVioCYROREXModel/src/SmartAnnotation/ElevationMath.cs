using System;
using System.Globalization;

namespace EvraVio.CYROREX.Model.SmartAnnotation
{
    /// <summary>
    /// Elevations of a pipe or duct section from its centreline, and their display text. All
    /// values share one unit (the caller uses metres); the section height is the outside
    /// diameter of a round section or the outside height of another shape.
    /// </summary>
    public static class ElevationMath
    {
        /// <summary>Used when the format is empty or invalid, e.g. "CL= +2.500 m".</summary>
        private const string DefaultFormat = "{0}= {1:+0.000;-0.000} m";

        /// <summary>
        /// Fills a composite format: {0} takes the prefix and {1} the value, with invariant
        /// culture. An empty or broken format falls back to DefaultFormat.
        /// </summary>
        public static string Format(string prefix, double value, string format)
        {
            if (!string.IsNullOrEmpty(format))
            {
                try
                {
                    return string.Format(CultureInfo.InvariantCulture, format, prefix ?? "", value);
                }
                catch (FormatException)
                {
                    // Falls through to the default layout.
                }
            }
            return string.Format(CultureInfo.InvariantCulture, DefaultFormat, prefix ?? "", value);
        }

        /// <summary>The centreline elevation itself.</summary>
        public static double Centerline(double centerline)
        {
            return centerline;
        }

        /// <summary>Invert (inside bottom): half the section height down, then the wall back up.</summary>
        public static double Invert(double centerline, double sectionHeight, double wallThickness)
        {
            return centerline - sectionHeight / 2.0 + wallThickness;
        }

        /// <summary>Top of the outside face, plus insulation when given.</summary>
        public static double TopOutside(double centerline, double sectionHeight, double insulation)
        {
            return centerline + sectionHeight / 2.0 + insulation;
        }

        /// <summary>Bottom of the outside face, minus insulation when given.</summary>
        public static double BottomOutside(double centerline, double sectionHeight, double insulation)
        {
            return centerline - sectionHeight / 2.0 - insulation;
        }
    }
}
