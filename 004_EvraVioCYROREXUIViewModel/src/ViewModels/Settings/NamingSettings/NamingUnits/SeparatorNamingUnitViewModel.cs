/*
 * Marks a unit as a separator and stores its separator text in Value.
 */
namespace EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings.NamingUnits;
public class SeparatorNamingUnitViewModel : NamingUnitViewModel
{
    public SeparatorNamingUnitViewModel(NamingSchemeViewModel parent, string val) : base(parent)
    {
        IsSeparator = true;
        Value = val;
    }
}
