// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    // ----- host objects -----

    public class HostObject : Element
    {
        /// <summary>Ids of the inserts (doors, windows, openings) hosted by this element.</summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
        {
            if (Document == null)
            {
                return new List<ElementId>();
            }
            // In this stub, includeShadows, includeEmbeddedWalls and includeSharedEmbeddedInserts
            // are ignored. Only family instances hosted here are returned, plus openings when
            // addRectOpenings is set. Revit also returns embedded walls and shared inserts when
            // those flags ask for them.
            return Document.AllElements
                .Where(e => (e is FamilyInstance fi && fi.HostId == Id) || (addRectOpenings && e is Opening o && o.HostId == Id))
                .Select(e => e.Id)
                .ToList();
        }

        /// <summary>Stand-in host hook: side-face references (exterior, interior) given by the model file.</summary>
        public IList<Reference> ExteriorFaceReferences { get; set; } = new List<Reference>();

        public IList<Reference> InteriorFaceReferences { get; set; } = new List<Reference>();

        public IList<ElementId> GetDependentElementsOfHost() => FindInserts(true, false, false, false);
    }

    public class HostObjAttributes : ElementType
    {
        public CompoundStructure CompoundStructure { get; set; }

        public CompoundStructure GetCompoundStructure() => CompoundStructure;

        public void SetCompoundStructure(CompoundStructure structure) => CompoundStructure = structure;
    }

    /// <summary>The layers of a wall, floor, ceiling or roof type.</summary>
    public class CompoundStructure : APIObject
    {
        private readonly List<double> widths;

        public CompoundStructure(IEnumerable<double> layerWidths, int firstCoreLayerIndex, int lastCoreLayerIndex)
        {
            widths = layerWidths.ToList();
            FirstCoreLayerIndex = firstCoreLayerIndex;
            LastCoreLayerIndex = lastCoreLayerIndex;
        }

        private int FirstCoreLayerIndex { get; }
        private int LastCoreLayerIndex { get; }

        public int LayerCount => widths.Count;
        public double GetWidth() => widths.Sum();
        public double GetLayerWidth(int layerIdx) => widths[layerIdx];
        public int GetFirstCoreLayerIndex() => FirstCoreLayerIndex;
        public int GetLastCoreLayerIndex() => LastCoreLayerIndex;
        public int GetCoreBoundaryLayerIndex(ShellLayerType shellLayerType) =>
            shellLayerType == ShellLayerType.Exterior ? FirstCoreLayerIndex : LastCoreLayerIndex;
        /// <summary>
        /// This is always false in this stub, whereas Revit reports true for a vertically compound
        /// structure.
        /// </summary>
        public bool IsVerticallyCompound => false;
    }

    public class Wall : HostObject
    {
        public WallType WallType
        {
            get => Document?.GetElement(GetTypeId()) as WallType;
            set => ChangeTypeId(value.Id);
        }

        /// <summary>The width: the type's unless the model file gives one.</summary>
        public double Width
        {
            get => WidthOverride ?? WallType?.Width ?? 0;
            set => WidthOverride = value;
        }

        internal double? WidthOverride { get; set; }

        public bool Flipped { get; set; }

        /// <summary>
        /// The exterior direction: the location line's direction turned counter-clockwise in plan (walls drawn
        /// clockwise face outward), negated when flipped.
        /// </summary>
        public XYZ Orientation
        {
            get
            {
                if (OrientationOverride != null)
                {
                    return Flipped ? OrientationOverride.Negate() : OrientationOverride;
                }
                if (Location is LocationCurve lc && lc.Curve is Line line)
                {
                    XYZ d = line.Direction;
                    var o = new XYZ(-d.Y, d.X, 0).Normalize();
                    return Flipped ? o.Negate() : o;
                }
                return XYZ.BasisY;
            }
        }

        internal XYZ OrientationOverride { get; set; }

        public CurtainGrid CurtainGrid { get; set; }

        public ElementId StackedWallOwnerId { get; set; } = ElementId.InvalidElementId;

        public bool IsStackedWall { get; set; }

        public bool IsStackedWallMember => StackedWallOwnerId != ElementId.InvalidElementId;

        public WallCrossSection CrossSection { get; set; } = WallCrossSection.Vertical;

        public bool StructuralUsage { get; set; }

        public void Flip()
        {
            Document?.RequireModifiable();
            Flipped = !Flipped;
            Document?.MarkModified(this);
        }

        /// <summary>A wall of the document's first wall type, 10 high (the stand-in's default) on its level.</summary>
        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural)
        {
            var wall = new Wall { Location = new LocationCurve(curve), LevelId = levelId, StructuralUsage = structural };
            wall.CategoryId = new ElementId(BuiltInCategory.OST_Walls);
            WallType type = document.AllElements.OfType<WallType>().FirstOrDefault();
            if (type != null)
            {
                wall.SetTypeId(type.Id);
            }
            wall.EnsureBuiltIn(BuiltInParameter.WALL_USER_HEIGHT_PARAM, "Unconnected Height", StorageType.Double, 10.0);
            wall.EnsureBuiltIn(BuiltInParameter.WALL_BASE_OFFSET, "Base Offset", StorageType.Double, 0.0);
            wall.AddPhaseParameters();
            return document.AddNew(wall);
        }

        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            Wall wall = Create(document, curve, levelId, structural);
            wall.SetTypeId(wallTypeId);
            wall.Flipped = flip;
            wall.EnsureBuiltIn(BuiltInParameter.WALL_USER_HEIGHT_PARAM, "Unconnected Height", StorageType.Double, height);
            wall.EnsureBuiltIn(BuiltInParameter.WALL_BASE_OFFSET, "Base Offset", StorageType.Double, offset);
            return wall;
        }

        /// <summary>The solid a straight wall given no geometry gets (see ComputedSolid).</summary>
        protected override List<GeometryObject> ComputedGeometry()
        {
            Solid solid = ComputedSolid();
            return solid == null ? null : new List<GeometryObject> { solid };
        }

        protected override BoundingBoxXYZ ComputedBoundingBox() => ComputedSolid()?.GetBoundingBox() ?? base.ComputedBoundingBox();

        /// <summary>
        /// The plainest solid of a straight wall given no geometry: a box along its location line, as wide as the
        /// wall and as high as its height parameter above its base offset, with a rectangular opening through it for
        /// each door or window it hosts. An opening is centred on the instance's location and rises from it; it is as
        /// wide as the symbol's plan diagonal and as high as the symbol's box (5 by 5 for a symbol without a box, the
        /// width the legend command takes then). Faces and edges carry references (SURFACE:n, LINEAR:n).
        /// </summary>
        private Solid ComputedSolid()
        {
            double height = get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM)?.AsDouble() ?? 0;
            // A wall whose location is an arc, or anything other than a straight line, gets no
            // computed solid here and so no computed geometry. Revit gives geometry for curved
            // walls too.
            if (Document == null || Geometry?.Count > 0 || !(Location is LocationCurve lc) || !(lc.Curve is Line line) || Width <= 0 || height <= 0)
            {
                return null;
            }
            XYZ start = line.GetEndPoint(0), along = line.Direction, across = new XYZ(-along.Y, along.X, 0).Normalize();
            double length = line.Length, half = Width / 2;
            double z0 = start.Z + (get_Parameter(BuiltInParameter.WALL_BASE_OFFSET)?.AsDouble() ?? 0), z1 = z0 + height;
            // A point at distance u along the line, height z, on side s (-1 or 1) of the wall.
            XYZ P(double u, double z, int s) => new XYZ(start.X + along.X * u + across.X * half * s, start.Y + along.Y * u + across.Y * half * s, z);

            var openings = new List<(double a, double b, double c, double e)>();
            foreach (FamilyInstance fi in FindInserts(false, false, false, false).Select(Document.GetElement).OfType<FamilyInstance>())
            {
                long category = fi.CategoryId.Value;
                if ((category != (long)BuiltInCategory.OST_Doors && category != (long)BuiltInCategory.OST_Windows) || !(fi.Location is LocationPoint lp))
                {
                    continue;
                }
                BoundingBoxXYZ box = fi.Symbol?.get_BoundingBox(null);
                double w = box == null ? 5 : new XYZ(box.Min.X, box.Min.Y, 0).DistanceTo(new XYZ(box.Max.X, box.Max.Y, 0));
                double h = box == null ? 5 : box.Max.Z - box.Min.Z;
                double u = (lp.Point - start).DotProduct(along);
                var o = (a: Math.Max(0, u - w / 2), b: Math.Min(length, u + w / 2), c: Math.Max(z0, lp.Point.Z), e: Math.Min(z1, lp.Point.Z + h));
                if (o.a < o.b && o.c < o.e)
                {
                    openings.Add(o);
                }
            }

            var faces = new List<Face>();
            var edges = new List<Edge>();
            void AddFace(XYZ origin, XYZ x, XYZ y, double width, double depth, double? area = null) => faces.Add(new PlanarFace(origin, x, y)
            {
                ParameterBox = new BoundingBoxUV(0, 0, width, depth),
                Area = area ?? width * depth,
                Reference = Reference.CreateSubReference(this, ElementReferenceType.REFERENCE_TYPE_SURFACE, faces.Count + 1),
            });
            void AddEdge(XYZ p, XYZ q) => edges.Add(new Edge(Line.CreateBound(p, q))
            {
                Reference = Reference.CreateSubReference(this, ElementReferenceType.REFERENCE_TYPE_LINEAR, edges.Count + 1),
            });
            // The parts of the bottom (or top) edge that no opening touches.
            IEnumerable<(double from, double to)> Uncut(double z)
            {
                double from = 0;
                foreach (var o in openings.Where(o => o.c == z || o.e == z).OrderBy(o => o.a))
                {
                    if (o.a > from)
                    {
                        yield return (from, o.a);
                    }
                    from = Math.Max(from, o.b);
                }
                if (from < length)
                {
                    yield return (from, length);
                }
            }

            double sideArea = length * height - openings.Sum(o => (o.b - o.a) * (o.e - o.c));
            AddFace(P(0, z0, -1), along, XYZ.BasisZ, length, height, sideArea);
            AddFace(P(length, z0, 1), along.Negate(), XYZ.BasisZ, length, height, sideArea);
            AddFace(P(0, z1, -1), along, across, length, Width);
            AddFace(P(0, z0, 1), along, across.Negate(), length, Width);
            AddFace(P(0, z0, 1), across.Negate(), XYZ.BasisZ, Width, height);
            AddFace(P(length, z0, -1), across, XYZ.BasisZ, Width, height);
            var corners = new List<(double u, double z)> { (0, z0), (0, z1), (length, z0), (length, z1) };
            foreach (var o in openings)
            {
                AddFace(P(o.a, o.c, -1), across, XYZ.BasisZ, Width, o.e - o.c);
                AddFace(P(o.b, o.c, 1), across.Negate(), XYZ.BasisZ, Width, o.e - o.c);
                if (o.e < z1)
                {
                    AddFace(P(o.a, o.e, 1), along, across.Negate(), o.b - o.a, Width);
                }
                if (o.c > z0)
                {
                    AddFace(P(o.a, o.c, -1), along, across, o.b - o.a, Width);
                }
                corners.AddRange(new[] { (o.a, o.c), (o.b, o.c), (o.a, o.e), (o.b, o.e) });
            }
            foreach (int s in new[] { -1, 1 })
            {
                foreach (double z in new[] { z0, z1 })
                {
                    foreach ((double from, double to) in Uncut(z))
                    {
                        AddEdge(P(from, z, s), P(to, z, s));
                    }
                }
                AddEdge(P(0, z0, s), P(0, z1, s));
                AddEdge(P(length, z0, s), P(length, z1, s));
                foreach (var o in openings)
                {
                    AddEdge(P(o.a, o.c, s), P(o.a, o.e, s));
                    AddEdge(P(o.b, o.c, s), P(o.b, o.e, s));
                    if (o.e < z1)
                    {
                        AddEdge(P(o.a, o.e, s), P(o.b, o.e, s));
                    }
                    if (o.c > z0)
                    {
                        AddEdge(P(o.a, o.c, s), P(o.b, o.c, s));
                    }
                }
            }
            foreach ((double u, double z) in corners)
            {
                AddEdge(P(u, z, -1), P(u, z, 1));
            }
            return new Solid(faces, edges) { Volume = sideArea * Width };
        }
    }

    public class WallType : HostObjAttributes
    {
        public WallKind Kind { get; set; } = WallKind.Basic;

        public double Width { get; set; }

        public WallFunction Function { get; set; } = WallFunction.Interior;
    }

    public enum WallFunction
    {
        Interior = 0,
        Exterior = 1,
        Foundation = 2,
        Retaining = 3,
        Soffit = 4,
        CoreShaft = 5,
    }

    public class WallFoundation : Element
    {
        public ElementId WallId { get; set; } = ElementId.InvalidElementId;
    }

    public class CeilingAndFloor : HostObject
    {
    }

    public class Floor : CeilingAndFloor
    {
        public FloorType FloorType
        {
            get => Document?.GetElement(GetTypeId()) as FloorType;
            set => ChangeTypeId(value.Id);
        }
    }

    public class Ceiling : CeilingAndFloor
    {
    }

    public class FloorType : HostObjAttributes
    {
        public bool IsFoundationSlab { get; set; }
    }

    public class CeilingType : HostObjAttributes
    {
    }

    public class RoofBase : HostObject
    {
        public RoofType RoofType
        {
            get => Document?.GetElement(GetTypeId()) as RoofType;
            set => ChangeTypeId(value.Id);
        }
    }

    public class FootPrintRoof : RoofBase
    {
    }

    public class RoofType : HostObjAttributes
    {
    }

    public class Opening : Element
    {
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;

        public Element Host => Document?.GetElement(HostId);

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(new[] { HostId });
    }

    // ----- families and instances -----

    public class Family : Element
    {
        public Category FamilyCategory => Category;

        /// <summary>Stand-in host hook: the family document EditFamily opens; given by the model file ("document") or a test.</summary>
        public Document FamilyDocument { get; set; }

        public bool IsEditable { get; set; } = true;

        public bool IsInPlace { get; set; }

        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>((Document?.AllElements ?? Enumerable.Empty<Element>()).OfType<FamilySymbol>().Where(s => s.FamilyId == Id).Select(s => s.Id));
    }

    public class FamilySymbol : ElementType
    {
        public ElementId FamilyId { get; set; } = ElementId.InvalidElementId;

        public Family Family => Document?.GetElement(FamilyId) as Family;

        public bool IsActive { get; set; } = true;

        public void Activate()
        {
            Document?.RequireModifiable();
            IsActive = true;
        }

        public new string FamilyName
        {
            get => Family?.Name ?? base.FamilyName;
            set => base.FamilyName = value;
        }
    }

    public class MullionType : FamilySymbol
    {
    }

    public class Instance : Element
    {
        /// <summary>Stand-in host hook: the instance transform; otherwise taken from the location point.</summary>
        public Transform Transform { get; set; }

        public Transform GetTotalTransform()
        {
            if (Transform != null)
            {
                return new Transform(Transform);
            }
            if (Location is LocationPoint lp && lp.Point != null)
            {
                Transform t = Transform.CreateRotation(XYZ.BasisZ, lp.Rotation);
                t.Origin = lp.Point;
                return t;
            }
            return Transform.Identity;
        }

        public Transform GetTransform() => GetTotalTransform();
    }

    public class FamilyInstance : Instance
    {
        private readonly Dictionary<FamilyInstanceReferenceType, List<Reference>> references = new Dictionary<FamilyInstanceReferenceType, List<Reference>>();
        private readonly Dictionary<string, Reference> namedReferences = new Dictionary<string, Reference>();

        public FamilySymbol Symbol
        {
            get => Document?.GetElement(GetTypeId()) as FamilySymbol;
            set => ChangeTypeId(value.Id);
        }

        public ElementId HostId { get; set; } = ElementId.InvalidElementId;

        public Element Host => Document?.GetElement(HostId);

        public ElementId SuperComponentId { get; set; } = ElementId.InvalidElementId;

        public Element SuperComponent => Document?.GetElement(SuperComponentId);

        public MEPModel MEPModel { get; set; }

        public XYZ FacingOrientation { get; set; } = XYZ.BasisY;

        public XYZ HandOrientation { get; set; } = XYZ.BasisX;

        public bool FacingFlipped { get; set; }

        public bool HandFlipped { get; set; }

        public bool Mirrored { get; set; }

        /// <summary>
        /// Both CanFlipFacing and CanFlipHand are always true in this stub. In Revit they depend on
        /// whether the family allows the flip.
        /// </summary>
        public bool CanFlipFacing => true;

        public bool CanFlipHand => true;

        public StructuralType StructuralType { get; set; } = StructuralType.NonStructural;

        public Room Room => Document?.GetElement(RoomId) as Room;

        public ElementId RoomId { get; set; } = ElementId.InvalidElementId;

        public ICollection<ElementId> GetSubComponentIds() =>
            (Document?.AllElements ?? Enumerable.Empty<Element>()).OfType<FamilyInstance>().Where(f => f.SuperComponentId == Id).Select(f => f.Id).ToList();

        /// <summary>Stand-in host hook: adds a reference of a kind (and optionally a name) to the instance.</summary>
        public Reference AddReference(FamilyInstanceReferenceType type, string name = null)
        {
            Reference r = Reference.CreateNamedReference(this, name ?? type.ToString() + ":" + GetReferences(type).Count);
            if (!references.TryGetValue(type, out List<Reference> list))
            {
                list = new List<Reference>();
                references[type] = list;
            }
            list.Add(r);
            if (name != null)
            {
                namedReferences[name] = r;
            }
            return r;
        }

        public IList<Reference> GetReferences(FamilyInstanceReferenceType referenceType) =>
            references.TryGetValue(referenceType, out List<Reference> list) ? list.ToList() : new List<Reference>();

        public Reference GetReferenceByName(string name) => namedReferences.TryGetValue(name, out Reference r) ? r : null;

        public string GetReferenceName(Reference reference) => namedReferences.FirstOrDefault(kv => kv.Value.EqualTo(reference)).Key;

        public FamilyInstanceReferenceType GetReferenceType(Reference reference)
        {
            foreach (KeyValuePair<FamilyInstanceReferenceType, List<Reference>> kv in references)
            {
                if (kv.Value.Any(r => r.EqualTo(reference)))
                {
                    return kv.Key;
                }
            }
            return FamilyInstanceReferenceType.NotAReference;
        }

        /// <summary>
        /// This stub flips without checking for an open transaction and without marking the element
        /// modified. Compare Wall.Flip above, which does both. In Revit, any change to the model
        /// needs an open transaction.
        /// </summary>
        public bool flipFacing()
        {
            FacingFlipped = !FacingFlipped;
            FacingOrientation = FacingOrientation.Negate();
            return true;
        }

        public bool flipHand()
        {
            HandFlipped = !HandFlipped;
            HandOrientation = HandOrientation.Negate();
            return true;
        }

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(new[] { HostId, SuperComponentId });
    }

    public class Mullion : FamilyInstance
    {
        public bool Invisible { get; set; }

        public Curve LocationCurve => (Location as LocationCurve)?.Curve;

        public MullionType MullionType => Document?.GetElement(GetTypeId()) as MullionType;
    }

    public class Panel : FamilyInstance
    {
        public ElementId HostPanelId { get; set; } = ElementId.InvalidElementId;

        public ElementId FindHostPanel() => HostPanelId;
    }

    public class AnnotationSymbol : FamilyInstance
    {
    }

    public class AnnotationSymbolType : FamilySymbol
    {
    }

    // ----- curtain grids -----

    public class CurtainGrid : APIObject
    {
        public List<ElementId> UGridLineIds { get; set; } = new List<ElementId>();
        public List<ElementId> VGridLineIds { get; set; } = new List<ElementId>();
        public List<ElementId> PanelIds { get; set; } = new List<ElementId>();
        public List<ElementId> MullionIds { get; set; } = new List<ElementId>();

        public ICollection<ElementId> GetUGridLineIds() => UGridLineIds.ToList();
        public ICollection<ElementId> GetVGridLineIds() => VGridLineIds.ToList();
        public ICollection<ElementId> GetPanelIds() => PanelIds.ToList();
        public ICollection<ElementId> GetMullionIds() => MullionIds.ToList();
        public int NumULines => UGridLineIds.Count;
        public int NumVLines => VGridLineIds.Count;
    }

    public class CurtainGridLine : Element
    {
        public Curve FullCurve { get; set; }

        /// <summary>
        /// This stub returns the full curve as the only segment. Revit splits a grid line into its
        /// segments and leaves out the ones that were removed.
        /// </summary>
        public CurveArray AllSegmentCurves
        {
            get
            {
                var array = new CurveArray();
                if (FullCurve != null)
                {
                    array.Append(FullCurve);
                }
                return array;
            }
        }

        public bool IsUGridLine { get; set; }
    }

    // ----- links -----

    public class RevitLinkInstance : Instance
    {
        private Document linkDocument;

        /// <summary>Stand-in host hook: the linked document this instance shows.</summary>
        public void SetLinkDocument(Document document)
        {
            linkDocument = document;
        }

        public Document GetLinkDocument() => linkDocument;
    }

    public class RevitLinkType : ElementType
    {
        public bool Loaded { get; set; } = true;

        public static bool IsLoaded(Document document, ElementId typeId) =>
            document.GetElement(typeId) is RevitLinkType t && t.Loaded;

        /// <summary>
        /// This is always false in this stub, whereas Revit reports whether the link type is nested
        /// in another link.
        /// </summary>
        public bool IsNestedLink => false;
    }

    // ----- datums -----

    public class DatumPlane : Element
    {
        private readonly HashSet<string> bubbles = new HashSet<string>();

        /// <summary>A datum's Location is a plain Location, neither a curve nor a point: its line is its curve.</summary>
        public DatumPlane()
        {
            Location = new Location();
        }

        /// <summary>Stand-in host hook: the datum's model curve, also answered in every view.</summary>
        public Curve DatumCurve { get; set; }

        public List<ElementId> MonitoredLinkElementIds { get; set; } = new List<ElementId>();

        /// <summary>
        /// In this stub, extentMode is ignored and the view only matters for levels. Every other
        /// datum gives the same model curve in every view, whereas Revit can keep a different
        /// view-specific extent in each view.
        /// </summary>
        public IList<Curve> GetCurvesInView(DatumExtentType extentMode, View view)
        {
            Curve c = DatumCurve ?? (Location as LocationCurve)?.Curve;
            if (c == null)
            {
                return new List<Curve>();
            }
            if (view != null && this is Level level && c is Line line)
            {
                // A level shows as a horizontal line at its elevation, along the view's right direction.
                XYZ right = view.RightDirection;
                XYZ mid = line.Evaluate(0.5, true);
                XYZ center = new XYZ(mid.X, mid.Y, level.Elevation);
                return new List<Curve> { Line.CreateBound(center - right * (line.Length / 2), center + right * (line.Length / 2)) };
            }
            return new List<Curve> { c.Clone() };
        }

        /// <summary>
        /// This stub ignores extentMode and the view and replaces the single model curve, so the
        /// change shows in every view. Revit can set the curve in just this view.
        /// </summary>
        public void SetCurveInView(DatumExtentType extentMode, View view, Curve curve)
        {
            DatumCurve = curve;
        }

        public bool IsBubbleVisibleInView(DatumEnds datumEnd, View view) => !bubbles.Contains(view.Id + ":" + datumEnd + ":hidden");

        public void ShowBubbleInView(DatumEnds datumEnd, View view) => bubbles.Remove(view.Id + ":" + datumEnd + ":hidden");

        public void HideBubbleInView(DatumEnds datumEnd, View view) => bubbles.Add(view.Id + ":" + datumEnd + ":hidden");

        public bool IsMonitoringLinkElement() => MonitoredLinkElementIds.Count > 0;

        public IList<ElementId> GetMonitoredLinkElementIds() => MonitoredLinkElementIds.ToList();
    }

    public class Grid : DatumPlane
    {
        public Curve Curve => DatumCurve;

        public bool IsCurved => DatumCurve is Arc;
    }

    public class Level : DatumPlane
    {
        public double Elevation { get; set; }

        public double ProjectElevation { get; set; }

        public static Level Create(Document document, double elevation)
        {
            var level = new Level { Elevation = elevation, ProjectElevation = elevation, CategoryId = new ElementId(BuiltInCategory.OST_Levels) };
            return document.AddNew(level);
        }
    }

    public class ReferencePlane : Element
    {
        public XYZ BubbleEnd { get; set; } = XYZ.Zero;
        public XYZ FreeEnd { get; set; } = XYZ.BasisX;
        public XYZ Normal { get; set; } = XYZ.BasisY;
        public Reference GetReference() => new Reference(this);
        public Plane GetPlane() => Plane.CreateByNormalAndOrigin(Normal, BubbleEnd);
    }

    // ----- curves and sketch planes -----

    public class CurveElement : Element
    {
        private Curve geometryCurve;

        public Curve GeometryCurve
        {
            get => geometryCurve ?? (Location as LocationCurve)?.Curve;
            set => geometryCurve = value;
        }

        public CurveElementType CurveElementType { get; set; } = CurveElementType.ModelCurve;

        public Element LineStyle { get; set; }

        public SketchPlane SketchPlane { get; set; }

        /// <summary>
        /// This stub never gives a reference to an arc's centre. Revit gives one for a curve
        /// element that has a centre point.
        /// </summary>
        public ElementId CenterPointReference => ElementId.InvalidElementId;
    }

    /// <summary>A list of model curves.</summary>
    public class ModelCurveArray : APIObject, IEnumerable<ModelCurve>
    {
        private readonly List<ModelCurve> items = new List<ModelCurve>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Append(ModelCurve item) => items.Add(item);
        public IEnumerator<ModelCurve> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class DetailCurve : CurveElement
    {
    }

    public class DetailLine : DetailCurve
    {
    }

    public class ModelCurve : CurveElement
    {
    }

    public class ModelLine : ModelCurve
    {
    }

    public class SketchPlane : Element
    {
        private Plane plane;

        public static SketchPlane Create(Document document, Plane plane) => document.AddNew(new SketchPlane { plane = plane });

        public static SketchPlane Create(Document document, ElementId levelId)
        {
            var level = document.GetElement(levelId) as Level;
            double z = level?.Elevation ?? 0;
            return document.AddNew(new SketchPlane { plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, z)), LevelId = levelId });
        }

        public static SketchPlane Create(Document document, Reference planarFace)
        {
            Element host = document.GetElement(planarFace);
            var face = host?.GetGeometryObjectFromReference(planarFace) as PlanarFace;
            // If the reference does not resolve to a planar face, this stub falls back to a
            // horizontal plane through the origin, whereas Revit rejects the reference with an
            // exception.
            Plane p = face != null
                ? Plane.CreateByOriginAndBasis(face.Origin, face.XVector, face.YVector)
                : Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
            return document.AddNew(new SketchPlane { plane = p });
        }

        public Plane GetPlane() => plane;
    }

    /// <summary>A line style or other graphics style.</summary>
    public class GraphicsStyle : Element
    {
        public Category GraphicsStyleCategory { get; set; }

        public GraphicsStyleType GraphicsStyleType { get; set; }
    }

    public enum GraphicsStyleType
    {
        Projection = 1,
        Cut = 2,
    }

    public class FillPatternElement : Element
    {
        public FillPattern FillPattern { get; set; } = new FillPattern();

        public FillPattern GetFillPattern() => FillPattern;

        /// <summary>
        /// This stub ignores the target and matches on the name alone. Revit looks the name up
        /// within the given fill pattern target.
        /// </summary>
        public static FillPatternElement GetFillPatternElementByName(Document document, FillPatternTarget target, string name) =>
            document.AllElements.OfType<FillPatternElement>().FirstOrDefault(f => f.Name == name);
    }

    public class FillPattern : APIObject
    {
        public string Name { get; set; } = string.Empty;
        public bool IsSolidFill { get; set; }
        public FillPatternTarget Target { get; set; } = FillPatternTarget.Drafting;
    }

    public enum FillPatternTarget
    {
        Drafting = 0,
        Model = 1,
    }

    // ----- assemblies and other model elements -----

    public class AssemblyInstance : Element
    {
        public List<ElementId> MemberIds { get; set; } = new List<ElementId>();

        public string AssemblyTypeName { get; set; } = string.Empty;

        public ElementId NamingCategoryId { get; set; } = ElementId.InvalidElementId;

        public ICollection<ElementId> GetMemberIds() => MemberIds.ToList();

        /// <summary>
        /// This is always the identity transform in this stub, whereas Revit returns the assembly's
        /// own placement transform.
        /// </summary>
        public Transform GetTransform() => Transform.Identity;
    }

    public class InsulationLiningBase : Element
    {
        public ElementId HostElementId { get; set; } = ElementId.InvalidElementId;

        public double Thickness { get; set; }

        public static ICollection<ElementId> GetInsulationIds(Document document, ElementId hostElementId) =>
            document.AllElements.OfType<InsulationLiningBase>().Where(i => i.HostElementId == hostElementId).Select(i => i.Id).ToList();

        /// <summary>
        /// This is always empty in this stub, whereas Revit returns the ids of the linings attached
        /// to the host.
        /// </summary>
        public static ICollection<ElementId> GetLiningIds(Document document, ElementId hostElementId) => new List<ElementId>();

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(new[] { HostElementId });
    }

    // ----- utilities -----

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
        {
            document.RequireModifiable();
            Element e = document.GetElement(elementToMove) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not in the document.");
            Move(e, translation);
        }

        public static void MoveElements(Document document, ICollection<ElementId> elementsToMove, XYZ translation)
        {
            foreach (ElementId id in elementsToMove)
            {
                MoveElement(document, id, translation);
            }
        }

        private static void Move(Element e, XYZ translation)
        {
            Transform t = Transform.CreateTranslation(translation);
            if (e.Location != null && e.Location.Move(translation))
            {
                // The location moved; the box follows below.
            }
            else
            {
                e.MoveOwnGeometry(t);
            }
            if (e.BoundingBox != null)
            {
                e.BoundingBox = new BoundingBoxXYZ { Min = e.BoundingBox.Min + translation, Max = e.BoundingBox.Max + translation, Transform = e.BoundingBox.Transform };
            }
            e.Document.MarkModified(e);
        }

        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            document.RequireModifiable();
            Element e = document.GetElement(elementToRotate) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not in the document.");
            Transform t = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            if (e.Location == null || !e.Location.Rotate(axis, angle))
            {
                e.MoveOwnGeometry(t);
            }
            if (e is FamilyInstance fi)
            {
                fi.FacingOrientation = t.OfVector(fi.FacingOrientation);
                fi.HandOrientation = t.OfVector(fi.HandOrientation);
            }
            if (e is ElevationMarker marker)
            {
                marker.TurnViews(t);
            }
            document.MarkModified(e);
        }

        public static void RotateElements(Document document, ICollection<ElementId> elementsToRotate, Line axis, double angle)
        {
            foreach (ElementId id in elementsToRotate)
            {
                RotateElement(document, id, axis, angle);
            }
        }

        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            document.RequireModifiable();
            Element source = document.GetElement(elementToCopy) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not in the document.");
            Element copy = document.CopyElement(source);
            if (translation != null && !translation.IsZeroLength())
            {
                Move(copy, translation);
            }
            return new List<ElementId> { copy.Id };
        }

        public static ICollection<ElementId> CopyElements(Document document, ICollection<ElementId> elementsToCopy, XYZ translation) =>
            elementsToCopy.SelectMany(id => CopyElement(document, id, translation)).ToList();
    }

    public static class HostObjectUtils
    {
        public static IList<Reference> GetSideFaces(HostObject hostObject, ShellLayerType shellLayerType) =>
            (shellLayerType == ShellLayerType.Exterior ? hostObject.ExteriorFaceReferences : hostObject.InteriorFaceReferences).ToList();

        /// <summary>
        /// GetTopFaces and GetBottomFaces always return empty lists in this stub. Revit returns
        /// references to the host's actual top or bottom faces.
        /// </summary>
        public static IList<Reference> GetTopFaces(HostObject hostObject) => new List<Reference>();

        public static IList<Reference> GetBottomFaces(HostObject hostObject) => new List<Reference>();
    }

    /// <summary>
    /// Casts rays against element bounding boxes (the stand-in has no real geometry): an element whose box the
    /// ray enters is found, at the distance where the ray enters the box.
    /// </summary>
    public class ReferenceIntersector : APIObject
    {
        private readonly ElementFilter filter;
        private readonly View3D view;
        private readonly ICollection<ElementId> targets;

        public ReferenceIntersector(View3D view3d)
        {
            view = view3d;
        }

        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d)
        {
            this.filter = filter;
            TargetType = targetType;
            view = view3d;
        }

        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget targetType, View3D view3d)
            : this(new List<ElementId> { targetElementId }, targetType, view3d)
        {
        }

        public ReferenceIntersector(ICollection<ElementId> targetElementIds, FindReferenceTarget targetType, View3D view3d)
        {
            targets = targetElementIds.ToList();
            TargetType = targetType;
            view = view3d;
        }

        public FindReferenceTarget TargetType { get; set; } = FindReferenceTarget.Element;

        public bool FindReferencesInRevitLinks { get; set; }

        /// <summary>
        /// This stub never reads TargetType, FindReferencesInRevitLinks or the view's visibility
        /// settings. Every hit is a whole-element reference found against any non-type, non-view
        /// element's bounding box. Revit can return face references, can look into linked
        /// documents, and only finds elements that show in the 3D view.
        /// </summary>
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var results = new List<ReferenceWithContext>();
            XYZ dir = direction.Normalize();
            foreach (Element e in view.Document.AllElements.ToList())
            {
                if (e is ElementType || e is View || (filter != null && !filter.PassesElement(e)) || (targets != null && !targets.Contains(e.Id)))
                {
                    continue;
                }
                BoundingBoxXYZ box = e.get_BoundingBox(null);
                if (box == null)
                {
                    continue;
                }
                double? t = RayBox(origin, dir, box.Min, box.Max);
                if (t.HasValue)
                {
                    Reference r = new Reference(e) { GlobalPoint = origin + dir * t.Value };
                    results.Add(new ReferenceWithContext(r, t.Value));
                }
            }
            return results.OrderBy(r => r.Proximity).ToList();
        }

        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => Find(origin, direction).FirstOrDefault();

        private static double? RayBox(XYZ o, XYZ d, XYZ min, XYZ max)
        {
            double tmin = 0;
            double tmax = double.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                double oi = o[i];
                double di = d[i];
                double lo = Math.Min(min[i], max[i]);
                double hi = Math.Max(min[i], max[i]);
                if (Math.Abs(di) < 1.0e-12)
                {
                    if (oi < lo || oi > hi)
                    {
                        return null;
                    }
                    continue;
                }
                double t1 = (lo - oi) / di;
                double t2 = (hi - oi) / di;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax)
                {
                    return null;
                }
            }
            return tmin;
        }
    }
}
