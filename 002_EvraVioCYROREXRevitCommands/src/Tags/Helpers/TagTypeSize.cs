/*
 * Measures a tag type's footprint by creating a trial tag in a view inside a transaction that is
 * rolled back, then describing the tag's bounding box relative to the placement point as
 * directions and distances to its max, min and center. CreateTagTypeSize picks room-tag or general
 * tag creation from the tagged element's category and link status. When the tag has no box in the
 * view, it moves the tagged element toward the crop region's center and reads the box again before
 * rolling back. Static helpers derive edge midpoints from a max/min pair, and ViewTagData groups
 * tag data under a view.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Enums;
using TagOrientation = Autodesk.Revit.DB.TagOrientation;

namespace EvraVio.CYROREX.Revit.Commands.Tags.Helpers
{
    public class TagTypeSize
    {
        public XYZ DirectionFromPointToBBmax { get; set; }
        public XYZ DirectionFromPointToBBmin { get; set; }

        public double DistanceFromPointToBBmax { get; set; }
        public double DistanceFromPointToBBmin { get; set; }
        public double DistanceFromPointToBBcenter { get; set; }

        public XYZ DirectionFromPointToBBcenter { get; set; }

        public XYZ BoundingBoxMax { get; set; }
        public XYZ BoundingBoxMin { get; set; }

        public XYZ TopMiddlePoint { get; set; }
        public XYZ LeftMiddlePoint { get; set; }
        public XYZ RightMiddlePoint { get; set; }
        public XYZ BottomMiddlePoint { get; set; }

        /// <summary>
        /// Example: placement point (0,0,0), max (2,1,0) and min (-2,-1,0) give distances of about
        /// 2.236 to max and min and 0 to the center (0,0,0).
        /// </summary>
        public TagTypeSize(XYZ maxPoint, XYZ minPoint, XYZ tagPlacementPoint)
        {
            //--> Set data for Max Point of Bounding Box
            this.DirectionFromPointToBBmax = XYZUtil.FindDirection(tagPlacementPoint, maxPoint);

            //--> Set data for Min Point of Bounding Box
            this.DirectionFromPointToBBmin = XYZUtil.FindDirection(tagPlacementPoint, minPoint);

            //--> Set data for Max Distance from tagPlacementPoint to Bounding Box
            this.DistanceFromPointToBBmax = tagPlacementPoint.DistanceTo(maxPoint);

            //--> Set data for Min Distance from tagPlacementPoint to Bounding Box
            this.DistanceFromPointToBBmin = tagPlacementPoint.DistanceTo(minPoint);

            //--> Set data for Direction from tagPlacementPoint to ElementBoundingBoxPointCenter
            Line line = Line.CreateBound(maxPoint, minPoint);
            // The midpoint of the max–min segment is the box center; Line.CreateBound rejects
            // endpoints closer than Revit's short-curve tolerance, so a degenerate box makes the
            // constructor throw.
            XYZ ElementBoundingBoxPointCenter = line.Midpoint();

            // Distance from point to center point of [BoundingBox max and min]
            double dist = tagPlacementPoint.DistanceTo(ElementBoundingBoxPointCenter);
            DistanceFromPointToBBcenter = dist;

            //--> Set data for Direction from tagPlacementPoint to BoundingBox
            this.DirectionFromPointToBBcenter = XYZUtil.FindDirection(tagPlacementPoint, ElementBoundingBoxPointCenter);

            //--> Set data for Max and Min Point of whole BoundingBox
            this.BoundingBoxMax = maxPoint;
            this.BoundingBoxMin = minPoint;
        }

        /// <summary>
        /// Returns null when tag creation yields null, when no bounding box can be obtained even
        /// after the move, or when any exception is thrown; the trial tag never survives because
        /// every path rolls back.
        /// </summary>
        public static TagTypeSize CreateTagTypeSize(View view, TagElement testElementToTag, Element tagType, XYZ testPoint)
        {
            using (Transaction t = TransactionUtilities.SetFailureHandling(new Transaction(view.Document)))
            {
                try
                {
                    t.Start("Create tag");

                    Element myTag;
                    // Rooms are detected by comparing the category's integer id with OST_Rooms and
                    // are created through the room-tag path.
                    if (FamilyElementUtil.GetElementIdInteger(testElementToTag.ElementBeingTagged.Category.Id) == (int)BuiltInCategory.OST_Rooms)
                    {
                        if (!testElementToTag.IsLinkedElement)
                        {
                            myTag = TagCreation.RoomTagCreate(view, tagType, testElementToTag.ElementBeingTagged, testPoint,
                                false, TagOrientation.Horizontal, false, TagElbowOrientationEnum.Horizontal, 0, null);
                        }
                        else
                        {
                            // For a linked room, the link instance is looked up by LinkedModelName
                            // and its id is passed to the room-tag creation.
                            myTag = TagCreation.RoomTagCreate(view, tagType, testElementToTag.ElementBeingTagged, testPoint,
                                false, TagOrientation.Horizontal, false, TagElbowOrientationEnum.Horizontal, 0,
                                LinkUtil.GetLinkInstanceFromString(view.Document, testElementToTag.LinkedModelName).Id);
                        }
                    }
                    else if (testElementToTag.IsLinkedElement)
                    {
                        RevitLinkInstance linkInstance = LinkUtil.GetLinkInstanceFromString(view.Document, testElementToTag.LinkedModelName);
                        // Linked non-room elements are tagged through a reference converted into
                        // the link instance's context.
                        Reference linkReference = new Reference(testElementToTag.ElementBeingTagged).CreateLinkReference(linkInstance);
                        
                        myTag = TagCreation.TagCreate(view, tagType, testElementToTag.ElementBeingTagged,
                            false, TagOrientation.Horizontal, LeaderEndCondition.Free, testPoint, testPoint,
                            false, TagElbowOrientationEnum.Horizontal, 0, null, linkReference);
                    }
                    else
                    {
                        myTag = TagCreation.TagCreate(view, tagType, testElementToTag.ElementBeingTagged,
                            false, TagOrientation.Horizontal, LeaderEndCondition.Free, testPoint, testPoint,
                            false, TagElbowOrientationEnum.Horizontal, 0, null, testElementToTag.StoredReference);
                    }

                    if (myTag != null)
                    {
                        BoundingBoxXYZ testBB = myTag.get_BoundingBox(view);

                        // A null box means the tag cannot be measured in this view, so the code
                        // tries once to move the tagged element into view.
                        if (testBB == null)
                        {
                            // Holds the id of the tagged element, which is what gets moved.
                            var ignoreBB = testElementToTag.ElementBeingTagged.Id;
                            var viewBB = CommandHelpers.GetViewBoundingBox(view);

                            if (viewBB != null)
                            {
                                var mid = XYZMath.FindMidPoint(viewBB.Max, viewBB.Min);
                                var cropBoundary = view.GetCropRegionShapeManager().GetCropShape().FirstOrDefault();
                                if (cropBoundary != null)
                                {
                                    var boundaryPlane = cropBoundary.GetPlane();
                                    if (boundaryPlane != null)
                                    {
                                        // The center of the view's bounding box is projected onto
                                        // the plane of the first crop shape, and the element is
                                        // moved by the offset from testPoint to that projection.
                                        var point2 = boundaryPlane.ProjectOnto(mid);
                                        var translation = point2 - testPoint;

                                        // Move element 
                                        ElementTransformUtils.MoveElement(view.Document, ignoreBB, translation);
                                        // The box is read again after the move; if it is still
                                        // null, the method returns null after the rollback.
                                        testBB = myTag.get_BoundingBox(view);
                                    }
                                }
                            }
                        }


                        // roll Back
                        t.RollBack();

                        // The box values were read before the rollback, so they remain usable
                        // after the tag and the move are undone.
                        if (testBB == null)
                        {
                            return null;
                        }

                        XYZ maxPoint = testBB.Max;
                        XYZ minPoint = testBB.Min;

                        // Rounding to 4 places keeps tiny floating noise in a view's right
                        // direction from counting as negative.
                        double yaw = Math.Round(view.RightDirection.Y, 4);
                        if (yaw < 0)
                        {
                            double distBetweenZMaxAndZMin = maxPoint.Z - minPoint.Z;

                            maxPoint = XYZUtil.MovePointByVectorAndDistance(testBB.Min, view.UpDirection, distBetweenZMaxAndZMin);
                            // Example: box Min (0,0,0), Max (4,2,1) and up (0,1,0) give a Z span
                            // of 1, so maxPoint becomes (0,1,0) and minPoint becomes (4,1,1).
                            minPoint = XYZUtil.MovePointByVectorAndDistance(testBB.Max, view.UpDirection.Negate(), distBetweenZMaxAndZMin);
                        }
                        return new TagTypeSize(maxPoint, minPoint, testPoint);
                    }

                    // Reached only when creation returned null; the method then falls through to
                    // return null.
                    t.RollBack();
                }
                catch (Exception)
                {
                    // HasStarted guards against rolling back when the exception came before Start
                    // or after an earlier RollBack.
                    if (t.HasStarted()) { t.RollBack(); }
                }
            }
            return null;
        }

        //  Get all type size middle point from max and min point
        public static XYZ GetTopMiddlePoint(XYZ maxPoint, XYZ minPoint)
        {
            // Example: max (4,2,0) and min (0,0,0) give (2,2,0); the other three helpers follow
            // the same pattern on the other edges.
            return new XYZ((maxPoint.X + minPoint.X) / 2, maxPoint.Y, (maxPoint.Z + minPoint.Z) / 2);
        }
        public static XYZ GetLeftMiddlePoint(XYZ maxPoint, XYZ minPoint)
        {
            return new XYZ(minPoint.X, (maxPoint.Y + minPoint.Y) / 2, (maxPoint.Z + minPoint.Z) / 2);
        }
        public static XYZ GetRightMiddlePoint(XYZ maxPoint, XYZ minPoint)
        {
            return new XYZ(maxPoint.X, (maxPoint.Y + minPoint.Y) / 2, (maxPoint.Z + minPoint.Z) / 2);
        }
        public static XYZ GetBottomMiddlePoint(XYZ maxPoint, XYZ minPoint)
        {
            return new XYZ((maxPoint.X + minPoint.X) / 2, minPoint.Y, (maxPoint.Z + minPoint.Z) / 2);
        }

    }
    /// <summary>
    /// Groups TagElementData entries under one view; the list is created in the constructor, so
    /// AddTagData can append immediately.
    /// </summary>
    public class ViewTagData
    {
        public View View { get; set; }
        public List<TagElementData> TagData { get; set; }

        public ViewTagData(View view)
        {
            this.View = view;
            this.TagData = new List<TagElementData>();
        }

        public void AddTagData(TagElementData data)
        {
            this.TagData.Add(data);
        }
    }
}
