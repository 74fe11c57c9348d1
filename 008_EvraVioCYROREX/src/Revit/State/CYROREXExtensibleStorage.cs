/*
 * Stores one string field of task data on Revit elements through extensible storage, under a
 * single schema identified by a fixed GUID. The schema is looked up on every access and built on
 * first use when it is not yet registered, so callers never create it themselves. Elements read
 * the field by name, check whether an entity of the schema is attached, and write by replacing the
 * whole entity.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace EvraVio.CYROREX.Revit.State
{
    public static class CYROREXExtensibleStorage
    {
        private static readonly Guid Guid = new Guid("02e2c4de-8f6a-40b0-9768-cb281ae530c4");
        private const string SchemaName = "CYROREXExtensibleStorageSchema";
        private const string Documentation = "Storage Location for CYROREX Tasks";
        internal const string CYROREXTasksFieldName = "CYROREXTasksField";
        private static Schema _cyrorexExtensibleStorageSchema;

        private static Schema CYROREXExtensibleStorageSchema
        {
            get
            {
                // Lookup runs on every get, so the cached field is overwritten each time; the
                // builder runs only when no schema with this GUID is registered yet.
                _cyrorexExtensibleStorageSchema = Schema.Lookup(Guid);
                if (_cyrorexExtensibleStorageSchema == null)
                {
                    SchemaBuilder schemaBuilder = new SchemaBuilder(Guid);
                    schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                    schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                    schemaBuilder.SetSchemaName(SchemaName);
                    schemaBuilder.SetDocumentation(Documentation);
                    schemaBuilder.AddSimpleField(CYROREXTasksFieldName, typeof(String));
                    _cyrorexExtensibleStorageSchema = schemaBuilder.Finish();
                }

                return _cyrorexExtensibleStorageSchema;
            }
        }

        public static string GetCYROREXItemsField(this Element element)
        {
           return GetCYROREXSchemaFieldValue(element, CYROREXTasksFieldName);
        }

        public static bool HasCYROREXSchema(this Element element)
        {
            var Entity = element.GetEntity(CYROREXExtensibleStorageSchema);
            // When the element has no stored entity of this schema, GetEntity yields an entity
            // whose Schema is null, which is how absence is detected here.
            if(Entity.Schema == null)
                return false;

            return true;
        }

        private static string GetCYROREXSchemaFieldValue(this Element element, string fieldName)
        {
            Field cyrorexTasksField = CYROREXExtensibleStorageSchema.GetField(fieldName);
            return element.GetEntity(CYROREXExtensibleStorageSchema).Get<string>(cyrorexTasksField);
        }

        public static Element SetSchemaEntity(this Element element, string fieldname, string fieldValue)
        {
            // The new entity carries only the given field, so SetEntity replaces whatever entity
            // of this schema the element held; like other model edits it needs an open
            // transaction.
            Entity cyrorexSchemaEntity = new Entity(CYROREXExtensibleStorageSchema);
            cyrorexSchemaEntity.Set<string>(CYROREXExtensibleStorageSchema.GetField(fieldname), fieldValue);
            element.SetEntity(cyrorexSchemaEntity);
            return element;
        }
    }
}
