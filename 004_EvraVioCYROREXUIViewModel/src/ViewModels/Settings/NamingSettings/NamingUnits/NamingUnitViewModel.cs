/*
 * Serves as the common base for naming scheme units. Each unit keeps its owning scheme, the
 * position that scheme assigns it, and a Value string used by custom and separator units.
 */
namespace EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings.NamingUnits
{
    public class NamingUnitViewModel
    {
        public NamingSchemeViewModel ParentScheme { get; }
        public int SchemeIndex { get; set; }
        public bool IsSeparator { get; protected set; }

        public string Value { get; set; }

        public bool isExpanded { get; set; }

        protected NamingUnitViewModel(NamingSchemeViewModel parentScheme)
        {
            ParentScheme = parentScheme;
        }
    }
}
