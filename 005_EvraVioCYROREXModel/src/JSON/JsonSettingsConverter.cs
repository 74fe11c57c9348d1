/*
 * Lets Json.NET rebuild task settings from JSON by choosing the concrete settings class named in
 * the $type property. CustomJsonConverter loads each object into a JObject and asks a subclass's
 * Create for an empty instance of the right type. The serializer then fills that instance's
 * properties from the same JObject. The converter only reads; writing goes through the
 * serializer's normal path.
 */
using System;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.CommandSettings.SmartAnnotation;
using EvraVio.CYROREX.Model.CommandSettings.SpotAnnotations;
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvraVio.CYROREX.Model.JSON
{
    public abstract class CustomJsonConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jsonObject);

        public override bool CanConvert(Type objectType)
        {
            // Applies to T and to every type assignable to it.
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue
            , JsonSerializer serializer)
        {
            // Load JObject from stream
            JObject jsonObject = JObject.Load(reader);
 
            // Create target object based on JObject
            T target = Create(objectType, jsonObject);
 
            // Populate the object properties
            serializer.Populate(jsonObject.CreateReader(), target);
 
            return target;
        }

        /// <summary>
        /// False keeps the serializer from calling WriteJson, which throws if reached.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
    
    public class CYROREXTaskSettingsJsonConverter : CustomJsonConverter<ISDWTaskSettings>
    {
        /// <summary>
        /// Requires a $type property. Its text is checked by substring against each settings class
        /// name in turn, and the first match is created. Returns null when no listed name matches.
        /// </summary>
        protected override ISDWTaskSettings Create(Type objectType, JObject jsonObject)
        {
            var t = jsonObject["$type"].ToString();

            if (t.Contains(nameof(TagCreationSettings)))
            {
                return new TagCreationSettings();
            }
            if (t.Contains(nameof(DimensionViewByCategorySettings)))
            {
                return new DimensionViewByCategorySettings();
            }

            if (t.Contains(nameof(SheetCreationSettings)))
            {
                return new SheetCreationSettings();
            }
            
            if (t.Contains(nameof(SheetImportSettings)))
            {
                return new SheetImportSettings();
            }
            
            if (t.Contains(nameof(SheetPackSettings)))
            {
                return new SheetPackSettings();
            }
            
            if (t.Contains(nameof(ViewCreationSettings)))
            {
                return new ViewCreationSettings();
            }
            
            if (t.Contains(nameof(SpotElevationSettings)))
            {
                return new SpotElevationSettings();
            }
            
            if (t.Contains(nameof(SpotCoordinateSettings)))
            {
                return new SpotCoordinateSettings();
            }
            
            if (t.Contains(nameof(SmartAnnotationSettings)))
            {
                return new SmartAnnotationSettings();
            }
            
            if (t.Contains(nameof(LegendCreationSettings)))
            {
                return new LegendCreationSettings();
            }

            return null;
        }
    }

    /// <summary>
    /// Receives Json.NET trace output; LevelFilter set to Verbose passes every message to Trace,
    /// which discards it.
    /// </summary>
    public class CYROREXTraceWriter : Newtonsoft.Json.Serialization.ITraceWriter
    {
        public System.Diagnostics.TraceLevel LevelFilter => System.Diagnostics.TraceLevel.Verbose;

        public void Trace(System.Diagnostics.TraceLevel level, string message, Exception ex)
        {
        }
    }
}
