/*
 * Three re-run strategies, TagUntaggedOnly = 0 (the default), RelayoutPluginTags = 1 and FullReset
 * = 2. By its label, FullReset deletes plugin tags before annotating again.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums.SmartAnnotation
{
    /// <summary>
    /// Re-run strategy for Smart Annotate.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SmartAnnotationRerunMode
    {
        [Description("Tag untagged elements only")]
        TagUntaggedOnly,

        [Description("Re-layout plugin tags")]
        RelayoutPluginTags,

        [Description("Full reset (delete plugin tags, re-annotate)")]
        FullReset
    }
}
