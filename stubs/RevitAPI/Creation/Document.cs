// Stand-in for the Revit API (Autodesk.Revit.Creation): only what this add-in calls; see README.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    /// <summary>Creation methods of a document; each adds the new element to it (inside a transaction).</summary>
    public class Document
    {
        private readonly Autodesk.Revit.DB.Document document;

        internal Document(Autodesk.Revit.DB.Document document)
        {
            this.document = document;
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references)
        {
            return NewDimension(view, line, references, null);
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            if (references == null || references.Size < 2)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A dimension needs at least two references.");
            }
            foreach (Reference r in references)
            {
                if (document.GetElement(r.ElementId) == null)
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("A reference does not belong to the document.");
                }
            }
            var dim = new Dimension();
            ElementId typeId = dimensionType?.Id
                ?? document.GetDefaultElementTypeId(ElementTypeGroup.LinearDimensionType);
            if (typeId == ElementId.InvalidElementId)
            {
                typeId = document.AllElements.OfType<DimensionType>().FirstOrDefault(t => t.StyleType == DimensionStyleType.Linear)?.Id ?? ElementId.InvalidElementId;
            }
            dim.Init(view, line, references.Cast<Reference>(), typeId);
            return document.AddNew(dim);
        }

        /// <summary>
        /// The bend and refPt arguments are ignored here and in NewSpotCoordinate, so only origin,
        /// end and hasLeader shape the spot; in Revit, bend places the leader's bend and refPt is
        /// the point measured on the reference.
        /// </summary>
        public SpotDimension NewSpotElevation(View view, Reference reference, XYZ origin, XYZ bend, XYZ end, XYZ refPt, bool hasLeader)
        {
            return NewSpot(view, reference, origin, end, hasLeader, DimensionStyleType.SpotElevation, BuiltInCategory.OST_SpotElevations);
        }

        public SpotDimension NewSpotCoordinate(View view, Reference reference, XYZ origin, XYZ bend, XYZ end, XYZ refPt, bool hasLeader)
        {
            return NewSpot(view, reference, origin, end, hasLeader, DimensionStyleType.SpotCoordinate, BuiltInCategory.OST_SpotCoordinates);
        }

        private SpotDimension NewSpot(View view, Reference reference, XYZ origin, XYZ end, bool hasLeader, DimensionStyleType style, BuiltInCategory category)
        {
            if (reference == null || document.GetElement(reference.ElementId) == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The reference does not belong to the document.");
            }
            var spot = new SpotDimension { Origin = origin, HasLeader = hasLeader, CategoryId = new ElementId(category) };
            ElementId typeId = document.AllElements.OfType<SpotDimensionType>().FirstOrDefault(t => t.StyleType == style)?.Id ?? ElementId.InvalidElementId;
            spot.Init(view, null, new[] { reference }, typeId);
            spot.TextPosition = end;
            return document.AddNew(spot);
        }

        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            var curve = new DetailCurve
            {
                OwnerViewId = view.Id,
                CurveElementType = CurveElementType.DetailCurve,
                Location = new LocationCurve(geometryCurve),
                LineStyle = new GraphicsStyle { GraphicsStyleCategory = Category.GetCategory(document, BuiltInCategory.OST_Lines) },
            };
            curve.CategoryId = new ElementId(BuiltInCategory.OST_Lines);
            return document.AddNew(curve);
        }

        public ModelCurveArray NewRoomBoundaryLines(SketchPlane sketchPlane, CurveArray curves, View view)
        {
            var result = new ModelCurveArray();
            foreach (Curve c in curves)
            {
                var line = new ModelCurve
                {
                    CurveElementType = CurveElementType.RoomSeparation,
                    Location = new LocationCurve(c),
                    SketchPlane = sketchPlane,
                    CategoryId = new ElementId(BuiltInCategory.OST_RoomSeparationLines),
                };
                result.Append(document.AddNew(line));
            }
            return result;
        }

        public Room NewRoom(Level level, UV point)
        {
            var room = new Room
            {
                LevelId = level?.Id ?? ElementId.InvalidElementId,
                Location = new LocationPoint(new XYZ(point.U, point.V, level?.Elevation ?? 0)),
            };
            document.AddNew(room);
            room.Number = (document.AllElements.OfType<Room>().Count()).ToString(System.Globalization.CultureInfo.InvariantCulture);
            room.Name = "Room";
            return room;
        }

        /// <summary>
        /// The phase is ignored, so the room has no phase, level or location; in Revit this
        /// overload makes an unplaced room in the given phase.
        /// </summary>
        public Room NewRoom(Phase phase)
        {
            var room = new Room();
            return document.AddNew(room);
        }

        public RoomTag NewRoomTag(LinkElementId roomId, UV point, ElementId viewId)
        {
            ElementId localId = roomId.HostElementId != ElementId.InvalidElementId ? roomId.HostElementId : roomId.LinkInstanceId;
            if (document.GetElement(localId) == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The room is not in the document.");
            }
            var tag = new RoomTag
            {
                OwnerViewId = viewId ?? ElementId.InvalidElementId,
                TaggedLocalRoomId = roomId.HostElementId,
                TaggedRoomId = roomId,
                LinkInstanceId = roomId.LinkInstanceId,
                TagHeadPosition = new XYZ(point.U, point.V, 0),
                Location = new LocationPoint(new XYZ(point.U, point.V, 0)),
            };
            return document.AddNew(tag);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType)
        {
            var instance = CreateInstance(location, symbol, structuralType);
            instance.HostId = host?.Id ?? ElementId.InvalidElementId;
            instance.LevelId = level?.Id ?? ElementId.InvalidElementId;
            return document.AddNew(instance);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType)
        {
            var instance = CreateInstance(location, symbol, structuralType);
            instance.HostId = host?.Id ?? ElementId.InvalidElementId;
            return document.AddNew(instance);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            var instance = CreateInstance(location, symbol, structuralType);
            instance.LevelId = level?.Id ?? ElementId.InvalidElementId;
            return document.AddNew(instance);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            return document.AddNew(CreateInstance(location, symbol, structuralType));
        }

        public FamilyInstance NewFamilyInstance(XYZ origin, FamilySymbol symbol, View specView)
        {
            FamilyInstance instance = CreateInstance(origin, symbol, StructuralType.NonStructural);
            instance.OwnerViewId = specView.Id;
            return document.AddNew(instance);
        }

        private FamilyInstance CreateInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            if (symbol == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(symbol));
            }
            var instance = new FamilyInstance
            {
                Location = new LocationPoint(location),
                StructuralType = structuralType,
                CategoryId = symbol.CategoryId,
            };
            instance.SetTypeId(symbol.Id);
            instance.Name = symbol.Name;
            instance.AddPhaseParameters();
            return instance;
        }
    }
}
