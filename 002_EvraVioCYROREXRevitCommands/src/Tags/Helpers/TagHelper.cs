/*
 * Groups elements that need tags, finds linked elements still untagged in a view, and works out
 * points and directions for placing tags. GroupElementsBySharedProperties gives each element a
 * key, which is either the text a trial tag would show or a value read from its parameters.
 * Elements with the same key are then split again into chains of nearby tag points by
 * GroupElementsByProximity. Reading tag text places a real tag inside a transaction that is always
 * rolled back, so it needs a document that can open a transaction. The center, facing and elbow
 * helpers only do arithmetic on the TagPoint and FacingDirection of the given TagElement list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using System.Linq;
using Category = Autodesk.Revit.DB.Category;
using CommandSettings_Tags = EvraVio.CYROREX.Model.CommandSettings.Tags;
using Room = Autodesk.Revit.DB.Architecture.Room;
using TagOrientation = Autodesk.Revit.DB.TagOrientation;

namespace EvraVio.CYROREX.Revit.Commands.Tags.Helpers
{
    /// <summary>
    /// Holds one category, the creation settings for that category and the elements to tag with
    /// them, set together through the constructor.
    /// </summary>
    public class TagElementData
    {
        public Category Category { get; set; }
        public CommandSettings_Tags.TagCreationSetting Settings { get; set; }
        public List<TagElement> TagElements { get; set; }

        public TagElementData(Category category, CommandSettings_Tags.TagCreationSetting settings, List<TagElement> tagElements)
        {
            Category = category;
            Settings = settings;
            TagElements = tagElements;
        }
    }

    public class TagHelper
    {
        /// <summary>
        /// Returns a list of groups. First come groups of elements with the same non-empty key,
        /// each split by proximity when proximityDistance is above zero and kept whole when it is
        /// zero or negative. Last come one-element groups for every element whose key is empty.
        /// Each group from the first part holds elements with one shared key.
        /// </summary>
        public static List<List<TagElement>> GroupElementsBySharedProperties(List<TagElement> tagElements, double proximityDistance, View view)
        {
            var groups = new List<List<TagElement>>();

            // GroupBy keeps keys in the order they first appear in the input, so the groups follow
            // that order. The empty-key bucket is dropped here and added back one element at a
            // time further down.
            var elementsByProperty = tagElements
                .GroupBy(te => GetElementGroupingKey(te, view))
                .Where(g => !string.IsNullOrEmpty(g.Key))
                .ToList();

            foreach (var group in elementsByProperty)
            {
                var groupElements = group.ToList();

                if (proximityDistance > 0)
                {
                    var subGroups = GroupElementsByProximity(groupElements, proximityDistance, view);
                    groups.AddRange(subGroups);
                }
                else
                {
                    groups.Add(groupElements);
                }
            }

            // The key is computed again for each element here, so each element without a key ends
            // up alone in its own group and is never merged with others.
            var elementsWithOutDefinitionGroup = tagElements.Where(te => string.IsNullOrEmpty(GetElementGroupingKey(te, view))).ToList();
            foreach (var element in elementsWithOutDefinitionGroup)
            {
                groups.Add(new List<TagElement> { element });
            }

            return groups;
        }

        /// <summary>
        /// Prefers the text the element's tag would actually display, so two elements of different
        /// types that show the same label fall into one group. Parameters are used only when there
        /// is no tag type or view, or when the tag text is empty.
        /// </summary>
        public static string GetElementGroupingKey(TagElement tagElement, View view = null)
        {
            if (tagElement == null || tagElement.ElementBeingTagged == null)
                return string.Empty;

            if (tagElement.TagType != null && view != null)
            {
                var tagText = GetActualTagText(tagElement, view);
                if (!string.IsNullOrEmpty(tagText))
                {
                    return tagText;
                }
            }

            return GetElementGroupingKeyByParameters(tagElement.ElementBeingTagged);
        }

        /// <summary>
        /// Places a trial tag at the element's center, reads its text and rolls the transaction
        /// back on every path, so the model is left unchanged. Any exception is caught, and any
        /// failure gives an empty string.
        /// </summary>
        private static string GetActualTagText(TagElement testElementToTag, View view)
        {
            if (testElementToTag == null || testElementToTag.TagType == null || view == null)
                return string.Empty;

            var actualTagTypeId = testElementToTag.TagType;

            using (Transaction transaction = TransactionUtilities.SetFailureHandling(new Transaction(view.Document)))
            {
                try
                {
                    transaction.Start("Create tag");

                    // When no center point can be found, nothing is tagged and the key falls back
                    // to parameters.
                    var intersect = TagElement.FindElementCenter(testElementToTag.ElementBeingTagged, view, testElementToTag.IsLinkedElement, "");

                    if (intersect == null)
                    {
                        transaction.RollBack();
                        return string.Empty;
                    }

                    Element tagElement;
                    // Rooms need a room tag, not an independent tag. For a linked room, the link
                    // instance id is passed so the tag can point at the room inside that link.
                    if (FamilyElementUtil.GetElementIdInteger(testElementToTag.ElementBeingTagged.Category.Id) == (int)BuiltInCategory.OST_Rooms)
                    {
                        tagElement = TagCreation.RoomTagCreate(view, actualTagTypeId, testElementToTag.ElementBeingTagged,
                            intersect, false, TagOrientation.Horizontal, false,
                            TagElbowOrientationEnum.Horizontal, 0, testElementToTag.IsLinkedElement ? LinkUtil.GetLinkInstanceFromString(view.Document, testElementToTag.LinkedModelName).Id : null);
                    }
                    else
                    {
                        if (testElementToTag.IsLinkedElement)
                        {
                            RevitLinkInstance rli = LinkUtil.GetLinkInstanceFromString(view.Document, testElementToTag.LinkedModelName);
                            // A linked element is tagged through a reference converted into the
                            // link instance's space. A host element uses the reference already
                            // stored on the TagElement.
                            Reference reference = new Reference(testElementToTag.ElementBeingTagged).CreateLinkReference(rli);

                            tagElement = TagCreation.TagCreate(view, actualTagTypeId, testElementToTag.ElementBeingTagged, false,
                                                  TagOrientation.Horizontal, LeaderEndCondition.Free, intersect, intersect,
                                                  false, TagElbowOrientationEnum.Horizontal, 0, null, reference);
                        }
                        else
                        {
                            tagElement = TagCreation.TagCreate(view, actualTagTypeId, testElementToTag.ElementBeingTagged, false,
                                                  TagOrientation.Horizontal, LeaderEndCondition.Free, intersect, intersect,
                                                  false, TagElbowOrientationEnum.Horizontal, 0, null, testElementToTag.StoredReference);
                        }
                    }

                    // Only an IndependentTag or RoomTag result gives text. Any other result gives
                    // an empty key, so grouping falls back to parameters.
                    if (tagElement is IndependentTag independentTag)
                    {
                        var tagText = independentTag.TagText;
                        transaction.RollBack();
                        // The text is trimmed, so "A1 " and "A1" give the same key.
                        return tagText?.Trim() ?? string.Empty;
                    }
                    else if (tagElement is RoomTag roomTag)
                    {
                        var roomTagText = roomTag.TagText;
                        transaction.RollBack();
                        return roomTagText?.Trim() ?? string.Empty;
                    }
                    else
                    {
                        transaction.RollBack();
                    }
                }
                catch (Exception)
                {
                    if (transaction.HasStarted())
                        transaction.RollBack();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Tries sources in a fixed order and returns the first non-empty value: instance mark,
        /// type name parameter, the family symbol's mark, wall type name, room name, then the
        /// element type's name. If the element has no type, it returns "Category_ElementName". For
        /// example, an untyped element named "R1" in category "Areas" gives "Areas_R1". An
        /// exception gives an empty key, which makes the element a group of its own.
        /// </summary>
        private static string GetElementGroupingKeyByParameters(Element element)
        {
            if (element == null) return string.Empty;
            try
            {
                var markParameter = element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                if (markParameter != null && !string.IsNullOrEmpty(markParameter.AsString()))
                {
                    return markParameter.AsString();
                }

                var typeNameParameter = element.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_NAME);
                if (typeNameParameter != null && !string.IsNullOrEmpty(typeNameParameter.AsString()))
                {
                    return typeNameParameter.AsString();
                }

                if (element is FamilyInstance familyInstance)
                {
                    var symbol = familyInstance.Symbol;
                    if (symbol != null)
                    {
                        var symbolMarkParameter = symbol.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                        if (symbolMarkParameter != null && !string.IsNullOrEmpty(symbolMarkParameter.AsString()))
                        {
                            return symbolMarkParameter.AsString();
                        }
                    }
                }

                if (element is Wall wall)
                {
                    var wallType = wall.WallType;
                    if (wallType != null && !string.IsNullOrEmpty(wallType.Name))
                    {
                        return wallType.Name;
                    }
                }

                if (element is Room room)
                {
                    var roomNameParameter = room.get_Parameter(BuiltInParameter.ROOM_NAME);
                    if (roomNameParameter != null && !string.IsNullOrEmpty(roomNameParameter.AsString()))
                    {
                        return roomNameParameter.AsString();
                    }
                }

                var elementType = element.Document.GetElement(element.GetTypeId()) as ElementType;
                return (elementType != null && !string.IsNullOrEmpty(elementType.Name))
                    ? elementType.Name
                    : $"{element.Category?.Name ?? "Unknown"}_{elementType?.Name ?? element.Name ?? "Unknown"}";
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Collecte les éléments modèles liés non tagués dans la vue spécifiée.
        /// </summary>
        /// <param name="view">La vue Revit dans laquelle collecter les éléments.</param>
        /// <param name="eCategory">La catégorie de l'élément à collecter.</param>
        /// <param name="elementsInViewAndLinkedName">La liste des éléments déjà indexés dans la vue et leurs noms de modèle lié.</param>
        /// <returns>Une liste d'éléments modèles liés non tagués.</returns>
        public static List<ModelElement> CollectLinkedElementsNotTaggedInView(View view, BuiltInCategory eCategory,
            List<ModelElement> elementsInViewAndLinkedName)
        {
            // alreadyTagged holds inputs already tagged in the view. untagged receives the
            // rest, for any category.
            var alreadyTagged = new List<ModelElement>();
            // The returned list keeps the input order. Host elements, those with IsLinkedElement
            // false, are never matched below, so they always come back as untagged.
            var untagged = new List<ModelElement>();

            // Room tags keep their target as a link element id, so they are handled apart from
            // independent tags and return early.
            if (eCategory == BuiltInCategory.OST_RoomTags)
            {
                foreach (var element in ElementCollector.CollectAllRoomTagsInView(view))
                {
                    var linkElementId = element.TaggedRoomId;

                    var revitLinkInstanceID =
                        FamilyElementUtil.GetElementIdInteger(linkElementId.LinkInstanceId);

                    // A match needs both the linked element id and the link instance id. The same
                    // element id appears in every instance of one link, so matching the element id
                    // alone would mark copies in other instances as tagged.
                    var elementArea = elementsInViewAndLinkedName.FirstOrDefault(x =>
                        x.IsLinkedElement && FamilyElementUtil.GetElementIdInteger(x.Element.Id).Equals(FamilyElementUtil.GetElementIdInteger(linkElementId.LinkedElementId)) &&
                        FamilyElementUtil.GetElementIdInteger(x.RevitLinkInstance.Id).Equals(revitLinkInstanceID));

                    if (elementArea != null)
                        alreadyTagged.Add(elementArea);
                }

                foreach (var el in elementsInViewAndLinkedName)
                {
                    if (!alreadyTagged.Contains(el))
                    {
                        untagged.Add(el);
                    }
                }

                return untagged;
            }

            foreach (var element in ElementCollector.CollectAllIndependentTagsInView(view))
            {
                // Only the first tagged reference of each tag is checked, so a tag that points at
                // several elements marks only the first of them as tagged.
                var reference = element.GetTaggedReferences().FirstOrDefault();
                if (reference != null)
                {
                    var linkedElementId = FamilyElementUtil.GetElementIdInteger(reference.LinkedElementId);
                    // A reference into a link has the link instance as its ElementId. Tags on host
                    // elements fail this test and are skipped.
                    if (view.Document.GetElement(reference.ElementId) is RevitLinkInstance revitLinkInstance)
                    {
                        var revitLinkInstanceID =
                            FamilyElementUtil.GetElementIdInteger(revitLinkInstance.Id);
                        var elementArea = elementsInViewAndLinkedName.FirstOrDefault(x =>
                            x.IsLinkedElement && FamilyElementUtil.GetElementIdInteger(x.Element.Id).Equals(linkedElementId) &&
                            FamilyElementUtil.GetElementIdInteger(x.RevitLinkInstance.Id).Equals(revitLinkInstanceID));

                        if (elementArea != null)
                        {
                            alreadyTagged.Add(elementArea);
                        }
                    }
                }
            }

            foreach (var el in elementsInViewAndLinkedName)
            {
                if (!alreadyTagged.Contains(el))
                {
                    untagged.Add(el);
                }
            }

            return untagged;
        }

        /// <summary>
        /// Calcule le centre d'un groupe d'éléments.
        /// </summary>
        public static XYZ CalculateGroupCenter(View view, List<TagElement> tagElements)
        {
            // Averages only the TagPoints that are not null. For example, (0,0,0), (2,4,0) and a
            // null point give (1,2,0). The result is the origin when the list is empty or every
            // point is null.
            if (tagElements.Count == 0)
                return XYZ.Zero;

            double totalX = 0, totalY = 0, totalZ = 0;
            int validPoints = 0;

            foreach (var tagElement in tagElements)
            {
                var point = tagElement.TagPoint;
                if (point != null)
                {
                    totalX += point.X;
                    totalY += point.Y;
                    totalZ += point.Z;
                    validPoints++;
                }
            }

            if (validPoints > 0)
            {
                return new XYZ(totalX / validPoints, totalY / validPoints, totalZ / validPoints);
            }

            return XYZ.Zero;
        }

        /// <summary>
        /// Calcule le centre des points de placement des tags d'un groupe.
        /// </summary>
        public static XYZ CalculateTagPlacementCenter(List<TagElement> tagElements)
        {
            // Divides by the full element count, with no check for null points.
            if (tagElements.Count == 0)
                return XYZ.Zero;

            double totalX = 0, totalY = 0, totalZ = 0;

            foreach (var tagElement in tagElements)
            {
                totalX += tagElement.TagPoint.X;
                totalY += tagElement.TagPoint.Y;
                totalZ += tagElement.TagPoint.Z;
            }

            return new XYZ(totalX / tagElements.Count, totalY / tagElements.Count, totalZ / tagElements.Count);
        }

        /// <summary>
        /// Calcule la direction moyenne pour un groupe d'éléments.
        /// </summary>
        public static XYZ CalculateAverageFacingDirection(List<TagElement> tagElements)
        {
            // Adds up the facing vectors and normalizes the mean. Opposite facings such as (1,0,0)
            // and (-1,0,0) cancel to zero length, and X is returned in that case. It also returns
            // X for an empty list.
            if (tagElements.Count == 0)
                return XYZ.BasisX;

            double totalX = 0, totalY = 0, totalZ = 0;

            foreach (var tagElement in tagElements)
            {
                totalX += tagElement.FacingDirection.X;
                totalY += tagElement.FacingDirection.Y;
                totalZ += tagElement.FacingDirection.Z;
            }

            var avgDirection = new XYZ(totalX / tagElements.Count, totalY / tagElements.Count, totalZ / tagElements.Count);
            return avgDirection.IsZeroLength() ? XYZ.BasisX : avgDirection.Normalize();
        }

        /// <summary>
        /// Calcule le point de coude d'un tag en fonction du centre du groupe.
        /// </summary>
        public static XYZ CalculateElbowPoint(View view, IndependentTag tag, TagTypeSize tagFamilySize, XYZ tagPoint, List<TagElement> tagElements, CommandSettings_Tags.TagCreationSetting tagCreationSetting)
        {
            // Returns null when the tag family size is unknown, so no elbow point is produced.
            if (tagFamilySize == null)
                return null;

            var groupCenter = CalculateGroupCenter(view, tagElements);
            var directionFromGroupToTag = (tagPoint - groupCenter).Normalize();

            if (tagCreationSetting.ElbowOrientation == TagElbowOrientationEnum.Horizontal)
            {
                // Crossing the direction from the group center to the tag with Z gives a
                // horizontal vector at right angles to it. For example, direction (1,0,0) gives
                // (0,-1,0), so with ElbowOffset 2 a tag point of (5,0,0) gives an elbow at
                // (5,-2,0).
                var perpendicularDirection = directionFromGroupToTag.CrossProduct(XYZ.BasisZ).Normalize();
                return tagPoint + (perpendicularDirection * tagCreationSetting.ElbowOffset);
            }
            else
            {
                // Any orientation other than Horizontal moves the elbow straight up along Z by
                // ElbowOffset.
                var perpendicularDirection = XYZ.BasisZ;
                return tagPoint + (perpendicularDirection * tagCreationSetting.ElbowOffset);
            }
        }

        /// <summary>
        /// Groupe les éléments de tags par proximité spatiale.
        /// </summary>
        /// <param name="tagElements">Liste des éléments de tags à regrouper</param>
        /// <param name="proximityDistance">Distance maximale entre éléments pour les regrouper</param>
        /// <param name="view">Vue Revit contenant les éléments</param>
        /// <returns>Liste de groupes d'éléments de tags, où chaque groupe contient des éléments de tags proches les uns des autres</returns>
        public static List<List<TagElement>> GroupElementsByProximity(List<TagElement> tagElements, double proximityDistance, View view)
        {
            // Builds groups by chaining. An element joins a group when it lies within
            // proximityDistance of any member already in it, not of every member. Elements that
            // are null or have no TagPoint are left out of all groups.
            if (tagElements == null || tagElements.Count == 0)
                return new List<List<TagElement>>();

            var groups = new List<List<TagElement>>();

            var validTagElements = new List<TagElement>(tagElements)
                .Where(te => te != null && te.TagPoint != null)
                .ToList();

            if (validTagElements.Count == 0)
                return groups;

            // Each outer pass seeds a new group with the first element still left, so groups
            // follow input order, and it removes every element it takes. The loop ends when no
            // element is left.
            while (validTagElements.Count > 0)
            {
                var currentGroup = new List<TagElement>();
                var firstElement = validTagElements[0];

                currentGroup.Add(firstElement);
                validTagElements.Remove(firstElement);

                bool addedToGroup = true;
                // Repeats the scan until a full pass adds nothing. For example, with points at
                // x=0, 3 and 6 and a distance of 4, the first pass adds 3 and the next adds 6, so
                // 0 and 6 share a group even though they are 6 apart.
                while (addedToGroup)
                {
                    addedToGroup = false;
                    var elementsToAdd = new List<TagElement>();

                    foreach (var groupElement in currentGroup)
                    {
                        if (groupElement?.TagPoint == null)
                            continue;

                        // Matches are only collected here and removed afterwards, because removing
                        // from validTagElements while looping over it would throw. An exception
                        // from a distance check only skips that pair.
                        foreach (var candidate in validTagElements)
                        {
                            if (candidate?.TagPoint == null)
                                continue;

                            try
                            {
                                if (groupElement.TagPoint.DistanceTo(candidate.TagPoint) <= proximityDistance)
                                {
                                    elementsToAdd.Add(candidate);
                                    addedToGroup = true;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    foreach (var elementToAdd in elementsToAdd)
                    {
                        // Two members can both match the same candidate in one pass, so the
                        // Contains check stops it from being added twice.
                        if (elementToAdd != null && !currentGroup.Contains(elementToAdd))
                        {
                            currentGroup.Add(elementToAdd);
                            validTagElements.Remove(elementToAdd);
                        }
                    }
                }

                if (currentGroup.Count > 0)
                {
                    groups.Add(currentGroup);
                }
            }

            return groups;
        }
    }
}
