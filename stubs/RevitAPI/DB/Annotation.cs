// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A dimension: a line and the references it measures. Values are the distances between the
    /// references' points projected on the line, when the references' elements give points.</summary>
    public class Dimension : Element
    {
        private readonly List<Reference> references = new List<Reference>();
        private Curve curve;
        private XYZ textPosition;
        private string valueOverride = string.Empty;

        public Dimension()
        {
            CategoryId = new ElementId(BuiltInCategory.OST_Dimensions);
        }

        public View View => Document?.GetElement(OwnerViewId) as View;

        public Curve Curve => curve;

        public DimensionType DimensionType
        {
            get => Document?.GetElement(GetTypeId()) as DimensionType;
            set => ChangeTypeId(value.Id);
        }

        public ReferenceArray References
        {
            get
            {
                var array = new ReferenceArray();
                foreach (Reference r in references)
                {
                    array.Append(r);
                }
                return array;
            }
        }

        /// <summary>
        /// Fixed to true here; Revit reports whether the dimension's references can actually be
        /// retrieved, so code that relies on this check never sees the false case against this
        /// stub.
        /// </summary>
        public bool AreReferencesAvailable => true;

        public int NumberOfSegments => references.Count > 2 ? references.Count - 1 : 0;

        public DimensionSegmentArray Segments
        {
            get
            {
                var array = new DimensionSegmentArray();
                if (references.Count > 2)
                {
                    List<double> positions = Positions();
                    for (int i = 0; i + 1 < positions.Count; i++)
                    {
                        array.Append(new DimensionSegment(this, positions[i], positions[i + 1]));
                    }
                }
                return array;
            }
        }

        /// <summary>The measured length for a single-segment dimension; null for several segments.</summary>
        public double? Value
        {
            get
            {
                if (references.Count > 2)
                {
                    return null;
                }
                List<double> positions = Positions();
                return positions.Count == 2 ? Math.Abs(positions[1] - positions[0]) : 0.0;
            }
        }

        /// <summary>
        /// Formats with the invariant culture and up to three decimals of the raw value in feet, so
        /// "1.5" for 1.5 ft; Revit formats the value with the project's or the dimension type's
        /// units, so the text differs from Revit's.
        /// </summary>
        public string ValueString => Value.HasValue ? Value.Value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) : null;

        public string ValueOverride
        {
            get => valueOverride;
            // Unlike Revit, which throws when the document is not modifiable, this setter makes no
            // transaction check and only marks the dimension modified.
            set
            {
                valueOverride = value ?? string.Empty;
                Document?.MarkModified(this);
            }
        }

        public XYZ Origin
        {
            get
            {
                if (curve == null)
                {
                    return XYZ.Zero;
                }
                List<double> p = Positions();
                if (p.Count < 2 || !(curve is Line line))
                {
                    return curve.IsBound ? curve.Evaluate(0.5, true) : ((Line)curve).Origin;
                }
                return line.Origin + line.Direction * ((p.First() + p.Last()) / 2);
            }
        }

        public XYZ TextPosition
        {
            get => textPosition ?? Origin;
            set => textPosition = value;
        }

        public XYZ LeaderEndPosition { get; set; }

        public bool HasLeader { get; set; }

        public bool IsLocked { get; set; }

        public Element Label { get; set; }

        public string Prefix { get; set; } = string.Empty;

        public string Suffix { get; set; } = string.Empty;

        internal void Init(View view, Curve line, IEnumerable<Reference> refs, ElementId typeId)
        {
            OwnerViewId = view?.Id ?? ElementId.InvalidElementId;
            curve = line;
            references.AddRange(refs);
            if (typeId != null && typeId != ElementId.InvalidElementId)
            {
                SetTypeId(typeId);
            }
        }

        /// <summary>Positions along the line of the references' points, sorted.</summary>
        private List<double> Positions()
        {
            if (!(curve is Line line))
            {
                return new List<double>();
            }
            var result = new List<double>();
            foreach (Reference r in references)
            {
                XYZ p = ReferencePoint(r);
                if (p != null)
                {
                    result.Add((p - line.Origin).DotProduct(line.Direction));
                }
            }
            result.Sort();
            return result;
        }

        /// <summary>A point for a reference: its global point, its face or curve, or its element's location.</summary>
        internal XYZ ReferencePoint(Reference r)
        {
            if (r.GlobalPoint != null)
            {
                return r.GlobalPoint;
            }
            Element e = Document?.GetElement(r.ElementId);
            if (e == null)
            {
                return null;
            }
            GeometryObject g = e.GetGeometryObjectFromReference(r);
            switch (g)
            {
                case PlanarFace f: return f.Origin;
                case Edge edge: return edge.Evaluate(0.5);
                case Curve c when c.IsBound: return c.Evaluate(0.5, true);
            }
            if (e is DatumPlane d && (d.DatumCurve ?? (e.Location as LocationCurve)?.Curve) is Curve datum)
            {
                if (curve is Line dimLine && datum is Line datumLine && datumLine.Intersect(Line.CreateUnbound(dimLine.Origin, dimLine.Direction), out IntersectionResultArray hits) == SetComparisonResult.Overlap && hits.Size > 0)
                {
                    return hits[0].XYZPoint;
                }
                return datum.IsBound ? datum.Evaluate(0.5, true) : null;
            }
            if (e is Level level)
            {
                return new XYZ(0, 0, level.Elevation);
            }
            switch (e.Location)
            {
                case LocationPoint lp: return lp.Point;
                case LocationCurve lc when lc.Curve != null && lc.Curve.IsBound: return lc.Curve.Evaluate(0.5, true);
            }
            BoundingBoxXYZ box = e.get_BoundingBox(null);
            return box == null ? null : (box.Min + box.Max) / 2;
        }

        internal override void MoveOwnGeometry(Transform t)
        {
            if (curve != null)
            {
                curve = curve.CreateTransformed(t);
            }
            if (textPosition != null)
            {
                textPosition = t.OfPoint(textPosition);
            }
        }

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(references.Select(r => r.ElementId));
    }

    /// <summary>One segment of a multi-segment dimension.</summary>
    public class DimensionSegment : APIObject
    {
        private readonly Dimension owner;
        private readonly double start;
        private readonly double end;
        private XYZ textPosition;

        internal DimensionSegment(Dimension owner, double start, double end)
        {
            this.owner = owner;
            this.start = start;
            this.end = end;
        }

        public double? Value => Math.Abs(end - start);

        /// <summary>
        /// As in Dimension.ValueString, this is the raw length in feet with invariant formatting,
        /// not text formatted with the project's units as in Revit.
        /// </summary>
        public string ValueString => Value.Value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);

        public string ValueOverride { get; set; } = string.Empty;

        public XYZ Origin => owner.Curve is Line line ? line.Origin + line.Direction * ((start + end) / 2) : XYZ.Zero;

        public XYZ TextPosition
        {
            get => textPosition ?? Origin;
            set => textPosition = value;
        }

        public bool IsTextPositionAdjustable() => true;
    }

    public class DimensionSegmentArray : APIObject, IEnumerable<DimensionSegment>
    {
        private readonly List<DimensionSegment> items = new List<DimensionSegment>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public DimensionSegment this[int index] => items[index];
        public void Append(DimensionSegment item) => items.Add(item);
        public IEnumerator<DimensionSegment> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class DimensionType : ElementType
    {
        public DimensionStyleType StyleType { get; set; } = DimensionStyleType.Linear;

        public FormatOptions AlternateUnitsFormatOptions { get; set; } = new FormatOptions();

        public FormatOptions GetAlternateUnitsFormatOptions() => AlternateUnitsFormatOptions;

        /// <summary>
        /// Returns a fresh default FormatOptions on each call, so nothing set on it is kept by the
        /// type; Revit gives the type's own unit format options.
        /// </summary>
        public FormatOptions GetUnitsFormatOptions() => new FormatOptions();
    }

    /// <summary>A spot elevation or spot coordinate.</summary>
    public class SpotDimension : Dimension
    {
        public new XYZ Origin { get; internal set; } = XYZ.Zero;

        public new SpotDimensionType DimensionType => Document?.GetElement(GetTypeId()) as SpotDimensionType;

        public XYZ LeaderShoulderPosition { get; set; }
    }

    public class SpotDimensionType : DimensionType
    {
    }

    public class ArcLengthDimension : Dimension
    {
        public static ArcLengthDimension Create(Document document, View view, Arc arc, Reference arcReference, ReferenceArray geometryReferences) =>
            Create(document, view, arc, arcReference, geometryReferences.ToList());

        public static ArcLengthDimension Create(Document document, View view, Arc arc, Reference arcReference, IList<Reference> geometryReferences)
        {
            var dim = new ArcLengthDimension();
            var refs = new List<Reference> { arcReference };
            refs.AddRange(geometryReferences);
            dim.Init(view, arc, refs, ElementId.InvalidElementId);
            return document.AddNew(dim);
        }

        public static ArcLengthDimension Create(Document document, View view, Arc arc, Reference arcReference, Reference firstIntersectingReference, Reference secondIntersectingReference)
        {
            var array = new ReferenceArray();
            array.Append(firstIntersectingReference);
            array.Append(secondIntersectingReference);
            return Create(document, view, arc, arcReference, array);
        }
    }

    public class RadialDimension : Dimension
    {
        /// <summary>
        /// The arcPoint argument is ignored, so the dimension has no curve and no position from it;
        /// in Revit it places the dimension at that point on the arc.
        /// </summary>
        public static RadialDimension Create(Document document, View view, Reference arcReference, XYZ arcPoint)
        {
            var dim = new RadialDimension();
            dim.Init(view, null, new[] { arcReference }, ElementId.InvalidElementId);
            return document.AddNew(dim);
        }

        /// <summary>
        /// The isDiameter argument is ignored, so this always yields the same radial dimension; in
        /// Revit true makes a diameter dimension.
        /// </summary>
        public static RadialDimension Create(Document document, View view, Reference arcReference, bool isDiameter)
        {
            var dim = new RadialDimension();
            dim.Init(view, null, new[] { arcReference }, ElementId.InvalidElementId);
            return document.AddNew(dim);
        }
    }

    /// <summary>A tag of one or more elements in a view.</summary>
    public class IndependentTag : Element
    {
        private readonly List<Reference> taggedReferences = new List<Reference>();
        private readonly Dictionary<string, XYZ> elbows = new Dictionary<string, XYZ>();
        private readonly Dictionary<string, XYZ> ends = new Dictionary<string, XYZ>();
        private XYZ tagHeadPosition = XYZ.Zero;

        public XYZ TagHeadPosition
        {
            get => tagHeadPosition;
            set
            {
                Document?.RequireModifiable();
                tagHeadPosition = value;
                Document?.MarkModified(this);
            }
        }

        public bool HasLeader { get; set; }

        public LeaderEndCondition LeaderEndCondition { get; set; } = LeaderEndCondition.Attached;

        public TagOrientation TagOrientation { get; set; } = TagOrientation.Horizontal;

        public double RotationAngle { get; set; }

        public bool MultiLeader { get; set; }

        public bool IsMaterialTag { get; set; }

        public bool IsMulticategoryTag { get; set; }

        public string TagText { get; set; } = string.Empty;

        /// <summary>
        /// The tagMode argument is ignored: the tag type always comes from the tagged element's
        /// category, whereas Revit can also make multi-category or material tags in this mode.
        /// </summary>
        public static IndependentTag Create(Document document, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagMode tagMode, TagOrientation tagOrientation, XYZ pnt)
        {
            Element target = document.GetElement(referenceToTag);
            ElementId typeId = ElementId.InvalidElementId;
            if (target?.Category != null)
            {
                typeId = DefaultTagType(document, target.CategoryId);
            }
            return Create(document, typeId, ownerDBViewId, referenceToTag, addLeader, tagOrientation, pnt);
        }

        public static IndependentTag Create(Document document, ElementId tagTypeId, ElementId ownerDBViewId, Reference referenceToTag, bool addLeader, TagOrientation tagOrientation, XYZ pnt)
        {
            if (!(document.GetElement(ownerDBViewId) is View))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The owner view is not valid.");
            }
            if (document.GetElement(referenceToTag) == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The reference does not belong to an element of the document.");
            }
            var tag = new IndependentTag
            {
                OwnerViewId = ownerDBViewId,
                HasLeader = addLeader,
                TagOrientation = tagOrientation,
                tagHeadPosition = pnt,
            };
            tag.taggedReferences.Add(referenceToTag);
            if (tagTypeId != null && tagTypeId != ElementId.InvalidElementId)
            {
                tag.SetTypeId(tagTypeId);
                tag.CategoryId = document.GetElement(tagTypeId)?.CategoryId ?? ElementId.InvalidElementId;
            }
            if (tag.CategoryId == ElementId.InvalidElementId)
            {
                tag.CategoryId = TagCategoryFor(document.GetElement(referenceToTag)?.CategoryId);
            }
            return document.AddNew(tag);
        }

        private static ElementId DefaultTagType(Document document, ElementId categoryId)
        {
            ElementId tagCategory = TagCategoryFor(categoryId);
            return document.AllElements.OfType<FamilySymbol>().FirstOrDefault(s => s.CategoryId == tagCategory)?.Id ?? ElementId.InvalidElementId;
        }

        /// <summary>The tag category for a model category by name: OST_Doors gives OST_DoorTags.</summary>
        private static ElementId TagCategoryFor(ElementId categoryId)
        {
            if (categoryId == null)
            {
                return ElementId.InvalidElementId;
            }
            string name = ((BuiltInCategory)(int)categoryId.Value).ToString();
            string stem = name.EndsWith("s", StringComparison.Ordinal) ? name.Substring(0, name.Length - 1) : name;
            foreach (string candidate in new[] { stem + "Tags", name + "Tags" })
            {
                if (Enum.TryParse(candidate, out BuiltInCategory bic))
                {
                    return new ElementId(bic);
                }
            }
            return new ElementId(BuiltInCategory.OST_GenericModelTags);
        }

        public ISet<ElementId> GetTaggedLocalElementIds() => new HashSet<ElementId>(taggedReferences.Where(r => r.LinkedElementId == ElementId.InvalidElementId).Select(r => r.ElementId));

        public ICollection<Element> GetTaggedLocalElements() => GetTaggedLocalElementIds().Select(id => Document.GetElement(id)).Where(e => e != null).ToList();

        public IList<Reference> GetTaggedReferences() => taggedReferences.ToList();

        public ISet<LinkElementId> GetTaggedElementIds() =>
            new HashSet<LinkElementId>(taggedReferences.Select(r => r.LinkedElementId == ElementId.InvalidElementId ? new LinkElementId(r.ElementId) : new LinkElementId(r.ElementId, r.LinkedElementId)));

        public void AddReferences(IList<Reference> referencesToTag)
        {
            Document?.RequireModifiable();
            taggedReferences.AddRange(referencesToTag);
            MultiLeader = taggedReferences.Count > 1;
            Document?.MarkModified(this);
        }

        public void RemoveReferences(IList<Reference> referencesToRemove)
        {
            // Unlike AddReferences and Revit, this neither checks that the document is modifiable
            // nor marks the tag modified, and it leaves MultiLeader as it was even when one
            // reference remains.
            taggedReferences.RemoveAll(r => referencesToRemove.Any(x => x.EqualTo(r)));
        }

        public bool CanLeaderEndConditionBeAssigned(LeaderEndCondition leaderEndCondition) => HasLeader;

        private static string Key(Reference r) => r.ElementId + "/" + r.LinkedElementId;

        public bool HasLeaderElbow(Reference referenceTagged) => elbows.ContainsKey(Key(referenceTagged));

        public XYZ GetLeaderElbow(Reference referenceTagged)
        {
            if (!elbows.TryGetValue(Key(referenceTagged), out XYZ elbow))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The leader has no elbow.");
            }
            return elbow;
        }

        public void SetLeaderElbow(Reference referenceTagged, XYZ elbowPosition)
        {
            if (!HasLeader)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The tag has no leader.");
            }
            elbows[Key(referenceTagged)] = elbowPosition;
            Document?.MarkModified(this);
        }

        public XYZ GetLeaderEnd(Reference referenceTagged)
        {
            if (LeaderEndCondition != LeaderEndCondition.Free)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The leader end is attached.");
            }
            return ends.TryGetValue(Key(referenceTagged), out XYZ end) ? end : tagHeadPosition;
        }

        public void SetLeaderEnd(Reference referenceTagged, XYZ pntEnd)
        {
            if (LeaderEndCondition != LeaderEndCondition.Free)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The leader end is attached.");
            }
            ends[Key(referenceTagged)] = pntEnd;
            Document?.MarkModified(this);
        }

        internal override void MoveOwnGeometry(Transform t)
        {
            tagHeadPosition = t.OfPoint(tagHeadPosition);
        }

        protected internal override IEnumerable<ElementId> DependsOn() => base.DependsOn().Concat(taggedReferences.Select(r => r.ElementId));
    }

    /// <summary>A tag of a spatial element (room, space, area).</summary>
    public class SpatialElementTag : Element
    {
        public XYZ TagHeadPosition { get; set; } = XYZ.Zero;

        public bool HasLeader { get; set; }

        public SpatialElementTagOrientation TagOrientation { get; set; } = SpatialElementTagOrientation.Horizontal;

        public double RotationAngle { get; set; }

        public string TagText { get; set; } = string.Empty;

        public View View => Document?.GetElement(OwnerViewId) as View;

        internal override void MoveOwnGeometry(Transform t)
        {
            TagHeadPosition = t.OfPoint(TagHeadPosition);
            if (Location is LocationPoint lp)
            {
                lp.Point = t.OfPoint(lp.Point);
            }
        }
    }

    /// <summary>Base of text notes.</summary>
    public class TextElement : Element
    {
        public XYZ Coord { get; set; } = XYZ.Zero;

        public string Text { get; set; } = string.Empty;

        public double Width { get; set; } = 0.1;

        public XYZ BaseDirection { get; set; } = XYZ.BasisX;

        public XYZ UpDirection { get; set; } = XYZ.BasisY;

        public HorizontalTextAlignment HorizontalAlignment { get; set; } = HorizontalTextAlignment.Left;

        internal override void MoveOwnGeometry(Transform t)
        {
            Coord = t.OfPoint(Coord);
        }
    }

    public class TextNote : TextElement
    {
        private readonly List<Leader> leaders = new List<Leader>();

        public TextNote()
        {
            CategoryId = new ElementId(BuiltInCategory.OST_TextNotes);
        }

        public TextNoteType TextNoteType => Document?.GetElement(GetTypeId()) as TextNoteType;

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId)
        {
            var note = new TextNote { OwnerViewId = viewId, Coord = position, Text = text ?? string.Empty };
            note.SetTypeId(typeId);
            return document.AddNew(note);
        }

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            TextNote note = Create(document, viewId, position, text, options.TypeId);
            note.HorizontalAlignment = options.HorizontalAlignment;
            if (Math.Abs(options.Rotation) > 1.0e-12)
            {
                Transform r = Transform.CreateRotation(XYZ.BasisZ, options.Rotation);
                note.BaseDirection = r.OfVector(note.BaseDirection);
                note.UpDirection = r.OfVector(note.UpDirection);
            }
            return note;
        }

        public static TextNote Create(Document document, ElementId viewId, XYZ position, double width, string text, ElementId typeId)
        {
            TextNote note = Create(document, viewId, position, text, typeId);
            note.Width = width;
            return note;
        }

        public IList<Leader> GetLeaders() => leaders.ToList();

        /// <summary>
        /// The leaderType argument is ignored and the anchor, elbow and end all start at Coord; in
        /// Revit the type chooses a straight or arc leader on the left or right side of the note.
        /// </summary>
        public Leader AddLeader(TextNoteLeaderTypes leaderType)
        {
            var leader = new Leader { Anchor = Coord, Elbow = Coord, End = Coord };
            leaders.Add(leader);
            return leader;
        }

        public void RemoveLeaders() => leaders.Clear();
    }

    public class TextNoteType : ElementType
    {
    }

    public class TextNoteOptions : APIObject
    {
        public TextNoteOptions() { }

        public TextNoteOptions(ElementId typeId)
        {
            TypeId = typeId;
        }

        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public double Rotation { get; set; }
        public HorizontalTextAlignment HorizontalAlignment { get; set; } = HorizontalTextAlignment.Left;
        public bool KeepRotatedTextReadable { get; set; }
    }

    /// <summary>A leader of a text note.</summary>
    public class Leader : APIObject
    {
        public XYZ Anchor { get; set; }
        public XYZ Elbow { get; set; }
        public XYZ End { get; set; }
    }
}
