// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// An in-memory store of elements. Ids are assigned on add; changes need an open transaction
    /// (except through the stand-in host hooks AddElement / the model reader).
    /// </summary>
    public class Document : APIObject
    {
        private readonly List<Element> elements = new List<Element>();
        private readonly Dictionary<long, Element> byId = new Dictionary<long, Element>();
        private readonly Dictionary<string, Element> byUniqueId = new Dictionary<string, Element>();
        private readonly Dictionary<ElementTypeGroup, ElementId> defaultTypes = new Dictionary<ElementTypeGroup, ElementId>();
        private long nextId = 100000;
        private bool closed;

        /// <summary>Stand-in host hook: an empty project document.</summary>
        public Document(Application application, string title, string pathName = "")
        {
            Application = application;
            Title = title ?? string.Empty;
            PathName = pathName ?? string.Empty;
            Create = new Autodesk.Revit.Creation.Document(this);
            Settings = new Settings(this);
            Transactions = new TransactionStack(this);
            application?.AddDocument(this);
        }

        public Application Application { get; }

        public string Title { get; set; }

        public string PathName { get; set; }

        public bool IsLinked { get; set; }

        public bool IsFamilyDocument { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsWorkshared { get; set; }

        public bool IsValidObject => !closed;

        public bool IsModifiable => Transactions.IsModifiable;

        public bool IsModified { get; internal set; }

        public Autodesk.Revit.Creation.Document Create { get; }

        public Settings Settings { get; }

        public DisplayUnit DisplayUnitSystem { get; set; } = DisplayUnit.IMPERIAL;

        public FamilyManager FamilyManager { get; } = new FamilyManager();

        public ProjectLocation ActiveProjectLocation { get; set; } = new ProjectLocation();

        /// <summary>The active view; set by UIApplication.ActivateView or the model file.</summary>
        public View ActiveView { get; set; }

        public PhaseArray Phases
        {
            get
            {
                var array = new PhaseArray();
                foreach (Phase p in elements.OfType<Phase>())
                {
                    array.Append(p);
                }
                return array;
            }
        }

        internal TransactionStack Transactions { get; }

        /// <summary>Every element the document holds, in the order added.</summary>
        internal IEnumerable<Element> AllElements => elements;

        /// <summary>Stand-in host hook: how many elements the document holds.</summary>
        public int ElementCount => elements.Count;

        /// <summary>Stand-in host hook: every element, in the order added.</summary>
        public IList<Element> GetAllElements() => elements.ToList();

        // ----- lookup -----

        public Element GetElement(ElementId id)
        {
            if (id == null)
            {
                return null;
            }
            return byId.TryGetValue(id.Value, out Element e) ? e : null;
        }

        public Element GetElement(string uniqueId)
        {
            if (uniqueId == null)
            {
                return null;
            }
            return byUniqueId.TryGetValue(uniqueId, out Element e) ? e : null;
        }

        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public ElementId GetDefaultElementTypeId(ElementTypeGroup defaultTypeId) =>
            defaultTypes.TryGetValue(defaultTypeId, out ElementId id) ? id : ElementId.InvalidElementId;

        public void SetDefaultElementTypeId(ElementTypeGroup defaultTypeId, ElementId typeId)
        {
            defaultTypes[defaultTypeId] = typeId;
        }

        public ElementId GetDefaultFamilyTypeId(ElementId familyCategoryId) =>
            elements.OfType<FamilySymbol>().FirstOrDefault(s => s.CategoryId == familyCategoryId)?.Id ?? ElementId.InvalidElementId;

        // ----- adding and deleting -----

        /// <summary>
        /// Stand-in host hook: adds an element without a transaction (model reader, tests). Keeps the element's id
        /// when it has a valid one not yet used; otherwise assigns the next free id.
        /// </summary>
        public T AddElement<T>(T element) where T : Element
        {
            ElementId id = element.Id;
            if (id == null || id == ElementId.InvalidElementId || byId.ContainsKey(id.Value))
            {
                id = new ElementId(nextId++);
            }
            else if (id.Value >= nextId)
            {
                nextId = id.Value + 1;
            }
            element.Attach(this, id);
            elements.Add(element);
            byId[id.Value] = element;
            byUniqueId[element.UniqueId] = element;
            if (element.Location != null)
            {
                element.Location.Owner = element;
            }
            Transactions.RecordAdded(element);
            return element;
        }

        /// <summary>Adds an element created by an API call; needs an open transaction.</summary>
        internal T AddNew<T>(T element) where T : Element
        {
            RequireModifiable();
            return AddElement(element);
        }

        internal Element CopyElement(Element source)
        {
            var copy = (Element)ElementCopier.ShallowCopy(source);
            copy.Id = ElementId.InvalidElementId;
            copy.UniqueId = Guid.NewGuid().ToString() + "-00000000";
            ElementCopier.RebindParameters(copy);
            return AddNew(copy);
        }

        public ElementId Delete(ElementId elementId)
        {
            ICollection<ElementId> deleted = Delete(new List<ElementId> { elementId });
            return deleted.FirstOrDefault() ?? ElementId.InvalidElementId;
        }

        /// <summary>Deletes the elements and the elements that depend on them; answers every deleted id.</summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            RequireModifiable();
            var toDelete = new List<Element>();
            var queue = new Queue<ElementId>(elementIds);
            while (queue.Count > 0)
            {
                ElementId id = queue.Dequeue();
                Element e = GetElement(id);
                if (e == null)
                {
                    if (elementIds.Contains(id))
                    {
                        throw new Autodesk.Revit.Exceptions.ArgumentException("The element " + id + " is not in the document.");
                    }
                    continue;
                }
                if (toDelete.Contains(e))
                {
                    continue;
                }
                toDelete.Add(e);
                foreach (Element dependent in elements.Where(x => x.DependsOn().Contains(e.Id)))
                {
                    queue.Enqueue(dependent.Id);
                }
            }
            foreach (Element e in toDelete)
            {
                RemoveElement(e);
            }
            return toDelete.Select(e => e.Id).ToList();
        }

        internal void RemoveElement(Element e)
        {
            elements.Remove(e);
            byId.Remove(e.Id.Value);
            byUniqueId.Remove(e.UniqueId);
            e.Invalidate();
            Transactions.RecordDeleted(e);
        }

        /// <summary>
        /// Does nothing in this stub; in Revit, Regenerate updates the model's geometry and
        /// dependent values after changes.
        /// </summary>
        public void Regenerate() { }

        public bool Close() => Close(false);

        /// <summary>
        /// saveModified is ignored here, and nothing is saved; in Revit, passing true saves the
        /// changes before the document closes.
        /// </summary>
        public bool Close(bool saveModified)
        {
            Application?.CloseDocument(this);
            closed = true;
            return true;
        }

        /// <summary>
        /// This stub writes no file and only clears IsModified; Revit's Save writes the document to
        /// its file.
        /// </summary>
        public void Save() { IsModified = false; }

        /// <summary>
        /// This stub writes no file: it only records the new path and clears IsModified, whereas
        /// Revit saves the document to that path.
        /// </summary>
        public void SaveAs(string filepath)
        {
            PathName = filepath;
            IsModified = false;
        }

        /// <summary>Writes nothing; answers without error so callers can go on.</summary>
        public void ExportImage(ImageExportOptions options) { }

        public Document EditFamily(Family loadedFamily)
        {
            var familyDoc = loadedFamily.FamilyDocument ?? new Document(Application, loadedFamily.Name + ".rfa") { IsFamilyDocument = true };
            return familyDoc;
        }

        /// <summary>
        /// Loads nothing and always gives null in this stub; in Revit, this loads the family
        /// document into targetDocument and returns the loaded Family.
        /// </summary>
        public Family LoadFamily(Document targetDocument) => null;

        public Units GetUnits() => new Units(DisplayUnitSystem == DisplayUnit.METRIC ? UnitSystem.Metric : UnitSystem.Imperial);

        // ----- transactions and change tracking -----

        /// <summary>Throws when no transaction is open, as a real model would.</summary>
        internal void RequireModifiable()
        {
            if (!IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
            }
        }

        internal void MarkModified(Element element)
        {
            if (element != null && element.Document == this)
            {
                Transactions.RecordModified(element);
                IsModified = true;
            }
        }

        internal void RestoreElements(List<Element> snapshotElements, long snapshotNextId)
        {
            var keep = new HashSet<Element>(snapshotElements);
            foreach (Element e in elements.Where(e => !keep.Contains(e)).ToList())
            {
                e.Invalidate();
            }
            elements.Clear();
            byId.Clear();
            byUniqueId.Clear();
            foreach (Element e in snapshotElements)
            {
                elements.Add(e);
                byId[e.Id.Value] = e;
                byUniqueId[e.UniqueId] = e;
                e.Revalidate();
            }
            nextId = snapshotNextId;
        }

        internal List<Element> ElementListCopy() => elements.ToList();

        internal long NextId => nextId;

        public override string ToString() => "Document '" + Title + "'";
    }

    /// <summary>Copies elements for duplication and snapshots.</summary>
    internal static class ElementCopier
    {
        private static readonly Func<object, object> MemberwiseCloneCall =
            (Func<object, object>)Delegate.CreateDelegate(
                typeof(Func<object, object>),
                typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic));

        internal static object ShallowCopy(object source)
        {
            object copy = MemberwiseCloneCall(source);
            foreach (System.Reflection.FieldInfo f in StateSnapshot.FieldsOf(source.GetType()))
            {
                object v = f.GetValue(copy);
                if (StateSnapshot.IsCopiedCollection(v))
                {
                    f.SetValue(copy, Activator.CreateInstance(v.GetType(), v));
                }
                else if (v is Location loc)
                {
                    var locCopy = (Location)MemberwiseCloneCall(loc);
                    f.SetValue(copy, locCopy);
                }
            }
            return copy;
        }

        /// <summary>Gives a copied element its own parameter objects.</summary>
        internal static void RebindParameters(Element copy)
        {
            List<Parameter> list = copy.ParameterList;
            for (int i = 0; i < list.Count; i++)
            {
                Parameter old = list[i];
                var p = new Parameter(copy, old.Definition, old.StorageType, old.Id) { ReadOnly = old.ReadOnly, UserModifiable = old.UserModifiable };
                p.Restore(old.RawValue, old.RawHasValue, old.ValueString);
                list[i] = p;
            }
            if (copy.Location != null)
            {
                copy.Location.Owner = copy;
            }
        }
    }

    /// <summary>Element categories of a document, created on demand from BuiltInCategory.</summary>
    public class Category : APIObject
    {
        private static readonly Dictionary<string, string> NameOverrides = new Dictionary<string, string>
        {
            { "OST_GenericModel", "Generic Models" },
            { "OST_RvtLinks", "RVT Links" },
            { "OST_VolumeOfInterest", "Scope Boxes" },
            { "OST_SpecialityEquipment", "Specialty Equipment" },
            { "OST_StairsRailing", "Railings" },
            { "OST_DuctCurves", "Ducts" },
            { "OST_PipeCurves", "Pipes" },
            { "OST_CableTray", "Cable Trays" },
            { "OST_Conduit", "Conduits" },
            { "OST_CurtainWallPanels", "Curtain Panels" },
            { "OST_MEPSpaces", "Spaces" },
            { "OST_SectionBox", "Section Boxes" },
            { "OST_ElectricalCircuit", "Electrical Circuits" },
            { "OST_PipingSystem", "Piping Systems" },
            { "OST_DuctSystem", "Duct Systems" },
            { "OST_Viewers", "Views" },
        };

        private Category(ElementId id, string name, CategoryType type)
        {
            Id = id;
            Name = name;
            CategoryType = type;
        }

        public ElementId Id { get; }

        public string Name { get; set; }

        public CategoryType CategoryType { get; set; }

        public Category Parent { get; set; }

        public bool CanAddSubcategory => CategoryType == CategoryType.Model || CategoryType == CategoryType.Annotation;

        public bool IsTagCategory => BuiltInCategory.ToString().EndsWith("Tags", StringComparison.Ordinal);

        public bool IsCuttable { get; set; }

        public bool HasMaterialQuantities => CategoryType == CategoryType.Model;

        public BuiltInCategory BuiltInCategory => Enum.IsDefined(typeof(BuiltInCategory), (int)Id.Value) ? (BuiltInCategory)(int)Id.Value : BuiltInCategory.INVALID;

        public Color LineColor { get; set; } = new Color(0, 0, 0);

        public Material Material { get; set; }

        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();

        /// <summary>
        /// Always true in this stub; in Revit, the answer depends on the category and the view.
        /// </summary>
        public bool get_AllowsVisibilityControl(View view) => true;

        public bool get_Visible(View view) => view == null || !view.GetCategoryHidden(Id);

        public void set_Visible(View view, bool visible) => view?.SetCategoryHidden(Id, !visible);

        public static Category GetCategory(Document document, BuiltInCategory categoryId) => GetCategory(document, new ElementId(categoryId));

        public static Category GetCategory(Document document, ElementId categoryId)
        {
            if (categoryId == null || categoryId == ElementId.InvalidElementId)
            {
                return null;
            }
            return document.Settings.Categories.Find(categoryId) ?? document.Settings.Categories.Add(Create(categoryId));
        }

        internal static Category Create(ElementId id)
        {
            var bic = (BuiltInCategory)(int)id.Value;
            string enumName = Enum.IsDefined(typeof(BuiltInCategory), bic) ? bic.ToString() : null;
            string name = enumName == null ? "Category " + id : NameFor(enumName);
            return new Category(id, name, TypeFor(enumName));
        }

        private static string NameFor(string enumName)
        {
            if (NameOverrides.TryGetValue(enumName, out string name))
            {
                return name;
            }
            string core = enumName.StartsWith("OST_", StringComparison.Ordinal) ? enumName.Substring(4) : enumName;
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < core.Length; i++)
            {
                if (i > 0 && char.IsUpper(core[i]) && !char.IsUpper(core[i - 1]))
                {
                    sb.Append(' ');
                }
                sb.Append(core[i]);
            }
            return sb.ToString();
        }

        private static CategoryType TypeFor(string enumName)
        {
            if (enumName == null)
            {
                return CategoryType.Model;
            }
            if (enumName.EndsWith("Tags", StringComparison.Ordinal))
            {
                return CategoryType.Annotation;
            }
            switch (enumName)
            {
                case "OST_Dimensions":
                case "OST_TextNotes":
                case "OST_Grids":
                case "OST_Levels":
                case "OST_SpotElevations":
                case "OST_SpotCoordinates":
                case "OST_Viewers":
                case "OST_Viewports":
                case "OST_TitleBlocks":
                case "OST_RevisionClouds":
                case "OST_LegendComponents":
                case "OST_VolumeOfInterest":
                case "OST_SectionBox":
                    return CategoryType.Annotation;
                case "OST_Views":
                case "OST_Sheets":
                case "OST_Schedules":
                case "OST_Materials":
                case "OST_ElectricalCircuit":
                case "OST_PipingSystem":
                case "OST_DuctSystem":
                case "OST_PipeSystem":
                    return CategoryType.Internal;
                default:
                    return CategoryType.Model;
            }
        }

        public override bool Equals(object obj) => obj is Category c && c.Id == Id;

        public override int GetHashCode() => Id.GetHashCode();
    }

    /// <summary>A map of categories by name.</summary>
    public class CategoryNameMap : APIObject, IEnumerable<Category>
    {
        private readonly List<Category> items = new List<Category>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(string key) => items.Any(c => c.Name == key);
        public Category get_Item(string key) => items.FirstOrDefault(c => c.Name == key);
        /// <summary>
        /// The key argument is ignored: the category is stored as given and later found by its own
        /// Name, whereas Revit's map stores it under the key.
        /// </summary>
        public void Insert(string key, Category item) => items.Add(item);
        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>All categories of a document. Every BuiltInCategory is present from the start.</summary>
    public class Categories : APIObject, IEnumerable<Category>
    {
        private readonly List<Category> items = new List<Category>();

        internal Categories()
        {
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
            {
                if (bic != BuiltInCategory.INVALID)
                {
                    items.Add(Category.Create(new ElementId(bic)));
                }
            }
        }

        public int Size => items.Count;

        public bool IsEmpty => items.Count == 0;

        public Category this[string name] => items.FirstOrDefault(c => c.Name == name);

        public Category this[BuiltInCategory category] => Find(new ElementId(category));

        public bool Contains(string name) => items.Any(c => c.Name == name);

        internal Category Find(ElementId id) => items.FirstOrDefault(c => c.Id == id);

        internal Category Add(Category category)
        {
            items.Add(category);
            return category;
        }

        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>Document settings.</summary>
    public class Settings : APIObject
    {
        internal Settings(Document document)
        {
            Categories = new Categories();
        }

        public Categories Categories { get; }
    }

    /// <summary>Units of a document; only the system is held.</summary>
    public class Units : APIObject
    {
        public Units(UnitSystem unitSystem)
        {
            UnitSystem = unitSystem;
        }

        public UnitSystem UnitSystem { get; }

        /// <summary>
        /// This stub ignores specTypeId and always gives fresh default options; Revit gives the
        /// format options the document holds for that spec.
        /// </summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => new FormatOptions();
    }

    /// <summary>The open documents of an application.</summary>
    public class DocumentSet : APIObject, IEnumerable<Document>
    {
        private readonly List<Document> items = new List<Document>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Document item) => items.Contains(item);
        public bool Insert(Document item)
        {
            if (items.Contains(item))
            {
                return false;
            }
            items.Add(item);
            return true;
        }

        public bool Erase(Document item) => items.Remove(item);
        public IEnumerator<Document> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A project phase.</summary>
    public class Phase : Element
    {
    }

    public class PhaseArray : APIObject, IEnumerable<Phase>
    {
        private readonly List<Phase> items = new List<Phase>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Phase this[int index] => items[index];
        public void Append(Phase phase) => items.Add(phase);
        public IEnumerator<Phase> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A project location with its position.</summary>
    public class ProjectLocation : Element
    {
        public ProjectPosition Position { get; set; } = new ProjectPosition(0, 0, 0, 0);

        /// <summary>
        /// The point is ignored and the one stored Position is returned; Revit computes the
        /// position at the given point.
        /// </summary>
        public ProjectPosition GetProjectPosition(XYZ point) => Position;

        public void SetProjectPosition(XYZ point, ProjectPosition position)
        {
            Position = position;
        }

        /// <summary>
        /// Always the identity in this stub; in Revit, the transform follows the location's
        /// position and rotation.
        /// </summary>
        public Transform GetTotalTransform() => Transform.Identity;
    }

    public class ProjectPosition : APIObject
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest;
            NorthSouth = northSouth;
            Elevation = elevation;
            Angle = angle;
        }

        public double EastWest { get; set; }
        public double NorthSouth { get; set; }
        public double Elevation { get; set; }
        public double Angle { get; set; }
    }

    /// <summary>The family manager of a family document; holds types only.</summary>
    public class FamilyManager : APIObject
    {
        private readonly List<FamilyType> types = new List<FamilyType>();

        public FamilyType CurrentType { get; set; }

        public FamilyTypeSet Types
        {
            get
            {
                var set = new FamilyTypeSet();
                foreach (FamilyType t in types)
                {
                    set.Insert(t);
                }
                return set;
            }
        }

        public FamilyParameterSet Parameters { get; } = new FamilyParameterSet();

        public FamilyType NewType(string typeName)
        {
            var t = new FamilyType(typeName);
            types.Add(t);
            CurrentType = t;
            return t;
        }

        /// <summary>
        /// Always null in this stub, so no element parameter is ever reported as associated; Revit
        /// returns the family parameter the element parameter is linked to, or null when there is
        /// none.
        /// </summary>
        public FamilyParameter GetAssociatedFamilyParameter(Parameter elementParameter) => null;

        public FamilyParameter get_Parameter(string name) => Parameters.Cast<FamilyParameter>().FirstOrDefault(p => p.Definition.Name == name);
    }

    public class FamilyType : APIObject
    {
        public FamilyType(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class FamilyTypeSet : APIObject, IEnumerable<FamilyType>
    {
        private readonly List<FamilyType> items = new List<FamilyType>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(FamilyType item)
        {
            items.Add(item);
            return true;
        }

        public IEnumerator<FamilyType> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A parameter of a family document. Holds an internal parameter reached by reflection (getParameter).</summary>
    public class FamilyParameter : APIObject
    {
        private readonly Parameter parameter;

        public FamilyParameter(Parameter parameter)
        {
            this.parameter = parameter;
        }

        public Definition Definition => parameter.Definition;
        public StorageType StorageType => parameter.StorageType;
        public ElementId Id => parameter.Id;
        public bool IsShared => parameter.IsShared;
        public bool IsInstance { get; set; }
        public Guid GUID => parameter.GUID;

        private Parameter getParameter() => parameter;
    }

    public class FamilyParameterSet : APIObject, IEnumerable<FamilyParameter>
    {
        private readonly List<FamilyParameter> items = new List<FamilyParameter>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(FamilyParameter item)
        {
            items.Add(item);
            return true;
        }

        public IEnumerator<FamilyParameter> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A color (red, green, blue bytes).</summary>
    public class Color : APIObject
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        /// <summary>
        /// Always true in this stub, even for InvalidColorValue, which is plain black here; in
        /// Revit, that value reports IsValid as false.
        /// </summary>
        public bool IsValid => true;

        public static Color InvalidColorValue => new Color(0, 0, 0);
    }

    public class ColorWithTransparency : APIObject
    {
        public ColorWithTransparency() : this(0, 0, 0, 0) { }

        public ColorWithTransparency(uint red, uint green, uint blue, uint transparency)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Transparency = transparency;
        }

        public uint Red { get; set; }
        public uint Green { get; set; }
        public uint Blue { get; set; }
        public uint Transparency { get; set; }
        public Color GetColor() => new Color((byte)Red, (byte)Green, (byte)Blue);
        public uint GetTransparency() => Transparency;
    }

    /// <summary>A material.</summary>
    public class Material : Element
    {
        public Color Color { get; set; } = new Color(128, 128, 128);
        public string MaterialClass { get; set; } = string.Empty;
    }
}
