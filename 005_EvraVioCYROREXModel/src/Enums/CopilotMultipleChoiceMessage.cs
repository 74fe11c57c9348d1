/*
 * Reply choices with display labels, numbered by position from YesOpenTask = 0 to Unset = 8. Unset
 * is last, so a field left unassigned reads as YesOpenTask, not Unset.
 */
using EvraVio.CYROREX.Model.Converters;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CopilotMultipleChoiceMessage
    {
        [Description("Yes, Open Task")]
        YesOpenTask,
        [Description("Yes, Open Bundle")]
        YesOpenBundle,
        [Description("No")]
        No,
        [Description("Yes")]
        Yes,
        [Description("Cancel")]
        Cancel,
        [Description("Yes, Save Task/Bundle")]
        YesSaveTask,
        /// <summary>
        /// DontAskMeAgainOpenTask (6) and DontAskMeAgainSaveTask (7) share the same label, so code
        /// has to tell them apart by value, not by text.
        /// </summary>
        [Description("No, Don't Ask Me Again")]
        DontAskMeAgainOpenTask,
        [Description("No, Don't Ask Me Again")]
        DontAskMeAgainSaveTask,
        [Description("Unset")]
        Unset,
    }
}
