namespace EvraVio.CYROREX.UI.ViewModel.Tour;

/// <summary>
/// Where a tour step's popup sits relative to its target.
/// </summary>
public enum TourStepPosition
{
	Top,
	Bottom,
	Left,
	Right,
	/// <summary>
	/// For welcome/exit screens - centered in viewport
	/// </summary>
	Center
}
