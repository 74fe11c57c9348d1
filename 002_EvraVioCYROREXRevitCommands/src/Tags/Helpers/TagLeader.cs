using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.Tags.Helpers;

/// <summary>
/// A tag with its leader, in model coordinates: where the head sits (TagCenter), where the leader ends on
/// the tagged element, and the elbow between them. Moving TagCenter recomputes the elbow and the two leader
/// segments; UpdateTagPosition writes the result to the tag.
/// </summary>
public class TagLeader
{
    public readonly IndependentTag _tag;
    public readonly Element taggedElement;
    public XYZ tagHeadPosition;

    private readonly Document _doc;
    private readonly View _view;
    private XYZ _tagCenter;
    private XYZ _elbowPosition;

    public double TagHeight { get; private set; }
    public double TagWidth { get; private set; }
    public ViewSides Side { get; private set; }
    public XYZ LeaderEnd { get; private set; }

    /// <summary>Leader segment from the elbow to the tag head.</summary>
    public Line BaseLine { get; private set; }

    /// <summary>Leader segment from the leader end to the elbow.</summary>
    public Line EndLine { get; private set; }

    public XYZ TagCenter
    {
        get => _tagCenter;
        set
        {
            _tagCenter = value;
            UpdateLeaderPosition();
        }
    }

    public TagLeader(IndependentTag tag, Document doc)
    {
        _tag = tag;
        _doc = doc;
        _view = doc.GetElement(tag.OwnerViewId) as View;
        taggedElement = GetTaggedElement(doc, tag);
        tagHeadPosition = tag.TagHeadPosition;
        LeaderEnd = GetLeaderEnd();
        Side = GetSide();
        MeasureTag();
        TagCenter = tagHeadPosition;
    }

    /// <summary>
    /// Takes the tag size measured by the caller (one size for all tags of a run) instead of the tag's own.
    /// </summary>
    public TagLeader(IndependentTag tag, Document doc, double tagHeight, double tagWidth) : this(tag, doc)
    {
        TagHeight = tagHeight;
        TagWidth = tagWidth;
    }

    /// <summary>
    /// Writes TagCenter, the elbow and a free leader end to the tag.
    /// </summary>
    public void UpdateTagPosition()
    {
        _tag.TagHeadPosition = _tagCenter;
        tagHeadPosition = _tagCenter;

        var reference = _tag.GetTaggedReferences().FirstOrDefault();
        if (!_tag.HasLeader || reference == null) return;

        if (_tag.CanLeaderEndConditionBeAssigned(LeaderEndCondition.Free))
        {
            _tag.LeaderEndCondition = LeaderEndCondition.Free;
            _tag.SetLeaderEnd(reference, LeaderEnd);
        }

        _tag.SetLeaderElbow(reference, _elbowPosition);
    }

    /// <summary>
    /// Moves this tag's head so that it stands translateDistance from the other tag's head: along the host
    /// direction when the distance was measured along it (considerTresholdMargin), otherwise along the view's
    /// up direction for tags stacked across the view and its right direction for tags side by side. The head
    /// keeps its position across that axis and moves away from the other tag.
    /// </summary>
    public void UpdateTagPosition(TagLeader currentTag, TagLeader otherTag, bool perpendicularDirection, double maxHeight,
        double maxWidth, TagOrientation tagOrientation, LeaderEndCondition leaderEndCondition, View view,
        XYZ hostFacingOrientation, double translateDistance, bool considerTresholdMargin)
    {
        var axis = considerTresholdMargin
            ? hostFacingOrientation.Normalize()
            : perpendicularDirection ? view.UpDirection.Normalize() : view.RightDirection.Normalize();

        var currentHead = currentTag.tagHeadPosition;
        var otherHead = otherTag.tagHeadPosition;

        var along = (currentHead - otherHead).DotProduct(axis);
        var sign = along >= 0 ? 1.0 : -1.0;
        var newHead = currentHead + axis * (sign * translateDistance - along);

        currentTag._tagCenter = newHead;
        currentTag.UpdateLeaderPosition();
        currentTag._tag.TagHeadPosition = newHead;
        currentTag.tagHeadPosition = newHead;

        if (leaderEndCondition == LeaderEndCondition.Free && currentTag._tag.HasLeader &&
            currentTag._tag.CanLeaderEndConditionBeAssigned(leaderEndCondition))
        {
            var reference = currentTag._tag.GetTaggedReferences().FirstOrDefault();
            if (reference != null)
            {
                currentTag._tag.LeaderEndCondition = leaderEndCondition;
                currentTag._tag.SetLeaderEnd(reference, currentTag.LeaderEnd);
            }
        }
    }

