/*
 * Turns a tag-creation task's settings and the ids the user selected into a list of per-view
 * tagging jobs. SettingsPreprocessor runs its steps in a fixed order: it validates the inputs,
 * confirms each chosen tag type exists, resolves the ids into views (expanding sheets into their
 * placed views), and groups the remaining model elements by category, split into host and linked
 * entries. BuildViewTagData then pairs every collected view with every category setting. For each
 * pair it picks a tag type, finds the selected elements that are visible and untagged, and wraps
 * them as TagElement objects. Problems that affect the whole task throw CYROREXException, while
 * problems with one view or category are logged through CYROREXLogger and skipped.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.Revit.Commands.Tags.Helpers;

#endregion

namespace EvraVio.CYROREX.Revit.Commands.Tags.SettingsProcessor
{
    /// <summary>
    /// Stateless: every member is static, and results pass from step to step only through return
    /// values, apart from RevitState.Document, which is read for linked models.
    /// </summary>
    public class TagSettingsProcessor
    {
        /// <summary>
        /// The cast in step 2 cannot yield null here, because ValidateInitialInputs has already
        /// thrown for anything that is not TagCreationSettings. The validation therefore has to
        /// stay ahead of the cast. Views and elements are resolved from the same id lists in two
        /// separate passes.
        /// </summary>
        public static (List<ViewTagData>, TagCreationSettings) SettingsPreprocessor(Document doc, ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits)
        {
            // 1. Validate initial inputs
            ValidateInitialInputs(cyrorexElementUnits, taskSettings);

            // 2. Determine task type and cast settings
            var tagSettings = taskSettings as TagCreationSettings;

            // 3. Validate tag category settings
            ValidateTagCategorySettings(doc, tagSettings);

            // 4. Process views with new validation rules
            var viewsSelected = ValidateAndProcessViews(doc, cyrorexElementUnits);

            // 5. Validate and collect elements with new rules
            var elementsByCategory = ValidateAndCollectElements(doc, cyrorexElementUnits, tagSettings);

            // 6. Build ViewTagData collection
            var viewTagDataCollection = BuildViewTagData(doc, viewsSelected, tagSettings, elementsByCategory);

            // The list can come back empty when every view and category pair was skipped and
            // logged; callers receive it without an exception.
            return (viewTagDataCollection, tagSettings);
        }
        #region Validation
        /// <summary>
        /// Rejects the task before any document lookups happen. Only the empty-selection case
        /// writes a log entry before throwing.
        /// </summary>
        private static void ValidateInitialInputs(List<CYROREXElementUnit> cyrorexElementUnits, ISDWTaskSettings taskSettings)
        {
            // A null or empty unit list counts as no selection at all and aborts the whole task.
            if(cyrorexElementUnits == null || !cyrorexElementUnits.Any())
            {
                var log = new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "No views or elements were selected."
                };
                CYROREXLogger.Log(log);
                throw new CYROREXException(Status.Failed, "No views or elements were selected.");
            }

            // The type pattern also fails for a null taskSettings, so null lands in the same
            // exception.
            if(taskSettings is not TagCreationSettings tagSettings)
            {
                throw new CYROREXException("Task settings were not found.");
            }

            // Assumes TagCategorySettings itself is non-null; an empty collection means there is
            // nothing to tag, so the task stops.
            if(!tagSettings.TagCategorySettings.Any())
            {
                throw new CYROREXException("Task settings categories were not found.");
            }
        }
        /// <summary>
        /// Checks only the settings that name a tag type, through a unique-id lookup in doc.
        /// Settings with no type named are left for FindFamilySymbolDefaultOrSelected, which picks
        /// the first loaded type.
        /// </summary>
        private static void ValidateTagCategorySettings(Document doc, TagCreationSettings tagSettings)
        {
            foreach(var tagCategorySetting in tagSettings.TagCategorySettings)
            {
                // An unset selection is not an error here; only a named id that does not resolve
                // stops the task.
                if(!string.IsNullOrEmpty(tagCategorySetting.TagSymbolSelected))
                {
                    if(doc.GetElement(tagCategorySetting.TagSymbolSelected) == null)
                    {
                        var log = new TaskLog
                        {
                            Status = Status.Failed,
                            Notes = $"A Tag Symbol with ID {tagCategorySetting.TagSymbolSelected} could not be found in the Document."
                        };
                        CYROREXLogger.Log(log);
                        throw new CYROREXException(Status.Failed, "A Tag Symbol with ID " + tagCategorySetting.TagSymbolSelected + " could not be found in the Document.");
                    }
                }
            }
        }
        /// <summary>
        /// Input and output ids are merged into one list, so a view given as either kind is
        /// processed. Ids that resolve to non-view elements simply fall through both type checks,
        /// because ValidateAndCollectElements handles those.
        /// </summary>
        private static List<View> ValidateAndProcessViews(Document doc, List<CYROREXElementUnit> cyrorexElementUnits)
        {
            var allUniqueIds = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).ToList();
            allUniqueIds.AddRange(cyrorexElementUnits.SelectMany(u => u.OutputUniqueIds));

            if(!allUniqueIds.Any())
            {
                throw new CYROREXException("No views were selected.");
            }

            var viewsSelected = new List<View>();

            foreach(var inputUniqueId in allUniqueIds)
            {
                Element? element;
                if(inputUniqueId.Contains("@"))
                {
                    // The open-document list comes from RevitState.Document's application, not
                    // from the doc parameter.
                    var documents = RevitState.Document.Application.Documents;

                    var parts = inputUniqueId.Split('@');
                    var linkedModelName = parts.LastOrDefault()?.Replace(".rvt", "");
                    var linkedModel = documents
                        .OfType<Document>()
                        .FirstOrDefault(x => x.Title.Equals(linkedModelName));
                    if(linkedModel == null) continue;

                    element = linkedModel.GetElement(parts.FirstOrDefault());
                }
                else
                {
                    element = doc.GetElement(inputUniqueId);
                }
                // An id that cannot be resolved is logged against that id and skipped, so one bad
                // id does not fail the task.
                if(element == null)
                {
                    var log = new TaskLog
                    {
                        ElementId = inputUniqueId,
                        Status = Status.Failed,
                        Notes = "View/Element Selected is invalid."
                    };
                    CYROREXLogger.Log(log);
                    continue;
                }

                // A sheet stands for its viewports. The placed view ids are resolved in doc, and
                // only views that pass IsViewDimensionable are kept.
                if(element is ViewSheet)
                {
                    var viewSheet = (ViewSheet)element;
                    var viewsOnSheet = viewSheet.GetAllPlacedViews()
                        .Select(x => doc.GetElement(x) as View)
                        .Where(v => v != null && v.IsViewDimensionable())
                        .ToList();

                    // A sheet with no qualifying views is logged but does not stop the loop.
                    if(!viewsOnSheet.Any())
                    {
                        var log = new TaskLog
                        {
                            ElementId = inputUniqueId,
                            ElementName = viewSheet.Title,
                            Status = Status.Failed,
                            Notes = "Sheet selected doesn't contain any tagable views."
                        };
                        CYROREXLogger.Log(log);
                    }
                    else
                    {
                        // Adds only views whose UniqueId is not already collected, so a view
                        // selected directly and also through its sheet appears once.
                        viewsSelected.AddRange(viewsOnSheet.Where(v => !viewsSelected.Any(x => x.UniqueId == v.UniqueId)).ToList());
                    }
                }
                else if(element is View)
                {
                    // A directly selected view is kept without the IsViewDimensionable filter that
                    // sheet views pass through.
                    var view = (View)element;
                    // Check for duplicates
                    if(!viewsSelected.Any(x => x.UniqueId.Contains(view.UniqueId)))
                    {
                        viewsSelected.Add(view);
                    }
                }
            }

            // Throws only when no id produced a usable view; partial failures above were only
            // logged.
            if(!viewsSelected.Any())
            {
                throw new CYROREXException("No valid views selected for the task.");
            }

            return viewsSelected;
        }
        /// <summary>
        /// The dictionary key is the category's integer id. Item1 holds host-model elements and
        /// Item2 holds linked elements paired with their link instance. The key matches
        /// TagCreationSetting.CategoryId in BuildViewTagData.
        /// </summary>
        private static Dictionary<int, (List<ModelElement>, List<ModelElement>)> ValidateAndCollectElements(
            Document doc, List<CYROREXElementUnit> cyrorexElementUnits, TagCreationSettings tagSettings)
        {
            var allUniqueIds = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).ToList();
            allUniqueIds.AddRange(cyrorexElementUnits.SelectMany(u => u.OutputUniqueIds));

            var elementsByCategory = new Dictionary<int, (List<ModelElement>, List<ModelElement>)>();

            foreach(var inputUniqueId in allUniqueIds)
            {
                var linkedElement = false;
                var linkedModelName = "";
                Element? element;

                if(inputUniqueId.Contains("@"))
                {
                    var documents = RevitState.Document.Application.Documents;

                    var parts = inputUniqueId.Split('@');
                    linkedModelName = parts.LastOrDefault()?.Replace(".rvt", "");
                    var linkedModel = documents
                        .OfType<Document>()
                        .FirstOrDefault(x => x.Title.Equals(linkedModelName));
                    if(linkedModel == null) continue;

                    element = linkedModel.GetElement(parts.FirstOrDefault());
                    linkedElement = true;
                    // The parsed name is replaced by the matched document's Title, which is the
                    // name LinkUtil searches for below.
                    linkedModelName = linkedModel.Title ?? "";
                }
                else
                {
                    element = doc.GetElement(inputUniqueId);
                }

                // Views were already taken by ValidateAndProcessViews, so they are skipped here.
                // Elements without a valid category cannot be tagged by category.
                if(element == null || element is View) continue;
                if(element.Category == null) continue;

                var category = element.Category;
                if(category.Id == ElementId.InvalidElementId) continue;

                // Creates the pair of empty lists the first time a category is seen, so the Item1
                // and Item2 adds below always have a target.
                if(!elementsByCategory.ContainsKey(category.Id.GetElementIdInteger()))
                {
                    elementsByCategory[category.Id.GetElementIdInteger()] = (new List<ModelElement>(), new List<ModelElement>());
                }

                // A linked element gets one ModelElement for each link instance of that model
                // found in RevitState.Document. A model linked twice yields two entries for the
                // same element. If no instance is found, the category key still exists, but its
                // lists stay empty.
                if(linkedElement)
                {
                    var linkInstanceElements = LinkUtil.GetLinkInstancesFromString(RevitState.Document, linkedModelName);
                    foreach(var linkInstance in linkInstanceElements)
                    {
                        elementsByCategory[category.Id.GetElementIdInteger()].Item2.Add(new ModelElement(linkInstance, element));
                    }
                }
                else
                {
                    elementsByCategory[category.Id.GetElementIdInteger()].Item1.Add(new ModelElement(element));
                }
            }

            // Fails only when no selected id produced any categorised element, such as a selection
            // made of views alone.
            if(!elementsByCategory.Any())
            {
                var log = new TaskLog
                {
                    ElementId = "",
                    ElementName = "",
                    ElementAction = ElementAction.TagsCreated,
                    Status = Status.Failed,
                    Notes = "No elements were found on view and category selected."
                };
                CYROREXLogger.Log(log);
                throw new CYROREXException("No elements were found on view and category selected.");
            }

            return elementsByCategory;
        }
        #endregion
        #region Data Building
        /// <summary>
        /// Builds one ViewTagData per view holding one TagElementData per category setting that
        /// produced tags. Every skipped pair is logged with the view id and title so that it can be
        /// traced.
        /// </summary>
        private static List<ViewTagData> BuildViewTagData(
            Document doc, List<View> viewsSelected, TagCreationSettings tagSettings,
            Dictionary<int, (List<ModelElement>, List<ModelElement>)> elementsByCategory)
        {
            var viewTagDataCollection = new List<ViewTagData>();

            foreach(var view in viewsSelected)
            {
                var viewTagData = new ViewTagData(view);

                foreach(var categorySetting in tagSettings.TagCategorySettings)
                {
                    // Category settings with no selected elements of that category are skipped
                    // without a log entry.
                    if(!elementsByCategory.ContainsKey(categorySetting.CategoryId)) continue;

                    var elementsOfCategory = elementsByCategory[categorySetting.CategoryId];
                    // Reached when a category key exists but both lists are empty, for example a
                    // linked element whose model had no link instance in the host.
                    if(!elementsOfCategory.Item1.Any() && !elementsOfCategory.Item2.Any())
                    {
                        var log = new TaskLog
                        {
                            ElementId = view.Id.GetElementIdInteger().ToString(),
                            ElementName = view.Title,
                            ElementAction = ElementAction.TagsCreated,
                            Status = Status.Failed,
                            Notes = "No elements were found on view and category selected."
                        };
                        CYROREXLogger.Log(log);
                        continue;
                    }

                    // The first element, preferring a host element, serves only as the source of
                    // the category; the element itself is not tagged here.
                    var modelElement = elementsOfCategory.Item1.Any() ? elementsOfCategory.Item1.FirstOrDefault() : elementsOfCategory.Item2.FirstOrDefault();
                    if(modelElement == null || modelElement.Element.Category == null)
                    {
                        var log = new TaskLog
                        {
                            Status = Status.Failed,
                            Notes = "All elements of category are invalid."
                        };
                        CYROREXLogger.Log(log);
                        continue;
                    }
                    var element = modelElement.Element;
                    var category = element.Category;

                    // Built-in category ids are the enum's integer values, so the cast recovers
                    // the BuiltInCategory. TagUtil maps it to the matching tag category, and
                    // INVALID means the category has none.
                    var categoryBeingTagged = (BuiltInCategory)category.Id.GetElementIdInteger();
                    var tagCategory = TagUtil.GetTagCategoryFromCategory(doc, categoryBeingTagged);
                    if(tagCategory == BuiltInCategory.INVALID)
                    {
                        var log = new TaskLog
                        {
                            ElementId = view.Id.GetElementIdInteger().ToString(),
                            ElementName = view.Title + " - " + category.Name,
                            Status = Status.Failed,
                            Notes = $"{category.Name} doesn't contain any tag categories."
                        };
                        CYROREXLogger.Log(log);
                        continue;
                    }

                    // Throws, and so aborts the whole run, when no tag family is loaded for the
                    // tag category. A null result means no type was found and is only logged.
                    var tagSymbolType = FindFamilySymbolDefaultOrSelected(doc, tagCategory, categorySetting.TagSymbolSelected);
                    if(tagSymbolType == null)
                    {
                        var log = new TaskLog
                        {
                            ElementId = view.Id.GetElementIdInteger().ToString(),
                            ElementName = view.Title + " - " + category.Name,
                            Status = Status.Failed,
                            Notes = "No family symbols found for the category Selected."
                        };
                        CYROREXLogger.Log(log);
                        continue;
                    }

                    // Narrows the selection to elements that the view shows and that do not
                    // already carry a tag of this category.
                    var elementsToTag = GetElementsNotTagged(doc, view, tagCategory, elementsOfCategory);
                    if(!elementsToTag.Any())
                    {
                        var log = new TaskLog
                        {
                            ElementId = view.Id.GetElementIdInteger().ToString(),
                            ElementName = view.Title + " - " + category.Name,
                            ElementAction = ElementAction.TagsCreated,
                            Status = Status.Failed,
                            Notes = "All elements are tagged in the view or no elements selected are visible in the view."
                        };
                        CYROREXLogger.Log(log);
                        continue; // No elements need tagging
                    }

                    var tagElements = CreateTagElements(doc, view, tagSymbolType, tagCategory, categoryBeingTagged, categorySetting, elementsToTag);

                    // Rebar special filtering
                    if(categoryBeingTagged == BuiltInCategory.OST_Rebar)
                    {
                        // Rebar receives an extra pass through
                        // CommandHelpers.FilterOutStackedRebarElements after the tag elements are
                        // created, which can empty the list.
                        tagElements = CommandHelpers.FilterOutStackedRebarElements(view, tagElements);
                    }

                    if(!tagElements.Any())
                    {
                        var log = new TaskLog
                        {
                            ElementId = view.Id.GetElementIdInteger().ToString(),
                            ElementName = view.Title + " - " + category.Name,
                            ElementAction = ElementAction.TagsCreated,
                            Status = Status.Failed,
                            Notes = "No elements to tag were found in the selected categories and views."
                        };
                        CYROREXLogger.Log(log);
                        continue;
                    }

                    viewTagData.AddTagData(new TagElementData(category, categorySetting, tagElements));
                }

                // Views where every category was skipped are left out of the result.
                if(viewTagData.TagData.Any())
                {
                    viewTagDataCollection.Add(viewTagData);
                }
            }

            return viewTagDataCollection;
        }
        /// <summary>
        /// Handles host and linked elements separately, then merges them. Host elements must be
        /// both found by the view collector and part of the selection. Linked elements go through
        /// CommandHelpers and TagHelper instead.
        /// </summary>
        private static List<ModelElement> GetElementsNotTagged(Document doc, View view, BuiltInCategory tagCategory, (List<ModelElement>, List<ModelElement>) elementsOfCategory)
        {
            var elementsNotTagged = new List<ModelElement>();

            if(elementsOfCategory.Item1.Any())
            {
                // Collects non-type elements of the selection's category through doc.NewCollector
                // with the view's id. The selection is then intersected with this set by UniqueId.
                var allElements = doc.NewCollector(view.Id)
                    .OfCategory((BuiltInCategory)elementsOfCategory.Item1.First().Element.Category.Id.GetElementIdInteger())
                    .WhereElementIsNotElementType()
                    .ToList();

                // For a section view whose up direction is parallel to Z, the collector result is
                // narrowed to elements whose centre, from TagElement.FindElementCenter, falls
                // inside the view's bounding box. If no box is returned, no narrowing is done.
                if(view.UpDirection.IsParallel(XYZ.BasisZ) && view is ViewSection)
                {
                    var sectionBox = CommandHelpers.GetViewBoundingBox(view);
                    if(sectionBox != null)
                    {
                        var filtered = new List<Element>();
                        foreach(var e in allElements)
                        {
                            var p = TagElement.FindElementCenter(e, view, false, "");
                            if(p != null && CommandHelpers.IsPointInsideView(view, sectionBox, p))
                                filtered.Add(e);
                        }
                        allElements = filtered;
                    }
                }

                // Only logs; execution continues, and the empty set then yields no host elements
                // to tag.
                if(!allElements.Any())
                {
                    var log = new TaskLog
                    {
                        ElementId = view.Id.GetElementIdInteger().ToString(),
                        ElementName = view.Title + " - " + elementsOfCategory.Item1.First().Element.Category.Name,
                        ElementAction = ElementAction.TagsCreated,
                        Status = Status.Failed,
                        Notes = "No elements are visible."
                    };
                    CYROREXLogger.Log(log);
                }

                // Contains on a List is a linear scan, so this step costs selected count times
                // visible count.
                var uniqueIds = elementsOfCategory.Item1.Select(x => x.Element.UniqueId).ToList();

                var visibleElements = new List<ModelElement>();
                foreach(var e in allElements)
                {
                    if(uniqueIds.Contains(e.UniqueId))
                    {
                        visibleElements.Add(new ModelElement(e));
                    }
                }

                // ElementCollector removes elements that already have a tag of tagCategory in this
                // view, and the rest are rewrapped as host ModelElements.
                var taggableElements = ElementCollector.CollectElementsNotTaggedInView(view, tagCategory, visibleElements.Select(x => x.Element).ToList());

                elementsNotTagged.AddRange(taggableElements.Select(x => new ModelElement(x)));
            }

            if(elementsOfCategory.Item2.Any())
            {
                // The category id comes from the first linked element, just as the host branch
                // does for its first element.
                var linkedElements = CommandHelpers.GetLinkedElementsVisibleInView(view.Id, elementsOfCategory.Item2.First().Element.Category.Id, elementsOfCategory.Item2.Select(x => x.Element).ToList());
                elementsNotTagged.AddRange(TagHelper.CollectLinkedElementsNotTaggedInView(view, tagCategory, linkedElements));
            }

            // Distinct relies on ModelElement's own equality to drop repeats between the two
            // branches.
            return elementsNotTagged.Distinct().ToList();
        }
        /// <summary>
        /// Creates a TagElement for each element and keeps only those that report a TagPoint.
        /// Linked elements carry a name of the form "LinkTitle@instanceId" so that the tag can be
        /// traced to its link instance.
        /// </summary>
        private static List<TagElement> CreateTagElements(Document doc, View view, Element tagType, BuiltInCategory tagCategory, BuiltInCategory categoryBeingTagged,
            TagCreationSetting tagCreationSetting, List<ModelElement> elementsNotTagged)
        {
            var tagElements = new List<TagElement>();
            foreach(var modelElement in elementsNotTagged)
            {
                // Null entries and entries with no element are skipped rather than thrown on.
                if(modelElement?.Element == null) continue;

                TagElement? tagElement = null;
                if(modelElement.IsLinkedElement)
                {
                    // The linked name is built from the link document's title and the instance id,
                    // so a model linked twice gives a distinct name for each instance.
                    tagElement = new TagElement(modelElement.Element, tagType, view, tagCategory, categoryBeingTagged, tagCreationSetting, isLinkedElement: true, linkedName: $"{modelElement.RevitLinkInstance.GetLinkDocument().Title}@{modelElement.RevitLinkInstance.Id}");
                }
                else
                {
                    tagElement = new TagElement(modelElement.Element, tagType, view, tagCategory, categoryBeingTagged, tagCreationSetting);
                }

                // An element for which TagElement produced no placement point is dropped, which is
                // how elements with no usable location leave the list.
                if(tagElement != null && tagElement.TagPoint != null)
                {
                    tagElements.Add(tagElement);
                }
            }
            return tagElements;
        }
        #endregion
        #region Context Analysis
        /// <summary>
        /// Returns the selected tag type when its UniqueId matches a loaded type of tagCategory.
        /// Otherwise it returns the first loaded type. With no loaded types it throws instead of
        /// returning null.
        /// </summary>
        private static Element? FindFamilySymbolDefaultOrSelected(Document doc, BuiltInCategory tagCategory, string? familySymbolSelected)
        {
            IList<FamilySymbol> familySymbols = TagUtil.GetAllTagTypesByBuiltInCategory(doc, tagCategory);

            // This exception stops the whole run, not just the current view and category pair.
            if(!familySymbols.Any())
            {
                throw new CYROREXException("Please load a tag family for the following category: " + tagCategory.GetEnumDescription());
            }

            FamilySymbol? familySymbol;
            // A selection is looked up among a fresh query of the tag types. Any value that
            // matches no loaded type's UniqueId falls back to the first type without being logged.
            if(familySymbolSelected is not null)
            {
                familySymbol = TagUtil.GetAllTagTypesByBuiltInCategory(doc, tagCategory)
                    .FirstOrDefault(t => t.UniqueId.Equals(familySymbolSelected));

                if(familySymbol is null)
                {
                    return familySymbols.FirstOrDefault();
                }
            }
            else
            {
                // When nothing is selected, the first type that TagUtil returns becomes the
                // default, so its ordering decides the tag type used.
                familySymbol = familySymbols.FirstOrDefault();
            }
            return familySymbol;
        }
        #endregion
    }
}
