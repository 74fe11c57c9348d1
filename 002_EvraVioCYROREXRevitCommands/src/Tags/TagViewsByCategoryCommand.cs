/*
 * Creates annotation tags in Revit views from task settings and reports, for each view, which tags
 * were made. Both entry points first turn the settings and input units into a list of per-view tag
 * data plus shared creation settings. Execute then tags every view in one pass.
 * ExecuteWithViewSwitching is an iterator that tags one view at a time and yields thread-routing
 * steps, so a view that is not already open can be opened, tagged and closed again.
 * TagCreationExecute wraps the work in a transaction group, optionally exports collision data per
 * view, and hands each category to ProcessTagsForCategory, which picks individual, multi-leader or
 * one-per-group creation. Each tag gets its own transaction, and a tag that fails comes back as
 * null and is skipped instead of stopping the run.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Revit.Commands.AnnotationCollision;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Tags.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Revit.Commands.Tags.SettingsProcessor;
using EvraVio.CYROREX.Revit.Core.Commands;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;


namespace EvraVio.CYROREX.Revit.Commands.Tags
{
    /// <summary>
    /// Manual transaction mode matches the code below, which opens its own transaction group and
    /// per-tag transactions instead of working inside a transaction started for it.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class TagViewsByCategoryCommand : CYROREXExternalCommand
    {
        /// <summary>
        /// Tags every view in a single pass without changing the active view; the whole
        /// preprocessed list goes to TagCreationExecute. Progress is set to 100 after it returns
        /// because that method's integer steps can stop short of 100. Any exception is logged as a
        /// failed TagsCreated entry and rethrown, so the caller still sees the failure.
        /// </summary>
        public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
        {
            var doc = RevitState.Document;

            try
            {
                // Preprocessing runs before any transaction group is opened, so an exception here
                // reaches the catch blocks below before any tagging starts.
                var (viewTagData, tagSettings) = TagSettingsProcessor.SettingsPreprocessor(doc, taskSettings, cyrorexElementUnits);
                var outputElementUnits = TagCreationExecute(doc, viewTagData, tagSettings, updateProgressBar);
                updateProgressBar?.Invoke(100);
                return outputElementUnits;
            }
            catch (CYROREXException cyrorexEx)
            {
                // Project-specific exceptions log only their message as the note, while the
                // general catch below logs the full exception text, including the stack trace.
                var log = new TaskLog { ElementAction = ElementAction.TagsCreated };
                log.Status = Status.Failed;
                log.Notes = cyrorexEx.Message;
                CYROREXLogger.Log(log);
                throw cyrorexEx;
            }
            catch (Exception ex)
            {
                var log = new TaskLog { ElementAction = ElementAction.TagsCreated };
                log.Status = Status.Failed;
                log.Notes = ex.ToString();
                CYROREXLogger.Log(log);
                throw ex;
            }
        }

        /// <summary>
        /// Returns true if the view is already open in the UI (not cold/unopened).
        /// Checks both standalone open views and views embedded in open sheets.
        /// </summary>
        private static bool IsViewWarm(Autodesk.Revit.DB.View view, IList<UIView> openUIViews, Document doc)
        {
            // A view counts as open when it has its own UI window, or when an open window shows a
            // sheet on which the view is placed; with no open windows the loop is skipped and the
            // result is false.
            foreach (var uiView in openUIViews)
            {
                if (uiView.ViewId.Equals(view.Id))
                    return true;

                // GetElement resolves the window's view; the pattern match fails for anything that
                // is not a sheet, so only sheets get the placed-view lookup.
                if (doc.GetElement(uiView.ViewId) is ViewSheet sheet &&
                    sheet.GetAllPlacedViews().Contains(view.Id))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tags one view at a time and yields ThreadRouter values to whatever steps through this
        /// iterator. A Main step follows each RequestViewChange so that the requested switch can
        /// take effect, and tagging resumes after a Secondary step. Results and errors go through
        /// the callbacks because an iterator cannot return the list. On the normal paths either
        /// onError or onComplete is called, never both.
        /// </summary>
        public IEnumerable<ThreadRouter> ExecuteWithViewSwitching(
            ISDWTaskSettings taskSettings,
            List<CYROREXElementUnit> inputElementUnits,
            Action<int> updateProgressBar,
            Action<List<CYROREXElementUnit>> onComplete,
            Action<Exception> onError)
        {
            // The first yield moves onto the secondary route before any settings or model data are
            // read.
            yield return ThreadRouter.Secondary;

            List<ViewTagData> viewTagData;
            TagCreationSettings tagSettings;
            try
            {
                (viewTagData, tagSettings) = TagSettingsProcessor.SettingsPreprocessor(RevitState.Document, taskSettings, inputElementUnits);
            }
            catch (Exception ex)
            {
                // A preprocessing failure ends the iterator at once: no view is switched, nothing
                // is tagged and onComplete is never called.
                onError(ex);
                yield break;
            }

            var uiDoc = RevitState.UiApplication.ActiveUIDocument;
            var doc = RevitState.Document;
            // The starting view is remembered so it can be restored after each temporary switch
            // and once more at the end.
            var originalView = uiDoc.ActiveGraphicalView;
            var allOutput = new List<CYROREXElementUnit>();
            // A tagging failure is held here instead of being raised, so the temporary view can
            // still be restored and closed before the loop stops.
            Exception capturedError = null;

            // With an empty list the loop body never runs, so the divisions by total below never
            // see zero, and the iterator goes straight to the final restore and completion.
            int total = viewTagData.Count;
            for (int viewIdx = 0; viewIdx < total; viewIdx++)
            {
                // Distribute progress equally across all views
                int sliceStart = viewIdx * 100 / total;
                // The slice bounds use integer division: with 3 views the slices are 0–33, 33–66
                // and 66–100, so the last slice takes up the rounding and ends exactly at 100.
                int sliceEnd = (viewIdx + 1) * 100 / total;
                var currentData = viewTagData[viewIdx];
                yield return ThreadRouter.Secondary;

                // Views already showing in a window or on an open sheet are tagged in place; they
                // are neither switched to nor closed afterwards.
                var isViewAlreadyOpen = IsViewWarm(currentData.View, uiDoc.GetOpenUIViews(), doc);

                // Request view switch on the API thread
                if (!isViewAlreadyOpen)
                {
                    uiDoc.RequestViewChange(currentData.View);
                    // RequestViewChange only requests the switch; yielding Main hands control back
                    // so that the switch can happen before tagging resumes on the Secondary route.
                    yield return ThreadRouter.Main;

                    // Execute tagging on the EXTERNAL thread — view is now active
                    yield return ThreadRouter.Secondary;
                }

                // Maps the inner 0–100 progress into this view's slice. With a 33–66 slice, an
                // inner 50 becomes 33 + 50 × 33 / 100 = 49. Inner values are clamped first, so a
                // negative or over-100 value stays inside the slice. The callback is null when the
                // caller passed no progress callback.
                var slicedCallback = updateProgressBar == null ? null : new Action<int>(pct =>
                    updateProgressBar(sliceStart + (Math.Min(Math.Max(pct, 0), 100) * (sliceEnd - sliceStart) / 100)));

                // Each call opens and finishes its own transaction group, so views that were
                // already tagged stay committed even if a later view fails.
                try
                {
                    // Call with a single-view list; preprocessor is NOT re-run
                    allOutput.AddRange(
                        TagCreationExecute(doc, new List<ViewTagData> { currentData }, tagSettings, slicedCallback));
                }
                catch (Exception ex)
                {
                    // The error is recorded and not rethrown, so the cleanup below still runs for
                    // this view; the loop then breaks and no further views are tagged.
                    capturedError = ex;
                }

                // Restore original view and close the temp view, only if it was cold when we started
                if (!isViewAlreadyOpen)
                {
                    // When the temporary view is still active, the code switches back to the
                    // starting view before closing it, so the view being closed is not the one on
                    // screen. The Main/Secondary pair lets that switch complete.
                    if (uiDoc.ActiveGraphicalView.Id.Equals(currentData.View.Id))
                    {
                        uiDoc.RequestViewChange(originalView);
                        yield return ThreadRouter.Main;
                        yield return ThreadRouter.Secondary;
                    }


                    // Closes every window of the temporary view. Windows that were open beforehand
                    // are left alone because this whole block is skipped for warm views.
                    foreach (UIView uiView in uiDoc.GetOpenUIViews())
                    {
                        if (uiView.ViewId.Equals(currentData.View.Id))
                        {
                            uiView.Close();
                        }
                    }
                    // Routes back to Main once the close calls have been made, before the next
                    // iteration moves to Secondary again.
                    yield return ThreadRouter.Main;
                }

                // Cleanup has already run for the failed view, so breaking here leaves no
                // temporary view open.
                if (capturedError != null) break;
            }

            yield return ThreadRouter.Secondary;

            // On failure only onError is called. Output gathered from earlier views is not passed
            // to onComplete, although their tags remain in the model.
            if (capturedError != null)
            {
                onError(capturedError);
                yield break;
            }

            // A final check requests the starting view again if the active view differs from it
            // after the loop.
            if (!uiDoc.ActiveGraphicalView.Id.Equals(originalView.Id))
            {
                uiDoc.RequestViewChange(originalView);
                yield return ThreadRouter.Main;
                yield return ThreadRouter.Secondary;
            }
            // Ensure progress bar reaches 100%
            updateProgressBar?.Invoke(100);
            // onComplete receives one unit for each view whose tag data was not empty, in the
            // order the views were processed.
            onComplete(allOutput);
        }
        /// <summary>
        /// Tags every view in the list inside one transaction group and returns one output unit per
        /// view that had tag data. Each unit maps the view's UniqueId to the UniqueIds of the tags
        /// created there. For each view the method may capture collision data, then tags each
        /// category, logs a count per category, and restores any graphics that the collision step
        /// overrode. ExecuteWithViewSwitching calls it with a single-view list each time.
        /// </summary>
        public List<CYROREXElementUnit> TagCreationExecute(Document doc, List<ViewTagData> viewTagData, TagCreationSettings tagSettings, Action<int> updateProgressBar)
        {
            CYROREXLogger.ResetTraceBaseline();

            int currentProgress = 0;
            int totalTags = viewTagData.Sum(vd => vd.TagData.Count);
            // Progress moves by a whole-number share for each category entry, not for each tag.
            // Three entries give steps of 33 and end at 99. More than 100 entries give a step of
            // 0, which is why callers set 100 themselves. Zero entries skip the division.
            int progressIncrement = totalTags > 0 ? 100 / totalTags : 0;

            updateProgressBar?.Invoke(currentProgress);

            var outputElementUnits = new List<CYROREXElementUnit>();
            // The group collects every per-tag transaction, and Assimilate at the end merges them
            // into one undoable operation. If an exception escapes first, disposing the unfinished
            // group rolls all of them back.
            using (TransactionGroup transactionGroup = new TransactionGroup(doc))
            {
                transactionGroup.Start("Tag Elements in Views");
                foreach (var tagSetting in viewTagData)
                {
                    var view = tagSetting.View;
                    var allTagElementsInOneView = tagSetting.TagData;
                    // A view with no category entries produces no output unit at all.
                    if (!allTagElementsInOneView.Any()) continue;

                    string exportImageResultString = "";
                    // The collision image is exported only when at least one category in this view
                    // asks for automatic collision avoidance; otherwise the result stays null and
                    // no export runs.
                    var annotationCollision = allTagElementsInOneView.Any(x => x.Settings.AutoCollisionSelected) ? AnnotationCollision.AnnotationCollision.ExportImageAnnotationCollision(
                        view,
                        out exportImageResultString) : null;
                    if (annotationCollision == null)
                    {
                        // A null result while collision was requested means the export gave
                        // nothing back. The warning carries the export's message, and the view is
                        // still tagged without collision checks.
                        if (allTagElementsInOneView.Any(x => x.Settings.AutoCollisionSelected))
                        {
                            CYROREXLogger.Log(new TaskLog
                            {
                                ElementId = view.Id.GetElementIdInteger().ToString(),
                                ElementName = view.Title ?? "",
                                ElementAction = ElementAction.TagsCollision,
                                Status = Status.Warning,
                                Notes = exportImageResultString
                            });
                        }

                    }

                    // This list gathers the created tags from every category in the view and feeds
                    // the view's single output unit.
                    List<Element> allCreatedAnnotationsInOneCategory = new();
                    foreach (var tagData in allTagElementsInOneView)
                    {
                        // Progress advances for each category entry, including entries with no
                        // elements, so the step count matches totalTags.
                        currentProgress = currentProgress + progressIncrement;
                        updateProgressBar?.Invoke(currentProgress);

                        var category = tagData.Category;
                        var tagElements = tagData.TagElements;
                        //check elements exist 
                        if (tagElements.Any())
                        {
                            // Collision data goes only to categories that enabled it, even when
                            // another category in the same view triggered the export.
                            var annotationResult = ProcessTagsForCategory(doc, view, tagData, tagData.Settings.AutoCollisionSelected ? annotationCollision : null);
                            allCreatedAnnotationsInOneCategory.AddRange(annotationResult);
                            CYROREXLogger.Log(new TaskLog
                            {
                                ElementId = view.Id.GetElementIdInteger().ToString(),
                                ElementName = $"{view.Title} - {category.Name}",
                                ElementAction = ElementAction.TagsCreated,
                                Status = Status.Success,
                                Notes = $"{annotationResult.Count}"
                            });
                        }
                    }

                    // Undoes the graphic overrides that the export applied to the view, after
                    // every category has been tagged, and only when overrides were recorded.
                    if (annotationCollision != null && annotationCollision.CollisionOverrideGraphics != null)
                        AnnotationCollisionHelpers.ReturnToOriginalGraphics(view, annotationCollision);




                    // The output unit links the view to its created tags; entries that are null,
                    // no longer valid or without a UniqueId are filtered out.
                    outputElementUnits.Add(new CYROREXElementUnit
                    {
                        InputUniqueIds = new List<string> { view.UniqueId },
                        OutputUniqueIds = allCreatedAnnotationsInOneCategory
                            .Where(x => x != null && x.IsValidObject && x.UniqueId != null)
                            .Select(x => x.UniqueId)
                            .ToList()
                    });
                }

                // Assimilate is reached only if no exception escaped the loop, and the collision
                // image directory is removed only after that.
                transactionGroup.Assimilate();
            }

            
            // Cleanup temporary annotation collision image directory  and image
            AnnotationCollisionHelpers.EnsureAnnotationCollisionDirectoryIsDeleted();

            return outputElementUnits;
        }

        /// <summary>
        /// Processes tags for a specific category based on user settings and grouping strategy
        /// </summary>
        /// <param name="doc">Revit document</param>
        /// <param name="view">View to place tags in</param>
        /// <param name="tagData">Category, settings and elements to be tagged</param>
        /// <param name="annotationCollision">Annotation collision data, or null when collision detection is off</param>
        /// <returns>List of created tag elements</returns>
        private List<Element> ProcessTagsForCategory(Document doc, View view, TagElementData tagData, AnnotationCollision.AnnotationCollision annotationCollision)
        {
            // The caller passes only non-empty element lists, which the FirstOrDefault
            // dereferences below rely on. The first element stands in for the whole category when
            // the tag size is measured.
            List<Element> allCreatedAnnotations = new List<Element>();
            var category = tagData.Category;
            TagCreationSetting tagCreationSetting = tagData.Settings;
            var tagElements = tagData.TagElements;

            // Calculate tag family size if annotation collision is enabled
            TagTypeSize tagFamilySize = annotationCollision != null ? TagTypeSize.CreateTagTypeSize(view, tagElements.FirstOrDefault(), tagElements.FirstOrDefault().TagType, tagElements.FirstOrDefault().TagPoint) : null;

            // A negative offset is accepted only without collision checks. With collision on, it
            // is flipped to its absolute value, so −2 becomes 2. This changes the shared settings
            // object, so later uses see the positive value too.
            if (annotationCollision != null && tagCreationSetting.MaxOffsetFromElement < 0)
            {
                tagCreationSetting.MaxOffsetFromElement = Math.Abs(tagCreationSetting.MaxOffsetFromElement);
                CYROREXLogger.Log(new TaskLog
                {
                    ElementId = view.Id.GetElementIdInteger().ToString(),
                    ElementName = $"{view.Title} - {category.Name}",
                    ElementAction = ElementAction.TagsCollision,
                    Status = Status.Warning,
                    Notes = "Max offset from element cannot be less than 0. Negative offset can only be used when annotation collision is off"
                });
            }




            // Only Horizontal maps to a horizontal tag; every other setting value becomes
            // Vertical.
            var tagOrientation = tagCreationSetting.TagOrientation == Model.Enums.TagOrientation.Horizontal ? TagOrientation.Horizontal :
                TagOrientation.Vertical;

            // In the same way, only FreeEnd gives a free leader end; any other value attaches the
            // leader to the element.
            var tagCondition = tagCreationSetting.TagEndCondition == Model.Enums.TagLeaderCondition.FreeEnd ? LeaderEndCondition.Free : LeaderEndCondition.Attached;

            // Custom elbows need the tag size even when collision is off, so the size is measured
            // here if the collision step did not already do it.
            if (tagCreationSetting.UseCustomElbowCondition && tagFamilySize == null)
            {
                tagFamilySize = TagTypeSize.CreateTagTypeSize(view, tagElements.FirstOrDefault(), tagElements.FirstOrDefault().TagType, tagElements.FirstOrDefault().TagPoint);
            }

            // Process tags based on grouping strategy
            switch (tagCreationSetting.GroupingStrategy)
            {
                // Each strategy returns only the tags actually created; failed tags come back as
                // null and are dropped inside the helpers.
                case Model.Enums.TagGroupingStrategy.SingleIndividual:
                    allCreatedAnnotations.AddRange(CreateIndividualTags(doc, view, tagElements, tagCreationSetting, annotationCollision, tagFamilySize, tagOrientation, tagCondition, category));
                    break;

                case Model.Enums.TagGroupingStrategy.GroupByProximityMultiLeader:
                    allCreatedAnnotations.AddRange(CreateMultiLeaderGroupedTags(doc, view, tagElements, tagCreationSetting, annotationCollision, tagFamilySize, tagOrientation, tagCondition, category));
                    break;

                case Model.Enums.TagGroupingStrategy.GroupByProximitySingleTag:
                    allCreatedAnnotations.AddRange(CreateSingleTagPerGroup(doc, view, tagElements, tagCreationSetting, annotationCollision, tagFamilySize, tagOrientation, tagCondition, category));
                    break;

                // An unrecognised strategy falls back to one tag per element.
                default:
                    allCreatedAnnotations.AddRange(CreateIndividualTags(doc, view, tagElements, tagCreationSetting, annotationCollision, tagFamilySize, tagOrientation, tagCondition, category));
                    break;
            }

            return allCreatedAnnotations;
        }

        /// <summary>
        /// Creates individual tags for each element
        /// </summary>
        private List<Element> CreateIndividualTags(Document doc, View view, List<TagElement> tagElements,
            TagCreationSetting tagCreationSetting, AnnotationCollision.AnnotationCollision annotationCollision,
            TagTypeSize tagFamilySize, TagOrientation tagOrientation, LeaderEndCondition tagCondition, Category category)
        {
            // Each element is tagged in its own transaction, so one failure does not undo the tags
            // already placed for this category.
            var createdTags = new List<Element>();

            foreach (var tagElement in tagElements)
            {
                var tag = CreateIndividualTag(doc, view, tagElement, tagCreationSetting, annotationCollision,
                    tagFamilySize, tagOrientation, tagCondition, category);
                if (tag != null)
                    createdTags.Add(tag);
            }

            return createdTags;
        }

        /// <summary>
        /// Creates multi-leader tags by grouping nearby elements
        /// </summary>
        private List<Element> CreateMultiLeaderGroupedTags(Document doc, View view, List<TagElement> tagElements,
            TagCreationSetting tagCreationSetting, AnnotationCollision.AnnotationCollision annotationCollision,
            TagTypeSize tagFamilySize, TagOrientation tagOrientation, LeaderEndCondition tagCondition, Category category)
        {
            // Grouping is delegated to TagHelper with the configured proximity. Each group becomes
            // one tag, and it gets multiple leaders only when the group has more than one element.
            var createdTags = new List<Element>();

            // Group tags based on shared properties (only if multiple elements)
            var tagGroups = TagHelper.GroupElementsBySharedProperties(
                tagElements, tagCreationSetting.GroupingProximity, view);

            foreach (var tagGroup in tagGroups)
            {
                // A lone element gets an ordinary tag at its own tag point, not a tag at the group
                // centre.
                if (tagGroup.Count == 1)
                {
                    // Single element - use regular tagging
                    var tag = CreateIndividualTag(doc, view, tagGroup[0], tagCreationSetting, annotationCollision,
                        tagFamilySize, tagOrientation, tagCondition, category);
                    if (tag != null)
                        createdTags.Add(tag);
                }
                else
                {
                    // Multiple elements - create multi-leader tag
                    var tag = CreateMultiLeaderTag(doc, view, tagGroup, tagCreationSetting, annotationCollision,
                        tagFamilySize, tagOrientation, tagCondition, category);
                    if (tag != null)
                        createdTags.Add(tag);
                }
            }

            return createdTags;
        }

        /// <summary>
        /// Creates one tag per group of nearby elements
        /// </summary>
        private List<Element> CreateSingleTagPerGroup(Document doc, View view, List<TagElement> tagElements,
            TagCreationSetting tagCreationSetting, AnnotationCollision.AnnotationCollision annotationCollision,
            TagTypeSize tagFamilySize, TagOrientation tagOrientation, LeaderEndCondition tagCondition, Category category)
        {
            // Only the first element of each group is tagged; the other members get no tag and no
            // leader, unlike the multi-leader strategy.
            var createdTags = new List<Element>();

            // Group tags based on shared properties
            var tagGroups = TagHelper.GroupElementsBySharedProperties(
                tagElements, tagCreationSetting.GroupingProximity, view);

            foreach (var tagGroup in tagGroups)
            {
                // Create one representative tag for the group
                var tag = CreateRepresentativeTag(doc, view, tagGroup, tagCreationSetting, annotationCollision,
                    tagFamilySize, tagOrientation, tagCondition, category);
                if (tag != null)
                    createdTags.Add(tag);
            }

            return createdTags;
        }

        /// <summary>
        /// Creates a multi-leader tag using shared tag point and orientation values from grouped elements
        /// </summary>
        private Element CreateMultiLeaderTag(Document doc, View view, List<TagElement> tagElements,
            TagCreationSetting tagCreationSetting, AnnotationCollision.AnnotationCollision annotationCollision,
            TagTypeSize tagFamilySize, TagOrientation tagOrientation, LeaderEndCondition tagCondition, Category category)
        {
            // The whole tag, including its extra references, elbows and leader ends, is built in
            // one transaction. If any step throws, the uncommitted transaction is disposed, the
            // exception is logged and null is returned.
            try
            {
                using (Transaction transaction = TransactionUtilities.SetFailureHandling(new Transaction(doc)))
                {
                    transaction.Start("Create Multi-Leader Tag");

                    // Use shared tag point and orientation from the group (they should be similar)
                    var sharedTagPoint = CalculateOptimalTagPosition(TagHelper.CalculateGroupCenter(view, tagElements), tagElements, view, tagCreationSetting);

                    // The collision search uses the group's average facing direction and the first
                    // element's category. If no free point comes back, the centre point is kept
                    // and nothing is logged.
                    if (annotationCollision != null && tagFamilySize != null)
                    {
                        // Check if the calculated tag point is free of collisions
                        var facingDirectionAverage = TagHelper.CalculateAverageFacingDirection(tagElements);
                        var freeTagPoint = AnnotationCollision.AnnotationCollision.IsTagPointFree(
                            view, annotationCollision, facingDirectionAverage,
                            sharedTagPoint, tagFamilySize, tagElements[0].ElementBeingTagged.Category.Id.GetElementIdInteger(),
                            tagCreationSetting.MaxOffsetFromElement);

                        // Use shared tag point but check for collisions
                        if (freeTagPoint != null)
                        {
                            sharedTagPoint = freeTagPoint;
                        }
                    }


                    // Create the main tag for the first element
                    var firstElement = tagElements[0];
                    // A linked element needs a link reference built from the link instance found
                    // by model name. A host element reuses its stored reference when one exists,
                    // and otherwise gets a new Reference.
                    Reference reference;
                    if (firstElement.IsLinkedElement)
                    {
                        var linkedModel = firstElement.LinkedModelName;
                        var linkedInstance = LinkUtil.GetLinkInstanceFromString(doc, linkedModel);
                        reference = new Reference(firstElement.ElementBeingTagged)
                            .CreateLinkReference(linkedInstance);
                    }
                    else
                    {
                        reference = firstElement.StoredReference ?? new Reference(firstElement.ElementBeingTagged);
                    }

                    // Create the main tag
                    Element mainTag = firstElement.TagCategory != BuiltInCategory.OST_RoomTags ? TagCreation.TagCreate(view, firstElement.TagType, firstElement.ElementBeingTagged,
                        tagCreationSetting.TagLeaderSelected, tagOrientation, tagCondition, sharedTagPoint, firstElement.LeaderEndPoint,
                        tagCreationSetting.UseCustomElbowCondition, tagCreationSetting.ElbowOrientation, tagCreationSetting.ElbowOffset,
                        tagFamilySize, reference) : !firstElement.IsLinkedElement ? TagCreation.RoomTagCreate(view, firstElement.TagType,
                        firstElement.ElementBeingTagged, sharedTagPoint, tagCreationSetting.TagLeaderSelected, tagOrientation,
                        tagCreationSetting.UseCustomElbowCondition, tagCreationSetting.ElbowOrientation, tagCreationSetting.ElbowOffset)
                    : TagCreation.RoomTagCreate(view, firstElement.TagType, firstElement.ElementBeingTagged, sharedTagPoint, tagCreationSetting.TagLeaderSelected,
                    tagOrientation, tagCreationSetting.UseCustomElbowCondition, tagCreationSetting.ElbowOrientation, tagCreationSetting.ElbowOffset,
                    LinkUtil.GetLinkInstanceFromString(doc, firstElement.LinkedModelName).Id);

                    // For multi-leader tags, we need to modify the leader points to include all elements
                    // This requires getting the leaders collection and updating it
                    IndependentTag multiLeaderTag = null;
                    // Room tags are not IndependentTag, so a room group ends with a single tag on
                    // the first room and no extra references.
                    if (tagElements.Count > 1 && mainTag is IndependentTag independentTag)
                    {
                        multiLeaderTag = independentTag;

                        // Get all other references for multi-leader
                        var additionalReferences = new List<Reference>();
                        // References are collected from the second element on, because the first
                        // element is already tagged by mainTag.
                        for (int i = 1; i < tagElements.Count; i++)
                        {
                            var element = tagElements[i];
                            Reference elementRef;
                            if (element.IsLinkedElement)
                            {
                                var linkedModel = element.LinkedModelName;
                                var linkedInstance = LinkUtil.GetLinkInstanceFromString(doc, linkedModel);
                                elementRef = new Reference(element.ElementBeingTagged)
                                    .CreateLinkReference(linkedInstance);
                            }
                            else
                            {
                                elementRef = element.StoredReference ?? new Reference(element.ElementBeingTagged);
                            }
                            additionalReferences.Add(elementRef);
                        }

                        // Configure multi-leader settings manner
                        if (additionalReferences.Count > 0)
                        {
                            // For multi-leader tags, use AddReferences to add additional elements
                            multiLeaderTag.AddReferences(additionalReferences);

                            // Per-leader changes apply only when leaders are enabled. The loops
                            // below pair tagged reference j with tagElements[j], relying on
                            // GetTaggedReferences keeping the order in which the references were
                            // added.
                            if (tagCreationSetting.TagLeaderSelected)
                            {
                                var taggedReferences = multiLeaderTag.GetTaggedReferences();

                                // Set leaders to point to each element
                                // Note: This is a simplified approach - Revit's API doesn't provide direct 
                                // control over multi-leader tag positioning beyond the shared tag point
                                // Set custom elbow conditions for multi-leader tags
                                if (tagCreationSetting.UseCustomElbowCondition)
                                {
                                    var allTaggedReferences = taggedReferences.ToList();
                                    // Index 0 is skipped, so the first element's leader keeps what
                                    // TagCreate set. Bounding j by both counts keeps it inside
                                    // both lists.
                                    for (int j = 1; j < allTaggedReferences.Count && j < tagElements.Count; j++)
                                    {
                                        var elbowPoint = CalculateIndividualElbowPoint(view, sharedTagPoint,
                                            tagElements[j], tagFamilySize, tagCreationSetting);
                                        if (elbowPoint != null)
                                        {
                                            // A null elbow, from a missing size or a failed
                                            // calculation, leaves that leader's elbow unchanged.
                                            multiLeaderTag.SetLeaderElbow(allTaggedReferences[j], elbowPoint);
                                        }
                                    }
                                }

                                // Set custom end conditions for multi-leader tags
                                if (tagCondition == LeaderEndCondition.Free)
                                {
                                    var allTaggedReferences = taggedReferences.ToList();
                                    for (int j = 1; j < allTaggedReferences.Count && j < tagElements.Count; j++)
                                    {
                                        // Free ends take each element's stored leader end point.
                                        multiLeaderTag.SetLeaderEnd(allTaggedReferences[j], tagElements[j].LeaderEndPoint);
                                    }
                                }
                            }
                        }
                    }

                    transaction.Commit();
                    return mainTag;
                }
            }
            catch (Exception ex)
            {
                // The log names only the view and category, not which group failed.
                CYROREXLogger.Log(new TaskLog
                {
                    ElementId = view.Id.GetElementIdInteger().ToString(),
                    ElementName = $"{view.Title} - {category.Name}",
                    ElementAction = ElementAction.TagsCreated,
                    Status = Status.Failed,
                    Notes = "Failed to create multi-leader tag: " + ex.Message
                });
                return null;
            }
        }

        /// <summary>
        /// Calculates elbow point for individual element using its stored properties
        /// </summary>
        private XYZ CalculateIndividualElbowPoint(View view, XYZ tagPoint, TagElement tagElement,
            TagTypeSize tagFamilySize, TagCreationSetting tagCreationSetting)
        {
            // Without a tag size the tag box below cannot be built, so no elbow is returned and
            // the caller leaves the leader as it is.
            if (tagFamilySize == null || tagElement == null)
                return null;

            try
            {
                var elementCenter = tagElement.LeaderEndPoint;
                // The direction from the leader end to the tag point decides whether an elbow is
                // needed. A leader that already runs along the elbow axis gets the leader end
                // point back instead.
                var facingDirectionFromElementToPoint = (tagPoint - elementCenter).Normalize();
                // The tag box corners are rebuilt from stored offsets relative to the tag point,
                // and the four edge midpoints come from those two corners.
                var tagPointPlusBBmax = tagPoint + (tagFamilySize.DirectionFromPointToBBmax * (double)tagFamilySize.DistanceFromPointToBBmax);
                var tagPointPlusBBmin = tagPoint + (tagFamilySize.DirectionFromPointToBBmin * (double)tagFamilySize.DistanceFromPointToBBmin);
                var leftMiddle = TagTypeSize.GetLeftMiddlePoint(tagPointPlusBBmax, tagPointPlusBBmin);
                var rightMiddle = TagTypeSize.GetRightMiddlePoint(tagPointPlusBBmax, tagPointPlusBBmin);
                var bottomMiddle = TagTypeSize.GetBottomMiddlePoint(tagPointPlusBBmax, tagPointPlusBBmin);
                var topMiddle = TagTypeSize.GetTopMiddlePoint(tagPointPlusBBmax, tagPointPlusBBmin);

                if (tagCreationSetting.ElbowOrientation == Model.Enums.TagElbowOrientationEnum.Horizontal)
                {
                    if (!view.RightDirection.IsParallel(facingDirectionFromElementToPoint))
                    {
                        var distanceLeftMiddle = elementCenter.DistanceTo(leftMiddle);
                        var distanceRightMiddle = elementCenter.DistanceTo(rightMiddle);
                        // The edge nearer the element is chosen, with ties going to the left, and
                        // the elbow is pushed ElbowOffset further out from it. Example: right
                        // direction +X, element at x 0, tag box from x 9 to 11. The left middle is
                        // 9 away and the right middle 11, so the left edge wins, and an offset of
                        // 2 puts the elbow at x 7.
                        var chosenPoint = distanceRightMiddle >= distanceLeftMiddle ? leftMiddle : rightMiddle;
                        var chosenDirection = distanceRightMiddle >= distanceLeftMiddle ? view.RightDirection.Negate() : view.RightDirection;
                        return chosenPoint + (chosenDirection * tagCreationSetting.ElbowOffset);
                    }
                    else
                    {
                        return elementCenter;
                    }
                }
                else
                {
                    if (!view.UpDirection.IsParallel(facingDirectionFromElementToPoint))
                    {
                        var distanceTopMiddle = elementCenter.DistanceTo(topMiddle);
                        var distanceBottomMiddle = elementCenter.DistanceTo(bottomMiddle);
                        // The vertical case mirrors this: a nearer or equally near top edge moves
                        // the elbow up by ElbowOffset, and a nearer bottom edge moves it down.
                        var chosenPoint = distanceBottomMiddle >= distanceTopMiddle ? topMiddle : bottomMiddle;
                        var chosenDirection = distanceBottomMiddle >= distanceTopMiddle ? view.UpDirection : view.UpDirection.Negate();
                        return chosenPoint + (chosenDirection * tagCreationSetting.ElbowOffset);
                    }
                    else
                    {
                        return elementCenter;
                    }
                }
            }
            catch (Exception)
            {
                return null; // Fallback if calculation fails
            }

        }

        /// <summary>
        /// Calculates optimal tag position based on the view type
        /// Offsets tags upwards (Z) in section and elevation views
        /// </summary>
        private XYZ CalculateOptimalTagPosition(XYZ elementGroupCenter, List<TagElement> tagElements,
            View view, TagCreationSetting tagCreationSetting)
        {
            // Only elevations and sections are lifted, along the model Z axis by OffsetFromTag; a
            // centre at z 3 with an offset of 2 becomes z 5. All other view types use the centre
            // unchanged.
            var viewType = view.ViewType;
            if (viewType == ViewType.Elevation ||
                viewType == ViewType.Section)
            {
                var direction = XYZ.BasisZ;
                return elementGroupCenter + (direction * tagCreationSetting.OffsetFromTag);
            }

            return elementGroupCenter;
        }

        /// <summary>
        /// Creates a representative tag for a group of elements
        /// </summary>
        private Element CreateRepresentativeTag(Document doc, View view, List<TagElement> tagElements,
            TagCreationSetting tagCreationSetting, AnnotationCollision.AnnotationCollision annotationCollision,
            TagTypeSize tagFamilySize, TagOrientation tagOrientation, LeaderEndCondition tagCondition, Category category)
        {
            // Use the first element as representative
            var representativeElement = tagElements[0];

            // The representative goes through the same individual path, including collision
            // checks, and is tagged at its own tag point, not at the group centre.
            return CreateIndividualTag(doc, view, representativeElement, tagCreationSetting, annotationCollision,
                tagFamilySize, tagOrientation, tagCondition, category);
        }

        /// <summary>
        /// Creates a tag for an individual element
        /// </summary>
        private Element CreateIndividualTag(Document doc, View view, TagElement tagElement, TagCreationSetting tagCreationSetting,
            AnnotationCollision.AnnotationCollision annotationCollision, TagTypeSize tagFamilySize, TagOrientation tagOrientation, LeaderEndCondition tagCondition, Category category)
        {
            // Calculate tag point
            var tagPointTemp = tagElement.TagPoint;

            // The collision search needs both the exported collision data and the tag size;
            // without either, the element's stored tag point is used as it is.
            if (annotationCollision != null && tagFamilySize != null)
            {
                // Check if the calculated tag point is free of collisions
                tagPointTemp = AnnotationCollision.AnnotationCollision.IsTagPointFree(view, annotationCollision,
                    tagElement.FacingDirection, tagElement.TagPoint, tagFamilySize, tagElement.ElementBeingTagged.Category.Id.GetElementIdInteger(),
                    tagCreationSetting.MaxOffsetFromElement);
            }

            // Null means the collision search returned no point. A failed collision entry with no
            // notes is logged, and tagging still goes ahead.
            if (tagPointTemp == null)
            {
                tagPointTemp = tagElement.TagPoint; // Fallback to original point if calculation fails
                CYROREXLogger.Log(new TaskLog
                {
                    ElementId = view.Id.GetElementIdInteger().ToString(),
                    ElementName = $"{view.Title} - {category.Name}",
                    ElementAction = ElementAction.TagsCollision,
                    Status = Status.Failed,
                });
            }

            // One transaction per tag keeps failures separate. On any exception the transaction is
            // rolled back and null returned without a log entry, so the caller simply skips this
            // element.
            using (Transaction transaction = TransactionUtilities.SetFailureHandling(new Transaction(doc)))
            {
                try
                {
                    transaction.Start("Create Tags");

                    // Create tag based on element type
                    if (tagElement.TagCategory == BuiltInCategory.OST_RoomTags)
                    {
                        // Handle room tags

                        if (!tagElement.IsLinkedElement)
                        {
                            // Room tags get no tag size or leader end point, unlike the TagCreate
                            // calls below.
                            var roomTag = TagCreation.RoomTagCreate(view, tagElement.TagType, tagElement.ElementBeingTagged, tagPointTemp, tagCreationSetting.TagLeaderSelected,
                            tagOrientation, tagCreationSetting.UseCustomElbowCondition, tagCreationSetting.ElbowOrientation, tagCreationSetting.ElbowOffset);
                            transaction.Commit();
                            return roomTag;
                        }
                        else
                        {
                            // A linked room is tagged by passing the link instance id, found by
                            // model name, instead of a link reference.
                            var roomTag = TagCreation.RoomTagCreate(view, tagElement.TagType, tagElement.ElementBeingTagged,
                            tagPointTemp, tagCreationSetting.TagLeaderSelected, tagOrientation, tagCreationSetting.UseCustomElbowCondition,
                            tagCreationSetting.ElbowOrientation, tagCreationSetting.ElbowOffset, LinkUtil.GetLinkInstanceFromString(doc, tagElement.LinkedModelName).Id);
                            transaction.Commit();
                            return roomTag;
                        }

                    }
                    else if (tagElement.IsLinkedElement)
                    {
                        // Handle linked model elements

                        var linkedModel = tagElement.LinkedModelName;
                        // The link instance is looked up by model name, and the element's
                        // reference is turned into a link reference so that the tag can target the
                        // linked element.
                        var linkedInstance = LinkUtil.GetLinkInstanceFromString(doc, linkedModel);
                        var linkedReference = new Reference(tagElement.ElementBeingTagged)
                            .CreateLinkReference(linkedInstance);

                        var tag = TagCreation.TagCreate(view, tagElement.TagType, tagElement.ElementBeingTagged,
                            tagCreationSetting.TagLeaderSelected, tagOrientation, tagCondition, tagPointTemp, tagElement.LeaderEndPoint,
                            tagCreationSetting.UseCustomElbowCondition, tagCreationSetting.ElbowOrientation, tagCreationSetting.ElbowOffset,
                            tagFamilySize, linkedReference);
                        transaction.Commit();
                        return tag;
                    }
                    else
                    {
                        // Create a regular tag

                        var tag = TagCreation.TagCreate(view, tagElement.TagType, tagElement.ElementBeingTagged,
                            tagCreationSetting.TagLeaderSelected, tagOrientation, tagCondition, tagPointTemp, tagElement.LeaderEndPoint,
                            tagCreationSetting.UseCustomElbowCondition, tagCreationSetting.ElbowOrientation,
                            tagCreationSetting.ElbowOffset, tagFamilySize, tagElement.StoredReference);
                        // Regular elements pass StoredReference as it is, without the
                        // new-Reference fallback that the multi-leader path uses.
                        transaction.Commit();
                        return tag;
                    }


                }
                catch (Exception)
                {
                    // RollBack is guarded because the exception may come from Start itself, before
                    // the transaction has begun.
                    if (transaction.HasStarted())
                        transaction.RollBack();

                    return null; // Return null instead of throwing to allow processing to continue
                }
            }
        }
    }
}
