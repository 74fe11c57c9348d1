using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.UI.ViewModel.Filters
{
    /// <summary>
    /// The way that the filters should be combined together.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MultiFilterCondition
    {
        /// <summary>
        /// All given filters must be combined together with an AND operator.
        /// </summary>
        [Description("AND (All filters must be true)")]
        TrueForAll,

        /// <summary>
        /// All given filters must be combined together with an OR operator.
        /// </summary>
        [Description("OR (Any filter may be true)")]
        TrueForAny,
    }
}
