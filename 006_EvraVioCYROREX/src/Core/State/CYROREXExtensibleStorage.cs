/*
 * Reads and writes one string field on Revit elements through an extensible storage schema that is
 * created on first use. The reader and the writer both go through the schema property. That
 * property looks the schema up by its fixed GUID and builds it only when the lookup finds none.
 * The writer replaces the element's entity for this schema with a new one that holds only the
 * given field value.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace EvraVio.CYROREX.Core.State
{
    /// <summary>
    /// Stores CYROREX task data as one string field in each element's extensible storage entity.
    /// </summary>
    public static class CYROREXExtensibleStorage
    {
        /// <summary>
        /// Fixed schema identity shared by Lookup and SchemaBuilder, so a schema already registered
        /// under this GUID is reused rather than rebuilt.
        /// </summary>
        private static readonly Guid Guid = new Guid("02e2c4de-8f6a-40b0-9768-cb281ae530c4");
        private static Schema _cyrorexExtensibleStorageSchema;
        private const string SchemaName = "CYROREXExtensibleStorageSchema";
        private const string Documentation = "Storage Location for CYROREX Tasks";
        internal const string CYROREXTasksFieldName = "CYROREXTasksField";

        private static Schema CYROREXExtensibleStorageSchema
        {
            get
            {
                // Lookup runs on every access and overwrites the static field, so the field only
                // carries the value back to the return.
                _cyrorexExtensibleStorageSchema = Schema.Lookup(Guid);
                if (_cyrorexExtensibleStorageSchema == null)
                {
                    var builder = new SchemaBuilder(Guid);
                    builder.SetReadAccessLevel(AccessLevel.Public);
                    builder.SetWriteAccessLevel(AccessLevel.Public);
                    builder.SetSchemaName(SchemaName);
                    builder.SetDocumentation(Documentation);

                    // The schema has one field, so GetField in the methods below finds only this
                    // name.
                    builder.AddSimpleField(CYROREXTasksFieldName, typeof(String));

                    _cyrorexExtensibleStorageSchema = builder.Finish();

                }
                return _cyrorexExtensibleStorageSchema;
            }
        }
        public static String GetCYROREXTasksField(this Element element)
        {
            return element.GetCYROREXSchemaFieldValue(CYROREXTasksFieldName);
        }

        private static String GetCYROREXSchemaFieldValue(this Element element, String fieldName)
        {
            Field field = CYROREXExtensibleStorageSchema.GetField(fieldName);
            Entity entity = element.GetEntity(CYROREXExtensibleStorageSchema);
            // Gives null when the element has no valid entity of this schema, so callers can tell
            // "never written" apart from a stored string.
            return entity != null && entity.IsValid() ? entity.Get<String>(field) : null;
        }

        public static Element SetSchemaEntity(this Element element, string fieldname, string fieldValue)
        {
            // A fresh entity starts with no field values, so SetEntity replaces whatever this
            // schema's entity held before with just this one value.
            Entity entity = new Entity(CYROREXExtensibleStorageSchema);
            Field field = CYROREXExtensibleStorageSchema.GetField(fieldname);
            entity.Set(field, fieldValue);
            element.SetEntity(entity);
            return element;
        }
    }

}
