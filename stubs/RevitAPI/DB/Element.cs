// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Base of every element. An element belongs to one Document once added; its state (name, parameters,
    /// location, geometry, entities) is kept in memory and is snapshotted by transactions.
    /// </summary>
    public class Element : APIObject
    {
        private readonly List<Parameter> parameters = new List<Parameter>();
        private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        private readonly Dictionary<long, BoundingBoxXYZ> viewBoundingBoxes = new Dictionary<long, BoundingBoxXYZ>();
        private string name = string.Empty;
        private Location location;
        private ElementId categoryId = ElementId.InvalidElementId;
        private ElementId typeId = ElementId.InvalidElementId;
        private Document document;
        private bool valid = true;

        /// <summary>Creates a free element; Document.AddElement gives it an id and an owner document.</summary>
        public Element()
        {
            Id = ElementId.InvalidElementId;
            UniqueId = Guid.NewGuid().ToString() + "-00000000";
        }

        // ----- identity -----

        public ElementId Id { get; internal set; }

        public string UniqueId { get; internal set; }

        public Document Document => document;

        public bool IsValidObject => valid && document != null;

        public virtual string Name
        {
            get => name;
            set
            {
                document?.RequireModifiable();
                name = value ?? string.Empty;
                OnNameChanged(name);
                document?.MarkModified(this);
            }
        }

        /// <summary>Sets the name without checks (used when a name parameter changes).</summary>
        internal void SetNameQuietly(string newName)
        {
            name = newName ?? string.Empty;
        }

        /// <summary>Moves geometry held outside the location (tag heads, text positions ...).</summary>
        internal virtual void MoveOwnGeometry(Transform transform) { }

        /// <summary>Lets subclasses keep a name parameter in step with Name.</summary>
        protected virtual void OnNameChanged(string newName) { }

        public Category Category
        {
            get
            {
                if (categoryId == ElementId.InvalidElementId)
                {
                    return null;
                }
                return document != null ? Category.GetCategory(document, categoryId) : Category.Create(categoryId);
            }
        }

        /// <summary>Stand-in host hook: the category id held by the element.</summary>
        public ElementId CategoryId
        {
            get => categoryId;
            set => categoryId = value ?? ElementId.InvalidElementId;
        }

        /// <summary>
        /// Revit's Element.Location has no setter; this stub lets any caller replace the location
        /// and makes the element its owner.
        /// </summary>
        public Location Location
        {
            get => location;
            set
            {
                location = value;
                if (location != null)
                {
                    location.Owner = this;
                }
            }
        }

        /// <summary>
        /// In Revit, LevelId, OwnerViewId, AssemblyInstanceId, GroupId and WorksetId are read-only;
        /// this stub gives all five public setters that need no transaction.
        /// </summary>
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;

        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;

        /// <summary>
        /// Setting Pinned here checks for no open transaction and marks nothing modified, unlike
        /// Revit, which throws when Pinned is set outside a transaction.
        /// </summary>
        public bool Pinned { get; set; }

        public ElementId AssemblyInstanceId { get; set; } = ElementId.InvalidElementId;

        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;

        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;

        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;

        public WorksetId WorksetId { get; set; } = new WorksetId(0);

        // ----- type -----

        public ElementId GetTypeId() => typeId;

        /// <summary>Stand-in host hook: sets the type id without a transaction.</summary>
        public void SetTypeId(ElementId id)
        {
            typeId = id ?? ElementId.InvalidElementId;
        }

        public ElementId ChangeTypeId(ElementId typeId)
        {
            document?.RequireModifiable();
            this.typeId = typeId;
            document?.MarkModified(this);
            return this.typeId;
        }

        public ICollection<ElementId> GetValidTypes() =>
            document == null
                ? new List<ElementId>()
                : document.AllElements.OfType<ElementType>().Where(t => t.CategoryId == categoryId).Select(t => t.Id).ToList();

        // ----- parameters -----

        public ParameterSet Parameters => new ParameterSet(parameters);

        public IList<Parameter> GetOrderedParameters() => parameters.ToList();

        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId)
                ?? ComputedParameter(parameterId);
        }

        public Parameter get_Parameter(Guid guid) => parameters.FirstOrDefault(p => p.GUID == guid && guid != Guid.Empty);

        public Parameter get_Parameter(Definition definition) =>
            parameters.FirstOrDefault(p => ReferenceEquals(p.Definition, definition))
            ?? parameters.FirstOrDefault(p => p.Definition.Name == definition?.Name);

        /// <summary>
        /// This overload always gives null in this stub, unlike Revit, which looks the parameter up
        /// by its ForgeTypeId.
        /// </summary>
        public Parameter get_Parameter(ForgeTypeId parameterTypeId) => null;

        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);

        public IList<Parameter> GetParameters(string name) => parameters.Where(p => p.Definition.Name == name).ToList();

        /// <summary>Parameters an element answers without holding them (for example ids and names).</summary>
        protected virtual Parameter ComputedParameter(BuiltInParameter parameterId)
        {
            if (parameterId == BuiltInParameter.ID_PARAM)
            {
                return TransientParameter(parameterId, StorageType.ElementId, Id);
            }
            return null;
        }

        /// <summary>A read-only parameter computed on request and not kept.</summary>
        protected Parameter TransientParameter(BuiltInParameter bip, StorageType kind, object value)
        {
            var p = new Parameter(this, new InternalDefinition(bip.ToString(), bip), kind, new ElementId((long)bip)) { ReadOnly = true };
            p.Store(value);
            return p;
        }

        /// <summary>Mutable objects owned by the element that transactions must snapshot too.</summary>
        internal virtual IEnumerable<object> OwnedState()
        {
            yield break;
        }

        /// <summary>Called after a parameter value is set, so that properties backed by it can follow.</summary>
        protected internal virtual void OnParameterChanged(Parameter parameter) { }

        /// <summary>
        /// Stand-in host hook: adds (or replaces the value of) a parameter. A built-in parameter is found by
        /// its id; others by name. Storage type follows the value when not given.
        /// </summary>
        public Parameter AddParameter(string name, object value, BuiltInParameter builtInParameter = BuiltInParameter.INVALID, StorageType? storageType = null, bool readOnly = false)
        {
            Parameter existing = builtInParameter != BuiltInParameter.INVALID
                ? parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == builtInParameter)
                : parameters.FirstOrDefault(p => p.Definition.Name == name);
            StorageType kind = storageType ?? StorageTypeOf(value);
            if (existing != null)
            {
                existing.Store(Convert(value, existing.StorageType));
                existing.ReadOnly = readOnly;
                return existing;
            }
            ElementId id = builtInParameter != BuiltInParameter.INVALID
                ? new ElementId((long)builtInParameter)
                : new ElementId(900000L + parameters.Count + 1);
            var parameter = new Parameter(this, new InternalDefinition(name ?? builtInParameter.ToString(), builtInParameter), kind, id)
            {
                ReadOnly = readOnly,
            };
            parameter.Store(Convert(value, kind));
            parameters.Add(parameter);
            return parameter;
        }

        /// <summary>Stand-in host hook: adds a shared parameter.</summary>
        public Parameter AddSharedParameter(string name, Guid guid, object value, StorageType? storageType = null)
        {
            StorageType kind = storageType ?? StorageTypeOf(value);
            var parameter = new Parameter(this, new ExternalDefinition(name, guid), kind, new ElementId(800000L + parameters.Count + 1));
            parameter.Store(Convert(value, kind));
            parameters.Add(parameter);
            return parameter;
        }

        internal Parameter EnsureBuiltIn(BuiltInParameter bip, string name, StorageType kind, object value, bool readOnly = false)
        {
            Parameter p = parameters.FirstOrDefault(x => x.Definition is InternalDefinition d && d.BuiltInParameter == bip);
            if (p == null)
            {
                p = new Parameter(this, new InternalDefinition(name, bip), kind, new ElementId((long)bip)) { ReadOnly = readOnly };
                parameters.Add(p);
            }
            p.Store(value);
            return p;
        }

        /// <summary>The phase parameters a newly created element gets; no phase is set until the caller sets one.</summary>
        internal void AddPhaseParameters()
        {
            EnsureBuiltIn(BuiltInParameter.PHASE_CREATED, "Phase Created", StorageType.ElementId, ElementId.InvalidElementId);
            EnsureBuiltIn(BuiltInParameter.PHASE_DEMOLISHED, "Phase Demolished", StorageType.ElementId, ElementId.InvalidElementId);
        }

        internal static StorageType StorageTypeOf(object value)
        {
            switch (value)
            {
                case null: return StorageType.String;
                case string _: return StorageType.String;
                case int _: return StorageType.Integer;
                case long _: return StorageType.Integer;
                case bool _: return StorageType.Integer;
                case double _: return StorageType.Double;
                case float _: return StorageType.Double;
                case decimal _: return StorageType.Double;
                case ElementId _: return StorageType.ElementId;
                default: return StorageType.String;
            }
        }

        internal static object Convert(object value, StorageType kind)
        {
            if (value == null)
            {
                return kind == StorageType.ElementId ? ElementId.InvalidElementId : null;
            }
            switch (kind)
            {
                case StorageType.Integer:
                    return value is bool b ? (b ? 1 : 0) : System.Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
                case StorageType.Double:
                    return System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                case StorageType.ElementId:
                    return value as ElementId ?? new ElementId(System.Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture));
                case StorageType.String:
                    return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        // ----- geometry -----

        /// <summary>Stand-in host hook: the model bounding box (null when the element has none).</summary>
        public BoundingBoxXYZ BoundingBox { get; set; }

        /// <summary>Stand-in host hook: the geometry get_Geometry answers; given by the model file or a test.</summary>
        public List<GeometryObject> Geometry { get; set; } = new List<GeometryObject>();

        /// <summary>Stand-in host hook: a bounding box this element shows in one view.</summary>
        public void SetViewBoundingBox(ElementId viewId, BoundingBoxXYZ box)
        {
            viewBoundingBoxes[viewId.Value] = box;
        }

        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (view != null && viewBoundingBoxes.TryGetValue(view.Id.Value, out BoundingBoxXYZ inView))
            {
                return inView.Copy();
            }
            BoundingBoxXYZ box = BoundingBox ?? ComputedBoundingBox();
            return box?.Copy();
        }

        /// <summary>A box derived from the location when none was given.</summary>
        protected virtual BoundingBoxXYZ ComputedBoundingBox()
        {
            if (location is LocationCurve lc && lc.Curve != null && lc.Curve.IsBound)
            {
                IList<XYZ> pts = lc.Curve.Tessellate();
                return new BoundingBoxXYZ
                {
                    Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)),
                    Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)),
                };
            }
            if (location is LocationPoint lp && lp.Point != null)
            {
                return new BoundingBoxXYZ { Min = lp.Point, Max = lp.Point };
            }
            return null;
        }

        public GeometryElement get_Geometry(Options options)
        {
            List<GeometryObject> geometry = CurrentGeometry();
            if (geometry == null || geometry.Count == 0)
            {
                return null;
            }
            return new GeometryElement(geometry);
        }

        /// <summary>The geometry given by the model file or a test; otherwise what the element computes (walls).</summary>
        private List<GeometryObject> CurrentGeometry() => Geometry != null && Geometry.Count > 0 ? Geometry : ComputedGeometry();

        /// <summary>Geometry derived from the element when none was given; null for most elements.</summary>
        protected virtual List<GeometryObject> ComputedGeometry() => null;

        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            foreach (GeometryObject o in AllGeometry(CurrentGeometry()))
            {
                switch (o)
                {
                    case Face f when f.Reference != null && f.Reference.EqualTo(reference):
                        return f;
                    case Edge e when e.Reference != null && e.Reference.EqualTo(reference):
                        return e;
                    case Curve c when c.Reference != null && c.Reference.EqualTo(reference):
                        return c;
                }
            }
            return null;
        }

        private static IEnumerable<GeometryObject> AllGeometry(IEnumerable<GeometryObject> objects)
        {
            foreach (GeometryObject o in objects ?? Enumerable.Empty<GeometryObject>())
            {
                yield return o;
                if (o is Solid s)
                {
                    foreach (Face f in s.Faces)
                    {
                        yield return f;
                    }
                    foreach (Edge e in s.Edges)
                    {
                        yield return e;
                    }
                }
                else if (o is GeometryInstance gi)
                {
                    foreach (GeometryObject inner in AllGeometry(gi.SymbolGeometry))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>
        /// This stub always answers an empty list, whereas Revit gives the element's actual
        /// subelements.
        /// </summary>
        public IList<Subelement> GetSubelements() => new List<Subelement>();

        public ExternalFileReference GetExternalFileReference() => ExternalFileReference;

        /// <summary>Stand-in host hook: the external file this element refers to (link types).</summary>
        public ExternalFileReference ExternalFileReference { get; set; }

        public bool IsExternalFileReference() => ExternalFileReference != null;

        // ----- dependents -----

        /// <summary>Ids of elements this one depends on (host, owner view, tagged elements ...).</summary>
        protected internal virtual IEnumerable<ElementId> DependsOn()
        {
            if (OwnerViewId != ElementId.InvalidElementId)
            {
                yield return OwnerViewId;
            }
        }

        public IList<ElementId> GetDependentElements(ElementFilter filter)
        {
            if (document == null)
            {
                return new List<ElementId>();
            }
            return document.AllElements
                .Where(e => e.DependsOn().Contains(Id))
                .Where(e => filter == null || filter.PassesElement(e))
                .Select(e => e.Id)
                .ToList();
        }

        // ----- extensible storage -----

        public Entity GetEntity(Schema schema)
        {
            if (schema != null && entities.TryGetValue(schema.GUID, out Entity entity))
            {
                return entity.Copy();
            }
            return new Entity();
        }

        public void SetEntity(Entity entity)
        {
            if (entity == null || !entity.IsValid())
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.");
            }
            document?.RequireModifiable();
            entities[entity.Schema.GUID] = entity.Copy();
            document?.MarkModified(this);
        }

        public bool DeleteEntity(Schema schema)
        {
            document?.RequireModifiable();
            bool removed = entities.Remove(schema.GUID);
            if (removed)
            {
                document?.MarkModified(this);
            }
            return removed;
        }

        public IList<Guid> GetEntitySchemaGuids() => entities.Keys.ToList();

        // ----- change types -----

        public static ChangeType GetChangeTypeAny() => ChangeType.Any;

        public static ChangeType GetChangeTypeElementAddition() => ChangeType.ElementAddition;

        public static ChangeType GetChangeTypeElementDeletion() => ChangeType.ElementDeletion;

        public static ChangeType GetChangeTypeGeometry() => ChangeType.Geometry;

        public static ChangeType GetChangeTypeParameter(ElementId parameterId) => ChangeType.Parameter(parameterId);

        // ----- document plumbing -----

        internal void Attach(Document owner, ElementId id)
        {
            document = owner;
            Id = id;
            valid = true;
        }

        internal void Invalidate()
        {
            valid = false;
        }

        internal void Revalidate()
        {
            valid = true;
        }

        internal List<Parameter> ParameterList => parameters;

        internal Dictionary<Guid, Entity> Entities => entities;

        public override string ToString() => GetType().Name + " " + Id + " '" + name + "'";
    }

    /// <summary>A type (family symbol, wall type, view family type ...).</summary>
    public class ElementType : Element
    {
        public string FamilyName { get; set; } = string.Empty;

        /// <summary>
        /// Fixed to true in this stub; Revit reports whether the particular type can be deleted.
        /// </summary>
        public bool CanBeDeleted => true;

        public ElementType Duplicate(string name)
        {
            Document.RequireModifiable();
            // The copy is renamed without checking whether the name is already taken, unlike
            // Revit, which throws for a name already in use.
            var copy = (ElementType)Document.CopyElement(this);
            copy.Name = name;
            return copy;
        }

        protected override Parameter ComputedParameter(BuiltInParameter parameterId)
        {
            switch (parameterId)
            {
                case BuiltInParameter.SYMBOL_NAME_PARAM:
                case BuiltInParameter.ALL_MODEL_TYPE_NAME:
                    return TransientParameter(parameterId, StorageType.String, Name);
                case BuiltInParameter.ALL_MODEL_FAMILY_NAME:
                    return TransientParameter(parameterId, StorageType.String, FamilyName);
                default:
                    return base.ComputedParameter(parameterId);
            }
        }
    }

    /// <summary>A kind of change an updater trigger listens to.</summary>
    public class ChangeType : APIObject
    {
        private readonly string kind;
        private readonly ElementId parameterId;

        private ChangeType(string kind, ElementId parameterId = null)
        {
            this.kind = kind;
            this.parameterId = parameterId;
        }

        internal static ChangeType Any => new ChangeType("Any");
        internal static ChangeType ElementAddition => new ChangeType("Addition");
        internal static ChangeType ElementDeletion => new ChangeType("Deletion");
        internal static ChangeType Geometry => new ChangeType("Geometry");
        internal static ChangeType Parameter(ElementId id) => new ChangeType("Parameter", id);

        internal string Kind => kind;

        /// <summary>
        /// Revit combines both change types; here two different kinds collapse to Any, and two
        /// Parameter change types of the same kind keep only type1's parameter id.
        /// </summary>
        public static ChangeType ConcatenateChangeTypes(ChangeType type1, ChangeType type2) => type1.kind == type2.kind ? type1 : Any;

        public bool IsEqual(ChangeType other) => other != null && other.kind == kind && other.parameterId == parameterId;

        public override string ToString() => kind;
    }

    /// <summary>Where an element is: a curve or a point.</summary>
    public class Location : APIObject
    {
        internal Element Owner { get; set; }

        public virtual bool Move(XYZ translation) => false;

        public virtual bool Rotate(Line axis, double angle) => false;

        protected void Touch()
        {
            Owner?.Document?.MarkModified(Owner);
        }
    }

    public class LocationCurve : Location
    {
        private Curve curve;
        private readonly Dictionary<int, List<ElementId>> joins = new Dictionary<int, List<ElementId>>();

        public LocationCurve() { }

        public LocationCurve(Curve curve)
        {
            this.curve = curve;
        }

        public Curve Curve
        {
            get => curve;
            set
            {
                Owner?.Document?.RequireModifiable();
                curve = value;
                Touch();
            }
        }

        /// <summary>Stand-in host hook: the elements joined at an end (0 or 1).</summary>
        public void SetElementsAtJoin(int end, IEnumerable<ElementId> ids)
        {
            joins[end] = ids.ToList();
        }

        public ElementArray get_ElementsAtJoin(int end)
        {
            var array = new ElementArray();
            if (joins.TryGetValue(end, out List<ElementId> ids) && Owner?.Document != null)
            {
                foreach (ElementId id in ids)
                {
                    Element e = Owner.Document.GetElement(id);
                    if (e != null)
                    {
                        array.Append(e);
                    }
                }
            }
            return array;
        }

        public override bool Move(XYZ translation)
        {
            Curve = curve.CreateTransformed(Transform.CreateTranslation(translation));
            return true;
        }

        public override bool Rotate(Line axis, double angle)
        {
            Curve = curve.CreateTransformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
            return true;
        }
    }

    public class LocationPoint : Location
    {
        private XYZ point;

        public LocationPoint() { }

        public LocationPoint(XYZ point, double rotation = 0)
        {
            this.point = point;
            Rotation = rotation;
        }

        public XYZ Point
        {
            get => point;
            set
            {
                Owner?.Document?.RequireModifiable();
                point = value;
                Touch();
            }
        }

        public double Rotation { get; internal set; }

        public override bool Move(XYZ translation)
        {
            Point = point + translation;
            return true;
        }

        public override bool Rotate(Line axis, double angle)
        {
            Point = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin).OfPoint(point);
            Rotation += angle;
            return true;
        }
    }

    /// <summary>A non-generic list of elements.</summary>
    public class ElementArray : APIObject, IEnumerable<Element>
    {
        private readonly List<Element> items = new List<Element>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Element this[int index] => items[index];
        public void Append(Element element) => items.Add(element);
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A set of elements, passed to commands.</summary>
    public class ElementSet : APIObject, IEnumerable<Element>
    {
        private readonly List<Element> items = new List<Element>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(Element element)
        {
            if (items.Contains(element))
            {
                return false;
            }
            items.Add(element);
            return true;
        }

        public bool Contains(Element element) => items.Contains(element);
        public void Clear() => items.Clear();
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A part of an element; the stand-in holds none.</summary>
    public class Subelement : APIObject
    {
        public Subelement(Element element, Reference reference)
        {
            Element = element;
            this.reference = reference;
        }

        private readonly Reference reference;

        public Element Element { get; }

        public Reference GetReference() => reference;
    }

    public class WorksetId : ElementId
    {
        public WorksetId(int id) : base(id) { }
    }

    /// <summary>A file an element refers to.</summary>
    public class ExternalFileReference : APIObject
    {
        public ExternalFileReference(string path)
        {
            Path = new FilePath(path);
        }

        public ModelPath Path { get; }

        public ModelPath GetAbsolutePath() => Path;

        public ModelPath GetPath() => Path;

        /// <summary>
        /// Always RevitLink in this stub, whatever the path points to, whereas Revit reports the
        /// reference's actual type, such as a CAD link.
        /// </summary>
        public ExternalFileReferenceType ExternalFileReferenceType => ExternalFileReferenceType.RevitLink;
    }

    public enum ExternalFileReferenceType
    {
        CADLink = 0,
        RevitLink = 3,
    }

    /// <summary>A path to a model.</summary>
    public class ModelPath : APIObject
    {
        protected ModelPath(string path)
        {
            UserVisiblePath = path ?? string.Empty;
        }

        internal string UserVisiblePath { get; }

        public bool Empty => UserVisiblePath.Length == 0;

        /// <summary>
        /// Fixed to false here; Revit reports whether the path is a server path.
        /// </summary>
        public bool ServerPath => false;

        public override string ToString() => UserVisiblePath;
    }

    public class FilePath : ModelPath
    {
        public FilePath(string path) : base(path) { }
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path?.UserVisiblePath ?? string.Empty;

        public static ModelPath ConvertUserVisiblePathToModelPath(string path) => new FilePath(path);
    }
}
