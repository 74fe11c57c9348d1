using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Settings.NamingScheme
{
    /// <summary>
    /// Text typed by the user and put into the name as it is. A separator is user text too, marked
    /// with IsSeparator.
    /// </summary>
    [JsonObject]
    public class UserNamingUnit : INamingUnit
    {
        public string Value { get; set; }

        public bool IsSeparator { get; set; }

        [JsonConstructor]
        public UserNamingUnit()
        {
        }

        public UserNamingUnit(string value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
