/*
 * Adds a UV test that reports whether a direction points straight up or down.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Helpers.Math;
using System;

namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
    public static class UvExtension
    {
        public static bool IsVertical(this UV uv)
        {
            // Normalizing removes the length, so only the direction is compared, within the helper
            // tolerances.
            var normalized = uv.Normalize();
            return EvraVio.CYROREX.Core.Helpers.Math.Math.IsAlmostZero(normalized.U) && EvraVio.CYROREX.Core.Helpers.Math.Math.IsAlmostEqual(System.Math.Abs(normalized.V), 1);
        }
    }
}
