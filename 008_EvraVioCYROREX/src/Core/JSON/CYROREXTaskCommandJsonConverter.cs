/*
 * Rebuilds command objects from JSON for Newtonsoft.Json by reading the "$type" property and
 * creating the matching command with its parameterless constructor. CanConvert claims every type
 * assignable to ISDWExternalCommand, so the serializer sends such targets through ReadJson.
 * Writing is not supported.
 */
using EvraVio.CYROREX.Model.Commands;
using EvraVio.CYROREX.Revit.Commands.Dimensions;
using EvraVio.CYROREX.Revit.Commands.Sheets;
using EvraVio.CYROREX.Revit.Commands.Tags;
using EvraVio.CYROREX.Revit.Commands.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace EvraVio.CYROREX.Core.JSON
{
    public class CYROREXTaskCommandJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(ISDWExternalCommand).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            JObject jo = JObject.Load(reader);
            // Only "$type" is read. No other property of jo is copied onto the returned instance,
            // so each command comes back in its freshly constructed state.
            string typeName = jo["$type"]?.ToString();

            // Matching is by substring, so a value such as "Some.Namespace.SheetPackCommand,
            // SomeAssembly" contains "SheetPackCommand" and yields a new SheetPackCommand. None of
            // the listed names is a substring of another, so the order of these checks does not
            // change which command is chosen.
            if (typeName.Contains(nameof(CreateViewsByLevelCommand)))
            {
                return new CreateViewsByLevelCommand();
            }
            if (typeName.Contains(nameof(CreateViewsByRoomCommand)))
            {
                return new CreateViewsByRoomCommand();
            }
            if (typeName.Contains(nameof(CreateViewsByScopeBoxCommand)))
            {
                return new CreateViewsByScopeBoxCommand();
            }
            if (typeName.Contains(nameof(CreateViewsByCategoryCommand)))
            {
                return new CreateViewsByCategoryCommand();
            }
            if (typeName.Contains(nameof(SheetCreationCommand)))
            {
                return new SheetCreationCommand();
            }
            if (typeName.Contains(nameof(SheetCreationGenericCommand)))
            {
                return new SheetCreationGenericCommand();
            }
            if (typeName.Contains(nameof(CreateLegendsByCategoryCommand)))
            {
                return new CreateLegendsByCategoryCommand();
            }
            if (typeName.Contains(nameof(SheetImportCommand)))
            {
                return new SheetImportCommand();
            }
            if (typeName.Contains(nameof(SheetPackCommand)))
            {
                return new SheetPackCommand();
            }
            if (typeName.Contains(nameof(TagViewsByCategoryCommand)))
            {
                return new TagViewsByCategoryCommand();
            }
            if (typeName.Contains(nameof(DimensionViewsByCategoryCommand)))
            {
                return new DimensionViewsByCategoryCommand();
            }
            if (typeName.Contains(nameof(CreateViewsByAssemblyCommand)))
            {
                return new CreateViewsByAssemblyCommand();
            }
            if (typeName.Contains(nameof(SheetCreationAssemblyCommand)))
            {
                return new SheetCreationAssemblyCommand();
            }

            return null; // Unknown type, no deserialization possible
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Serializing a value through this converter always throws, so it serves only for
            // reading commands.
            throw new NotSupportedException();
        }
    }
}
