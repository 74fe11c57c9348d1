/*
 * Turns a selection of levels and a set of per-view-kind settings into new plan, reflected
 * ceiling, structural and area plan views, one of each enabled kind per level.
 * SettingsPreprocessor runs first and checks everything it can before the model is changed. It
 * resolves the level ids, and for each view kind it picks the first enabled setting, checks that
 * setting's view family type and parent view, and packs them into a four-part tuple. Execute
 * passes these tuples to CreateViewsByLevel, which loops over the levels inside one transaction
 * group and calls CreatePlanView for each populated tuple. A list of existing view names is shared
 * across the whole loop so that each new name can be made unique, and any failure is logged and
 * rethrown, which ends the run.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Commands.General.ParameterSetter;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.Revit.Commands.Views.Helpers;
using EvraVio.CYROREX.Revit.Core.Commands;
using ViewType = EvraVio.CYROREX.Model.Enums.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Views;

/// <summary>
/// Creates Views by Level
/// </summary>
[Transaction(TransactionMode.Manual)]
public class CreateViewsByLevelCommand : CYROREXExternalCommand
{
    /// <summary>
    /// Validates the inputs and resolves them to Revit objects, returning the valid levels and one
    /// tuple per view kind. A tuple left at default holds four nulls, which CreateViewsByLevel
    /// reads as "do not create this kind". After logging, it throws a CYROREXException for an empty
    /// selection, a wrong settings type, no enabled view kind, no valid level, or a bad family type
    /// or parent view.
    /// </summary>
    private (List<Level>, (ViewCreationSetting PlanView, ViewFamilyType PlanViewType, View PlanViewParentView, View PlanViewTemplate),
        (ViewCreationSetting RcpView, ViewFamilyType RcpViewType, View RcpViewParentView, View RcpViewTemplate),
        (ViewCreationSetting StructuralPlan, ViewFamilyType StructuralPlanViewType, View StructuralPlanParentView, View StructuralPlanTemplate),
        (ViewCreationSetting AreaPlan, ViewFamilyType AreaViewType, View AreaViewParentView, View AreaViewTemplate)) SettingsPreprocessor(Document doc,
            ISDWTaskSettings taskSettings, List<CYROREXElementUnit>? cyrorexElementUnits)
    {
        // This check and the one after the flattening are both needed, because a non-empty list of
        // units can still carry no ids, for example two units whose InputUniqueIds lists are both
        // empty.
        if (cyrorexElementUnits == null || !cyrorexElementUnits.Any())
        {
            // The cause is logged before throwing so the task log keeps the warning, even though
            // Execute later rewraps the exception with Failed status.
            CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No levels were selected." });
            throw new CYROREXException(Status.Warning, "No levels were selected.");
        }

        // Ids from every unit are merged into one list, so the run works per level id and not per
        // unit. For units holding 2 and 3 ids, five levels are looked up.
        List<string> allLevelIds = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).ToList();
        if (!allLevelIds.Any())
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No levels were selected." });
            throw new CYROREXException(Status.Warning, "No levels were selected.");
        }

        // The pattern match both checks the type and binds viewSettings for the rest of the
        // method; null or any other ISDWTaskSettings implementation ends the run here.
        if (taskSettings is not ViewCreationSettings viewSettings)
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "No view creation settings were chosen." });
            throw new CYROREXException(Status.Failed, "No view creation settings were chosen.");
        }

        // toCreate only serves this emptiness check; the per-kind lookups below search
        // AllViewCreationSettings again.
        var toCreate = viewSettings.AllViewCreationSettings.Where(x => x.MakeView).ToList();
        if (!toCreate.Any())
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No view type settings were chosen." });
            throw new CYROREXException(Status.Warning, "No view type settings were chosen.");
        }

        var ret = new List<Level>();
        (
            ViewCreationSetting PlanView,
            ViewFamilyType PlanViewFamilyType,
            View PlanViewParentView,
            View PlanViewViewTemplate)
            planViewSettings = default;

        // Ids that do not resolve to a Level are logged and skipped rather than ending the run, so
        // one stale id among valid ones still lets the others through.
        foreach (var levelId in allLevelIds)
        {
            var element = doc.GetElement(levelId);
            if (element == null || element is not Level)
            {
                CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Level selected is invalid." });
                continue;
            }

            ret.Add(element as Level);
        }

        // Reached when every id was stale or pointed at an element that is not a level.
        if (!ret.Any())
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No Levels were selected." });
            throw new CYROREXException(Status.Failed, "No Levels were selected.");
        }

        // Only the first enabled Plan setting is used, and any further enabled Plan settings are
        // ignored. The three blocks below repeat this pattern for RCP, structural and area plans.
        var planViewSetting = viewSettings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.Plan);
        if (planViewSetting != null)
        {
            ViewFamilyType? planViewFamilyType = null;
            // The assignment inside the condition both fetches and tests the element. The null-id
            // test runs first, so GetElement is never called with a null id, and an element that
            // is not a ViewFamilyType also fails here through the as cast.
            if (planViewSetting.ViewFamilyTypeId == null || (planViewFamilyType = doc.GetElement(planViewSetting.ViewFamilyTypeId) as ViewFamilyType) == null)
            {
                CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Plan view family type selected is invalid." });
                throw new CYROREXException(Status.Failed, "Plan view family type selected is invalid.");
            }
            // The type's family name must equal the Revit family name expected for the setting's
            // view kind, so a type from another view family is rejected before any view is made.
            if (!planViewFamilyType.FamilyName.Equals(planViewSetting.ViewType.ViewTypeToRevitViewFamilyName()))
            {
                CYROREXLogger.Log(new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "View family type is not valid to create " + planViewSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s",
                    ElementAction = ElementAction.CreatePlanView
                });
                throw new CYROREXException(Status.Failed, "View family type is not valid to create " + planViewSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
            }

            // The template lookup yields null when the element is not a View; CreatePlanView then
            // applies no template.
            if (planViewSetting.CreationModeSelected == ViewCreationMode.NewView)
            {
                planViewSettings = (planViewSetting, planViewFamilyType, null, doc.GetElement(planViewSetting.ViewTemplate) as View);
            }
            // If the mode is neither NewView nor this duplicate mode, the tuple stays at default
            // and no view of this kind is made for any level.
            if (planViewSetting.CreationModeSelected == ViewCreationMode.DuplicateViewWithDetailingAsTemplate)
            {
                var parentView = doc.GetElement(planViewSetting!.ParentViewIdSelected) as View;
                // The parent is checked here with the same duplicate option that CreatePlanView
                // uses, so a parent that cannot be duplicated with detailing stops the run before
                // any transaction starts.
                if (parentView is null || !parentView.CanViewBeDuplicated(ViewDuplicateOption.WithDetailing))
                {
                    CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Parent view selected is invalid." });
                    throw new CYROREXException(Status.Failed, "Parent view selected is invalid.");
                }
                planViewSettings = (planViewSetting, planViewFamilyType, parentView, doc.GetElement(planViewSetting.ViewTemplate) as View);
            }
        }

        (
            ViewCreationSetting RcpView,
            ViewFamilyType RcpViewFamilyType,
            View RcpViewParentView,
            View RcpViewViewTemplate)
            rcpViewSettings = default;

        // Same steps as the plan view block, applied to reflected ceiling plans; the
        // family-mismatch log uses the CreateRCPView action.
        var rcpViewSetting = viewSettings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ReflectedCeilingPlan);
        if (rcpViewSetting != null)
        {
            ViewFamilyType? planViewFamilyType = null;
            if (rcpViewSetting.ViewFamilyTypeId == null || (planViewFamilyType = doc.GetElement(rcpViewSetting.ViewFamilyTypeId) as ViewFamilyType) == null)
            {
                CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "RCP view family type selected is invalid." });
                throw new CYROREXException(Status.Failed, "RCP view family type selected is invalid.");
            }
            if (!planViewFamilyType.FamilyName.Equals(rcpViewSetting.ViewType.ViewTypeToRevitViewFamilyName()))
            {
                CYROREXLogger.Log(new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "View family type is not valid to create " + rcpViewSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s",
                    ElementAction = ElementAction.CreateRCPView
                });
                throw new CYROREXException(Status.Failed, "View family type is not valid to create " + rcpViewSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
            }

            if (rcpViewSetting.CreationModeSelected == ViewCreationMode.NewView)
            {
                rcpViewSettings = (rcpViewSetting, planViewFamilyType, null, doc.GetElement(rcpViewSetting.ViewTemplate) as View);
            }
            if (rcpViewSetting.CreationModeSelected == ViewCreationMode.DuplicateViewWithDetailingAsTemplate)
            {
                var parentView = doc.GetElement(rcpViewSetting!.ParentViewIdSelected) as View;
                if (parentView is null || !parentView.CanViewBeDuplicated(ViewDuplicateOption.WithDetailing))
                {
                    CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Parent view selected is invalid." });
                    throw new CYROREXException(Status.Failed, "Parent view selected is invalid.");
                }
                rcpViewSettings = (rcpViewSetting, planViewFamilyType, parentView, doc.GetElement(rcpViewSetting.ViewTemplate) as View);
            }
        }

        (
            ViewCreationSetting StructPlanView,
            ViewFamilyType StructPlanViewType,
            View StructPlanParentView,
            View StructPlanViewTemplate)
            structPlanSettings = default;

        // Same steps again for structural plans.
        var structPlanSetting = viewSettings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.StructuralPlan);
        if (structPlanSetting != null)
        {
            ViewFamilyType? planViewFamilyType = null;
            if (structPlanSetting.ViewFamilyTypeId == null || (planViewFamilyType = doc.GetElement(structPlanSetting.ViewFamilyTypeId) as ViewFamilyType) == null)
            {
                CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Plan view family type selected is invalid." });
                throw new CYROREXException(Status.Failed, "Plan view family type selected is invalid.");
            }
            if (!planViewFamilyType.FamilyName.Equals(structPlanSetting.ViewType.ViewTypeToRevitViewFamilyName()))
            {
                CYROREXLogger.Log(new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "View family type is not valid to create " + structPlanSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s",
                    ElementAction = ElementAction.CreatePlanView
                });
                throw new CYROREXException(Status.Failed, "View family type is not valid to create " + structPlanSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
            }
            if (structPlanSetting.CreationModeSelected == ViewCreationMode.NewView)
            {
                structPlanSettings = (structPlanSetting, planViewFamilyType, null, doc.GetElement(structPlanSetting.ViewTemplate) as View);
            }
            if (structPlanSetting.CreationModeSelected == ViewCreationMode.DuplicateViewWithDetailingAsTemplate)
            {
                var parentView = doc.GetElement(structPlanSetting!.ParentViewIdSelected) as View;
                if (parentView is null || !parentView.CanViewBeDuplicated(ViewDuplicateOption.WithDetailing))
                {
                    CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Parent view selected is invalid." });
                    throw new CYROREXException(Status.Failed, "Parent view selected is invalid.");
                }
                structPlanSettings = (structPlanSetting, planViewFamilyType, parentView, doc.GetElement(structPlanSetting.ViewTemplate) as View);
            }
        }

        (
            ViewCreationSetting AreaView,
            ViewFamilyType AreaViewType, View AreaParentView,
            View AreaViewTemplate)
            areaSettings = default;

        // Same steps again for area plans.
        var areaViewSetting = viewSettings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.AreaPlan);
        if (areaViewSetting != null)
        {
            ViewFamilyType? planViewFamilyType = null;
            if (areaViewSetting.ViewFamilyTypeId == null || (planViewFamilyType = doc.GetElement(areaViewSetting.ViewFamilyTypeId) as ViewFamilyType) == null)
            {
                CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Plan view family type selected is invalid." });
                throw new CYROREXException(Status.Failed, "Plan view family type selected is invalid.");
            }
            if (!planViewFamilyType.FamilyName.Equals(areaViewSetting.ViewType.ViewTypeToRevitViewFamilyName()))
            {
                CYROREXLogger.Log(new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "View family type is not valid to create " + areaViewSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s",
                    ElementAction = ElementAction.CreatePlanView
                });
                throw new CYROREXException(Status.Failed, "View family type is not valid to create " + areaViewSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
            }

            if (areaViewSetting.CreationModeSelected == ViewCreationMode.NewView)
            {
                areaSettings = (areaViewSetting, planViewFamilyType, null, doc.GetElement(areaViewSetting.ViewTemplate) as View);
            }
            if (areaViewSetting.CreationModeSelected == ViewCreationMode.DuplicateViewWithDetailingAsTemplate)
            {
                var parentView = doc.GetElement(areaViewSetting!.ParentViewIdSelected) as View;
                if (parentView is null || !parentView.CanViewBeDuplicated(ViewDuplicateOption.WithDetailing))
                {
                    CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Parent view selected is invalid." });
                    throw new CYROREXException(Status.Failed, "Parent view selected is invalid.");
                }
                areaSettings = (areaViewSetting, planViewFamilyType, parentView, doc.GetElement(areaViewSetting.ViewTemplate) as View);
            }
        }
        // The level list is never empty here. Each tuple is either all null or holds a setting and
        // a family type, with the parent set only in duplicate mode and the template possibly
        // null.
        return (ret, planViewSettings, rcpViewSettings, structPlanSettings, areaSettings);
    }

    /// <summary>
    /// Execute method creates the plan, ceiling, structural and area plan views chosen in the settings for each selected level.
    /// </summary>
    /// <param name="taskSettings"></param>
    /// <param name="selectedElementLists"></param>
    /// <param name="updateProgressBar"></param>
    public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings,
        List<CYROREXElementUnit>? selectedElementLists,
        Action<int> updateProgressBar)
    {
        try
        {
            // Validation finishes before anything is written to the model, so a bad setting fails
            // without leaving partial views behind.
            var (levels, planViewSettings, rcpViewSettings, structPlanViewSettings,
                areaPlanViewSettings) = SettingsPreprocessor(RevitState.Document, taskSettings, selectedElementLists);

            // Each (level, views) pair becomes one element unit whose input is the level's
            // UniqueId and whose outputs are the created views' UniqueIds, in the order plan, RCP,
            // structural, area. For example, a level with plan and area views enabled yields one
            // unit with two output ids.
            List<CYROREXElementUnit> cyrorexElementUnits = CreateViewsByLevel(RevitState.Document, levels,
                planViewSettings,
                rcpViewSettings, structPlanViewSettings,
                areaPlanViewSettings, updateProgressBar).Select(e => new CYROREXElementUnit
                {
                    InputUniqueIds = new List<string> { e.Item1.UniqueId },
                    OutputUniqueIds = e.Item2.Select(v => v.UniqueId).ToList()
                }).ToList();

            // CreateViewsByLevel stops at no more than 90, so the bar is completed here after the
            // mapping.
            updateProgressBar(100);

            return cyrorexElementUnits;
        }
        catch (CYROREXException e)
        {
            // This catch rewraps CYROREXExceptions with Error status, including those thrown as
            // warnings for empty selections, and keeps only the message. Other exceptions are
            // logged in full before being rethrown unchanged.
            throw new CYROREXException(Status.Failed, e.Message ?? "");
        }
        catch (Exception e)
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = e.ToString() });
            throw;
        }
    }

    /// <summary>
    /// Creates the views level by level and returns each level paired with the views made for it,
    /// up to four per level. The first failure on any view is logged against its level and
    /// rethrown, which stops the remaining levels.
    /// </summary>
    private List<(Element, List<View>)> CreateViewsByLevel(Document doc, List<Level> levels,
        (ViewCreationSetting PlanView, ViewFamilyType PlanViewType, View PlanViewParentView, View PlanViewTemplate) planViewSettings,
        (ViewCreationSetting RcpView, ViewFamilyType RcpViewType, View RcpViewParentView, View RcpViewTemplate) rcpViewSettings,
        (ViewCreationSetting StructuralPlan, ViewFamilyType PlanViewType, View parentView, View templateView) structuralPlanSettings,
        (ViewCreationSetting AreaPlan, ViewFamilyType AreaViewType, View AreaParentView, View AreaViewTemplate) areaPlanViewSettings,
        Action<int> updateProgressBar)
    {
        // Names are collected once, and each name that was used is then appended, so views made
        // earlier in this run also count when the next name is made unique.
        List<string> existingViewNames = ElementCollector.CollectAllViewsInDocument(doc).Select(x => x.Name).ToList();
        List<(Element, List<View>)> ret = new();
        int progressPercent = 0;
        // Integer division spreads 90 percent across the levels. Four levels give 22 each and end
        // at 88, seven give 12 and end at 84, and more than 90 levels give 0, so the bar stays at
        // 0 until Execute sets 100. The empty check avoids dividing by zero.
        int progressInteval = levels == null || !levels.Any() ? 0 : 90 / levels.Count;
        updateProgressBar(progressPercent);

        // The group wraps every per-stage transaction opened by CreatePlanView, and Assimilate at
        // the end merges them into one undo step. An exception leaves the block before Assimilate,
        // and Revit rolls back a group that is disposed while still started, removing the views
        // already made in this run.
        using (var trans = new TransactionGroup(doc))
        {
            trans.Start("Create Views By Level");
            foreach (Level level in levels)
            {
                // Progress advances before the level's work, so the value shown counts the level
                // being processed.
                progressPercent += progressInteval;
                updateProgressBar(progressPercent);
                List<View> views = new();

                #region Create Plan Views

                // Any non-null member means the preprocessor filled this tuple; a default tuple
                // has all four members null and is skipped.
                if (planViewSettings.PlanView != null || planViewSettings.PlanViewType != null || planViewSettings.PlanViewParentView != null || planViewSettings.PlanViewTemplate != null)
                {
                    var (settings, planViewFamilyType, targetView, templateView) = planViewSettings;
                    // The name comes from the setting's naming pattern applied to this level and
                    // is made unique against existingViewNames. The out flag reports whether
                    // prohibited characters were removed.
                    string uniqueName = settings.ViewNaming.GetSettingString(level).GetUniqueViewName(existingViewNames, out bool replacedInvalidChars);
                    if (replacedInvalidChars)
                    {
                        // This warning does not stop creation; the cleaned name is used.
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Warning,
                            Notes = $"View name '{settings.ViewNaming.GetSettingString(level)}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. New name: '{uniqueName}'"
                        });
                    }

                    try
                    {
                        // A null result is turned into a CYROREXException so that it is logged
                        // through the same path as other failures.
                        views.Add(CreatePlanView(doc, level, uniqueName, planViewFamilyType, settings.CreationModeSelected,
                            targetView, templateView, settings.ParameterSetter) ?? throw new CYROREXException("Plan view failed"));
                        // Adding the name once the view exists keeps later views in this run from
                        // getting the same name.
                        existingViewNames.Add(uniqueName);
                    }
                    catch (CYROREXException v)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Failed,
                            Notes = v.Message
                        });
                        // The rethrow carries only the message, and Execute wraps it once more.
                        throw new CYROREXException(Status.Failed, v.Message);
                    }
                    catch (Exception e)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Failed,
                            Notes = e.ToString(),
                        });
                        // The stack trace is folded into the message because the CYROREXException
                        // built here carries no inner exception.
                        throw new CYROREXException(Status.Failed, e.Message + " " + e.StackTrace);
                    }
                }

                #endregion

                #region Create RCP Views

                // The RCP block mirrors the plan block and logs with the CreateRCPView action.
                if (rcpViewSettings.RcpView != null || rcpViewSettings.RcpViewType != null || rcpViewSettings.RcpViewParentView != null || rcpViewSettings.RcpViewTemplate != null)
                {
                    var (settings, rcpViewFamilyType, targetView, templateView) = rcpViewSettings;

                    string uniqueName = settings.ViewNaming.GetSettingString(level).GetUniqueViewName(existingViewNames, out bool replacedInvalidChars);
                    if (replacedInvalidChars)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreateRCPView,
                            Status = Status.Warning,
                            Notes = $"View name '{settings.ViewNaming.GetSettingString(level)}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. New name: '{uniqueName}'"
                        });
                    }

                    try
                    {
                        // RCPs go through the same CreatePlanView call; the kind of view created
                        // follows from the family type passed in.
                        views.Add(CreatePlanView(doc, level, uniqueName, rcpViewFamilyType, settings.CreationModeSelected, targetView, templateView, settings.ParameterSetter) ?? throw new CYROREXException("View created failed"));
                        existingViewNames.Add(uniqueName);
                    }
                    catch (CYROREXException v)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreateRCPView,
                            Status = Status.Failed,
                            Notes = v.Message
                        });
                        throw new CYROREXException(Status.Failed, v.Message);
                    }
                    catch (Exception e)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreateRCPView,
                            Status = Status.Failed,
                            Notes = e.ToString()
                        });
                        throw new CYROREXException(Status.Failed, e.Message + " " + e.StackTrace);
                    }
                }

                #endregion

                #region Create Structural Plan Views

                // Structural plans go through the same steps, and their log entries use the
                // CreatePlanView action.
                if (structuralPlanSettings.StructuralPlan != null || structuralPlanSettings.PlanViewType != null || structuralPlanSettings.parentView != null || structuralPlanSettings.templateView != null)
                {
                    var (settings, planViewFamilyType, targetView, templateView) = structuralPlanSettings;
                    string uniqueName = settings.ViewNaming.GetSettingString(level).GetUniqueViewName(existingViewNames, out bool replacedInvalidChars);
                    if (replacedInvalidChars)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Warning,
                            Notes = $"View name '{settings.ViewNaming.GetSettingString(level)}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. New name: '{uniqueName}'"
                        });
                    }

                    try
                    {
                        views.Add(CreatePlanView(doc, level, uniqueName, planViewFamilyType, settings.CreationModeSelected,
                            targetView, templateView, settings.ParameterSetter) ?? throw new CYROREXException("Plan view failed"));
                        existingViewNames.Add(uniqueName);
                    }
                    catch (CYROREXException v)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Failed,
                            Notes = v.Message
                        });
                        throw new CYROREXException(Status.Failed, v.Message);
                    }
                    catch (Exception e)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Failed,
                            Notes = e.ToString()
                        });
                        throw new CYROREXException(Status.Failed, e.Message + " " + e.StackTrace);
                    }
                }

                #endregion

                #region Create Area Plan Views

                // Area plans go through the same steps, and their log entries also use the
                // CreatePlanView action.
                if (areaPlanViewSettings.AreaPlan != null || areaPlanViewSettings.AreaViewType != null || areaPlanViewSettings.AreaParentView != null || areaPlanViewSettings.AreaViewTemplate != null)
                {
                    var (settings, planViewFamilyType, targetView, templateView) = areaPlanViewSettings;

                    string uniqueName = settings.ViewNaming.GetSettingString(level).GetUniqueViewName(existingViewNames, out bool replacedInvalidChars);
                    if (replacedInvalidChars)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Warning,
                            Notes = $"View name '{settings.ViewNaming.GetSettingString(level)}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. New name: '{uniqueName}'"
                        });
                    }

                    try
                    {
                        views.Add(CreatePlanView(doc, level, uniqueName, planViewFamilyType, settings.CreationModeSelected, targetView, templateView, settings.ParameterSetter) ?? throw new CYROREXException("Plan view failed"));
                        existingViewNames.Add(uniqueName);
                    }
                    catch (CYROREXException v)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Failed,
                            Notes = v.Message
                        });
                        throw new CYROREXException(Status.Failed, v.Message);
                    }
                    catch (Exception e)
                    {
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Failed,
                            Notes = e.ToString()
                        });
                        throw new CYROREXException(Status.Failed, e.Message + " " + e.StackTrace);
                    }
                }

                #endregion

                // A level is added only after all of its enabled kinds succeeded, because any
                // failure rethrows before this line.
                ret.Add((level, views));
            }

            // Reached only when every level succeeded.
            trans.Assimilate();
        }

        return ret;
    }

    /// <summary>
    /// Creates one plan view for a level, either from the family type defaults or by duplicating
    /// the parent with detailing, then renames it, applies the template, adjusts the annotation
    /// crop and sets parameters. Each stage runs in its own committed transaction. It returns the
    /// view or throws an CYROREXException.
    /// </summary>
    private View? CreatePlanView(Document doc, Level level, string uniqueName, ViewFamilyType viewFamilyType,
        ViewCreationMode viewCreationMode, View? parentView, View? viewTemplate, CYROREXFilterSet? cyrorexParameterSetter)
    {
        // Stays null if duplication produces something other than a ViewPlan.
        ViewPlan? viewPlan = null;
        // One Transaction object is restarted for each stage. Stages already committed stay in
        // this transaction's scope when a later stage fails, and the catch blocks roll back only
        // the stage in progress.
        using (var trans = new Transaction(doc).SetFailureHandling())
        {
            try
            {
                trans.Start("Create Plan View");
                if (viewCreationMode == ViewCreationMode.NewView)
                {
                    // NewView mode ignores parentView; the view is created on this level from the
                    // family type's defaults.
                    viewPlan = ViewPlan.Create(doc, viewFamilyType.Id, level.Id);
                }
                else
                {
                    // Any mode other than NewView takes this branch and dereferences parentView,
                    // which the preprocessor checked for the duplicate-with-detailing mode.
                    // Duplicate returns the new view's id, and the copy is then switched to the
                    // chosen family type.
                    if (doc.GetElement(parentView!.Duplicate(ViewDuplicateOption.WithDetailing)) is ViewPlan duplicatedView)
                    {
                        viewPlan = duplicatedView;
                        viewPlan.ChangeTypeId(viewFamilyType.Id);
                    }
                }

                // The throw happens inside the try, so the catch rolls back the started
                // transaction before rethrowing.
                if (viewPlan is null)
                {
                    throw new CYROREXException("Unable to create view.");
                }

                CYROREXLogger.Log(new TaskLog
                {
                    ElementId = level.Id.ToString(),
                    ElementName = level.Name,
                    ElementAction = ElementAction.CreatePlanView,
                    Status = Status.Success,
                });

                // Renaming shares the still-open creation transaction, so a name Revit rejects
                // throws here and also rolls back the creation.
                viewPlan.Name = uniqueName;

                CYROREXLogger.Log(new TaskLog
                {
                    ElementId = level.Id.ToString(),
                    ElementName = level.Name,
                    ElementAction = ElementAction.NameChanged,
                    Status = Status.Success,
                });

                // A template element that is not actually a template is ignored, and the view is
                // left without one.
                if (viewTemplate is not null && viewTemplate.IsTemplate) viewPlan.ViewTemplateId = viewTemplate.Id;

                CYROREXLogger.Log(new TaskLog
                {
                    ElementId = level.Id.ToString(),
                    ElementName = level.Name,
                    ElementAction = ElementAction.ViewTemplateApplied,
                    Status = Status.Success
                });

                // The first commit covers creation, rename and template. The crop adjustment then
                // runs in a second transaction on the committed view.
                trans.Commit();
                trans.Start("Adjust Annotation Crop");
                CreateViewsByRoomCommand.AdjustViewAnnotationCrop(viewPlan);
                trans.Commit();

                // Parameters are set only when at least one filter exists, so no empty transaction
                // is opened.
                if (cyrorexParameterSetter != null && cyrorexParameterSetter.Filters.Any())
                {
                    trans.Start("Set Parameters");
                    foreach (CYROREXFilter filter in cyrorexParameterSetter!.Filters)
                    {
                        // A failed set is logged and the loop continues, so the transaction
                        // commits whichever parameters did succeed.
                        bool setSuccess = ParameterSetterUtil.SetParameter(viewPlan, filter.ParameterName!, filter.Input,
                            out string reportMessage);

                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = level.Id.ToString(),
                            ElementName = level.Name,
                            ElementAction = ElementAction.SetParameter,
                            Status = setSuccess ? Status.Success : Status.Failed,
                            Notes = $"Parameter Name:{filter.ParameterName}. {reportMessage}"
                        });
                    }

                    trans.Commit();
                }

                return viewPlan;
            }
            catch (CYROREXException e)
            {
                // HasStarted is true only while a stage is open, so this rolls back just the
                // current stage.
                if (trans.HasStarted()) trans.RollBack();
                throw e;
            }
            catch (Exception e)
            {
                if (trans.HasStarted()) trans.RollBack();
                // Other exceptions are wrapped with the original kept as the inner exception;
                // CreateViewsByLevel and Execute then keep only the wrapper's message.
                throw new CYROREXException($"Unexpected failure creating Plans:", e);
            }
        }
    }
}
