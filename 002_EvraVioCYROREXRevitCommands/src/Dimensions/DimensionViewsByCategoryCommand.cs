/*
 * Creates Revit dimensions in a list of views, choosing for each dimension category or group how
 * its dimension lines and references are built. Settings are preprocessed into per-view dimension
 * data. Each view's entries then go through one of three paths: one category at a time, a combined
 * group merged onto shared lines, or a layered composer group. Each path builds DimensionRefinery
 * objects (a line plus the elements to measure), and ProcessDimensionRefineries turns them into
 * dimensions inside transactions. ExecuteWithViewSwitching is an iterator that opens each view
 * before that work and closes it afterwards, and it reports through callbacks instead of a return
 * value.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.ExternalService;
using Autodesk.Revit.UI;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Commands.AnnotationCollision;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionRefineries;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionRefineries.ComposerStacker;
using EvraVio.CYROREX.Revit.Commands.Dimensions.ElevationSection;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Plan;
using EvraVio.CYROREX.Revit.Commands.Dimensions.SettingsProcessor;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Shared;
using EvraVio.CYROREX.Revit.Commands.DirectContext;
using EvraVio.CYROREX.Revit.Commands.DirectContext3D.Dimensions;
using EvraVio.CYROREX.Revit.Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions;

using AnnotationCollision = EvraVio.CYROREX.Revit.Commands.AnnotationCollision.AnnotationCollision;

/// <summary>
/// With TransactionMode.Manual, Revit opens no transaction for the command, so every model change
/// below runs inside a TransactionGroup or a Transaction that this class starts itself.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class DimensionViewsByCategoryCommand : CYROREXExternalCommand
{
    /// <summary>
    /// Synchronous entry point. It preprocesses the task settings and input units into per-view
    /// data and a selection mode, dimensions every view on the current document, and returns one
    /// output unit per view. It does not switch the active view, so views are processed as they
    /// are.
    /// </summary>
    public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, CYROREXGroupElementUnits groupElementUnits, Action<int> updateProgressBar)
    {
        try
        {
            (List<ViewDimensionData> viewDimensionData, SelectionModeEnum selectionMode) = DimensionSettingsProcessor.SettingsPreprocessor(RevitState.Document, taskSettings, cyrorexElementUnits, groupElementUnits);
            // The result holds one CYROREXElementUnit per view in viewDimensionData, pairing the
            // view's UniqueId with the UniqueIds of the dimensions created or reused in it.
            var result = DimensionViewsByCategoryExecute(RevitState.Document, viewDimensionData, selectionMode, updateProgressBar);

            // The per-item steps use integer division and may never reach 100 on their own, so the
            // bar is set to 100 explicitly once all views are done.
            updateProgressBar.Invoke(100);

            return result;
        }
        catch (CYROREXException e)
        {
            // CYROREXException is rethrown without a TaskLog entry; only other exception types get
            // the Failed log below before they propagate.
            throw e;
        }
        catch (Exception e)
        {
            // The log records the full exception text, including the stack trace, so the failure
            // can be traced from the task log.
            TaskLog log = new() 
            { 
                Status = Status.Failed,
                Notes = e.ToString(),
            };

            CYROREXLogger.Log(log);

            throw e;
        }
    }

    public override List<CYROREXElementUnit> Execute(ISDWTaskSettings settings, List<CYROREXElementUnit> elementLists, Action<int> updateProgressBar)
    {
        // Overload without group units; it forwards null for groupElementUnits, so
        // SettingsPreprocessor must accept a null group argument.
        return Execute(settings, elementLists, null, updateProgressBar);
    }

    /// <summary>
    /// Category ids for which By Line selection uses the interactive pick-and-jig path in
    /// CreateDimensionRefineriesByLineDirectContext3D. Any other category, or any other selection
    /// mode, uses the plan or section builders.
    /// </summary>
    private static List<int> directContext3dSupportedCategories = new List<int>{
        -2000220, //Grids
        -2000011, //Walls
    };


    /// <summary>
    /// Dimensions every view in viewDimensionData inside one TransactionGroup. For each view it may
    /// export a collision image, splits the view's entries into individual categories and named
    /// groups, creates the dimensions, restores any changed graphics, and records an output unit.
    /// Progress is advanced by stepCount for each individual category or whole group, through the
    /// ref counter shared with the Process* helpers.
    /// </summary>
    public List<CYROREXElementUnit> DimensionViewsByCategoryExecute(Document doc, List<ViewDimensionData> viewDimensionData, SelectionModeEnum selectionMode, Action<int> updateProgressBar)
    {
        CYROREXLogger.ResetTraceBaseline();

        List<CYROREXElementUnit> outputList = new();

        int currentProgress = 0;
        // Counts the dimension entries over all views. This total sets the progress step size,
        // while the helpers advance progress once per individual entry or once per group.
        int totalDimensionsCount = viewDimensionData.Sum(vd => vd.DimensionData.Count);

        // Integer division: 3 entries give a step of 100 / 3 = 33, so progress reaches 99. With
        // more than 100 entries the step is 0 and the bar does not move until the caller sets it.
        // With no entries the ternary avoids dividing by zero.
        int stepCount = totalDimensionsCount > 0
            ? 100 / totalDimensionsCount
            : 0;

        updateProgressBar?.Invoke(currentProgress);

        // Every transaction committed in the helpers is nested in this group. Assimilate at the
        // end merges them into a single undo entry, "Dimension Views".
        using (TransactionGroup tg = new(doc))
        {
            tg.Start("Dimension Views");

            foreach ((View view, List<DimensionElementData> dimensionsByView) in viewDimensionData)
            {
                string _ = "";
                // The collision image is exported only when the view has at least one entry with
                // AutoCollisionSelected, its crop box is active, and it is not a Section view.
                // Otherwise annotationCollision is null, and the helpers skip their collision
                // moves.
                AnnotationCollision? annotationCollision = dimensionsByView.Any() && dimensionsByView.Any(d => d.Settings.AutoCollisionSelected)
                    && view.CropBoxActive
                    && !view.ViewType.Equals(ViewType.Section)
                        ? AnnotationCollision.ExportImageAnnotationCollision(view, out _)
                        : null;

                var dimensionsCreated = new List<Dimension>();

                // Ungrouped entries are keyed by category ("Individual_" plus the category id), so
                // entries of the same category fall into one bucket. Grouped entries are keyed by
                // their GroupName, so several categories that share a group name are handled
                // together.
                var dimensionsGroupedByCategoryOrGroupName = dimensionsByView
                     .GroupBy(d => !d.IsGrouped
                         ? $"Individual_{d.Settings.CategoryId}"
                         : d.GroupName)
                     .ToList();

                foreach (var group in dimensionsGroupedByCategoryOrGroupName)
                {
                    var groupDimensions = group.ToList();
                    var firstItem = groupDimensions.First();

                    // The first item decides the branch for its whole bucket. A named group goes
                    // to the combine or composer logic, and an individual bucket is processed
                    // entry by entry.
                    if (firstItem.IsGrouped)
                    {
                        var groupCreated = ProcessGroupedCategoriesDimensions(doc, view, groupDimensions, selectionMode, annotationCollision, ref currentProgress, stepCount, updateProgressBar);
                        dimensionsCreated.AddRange(groupCreated);
                    }
                    else
                    {
                        foreach (var individual in groupDimensions)
                        {
                            var individualCreated = ProcessIndividualCategoryDimension(doc, view, individual, selectionMode, annotationCollision, ref currentProgress, stepCount, updateProgressBar);
                            dimensionsCreated.AddRange(individualCreated);
                        }
                    }
                }

                // When the collision export changed the view's graphics, they are put back after
                // all of this view's dimensions exist, so later views start from unchanged
                // graphics.
                if (annotationCollision != null
                    && annotationCollision.CollisionOverrideGraphics != null)
                {
                    AnnotationCollisionHelpers.ReturnToOriginalGraphics(view, annotationCollision);
                }

                // Dimensions that were deleted during processing, for example by failure handling
                // or zero-segment removal, are filtered out by the null and IsValidObject checks,
                // so only live UniqueIds are reported.
                outputList.Add(new CYROREXElementUnit()
                {
                    InputUniqueIds = [view.UniqueId],
                    OutputUniqueIds = dimensionsCreated
                        .Where(x => x != null
                            && x.IsValidObject
                            && x.UniqueId != null)
                        .Select(x => x.UniqueId)
                        .ToList()
                });
            }

            // Assimilate commits the group and folds its inner transactions into one undoable
            // step. If an exception leaves this block first, the group is disposed without being
            // assimilated.
            tg.Assimilate();
        }

        return outputList;
    }

    /// <summary>
    /// A view counts as warm when it is already open in a UI window, or when it is placed on a
    /// sheet that is open. In either case no view switch is needed to work in it.
    /// </summary>
    private static bool IsViewWarm(View view, IList<UIView> openUIViews, Document doc)
    {
        foreach (UIView ui in openUIViews)
        {
            // The sheet lookup goes through doc.GetElement on each open UI view's id; only
            // ViewSheet results are searched for the view among their placed views.
            if (ui.ViewId.Equals(view.Id) || (doc.GetElement(ui.ViewId) is ViewSheet sheet && sheet.GetAllPlacedViews().Contains(view.Id)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Iterator form of the command. The caller enumerates it and acts on each yielded ThreadRouter
    /// value, so the code between yields runs in steps. For each view it may activate the view,
    /// dimensions it through DimensionViewsByCategoryExecute, and closes the view again if it was
    /// not already open. The outcome is delivered only through onComplete or onError, never by a
    /// return value.
    /// </summary>
    public IEnumerable<ThreadRouter> ExecuteWithViewSwitching(
        ISDWTaskSettings taskSettings,
        List<CYROREXElementUnit> inputElementUnits,
        CYROREXGroupElementUnits groupElementUnits,
        Action<int> updateProgressBar,
        Action<List<CYROREXElementUnit>> onComplete,
        Action<Exception> onError)
    {
        ThreadRouter thread = ThreadRouter.Main;
        Action<int> safeProgress = updateProgressBar;
        // The first yield hands control to the caller before any document access, so preprocessing
        // starts only once the caller resumes the enumerator on ThreadRouter.Main.
        yield return thread;

        (List<ViewDimensionData> viewDimensionData, SelectionModeEnum selectionMode) preprocessed;
        // A preprocessing failure goes to onError and ends the enumeration at once; no views are
        // touched and onComplete is not called.
        try
        {
            preprocessed = DimensionSettingsProcessor.SettingsPreprocessor(
                RevitState.Document, taskSettings, inputElementUnits, groupElementUnits);
        }
        catch (Exception ex)
        {
            onError(ex);
            yield break; 
        }

        var (viewsWithDimensions, selectionMode) = preprocessed;

        UIDocument uiapp = RevitState.UiApplication.ActiveUIDocument;
        Document doc = RevitState.Document;

        // The active view is remembered so the user is returned to it after views have been opened
        // for dimensioning.
        View originalView = uiapp.ActiveGraphicalView;

        List<CYROREXElementUnit> outputList = new();
        // A failure while dimensioning a view is held here instead of being thrown. The opened
        // view can then still be closed before the loop stops and onError is called.
        Exception? deferredError = null;
        int totalViews = viewsWithDimensions.Count;

        for (int use = 0; use < totalViews; use++)
        {
            ViewDimensionData entry = viewsWithDimensions[use];
            bool stayedWarm = false;
            // Each view starts with a yield on the current router, which gives the caller a point
            // between views.
            yield return thread;

            // A cold view is made active with RequestViewChange. Revit applies that change only
            // after control returns to it, so the method yields MainRelease and then Main before
            // using the view.
            if (!IsViewWarm(entry.View, uiapp.GetOpenUIViews(), doc))
            {
                uiapp.RequestViewChange(entry.View);
                thread = ThreadRouter.MainRelease;
                yield return thread;
                thread = ThreadRouter.Main;
                yield return thread;
            }
            else
            {
                stayedWarm = true;
            }

            // Allocate progress slice for this view
            int sliceStart = use * 100 / totalViews;
            // Each view gets an equal share of the bar. With 3 views, view index 1 covers 33 to
            // 66: sliceStart = 1 * 100 / 3 = 33 and sliceEnd = 2 * 100 / 3 = 66.
            int sliceEnd = (use + 1) * 100 / totalViews;

            // Maps a 0 to 100 progress value from the inner call into this view's slice, clamping
            // out-of-range values first. For the slice 33 to 66, an inner 50 becomes 33 + 50 * 33
            // / 100 = 49.
            Action<int>? viewProgress = safeProgress is null ? null :
                pct => safeProgress(sliceStart + (Math.Min(Math.Max(pct, 0), 100) * (sliceEnd - sliceStart) / 100));

            try
            {
                // Runs the synchronous path for one view at a time, so each view gets its own
                // TransactionGroup and undo entry.
                outputList.AddRange(DimensionViewsByCategoryExecute(
                    doc,
                    new List<ViewDimensionData> { entry },
                    selectionMode,
                    viewProgress));
            }
            catch (Exception ex)
            {
                // The exception is only recorded here; the cleanup below still runs for this view
                // before the loop is left.
                deferredError = ex;
            }

            // Close the view we opened to avoid cluttering the UI
            if (!stayedWarm)
            {
                // A view cannot be closed while it is the active one, so the original view is
                // requested first, with the same release-and-resume yields as when the view was
                // opened.
                if (uiapp.ActiveGraphicalView.Id.Equals(entry.View.Id))
                {
                    uiapp.RequestViewChange(originalView);
                    thread = ThreadRouter.MainRelease;
                    yield return thread;
                    thread = ThreadRouter.Main;
                    yield return thread;
                }

                // Closes every UI window showing this view, so views that the command opened do
                // not stay open.
                foreach (UIView uiv in uiapp.GetOpenUIViews())
                {
                    if (uiv.ViewId.Equals(entry.View.Id))
                    {
                        uiv.Close();
                    }
                }

                // Yields MainRelease so Revit can process the close. thread is set back to Main
                // without yielding; the yield at the top of the next iteration, or after the loop,
                // hands that Main value to the caller.
                thread = ThreadRouter.MainRelease;
                yield return thread;
                thread = ThreadRouter.Main;
            }

            // Stops after the failing view's cleanup, so later views are not processed.
            if (deferredError != null)
            {
                break;
            }
        }

        // Makes sure the final steps run after a Main yield, whether the loop ended normally,
        // broke on an error, or never ran because the list was empty.
        thread = ThreadRouter.Main;
        yield return thread;

        // On failure, onError gets the first deferred exception, and the enumeration ends before
        // the original-view restore and onComplete. Output from views that succeeded is not passed
        // on.
        if (deferredError is not null)
        {
            onError(deferredError);
            yield break;
        }

        // Restore original view
        if (!uiapp.ActiveGraphicalView.Id.Equals(originalView.Id))
        {
            uiapp.RequestViewChange(originalView);
            thread = ThreadRouter.MainRelease;
            yield return thread;
            thread = ThreadRouter.Main;
            yield return thread;
        }

        // On success the bar is set to 100, and then onComplete receives the output units
        // collected for all views, in input order.
        safeProgress?.Invoke(100);
        onComplete(outputList);
        yield break;
    }

    /// <summary>
    /// Handles one ungrouped category entry. It builds refineries for the category, creates
    /// dimensions from them, and in plan views adds arc-wall dimensions for curved walls. A warning
    /// is logged for the view and category when nothing at all was created. Progress advances by
    /// one step before the work starts.
    /// </summary>
    private List<Autodesk.Revit.DB.Dimension> ProcessIndividualCategoryDimension(Document doc, View view, DimensionElementData dimensionData, SelectionModeEnum selectionMode, AnnotationCollision annotationCollision, ref int progress, int stepCount, Action<int> updateProgressBar)
    {
        var createdDimensions = new List<Autodesk.Revit.DB.Dimension>();
        // Progress advances whether or not any dimension is created later, so skipped categories
        // still move the bar.
        progress += stepCount;
        updateProgressBar?.Invoke(progress);

        var elementsInCategory = dimensionData.Elements;
        var setting = dimensionData.Settings;
        // The setting's integer category id is matched against the document's categories. An id
        // with no match returns an empty list here without a log entry.
        var category = doc.Settings.Categories.OfType<Category>().FirstOrDefault(c => c.Id.GetElementIdInteger().Equals(setting.CategoryId));

        if (category == null)
            return createdDimensions;

        // Straight-line refineries only; arc walls are handled separately below with
        // ArcWallDimensionProcessor.
        List<DimensionRefinery> dimensionRefineries = CreateDimensionRefineriesForCategory(view, elementsInCategory, setting, selectionMode, annotationCollision);

        (List<Autodesk.Revit.DB.Dimension> createdFromProcess, int _, int _, int _) = ProcessDimensionRefineries(doc, view, dimensionRefineries, setting, annotationCollision);
        
        createdDimensions.AddRange(createdFromProcess);

        // The id checked here is the one listed as walls in directContext3dSupportedCategories.
        // Only walls whose location curve is an Arc are passed to the arc processor, and only in
        // plan views.
        if (view is ViewPlan && setting.CategoryId == -2000011)
        {
            var wallElements = elementsInCategory.Where(me => me.Element is Wall wall &&
                                                      wall.Location is LocationCurve locationCurve &&
                                                      locationCurve.Curve is Arc).ToList();
            if (wallElements.Any())
            {

                // The arc processor uses only the first selected reference index, with 0 when
                // there is no list or it is empty.
                var firstRefIndex = setting.ReferencesSelectedIndexes?.FirstOrDefault() ?? 0;

                var arcRefineries = ArcWallDimensionProcessor.CreateArcWallDimensionRefineries(view,
                                                                                               wallElements,
                                                                                               (int)firstRefIndex);
                var arcDimensions = ArcWallDimensionProcessor.ProcessArcDimensionRefineries(doc,
                                                                                            view, 
                                                                                            arcRefineries, 
                                                                                            setting);
                createdDimensions.AddRange(arcDimensions);
            }
        }
        // This warning covers the combined result of straight and arc dimensions;
        // ProcessDimensionRefineries logs its own result for the straight part alone.
        if (!createdDimensions.Any())
        {
            TaskLog log = new()
            {
                ElementId = $"{view.Id} - {setting.CategoryId}",
                ElementName = $"{view.Title}" + " - " + category?.Name,
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Warning,
                Notes = "No dimensions were created."
            };

            CYROREXLogger.Log(log);
        }

        return createdDimensions;
    }

    /// <summary>
    /// Dispatches a named group by the CombineStrategy of its first entry, so every entry in the
    /// group is treated by that entry's group settings. Strategies other than Combine and Composer
    /// produce no dimensions.
    /// </summary>
    private List<Autodesk.Revit.DB.Dimension> ProcessGroupedCategoriesDimensions(Document doc, View view, List<DimensionElementData> groupedDimensionData, SelectionModeEnum selectionMode, AnnotationCollision annotationCollision, ref int progress, int stepCount, Action<int> updateProgressBar)
    {
        var createdDimensions = new List<Autodesk.Revit.DB.Dimension>();

        if (!groupedDimensionData.Any())
            return createdDimensions;

        var firstGroup = groupedDimensionData.First();
        var groupSettings = firstGroup.GroupSettings;
        var groupName = firstGroup.GroupName;

        if (groupSettings.CombineStrategy == DimensionGroupingStrategy.Combine)
        {
            var combinedDimensions = ProcessCombinedGroupDimensions(doc, view, groupedDimensionData, selectionMode, annotationCollision, ref progress, stepCount, updateProgressBar);
            createdDimensions.AddRange(combinedDimensions);
        }
        else if (groupSettings.CombineStrategy == DimensionGroupingStrategy.Composer)
        {
            var composerDimensions = ProcessComposerGroupDimensions(doc, view, groupedDimensionData, selectionMode, annotationCollision, ref progress, stepCount, updateProgressBar);
            createdDimensions.AddRange(composerDimensions);
        }
        return createdDimensions;
    }

    /// <summary>
    /// Chooses how refineries are built for one category. By Line selection for a category in
    /// directContext3dSupportedCategories takes the interactive pick path. Everything else goes to
    /// the plan builder for ViewPlan views and to the elevation and section builder for all other
    /// view types. An unknown category id gives an empty list.
    /// </summary>
    private static List<DimensionRefinery> CreateDimensionRefineriesForCategory(View view, List<ModelElement> elements, DimensionCategorySetting dimensionCategorySetting, SelectionModeEnum selectionMode, AnnotationCollision annotationCollision)
    {
        var category = view.Document.Settings.Categories.OfType<Category>().FirstOrDefault(c => c.Id.GetElementIdInteger().Equals(dimensionCategorySetting.CategoryId));

        if (category == null)
        {
            return [];
        }

        // The interactive path is taken only when both conditions hold: the selection mode is
        // ByLine and the category is in the supported list.
        if (selectionMode != SelectionModeEnum.ByLine
            || !directContext3dSupportedCategories.Any(x => x.Equals(category.Id.GetElementIdInteger())))
        {
            return view is ViewPlan
                ? DimensionViewPlanByLocationType(view, category, elements, dimensionCategorySetting, annotationCollision).ToList()
                : DimensionViewSectionByCategory(view, category, elements, dimensionCategorySetting).ToList();
        }

        // The dimension style element is resolved here only because the live preview jig needs it
        // to draw its dimension while the user picks.
        var elementType = view.Document.GetElement(dimensionCategorySetting.DimStyleTypeId);
        return CreateDimensionRefineriesByLineDirectContext3D(
            view, category, elements, elementType,
            dimensionCategorySetting.ReferencesSelectedIndexes,
            dimensionCategorySetting.CustomReferencePlaneNames,
            dimensionCategorySetting.CategoryId,
            dimensionCategorySetting.DimStringTieConditionSelected,
            dimensionCategorySetting.WallLocationReferenceSelected,
            dimensionCategorySetting.DimensionOffset);
    }

    /// <summary>
    /// Turns refineries into Revit dimensions. For each refinery it collects references, optionally
    /// reuses a matching existing dimension or creates a new one, applies the style, and may move
    /// the dimension to avoid collisions or draw red check circles. It returns the dimensions plus
    /// counters that feed the summary log. Extra overall face-to-face refineries found along the
    /// way are processed by a recursive call with logging suppressed.
    /// </summary>
    public static (List<Autodesk.Revit.DB.Dimension> CreatedDimensions, int createdCount, int modifiedCount, int skippedCount) ProcessDimensionRefineries(Document doc, View view, List<DimensionRefinery> dimensionRefineries, DimensionCategorySetting dimensionCategorySetting, AnnotationCollision annotationCollision, bool suppressLogging = false)
    {
        DimensionCategorySetting settings = dimensionCategorySetting;
        List<Autodesk.Revit.DB.Dimension> createdDimensions = [];
        // An empty input returns at once with zero counts and no log entry, even when
        // suppressLogging is false.
        if (!dimensionRefineries.Any())
        {
            return (createdDimensions, 0, 0, 0);
        }

        // Resolved once for all refineries. It is applied only when it resolves to a
        // DimensionType.
        Element dimensionType = doc.GetElement(settings.DimStyleTypeId);
        bool warningSent = false;
        Dictionary<string, int> errors = [];
        int modifiedCount = 0;
        int createdCount = 0;
        int skippedCount = 0;

        List<Autodesk.Revit.DB.Dimension> existingDimensionsList = [];
        bool noExistingDimensions = false;

        // With reuse on, every dimension instance already in the view is collected once, so each
        // refinery can be matched against that list. noExistingDimensions lets the matching step
        // be skipped when the view had none.
        if (settings.ReuseExistingDimensions)
        {
            existingDimensionsList = [.. new FilteredElementCollector(view.Document, view.Id)
                .OfClass(typeof(Autodesk.Revit.DB.Dimension))
                .WhereElementIsNotElementType()
                .OfType<Autodesk.Revit.DB.Dimension>()];
            noExistingDimensions = !existingDimensionsList.Any();
        }

        // Collects extra overall refineries made in ByFaces plan mode; they are processed after
        // the main loop.
        var moreRefineriesToCreate = new List<DimensionRefinery>();

        foreach (DimensionRefinery dimensionRefinery in dimensionRefineries)
        {
            // Null refineries and refineries with no elements are skipped before any reference
            // lookup or transaction.
            if (dimensionRefinery is null 
                || !dimensionRefinery.ElementsBeingDimensioned.Any())
            {
                continue;
            }

            try
            {
                // References come from the orchestrator using the category's reference indexes,
                // custom plane names, tie condition, wall location and reference type. If it
                // throws, References keeps whatever value it had, and the Size check below decides
                // whether a dimension is attempted.
                dimensionRefinery.References = DimReferencesOrchestrator.GetDimElementReferences(
                    view,
                    dimensionRefinery,
                    settings.ReferencesSelectedIndexes,
                    settings.CustomReferencePlaneNames,
                    settings.DimStringTieConditionSelected,
                    settings.WallLocationReferenceSelected,
                    settings.CategoryId,
                    annotationCollision,
                    settings.DimensionReferenceTypeSelected);
            }
            catch (Exception)
            {
            }

            // For face references in plans, the line is moved outside the measured elements'
            // faces. A second refinery for the overall face-to-face length is queued when one can
            // be built.
            if (settings.DimensionReferenceTypeSelected == DimensionReferenceType.ByFaces && view is ViewPlan)
            {
                dimensionRefinery.Line = DimensionRefineryHelper.ShiftLineOutsideElementFaces(dimensionRefinery.Line, dimensionRefinery.ElementsBeingDimensioned);
                var overallFaceToFaceRefinery = DimensionRefineryHelper.CreateOverallFaceToFaceRefinery(doc, dimensionRefinery, settings.DimensionOffset);
                if (overallFaceToFaceRefinery != null)
                {
                    moreRefineriesToCreate.Add(overallFaceToFaceRefinery);
                }
            }

            if (dimensionRefinery.References != null && dimensionRefinery.References.Size > 1) // Ensure more than one reference is available
            {
                // The transaction is wrapped by TransactionUtilities.SetFailureHandling; the
                // FailureHandler.ErrorMessage read after commit is how failures from that handling
                // show up below.
                using (Transaction transaction = TransactionUtilities.SetFailureHandling(new Transaction(doc)))
                {
                    try
                    {
                        // The transaction name tells, in the undo history, whether reuse was
                        // enabled.
                        var name = !settings.ReuseExistingDimensions
                            ? "Create Dimensions"
                            : "Create or Reuse Dimension";

                        transaction.Start(name);

                        Autodesk.Revit.DB.Dimension? createdDimension = null;

                        
                        // When reuse is on and the view had dimensions, a matching one is sought
                        // first. The returned flags add to modifiedCount and skippedCount.
                        if (settings.ReuseExistingDimensions && !noExistingDimensions)
                        {
                            var (existingDimension, found, modified) = DimensionReuseHelper.TryReuseExistingDimension(doc, view, dimensionRefinery, settings, existingDimensionsList);
                            createdDimension = existingDimension;
                            if (found) modifiedCount++;
                            if (modified) skippedCount++;
                        }

                        // A new dimension is created only when no existing one was reused.
                        // createdCount goes up once per creation attempt, including when
                        // zero-segment removal returns null.
                        if (createdDimension == null)
                        {
                            createdDimension = doc.Create.NewDimension(view, dimensionRefinery.Line, dimensionRefinery.References);
                            // With AutoRemoveZeroValues the new dimension may be rebuilt with
                            // fewer references or deleted, so createdDimension can be a different
                            // element or null after this call.
                            if (createdDimension != null && settings.AutoRemoveZeroValues)
                            {
                                createdDimension = RemoveZeroSegments(doc, createdDimension);
                            }
                            createdCount++;
                        }

                        // A DimensionType is set only when a dimension exists and the style id
                        // resolves to that type; otherwise newDimensionType stays null.
                        DimensionType? newDimensionType = null;
                        if (createdDimension != null && dimensionType != null)
                        {
                            newDimensionType = dimensionType as DimensionType;
                        }

                        if (newDimensionType != null)
                        {
                            createdDimension.DimensionType = newDimensionType;

                            // The transaction is committed only inside this branch. Collision
                            // moves and check circles then reuse the same Transaction object by
                            // starting it again.
                            transaction.Commit();

                            // After commit, failure handling may have removed the dimension, so
                            // IsValidObject is checked before the dimension is reported.
                            if (!createdDimension.IsValidObject) 
                            {
                                if (!string.IsNullOrEmpty(FailureHandler.ErrorMessage))
                                {
                                    // Counts each distinct failure message. The first occurrence
                                    // of a message is stored as 0 and raised to 1 by the next two
                                    // lines.
                                    if (!errors.ContainsKey(FailureHandler.ErrorMessage)) errors.Add(FailureHandler.ErrorMessage, 0); 
                                    errors.TryGetValue(FailureHandler.ErrorMessage, out int count);
                                    errors[FailureHandler.ErrorMessage] = count + 1;
                                }
                            }
                            else
                            {
                                createdDimensions.Add(createdDimension);

                                // Runs only when collision avoidance is enabled and an image was
                                // exported for this view. The detector compares the dimension's
                                // text against the image and returns a translation vector.
                                if (settings.AutoCollisionSelected && annotationCollision != null)
                                {
                                    try
                                    {
                                        var necessaryTranslation = AnnotationCollision.AreDimensionTextsFree(view, annotationCollision.ExportedImage, createdDimension, annotationCollision.CropBoxBottomCurve, annotationCollision.CropBoxLeftCurve, annotationCollision.Magnification);
                                        if (!necessaryTranslation.X.Equals(0)
                                            && !necessaryTranslation.Y.Equals(0)
                                            && !necessaryTranslation.Z.Equals(0)
                                            || (necessaryTranslation != null
                                                && necessaryTranslation.IsPerpendicular(dimensionRefinery.Line.Direction)))
                                        {
                                            // The move runs in its own restarted transaction. If
                                            // detection or the move throws, only that move is
                                            // rolled back; the dimension already committed stays.
                                            transaction.Start();

                                            ElementTransformUtils.MoveElement(doc, createdDimension.Id, necessaryTranslation);

                                            transaction.Commit();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        if (transaction.HasStarted()) transaction.RollBack();
                                    }
                                }

                                // Refinery settings can carry points where a wall reference needs
                                // checking. Drawing them sets warningSent, which adds a log line
                                // asking the user to review the circles.
                                if (dimensionRefinery.Settings != null && dimensionRefinery.Settings.PointsToReviseWallReferences.Any())
                                {
                                    warningSent = true;

                                    transaction.Start("Create QAQC Circles");

                                    foreach (XYZ reviseReferencePoint in dimensionRefinery.Settings.PointsToReviseWallReferences)
                                    {
                                        // A full circle of radius 1.5 in Revit internal units
                                        // (feet) around each point, in the XY plane.
                                        Arc arc = Arc.Create(reviseReferencePoint, 1.5, 0, Math.PI * 2, XYZ.BasisX, XYZ.BasisY);

                                        DetailCurve reviseCircle = doc.Create.NewDetailCurve(view, arc);
                                        // The circle's projection lines are overridden to red in
                                        // this view only.
                                        view.SetElementOverrides(reviseCircle.Id, new OverrideGraphicSettings().SetProjectionLineColor(new Color(255, 0, 0)));
                                    }

                                    transaction.Commit();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in this refinery's transaction rolls it back, then is logged
                        // and reported to analytics. The loop continues with the next refinery.
                        if (transaction.HasStarted()) transaction.RollBack();

                        var wallCategory = doc.Settings.Categories.OfType<Category>().FirstOrDefault(c => c.Id.GetElementIdInteger().Equals(dimensionCategorySetting.CategoryId));

                        TaskLog log = new()
                        {
                            ElementId = $"{view.Id.GetElementIdInteger()}",
                            ElementName = $"{view.Title}" + " - " + wallCategory?.Name,
                            ElementAction = ElementAction.DimensionsCreated,
                            Status = Status.Failed,
                            Notes = ex.Message + "." + ex.StackTrace
                        };

                        CYROREXLogger.Log(log);

                        var state = CYROREXState.Instance;
                        // The analytics event is posted only when the state instance and its
                        // AppAnalytics exist; its stack trace parameter includes the category id,
                        // message and stack trace.
                        state?.AppAnalytics?.PostRevitAnalyticsEvent(
                                eventName: EventName.ErrorCYROREX.ToString(),
                                status: AnalyticsEventStatus.Failed,
                                eventParams: new()
                                {
                                        new AnalyticsEventParam(EventProperty.stack_trace.ToString(), $"x443:{dimensionCategorySetting.CategoryId}{ex.Message}{ex.StackTrace}".TrimErrorAndGetLine())
                                },
                                userFileProperty: true,
                                userCrossProjectProperty: false);
                    }
                }
            }
        }

        // Overall face-to-face refineries are processed recursively with suppressLogging set, and
        // their counts are merged into this call's counts.
        if(moreRefineriesToCreate.Any())
        {
            (List<Autodesk.Revit.DB.Dimension> moreCreatedDimensions, int moreNew, int moreModified, int moreSkipped) = ProcessDimensionRefineries(doc, view, moreRefineriesToCreate, dimensionCategorySetting, annotationCollision, true);
            createdDimensions.AddRange(moreCreatedDimensions);
            modifiedCount += moreModified;
            createdCount += moreNew;
            skippedCount += moreSkipped;
        }

        // The recursive call for extra refineries passes true here, so one summary is logged per
        // top-level call.
        if (!suppressLogging)
        {
            var wallCategory = doc.Settings.Categories.OfType<Category>().FirstOrDefault(c => c.Id.GetElementIdInteger().Equals(dimensionCategorySetting.CategoryId));

            if (!createdDimensions.Any()) // No valid dimensions could be created
            {
                TaskLog log = new()
                {
                    ElementId = $"{view.Id.GetElementIdInteger()}",
                    ElementName = $"{view.Title}" + " - " + wallCategory?.Name,
                    ElementAction = ElementAction.DimensionsCreated,
                    Status = Status.Warning,
                    Notes = "No dimensions were created. You need at least one element and a grid, or two elements, to create a dimension. Possible solution: Change the tie condition setting."
                };

                CYROREXLogger.Log(log);
            }
            else
            {
                if (warningSent)
                {
                    TaskLog log = new()
                    {
                        ElementId = $"{view.Id.GetElementIdInteger()}",
                        ElementName = $"{view.Title}" + " - " + wallCategory?.Name,
                        ElementAction = ElementAction.ReviseWallReferences,
                        Status = Status.Success,
                        Notes = "Revise red circle to ensure correct wall reference was used"
                    };

                    CYROREXLogger.Log(log);
                }

                // The breakdown appears only when reuse is on, for example "5 dimensions processed
                // (New: 3, Modified: 2, Skipped: 0)".
                var newDimsText = !settings.ReuseExistingDimensions 
                    ? "" 
                    : $" (New: {createdCount}, Modified: {modifiedCount}, Skipped: {skippedCount})";

                TaskLog log1 = new()
                {
                    ElementId = $"{view.Id.GetElementIdInteger()}",
                    ElementName = $"{view.Title}" + " - " + wallCategory?.Name,
                    ElementAction = ElementAction.DimensionsCreated,
                    Status = Status.Success,
                    Notes = $"{createdDimensions.Count} dimensions processed{newDimsText}"
                };

                CYROREXLogger.Log(log1);
            }
        }
        return (createdDimensions, createdCount, modifiedCount, skippedCount);
    }

    /// <summary>
    /// Removes zero-length segments from a straight dimension by rebuilding it from the references
    /// around the non-zero segments. Returns the original dimension when nothing changes or the
    /// rebuild fails, a new dimension when references were dropped, and null after deleting a
    /// dimension left with fewer than two references. It must run inside an open transaction, as it
    /// deletes and creates elements.
    /// </summary>
    private static Autodesk.Revit.DB.Dimension RemoveZeroSegments(Document doc, Autodesk.Revit.DB.Dimension dim)
    {
        var view = dim.View;

        // Dimensions whose curve is not a Line are returned unchanged, since the rebuild below
        // needs a straight line.
        if (!(dim.Curve is Line line))
            return dim; 

        var newReferences = new List<Reference>();
        var oldReferences = dim.References;

        // A dimension with no Segments has a single value. It is deleted when that value is
        // exactly 0 and kept otherwise.
        if (dim.Segments.IsEmpty)
        {
            if (dim.Value == 0)
            {
                doc.Delete(dim.Id);
                return null;
            }
            else
            {
                return dim;
            }
        }

        newReferences.Add(oldReferences[0]); // Always keep first reference

        // Segment i lies between references i and i+1. With references A, B, C, D and segment
        // values 5, 0, 3, the kept list is A, B and D, so the zero segment between B and C is
        // removed.
        for (int i = 0; i < dim.Segments.Size; i++)
        {
            var segment = dim.Segments[i];
            // Values at or below 0.0001 internal units, and segments with no value, count as zero.
            if (segment.Value.HasValue && segment.Value.Value > 0.0001)
            {
                newReferences.Add(oldReferences[i + 1]); // Segment i maps to reference i+1
            }
        }

        if (newReferences.Count >= 2)
        {
            // When every segment was non-zero the reference count is unchanged and the original
            // dimension is returned without rebuilding.
            if (newReferences.Count == oldReferences.Size)
                return dim; 

            var newRefArray = new ReferenceArray();
            foreach (var r in newReferences) newRefArray.Append(r);

            try
            {
                // The new dimension uses the original line and the kept references. The old one is
                // deleted only after creation succeeds.
                var newDim = doc.Create.NewDimension(view, line, newRefArray);
                doc.Delete(dim.Id);
                return newDim;
            }
            catch (Exception)
            {
                // If the rebuilt dimension cannot be created, the original dimension is kept.
                return dim; 
            }
        }
        else
        {
            // Fewer than two kept references cannot form a dimension, so the original is deleted.
            doc.Delete(dim.Id);
            return null; // Dimension was removed due to insufficient references
        }
    }

    /// <summary>
    /// Combine strategy: builds refineries for every category in the group, merges them into
    /// GroupDimensionRefinery objects that can share one line across categories, and creates one
    /// dimension per merged refinery. In plan views, arc walls are dimensioned separately. One
    /// summary line is logged when anything was created.
    /// </summary>
    private List<Autodesk.Revit.DB.Dimension> ProcessCombinedGroupDimensions(Document doc, View view, List<DimensionElementData> groupedDimensionData, SelectionModeEnum selectionMode, AnnotationCollision annotationCollision, ref int progress, int stepCount, Action<int> updateProgressBar)
    {
        var createdDimensions = new List<Autodesk.Revit.DB.Dimension>();

        if (!groupedDimensionData.Any())
            return createdDimensions;

        // The whole combined group counts as one progress step, however many categories it holds.
        progress += stepCount;
        updateProgressBar?.Invoke(progress);

        var groupName = groupedDimensionData.First().GroupName;

        var updatedDimensionRefineries = new List<DimensionRefinery>();
        // Remembers which category settings produced each refinery, so the grouping step can
        // attach per-element settings to the merged refineries.
        var refinerySettingsToApply = new Dictionary<DimensionRefinery, ElementRefinerySettings>();
        var categoryNames = new List<string>();

        foreach (var individualCategoryDimensionData in groupedDimensionData)
        {
            var category = doc.Settings.Categories.OfType<Category>()
                .FirstOrDefault(c => c.Id.GetElementIdInteger().Equals(individualCategoryDimensionData.Settings.CategoryId));

            if (category != null)
            {
                categoryNames.Add(category.Name);
            }

            // The same builder as for individual categories, so ByLine selection prompts for picks
            // once per supported category in the group.
            foreach (DimensionRefinery dimensionRefinery in CreateDimensionRefineriesForCategory(view, individualCategoryDimensionData.Elements, individualCategoryDimensionData.Settings, selectionMode, annotationCollision))
            {
                var refinerySettings = ElementRefinerySettings.CreateFromCategorySettings(individualCategoryDimensionData.Settings.CategoryId, individualCategoryDimensionData.Settings, dimensionRefinery);
                refinerySettingsToApply[dimensionRefinery] = refinerySettings;

                updatedDimensionRefineries.Add(dimensionRefinery);
            }
        }

        // When no category produced a refinery, a warning naming the group and its distinct
        // category names is logged and nothing is created.
        if (!updatedDimensionRefineries.Any())
        {
            var categoryList = string.Join(", ", categoryNames.Distinct());
            TaskLog log = new()
            {
                ElementId = $"{view.Id} - {groupName}",
                ElementName = $"{view.Title}" + " - " + groupName,
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Warning,
                Notes = $"No dimension refineries could be created for combined group '{groupName}' with categories ({categoryList})."
            };

            CYROREXLogger.Log(log);
            return createdDimensions;
        }

        // Merges the per-category refineries into group refineries using the settings map built
        // above.
        var combinedRefineries = DimensionRefineryGrouping.GroupDimensionRefineriesWithGroupDimensionRefinery(
            updatedDimensionRefineries,
            refinerySettingsToApply);

        int modifiedCount = 0;
        int createdCount = 0;
        int skippedCount = 0;

        // Each merged refinery is processed on its own, and its counts are summed for the
        // breakdown below.
        foreach (var combinedRefinery in combinedRefineries)
        {
            (List<Autodesk.Revit.DB.Dimension> refineryCreated, int newDimensions, int modified, int skippedDimensions) = ProcessGroupDimensionRefinery(doc, view, combinedRefinery, groupedDimensionData, annotationCollision);
            
            createdCount += newDimensions;
            modifiedCount += modified;
            skippedCount += skippedDimensions;
            createdDimensions.AddRange(refineryCreated);
        }

        // Arc walls of the listed wall category are dimensioned per entry, in plan views only,
        // exactly as for individual categories.
        if (view is ViewPlan)
        {
            foreach (var individualCategoryDimensionData in groupedDimensionData)
            {
                if (individualCategoryDimensionData.Settings.CategoryId == -2000011)
                {
                    var arcWalls = individualCategoryDimensionData.Elements.Where(me =>
                        me.Element is Wall wall &&
                        wall.Location is LocationCurve locationCurve &&
                         locationCurve.Curve is Arc).ToList();

                    if (arcWalls.Any())
                    {
                        var firstRefIndex = individualCategoryDimensionData.Settings.ReferencesSelectedIndexes?.FirstOrDefault() ?? 0;
                        var arcRefineries = ArcWallDimensionProcessor.CreateArcWallDimensionRefineries(
                            view,
                            arcWalls,
                            (int)firstRefIndex);
                        var arcDimensions = ArcWallDimensionProcessor.ProcessArcDimensionRefineries(
                            doc,
                            view,
                            arcRefineries,
                            individualCategoryDimensionData.Settings);
                        createdDimensions.AddRange(arcDimensions);
                    }
                }
            }
        }

        var categories = string.Join(", ", categoryNames.Distinct());
        if (createdDimensions.Any())
        {
            // Only non-zero counters appear. created 2, modified 0, skipped 1 gives " (New: 2,
            // Skipped: 1)"; all zero gives no breakdown.
            var breakdown = (createdCount > 0 || modifiedCount > 0 || skippedCount > 0)
                ? $" ({string.Join(", ", new[] { (createdCount > 0 ? $"New: {createdCount}" : null), (modifiedCount > 0 ? $"Modified: {modifiedCount}" : null), (skippedCount > 0 ? $"Skipped: {skippedCount}" : null) }.Where(x => x != null))})"
                : "";

            TaskLog log = new()
            {
                ElementId = $"{view.Id} - {groupName}",
                ElementName = $"{view.Title}" + " - " + groupName,
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Success,
                Notes = $"Combined group '{groupName}' with categories ({categories}): {createdDimensions.Count} dimensions created{breakdown}"
            };

            CYROREXLogger.Log(log);
        }

        return createdDimensions;
    }

    /// <summary>
    /// Builds one dimension from a merged refinery. For each category present in it, references are
    /// collected with that category's own settings on the shared line, all are appended into one
    /// ReferenceArray, and that array is passed to ProcessDimensionRefineries. Any exception is
    /// logged as a failure for mixed categories and yields empty results.
    /// </summary>
    private (List<Autodesk.Revit.DB.Dimension> refineryCreated, int created, int modified, int skippedDimensions) ProcessGroupDimensionRefinery(Document doc, View view, GroupDimensionRefinery groupDimensionRefinery, List<DimensionElementData> originalDimensionData, AnnotationCollision annotationCollision)
    {
        var refineryCreated = new List<Autodesk.Revit.DB.Dimension>();
        int groupModified = 0;
        int groupCreated = 0;
        int groupSkipped = 0;
        try
        {
            var allCombinedReferences = new ReferenceArray();

            // Elements without attached settings are dropped, and the rest are grouped by the
            // category id in their settings.
            var validElementGroups = groupDimensionRefinery.ElementsBeingDimensioned
                  .Where(element => groupDimensionRefinery.GetElementSettings(element) != null)
                  .GroupBy(element => groupDimensionRefinery.GetElementSettings(element).CategoryId)
                  .ToList();

            foreach (var categoryGroup in validElementGroups)
            {
                var categoryId = categoryGroup.Key;
                var elementsForCurrentCategory = categoryGroup.ToList();

                // Reference settings come from the first original entry with the same category id.
                // Categories without such an entry add no references.
                var correspondingOriginalDataForCategory = originalDimensionData.FirstOrDefault(d => d.Settings.CategoryId == categoryId);
                var dimensionSettingsForCategory = correspondingOriginalDataForCategory?.Settings;

                if (dimensionSettingsForCategory != null)
                {
                    // A temporary refinery on the shared line carries only this category's
                    // elements, so the orchestrator resolves references for one category at a
                    // time.
                    var tempDimensionRefinery = new DimensionRefinery(groupDimensionRefinery.Line, elementsForCurrentCategory);

                    var groupElementSetting = groupDimensionRefinery.GetElementSettings(elementsForCurrentCategory.First());
                    if (groupElementSetting != null)
                    {
                        // Copies the per-element settings of the category's first element into the
                        // temporary refinery, turning the lists into new lists and null lists into
                        // empty ones.
                        tempDimensionRefinery.Settings = new ElementRefinerySettings()
                        {
                            CategoryId = groupElementSetting.CategoryId,
                            UseStoredFamilyReferences = groupElementSetting.UseStoredFamilyReferences,
                            AddGridLevelReference = groupElementSetting.AddGridLevelReference,
                            PointsToReviseWallReferences = groupElementSetting.PointsToReviseWallReferences?.ToList() ?? [],
                            ReferencesSelectedIndexes = groupElementSetting.ReferencesSelectedIndexes?.ToList() ?? [],
                            DimensionReferenceType = groupElementSetting.DimensionReferenceType
                        };
                    }

                    // Collected references are appended in category order, so the combined
                    // dimension's reference order follows the category grouping.
                    ReferenceArray? references = DimReferencesOrchestrator.GetDimElementReferences(
                        view,
                        tempDimensionRefinery,
                        dimensionSettingsForCategory.ReferencesSelectedIndexes,
                        dimensionSettingsForCategory.CustomReferencePlaneNames,
                        dimensionSettingsForCategory.DimStringTieConditionSelected,
                        dimensionSettingsForCategory.WallLocationReferenceSelected,
                        categoryId,
                        annotationCollision,
                        dimensionSettingsForCategory.DimensionReferenceTypeSelected);

                    if (references != null)
                    {
                        foreach (Reference reference in references)
                        {
                            allCombinedReferences.Append(reference);
                        }
                    }
                }
            }

            // The merged array replaces the refinery's references. ProcessDimensionRefineries will
            // still recompute references from the first category's settings before creating.
            groupDimensionRefinery.References = allCombinedReferences;

            // At least two references are needed for one dimension; with fewer, nothing is created
            // and zero counts are returned.
            if (groupDimensionRefinery.References != null && groupDimensionRefinery.References.Size > 1)
            {
                // The style, offset, reuse and zero-removal options for the combined dimension
                // come from the group's first entry only.
                var firstDimensionData = originalDimensionData.First();
                var firstCategorySettings = firstDimensionData.Settings;

                (List<Autodesk.Revit.DB.Dimension> created, int newCount, int modified, int skipped) = ProcessDimensionRefineries(
                    doc,
                    view,
                    [groupDimensionRefinery],
                    firstCategorySettings,
                    annotationCollision,
                    false);
                groupModified += modified;
                groupCreated += newCount;
                groupSkipped += skipped;
                refineryCreated.AddRange(created);
            }
        }
        catch (Exception ex)
        {
            // The exception is caught here, so one failing merged refinery does not stop the other
            // merged refineries in the group.
            TaskLog log = new()
            {
                ElementId = $"{view.Id.GetElementIdInteger()}",
                ElementName = $"{view.Title}" + " - Mixed Categories",
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Failed,
                Notes = $"Failed to process GroupDimensionRefinery: " + ex.Message
            };

            CYROREXLogger.Log(log);
        }
        return (refineryCreated, groupCreated, groupModified, groupSkipped);
    }

    /// <summary>
    /// Composer strategy: uses the group's ordered dimension options to build refineries, groups
    /// them by direction and proximity, and lets DimensionComposerManager lay the dimensions out in
    /// layers spaced by the group's layer offset. Arc walls in plan views are added as in the other
    /// paths. One success or warning line is logged for the group.
    /// </summary>
    private List<Autodesk.Revit.DB.Dimension> ProcessComposerGroupDimensions(
    Document doc,
    View view,
    List<DimensionElementData> groupedDimensionData,
    SelectionModeEnum selectionMode,
    AnnotationCollision annotationCollision,
    ref int progress,
    int stepCount,
    Action<int> updateProgressBar)
    {
        var createdDimensions = new List<Autodesk.Revit.DB.Dimension>();

        if (!groupedDimensionData.Any())
            return createdDimensions;

        var firstGroup = groupedDimensionData.First();
        var groupSettings = firstGroup.GroupSettings;
        var groupName = firstGroup.GroupName;
        // A null option list is treated as empty, which leads to the warning below and no
        // dimensions.
        var composerDimensionOptions = groupSettings.OrderOfDimensionOptions ?? [];

        // The composer group advances progress once, before the empty-options check, so an empty
        // group still moves the bar.
        progress += stepCount;
        updateProgressBar?.Invoke(progress);

        if (!composerDimensionOptions.Any())
        {
            TaskLog log = new()
            {
                ElementId = $"{view.Id} - {groupName}",
                ElementName = $"{view.Title}" + " - " + groupName,
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Warning,
                Notes = $"No dimension options selected for composer group '{groupName}'. " +
                       "Please select at least one dimension option to create dimensions."
            };

            CYROREXLogger.Log(log);
            return createdDimensions;
        }

        // The manager instance holds the layer spacing and is passed to the composing step;
        // preprocessing and grouping use static members.
        var dimensionComposer = new DimensionComposerManager(
            view,
            baseOffset: groupSettings.OffsetBetweenLayers);

        // Produces refineries tagged with their dimension option for every category in the group,
        // following the configured option order.
        var allDimensionRefineriesWithOptions = DimensionComposerManager.PreprocessDimensionOptions(
            view,
            groupedDimensionData,
            composerDimensionOptions,
            selectionMode,
            annotationCollision);

        // Refineries that share a direction and lie near each other are grouped, so each group can
        // be stacked as layers.
        var groupedRefineries = DimensionRefineryGrouping.GroupRefineriesByDirectionAndProximity(
            allDimensionRefineriesWithOptions,
            groupedDimensionData);

        // The composer creates the dimensions itself; this method only collects the results.
        var composedDimensions = DimensionComposerManager.ProcessDirectionAndProximityGroups(
        doc,
        view,
        groupedRefineries,
        composerDimensionOptions,
        groupedDimensionData,
        dimensionComposer,
        annotationCollision);

        createdDimensions.AddRange(composedDimensions);

        // Arc walls are added after composing, so they are not part of the layered stacks.
        if (view is ViewPlan)
        {
            foreach (var individualCategoryDimensionData in groupedDimensionData)
            {
                if (individualCategoryDimensionData.Settings.CategoryId == -2000011)
                {
                    var arcWalls = individualCategoryDimensionData.Elements.Where(me =>
                        me.Element is Wall wall &&
                        wall.Location is LocationCurve locationCurve &&
                         locationCurve.Curve is Arc).ToList();

                    if (arcWalls.Any())
                    {
                        var firstRefIndex = individualCategoryDimensionData.Settings.ReferencesSelectedIndexes?.FirstOrDefault() ?? 0;
                        var arcRefineries = ArcWallDimensionProcessor.CreateArcWallDimensionRefineries(
                            view,
                            arcWalls,
                            (int)firstRefIndex);
                        var arcDimensions = ArcWallDimensionProcessor.ProcessArcDimensionRefineries(
                            doc,
                            view,
                            arcRefineries,
                            individualCategoryDimensionData.Settings);
                        createdDimensions.AddRange(arcDimensions);
                    }
                }
            }
        }

        // Category names are looked up only for the log text; ids with no category are left out.
        var categoryNames = new List<string>();
        foreach (var individualCategoryDimensionData in groupedDimensionData)
        {
            var category = doc.Settings.Categories.OfType<Category>()
                .FirstOrDefault(c => c.Id.GetElementIdInteger().Equals(individualCategoryDimensionData.Settings.CategoryId));

            if (category != null)
            {
                categoryNames.Add(category.Name);
            }
        }

        var categories = string.Join(", ", categoryNames.Distinct());

        // Unlike the combined path, a warning is logged here when the group produced no
        // dimensions.
        if (createdDimensions.Any())
        {
            TaskLog log = new()
            {
                ElementId = $"{view.Id} - {groupName}",
                ElementName = $"{view.Title}" + " - " + groupName,
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Success,
                Notes = $"Composer group '{groupName}' with categories ({categories}): {createdDimensions.Count} dimensions created"
            };

            CYROREXLogger.Log(log);
        }
        else
        {
            TaskLog log = new()
            {
                ElementId = $"{view.Id} - {groupName}",
                ElementName = $"{view.Title}" + " - " + groupName,
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Warning,
                Notes = $"No dimensions were created for composer group '{groupName}' with categories ({categories})."
            };

            CYROREXLogger.Log(log);
        }

        return createdDimensions;
    }

    /// <summary>
    /// Builds refineries for one category limited to a single dimension option. The setting is
    /// copied with its option list replaced by just that option and then sent through the usual
    /// category routing. Category ids that do not resolve give an empty list.
    /// </summary>
    public static List<DimensionRefinery> CreateDimensionRefineriesForSpecificOption(
    View view,
    List<ModelElement> elements,
    DimensionCategorySetting dimensionCategorySetting,
    DimensionOption specificOption,
    SelectionModeEnum selectionMode,
    AnnotationCollision? annotationCollision)
    {
        var category = view.Document.Settings.Categories.OfType<Category>()
            .FirstOrDefault(c => c.Id.GetElementIdInteger().Equals(dimensionCategorySetting.CategoryId));

        if (category == null)
        {
            return [];
        }

        // Every other field is copied as is, so only the option list differs from the caller's
        // setting.
        var modifiedDimensionSettings = new DimensionCategorySetting(
            dimensionCategorySetting.CategoryId,
            dimensionCategorySetting.ReferencesSelectedIndexes,
            dimensionCategorySetting.DimStringTieConditionSelected,
            dimensionCategorySetting.WallLocationReferenceSelected,
            dimensionCategorySetting.GroupedDimensionOption,
            [specificOption],
            dimensionCategorySetting.GroupedProximityDistance,
            dimensionCategorySetting.GroupedDirectionToleranceDistance,
            dimensionCategorySetting.DimensionOffset,
            dimensionCategorySetting.DimStyleTypeId,
            dimensionCategorySetting.AutoCollisionSelected,
            dimensionCategorySetting.ReuseExistingDimensions,
            dimensionCategorySetting.AutoRemoveZeroValues,
            dimensionCategorySetting.GroupDimensionsChecked,
            dimensionCategorySetting.DatumGridStringLabelsSelected,
            dimensionCategorySetting.UseCustomDatumGrids != false,
            dimensionCategorySetting.CustomReferencePlaneNames);

        return CreateDimensionRefineriesForCategory(view, elements, modifiedDimensionSettings, selectionMode, annotationCollision);
    }
    /// <summary>
    /// Chooses the plan builder from the first element's Location only, so every element in the
    /// list is treated by that element's location type. An empty element list gives no refineries.
    /// </summary>
    private static IList<DimensionRefinery> DimensionViewPlanByLocationType(View view, Category category, List<ModelElement> categoryElements, DimensionCategorySetting dimensionCategorySetting, AnnotationCollision annotationCollision)
    {
        ModelElement? firstElement = categoryElements.FirstOrDefault();
        if (firstElement == null)
        {
            return [];
        }

        Location theLocation = firstElement.Element.Location;

        switch (theLocation)
        {
            // Line-based elements such as walls, pipes and ducts go to the curve builder.
            case LocationCurve:
                return DimensionLocationCurveByCategory(view, category.Id.GetElementIdInteger(), categoryElements, dimensionCategorySetting, annotationCollision);
            // Point-based elements pass GroupDimensionsChecked; other non-null location types fall
            // to default and call the same builder with grouping off.
            case LocationPoint:
                return DimensionViewPlanByCategory(view, category, categoryElements, dimensionCategorySetting, annotationCollision, dimensionCategorySetting.GroupDimensionsChecked);
            // Elements without any location cannot be placed in a plan, so a warning is logged and
            // no refineries are returned.
            case null:
                TaskLog log = new() { ElementId = category.Id.ToString() };
                log.ElementName = $"{category.Name}" ?? "";
                log.ElementAction = ElementAction.CategorySupported;
                log.Status = Status.Warning;
                log.Notes = "Category is not supported on view plans.";
                CYROREXLogger.Log(log);
                return [];
            default:
                return DimensionViewPlanByCategory(view, category, categoryElements, dimensionCategorySetting, annotationCollision);
        }
    }

    /// <summary>
    /// Plan builder for point-located or otherwise placed elements. It maps the category to its
    /// specific refinery builder and logs a warning for any category not listed. groupChecked is
    /// used only by the door and window branch.
    /// </summary>
    private static IList<DimensionRefinery> DimensionViewPlanByCategory(View view, Category category, IList<ModelElement> elements, DimensionCategorySetting dimensionCategorySetting, AnnotationCollision annotationCollision, bool groupChecked = false)
    {
        // The integer category id is cast straight to BuiltInCategory, so only built-in categories
        // can match a case below.
        BuiltInCategory builtInCategory = (BuiltInCategory)category.Id.GetElementIdInteger();
        List<int> referencesSelectedIndexes = dimensionCategorySetting.ReferencesSelectedIndexes;
        double dimensionOffset = dimensionCategorySetting.DimensionOffset;
        DimensionGroupOption groupedDimensionOption = dimensionCategorySetting.GroupedDimensionOption;
        double groupedProximityDistance = dimensionCategorySetting.GroupedProximityDistance;
        double groupedDirectionToleranceDistance = dimensionCategorySetting.GroupedDirectionToleranceDistance;
        List<DimensionOption> dimensionOptions = dimensionCategorySetting.DimensionOptions;
        List<string> customReferencePlaneNames = dimensionCategorySetting.CustomReferencePlaneNames;

        switch (builtInCategory)
        {
            case BuiltInCategory.OST_Grids:
                return DimensionRefineryPlanArchitectural.CreateGridDimensionRefineries(view, elements, dimensionOptions, dimensionOffset);
            case BuiltInCategory.OST_Rooms:
                return DimensionRefineryPlanArchitectural.CreateRoomDimensionRefineriesInPlan(view, elements, dimensionOffset);
            case BuiltInCategory.OST_Doors:
            case BuiltInCategory.OST_Windows:
                // Doors and windows use the plain family-instance builder with the grouping flag
                // instead of proximity grouping.
                return DimensionRefineryPlanUtilities.CreateFamilyInstanceDimensionRefineries(view, elements, referencesSelectedIndexes, dimensionOffset, groupChecked, customReferencePlaneNames);
            case BuiltInCategory.OST_Floors:
            case BuiltInCategory.OST_Ceilings:
                return DimensionRefineryPlanStructural.CreateFloorOrCeilingsDimensionRefineries(view, elements, dimensionOffset, builtInCategory);
            case BuiltInCategory.OST_GenericModel:
            case BuiltInCategory.OST_Columns:
            case BuiltInCategory.OST_StructuralColumns:
            case BuiltInCategory.OST_Furniture:
            case BuiltInCategory.OST_Casework:
            case BuiltInCategory.OST_SpecialityEquipment:
            case BuiltInCategory.OST_MechanicalEquipment:
            case BuiltInCategory.OST_ElectricalEquipment:
            case BuiltInCategory.OST_ElectricalFixtures:
            case BuiltInCategory.OST_LightingFixtures:
            case BuiltInCategory.OST_PlumbingFixtures:
            case BuiltInCategory.OST_DuctTerminal:
            case (BuiltInCategory)(-2008234):
                return DimensionRefineryPlanUtilities.CreateFamilyInstanceWithGroupingDimensionRefineries(view, elements, referencesSelectedIndexes, dimensionOffset, groupedDimensionOption, groupedProximityDistance, groupedDirectionToleranceDistance, customReferencePlaneNames, dimensionCategorySetting.DimensionReferenceTypeSelected);
            case BuiltInCategory.OST_StructuralFoundation:
                return DimensionRefineryPlanStructural.CreateStructuralFoundationDimensionRefineries(view, elements, referencesSelectedIndexes, dimensionOffset, groupedDimensionOption, groupedProximityDistance, groupedDirectionToleranceDistance, customReferencePlaneNames, dimensionCategorySetting.DimensionReferenceTypeSelected);
            case BuiltInCategory.OST_FabricationHangers:
                return DimensionRefineryPlanMEP.CreateFabricationHangerDimensionRefineriesCenterToDatumGrid(view, elements, groupedDimensionOption, groupedProximityDistance, groupedDirectionToleranceDistance, dimensionCategorySetting.DatumGridStringLabelsSelected, dimensionCategorySetting.UseCustomDatumGrids, dimensionOffset, annotationCollision);
            case BuiltInCategory.OST_StairsRailing:
                return DimensionRefineryPlanArchitectural.CreateRailingsDimensionRefineries(view, elements, dimensionOffset);
            case BuiltInCategory.OST_FabricationPipework:
                return DimensionRefineryPlanMEP.CreateFabricationPipeworkDimensionRefineries(view, elements, dimensionOptions, dimensionCategorySetting.GroupedDimensionOption, groupedProximityDistance, groupedDirectionToleranceDistance, dimensionCategorySetting.DatumGridStringLabelsSelected, dimensionCategorySetting.UseCustomDatumGrids, dimensionOffset, annotationCollision);
            // Categories not listed above are reported as unsupported in plans and produce no
            // refineries.
            default:
                TaskLog log = new() { ElementId = category.Id.ToString() };
                log.ElementName = $"{category.Name}" ?? "";
                log.ElementAction = ElementAction.CategorySupported;
                log.Status = Status.Warning;
                log.Notes = "Category is not supported on view plans";
                CYROREXLogger.Log(log);
                return [];
        }
    }

    /// <summary>
    /// Plan builder for curve-located elements. Listed MEP categories and walls have their own
    /// builders. Any other category tries the general location-curve builder and, for structural
    /// framing in face mode, also adds length refineries.
    /// </summary>
    private static IList<DimensionRefinery> DimensionLocationCurveByCategory(View view, int categoryId, IList<ModelElement> elements, DimensionCategorySetting dimensionCategorySetting, AnnotationCollision annotationCollision)
    {
        BuiltInCategory builtInCategory = (BuiltInCategory)categoryId;
        List<DimensionOption> dimensionOptions = dimensionCategorySetting.DimensionOptions;
        bool groupChecked = dimensionCategorySetting.GroupDimensionsChecked;
        double dimensionOffset = dimensionCategorySetting.DimensionOffset;
        List<string> datumGridStringLabels = dimensionCategorySetting.DatumGridStringLabelsSelected;
        bool validateDatumGrids = dimensionCategorySetting.UseCustomDatumGrids;

        switch (builtInCategory)
        {
            case BuiltInCategory.OST_FabricationPipework:
                return DimensionRefineryPlanMEP.CreateFabricationPipeworkDimensionRefineries(view, elements, dimensionOptions, dimensionCategorySetting.GroupedDimensionOption, dimensionCategorySetting.GroupedProximityDistance, dimensionCategorySetting.GroupedDirectionToleranceDistance, datumGridStringLabels, validateDatumGrids, dimensionOffset, annotationCollision);
            case BuiltInCategory.OST_CableTray:
                return DimensionRefineryPlanMEP.CreateCableTrayDimensionRefineries(view, elements, dimensionOptions, datumGridStringLabels, validateDatumGrids, dimensionOffset, annotationCollision);
            case BuiltInCategory.OST_PipeCurves:
                return DimensionRefineryPlanMEP.CreatePipeDimensionRefineries(view, elements, dimensionOptions, datumGridStringLabels, validateDatumGrids, dimensionOffset, annotationCollision);
            case BuiltInCategory.OST_DuctCurves:
                return DimensionRefineryPlanMEP.CreateDuctDimensionRefineries(view, elements, dimensionOptions, datumGridStringLabels, validateDatumGrids, dimensionOffset, annotationCollision);
            case BuiltInCategory.OST_Walls:
                return DimensionRefineryPlanArchitectural.CreateWallDimensionRefineries(view, builtInCategory, elements, dimensionOptions, groupChecked, dimensionOffset, annotationCollision, dimensionCategorySetting.UseCustomDatumGrids, dimensionCategorySetting.DatumGridStringLabelsSelected);
            default:
                var createdDimensions = new List<DimensionRefinery>();
                // Holds a CYROREXException from the general builder so the framing length
                // refineries can still be tried before deciding whether to fail.
                CYROREXException theException = null;

                try
                {
                    createdDimensions.AddRange(DimensionRefineryPlanArchitectural.CreateLocationCurveDimensionRefineries(view, builtInCategory, elements, dimensionOffset, dimensionOptions));
                }
                catch (CYROREXException exception)
                {
                    theException = exception;
                }

                // Structural framing in ByFaces mode also gets length refineries, whether or not
                // the general builder succeeded.
                if (builtInCategory == BuiltInCategory.OST_StructuralFraming && dimensionCategorySetting.DimensionReferenceTypeSelected == DimensionReferenceType.ByFaces)
                {
                    createdDimensions.AddRange(DimensionRefineryPlanArchitectural.CreateLocationCurveLengthDimensionRefineries(view, elements, dimensionOffset));
                }

                // Handle exception if no refinery is created because of error in CreateLocationCurveDimensionRefineries
                if (!createdDimensions.Any() && theException != null)
                {
                    throw theException;
                }


                return createdDimensions;
        }
    }

    /// <summary>
    /// Interactive By Line path. The user picks a start point, a live preview jig follows the
    /// cursor, and a second pick sets the end. The elements crossed by the jig line, grouped by
    /// direction, become one refinery. Its dimension line starts at the first end of the crossing
    /// line and extends perpendicular to the elements by the distance between the two picks.
    /// </summary>
    private static List<DimensionRefinery> CreateDimensionRefineriesByLineDirectContext3D(View view, Category category, List<ModelElement> elements,
        Element elementType, List<int> references, List<string> customReferences, int categoryId, DimStringTieCondition dimStringTieCondition, WallLocationReference wallLocationReference, double offset)
    {
        XYZ? startPoint = null;
        try
        {
            // PickPoint throws when the user presses ESC. That exception is wrapped below in a
            // plain Exception with the same message.
            startPoint = RevitState.UiApplication.ActiveUIDocument.Selection.PickPoint("Pick point(s) to draw a line on the view. Press ESC to exit command.");
        }
        catch (Exception e)
        {
            // The rethrow keeps only the message; the original exception type and stack trace are
            // not carried over.
            throw new Exception(e.Message);
        }

        if (startPoint is null)
        {
            throw new CYROREXException(Status.Failed, "Failed creating starting point");
        }

        XYZ? endPoint = null;
        LineJig? lineJig = null;
        try
        {
            // The container draws the category's element curves for the preview and records which
            // elements the jig line crosses.
            var container = new ElementCurvesDC3DContainer(view, category, elements.Select(x => x.Element).ToList());

            // DimensionSettings gives the jig everything it needs to draw a live dimension with
            // the chosen style and references while the cursor moves.
            lineJig = new(RevitState.UiApplication)
            {
                ElementCurvesContainer = container,
                DrawingServer =
                {
                    BasePoint = startPoint
                },
                DimensionSettings = (view.Document, view, elementType, references, customReferences, categoryId, dimStringTieCondition, wallLocationReference)
            };

            // The jig is drawn before the second pick, so the preview is visible while the user
            // chooses the end point.
            lineJig.DrawJig();
            // The finally block disposes the jig whether this pick succeeds or throws.
            endPoint = RevitState.UiApplication.ActiveUIDocument.Selection.PickPoint("Pick Next Point:");
        }
        catch (Exception e)
        {
            throw new Exception(e.Message);
        }
        finally
        {
            // Dispose of LineJig
            lineJig?.Dispose();
        }

        (Line? lineFromCurvesCrossing, List<Element>? crossingElements) = ElementCurvesDC3DContainer.LineAndElementsCrossingLine;

        // Fails only when both the line and the crossed element list are null. A line with no
        // crossed elements continues to GroupAndGetDimElements, which returns an empty list and
        // causes the exception below.
        if (lineFromCurvesCrossing is null && crossingElements is null)
        {
            TaskLog log = new() { ElementId = category.Id.ToString() };
            log.ElementName = $"{category.Name}" ?? "";
            log.ElementAction = ElementAction.ByLineDimensions;
            log.Status = Status.Failed;
            log.Notes = "Could not make dimensions since Line did not crossed any elements";
            CYROREXLogger.Log(log);

            throw new CYROREXException(Status.Failed, "Failed creating dimensions");
        }

        // Reads the same static crossing result to pick the largest group of parallel elements.
        var dimElements = GroupAndGetDimElements(view, category.Id.GetElementIdInteger());

        if (dimElements is null || !dimElements.Any())
        {
            throw new CYROREXException(Status.Failed, "Please, select at least 2 elements with the same direction.");
        }

        // Delete jig direct context 3d dimension
        LineJig.DeleteLiveDimension(view.Document, LineJig.LiveDimension.Item1);
        // The preview dimension is deleted and the static slot is reset, so a later run starts
        // without a stale live dimension.
        LineJig.LiveDimension = default;

        XYZ? lineJigPoint = ElementCurvesDC3DContainer.LineAndElementsCrossingLine.Item1.GetEndPoint(0);
        // The distance between the two picks sets how far the dimension line extends: picks at
        // (0,0,0) and (3,4,0) give 5.
        double dimensionOffset = startPoint.DistanceTo(endPoint);

        // Moves the crossing line's first end point perpendicular to the first selected element's
        // curve direction.
        var newPoint = lineJigPoint.MovePointByVectorAndDistance(
             DimensionRefineryUtilities.GetPerpendicularDirection(dimElements.First().ElementCurve.Direction()),
             dimensionOffset);
        Line? theLine = null;

        // Lines at or under the application's short curve tolerance are not created, and the
        // method returns no refineries.
        if (lineJigPoint.DistanceTo(newPoint) > RevitState.Document.Application.ShortCurveTolerance)
        {
            // Both end points are rounded to two decimals in internal units (feet) before the line
            // is built.
            theLine = Line.CreateBound(
                new XYZ(Math.Round(lineJigPoint.X, 2), Math.Round(lineJigPoint.Y, 2), Math.Round(lineJigPoint.Z, 2)),
                new XYZ(Math.Round(newPoint.X, 2), Math.Round(newPoint.Y, 2), Math.Round(newPoint.Z, 2)));
        }

        if (theLine is null)
        {
            return [];
        }

        // A non-zero configured offset shifts the line in 2D on top of the picked distance.
        if (offset != 0)
        {
            theLine = DimensionRefineryHelper.OffsetLineIn2D(theLine, offset, false);
        }

        // An element crossed more than once appears once, keeping its first curve.
        var modelElements = dimElements.GroupBy(e => e.ModelElement.Element.Id).Select(g => g.First()).ToList();
        return
            [
                    new DimensionRefinery(theLine, modelElements)
            ];
    }

    /// <summary>
    /// Selects the elements to dimension from the static crossing list. It groups them by
    /// direction, keeps groups with at least two members, and takes the first group with the
    /// largest count. It then returns a DimElement for each straight-located wall or grid in that
    /// group, and an empty list when no group qualifies.
    /// </summary>
    public static List<DimElement>? GroupAndGetDimElements(View view, int categoryId)
    {
        List<ModelElement> theElements = new();
        if (categoryId == -2000220)
        {
            // For the grid id, grids are grouped with the grid-specific grouping; a group must
            // hold at least two grids to be considered.
            var groupedElementsByDirection = DimensionRefineryGrouping.GroupGridsByDirection(view, ElementCurvesDC3DContainer.LineAndElementsCrossingLine.Item2.Select(x => new ModelElement(x)).ToList(), false).Where(x => x.Count >= 2).ToList();
            // With groups of sizes 3, 2 and 3, the first group of size 3 is chosen.
            var biggestList = groupedElementsByDirection.FirstOrDefault(x => x.Count == groupedElementsByDirection.Select(l => l.Count).Max())!;

            if (biggestList != null)
            {
                theElements = biggestList.Select(x => x.Item1).ToList();
            }
        }
        else
        {
            // Every other category is grouped by location-curve direction, again keeping only
            // groups of two or more.
            var groupedElementsByDirection = DimensionRefineryGrouping.GroupLocationCurveElementsByDirection(view, ElementCurvesDC3DContainer.LineAndElementsCrossingLine.Item2.Select(x => new ModelElement(x)).ToList()).Where(x => x.Count >= 2).ToList();
            theElements = groupedElementsByDirection.FirstOrDefault(x => x.Count == groupedElementsByDirection.Select(l => l.Count).Max())!;
        }


        // Returns an empty list rather than null when nothing groups, so callers see the same
        // empty case either way.
        if (theElements is null || !theElements.Any())
        {
            return new();
        }
        List<DimElement> returnedElements = new();

        foreach (ModelElement element in theElements)
        {
            // Walls are kept only when their location curve exists and is not an arc, which keeps
            // every returned curve straight for the perpendicular direction used by the caller.
            if (element.Element is Wall wall)
            {
                if (wall.CrossSection == (WallCrossSection)0) continue;

                LocationCurve location = wall.Location as LocationCurve;

                if (location?.Curve is null || location.Curve is Arc) continue;

                returnedElements.Add(new DimElement(element, location.Curve));
            }
            else if (element.Element is Grid grid)
            {
                // Grids use their own Curve. Elements that are neither walls nor grids are
                // dropped.
                returnedElements.Add(new DimElement(element, grid.Curve));
            }
        }

        return returnedElements;
    }
    /// <summary>
    /// Builder for all non-plan views. It maps each category to its elevation or section refinery
    /// builder, and for walls chooses by the first selected reference index. Categories not listed
    /// log a warning and produce no refineries.
    /// </summary>
    private static IList<DimensionRefinery> DimensionViewSectionByCategory(View view, Category category, List<ModelElement> elements, DimensionCategorySetting dimensionCategorySetting)
    {
        BuiltInCategory builtInCategory = (BuiltInCategory)category.Id.GetElementIdInteger();
        List<DimensionOption> dimensionOptions = dimensionCategorySetting.DimensionOptions;
        List<int> referencesSelectedIndexes = dimensionCategorySetting.ReferencesSelectedIndexes;
        double dimensionOffset = dimensionCategorySetting.DimensionOffset;
        DimensionGroupOption groupedDimensionOption = dimensionCategorySetting.GroupedDimensionOption;
        double groupedProximityDistance = dimensionCategorySetting.GroupedProximityDistance;
        double groupedDirectionToleranceDistance = dimensionCategorySetting.GroupedDirectionToleranceDistance;
        List<string> customReferencePlaneNames = dimensionCategorySetting.CustomReferencePlaneNames;

        switch (builtInCategory)
        {
            case BuiltInCategory.OST_Levels:
                return DimensionRefineryElevationArchitectural.CreateLevelDimensionRefineries(view, elements, dimensionOptions, dimensionOffset);
            case BuiltInCategory.OST_Grids:
                return DimensionRefineryPlanArchitectural.CreateGridDimensionRefineries(view, elements, dimensionOptions, dimensionOffset);
            case BuiltInCategory.OST_Walls:
                // The first selected index is read as a WallLocationReference value; an empty list
                // gives the enum's value 0.
                int firstReference = (int)referencesSelectedIndexes.FirstOrDefault();
                switch ((WallLocationReference)firstReference)
                {
                    case WallLocationReference.SectionHeightAndOpenings:
                        return DimensionRefineryElevationArchitectural.CreateWallSectionDimensionRefineries(view, elements, dimensionOffset);
                    case WallLocationReference.ElevationCenterMullion:
                    case WallLocationReference.ElevationMullionWidths:
                        return DimensionRefineryElevationArchitectural.CreateWallElevationDimensionRefineries(view, elements, (WallLocationReference)firstReference, dimensionOffset);
                    // Any other wall reference choice is reported as unsupported for elevation
                    // wall dimensioning and produces no refineries.
                    default:
                        TaskLog log = new() { ElementId = category.Id.ToString() };
                        log.ElementName = $"{category.Name}" ?? "";
                        log.ElementAction = ElementAction.CategorySupported;
                        log.Status = Status.Warning;
                        log.Notes = "CYROREX does not support dimensioning regular walls in an elevation—only curtain walls.";
                        CYROREXLogger.Log(log);
                        return [];
                }
            case BuiltInCategory.OST_Doors:
            case BuiltInCategory.OST_Windows:
                return DimensionRefineryElevationArchitectural.CreateDoorAndWindowsDimensionRefineriesInElevation(view, elements, dimensionOffset);
            case BuiltInCategory.OST_Furniture:
            case BuiltInCategory.OST_GenericModel:
            case BuiltInCategory.OST_SpecialityEquipment:
            case BuiltInCategory.OST_PlumbingFixtures:
            case BuiltInCategory.OST_MechanicalEquipment:
            case BuiltInCategory.OST_LightingFixtures:
            case BuiltInCategory.OST_ElectricalFixtures:
            case BuiltInCategory.OST_ElectricalEquipment:
                return DimensionRefineryElevationUtilities.CreateFamilyInstanceWithGroupingDimensionRefineries(view, elements, referencesSelectedIndexes, dimensionOffset, groupedDimensionOption, groupedProximityDistance, groupedDirectionToleranceDistance, customReferencePlaneNames);
            case BuiltInCategory.OST_Casework:
                return DimensionRefineryElevationArchitectural.CreateCaseworkDimensionRefineries(view, elements);
            case BuiltInCategory.OST_StructuralColumns:
            case BuiltInCategory.OST_Columns:
                // Columns get both the vertical elevation refineries and the horizontal section
                // refineries in one list.
                List<DimensionRefinery> dimensionRefineries = DimensionRefineryElevationStructural.CreateColumnElevationDimensionRefineries(view, elements, referencesSelectedIndexes, dimensionOffset);
                dimensionRefineries.AddRange(DimensionRefineryElevationStructural.CreateColumnSectionHorizontalDimensionRefineries(view, elements, dimensionOffset));
                return dimensionRefineries;
            case BuiltInCategory.OST_StructuralFraming:
                return DimensionRefineryElevationStructural.CreateFramingSectionDimensionRefineries(view, elements, dimensionOffset);
            case BuiltInCategory.OST_PipeCurves:
                return DimensionRefineryElevationMEP.CreatePipeDimensionRefineriesLengthInElevation(view, elements, dimensionOptions, dimensionOffset);
            case BuiltInCategory.OST_DuctCurves:
                return DimensionRefineryElevationMEP.CreateDuctDimensionRefineriesLengthInElevation(view, elements, dimensionOptions, dimensionOffset);
            case BuiltInCategory.OST_CableTray:
                return DimensionRefineryElevationMEP.CreateCableTrayDimensionRefineriesLengthInElevation(view, elements, dimensionOptions, dimensionOffset);
            // Categories not listed above produce no refineries in elevations and sections, with a
            // warning logged.
            default:
                TaskLog log1 = new() { ElementId = category.Id.ToString() };
                log1.ElementName = $"{category.Name}" ?? "";
                log1.ElementAction = ElementAction.CategorySupported;
                log1.Status = Status.Warning;
                log1.Notes = "Category is not supported on Elevations/Sections views.";
                CYROREXLogger.Log(log1);
                return [];
        }
    }
}
