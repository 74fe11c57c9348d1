/*
 * How a view is produced, from NewView = 0 to DuplicateViewWithDetailingAsTemplate = 4. The
 * members have labels but no converter attribute.
 */
using EvraVio.CYROREX.Model.Enums;
using System.ComponentModel;

namespace EvraVio.CYROREX.Model.Enums
{
    public enum ViewCreationMode
    {
        [Description("New View")]
        NewView = 0,
        [Description("Dependent")]
        Dependent,
        [Description("Callout")]
        Callout,
        [Description("Duplicate View")]
        DuplicateView,
        [Description("Duplicate with Detailing")]
        DuplicateViewWithDetailingAsTemplate,
    }
}
