using System;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvraVio.CYROREX.Model.Settings.Dimension
{
    /// <summary>
    /// Reads an entry of a BaseDimensionCategorySetting list as the concrete class it was saved
    /// from. Writing is left to the serializer, which records "$type" when type names are on.
    /// </summary>
    public class BaseDimensionCategorySettingJsonConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(BaseDimensionCategorySetting).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// The class is taken from "$type" when present, otherwise from the shape of the object: a
        /// group has a list of categories inside it. A concrete requested type is used as is.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject jsonObject = JObject.Load(reader);
            BaseDimensionCategorySetting target = Create(objectType, jsonObject);
            serializer.Populate(jsonObject.CreateReader(), target);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static BaseDimensionCategorySetting Create(Type objectType, JObject jsonObject)
        {
            if (!objectType.IsAbstract && typeof(BaseDimensionCategorySetting).IsAssignableFrom(objectType))
            {
                return (BaseDimensionCategorySetting)Activator.CreateInstance(objectType);
            }

            string typeName = jsonObject["$type"]?.ToString();
            if (!string.IsNullOrEmpty(typeName))
            {
                // The group name contains the plain name, so it is tested first.
                if (typeName.Contains(nameof(GroupDimensionCategorySetting)))
                {
                    return new GroupDimensionCategorySetting();
                }
                if (typeName.Contains(nameof(DimensionCategorySetting)))
                {
                    return new DimensionCategorySetting();
                }
            }

            if (jsonObject[nameof(GroupDimensionCategorySetting.DimensionCategorySettingsInsideGroup)] != null)
            {
                return new GroupDimensionCategorySetting();
            }
            return new DimensionCategorySetting();
        }
    }
}
