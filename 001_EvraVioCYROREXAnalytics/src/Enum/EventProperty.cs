/*
 * Lists event property names, implicitly numbered from zero for details to 40 for DraftingView.
 */
namespace EvraVio.CYROREX.Analytics.Enum
{
    public enum EventProperty
    {
        /// <summary>
        /// Lower-case and PascalCase names coexist; ToString yields each name verbatim, so spelling
        /// changes alter that text.
        /// </summary>
        details,
        task_inbundle,
        task_filter_used,
        task_selection_manual,
        task_link_used,
        copilot_mode,
        copilot_request,
        taskrun,
        copilot_error,
        copilot_timer,
        view_type_floorplan,
        view_type_rcp,
        view_type_areaplan,
        view_type_elevation,
        view_type_section,
        view_type_3dview,
        view_type_schedule,
        view_type_structuralplan,
        category_usage,
        collision_usage,
        dimension_references,
        dimension_mode,
        dimension_wall_option,
        layout_added,
        layout_edited,
        CreatedByUser,
        FileUsed,
        TaskProperties,
        SelectedPage,
        UIStatus,
        UserCommand,
        Name,
        Value,
        IsBundle,
        SelectionMode,
        SelectedCategories,
        Message,
        ErrorMessage,
        stack_trace,
        FailureCode,
        /// <summary>
        /// Add new members after this one; inserting earlier shifts the implicit number of every
        /// following member.
        /// </summary>
        DraftingView
    }
}
