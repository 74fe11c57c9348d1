using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    /// <summary>
    /// The file is named for the assistant page, but the type is CYROREXCopilotPage. Explore is 0 and
    /// is the default page.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum CYROREXCopilotPage
    {
        [Description("Explore")]
        Explore = 0,
        [Description("Run Existing Tasks")]
        RunExistingTasks= 1,
    }
}
