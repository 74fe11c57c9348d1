/*
 * Holds a fixed text segment of a naming scheme, stored in Value on creation.
 */
namespace EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings.NamingUnits;
public class CustomValueNamingUnitViewModel : NamingUnitViewModel
{
    public CustomValueNamingUnitViewModel(NamingSchemeViewModel parent, string s) : base(parent)
    {
        Value = s;
    }
}
