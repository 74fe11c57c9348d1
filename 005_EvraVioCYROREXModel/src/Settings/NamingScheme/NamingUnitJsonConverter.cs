using System;
using EvraVio.CYROREX.Model.JSON;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvraVio.CYROREX.Model.Settings.NamingScheme
{
    /// <summary>
    /// Reads a stored INamingUnit back as its concrete unit. Only reads; writing is left to the
    /// default serializer.
    /// </summary>
    public class NamingUnitJsonConverter : CustomJsonConverter<INamingUnit>
    {
        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            return base.ReadJson(reader, objectType, existingValue, serializer);
        }

        /// <summary>
        /// Chooses by "$type" when present, else by the asked-for concrete type, else by the
        /// properties: a ParameterId means a parameter unit, anything else is user text.
        /// </summary>
        protected override INamingUnit Create(Type objectType, JObject jsonObject)
        {
            string t = jsonObject["$type"]?.ToString();

            if (!string.IsNullOrEmpty(t))
            {
                if (t.Contains(nameof(ParameterNamingUnit)))
                {
                    return new ParameterNamingUnit();
                }
                if (t.Contains(nameof(UserNamingUnit)))
                {
                    return new UserNamingUnit();
                }
            }

            if (objectType == typeof(ParameterNamingUnit))
            {
                return new ParameterNamingUnit();
            }
            if (objectType == typeof(UserNamingUnit))
            {
                return new UserNamingUnit();
            }

            if (jsonObject.Property(nameof(ParameterNamingUnit.ParameterId), StringComparison.OrdinalIgnoreCase) != null)
            {
                return new ParameterNamingUnit();
            }

            return new UserNamingUnit();
        }
    }
}
