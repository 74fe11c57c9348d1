// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>A parameter's name and kind.</summary>
    public abstract class Definition : APIObject
    {
        protected Definition(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>The group shown in property palettes; a ForgeTypeId such as "autodesk.parameter.group:identityData-1.0.0".</summary>
        public ForgeTypeId GroupTypeId { get; set; } = new ForgeTypeId("autodesk.parameter.group:data-1.0.0");

        public ForgeTypeId GetGroupTypeId() => GroupTypeId;

        public ForgeTypeId GetDataType() => DataType;

        public ForgeTypeId DataType { get; set; } = new ForgeTypeId(string.Empty);
    }

    /// <summary>A definition held by the document (built-in or project parameter).</summary>
    public class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameter builtInParameter) : base(name)
        {
            BuiltInParameter = builtInParameter;
        }

        public BuiltInParameter BuiltInParameter { get; }
        public ElementId Id => new ElementId((long)BuiltInParameter);
        public bool Visible { get; set; } = true;
    }

    /// <summary>A definition from a shared parameter file.</summary>
    public class ExternalDefinition : Definition
    {
        public ExternalDefinition(string name, Guid guid) : base(name)
        {
            GUID = guid;
        }

        public Guid GUID { get; }
    }

    /// <summary>A type id string such as a unit, spec or group id.</summary>
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this(string.Empty) { }

        public ForgeTypeId(string typeId)
        {
            TypeId = typeId ?? string.Empty;
        }

        public string TypeId { get; }

        public bool Empty() => TypeId.Length == 0;

        public bool Equals(ForgeTypeId other) => other != null && other.TypeId == TypeId;

        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);

        public override int GetHashCode() => TypeId.GetHashCode();

        public override string ToString() => TypeId;
    }

    /// <summary>A parameter value kept on an element.</summary>
    public class Parameter : APIObject
    {
        private object value;
        private bool hasValue;

        /// <summary>Creates a parameter for an element; the element adds it to its own list.</summary>
        public Parameter(Element element, Definition definition, StorageType storageType, ElementId id)
        {
            Element = element;
            Definition = definition;
            StorageType = storageType;
            Id = id ?? ElementId.InvalidElementId;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public ElementId Id { get; }
        public bool HasValue => hasValue;
        public override bool IsReadOnly => ReadOnly;

        /// <summary>Set by the model file or a test to make the parameter read-only.</summary>
        public bool ReadOnly { get; set; }

        public bool UserModifiable { get; set; } = true;
        public bool IsShared => Definition is ExternalDefinition;
        public Guid GUID => (Definition as ExternalDefinition)?.GUID ?? Guid.Empty;

        /// <summary>What AsValueString shows; when null the value is formatted plainly.</summary>
        public string ValueString { get; set; }

        public string AsString() => StorageType == StorageType.String ? value as string : null;

        public double AsDouble() => StorageType == StorageType.Double && value is double d ? d : 0.0;

        public int AsInteger() => StorageType == StorageType.Integer && value is int i ? i : 0;

        public ElementId AsElementId() =>
            StorageType == StorageType.ElementId && value is ElementId id ? id : ElementId.InvalidElementId;

        public string AsValueString()
        {
            if (ValueString != null)
            {
                return ValueString;
            }
            switch (StorageType)
            {
                case StorageType.Double:
                    // A double is shown as its raw stored number, at most four decimals and
                    // invariant culture, with no unit conversion or unit symbol, unlike Revit,
                    // which formats it in the document's display units.
                    return AsDouble().ToString("0.####", CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.String:
                    return AsString();
                case StorageType.ElementId:
                    ElementId id = AsElementId();
                    Element target = Element?.Document?.GetElement(id);
                    return target != null ? target.Name : (id == ElementId.InvalidElementId ? null : id.ToString());
                default:
                    return null;
            }
        }

        /// <summary>
        /// The options argument is ignored here and the text comes from the plain AsValueString
        /// above, whereas Revit formats the value with the units and accuracy set in the given
        /// FormatOptions.
        /// </summary>
        public string AsValueString(FormatOptions options) => AsValueString();

        public bool Set(string value) => SetValue(StorageType.String, value);

        public bool Set(double value) => SetValue(StorageType.Double, value);

        public bool Set(int value) => SetValue(StorageType.Integer, value);

        public bool Set(ElementId value) => SetValue(StorageType.ElementId, value);

        public bool SetValueString(string valueString)
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    // The text is parsed as a plain invariant-culture number and stored as it is,
                    // whereas Revit reads the string in the document's display units and converts
                    // it to internal units.
                    return double.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && Set(d);
                case StorageType.Integer:
                    return int.TryParse(valueString, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) && Set(i);
                case StorageType.String:
                    return Set(valueString);
                default:
                    return false;
            }
        }

        private bool SetValue(StorageType kind, object newValue)
        {
            if (kind != StorageType)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter's storage type is " + StorageType + ", not " + kind + ".");
            }
            if (ReadOnly)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only.");
            }
            Element?.Document?.RequireModifiable();
            value = newValue;
            hasValue = true;
            ValueString = null;
            Element?.Document?.MarkModified(Element);
            Element?.OnParameterChanged(this);
            return true;
        }

        /// <summary>Sets a value without transaction checks (used by the model reader and element properties).</summary>
        internal void Store(object newValue)
        {
            value = newValue;
            hasValue = newValue != null;
        }

        internal object RawValue => value;

        internal void Restore(object oldValue, bool oldHasValue, string oldValueString)
        {
            value = oldValue;
            hasValue = oldHasValue;
            ValueString = oldValueString;
        }

        internal bool RawHasValue => hasValue;
    }

    /// <summary>The parameters of an element.</summary>
    public class ParameterSet : APIObject, IEnumerable<Parameter>
    {
        private readonly List<Parameter> items;

        public ParameterSet() : this(new List<Parameter>()) { }

        internal ParameterSet(List<Parameter> items)
        {
            this.items = items;
        }

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Parameter item) => items.Contains(item);
        public bool Insert(Parameter item)
        {
            items.Add(item);
            return true;
        }

        public IEnumerator<Parameter> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
        public ParameterSetIterator ForwardIterator() => new ParameterSetIterator(items);
    }

    public class ParameterSetIterator : APIObject, IEnumerator
    {
        private readonly List<Parameter> items;
        private int index = -1;

        internal ParameterSetIterator(List<Parameter> items)
        {
            this.items = items;
        }

        public object Current => items[index];
        public bool MoveNext() => ++index < items.Count;
        public void Reset() => index = -1;
    }

    /// <summary>Number format settings; only held.</summary>
    public class FormatOptions : APIObject
    {
        public FormatOptions() { }

        public FormatOptions(ForgeTypeId unitTypeId)
        {
            UnitTypeId = unitTypeId;
        }

        public ForgeTypeId UnitTypeId { get; set; }
        public double Accuracy { get; set; } = 0.01;
        public bool UseDefault { get; set; } = true;
        public ForgeTypeId GetUnitTypeId() => UnitTypeId;
    }
}
