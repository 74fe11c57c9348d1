/*
 * Three tag grouping modes. SingleIndividual (0, the default) gives individual tags, and the two
 * proximity modes differ in using a multi-leader or one tag per group.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum TagGroupingStrategy
    {
        [Description("Individual Tags")]
        SingleIndividual,
        [Description("Multi-Leader Grouping")]
        GroupByProximityMultiLeader,
        [Description("Single Tag per Group")]
        GroupByProximitySingleTag,
    }
}