    private static Element GetTaggedElement(Document doc, IndependentTag tag)
    {
        var local = tag.GetTaggedLocalElements().FirstOrDefault();
        if (local != null) return local;

        var reference = tag.GetTaggedReferences().FirstOrDefault();
        return reference == null ? null : doc.GetElement(reference.ElementId);
    }

    /// <summary>
    /// The centre of the tagged element as seen in the view; the tag head when there is no element.
    /// </summary>
    private XYZ GetLeaderEnd()
    {
        var box = taggedElement?.get_BoundingBox(_view) ?? taggedElement?.get_BoundingBox(null);
        if (box != null) return (box.Min + box.Max) / 2;

        if (taggedElement?.Location is LocationPoint locationPoint) return locationPoint.Point;
        if (taggedElement?.Location is LocationCurve locationCurve) return locationCurve.Curve.Evaluate(0.5, true);

        return tagHeadPosition;
    }

    /// <summary>
    /// Left when the leader end lies left of the crop box centre along the view's right direction.
    /// </summary>
    private ViewSides GetSide()
    {
        if (_view == null) return ViewSides.Right;

        var cropBox = _view.CropBox;
        var center = cropBox.Transform.OfPoint((cropBox.Min + cropBox.Max) / 2);
        return (LeaderEnd - center).DotProduct(_view.RightDirection) < 0 ? ViewSides.Left : ViewSides.Right;
    }

    private void MeasureTag()
    {
        var box = _view == null ? null : _tag.get_BoundingBox(_view);
        if (box == null) return;

        var inverse = _view.CropBox.Transform.Inverse;
        var min = inverse.OfPoint(box.Min);
        var max = inverse.OfPoint(box.Max);
        TagWidth = Math.Abs(max.X - min.X);
        TagHeight = Math.Abs(max.Y - min.Y);
    }

    /// <summary>
    /// The elbow sits level with the head, on a 45 degree line from the leader end, so the leader leaves the
    /// element diagonally and reaches the head horizontally. A segment shorter than the short curve tolerance
    /// becomes a unit line out of the view plane at its point, which crosses only a leader through that point.
    /// </summary>
    private void UpdateLeaderPosition()
    {
        var up = _view?.UpDirection ?? XYZ.BasisY;
        var right = _view?.RightDirection ?? XYZ.BasisX;

        var toEnd = LeaderEnd - _tagCenter;
        var dx = toEnd.DotProduct(right);
        var dy = toEnd.DotProduct(up);
        var sign = dx * dy >= 0 ? 1.0 : -1.0;
        _elbowPosition = _tagCenter + right * (dx - sign * dy);

        var tolerance = _doc.Application.ShortCurveTolerance;
        var outOfPlane = _view?.ViewDirection ?? XYZ.BasisZ;

        EndLine = LeaderEnd.DistanceTo(_elbowPosition) > tolerance
            ? Line.CreateBound(LeaderEnd, _elbowPosition)
            : Line.CreateBound(LeaderEnd, LeaderEnd + outOfPlane);
        BaseLine = _elbowPosition.DistanceTo(_tagCenter) > tolerance
            ? Line.CreateBound(_elbowPosition, _tagCenter)
            : Line.CreateBound(_tagCenter, _tagCenter + outOfPlane);
    }
}
