/*
 * Two tag orientations, Horizontal = 0 and Vertical = 1. They have labels but no converter
 * attribute.
 */
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    public enum TagOrientation
    {
        [Description("Horizontal Orientation")]
        Horizontal,
        [Description("Vertical Orientation")]
        Vertical,
    }
}
