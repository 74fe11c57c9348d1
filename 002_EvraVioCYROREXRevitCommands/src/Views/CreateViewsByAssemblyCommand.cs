/*
 * Creates Revit assembly views and schedules for a batch of selected assemblies and reports which
 * views belong to which assembly. Execute validates the input through SettingsPreprocessor, which
 * resolves the selected unique ids to AssemblyInstance elements and picks one enabled
 * ViewCreationSetting per view type, then passes them to CreateViewsByAssembly. That method runs
 * inside one transaction group. For each assembly it calls CreateAssemblyView per enabled type and
 * MakeAssemblyCategorySchedule for category schedules, and each view is built in its own
 * transaction by MakeAssemblyView, or by the shared elevation helper for plain elevations. The
 * name lists and the per-assembly view list grow as views are made, so later view types see
 * earlier ones when picking unique names and checking for duplicate orientations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Commands.General.ParameterSetter;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.Revit.Commands.Views.Helpers;
using EvraVio.CYROREX.Revit.Core.Commands;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using ViewType = EvraVio.CYROREX.Model.Enums.ViewType;


namespace EvraVio.CYROREX.Revit.Commands.Views
{
    /// <summary>
    /// A class to handle creation of views and schedules for assemblies.
    /// </summary>
    [Transaction(TransactionMode.Manual)]

    public class CreateViewsByAssemblyCommand : CYROREXExternalCommand
    {
        /// <summary>
        /// Validates the inputs and returns the valid assemblies together with one setting per view
        /// type. Each setting is the first entry in AllViewCreationSettings that has MakeView set
        /// and the matching ViewType, or null if there is none; a null setting makes
        /// CreateViewsByAssembly skip that type. The eight later settings travel in the nested rest
        /// tuple, so callers read them as res.rest.elevRight and so on. Every path that throws
        /// writes a TaskLog first, which is why Execute does not log CYROREXExceptions again.
        /// </summary>
        private (List<AssemblyInstance> list, ViewCreationSetting plan, ViewCreationSetting threeD, ViewCreationSetting elev, ViewCreationSetting elevTop, ViewCreationSetting elevBottom, ViewCreationSetting elevLeft, (ViewCreationSetting elevRight, ViewCreationSetting elevFront, ViewCreationSetting elevBack, ViewCreationSetting sectionA, ViewCreationSetting sectionB, ViewCreationSetting partList, ViewCreationSetting materialTakeOff, ViewCreationSetting categorySchedule) rest) SettingsPreprocessor(Document doc, ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits)
        {
            // Check we actually have assembly inputs to work on
            if (cyrorexElementUnits == null || !cyrorexElementUnits.Any())
            {
                TaskLog log = new TaskLog();
                log.Status = Status.Warning;
                log.Notes = "No assemblies were selected.";
                CYROREXLogger.Log(log);
                throw new CYROREXException(Status.Warning, "No assemblies were selected.");
            }

            // Get a list of strings of ids
            List<string> ids = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).ToList();

            // Units can exist yet carry no input ids, for example a single unit whose
            // InputUniqueIds is empty, and that is treated the same as an empty selection.
            if (!ids.Any())
            {
                TaskLog log = new TaskLog();
                log.Status = Status.Warning;
                log.Notes = "No assemblies were selected.";
                CYROREXLogger.Log(log);
                throw new CYROREXException(Status.Warning, "No assemblies were selected.");
            }

            // The as-cast yields null both for a null taskSettings and for settings of another
            // type, so either case ends here with a Failed status rather than a Warning.
            ViewCreationSettings vcs = taskSettings as ViewCreationSettings;
            if (vcs == null)
            {
                TaskLog log = new TaskLog();
                log.Status = Status.Failed;
                log.Notes = "No view creation settings were chosen.";
                CYROREXLogger.Log(log);
                throw new CYROREXException(Status.Failed, "No view creation settings were chosen.");
            }

            // At least one view type must be switched on; otherwise the run would create nothing
            // for any assembly.
            if (!vcs.AllViewCreationSettings.Where(x => x.MakeView).ToList().Any())
            {
                TaskLog log = new TaskLog();
                log.Status = Status.Warning;
                log.Notes = "No view type settings were chosen.";
                CYROREXLogger.Log(log);
                throw new CYROREXException(Status.Warning, "No view type settings were chosen.");
            }

            List<AssemblyInstance> assemblies = new List<AssemblyInstance>();
            // Ids are looked up as unique id strings. An id that no longer resolves, or that
            // points to an element that is not an assembly, is logged and skipped, so one bad id
            // does not stop the others.
            foreach (var id in ids)
            {
                Element el = doc.GetElement(id);
                if (el == null || el is not AssemblyInstance)
                {
                    TaskLog log = new TaskLog();
                    log.Status = Status.Failed;
                    log.Notes = "Assembly selected is invalid.";
                    CYROREXLogger.Log(log);

                    continue;
                }
                assemblies.Add(el as AssemblyInstance);
            }
            // Reached only when every id was rejected in the loop above.
            if (!assemblies.Any())
            {
                TaskLog log = new TaskLog();
                log.Status = Status.Warning;
                log.Notes = "No valid assemblies were selected.";
                CYROREXLogger.Log(log);
                throw new CYROREXException(Status.Failed, "No valid assemblies were selected.");
            }

            // get the settings for each view type we should make views for selected
            ViewCreationSetting planSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.Plan);
            ViewCreationSetting threeDSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ThreeD);
            ViewCreationSetting elevSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.Elevation);

            ViewCreationSetting elevTopSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ElevationTop);
            ViewCreationSetting elevBottomSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ElevationBottom);
            ViewCreationSetting elevLeftSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ElevationLeft);
            ViewCreationSetting elevRightSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ElevationRight);
            ViewCreationSetting elevFrontSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ElevationFront);
            ViewCreationSetting elevBackSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ElevationBack);
            ViewCreationSetting sectionASetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.SectionA);
            ViewCreationSetting sectionBSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.SectionB);
            ViewCreationSetting partListSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.PartList);
            ViewCreationSetting materialTakeOffSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.MaterialTakeOff);
            ViewCreationSetting categoryScheduleSetting = vcs.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.CategorySchedule);

            // Elements are matched to the declared return type by position, so the order here must
            // follow the signature exactly; the element names inside the nested tuple come from
            // the signature, not from these variables.
            return (assemblies, planSetting, threeDSetting, elevSetting, elevTopSetting, elevBottomSetting, elevLeftSetting, (elevRightSetting, elevFrontSetting, elevBackSetting, sectionASetting, sectionBSetting, partListSetting,materialTakeOffSetting, categorySchedule: categoryScheduleSetting));
        }

        /// <summary>
        /// Entry point called with the task settings and the selected units; updateProgressBar
        /// receives values from 0 to 100. Returns one unit per processed assembly, pairing the
        /// assembly's unique id with the unique ids of the views reported for it.
        /// </summary>
        public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> selectedElementLists, Action<int> updateProgressBar)
        {
            try
            {
                // Validate the elements selected
                var res = SettingsPreprocessor(RevitState.Document, taskSettings, selectedElementLists);

                // Example: an assembly for which a plan and a part list were produced becomes a
                // unit with one input id and two output ids, in the order the views were added.
                List<CYROREXElementUnit> itemsToUpdate = CreateViewsByAssembly(RevitState.Document, res.list, res.plan, res.threeD, res.elev, res.elevTop, res.elevBottom, res.elevLeft, res.rest.elevRight, res.rest.elevFront, res.rest.elevBack, res.rest.sectionA, res.rest.sectionB, res.rest.partList, res.rest.materialTakeOff, res.rest.categorySchedule, updateProgressBar).Select(e => new CYROREXElementUnit
                {
                    InputUniqueIds = new List<string> { e.element.UniqueId },
                    OutputUniqueIds = e.views.Select(v => v.UniqueId).ToList()
                }).ToList();

                // CreateViewsByAssembly advances the bar only up to about 90, so the final step to
                // 100 is made here after all assemblies are done.
                updateProgressBar(100);

                return itemsToUpdate;
            }
            catch (CYROREXException e)
            {
                // Whatever status the caught exception carried, including Warning from validation,
                // is replaced with Failed; only the message survives, with a null message turned
                // into an empty string.
                throw new CYROREXException(Status.Failed, e.Message ?? "");
            }
            catch (Exception e)
            {
                // Only unexpected exceptions are logged here. CYROREXExceptions were already logged
                // where they were raised.
                TaskLog log = new TaskLog();
                log.Status = Status.Failed;
                log.Notes = e.ToString();
                CYROREXLogger.Log(log);

                throw e;
            }
        }

        /// <summary>
        /// Creates the requested views for each assembly in list order and returns each assembly
        /// with the views produced or reused for it. Null settings are skipped. A failure on any
        /// view propagates out and ends the loop, so later assemblies are not processed.
        /// </summary>
        private List<(Element element, List<View> views)> CreateViewsByAssembly(
            Document doc,
            List<AssemblyInstance> assemblies,
            // View creation settings pass down here
            ViewCreationSetting planSetting,
            ViewCreationSetting threeDSetting,
            ViewCreationSetting elevSetting,
            ViewCreationSetting elevTopSetting,
            ViewCreationSetting elevBottomSetting,
            ViewCreationSetting elevLeftSetting,
            ViewCreationSetting elevRightSetting,
            ViewCreationSetting elevFrontSetting,
            ViewCreationSetting elevBackSetting,
            ViewCreationSetting sectionASetting,
            ViewCreationSetting sectionBSetting,
            ViewCreationSetting partListSetting,
            ViewCreationSetting materialTakeOffSetting,
            ViewCreationSetting categoryScheduleSetting,
            Action<int> updateProgressBar)
        {
            List<(Element element, List<View> views)> createdViewsList = new List<(Element element, List<View> views)>();

            // now we must create views as requested
            int progress = 0;
            // Each assembly advances the bar by an equal integer share of 90. Example: 4
            // assemblies give 90 / 4 = 22, so the bar reaches 88. With more than 90 assemblies the
            // share is 0, and the bar stays at 0 until Execute sets 100. The guard avoids dividing
            // by zero for an empty list.
            int progressIter = assemblies == null || !assemblies.Any() ? 0 : 90 / assemblies.Count;
            updateProgressBar(progress);

            using (TransactionGroup transGroup = new TransactionGroup(doc))
            {
                // Every transaction opened by the helpers below runs inside this group, so
                // Assimilate merges the whole batch into a single undo step.
                transGroup.Start("Create Views By Assembly");

                // Existing views and schedules are collected once, before anything is created.
                // These lists are not updated as views are made, so new views are tracked only
                // through the per-assembly lists and the shared name list.
                List<View> existingViews = ElementCollector.CollectAllViewsInDocument(doc).ToList();

                List<View> existingSchedules = ElementCollector.CollectAllSchedulesInDocument(doc).ToList();

                // Document categories are read once and passed to MakeAssemblyCategorySchedule,
                // which uses them to turn a stored integer category id back into a Category.
                List<Category> revitCats = doc.Settings.Categories.OfType<Category>().ToList();

                // Names of every view in the document. This list is shared across all assemblies
                // and grows as views of any type are made. Only plain elevations check their names
                // against it, so their names are unique document-wide.
                var existingViewNames = existingViews?.Select(x => x.Name).ToList();

                // iterate through assembly list, create each possible view with unique names.
                foreach (AssemblyInstance assembly in assemblies)
                {
                    progress += progressIter;
                    updateProgressBar(progress);

                    // Names already used by views and schedules tied to this assembly.
                    // CreateAssemblyView and MakeAssemblyCategorySchedule add to it, so names stay
                    // unique within the assembly during this run.
                    List<string> existingViewNamesForAssembly = GetExistingViewNamesForAssembly(assembly, existingViews, existingSchedules);

                    // Views of this assembly used by the duplicate-orientation check; this list
                    // also grows as views are created.
                    List<View> existingAssemblyViews = AssemblyViewClassifier.GetExistingAssemblyViews(assembly, existingViews);

                    List<View> finalViews = new List<View>();

                    // The fixed order below decides which view type claims a name first when two
                    // settings produce the same name for one assembly; the later type gets the
                    // altered name from GetUniqueViewName.
                    if (planSetting != null)
                        CreateAssemblyView(doc, assembly, planSetting, ViewType.Plan, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (threeDSetting != null)
                        CreateAssemblyView(doc, assembly, threeDSetting, ViewType.ThreeD, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (elevSetting != null)
                        CreateAssemblyView(doc, assembly, elevSetting, ViewType.Elevation, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (elevTopSetting != null)
                        CreateAssemblyView(doc, assembly, elevTopSetting, ViewType.ElevationTop, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (elevBottomSetting != null)
                        CreateAssemblyView(doc, assembly, elevBottomSetting, ViewType.ElevationBottom, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (elevLeftSetting != null)
                        CreateAssemblyView(doc, assembly, elevLeftSetting, ViewType.ElevationLeft, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (elevRightSetting != null)
                        CreateAssemblyView(doc, assembly, elevRightSetting, ViewType.ElevationRight, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (elevFrontSetting != null)
                        CreateAssemblyView(doc, assembly, elevFrontSetting, ViewType.ElevationFront, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (elevBackSetting != null)
                        CreateAssemblyView(doc, assembly, elevBackSetting, ViewType.ElevationBack, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (sectionASetting != null)
                    {
                        // Section A and B always skip the duplicate check. This writes to the
                        // setting object itself, so the flag stays false for every later assembly
                        // and remains false on that object after the run.
                        sectionASetting.AvoidDuplicateViews = false;

                        CreateAssemblyView(doc, assembly, sectionASetting, ViewType.SectionA, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);
                    }

                    if (sectionBSetting != null)
                    {
                        sectionBSetting.AvoidDuplicateViews = false;

                        CreateAssemblyView(doc, assembly, sectionBSetting, ViewType.SectionB, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);
                    }

                    if (partListSetting != null)
                        CreateAssemblyView(doc, assembly, partListSetting, ViewType.PartList, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    if (materialTakeOffSetting != null)
                        CreateAssemblyView(doc, assembly, materialTakeOffSetting, ViewType.MaterialTakeOff, existingViewNamesForAssembly, finalViews, existingAssemblyViews, existingViewNames);

                    // Category schedules bypass CreateAssemblyView because one setting can yield
                    // several schedules, one per configured category present in the assembly, each
                    // named by its own schedule entry.
                    if (categoryScheduleSetting != null)
                    {
                        // no schedules selected case
                        if (categoryScheduleSetting.AssemblyScheduleSet is not null)
                            MakeAssemblyCategorySchedule(doc, assembly, categoryScheduleSetting, existingViewNamesForAssembly, finalViews, existingAssemblyViews, revitCats);
                    }

                    // The assembly is recorded even when finalViews is empty, so Execute still
                    // returns a unit for it with no output ids.
                    createdViewsList.Add((assembly, finalViews));
                }
                // Assimilate merges the committed inner transactions into one. If an exception
                // escapes the loop, this line is skipped and the group is disposed unfinished,
                // which in the Revit API rolls back the views made so far.
                transGroup.Assimilate();
            }

            return createdViewsList;
        }

        /// <summary>
        /// Helper function to get all view names in the project associated with an assembly. Does not check element with type.
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="existingViews"></param>
        /// <param name="existingSchedules"></param>
        /// <returns></returns>
        private static List<string> GetExistingViewNamesForAssembly(AssemblyInstance assembly, List<View> existingViews, List<View> existingSchedules)
        {
            List<string> viewNames = new();

            // get view names
            IList<View> filteredViews = existingViews
                                        .Where(v => !v.IsTemplate && v.AssociatedAssemblyInstanceId != null && v.AssociatedAssemblyInstanceId == assembly.Id)
                                        .ToList();

            // Schedules are filtered by the same rule as views: not a template and associated with
            // this assembly's id. Views of other assemblies, or of no assembly, are excluded.
            List<View> filteredCategorySchedules = existingSchedules
                                                  .Where(v => !v.IsTemplate && v.AssociatedAssemblyInstanceId != null && v.AssociatedAssemblyInstanceId == assembly.Id)
                                                  .ToList();

            // Schedule names are added first, then view names; names that appear in both lists are
            // not deduplicated.
            foreach (View categorySchedule in filteredCategorySchedules)
            { viewNames.Add(categorySchedule.Name); }

            foreach (View view in filteredViews)
            { viewNames.Add(view.Name); }

            return viewNames;
        }

        /// <summary>
        /// Builds one view of the given type for the assembly, names it uniquely and records it in
        /// all four lists passed in, which the caller shares across view types. Any failure is
        /// logged against the assembly and rethrown as a Failed CYROREXException, and that ends the
        /// whole run.
        /// </summary>
        private void CreateAssemblyView(Document doc, AssemblyInstance assembly, ViewCreationSetting setting, ViewType viewType, List<string> existingViewNamesForAssembly, List<View> finalViews, List<View> existingAssemblyViews, List<string> existingAllViewNames)
        {
            // The naming setting builds the raw name from the assembly, and the name is made
            // unique before use.
            string name = setting.ViewNaming.GetSettingString(assembly);
            bool nameUpdated;
            // Apply a unique name to the view
            string uniqueName = ViewUtil.GetUniqueViewName(name, existingViewNamesForAssembly, out nameUpdated);

            // Plain elevations are checked against every view name in the document instead of only
            // this assembly's names, and this call replaces both the result and the flag of the
            // call above.
            if (viewType == ViewType.Elevation)
                uniqueName = ViewUtil.GetUniqueViewName(name, existingAllViewNames, out nameUpdated);

            // nameUpdated reflects whichever call ran last, so for elevations it reports changes
            // made against the document-wide list.
            if (nameUpdated)
            {
                TaskLog log = new TaskLog
                {
                    ElementId = assembly.Id.ToString(),
                    ElementName = assembly.Name
                };
                log.Status = Status.Warning;
                log.Notes = $"View name '{name}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. New name: '{uniqueName}'";
                CYROREXLogger.Log(log);
            }

            try
            {
                // MakeAssemblyView may return a view that already existed when a same-orientation
                // duplicate was skipped. That view is still added to finalViews and reported as
                // output of this assembly.
                var view = MakeAssemblyView(doc, assembly, uniqueName, viewType, setting, existingAssemblyViews);

                if (view == null)
                {
                    throw new CYROREXException($"Assembly {viewType} view creation failed.");
                }

                // Recording the name and the view right away lets the next view type of the same
                // assembly see them, and the shared name list carries the name on to later
                // assemblies.
                finalViews.Add(view);
                existingViewNamesForAssembly.Add(uniqueName);
                existingAllViewNames.Add(uniqueName);
                existingAssemblyViews.Add(view);
            }
            catch (CYROREXException e)
            {
                TaskLog log = new TaskLog
                {
                    ElementId = assembly.Id.ToString(),
                    ElementName = assembly.Name
                };
                log.Status = Status.Failed;
                log.Notes = e.Message;
                CYROREXLogger.Log(log);

                // The original exception is replaced by a new Failed one with the same message.
                // The caller does not catch it, so the loop over assemblies stops.
                throw new CYROREXException(Status.Failed, e.Message);
            }
            catch (Exception e)
            {
                TaskLog log = new TaskLog
                {
                    ElementId = assembly.Id.ToString(),
                    ElementName = assembly.Name
                };
                log.Status = Status.Failed;
                log.Notes = e.ToString();
                CYROREXLogger.Log(log);

                // Unexpected errors carry their message and stack trace text inside the new
                // exception's message.
                throw new CYROREXException(Status.Failed, e.Message + " " + e.StackTrace);
            }
        }

        /// <summary>
        /// Creates the Revit view for one view type and returns it, or returns an existing view
        /// when a duplicate is avoided. Settings store the view family type and template as unique
        /// id strings, and each is used only if it resolves to the right kind of element. Creation,
        /// renaming, type and template changes happen in one transaction, and parameter values in a
        /// second one.
        /// </summary>
        private View MakeAssemblyView(Document doc, AssemblyInstance assembly, string uniqueName, ViewType viewType, ViewCreationSetting setting, List<View> existingAssemblyViews)
        {
            View outputView = null;
            using (Transaction t = new Transaction(doc).SetFailureHandling())
            {
                try
                {
                    ElementId assemblyId = assembly.Id;
                    ElementId viewFamilyTypeId = null;

                    // A type id that resolves to anything other than a ViewFamilyType is ignored,
                    // which leaves viewFamilyTypeId null so the view keeps its default type.
                    if (!string.IsNullOrEmpty(setting.ViewFamilyTypeId))
                    {
                        Element viewEl = doc.GetElement(setting.ViewFamilyTypeId);
                        if (viewEl is ViewFamilyType)
                        {
                            viewFamilyTypeId = viewEl.Id;
                        }
                    }

                    View viewTemplate = null;
                    // The template is applied later only if the element really is a template view;
                    // a view that is not a template is ignored there.
                    if (!string.IsNullOrEmpty(setting.ViewTemplate))
                    {
                        viewTemplate = doc.GetElement(setting.ViewTemplate) as View;
                    }

                    // Elevations are the only ones that need refined element functionalities and they work on doc transactions directly
                    if (viewType == ViewType.Elevation)
                    {
                        // Returning here means this method's transaction is never started for
                        // elevations. The duplicate check and the renaming, type and parameter
                        // steps below do not run here; the name, type, template and parameter
                        // setter are passed to the elevation helper instead.
                        return MakeAssemblyRevitElevationView(
                        doc, new ElementRefined(doc, assembly), uniqueName, viewFamilyTypeId, viewTemplate,
                        setting.GetCropOffsetTupleClockWise(),
                        setting.ParameterSetter,
                        setting.IsOrientationEnabled,
                        setting.SelectedViewOrientation,
                        setting.ElevationMarkerOffset);
                    }

                    t.Start("Create Assembly View");

                    // Each case maps the view type to an AssemblyViewUtils call. Plan, the six cut
                    // elevations and both sections are all detail sections that differ only in
                    // orientation.
                    switch (viewType)
                    {
                        // Plan
                        case ViewType.Plan:
                            outputView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.HorizontalDetail);
                            break;

                        // Elevation
                        case ViewType.Elevation:
                            return MakeAssemblyRevitElevationView(
                            doc, new ElementRefined(doc, assembly), uniqueName, viewFamilyTypeId, viewTemplate,
                            setting.GetCropOffsetTupleClockWise(),
                            setting.ParameterSetter,
                            setting.IsOrientationEnabled,
                            setting.SelectedViewOrientation,
                            setting.ElevationMarkerOffset);

                        // ThreeD
                        case ViewType.ThreeD:
                            outputView = AssemblyViewUtils.Create3DOrthographic(doc, assemblyId);
                            break;

                        // Section A
                        case ViewType.SectionA:
                            outputView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.DetailSectionA);
                            break;

                        // Section B
                        case ViewType.SectionB:
                            outputView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.DetailSectionB);
                            break;

                        // ElevationCutTop
                        case ViewType.ElevationTop:
                            outputView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationTop);
                            break;

                        // ElevationCutBottom
                        case ViewType.ElevationBottom:
                            outputView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationBottom);
                            break;

                        // ElevationCutLeft
                        case ViewType.ElevationLeft:
                            outputView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationLeft);
                            break;

                        // ElevationCutRight
                        case ViewType.ElevationRight:
                            outputView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationRight);
                            break;

                        // ElevationCutFront
                        case ViewType.ElevationFront:
                            outputView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationFront);
                            break;

                        // ElevationCutBack
                        case ViewType.ElevationBack:
                            outputView = AssemblyViewUtils.CreateDetailSection(doc, assemblyId, AssemblyDetailViewOrientation.ElevationBack);
                            break;
                        // Schedules
                        case ViewType.PartList:
                            outputView = AssemblyViewUtils.CreatePartList(doc, assemblyId);
                            break;
                        case ViewType.MaterialTakeOff:
                            outputView = AssemblyViewUtils.CreateMaterialTakeoff(doc,assemblyId);   
                            break;
                        case ViewType.CategorySchedule:
                            outputView = AssemblyViewUtils.CreateSingleCategorySchedule(doc, assemblyId, assembly.Category.Id);
                            break;

                        // A view type without a case ends up here, and the catch below rolls back
                        // the started transaction.
                        default:
                            throw new CYROREXException($"Unsupported assembly view type: {viewType}");
                    }

                    if (outputView == null)
                    {
                        throw new CYROREXException("Unable to create assembly view.");
                    }

                    // Check for duplicates after view creation
                    if (setting.AvoidDuplicateViews && AssemblyViewClassifier.IsAssemblyViewType(outputView.ViewType))
                    {
                        // The view must exist before its orientation can be compared, so the check
                        // runs after creation and the new view is deleted on a match. The check is
                        // skipped when AvoidDuplicateViews is off, as it always is for sections,
                        // or when the classifier does not treat the Revit view type as an assembly
                        // view type.
                        View existingViewWithSameOrientation = AssemblyViewClassifier.FindViewWithSameOrientation(outputView, existingAssemblyViews);
                        if (existingViewWithSameOrientation != null)
                        {
                            // Delete the duplicate view we just created
                            doc.Delete(new List<ElementId> { outputView.Id });

                            // Log the skip operation
                            TaskLog skipLog = new TaskLog
                            {
                                ElementId = existingViewWithSameOrientation.Id.GetElementIdInteger().ToString(),
                                ElementName = existingViewWithSameOrientation.Title,
                                ElementAction = ElementAction.AssemblyView
                            };
                            // A skip counts as Success, and the log entry points at the existing
                            // view, not at the deleted one.
                            skipLog.Status = Status.Success;
                            skipLog.Notes = $"Assembly view '{viewType}' with same orientation already exists (view: '{existingViewWithSameOrientation.Name}'). Skipped creation due to {LanguageConverter.AvoidDuplicateViews()} setting.";
                            CYROREXLogger.Log(skipLog);

                            // Committing keeps the net result of create-then-delete. The existing
                            // view is returned unchanged: it is not renamed, retyped, given a
                            // template or given parameters.
                            t.Commit();
                            return existingViewWithSameOrientation; // Return existing view instead
                        }
                    }

                    // Log the creation attempt - set parameters, change view family and template as appropriate
                    TaskLog log = new TaskLog
                    {
                        ElementId = outputView.Id.GetElementIdInteger().ToString(),
                        ElementName = outputView.Title,
                        ElementAction = ElementAction.AssemblyView
                    };
                    // This entry is written before renaming, so ElementName holds the title Revit
                    // gave the new view, not uniqueName.
                    log.Status = Status.Success;
                    log.Notes = "";
                    CYROREXLogger.Log(log);

                    // Setting Name throws if the name is already taken. That exception is caught
                    // below, where the transaction is rolled back and the error becomes a
                    // CYROREXException.
                    outputView.Name = uniqueName;

                    // set the view type if selected
                    if (outputView.IsModifiable && viewFamilyTypeId != null)
                    {
                        outputView.ChangeTypeId(viewFamilyTypeId);
                    }

                    // Set the template control
                    if (viewTemplate is not null && viewTemplate.IsTemplate)
                    {
                        outputView.ViewTemplateId = viewTemplate.Id;
                    }

                    // The first commit keeps the view. A failure in the parameter step below rolls
                    // back only that second transaction, but the rethrown exception still ends the
                    // run.
                    t.Commit();

                    // Set parameters in another transaction if required.
                    if (setting.ParameterSetter != null && setting.ParameterSetter.Filters.Any())
                    {
                        // The same Transaction object is started a second time for the parameter
                        // values.
                        t.Start("Set Parameters");
                        foreach (CYROREXFilter parameter in setting.ParameterSetter.Filters)
                        {
                            // A parameter that cannot be set does not stop the loop. Its outcome
                            // and the helper's message are only logged, and the entry is filed
                            // against the assembly rather than the view.
                            bool outcome = ParameterSetterUtil.SetParameter(outputView, parameter.ParameterName, parameter.Input, out string str);
                            TaskLog log1 = new TaskLog
                            {
                                ElementId = assembly.Id.ToString(),
                                ElementName = assembly.Name,
                                Status = outcome ? Status.Success : Status.Failed,
                                ElementAction = ElementAction.SetParameter,
                                Notes = "Parameter Name:" + parameter.ParameterName + ". " + str
                            };
                            CYROREXLogger.Log(log1);
                        }
                        t.Commit();
                    }
                }
                catch (CYROREXException ex)
                {
                    // rethrow if known exception type
                    if (t.HasStarted())
                    {
                        // Undoes the open transaction so a half-made view is not kept, then passes
                        // the exception up unchanged.
                        t.RollBack();
                    }
                    throw ex;
                }
                catch (Exception e)
                {
                    if (t.HasStarted())
                    {
                        t.RollBack();
                    }
                    // Revit API errors and other errors are wrapped, so CreateAssemblyView logs
                    // them through its CYROREXException branch.
                    throw new CYROREXException("Unexpected failure creating assembly view: " + e.Message, e);
                }
            }
            // Reached only for non-elevation types when no duplicate was skipped. outputView is
            // then non-null, because a null result threw earlier.
            return outputView;
        }

        /// <summary>
        /// Finds a host view for the elevation marker and hands the build to the category command's
        /// elevation code. The host is the first view in the document whose generating level
        /// matches the assembly's level as reported by ElementRefined. If there is no such view,
        /// nothing is created and a CYROREXException is thrown. The crop offset tuple is passed
        /// through in front, back, sides, top-down order.
        /// </summary>
        private View MakeAssemblyRevitElevationView(Document doc, ElementRefined elementRefined, string uniqueName, ElementId viewFamilyTypeId, View viewTemplate, (double cropBoxOffsetFront, double cropBoxOffsetBack, double cropBoxOffsetSides, double cropBoxOffsetTopDown) viewCropOffset, CYROREXFilterSet cyrorexParameterSetter, bool isOrientationEnabled, ViewOrientationEnum viewOrientation, double elevationMarkerOffset)
        {
            // GenLevel is null for views without a level, such as 3D views and schedules, so those
            // views are filtered out before level ids are compared.
            View viewToPlaceElevationOn = new FilteredElementCollector(doc)
                                            .OfClass(typeof(View))
                                            .Cast<View>()
                                            .Where(x => x.GenLevel != null)
                                            .ToList()
                                            .Where(x => x.GenLevel.Id.Equals(elementRefined.LevelId))
                                            .FirstOrDefault()
                                            ?? throw new CYROREXException("View to place elevation could not be found.");

            return CreateViewsByCategoryCommand.MakeElevationViews(doc, elementRefined, uniqueName, viewFamilyTypeId, viewTemplate, viewCropOffset, viewToPlaceElevationOn, cyrorexParameterSetter, isOrientationEnabled, viewOrientation, elevationMarkerOffset);
        }

        /// <summary>
        /// Creates one schedule for each configured entry in AssemblyScheduleSet whose category
        /// occurs among the assembly's members, all inside one transaction. Example: the members
        /// are two walls and a floor, and the set holds wall and door entries; only the wall
        /// schedule is made. Any failure rolls back every schedule made in this call and is
        /// rethrown.
        /// </summary>
        private void MakeAssemblyCategorySchedule(Document doc, AssemblyInstance assembly, ViewCreationSetting setting, List<string> existingViewNames, List<View>? finalViews, List<View> existingAssemblyViews, List<Category> revitCats)
        {
            using (Transaction t = new Transaction(doc).SetFailureHandling())
            {
                try
                {
                    t.Start("Create Assembly View");

                    ElementId assemblyId = assembly.Id;

                    List<int> associatedCats = GetCategoriesAssociatedWithTheAssembly(doc, assembly);

                    foreach (CYROREXAssemblySchedule schedule in setting.AssemblyScheduleSet.CYROREXAssemblySchedules)
                    {
                        if (associatedCats.Contains(schedule.CategoryId))
                        {
                            // The stored category id is an integer, so it is matched against the
                            // document's categories to get an ElementId; a category missing from
                            // the document is skipped without a log entry.
                            var unitCategory = revitCats.FirstOrDefault(x => x.Id.GetElementIdInteger() == schedule.CategoryId);
                            if (unitCategory != null)
                            {
                                ViewSchedule viewSchedule = AssemblyViewUtils.CreateSingleCategorySchedule(doc, assemblyId, unitCategory.Id);

                                if (viewSchedule == null)
                                {
                                    throw new CYROREXException("Unable to create assembly schedule.");
                                }

                                // This entry is written before renaming, so ElementName is the
                                // default title Revit gave the schedule.
                                TaskLog log = new TaskLog
                                {
                                    ElementId = viewSchedule.Id.ToString(),
                                    ElementName = viewSchedule.Title,
                                    ElementAction = ElementAction.ScheduleCreated
                                };
                                log.Status = Status.Success;
                                log.Notes = "";
                                CYROREXLogger.Log(log);

                                // Each schedule entry has its own naming, template and type,
                                // separate from the category schedule setting that holds the set.
                                var definition = schedule.ViewNaming;
                                var name = definition.GetSettingString(assembly);

                                // Apply a unique name to the view
                                var uniqueName = ViewUtil.GetUniqueViewName(name, existingViewNames, out bool nameUpdated);
                                if (nameUpdated)
                                {
                                    TaskLog log1 = new TaskLog
                                    {
                                        ElementId = assembly.Id.ToString(),
                                        ElementName = assembly.Name
                                    };
                                    log1.Status = Status.Warning;
                                    log1.Notes = $"View name '{name}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. New name: '{uniqueName}'";
                                    CYROREXLogger.Log(log1);
                                }

                                // Names are made unique only against this assembly's names; the
                                // document-wide list is not consulted. If Revit rejects the name,
                                // the exception rolls back all schedules of this call.
                                viewSchedule.Name = uniqueName;

                                View viewTemplate = null;
                                if (!string.IsNullOrEmpty(schedule.ViewTemplate))
                                {
                                    viewTemplate = doc.GetElement(schedule.ViewTemplate) as View;
                                }

                                ViewFamilyType viewFamilyType = null;
                                if (!string.IsNullOrEmpty(schedule.ViewFamilyType))
                                {
                                    viewFamilyType = doc.GetElement(schedule.ViewFamilyType) as ViewFamilyType;
                                }

                                // Set the template control
                                if (viewTemplate is not null && viewTemplate.IsTemplate)
                                {
                                    viewSchedule.ViewTemplateId = viewTemplate.Id;
                                }

                                // set the view type if selected
                                if (viewFamilyType is not null)
                                {
                                    // A resolved type is applied only when its id is valid. A
                                    // stored id that resolves to another kind of element was
                                    // already turned into null by the as-cast.
                                    if (viewFamilyType.Id != ElementId.InvalidElementId)
                                    {
                                        viewSchedule.ChangeTypeId(viewFamilyType.Id);
                                    }
                                }


                                // Adding to these lists keeps later schedules of this assembly
                                // from reusing the name, and it makes the schedule part of the
                                // returned output.
                                existingAssemblyViews.Add(viewSchedule);
                                existingViewNames.Add(viewSchedule.Name);
                                finalViews.Add(viewSchedule);
                            }
                        }
                    }
                    t.Commit();
                }
                catch (CYROREXException e)
                {
                    if (t.HasStarted())
                    {
                        t.RollBack();
                    }
                    throw e;
                }
                catch (Exception e)
                {
                    if (t.HasStarted())
                    {
                        t.RollBack();
                    }
                    throw new CYROREXException("Unexpected failure creating assembly view: " + e.Message, e);
                }
            }
        }

        /// <summary>
        /// Returns the distinct integer category ids of the assembly's members in first-seen order,
        /// and a null assembly gives an empty list. Invalid member ids and members without a
        /// category are skipped. Example: members wall, wall, floor give two ids, walls first, then
        /// floors.
        /// </summary>
        private static List<int> GetCategoriesAssociatedWithTheAssembly(Document doc, AssemblyInstance assembly)
        {
            if (assembly is null)
            {
                return new List<int>();
            }

            List<int> catIds = new List<int>();
            foreach (ElementId memberId in assembly.GetMemberIds())
            {
                if (memberId != ElementId.InvalidElementId)
                {
                    Element member = doc.GetElement(memberId);

                    if (member.Category != null)
                    {
                        int catId = member.Category.Id.GetElementIdInteger();
                        // Contains keeps each category id in the list only once.
                        if (!catIds.Contains(catId))
                        {
                            catIds.Add(catId);
                        }
                    }
                }
            }

            return catIds;
        }
    }
}
