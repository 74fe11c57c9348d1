// Stand-in for the Revit API (Autodesk.Revit.DB.ExtensibleStorage): only what this add-in calls; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
        Application = 3,
    }

    /// <summary>A schema: named fields with value types. Schemas live for the whole session, by GUID.</summary>
    public class Schema : APIObject
    {
        private static readonly Dictionary<Guid, Schema> Schemas = new Dictionary<Guid, Schema>();
        private readonly List<Field> fields = new List<Field>();

        internal Schema(Guid guid, string name, string documentation, AccessLevel read, AccessLevel write, IEnumerable<Field> fields)
        {
            GUID = guid;
            SchemaName = name;
            Documentation = documentation;
            ReadAccessLevel = read;
            WriteAccessLevel = write;
            foreach (Field f in fields)
            {
                f.Schema = this;
                this.fields.Add(f);
            }
        }

        public Guid GUID { get; }
        public string SchemaName { get; }
        public string Documentation { get; }
        public AccessLevel ReadAccessLevel { get; }
        public AccessLevel WriteAccessLevel { get; }

        public static Schema Lookup(Guid guid)
        {
            lock (Schemas)
            {
                return Schemas.TryGetValue(guid, out Schema s) ? s : null;
            }
        }

        public static IList<Schema> ListSchemas()
        {
            lock (Schemas)
            {
                return Schemas.Values.ToList();
            }
        }

        /// <summary>Stand-in host hook: forgets every schema (for tests).</summary>
        public static void EraseAll()
        {
            lock (Schemas)
            {
                Schemas.Clear();
            }
        }

        internal static Schema Register(Schema schema)
        {
            lock (Schemas)
            {
                if (Schemas.ContainsKey(schema.GUID))
                {
                    throw new Autodesk.Revit.Exceptions.InvalidOperationException("A schema with this GUID already exists.");
                }
                Schemas[schema.GUID] = schema;
                return schema;
            }
        }

        public Field GetField(string fieldName) => fields.FirstOrDefault(f => f.FieldName == fieldName);

        public IList<Field> ListFields() => fields.ToList();

        /// <summary>
        /// Both checks always grant access in this stub, and SetVendorId drops its argument, so
        /// read and write levels are never enforced. In Revit, Vendor and Application levels limit
        /// access to the matching vendor or add-in.
        /// </summary>
        public bool ReadAccessGranted() => true;

        public bool WriteAccessGranted() => true;
    }

    public class Field : APIObject
    {
        internal Field(string name, Type valueType)
        {
            FieldName = name;
            ValueType = valueType;
        }

        public string FieldName { get; }
        public Type ValueType { get; }
        public Schema Schema { get; internal set; }
        public string Documentation { get; internal set; } = string.Empty;
    }

    public class FieldBuilder : APIObject
    {
        private readonly Field field;

        internal FieldBuilder(Field field)
        {
            this.field = field;
        }

        public FieldBuilder SetDocumentation(string documentation)
        {
            field.Documentation = documentation;
            return this;
        }

        /// <summary>
        /// The spec is dropped here, and the unit arguments of Get and Set below are ignored too,
        /// so values are stored and returned exactly as given. Revit converts between internal
        /// units and the given unit for fields that have a spec.
        /// </summary>
        public FieldBuilder SetSpec(ForgeTypeId specTypeId) => this;
    }

    public class SchemaBuilder : APIObject
    {
        private readonly Guid guid;
        private readonly List<Field> fields = new List<Field>();
        private string name = string.Empty;
        private string documentation = string.Empty;
        private AccessLevel read = AccessLevel.Public;
        private AccessLevel write = AccessLevel.Public;

        public SchemaBuilder(Guid guid)
        {
            this.guid = guid;
        }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            name = schemaName;
            return this;
        }

        public SchemaBuilder SetDocumentation(string documentation)
        {
            this.documentation = documentation;
            return this;
        }

        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel)
        {
            read = readAccessLevel;
            return this;
        }

        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel)
        {
            write = writeAccessLevel;
            return this;
        }

        public SchemaBuilder SetVendorId(string vendorId) => this;

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            var field = new Field(fieldName, fieldType);
            fields.Add(field);
            return new FieldBuilder(field);
        }

        public Schema Finish() => Schema.Register(new Schema(guid, name, documentation, read, write, fields));
    }

    /// <summary>Field values of one schema; an entity without a schema is not valid.</summary>
    public class Entity : APIObject
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }

        public Entity(Schema schema)
        {
            Schema = schema ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(schema));
        }

        public Entity(Guid schemaGuid) : this(Schema.Lookup(schemaGuid)) { }

        public Schema Schema { get; }

        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;

        public bool IsValid() => Schema != null;

        public T Get<T>(Field field) => Get<T>(field.FieldName);

        public T Get<T>(string fieldName)
        {
            if (!IsValid())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The entity is not valid.");
            }
            return values.TryGetValue(fieldName, out object v) ? (T)v : DefaultOf<T>();
        }

        public T Get<T>(Field field, ForgeTypeId unitTypeId) => Get<T>(field);

        private static T DefaultOf<T>()
        {
            if (typeof(T) == typeof(string))
            {
                return (T)(object)string.Empty;
            }
            return default(T);
        }

        public void Set<T>(Field field, T value) => Set(field.FieldName, value);

        public void Set<T>(string fieldName, T value)
        {
            // Only the field name is checked here. Revit also throws when T does not match the
            // field's value type; this stub meets such a mismatch only later, as a cast failure in
            // Get.
            if (!IsValid() || Schema.GetField(fieldName) == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The field is not part of the entity's schema.");
            }
            values[fieldName] = value;
        }

        public void Set<T>(Field field, T value, ForgeTypeId unitTypeId) => Set(field, value);

        public void Clear(Field field) => values.Remove(field.FieldName);

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (KeyValuePair<string, object> kv in values)
            {
                copy.values[kv.Key] = kv.Value;
            }
            return copy;
        }
    }

    /// <summary>An element that only carries entities.</summary>
    public class DataStorage : Element
    {
        public static DataStorage Create(Document document) => document.AddNew(new DataStorage());
    }
}
