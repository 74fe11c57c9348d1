/*
 * Arranges Revit independent tags in a view in one of two ways: by snapping them to evenly spaced
 * slots on the crop box edges, or by spreading out tags whose heads sit too close together on
 * hosts that face the same way. In the crop-box path, each tag is wrapped in a TagLeader and split
 * by side. Slot points are generated for each side, and each tag greedily takes its nearest slot.
 * Tags whose leader lines cross then swap centers, and the final positions are written back. In
 * the other path, tags are grouped by host facing, and a spacing distance is derived from the
 * angle to the view's right direction. Both paths change the document, so the caller must have an
 * open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static EvraVio.CYROREX.Core.Helpers.Math.Math;

namespace EvraVio.CYROREX.Revit.Commands.Tags.Helpers;

public class Arrange
{
    /// <summary>
    /// Returns without changes for an empty list or an inactive crop box. Every element is cast
    /// straight to IndependentTag, so each must be one.
    /// </summary>
    public static void ArrangeTagsAroundCropBox(View view, IList<Element> tags)
    {
        if (tags.Count == 0)
            return;

        if (!view.CropBoxActive)
            return;


        var leftSidedTags = new List<TagLeader>(); //and bottom-sided
        var rightSidedTags = new List<TagLeader>(); //and top-sided

        // Only the first tag is measured. Its width and height serve as the size for every
        // TagLeader built below.
        GetTagDimensions(tags.First(), view, out var tagWidth, out var tagHeight);
        var maxHeight = tagHeight;
        var maxWidth = tagWidth;

        foreach (var tag in tags)
        {
            // TagLeader decides the side. Anything not reported as Left goes into the right-hand
            // list.
            var tagLeader = new TagLeader((IndependentTag)tag, view.Document, maxHeight, maxWidth);
            if (tagLeader.Side == ViewSides.Left)
                leftSidedTags.Add(tagLeader);
            else
                rightSidedTags.Add(tagLeader);
        }

        // Each side gets exactly as many slots as it has tags, so PlaceAndSort can give every tag
        // a slot.
        var leftPositionPoints = CreateTagPositionPoints(view, leftSidedTags, ViewSides.Left);
        var rightPositionPoints = CreateTagPositionPoints(view, rightSidedTags, ViewSides.Right);


        // OrderBy is a stable sort, so the list ends up ordered by ascending leader-end Y, with
        // equal Y values keeping the descending-X order from the first sort.
        var topTags = leftSidedTags.OrderByDescending(x => x.LeaderEnd.X)
            .ToList()
            .OrderBy(x => x.LeaderEnd.Y).ToList();
        PlaceAndSort(leftPositionPoints, topTags);

        var leftTags = rightSidedTags.OrderByDescending(x => x.LeaderEnd.X)
            .ToList()
            .OrderBy(x => x.LeaderEnd.Y).ToList();
        PlaceAndSort(rightPositionPoints, leftTags);
    }

    /// <summary>
    /// Each tag in list order takes the slot nearest its current center, and that slot is removed
    /// so no two tags share one. A tag that finds no slots left keeps its center.
    /// </summary>
    private static void PlaceAndSort(List<XYZ> positionPoints, List<TagLeader> tags)
    {
        foreach (var tagLeader in tags)
        {
            if (positionPoints.Count == 0)
                continue;

            var nearestPoint = FindNearestPoint(positionPoints, tagLeader.TagCenter);
            tagLeader.TagCenter = nearestPoint;
            positionPoints.Remove(nearestPoint);
        }

        // A second pass checks every pair again after the first pass's swaps, since a swap can
        // make new crossings.
        UnCross(tags);
        UnCross(tags);

        // Positions are pushed to the tags only once, after all slot assignments and swaps are
        // done.
        foreach (var tagLeader in tags) tagLeader.UpdateTagPosition();
    }


    /// <summary>
    /// Elements that are not IndependentTag are skipped here, but the size still comes from the
    /// first element. If that element is not a tag, the size is 0 by 0.
    /// </summary>
    public static void ArrangeTagsWithSimilarCoord(View view, IList<Element> tags, TagOrientation tgOrient,
        LeaderEndCondition ldCondition)
    {
        if (tags.Count == 0)
            return;

        GetTagDimensions(tags.First(), view, out var tagWidth, out var tagHeight);
        var maxHeight = tagHeight;
        var maxWidth = tagWidth;

        var tagsList = new List<TagLeader>();
        foreach (var tag in tags)
            if (tag is IndependentTag)
            {
                TagLeader tagLeader = new TagLeader(tag as IndependentTag, view.Document);
                tagsList.Add(tagLeader);
            }

        // Groups tags by their host's rounded facing direction, each group sorted along the line
        // its hosts lie on. Hosts that are not FamilyInstance are dropped.
        var groupedTags = OrderTagsByHostFacingDirection(tagsList, view);


        var viewRightDirection = view.RightDirection;

        // Extra gap added to every spacing distance, in the document's internal length units.
        const double margin = 0.6;
        foreach (var tagFacingDirection in groupedTags.Keys)
        {
            // The first tag's host stands for the whole group, since all hosts in a group share a
            // grouping key.
            var facingOrientation = (groupedTags[tagFacingDirection].First().taggedElement as FamilyInstance)
                .FacingOrientation;
            var hostGroup = groupedTags[tagFacingDirection];
            var relatedHeadPositions = new List<XYZ>();
            double translateDistance;
            for (var i = 0; i < hostGroup.Count; i++) relatedHeadPositions.Add(hostGroup[i].tagHeadPosition);

            // Cos and Sin of 1.5708 radians are about 0 and 1, so the next line rotates the facing
            // vector by roughly 90 degrees in the XY plane: a facing of (1,0,0) becomes about
            // (0,1,0).
            var roundCos = Math.Cos(1.5708);
            var roundSin = Math.Sin(1.5708);
            
            var hostFacingOrientation = new XYZ((roundCos * facingOrientation.X) - (roundSin * facingOrientation.Y),
                (roundSin * facingOrientation.X) + (roundCos * facingOrientation.Y), 0);
            
            // Flips the direction to point toward +Y when it is vertical, or toward +X otherwise.
            // Opposite-facing hosts then give the same angle: (-1,0,0) becomes (1,0,0) and
            // (0,-1,0) becomes (0,1,0).
            if (Math.Round(hostFacingOrientation.X, 2) == 0 && Math.Round(hostFacingOrientation.Y, 2) < 0)
            {
                hostFacingOrientation = hostFacingOrientation.Negate();
            }
            else if (Math.Round(hostFacingOrientation.X, 2) != 0 && Math.Round(hostFacingOrientation.X, 2) < 0)
            {
                hostFacingOrientation = hostFacingOrientation.Negate();
            }

            var theta = Math.Round(Rads2Angle(viewRightDirection.AngleTo(hostFacingOrientation)));
            var perpendicularDirection = false;
            var considerTresholdMargin = false;
            //means that tags are perpendicular
            if (theta >= 85 && theta <= 95)
            {
                // Near-perpendicular hosts get tags stacked by tag height plus the margin.
                translateDistance = maxHeight + margin;
                perpendicularDirection = true;
            }
            else if ((theta >= 0 && theta <= 6) || (theta >= 175 && theta <= 185))
            {
                // Near-parallel hosts get tags spaced by tag width plus the margin.
                translateDistance = maxWidth + margin;
            }
            else
            {
                // The angle of this offset vector is the cutoff that chooses the sine formula or
                // the cosine formula below. Its offset uses height only, or width and height,
                // depending on tag orientation.
                XYZ maxLine = tgOrient != TagOrientation.Horizontal
                    ? new XYZ(viewRightDirection.X + maxHeight, viewRightDirection.Y + maxHeight, 0)
                    : new XYZ(viewRightDirection.X + maxWidth, viewRightDirection.Y + maxHeight, 0);

                var thetaMax = Rads2Angle(viewRightDirection.AngleTo(maxLine));

                if (theta >= thetaMax)
                {
                    // Projects the relevant half-size onto the slanted direction. With maxWidth 2,
                    // theta 30 and a non-horizontal orientation: 1 / 0.5 * 2 + 0.6 = 4.6.
                    translateDistance = tgOrient != TagOrientation.Horizontal
                        ? (maxWidth / 2) / Math.Sin(Angle2Rads(theta)) * 2 + margin
                        : (maxHeight / 2) / Math.Sin(Angle2Rads(theta)) * 2 + margin;
                    perpendicularDirection = true;
                }
                else
                {
                    translateDistance = tgOrient != TagOrientation.Horizontal
                        ? (maxHeight / 2) / Math.Cos(Angle2Rads(theta)) * 2 + margin
                        : (maxWidth / 2) / Math.Cos(Angle2Rads(theta)) * 2 + margin;
                }

                // The spacing becomes the distance the first head point moves when shifted along
                // the unit facing vector by translateDistance. considerTresholdMargin tells
                // UpdateTagPosition that this slanted branch set the distance.
                var tresholdDistance = Transform.CreateTranslation(hostFacingOrientation.Normalize() * translateDistance)
                    .OfPoint(relatedHeadPositions[0]).DistanceTo(relatedHeadPositions[0]);

                translateDistance = tresholdDistance;
                considerTresholdMargin = true;
            }

            // For each tag, only the first later tag whose head lies closer than translateDistance
            // triggers a move, and then the inner loop stops. With a Free end condition, the
            // leader end is first moved to the host's center.
            for (var i = 0; i < hostGroup.Count; i++)
            {
                var currentTag = hostGroup[i];
                if (ldCondition == LeaderEndCondition.Free)
                {
                    UpdateLeaderEndToCenter(currentTag, ldCondition, view);
                }

                for (var j = 0; j < hostGroup.Count; j++)
                    if (j > i && relatedHeadPositions[i].DistanceTo(relatedHeadPositions[j]) < translateDistance)
                    {
                        currentTag.UpdateTagPosition(currentTag, hostGroup[j], perpendicularDirection, maxHeight,
                            maxWidth, tgOrient, ldCondition, view, hostFacingOrientation, translateDistance,
                            considerTresholdMargin);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Does nothing if the tag cannot take this end condition. For Free, the leader end goes to the
    /// midpoint of the host's bounding box as seen in the given view.
    /// </summary>
    public static void UpdateLeaderEndToCenter(TagLeader tagLeader, LeaderEndCondition ldCondition, View view)
    {
        var _tag = tagLeader._tag;
        if (!_tag.CanLeaderEndConditionBeAssigned(ldCondition)) return;
        
        _tag.LeaderEndCondition = ldCondition;
        if (_tag.CanLeaderEndConditionBeAssigned(ldCondition))
        {
            _tag.LeaderEndCondition = ldCondition;
            if (ldCondition == LeaderEndCondition.Free)
            {
                var boundingBox = tagLeader.taggedElement.get_BoundingBox(view);
                var maxPoint = boundingBox.Max;
                var minPoint = boundingBox.Min;

                XYZ centerPoint = (maxPoint + minPoint) / 2;

                if (centerPoint != null)
                {
                    _tag.SetLeaderEnd(_tag.GetTaggedReferences().FirstOrDefault(), centerPoint);
                }
            }
        }
    }

    /// <summary>
    /// Elements that are not IndependentTag become null and are skipped. Only FamilyInstance hosts
    /// get a moved leader end, and they use the model bounding box because no view is passed.
    /// </summary>
    public static void UpdateLeaderEndToCenter(List<Element> tags, LeaderEndCondition ldCondition)
    {
        foreach (var tag in tags.Select(x => x as IndependentTag))
        {
            if (tag != null && tag.CanLeaderEndConditionBeAssigned(ldCondition))
            {
                tag.LeaderEndCondition = ldCondition;
                if (ldCondition == LeaderEndCondition.Free)
                {
                    var doc = tag.Document;
                    var taggedElIds = tag.GetTaggedReferences();
                    var elementId = taggedElIds?.FirstOrDefault()?.ElementId;

                    var taggedEl = doc.GetElement(elementId);


                    if (taggedEl != null && taggedEl is FamilyInstance)
                    {
                        var boundingBox = taggedEl.get_BoundingBox(null);
                        var maxPoint = boundingBox.Max;
                        var minPoint = boundingBox.Min;
                        XYZ centerPoint = (maxPoint + minPoint) / 2;

                        if (centerPoint != null)
                        {
                            tag.SetLeaderEnd(tag.GetTaggedReferences().FirstOrDefault(),
                                centerPoint);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The key is only the Y component of the facing rounded to three places. Facings (1,0,0) and
    /// (-1,0,0) share key 0, while (0,1,0) and (0,-1,0) get keys 1 and -1.
    /// </summary>
    private static Dictionary<double, List<TagLeader>> OrderTagsByHostFacingDirection(List<TagLeader> tags, View view)
    {
        Dictionary<double, List<TagLeader>> groupedByFacingOrientation = new Dictionary<double, List<TagLeader>>();
        foreach (var tagLeader in tags)
        {
            var tag = tagLeader.taggedElement as FamilyInstance;
            if (tag != null)
            {
                var roundedFacingDirection = new XYZ(
                    Math.Round(tag.FacingOrientation.X, 3),
                    Math.Round(tag.FacingOrientation.Y, 3),
                    Math.Round(tag.FacingOrientation.Z, 3));

                if (groupedByFacingOrientation.ContainsKey(roundedFacingDirection.Y))
                {
                    List<TagLeader> list = new List<TagLeader>();
                    list = groupedByFacingOrientation[roundedFacingDirection.Y];
                    list.Add(tagLeader);
                    groupedByFacingOrientation[roundedFacingDirection.Y] = list;
                }
                else
                {
                    groupedByFacingOrientation.Add(roundedFacingDirection.Y,
                        new List<TagLeader>() { tagLeader });
                }
            }
        }

        // Key-0 groups, hosts facing along X, are sorted by head Y. All other groups are sorted by
        // head X. Only values change here, so the key set stays the same while indexing it.
        for (var i = 0; i < groupedByFacingOrientation.Count; i++)
        {
            var key = groupedByFacingOrientation.Keys.ElementAt(i);
            var list = groupedByFacingOrientation[key];

            List<TagLeader> sortedList = new List<TagLeader>();
            sortedList = key != 0
                ? list.OrderBy(tg => tg.tagHeadPosition.X).ToList()
                : list.OrderBy(tg => tg.tagHeadPosition.Y).ToList();

            groupedByFacingOrientation[key] = sortedList;
        }

        return groupedByFacingOrientation;
    }

    /// <summary>
    /// Swaps the centers of two tags when any of their BaseLine and EndLine curves intersect with
    /// an Overlap result. Each pair is visited twice, once in each order.
    /// </summary>
    private static void UnCross(List<TagLeader> tags)
    {
        foreach (var tag in tags)
        {
            foreach (var collidingTag in tags)
            {
                if (tag == collidingTag)
                    continue;

                if (CurveIntersectCompatExtensions.Intersect(tag.BaseLine, collidingTag.BaseLine, CurveIntersectResultOption.Simple).Result == SetComparisonResult.Overlap ||
                    CurveIntersectCompatExtensions.Intersect(tag.BaseLine, collidingTag.EndLine, CurveIntersectResultOption.Simple).Result == SetComparisonResult.Overlap||
                    CurveIntersectCompatExtensions.Intersect(tag.EndLine, collidingTag.BaseLine, CurveIntersectResultOption.Simple).Result == SetComparisonResult.Overlap||
                    CurveIntersectCompatExtensions.Intersect(tag.EndLine, collidingTag.EndLine, CurveIntersectResultOption.Simple).Result == SetComparisonResult.Overlap)
                {
                    var temp = tag.TagCenter;
                    tag.TagCenter = collidingTag.TagCenter;
                    collidingTag.TagCenter = temp;
                }
            }
        }
    }

    /// <summary>
    /// Measures a tag by creating a temporary horizontal copy at the host's center, reading its
    /// bounding box in the view, and deleting the copy. Returns 0 by 0 for anything that is not an
    /// IndependentTag.
    /// </summary>
    private static void GetTagDimensions(Element tag, View view, out double tagWidth, out double tagHeight)
    {
        tagWidth = 0;
        tagHeight = 0;

        if (tag is not IndependentTag)
            return;

        var tempTag = tag as IndependentTag;
        //Copy tag to get dimension
        var doc = tag.Document;
        var taggedElIds = tempTag.GetTaggedReferences();
        var elementId = taggedElIds?.FirstOrDefault()?.ElementId;

        var taggedEl = doc.GetElement(elementId);
        XYZ taggedElCenter = null;

        if (taggedEl.Location is LocationPoint)
        {
            taggedElCenter = (taggedEl.Location as LocationPoint).Point;
        }
        else if (taggedEl.Location is LocationCurve)
        {
            // A normalized parameter of 0.5 gives the midpoint of the location curve.
            taggedElCenter = (taggedEl.Location as LocationCurve).Curve.Evaluate(0.5, false);
        }
        else
            foreach (var ob in taggedEl.get_Geometry(new Options()))
                if (ob is Solid solid)
                    taggedElCenter = solid.ComputeCentroid();

        var ottaggedElReference = new Reference(taggedEl);

        IndependentTag copyTag = null;
        if (ottaggedElReference != null)
            try
            {
                copyTag = IndependentTag.Create(view.Document, tag.GetTypeId(), view.Id,
                    ottaggedElReference, false, TagOrientation.Horizontal, taggedElCenter);
            }
            catch (Exception e)
            {
                // The failure is written to the console and rethrown, so no size is returned and
                // no copy is left to delete.
                Console.WriteLine(e);
                throw;
            }
        else
            copyTag = tag as IndependentTag;

        var tagBox = copyTag.get_BoundingBox(view);

        //Calculate dimension with bounding box in view area
        var cropBox = view.CropBox;
        // The inverse crop transform maps world points into crop box coordinates, where X and Y
        // run along the view's horizontal and vertical, so the differences are on-screen extents.
        tagHeight = cropBox.Transform.Inverse.OfPoint(tagBox.Max).Y - cropBox.Transform.Inverse.OfPoint(tagBox.Min).Y;
        tagWidth = cropBox.Transform.Inverse.OfPoint(tagBox.Max).X - cropBox.Transform.Inverse.OfPoint(tagBox.Min).X;

        view.Document.Delete(copyTag.Id);
    }

    /// <summary>
    /// Starts from the first point and replaces it only on a strictly smaller distance, so among
    /// equally near points the earliest wins. The list must not be empty.
    /// </summary>
    private static XYZ FindNearestPoint(List<XYZ> points, XYZ basePoint)
    {
        var result = points.FirstOrDefault();
        var distance = basePoint.DistanceTo(result);
        basePoint.DistanceTo(result);
        foreach (var point in points)
            if (basePoint.DistanceTo(point) < distance)
            {
                result = point;
                distance = basePoint.DistanceTo(point);
            }

        return result;
    }

    /// <summary>
    /// Returns an empty list when there are no tags. Left slots share the X of the crop box's
    /// minimum world corner; right slots share the X of its maximum corner.
    /// </summary>
    private static List<XYZ> CreateTagPositionPoints(View activeView, List<TagLeader> tagLeaders, ViewSides side)
    {
        var nearestTagPosition = new List<XYZ>();
        var cropBox = activeView.CropBox;
        
        if (tagLeaders.Count == 0) return nearestTagPosition;

        var maxHeight = tagLeaders.Max(x => x.TagHeight);
        var maxWidth = tagLeaders.Max(x => x.TagWidth);

        var transform = cropBox.Transform;
        var cropBoxMinWorld = transform.OfPoint(cropBox.Min);
        var cropBoxMaxWorld = transform.OfPoint(cropBox.Max);
        
        // Slots are spaced along Y by crop height divided by tag count, up from the bottom corner
        // on the left and down from the top corner on the right, with Z set to 0. A height of 10
        // with 4 tags gives offsets 0, 2.5, 5 and 7.5.
        var offSetY = (cropBoxMaxWorld.Y - cropBoxMinWorld.Y) / tagLeaders.Count;
        var gridCountY = Math.Round((cropBoxMaxWorld.Y - cropBoxMinWorld.Y) / offSetY);
        
        XYZ startTop = new XYZ(cropBoxMaxWorld.X, cropBoxMaxWorld.Y, 0);
        XYZ startBottom = new XYZ(cropBoxMinWorld.X, cropBoxMinWorld.Y, 0);

        //create possible Tag positions in view area
        for (var i = 0; i < tagLeaders.Count; i++)
            if (side == ViewSides.Left)
                nearestTagPosition.Add(startBottom + new XYZ(0, offSetY * i, 0));
            else
                nearestTagPosition.Add(startTop - new XYZ(0, offSetY * i, 0));

        return nearestTagPosition;
    }
}
