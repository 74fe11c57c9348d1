/*
 * Lists event names, implicitly numbered from zero for ErrorCYROREX to 28 for UIClose.
 */
namespace EvraVio.CYROREX.Analytics.Enum
{
    public enum EventName
    {
        ErrorCYROREX,
        RevitWarningError,
        ErrorException,
        /// <summary>
        /// Names mix PascalCase and snake_case; ToString returns each exactly as written.
        /// </summary>
        open_ui,
    	analytics,
    	task_created,
    	bundle_created,
    	open_status_report,
    	open_copilot,
    	copilot_run,
    	create_views_level,
    	create_views_scopebox,
    	create_views_room,
    	create_views_category,
    	create_views_assembly,
    	create_legend_category,
    	create_sheets_level,
    	create_sheets_scopebox,
    	create_sheets_room,
    	create_sheets_category,
    	create_sheets_assembly,
    	Import_sheets_spreadsheet,
    	dimension_views_category,
    	dimension_sheets_category,
    	tag_views_category,
    	tag_sheets_category,
        place_views_sheet,
        smart_annotate_views,
        /// <summary>
        /// Appending here keeps every earlier member's number unchanged; inserting shifts later
        /// ones.
        /// </summary>
        UIClose
    }
}
