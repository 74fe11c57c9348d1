// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>An element id, compared by value.</summary>
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(long id)
        {
            Value = id;
        }

        public ElementId(int id)
        {
            Value = id;
        }

        public ElementId(BuiltInCategory id)
        {
            Value = (long)id;
        }

        public ElementId(BuiltInParameter id)
        {
            Value = (long)id;
        }

        public static ElementId InvalidElementId => new ElementId(-1L);

        public long Value { get; }

        [Obsolete("Use Value.")]
        public int IntegerValue => (int)Value;

        public BuiltInCategory BuiltInCategory => (BuiltInCategory)Value;

        public BuiltInParameter BuiltInParameter => (BuiltInParameter)Value;

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;

        public override bool Equals(object obj) => obj is ElementId other && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();

        public int Compare(ElementId id) => Value.CompareTo(id.Value);

        public int CompareTo(ElementId other) => other is null ? 1 : Value.CompareTo(other.Value);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);

        public static bool operator ==(ElementId left, ElementId right)
        {
            if (left is null)
            {
                return right is null;
            }
            return left.Equals(right);
        }

        public static bool operator !=(ElementId left, ElementId right) => !(left == right);

        public static bool operator <(ElementId left, ElementId right) => left.Value < right.Value;

        public static bool operator >(ElementId left, ElementId right) => left.Value > right.Value;

        public static bool operator <=(ElementId left, ElementId right) => left.Value <= right.Value;

        public static bool operator >=(ElementId left, ElementId right) => left.Value >= right.Value;
    }

    /// <summary>An id of an element in the host document or in a linked document.</summary>
    public class LinkElementId : APIObject
    {
        public LinkElementId(ElementId hostElementId)
        {
            HostElementId = hostElementId;
            LinkInstanceId = ElementId.InvalidElementId;
            LinkedElementId = ElementId.InvalidElementId;
        }

        public LinkElementId(ElementId linkInstanceId, ElementId linkedElementId)
        {
            HostElementId = ElementId.InvalidElementId;
            LinkInstanceId = linkInstanceId;
            LinkedElementId = linkedElementId;
        }

        public ElementId HostElementId { get; }
        public ElementId LinkInstanceId { get; }
        public ElementId LinkedElementId { get; }
    }

    /// <summary>
    /// A reference to an element or part of one. The stable form is "uniqueId" for an element,
    /// "uniqueId:kind:index" for a sub-part, and "linkUniqueId:0:RVTLINK/elementUniqueId..." for a link.
    /// </summary>
    public class Reference : APIObject
    {
        public Reference(Element element)
        {
            if (element == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(element));
            }
            ElementId = element.Id;
            OwnerDocument = element.Document;
            UniqueId = element.UniqueId;
            ElementReferenceType = ElementReferenceType.REFERENCE_TYPE_NONE;
        }

        internal Reference(Document document, ElementId elementId, string uniqueId, string subPart, ElementReferenceType type)
        {
            OwnerDocument = document;
            ElementId = elementId;
            UniqueId = uniqueId;
            SubPart = subPart;
            ElementReferenceType = type;
        }

        internal Document OwnerDocument { get; }
        internal string UniqueId { get; }

        /// <summary>The sub-part (for example "SURFACE:3" or "LINEAR:1"), or null for the whole element.</summary>
        internal string SubPart { get; }

        internal Reference LinkedReference { get; private set; }

        public ElementId ElementId { get; }

        public ElementId LinkedElementId => LinkedReference?.ElementId ?? ElementId.InvalidElementId;

        public ElementReferenceType ElementReferenceType { get; }

        public XYZ GlobalPoint { get; set; }

        public XYZ UVPoint { get; set; }

        /// <summary>Creates a reference on a face, edge or curve of the element.</summary>
        public static Reference CreateSubReference(Element element, ElementReferenceType type, int index)
        {
            string kind = type == ElementReferenceType.REFERENCE_TYPE_LINEAR ? "LINEAR" : "SURFACE";
            return new Reference(element.Document, element.Id, element.UniqueId, kind + ":" + index.ToString(CultureInfo.InvariantCulture), type);
        }

        /// <summary>A named reference (for example a family instance reference plane).</summary>
        public static Reference CreateNamedReference(Element element, string name)
        {
            return new Reference(element.Document, element.Id, element.UniqueId, "NAMED:" + name, ElementReferenceType.REFERENCE_TYPE_NONE);
        }

        public Reference CreateLinkReference(RevitLinkInstance revitLinkInstance)
        {
            var link = new Reference(revitLinkInstance.Document, revitLinkInstance.Id, revitLinkInstance.UniqueId, "RVTLINK", ElementReferenceType.REFERENCE_TYPE_NONE)
            {
                LinkedReference = this,
            };
            return link;
        }

        public Reference CreateReferenceInLink() => LinkedReference ?? this;

        /// <summary>
        /// The string built here follows this stub's own uniqueId:kind:index form, so it does not
        /// match Revit's stable representation for the same face or edge.
        /// </summary>
        public string ConvertToStableRepresentation(Document document)
        {
            string s = SubPart == null ? UniqueId : UniqueId + ":" + SubPart;
            if (LinkedReference != null)
            {
                s = UniqueId + ":0:RVTLINK/" + LinkedReference.ConvertToStableRepresentation(LinkedReference.OwnerDocument);
            }
            return s;
        }

        public static Reference ParseFromStableRepresentation(Document document, string representation)
        {
            if (string.IsNullOrEmpty(representation))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The representation is empty.");
            }
            int linkMark = representation.IndexOf(":0:RVTLINK/", StringComparison.Ordinal);
            if (linkMark >= 0)
            {
                string linkUid = representation.Substring(0, linkMark);
                string inner = representation.Substring(linkMark + ":0:RVTLINK/".Length);
                var linkInstance = document.GetElement(linkUid) as RevitLinkInstance;
                if (linkInstance == null)
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("The link instance is not in the document.");
                }
                Document linkDoc = linkInstance.GetLinkDocument();
                Reference innerRef = ParseFromStableRepresentation(linkDoc, inner);
                return innerRef.CreateLinkReference(linkInstance);
            }
            string[] parts = representation.Split(':');
            Element element = document.GetElement(parts[0]);
            if (element == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("No element has the unique id " + parts[0] + ".");
            }
            if (parts.Length == 1)
            {
                return new Reference(element);
            }
            string subPart = string.Join(":", parts.Skip(1));
            // A Revit-made string that puts the sub-part index before its kind, such as
            // uid:3:SURFACE, does not start with LINEAR or SURFACE and so gets REFERENCE_TYPE_NONE
            // here.
            ElementReferenceType type = subPart.StartsWith("LINEAR", StringComparison.Ordinal)
                ? ElementReferenceType.REFERENCE_TYPE_LINEAR
                : subPart.StartsWith("SURFACE", StringComparison.Ordinal) ? ElementReferenceType.REFERENCE_TYPE_SURFACE : ElementReferenceType.REFERENCE_TYPE_NONE;
            return new Reference(document, element.Id, element.UniqueId, subPart, type);
        }

        public bool EqualTo(Reference other) =>
            other != null && ElementId == other.ElementId && SubPart == other.SubPart && LinkedElementId == other.LinkedElementId;

        public override string ToString() => ConvertToStableRepresentation(OwnerDocument);
    }

    /// <summary>A reference with the distance at which a ray met it.</summary>
    public class ReferenceWithContext : APIObject
    {
        public ReferenceWithContext(Reference reference, double proximity)
        {
            this.reference = reference;
            Proximity = proximity;
        }

        private readonly Reference reference;

        public double Proximity { get; }

        public Reference GetReference() => reference;

        /// <summary>
        /// This stub always returns the identity transform, unlike Revit, which gives the transform
        /// of the instance in which the ray met the reference.
        /// </summary>
        public Transform GetInstanceTransform() => Transform.Identity;
    }

    /// <summary>A list of references.</summary>
    public class ReferenceArray : APIObject, System.Collections.Generic.IEnumerable<Reference>
    {
        private readonly System.Collections.Generic.List<Reference> items = new System.Collections.Generic.List<Reference>();

        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Reference this[int index] { get => items[index]; set => items[index] = value; }
        public void Append(Reference reference) => items.Add(reference);
        public void Insert(Reference reference, int index) => items.Insert(index, reference);
        public void Clear() => items.Clear();
        public System.Collections.Generic.IEnumerator<Reference> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}
