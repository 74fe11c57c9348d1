/*
 * Failure codes for sheet packing. Each carries its message text in a Description attribute.
 */
using System.ComponentModel;

namespace EvraVio.CYROREX.Revit.Commands.Sheets
{
    public enum SheetPackError
    {
        [Description("Given element list was invalid.")]
        InvalidElementList,
        [Description("Given settings were invalid.")]
        InvalidSettings,
        [Description("No valid sheets or views provided.")]
        NoValidSheetsOrViews,
        [Description("No valid sheets provided.")]
        NoValidSheets,
        [Description("No valid views provided.")]
        NoValidViews,
        [Description("No sheet packing layout selected.")]
        NoSelectedSheetPackLayout,
        [Description("Invalid horizontal spacing.")]
        InvalidHorizontalSpacing,
        [Description("Invalid vertical spacing.")]
        InvalidVerticalSpacing,
        [Description("Unsupported Zone Anchor Point.")]
        UnsupportedZoneAnchordPoint,
        [Description("Invalid Zone Index Order.")]
        InvalidZoneIndexOrder,
        /// <summary>
        /// Means views were left unplaced once the final available sheet was filled.
        /// </summary>
        [Description("Last sheet was used, failed to place some views.")]
        LastSheetWasUsed,
        [Description("Grouping sheets with views failed.")]
        GroupMapperFailed,
    }
}
