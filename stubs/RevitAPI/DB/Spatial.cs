// Stand-in for the Revit API (Autodesk.Revit.DB, Autodesk.Revit.DB.Architecture): only what this add-in calls; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A room, space or area. Its boundary loops come from the model file or a test.</summary>
    public class SpatialElement : Element
    {
        /// <summary>Stand-in host hook: the boundary loops (outer first) with the element bounding each segment.</summary>
        public List<List<BoundarySegment>> Boundary { get; set; } = new List<List<BoundarySegment>>();

        public double Area
        {
            get
            {
                Parameter p = get_Parameter(BuiltInParameter.ROOM_AREA);
                if (p != null && p.HasValue)
                {
                    return p.AsDouble();
                }
                // With no stored ROOM_AREA value, the area comes from the start points of the
                // outer loop only, so arcs count as chords and inner loops are not subtracted,
                // unlike Revit, which takes islands out of a room's area.
                return Boundary.Count == 0 ? 0 : Math.Abs(SignedArea(Boundary[0]));
            }
        }

        public double Perimeter => Boundary.Count == 0 ? 0 : Boundary[0].Sum(s => s.GetCurve().Length);

        public string Number
        {
            get => get_Parameter(BuiltInParameter.ROOM_NUMBER)?.AsString() ?? string.Empty;
            set
            {
                Document?.RequireModifiable();
                EnsureBuiltIn(BuiltInParameter.ROOM_NUMBER, "Number", StorageType.String, value);
                Document?.MarkModified(this);
            }
        }

        public Level Level => Document?.GetElement(LevelId) as Level;

        /// <summary>
        /// The options are ignored and the stored loops come back as they are, whereas in Revit the
        /// boundary location in the options (such as finish or center) changes which segments are
        /// returned.
        /// </summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options) =>
            Boundary.Select(loop => (IList<BoundarySegment>)loop.ToList()).ToList();

        internal static double SignedArea(IList<BoundarySegment> loop)
        {
            var pts = loop.Select(s => s.GetCurve().GetEndPoint(0)).ToList();
            double a = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                XYZ p = pts[i];
                XYZ q = pts[(i + 1) % pts.Count];
                a += p.X * q.Y - q.X * p.Y;
            }
            return a / 2;
        }

        protected override void OnNameChanged(string newName)
        {
            EnsureBuiltIn(BuiltInParameter.ROOM_NAME, "Name", StorageType.String, newName);
        }

        protected internal override void OnParameterChanged(Parameter parameter)
        {
            if (parameter.Definition is InternalDefinition d && d.BuiltInParameter == BuiltInParameter.ROOM_NAME)
            {
                SetNameQuietly(parameter.AsString());
            }
        }
    }

    /// <summary>One segment of a room boundary.</summary>
    public class BoundarySegment : APIObject
    {
        private readonly Curve curve;

        public BoundarySegment(Curve curve, ElementId elementId)
            : this(curve, elementId, ElementId.InvalidElementId)
        {
        }

        public BoundarySegment(Curve curve, ElementId elementId, ElementId linkElementId)
        {
            this.curve = curve;
            ElementId = elementId ?? ElementId.InvalidElementId;
            LinkElementId = linkElementId ?? ElementId.InvalidElementId;
        }

        public ElementId ElementId { get; }

        public ElementId LinkElementId { get; }

        public Curve GetCurve() => curve.Clone();
    }

    public class SpatialElementBoundaryOptions : APIObject
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; } = SpatialElementBoundaryLocation.Finish;

        public bool StoreFreeBoundaryFaces { get; set; }
    }

    /// <summary>The solid of a room: its outer boundary extruded to its height.</summary>
    public class SpatialElementGeometryCalculator : APIObject
    {
        public SpatialElementGeometryCalculator(Document document) { }

        public SpatialElementGeometryCalculator(Document document, SpatialElementBoundaryOptions options) { }

        /// <summary>
        /// The solid here is only the outer loop, moved to the level elevation plus the base offset
        /// and extruded straight up by the unbounded height (8 for non-rooms), unlike Revit, which
        /// computes the real volume bounded by floors, ceilings and walls. The options passed to
        /// the constructor are ignored.
        /// </summary>
        public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement spatialElement)
        {
            var room = spatialElement as Autodesk.Revit.DB.Architecture.Room;
            double baseZ = (spatialElement.Level?.ProjectElevation ?? 0) + (room?.BaseOffset ?? 0);
            double height = room?.UnboundedHeight ?? 8;
            Solid solid;
            if (spatialElement.Boundary.Count > 0)
            {
                var curves = spatialElement.Boundary[0].Select(s =>
                {
                    Curve c = s.GetCurve();
                    XYZ p = c.GetEndPoint(0);
                    return c.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, baseZ - p.Z)));
                }).ToList();
                solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { CurveLoop.Create(curves) }, XYZ.BasisZ, height);
                var pts = curves.Select(c => c.GetEndPoint(0)).ToList();
                solid.Centroid = new XYZ(pts.Average(p => p.X), pts.Average(p => p.Y), baseZ + height / 2);
                solid.Volume = Math.Abs(SpatialElement.SignedArea(spatialElement.Boundary[0])) * height;
            }
            else
            {
                BoundingBoxXYZ box = spatialElement.get_BoundingBox(null);
                solid = new Solid { Centroid = box == null ? XYZ.Zero : (box.Min + box.Max) / 2 };
            }
            return new SpatialElementGeometryResults(solid);
        }
    }

    public class SpatialElementGeometryResults : APIObject
    {
        private readonly Solid solid;

        internal SpatialElementGeometryResults(Solid solid)
        {
            this.solid = solid;
        }

        public Solid GetGeometry() => solid;
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        public Room()
        {
            CategoryId = new ElementId(BuiltInCategory.OST_Rooms);
        }

        public double UnboundedHeight { get; set; } = 8;

        public double BaseOffset { get; set; }

        public double LimitOffset { get; set; }

        /// <summary>
        /// Volume here is always area times unbounded height, unlike Revit, which reports the
        /// computed room volume and zero when volume computation is turned off.
        /// </summary>
        public double Volume => Area * UnboundedHeight;

        /// <summary>Inside the outer boundary (even-odd in plan) and between the base and the top.</summary>
        public bool IsPointInRoom(XYZ point)
        {
            double baseZ = (Level?.ProjectElevation ?? 0) + BaseOffset;
            if (point.Z < baseZ - 1.0e-9 || point.Z > baseZ + UnboundedHeight + 1.0e-9)
            {
                return false;
            }
            if (Boundary.Count == 0)
            {
                BoundingBoxXYZ box = get_BoundingBox(null);
                return box != null && point.X >= box.Min.X && point.X <= box.Max.X && point.Y >= box.Min.Y && point.Y <= box.Max.Y;
            }
            bool inside = false;
            foreach (List<BoundarySegment> loop in Boundary)
            {
                var pts = loop.SelectMany(s => s.GetCurve().Tessellate().Take(s.GetCurve() is Line ? 1 : 16)).ToList();
                for (int i = 0, j = pts.Count - 1; i < pts.Count; j = i++)
                {
                    if ((pts[i].Y > point.Y) != (pts[j].Y > point.Y)
                        && point.X < (pts[j].X - pts[i].X) * (point.Y - pts[i].Y) / (pts[j].Y - pts[i].Y) + pts[i].X)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        /// <summary>
        /// The phase is ignored here, whereas Revit tests the point against the room as it exists
        /// in that phase.
        /// </summary>
        public bool IsPointInRoom(XYZ point, Phase phase) => IsPointInRoom(point);
    }

    public class RoomTag : SpatialElementTag
    {
        public LinkElementId TaggedRoomId { get; internal set; } = new LinkElementId(ElementId.InvalidElementId);

        public ElementId TaggedLocalRoomId { get; internal set; } = ElementId.InvalidElementId;

        internal ElementId LinkInstanceId { get; set; } = ElementId.InvalidElementId;

        public Room Room => Document?.GetElement(TaggedLocalRoomId) as Room;

        public Room TaggedRoom => Room;

        public bool IsInRoom => Room != null;

        public RoomTagType RoomTagType => Document?.GetElement(GetTypeId()) as RoomTagType;

        public RoomTag()
        {
            CategoryId = new ElementId(BuiltInCategory.OST_RoomTags);
        }

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(new[] { TaggedLocalRoomId });
    }

    public class RoomTagType : FamilySymbol
    {
    }

    /// <summary>Passes rooms.</summary>
    public class RoomFilter : ElementSlowFilter
    {
        public RoomFilter() : base(false) { }

        public RoomFilter(bool inverted) : base(inverted) { }

        protected override bool Test(Element element) => element is Room;
    }

    public class Railing : Element
    {
        public List<Curve> Path { get; set; } = new List<Curve>();

        public ElementId TopRailId { get; set; } = ElementId.InvalidElementId;

        public ElementId TopRail => TopRailId;

        public ElementId HostId { get; set; } = ElementId.InvalidElementId;

        public IList<Curve> GetPath() => Path.ToList();

        public bool HasHost => HostId != ElementId.InvalidElementId;
    }

    public class TopRail : Element
    {
        /// <summary>
        /// This always gives InvalidElementId in this stub, unlike Revit, which returns the id of
        /// the railing that hosts the top rail.
        /// </summary>
        public ElementId GetRailingId() => ElementId.InvalidElementId;
    }

    public class TopographySurface : Element
    {
    }

    public class Stairs : Element
    {
        public double BaseElevation { get; set; }

        public double TopElevation { get; set; }
    }
}
