/*
 * Places Revit tags in a view. TagCreate makes an independent tag on an element reference. When a
 * leader is requested, it also places the head, sets the leader end condition and can add a custom
 * elbow worked out by GeTagElbowPoint from the tag type's bounding-box size. GeTagElbowPoint
 * returns a point and uses out flags to tell the caller whether that point is a real elbow and
 * whether the head should move. RoomTagCreate makes a room tag, including one for a room in a
 * linked model, then fixes its height, type, leader and orientation. Every call edits the
 * document, so it must run inside an open transaction.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Enums;
using TagOrientation = Autodesk.Revit.DB.TagOrientation;

#pragma warning disable CS8625

namespace EvraVio.CYROREX.Revit.Commands.Tags.Helpers;

public static class TagCreation
{
    /// <summary>
    /// Returns null when fmInsta is null. Otherwise returns the new tag, whose leader geometry is
    /// set only when leader is true.
    /// </summary>
    public static Element TagCreate(View view, Element tagType, Element fmInsta, bool leader,
        TagOrientation orientation, LeaderEndCondition condition,
        XYZ tgPoint, XYZ leaderEndPoint, bool useCustomElbow, TagElbowOrientationEnum tagElbowOrientation,
        double elbowOffset, TagTypeSize tagFamilySize, Reference reference = null)
    {
        IndependentTag tag = null;

        if (fmInsta != null)
        {
            // A supplied reference is used as given. The same reference is later used to set the
            // leader end and the elbow.
            if (reference == null) reference = new Reference(fmInsta);

            tag = IndependentTag.Create(view.Document, tagType.Id, view.Id, reference, leader,
                orientation, tgPoint);

            if (leader)
            {
                // The head is set to tgPoint first, so a custom elbow can move it again
                // afterwards.
                tag.TagHeadPosition = tgPoint;

                XYZ elbowPoint = null;
                XYZ newTagPoint = null;

                var newTagPointSet = false;
                var newElbowSet = false;

                if (useCustomElbow)
                {
                    elbowPoint = GeTagElbowPoint(view, tag, tagFamilySize, tgPoint,
                        leaderEndPoint, tagElbowOrientation, condition, elbowOffset, out newElbowSet, out newTagPointSet,
                        out newTagPoint);

                    // The head is only moved when the elbow calculation asked for it. Otherwise it
                    // stays at tgPoint.
                    if (newTagPointSet)
                    {
                        tag.TagHeadPosition = newTagPoint;
                    }
                }

                // If the tag refuses this condition, the leader keeps the condition it was created
                // with and no free end point is set.
                if (tag.CanLeaderEndConditionBeAssigned(condition))
                {
                    tag.LeaderEndCondition = condition;

                    if (condition == LeaderEndCondition.Free)
                        tag.SetLeaderEnd(reference, leaderEndPoint);
                }

                // The elbow is set last, after the end condition. The fallback returns of
                // leaderEndPoint leave newElbowSet false, so they are never applied as an elbow.
                if (useCustomElbow && elbowPoint != null && newElbowSet)
                {
                    tag.SetLeaderElbow(reference, elbowPoint);
                }
            }
        }

        return tag;
    }

    /// <summary>
    /// Returns the elbow point. newElbowPointWasSet says whether the caller should apply it, and
    /// newTagPointSet with newTagPoint says whether the head should move.
    /// </summary>
    private static XYZ GeTagElbowPoint(View view, IndependentTag tag, TagTypeSize tagFamilySize, XYZ tagPoint,
        XYZ leaderEndPoint, TagElbowOrientationEnum tagElbowOrientation, LeaderEndCondition leaderEndCondition,
        double elbowOffset, out bool newElbowPointWasSet, out bool newTagPointSet, out XYZ newTagPoint)
    {
        newElbowPointWasSet = false;
        newTagPointSet = false;

        newTagPoint = null;

        // Without size data, both flags stay false, so the caller changes neither the elbow nor
        // the head.
        if (tagFamilySize == null) return leaderEndPoint;

        // Vector from the leader end to the head. It is used only for the parallel checks that
        // decide whether an elbow is possible.
        var deltaY = tagPoint - leaderEndPoint;

        var leaderEndDirection = deltaY.Normalize();

        // The tag's box corners are rebuilt around the placement point from the stored directions
        // and distances, so the box follows tgPoint.
        var maxPoint = XYZUtil.MovePointByVectorAndDistance(tagPoint, tagFamilySize.DirectionFromPointToBBmax,
            tagFamilySize.DistanceFromPointToBBmax);

        var minPoint = XYZUtil.MovePointByVectorAndDistance(tagPoint, tagFamilySize.DirectionFromPointToBBmin,
            tagFamilySize.DistanceFromPointToBBmin);

        var leftMiddlePoint = TagTypeSize.GetLeftMiddlePoint(maxPoint, minPoint);
        var rightMiddlePoint = TagTypeSize.GetRightMiddlePoint(maxPoint, minPoint);

        var bottomMiddlePoint = TagTypeSize.GetBottomMiddlePoint(maxPoint, minPoint);
        var topMiddlePoint = TagTypeSize.GetTopMiddlePoint(maxPoint, minPoint);

        // Free leaders keep the elbow at the original head point and slide the head away. Attached
        // leaders keep the head and put the elbow just outside the box side nearest the leader
        // end.
        if (leaderEndCondition == LeaderEndCondition.Free)
        {
            if (tagElbowOrientation == TagElbowOrientationEnum.Horizontal)
            {
                // checking if the leader direction is parallel to the right direction of the view
                // in this condition no elbow and straight lines can be created
                // and should return the leader end point
                if (view.RightDirection.IsParallel(leaderEndDirection)) return leaderEndPoint;

                var leftDistance = leaderEndPoint.DistanceTo(leftMiddlePoint);
                // The check is true when the leader end is nearer the left side or equally near
                // both sides.
                var isMovingTowardsRight = leaderEndPoint.DistanceTo(rightMiddlePoint) >= leftDistance;

                var dir = isMovingTowardsRight
                    ? view.RightDirection.Negate()
                    : view.RightDirection;

                // The head moves by half the box width plus the offset. For example, a box 2 ft
                // wide along RightDirection with elbowOffset 0.5 moves 1.5 ft. When the leader end
                // is nearer the left side, dir.Negate() is RightDirection, so the head moves
                // right.
                newTagPoint = XYZUtil.MovePointByVectorAndDistance(tagPoint, dir.Negate(),
                    elbowOffset + Math.Abs((maxPoint - minPoint).DotProduct(view.RightDirection)) / 2);

                var newElbowPoint = tagPoint;
                newElbowPointWasSet = true;
                newTagPointSet = true;
                return newElbowPoint;
            }
            else
            {
                // checking if the leader direction is parallel to the UP direction of the view
                // in this condition no elbow and straight lines can be created
                // and should return the leader end point
                if (view.UpDirection.IsParallel(leaderEndDirection)) return leaderEndPoint;

                var upDistance = leaderEndPoint.DistanceTo(topMiddlePoint);
                // The check is true when the leader end is nearer the top or equally near both
                // ends.
                var isMovingTowardsDown = leaderEndPoint.DistanceTo(bottomMiddlePoint) >= upDistance;

                var dir = isMovingTowardsDown
                    ? view.UpDirection
                    : view.UpDirection.Negate();

                // When the view's up direction is world Z, as in elevations and sections, the box
                // height is read from the Z extent. Otherwise it is read from the Y difference of
                // the top and bottom midpoints.
                if (view.UpDirection.IsParallel(XYZ.BasisZ))
                {
                    // Like the plan branch below, dir.Negate() is used, so both branches move the
                    // head in the same direction for the same closeness test.
                    newTagPoint = XYZUtil.MovePointByVectorAndDistance(tagPoint, dir.Negate(),
                        elbowOffset + (tagFamilySize.BoundingBoxMax.Z - tagFamilySize.BoundingBoxMin.Z) / 2);
                }
                else
                {
                    newTagPoint = XYZUtil.MovePointByVectorAndDistance(tagPoint, dir.Negate(),
                        elbowOffset + (topMiddlePoint.Y - bottomMiddlePoint.Y) / 2);
                }

                var newElbowPoint = tagPoint;
                newElbowPointWasSet = true;
                newTagPointSet = true;
                return newElbowPoint;
            }
        }
        else
        {
            if (tagElbowOrientation == TagElbowOrientationEnum.Horizontal)
            {
                // checking if the leader direction is parallel to the right direction of the view
                // in this condition no elbow and straight lines can be created
                // and should return the leader end point
                if (view.RightDirection.IsParallel(leaderEndDirection)) return leaderEndPoint;

                var leftDistance = leaderEndPoint.DistanceTo(leftMiddlePoint);
                var isMovingTowardsRight = leaderEndPoint.DistanceTo(rightMiddlePoint) >= leftDistance;

                // The elbow starts at the side midpoint facing the leader end.
                var resultPoint = isMovingTowardsRight
                    ? leftMiddlePoint
                    : rightMiddlePoint;

                var dir = isMovingTowardsRight
                    ? view.RightDirection.Negate()
                    : view.RightDirection;

                // It is then pushed outward by elbowOffset. For example, with the leader end
                // nearer the left, the elbow lies elbowOffset to the left of the left midpoint.
                var newElbowPoint = XYZUtil.MovePointByVectorAndDistance(resultPoint, dir, elbowOffset);
                newElbowPointWasSet = true;
                return newElbowPoint;
            }
            else
            {
                // checking if the leader direction is parallel to the UP direction of the view
                // in this condition no elbow and straight lines can be created
                // and should return the leader end point
                if (view.UpDirection.IsParallel(leaderEndDirection)) return leaderEndPoint;

                var upDistance = leaderEndPoint.DistanceTo(topMiddlePoint);
                var isMovingTowardsDown = leaderEndPoint.DistanceTo(bottomMiddlePoint) >= upDistance;

                // Same pattern vertically: the top midpoint is used when the leader end is nearer
                // the top, pushed up by elbowOffset.
                var resultPoint = isMovingTowardsDown
                    ? topMiddlePoint
                    : bottomMiddlePoint;

                var dir = isMovingTowardsDown
                    ? view.UpDirection
                    : view.UpDirection.Negate();

                var newElbowPoint = XYZUtil.MovePointByVectorAndDistance(resultPoint, dir, elbowOffset);

                // In views whose up direction is Z, the elbow stays at the original head point.
                // The head moves along dir by elbowOffset plus half the box's Z height.
                if (view.UpDirection.IsParallel(XYZ.BasisZ))
                {
                    newTagPointSet = true;
                    newElbowPointWasSet = true;
                    newTagPoint = XYZUtil.MovePointByVectorAndDistance(tagPoint, dir,
                        elbowOffset + (tagFamilySize.BoundingBoxMax.Z - tagFamilySize.BoundingBoxMin.Z) / 2);
                    return tagPoint;
                }
                else
                {
                    newElbowPointWasSet = true;
                    return newElbowPoint;
                }
            }
        }
    }

    public static Element RoomTagCreate(View view, Element tagType, Element fmInsta, XYZ tgPoint, bool leader,
        TagOrientation orientation, bool useCustomElbow, TagElbowOrientationEnum tagElbowOrientation,
        double elbowOffset, ElementId linkElementInstance = null)
    {
        Element tag = null;
        if (fmInsta != null)
        {
            // Room tags are placed by a plan UV point, so the Z value is dropped here and restored
            // below.
            var uv = new UV(tgPoint.X, tgPoint.Y);

            // For a linked room, the link instance id is paired with the room's id inside the
            // linked document.
            tag = linkElementInstance != null
                ? view.Document.Create.NewRoomTag(new LinkElementId(linkElementInstance, fmInsta.Id), uv, view.Id)
                : view.Document.Create.NewRoomTag(new LinkElementId(fmInsta.Id), uv, view.Id);

            // A tag point with Z of 10 gives a tag created in the view plane and then moved up by
            // 10. A Z of exactly zero needs no move.
            if (tgPoint.Z > 0 || tgPoint.Z < 0)
            {
                var moveDirection = new XYZ(0, 0, tgPoint.Z);

                ElementTransformUtils.MoveElement(view.Document, tag.Id, moveDirection);
            }

            // The type is changed after creation. A null tagType leaves the document's default
            // room tag type in place.
            if (tagType != null && tag != null)
                tag.ChangeTypeId(tagType.Id);

            // The as cast yields null for any other element type, and then the leader and
            // orientation settings are skipped.
            var spatialTag = tag as RoomTag;

            if (spatialTag != null)
            {
                spatialTag.HasLeader = leader;
                spatialTag.TagOrientation = TransformTagOrientationToSpatialElementTagOrientation(orientation);
            }
        }

        return tag;
    }

    /// <summary>
    /// Maps the shared tag orientation onto the room-tag enum.
    /// </summary>
    private static SpatialElementTagOrientation TransformTagOrientationToSpatialElementTagOrientation(
        TagOrientation tagOrientation)
    {
        switch (tagOrientation)
        {
            case TagOrientation.Horizontal:
                return SpatialElementTagOrientation.Horizontal;
            case TagOrientation.Vertical:
                return SpatialElementTagOrientation.Vertical;
        }

        // Any orientation other than Horizontal or Vertical falls back to the enum's zero value.
        return default;
    }
}
