/*
 * Wraps a ParameterViewModel as a scheme unit, reading its name and id from that parameter each
 * time, so a rename shows through. Equality compares the wrapped parameters, which the owning
 * scheme's list removal and separator placement rely on, and the hash is the parameter id.
 */
using EvraVio.CYROREX.UI.ViewModel.Revit;

namespace EvraVio.CYROREX.UI.ViewModel.ViewModels.Settings.NamingSettings.NamingUnits
{
    public class ParameterNamingUnitViewModel : NamingUnitViewModel
    {
        public int CategoryEnum { get; private set; }
        public ParameterViewModel Parameter { get; set; }
        public string ParameterName => Parameter.ParameterName;
        public int ParameterId => Parameter.ParameterId;

        public ParameterNamingUnitViewModel(NamingSchemeViewModel parent, ParameterViewModel parameter) : base(parent)
        {
            CategoryEnum = parameter.CategoryEnum;
            Parameter = parameter;
        }

        public override string ToString()
        {
            return ParameterName;
        }
        public override bool Equals(object? obj)
        {
            return obj is ParameterNamingUnitViewModel other && other.Parameter.Equals(Parameter);
        }

        public override int GetHashCode()
        {
            return ParameterId;
        }
    }
}
