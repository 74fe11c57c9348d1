/*
 * Where a task's input elements come from, numbered 0–4 by position. ExistingElements is 0 and the
 * default.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum ElementSelectionOption
    {
        /// <summary>
        /// ExistingElements is labelled "Select New Elements", so its shown text and its name
        /// differ.
        /// </summary>
        [Description("Select New Elements")]
        ExistingElements = 0,
        [Description("Output from Previous Task")]
        ElementsPreviousTask,
        [Description("Active View")]
        ActiveView,
        [Description("Don't Select")]
        DontSelect,
        [Description("Pick in Revit")]
        SelectByPicker,
    }
}
