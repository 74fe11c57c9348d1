using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Settings.NamingScheme
{
    /// <summary>
    /// Puts the value of a parameter of the named element into the name. ParameterId finds the
    /// parameter; ParameterName is kept for display and messages.
    /// </summary>
    [JsonObject]
    public class ParameterNamingUnit : INamingUnit
    {
        public int ParameterId { get; set; }

        public string ParameterName { get; set; }

        [JsonConstructor]
        public ParameterNamingUnit()
        {
        }

        public ParameterNamingUnit(int parameterId, string parameterName)
        {
            ParameterId = parameterId;
            ParameterName = parameterName;
        }

        public override string ToString()
        {
            return ParameterName;
        }
    }
}
