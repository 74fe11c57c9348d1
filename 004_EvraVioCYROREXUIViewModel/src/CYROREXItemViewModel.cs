/*
 * Holds one item's display state (selection, hover, name, action, description, progress) as plain
 * settable properties, raising no change events.
 */
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.UI.ViewModel;

public class CYROREXItemViewModel
{
    public bool IsSelected { get; set; }

    public bool IsHooverOver { get; set; }
        
    public string Name { get; set; }
    public string TabHost { get; set; }
    public ItemAction Action { get; set; }

    public string Description { get; set; }
    public bool IsCYROREXTaskBundleRunning { get; set; }

    public int ProgressValue { get; set; }
    public bool DoesTaskUsesLinkModels { get; set; }

    /// <summary>
    /// Stores the value as given, without range checking.
    /// </summary>
    public void UpdateProgress(int progress)
    {
        ProgressValue = progress;
    }

}
