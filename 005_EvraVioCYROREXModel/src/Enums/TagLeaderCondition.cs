/*
 * Leader end states with Description labels but no converter attribute. AttachedEnd is 0.
 */
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    public enum TagLeaderCondition
    {
        [Description("Attached End")]
        AttachedEnd,
        [Description("Free End")]
        FreeEnd,
    }
}
