namespace EvraVio.CYROREX.UI.ViewModel.Tour
{
	/// <summary>
	/// ViewModel representing a single step in the guided tour.
	/// </summary>
	public class TourStepViewModel
    {
        /// <summary>
        /// Step number in the tour sequence (1-based)
        /// </summary>
        public int StepNumber { get; set; }
        
        /// <summary>
        /// Title of the tour step
        /// </summary>
        public string Title { get; set; }
        
        /// <summary>
        /// Detailed description/instructions for this step
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Optional target element name to highlight (e.g., "TaskBundlesListView", "RunButton")
        /// </summary>
        public string TargetElementId { get; set; }
        
        /// <summary>
        /// Position where the tour content should be displayed on screen
        /// </summary>
        public TourStepPosition Position { get; set; }
        
        /// <summary>
        /// Optional path to an illustrative image for this step
        /// </summary>
        public string ImageUrl { get; set; }
          /// <summary>
        /// Optional action to perform when this step is shown
        /// </summary>
        public TourAction ActionOnEnter { get; set; }
        
        /// <summary>
        /// Optional action to perform when leaving this step
        /// </summary>
    public TourAction ActionOnExit { get; set; }
    
    /// <summary>
    /// If true, shows an animated directional arrow pointing to the target element
    /// </summary>
    public bool ShowArrow { get; set; }
    
    /// <summary>
    /// If true, adds a subtle glow/highlight effect around the target element
    /// </summary>
    public bool HighlightTarget { get; set; }
    
    /// <summary>
    /// CSS selector or Name attribute of the UI element to highlight (alternative to TargetElementId)
    /// </summary>
    public string TargetSelector { get; set; }        public TourStepViewModel()
        {
            // Object initializers run after this constructor. A step that sets no Position is
            // therefore centered, and every step here without a target relies on that.
            Position = TourStepPosition.Center;
            // Steps that set no action get None here explicitly, whatever value the enum gives it.
            ActionOnEnter = TourAction.None;
            ActionOnExit = TourAction.None;
            // These match the bool default. TargetElementId, TargetSelector, ImageUrl, Title and
            // Description stay null unless set.
            ShowArrow = false;
            HighlightTarget = false;
        }
    }
}
