/*
 * Non-fatal conditions met while sheet packing. Each carries its message text in a Description
 * attribute.
 */
using System.ComponentModel;

namespace EvraVio.CYROREX.Revit.Commands.Sheets
{
    public enum SheetPackWarning
    {
        [Description("One of the given CYROREXElementUnits was empty, and will be skipped.")]
        EmptyElementUnit,
        [Description("A Unique ID did not correspond to a Revit element in the current Revit Document.")]
        InvalidUniqueId,
        [Description("A given element was expected to be a View, but was not.")]
        ExpectedView,
        [Description("A given sheet was invalid.")]
        InvalidSheet,
        [Description("A given view was invalid.")]
        InvalidView,
        [Description("A given grouping element was invalid.")]
        InvalidGroupingElement,
        [Description("Drawing Area Not Detected.")]
        DrawingAreaDetectionFailed
    }
}
