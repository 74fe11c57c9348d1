/*
 * Creates Revit views for every pairing of a selected level with a selected scope box. Depending
 * on which view types are enabled, each pairing can get floor, reflected ceiling, structural and
 * area plans, four elevations, two sections and a 3D view. Execute first calls
 * SettingsPreprocessor, which sorts the selection into levels and scope boxes and resolves each
 * enabled view type's setting, view family type, parent view and template into a tuple; any
 * invalid input is logged and then thrown. MakeScopeBoxViewList then walks every level and scope
 * box pair inside one transaction group and calls MakePlanViews, MakeElevationViews,
 * MakeSectionViews and Make3DViews, each of which runs its own short transactions to create, name,
 * template and configure views. A shared list of existing view names keeps generated names
 * distinct across the whole run, and the result is one element unit per pair with the level and
 * scope box as inputs and the created views as outputs.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.Helpers.Math;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Revit.Commands.General.ParameterSetter;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.Revit.Commands.Views.Helpers;
using EvraVio.CYROREX.Revit.Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewType = EvraVio.CYROREX.Model.Enums.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Views
{
    /// <summary>
    /// Manual transaction mode lets this command open, commit and roll back its own Transaction and
    /// TransactionGroup objects, which every Make method below does; without it Revit would manage
    /// a single transaction and these nested starts and commits would not be allowed.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class CreateViewsByScopeBoxCommand : CYROREXExternalCommand
    {
        /// <summary>
        /// Turns the raw selection and task settings into what MakeScopeBoxViewList needs: the
        /// selected levels, the selected scope boxes, and one tuple per view type with its setting,
        /// resolved view family type, parent view (plan types only) and template. Every failed
        /// check first writes a Failed TaskLog and then throws a CYROREXException with the same
        /// text, so Execute receives an exception that is already in the log. A view type that is
        /// disabled, or a plan type whose creation mode matches none of the branches below, comes
        /// back as a default tuple whose members are all null, and that is how the creation loop
        /// knows to skip it.
        /// </summary>
        private (List<Level> levels, List<Element> scopeBoxes, (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) planViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) rcpViewSettings,
            (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) elevationViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) sectionViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) threeDViewSettings,
            (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) structuralPlanViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) areaPlanViewSettings) SettingsPreprocessor(Document doc, ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits)
        {
            // A null or empty selection is rejected before the settings are even looked at.
            if (cyrorexElementUnits == null || !cyrorexElementUnits.Any())
            {
                var logItem = new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "No elements selected."
                };
                CYROREXLogger.Log(logItem);
                throw new CYROREXException(Status.Failed, "No elements selected.");
            }

            // The pattern match both checks that the settings are ViewCreationSettings and binds
            // them to settings; a null taskSettings also fails the match and lands here.
            if (taskSettings is not ViewCreationSettings settings)
            {
                var logItem = new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "Task settings were not found."
                };
                CYROREXLogger.Log(logItem);
                throw new CYROREXException(Status.Failed, "Task settings were not found.");
            }

            // Only settings with MakeView set count, and at least one must be enabled, otherwise
            // no view of any type would be made for any pair.
            var enabledViewCreationSettings = settings.AllViewCreationSettings.Where(x => x.MakeView).ToList();

            if (settings == null || !enabledViewCreationSettings.Any())
            {
                var logItem = new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "No view type settings were chosen."
                };
                CYROREXLogger.Log(logItem);
                throw new CYROREXException(Status.Failed, "No view type settings were chosen.");
            }

            // Each unit may carry several input unique ids; they are flattened and de-duplicated
            // so an element picked in two units is sorted, and later given views, only once.
            var elementIds = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).Distinct().ToArray();

            if (elementIds == null || !elementIds.Any())
            {
                var logItem = new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "No levels or scope boxes were selected."
                };
                CYROREXLogger.Log(logItem);
                throw new CYROREXException(Status.Failed, "No levels or scope boxes were selected.");
            }

            var levels = new List<Level>();
            var scopeBoxes = new List<Element>();
            foreach (var elementId in elementIds)
            {
                var element = doc.GetElement(elementId);
                // Levels are recognised by their .NET type alone and need no category test, so
                // they skip the try block below.
                if (element is Level element1)
                {
                    levels.Add(element1);
                    continue;
                }
                // The category test throws when the unique id lookup returned null or the element
                // has no category, and the empty catch drops such elements silently. Anything that
                // is neither a Level nor in the scope box category is ignored the same way, so it
                // reaches neither list.
                try
                {
                    if (element.Category.Id.GetElementIdInteger() == (int)BuiltInCategory.OST_VolumeOfInterest)
                    {
                        scopeBoxes.Add(element);
                    }
                }
                catch { }
            }

            // Views are made for each level paired with each scope box, so both lists must be
            // non-empty; a selection of only scope boxes, or only levels, stops here with its own
            // message.
            if (!levels.Any())
            {
                var logItem = new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "No levels selected are valid."
                };
                CYROREXLogger.Log(logItem);
                throw new CYROREXException(Status.Failed, "No levels selected are valid.");
            }

            if (!scopeBoxes.Any())
            {
                var logItem = new TaskLog
                {
                    Status = Status.Failed,
                    Notes = "No scopeboxes selected are valid."
                };
                CYROREXLogger.Log(logItem);
                throw new CYROREXException(Status.Failed, "No scopeboxes selected are valid.");
            }

            // Floor plan settings
            (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) planViewSettings = default;
            // FirstOrDefault means that if several enabled settings share the Plan view type, only
            // the first one is used and the others are ignored.
            var planSetting = settings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.Plan);
            if (planSetting != null)
            {
                ViewFamilyType planViewFamilyType = null;
                // A missing id leaves the family type null, which falls into the same error as an
                // id that resolves to something other than a ViewFamilyType.
                if (planSetting.ViewFamilyTypeId != null)
                {
                    planViewFamilyType = doc.GetElement(planSetting.ViewFamilyTypeId) as ViewFamilyType;
                }
                if (planViewFamilyType == null)
                {
                    var logItem = new TaskLog
                    {
                        Status = Status.Failed,
                        Notes = "Plan view family type selected is invalid."
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "Plan view family type selected is invalid.");
                }
                // The chosen family type must belong to the Revit view family mapped from this
                // setting's view type; a section family type picked for floor plans, for example,
                // fails here before any view is made. The mapped family name is also used in the
                // message, lower-cased with an s appended.
                if (!planViewFamilyType.FamilyName.Equals(planSetting.ViewType.ViewTypeToRevitViewFamilyName()))
                {
                    var logItem = new TaskLog
                    {
                        ElementAction = ElementAction.CreatePlanView,
                        Status = Status.Failed,
                        Notes = "View family type is not valid to create " + planSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s"
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "View family type is not valid to create " + planSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
                }

                // NewView needs no parent view. DuplicateView and Dependent both need one; any
                // other mode falls through both branches and leaves planViewSettings at its
                // default, so no floor plans are made for any pair.
                if (planSetting.CreationModeSelected == ViewCreationMode.NewView)
                {
                    // The template lookup uses an as-cast, so an id that does not resolve to a
                    // View gives null; MakePlanViews applies a template only when it is non-null
                    // and IsTemplate is true.
                    planViewSettings = (planSetting, planViewFamilyType, null, doc.GetElement(planSetting.ViewTemplate) as View);
                }
                if (planSetting.CreationModeSelected == ViewCreationMode.DuplicateView ||
                     planSetting.CreationModeSelected == ViewCreationMode.Dependent)
                {
                    var parentView = doc.GetElement(planSetting.ParentViewIdSelected) as View;
                    // The parent is tested with the AsDependent option in both modes, matching
                    // MakePlanViews, which always duplicates as dependent whichever of the two
                    // modes is chosen.
                    if (parentView == null || !parentView.CanViewBeDuplicated(ViewDuplicateOption.AsDependent))
                    {
                        var logItem = new TaskLog
                        {
                            Status = Status.Failed,
                            Notes = "Parent view selected is invalid."
                        };
                        CYROREXLogger.Log(logItem);
                        throw new CYROREXException(Status.Failed, "Parent view selected is invalid.");
                    }
                    // The parent view is carried in the tuple so MakePlanViews can duplicate it,
                    // though MakePlanViews looks for another plan when this one sits on a
                    // different level.
                    planViewSettings = (planSetting, planViewFamilyType, parentView, doc.GetElement(planSetting.ViewTemplate) as View);
                }
            }

            // Reflected ceiling plan settings
            (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) rcpViewSettings = default;
            // Reflected ceiling plan settings go through the same checks and the same
            // creation-mode branches as floor plans; the family type must match the family name
            // mapped from ReflectedCeilingPlan.
            var rcpSetting = settings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ReflectedCeilingPlan);
            if (rcpSetting != null)
            {
                ViewFamilyType rcpViewFamilyType = null;
                if (rcpSetting.ViewFamilyTypeId != null)
                {
                    rcpViewFamilyType = doc.GetElement(rcpSetting.ViewFamilyTypeId) as
                    ViewFamilyType;
                }
                if (rcpViewFamilyType == null)
                {
                    var logItem = new TaskLog
                    {
                        Status = Status.Failed,
                        Notes = "RCP view family type selected is invalid."
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "RCP view family type selected is invalid.");
                }
                if (!rcpViewFamilyType.FamilyName.Equals(rcpSetting.ViewType.ViewTypeToRevitViewFamilyName()))
                {
                    var logItem = new TaskLog
                    {
                        ElementAction = ElementAction.CreatePlanView,
                        Status = Status.Failed,
                        Notes = "View family type is not valid to create " + rcpSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s"
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "View family type is not valid to create " + rcpSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
                }

                if (rcpSetting.CreationModeSelected == ViewCreationMode.NewView)
                {
                    rcpViewSettings = (rcpSetting, rcpViewFamilyType, null, doc.GetElement(rcpSetting.ViewTemplate) as View);
                }
                if (rcpSetting.CreationModeSelected == ViewCreationMode.DuplicateView ||
                    rcpSetting.CreationModeSelected == ViewCreationMode.Dependent)
                {
                    var parentView = doc.GetElement(rcpSetting.ParentViewIdSelected) as View;
                    if (parentView == null || !parentView.CanViewBeDuplicated(ViewDuplicateOption.AsDependent))
                    {
                        var logItem = new TaskLog
                        {
                            Status = Status.Failed,
                            Notes = "Parent view selected is invalid."
                        };
                        CYROREXLogger.Log(logItem);
                        throw new CYROREXException(Status.Failed, "Parent view selected is invalid.");
                    }
                    rcpViewSettings = (rcpSetting, rcpViewFamilyType, parentView, doc.GetElement(rcpSetting.ViewTemplate) as View);
                }
            }

            // Elevation settings
            (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) elevationViewSettings = default;
            // Elevations, sections and 3D views have no parent view and their creation mode is
            // never read, so their three-member tuples are filled whenever the setting is enabled
            // and the family type checks pass.
            var elevationSetting = settings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.Elevation);
            if (elevationSetting != null)
            {
                ViewFamilyType elevationViewFamilyType = null;
                if (elevationSetting.ViewFamilyTypeId != null)
                {
                    elevationViewFamilyType = doc.GetElement(elevationSetting.ViewFamilyTypeId) as
                    ViewFamilyType;
                }
                if (elevationViewFamilyType == null)
                {
                    var logItem = new TaskLog
                    {
                        Status = Status.Failed,
                        Notes = "Elevation view family type selected is invalid."
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "Elevation view family type selected is invalid.");
                }
                if (!elevationViewFamilyType.FamilyName.Equals(elevationSetting.ViewType.ViewTypeToRevitViewFamilyName()))
                {
                    var logItem = new TaskLog
                    {
                        ElementAction = ElementAction.CreateElevationView,
                        Status = Status.Failed,
                        Notes = "View family type is not valid to create " + elevationSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s"
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "View family type is not valid to create " + elevationSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
                }
                elevationViewSettings = (elevationSetting, elevationViewFamilyType, doc.GetElement(elevationSetting.ViewTemplate) as View);
            }

            // Section settings
            (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) sectionViewSettings = default;
            // Section settings are resolved exactly as elevation settings are, with
            // CreateSectionView as the logged action for a wrong family type.
            var sectionSetting = settings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.Section);
            if (sectionSetting != null)
            {
                ViewFamilyType sectionViewFamilyType = null;
                if (sectionSetting.ViewFamilyTypeId != null)
                {
                    sectionViewFamilyType = doc.GetElement(sectionSetting.ViewFamilyTypeId) as
                    ViewFamilyType;
                }
                if (sectionViewFamilyType == null)
                {
                    var logItem = new TaskLog
                    {
                        Status = Status.Failed,
                        Notes = "Section view family type selected is invalid."
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "Section view family type selected is invalid.");
                }
                if (!sectionViewFamilyType.FamilyName.Equals(sectionSetting.ViewType.ViewTypeToRevitViewFamilyName()))
                {
                    var logItem = new TaskLog
                    {
                        ElementAction = ElementAction.CreateSectionView,
                        Status = Status.Failed,
                        Notes = "View family type is not valid to create " + sectionSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s"
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "View family type is not valid to create " + sectionSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
                }
                sectionViewSettings = (sectionSetting, sectionViewFamilyType, doc.GetElement(sectionSetting.ViewTemplate) as View);
            }

            // 3D view settings
            (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) threeDViewSettings = default;
            // 3D settings are resolved the same way, with Create3DView as the logged action for a
            // wrong family type.
            var threeDSetting = settings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.ThreeD);
            if (threeDSetting != null)
            {
                ViewFamilyType threeDViewFamilyType = null;
                if (threeDSetting.ViewFamilyTypeId != null)
                {
                    threeDViewFamilyType = doc.GetElement(threeDSetting.ViewFamilyTypeId) as ViewFamilyType;
                }
                if (threeDViewFamilyType == null)
                {
                    var logItem = new TaskLog
                    {
                        Status = Status.Failed,
                        Notes = "ThreeD view family type selected is invalid."
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "ThreeD view family type selected is invalid.");
                }
                if (!threeDViewFamilyType.FamilyName.Equals(threeDSetting.ViewType.ViewTypeToRevitViewFamilyName()))
                {
                    var logItem = new TaskLog
                    {
                        ElementAction = ElementAction.Create3DView,
                        Status = Status.Failed,
                        Notes = "View family type is not valid to create " + threeDSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s"
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "View family type is not valid to create " + threeDSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
                }
                threeDViewSettings = (threeDSetting, threeDViewFamilyType, doc.GetElement(threeDSetting.ViewTemplate) as View);
            }

            // Structural plan settings
            (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) structuralPlanViewSettings = default;
            // Structural plans follow the floor plan pattern, including the parent view rules;
            // their first error message reads the same as the floor plan one.
            var structuralPlanSetting = settings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.StructuralPlan);
            if (structuralPlanSetting != null)
            {
                ViewFamilyType structuralPlanViewFamilyType = null;
                if (structuralPlanSetting.ViewFamilyTypeId != null)
                {
                    structuralPlanViewFamilyType = doc.GetElement(structuralPlanSetting.ViewFamilyTypeId) as ViewFamilyType;
                }
                if (structuralPlanViewFamilyType == null)
                {
                    var logItem = new TaskLog
                    {
                        Status = Status.Failed,
                        Notes = "Plan view family type selected is invalid."
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "Plan view family type selected is invalid.");
                }
                if (!structuralPlanViewFamilyType.FamilyName.Equals(structuralPlanSetting.ViewType.ViewTypeToRevitViewFamilyName()))
                {
                    var logItem = new TaskLog
                    {
                        ElementAction = ElementAction.CreatePlanView,
                        Status = Status.Failed,
                        Notes = "View family type is not valid to create " + structuralPlanSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s"
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "View family type is not valid to create " + structuralPlanSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
                }

                if (structuralPlanSetting.CreationModeSelected == ViewCreationMode.NewView)
                {
                    structuralPlanViewSettings = (structuralPlanSetting, structuralPlanViewFamilyType, null, doc.GetElement(structuralPlanSetting.ViewTemplate) as View);
                }
                if (structuralPlanSetting.CreationModeSelected == ViewCreationMode.DuplicateView ||
                    structuralPlanSetting.CreationModeSelected == ViewCreationMode.Dependent)
                {
                    var parentView = doc.GetElement(structuralPlanSetting.ParentViewIdSelected) as View;
                    if (parentView == null || !parentView.CanViewBeDuplicated(ViewDuplicateOption.AsDependent))
                    {
                        var logItem = new TaskLog
                        {
                            Status = Status.Failed,
                            Notes = "Parent view selected is invalid."
                        };
                        CYROREXLogger.Log(logItem);
                        throw new CYROREXException(Status.Failed, "Parent view selected is invalid.");
                    }
                    structuralPlanViewSettings = (structuralPlanSetting, structuralPlanViewFamilyType, parentView, doc.GetElement(structuralPlanSetting.ViewTemplate) as View);
                }
            }

            // Area plan settings
            (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) areaPlanViewSettings = default;
            // Area plans follow the floor plan pattern as well, again with the Plan wording in the
            // first message and CreatePlanView as the logged action.
            var areaPlanSetting = settings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == ViewType.AreaPlan);
            if (areaPlanSetting != null)
            {
                ViewFamilyType areaPlanViewFamilyType = null;
                if (areaPlanSetting.ViewFamilyTypeId != null)
                {
                    areaPlanViewFamilyType = doc.GetElement(areaPlanSetting.ViewFamilyTypeId) as ViewFamilyType;
                }
                if (areaPlanViewFamilyType == null)
                {
                    var logItem = new TaskLog
                    {
                        Status = Status.Failed,
                        Notes = "Plan view family type selected is invalid."
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "Plan view family type selected is invalid.");
                }
                if (!areaPlanViewFamilyType.FamilyName.Equals(areaPlanSetting.ViewType.ViewTypeToRevitViewFamilyName()))
                {
                    var logItem = new TaskLog
                    {
                        ElementAction = ElementAction.CreatePlanView,
                        Status = Status.Failed,
                        Notes = "View family type is not valid to create " + areaPlanSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s"
                    };
                    CYROREXLogger.Log(logItem);
                    throw new CYROREXException(Status.Failed, "View family type is not valid to create " + areaPlanSetting.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
                }

                if (areaPlanSetting.CreationModeSelected == ViewCreationMode.NewView)
                {
                    areaPlanViewSettings = (areaPlanSetting, areaPlanViewFamilyType, null, doc.GetElement(areaPlanSetting.ViewTemplate) as View);
                }
                if (areaPlanSetting.CreationModeSelected == ViewCreationMode.DuplicateView ||
                    areaPlanSetting.CreationModeSelected == ViewCreationMode.Dependent)
                {
                    var parentView = doc.GetElement(areaPlanSetting.ParentViewIdSelected) as View;
                    if (parentView == null || !parentView.CanViewBeDuplicated(ViewDuplicateOption.AsDependent))
                    {
                        var logItem = new TaskLog
                        {
                            Status = Status.Failed,
                            Notes = "Parent view selected is invalid."
                        };
                        CYROREXLogger.Log(logItem);
                        throw new CYROREXException(Status.Failed, "Parent view selected is invalid.");
                    }
                    areaPlanViewSettings = (areaPlanSetting, areaPlanViewFamilyType, parentView, doc.GetElement(areaPlanSetting.ViewTemplate) as View);
                }
            }

            // Tuple order here must match the deconstruction in Execute and the parameter order of
            // MakeScopeBoxViewList. Tuples of the same shape, such as plan and RCP, are assigned
            // by position, so swapping two of them would still compile and silently build the
            // wrong view type.
            return (levels, scopeBoxes, planViewSettings, rcpViewSettings, elevationViewSettings,
                sectionViewSettings, threeDViewSettings, structuralPlanViewSettings, areaPlanViewSettings);
        }

        /// <summary>
        /// Entry point of the command: resolves the settings against the document held in
        /// RevitState, builds all views, and reports one output unit per level and scope box pair.
        /// The progress callback is driven from 0 towards 90 inside MakeScopeBoxViewList and set to
        /// 100 here only once everything has returned. An exception from either step ends the run
        /// and nothing is returned.
        /// </summary>
        public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings,
            List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
        {
            try
            {
                (List<Autodesk.Revit.DB.Level> levels, List<Autodesk.Revit.DB.Element> scopeBoxes,
                    (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) planViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) rcpViewSettings,
                    (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) elevationViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) sectionViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) threeDViewSettings,
                    (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) structuralPlanViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) areaPlanViewSettings) =
                    SettingsPreprocessor(RevitState.Document, taskSettings, cyrorexElementUnits);

                // MakeScopeBoxViewList logs and swallows failures of single views, so reaching the
                // next line does not mean every view was made; pairs with no successful views
                // still appear, with an empty view list.
                var levelScopeboxViewList = MakeScopeBoxViewList(
                    RevitState.Document, levels, scopeBoxes, planViewSettings, rcpViewSettings, elevationViewSettings,
                    sectionViewSettings, threeDViewSettings, structuralPlanViewSettings, areaPlanViewSettings, updateProgressBar);

                // InputUniqueIds holds exactly the level then the scope box, and OutputUniqueIds
                // holds the unique ids of whichever views were made for that pair, in creation
                // order: plan, RCP, elevations, sections, 3D, structural plan, area plan.
                var CYROREXElementUnits = levelScopeboxViewList.Select(lsv => new CYROREXElementUnit
                {
                    InputUniqueIds = new List<string> { lsv.LevelScopeBox.Item1.UniqueId, lsv.LevelScopeBox.Item2.UniqueId },
                    OutputUniqueIds = lsv.Views.Select(v => v.UniqueId).ToList()
                }).ToList();
                // The loop adds at most 90, so the final step to 100 happens here after all pairs
                // and the transaction group are finished.
                updateProgressBar.Invoke(100);
                return CYROREXElementUnits;
            }
            catch (CYROREXException e)
            {
                // CYROREXExceptions already logged are rethrown with FAIL status and only their
                // message.
                throw new CYROREXException(Status.Failed, e.Message);
            }
            catch (Exception e)
            {
                // Any other exception has not been logged yet, so its full ToString text, stack
                // trace included, is written as a Failed entry before it leaves the command.
                var log = new TaskLog
                {
                    Status = Status.Failed,
                    Notes = e.ToString()
                };
                CYROREXLogger.Log(log);
                throw e;
            }

        }

        /// <summary>
        /// Create a list of levels and scopebox views based on settings
        /// </summary>
        private List<LevelScopeboxViews> MakeScopeBoxViewList(Document doc, List<Level> levels, List<Element> scopeBoxes,
            (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) planViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) rcpViewSettings,
            (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) elevationViewSettings,
            (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) sectionViewSettings,
            (ViewCreationSetting v, ViewFamilyType vf, View viewTemplate) threeDViewSettings,
            (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) structuralPlanViewSettings, (ViewCreationSetting v, ViewFamilyType vf, View parentView, View viewTemplate) areaPlanViewSettings, Action<int> updateProgressBar)
        {
            // Names of every view already in the document. This list is what GetUniqueViewName is
            // given for every candidate, and each name this method assigns is appended to it, so
            // later calls see views made earlier in this run as well as those that existed before
            // it.
            var existingViews = doc.CollectAllViewsInDocument().Select(x => x.Name).ToList();

            int progressBarValue = 0;
            // Share of the 0 to 90 progress range given to each pair, by integer division. With 2
            // levels and 3 scope boxes it is 90 / 6 = 15, reaching 90; with 7 pairs it is 12,
            // ending at 84; with more than 90 pairs it is 0 and the bar stays at 0 until Execute
            // sets 100.
            int progressValue =
                    levels.Any() && scopeBoxes.Any()
                    ? 90 / (levels.Count * scopeBoxes.Count)
                    : 0;
            updateProgressBar.Invoke(progressBarValue);
            var levelScopeBoxViewsList = new List<LevelScopeboxViews>();
            // Every per-view transaction below runs inside this group, and Assimilate at the end
            // merges them into one entry in the undo history. If an exception escapes the loops,
            // Assimilate is never called and the group is disposed unfinished.
            using (var transactionGroup = new TransactionGroup(doc))
            {
                transactionGroup.Start("Create Views By Scope Box");
                // Suffixes for the two sections made per pair; names are applied by position in
                // MakeSectionViews, so this order decides which section is called which.
                var cardinalDirections = new[] { "E-W", "N-S" };

                foreach (var level in levels)
                {
                    // Every level is paired with every scope box, so L levels and S scope boxes
                    // give L × S passes, each making at most one plan, one RCP, four elevations,
                    // two sections, one 3D view, one structural plan and one area plan.
                    foreach (var scopeBox in scopeBoxes)
                    {
                        // Progress moves at the start of each pair, so a pair's share is shown
                        // before its views are built.
                        progressBarValue += progressValue;
                        updateProgressBar.Invoke(progressBarValue);

                        // Collects only the views that came back successfully for this pair;
                        // failed view types are logged and add nothing here.
                        var viewList = new List<Autodesk.Revit.DB.View>();

                        #region Plan and RCP views
                        {
                            #region Plan views
                            var planSettings = planViewSettings;
                            // A default tuple means the type was disabled or had an unhandled
                            // creation mode. Whenever any member is set, SettingsPreprocessor has
                            // filled both v and vf, which the calls below dereference.
                            if (planSettings.v != null || planSettings.vf != null
                            || planSettings.parentView != null || planSettings.viewTemplate != null)
                            {
                                // The base name comes from the naming scheme applied to this scope
                                // box and level and is then made unique; it is added to
                                // existingViews only after creation succeeds, so a failed plan
                                // does not reserve its name.
                                var uniqueName = ViewUtil.GetUniqueViewName(
                                    planViewSettings.v.ViewNaming.GetSettingString(scopeBox, level), existingViews, out bool _);
                                try
                                {
                                    // A null return from MakePlanViews is turned into an exception
                                    // so the same catch blocks log it as a failed plan for this
                                    // pair.
                                    viewList.Add(
                                        MakePlanViews(doc, level, uniqueName, scopeBox, planViewSettings.vf.Id, planViewSettings.v.CreationModeSelected, planViewSettings.parentView, planViewSettings.viewTemplate, planViewSettings.v.ParameterSetter)
                                        ?? throw new CYROREXException("Plan view failed")
                                        );
                                    existingViews.Add(uniqueName);
                                }
                                catch (CYROREXException e)
                                {
                                    // ElementId and ElementName join the level and scope box,
                                    // since the log has to point at the pair rather than at a view
                                    // that may not exist.
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreatePlanView,
                                        Status = Status.Failed,
                                        Notes = e.Message,
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                                catch (Exception e)
                                {
                                    // Unexpected exceptions contribute their full ToString to
                                    // Notes, whereas a CYROREXException contributes only its
                                    // message; either way the loop goes on to the next view type.
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreatePlanView,
                                        Status = Status.Failed,
                                        Notes = e.ToString(),
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                            }

                            // The RCP branch repeats the floor plan branch with the RCP tuple;
                            // MakePlanViews tags its success entry as RCP when Revit reports a
                            // ceiling plan, and failures here are tagged CreateRCPView.
                            var rcpSettings = rcpViewSettings;
                            if (rcpSettings.v != null || rcpSettings.vf != null || rcpSettings.parentView != null || rcpSettings.viewTemplate != null)
                            {
                                var uniqueName = ViewUtil.GetUniqueViewName(rcpSettings.v.ViewNaming.GetSettingString(scopeBox, level), existingViews, out bool _);
                                try
                                {
                                    viewList.Add(
                                        MakePlanViews(doc, level, uniqueName, scopeBox, rcpSettings.vf.Id, rcpSettings.v.CreationModeSelected, rcpSettings.parentView, rcpSettings.viewTemplate, rcpSettings.v.ParameterSetter)
                                        ?? throw new CYROREXException("Plan view failed")
                                        );
                                    existingViews.Add(uniqueName);
                                }
                                catch (CYROREXException e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreateRCPView,
                                        Status = Status.Failed,
                                        Notes = e.Message,
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                                catch (Exception e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreateRCPView,
                                        Status = Status.Failed,
                                        Notes = e.ToString(),
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                            }
                            #endregion
                        }
                        #endregion

                        #region Elevation views
                        {
                            var elevationSettings = elevationViewSettings;
                            // Elevation tuples have no parent view, so only three members are
                            // tested.
                            if (elevationSettings.v != null || elevationSettings.vf != null || elevationSettings.viewTemplate != null)
                            {
                                List<string> elevationDirections;
                                // The direction words follow the AllCaps flag of the naming
                                // scheme. Their order, East, South, West, North, is matched by
                                // index to the four views that CreateElevationsByScopeBox returns,
                                // so changing either order relabels the elevations.
                                if (!elevationSettings.v.ViewNaming.AllCaps)
                                {
                                    elevationDirections = new List<string>() { "East", "South", "West", "North" };
                                }
                                else
                                {
                                    elevationDirections = new List<string>();
                                    elevationDirections.Add("EAST");
                                    elevationDirections.Add("SOUTH");
                                    elevationDirections.Add("WEST");
                                    elevationDirections.Add("NORTH");
                                }
                                IList<string> uniqueNames = new List<string>();
                                // Direction words are joined to the base name with a space by
                                // default; with separators turned on, only the first character of
                                // the first separator unit's value is used. A base name of L1 SB1
                                // with a separator unit of _ gives L1 SB1_East.
                                var separator = ' ';
                                if (elevationSettings.v.ViewNaming.UseSeparators)
                                {
                                    if (elevationSettings.v.ViewNaming.GetNamingSchemeUnits().FirstOrDefault(n => n is UserNamingUnit vs && vs.IsSeparator) is UserNamingUnit userNamingUnit)
                                    {
                                        separator = userNamingUnit.Value.FirstOrDefault();
                                    }
                                }
                                // The base name is computed once per pair and shared by all four
                                // directions.
                                var namingSettings = elevationSettings.v.ViewNaming.GetSettingString(scopeBox, level);
                                foreach (var elevationDirection in elevationDirections)
                                {
                                    // Each direction name is made unique against existingViews,
                                    // but none is appended until the views exist, so the four
                                    // candidates are kept apart only by their different suffixes.
                                    var uniqueName = ViewUtil.GetUniqueViewName(
                                    namingSettings + separator + elevationDirection,
                                        existingViews, out bool _);
                                    uniqueNames.Add(uniqueName);
                                }
                                try
                                {
                                    // MakeElevationViews can return an empty list without throwing
                                    // when it has to give up on a host plan; nulls are filtered
                                    // out, and each returned view's final name is recorded in
                                    // existingViews.
                                    var views = MakeElevationViews(doc, scopeBox, uniqueNames, elevationSettings.vf, elevationSettings.viewTemplate, elevationViewSettings.v.ParameterSetter).Where(x => x != null).ToList();
                                    if (views == null)
                                    {
                                        throw new CYROREXException("Elevation view failed");
                                    }
                                    else
                                    {
                                        foreach (var view in views)
                                        {
                                            viewList.Add(view);
                                            existingViews.Add(view.Name);
                                        }
                                    }
                                }
                                catch (CYROREXException e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreateElevationView,
                                        Status = Status.Failed,
                                        Notes = e.Message,
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                                catch (Exception e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreateElevationView,
                                        Status = Status.Failed,
                                        Notes = e.ToString(),
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }

                            }
                        }
                        #endregion

                        #region Section views
                        {
                            var sectionSettings = sectionViewSettings;
                            if (sectionSettings.v != null || sectionSettings.vf != null || sectionSettings.viewTemplate != null)
                            {
                                IList<string> uniqueNames = new List<string>();

                                var separator = ' ';
                                if (sectionSettings.v.ViewNaming.UseSeparators)
                                {
                                    if (sectionSettings.v.ViewNaming.GetNamingSchemeUnits().FirstOrDefault(n => n is UserNamingUnit vs && vs.IsSeparator) is UserNamingUnit userNamingUnit)
                                    {
                                        separator = userNamingUnit.Value.FirstOrDefault();
                                    }
                                }
                                var namingSettings = sectionSettings.v.ViewNaming.GetSettingString(scopeBox, level);
                                // This check sits outside the try, so a null naming result is not
                                // logged per pair; the exception leaves MakeScopeBoxViewList and
                                // ends the whole run.
                                if (namingSettings == null)
                                {
                                    throw new CYROREXException("Section naming failed");
                                }
                                // Unlike elevation names, section names go into existingViews as
                                // soon as they are chosen, before MakeSectionViews runs, so they
                                // stay reserved even if creation then fails.
                                foreach (var cardinalDirection in cardinalDirections)
                                {
                                    var uniqueName = ViewUtil.GetUniqueViewName(
                                        namingSettings + separator + cardinalDirection,
                                        existingViews, out bool _);
                                    uniqueNames.Add(uniqueName);
                                    existingViews.Add(uniqueName);
                                }
                                try
                                {
                                    // MakeSectionViews returns its views even when their count did
                                    // not match the names and they kept Revit's default names;
                                    // every non-null view returned is kept for this pair.
                                    var views = MakeSectionViews(doc, scopeBox, uniqueNames, sectionSettings.vf, sectionSettings.viewTemplate, sectionViewSettings.v.ParameterSetter).Where(x => x != null).ToList();
                                    if (views == null)
                                    {
                                        throw new CYROREXException("Section view failed");
                                    }
                                    else
                                    {
                                        foreach (var view in views)
                                        {
                                            viewList.Add(view);
                                        }
                                    }
                                }
                                catch (CYROREXException e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreateSectionView,
                                        Status = Status.Failed,
                                        Notes = e.Message,
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                                catch (Exception e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreateSectionView,
                                        Status = Status.Failed,
                                        Notes = e.ToString(),
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                            }
                        }
                        #endregion

                        #region 3D views
                        {
                            var threeDSettings = threeDViewSettings;
                            // Make3DViews works from the scope box alone with a crop offset of 0
                            // and never sees the level, so each level adds another 3D view of the
                            // same scope box, told apart only by the level in its name.
                            if (threeDSettings.v != null || threeDSettings.vf != null || threeDSettings.viewTemplate != null)
                            {
                                var uniqueName = ViewUtil.GetUniqueViewName(
                                    threeDViewSettings.v.ViewNaming.GetSettingString(scopeBox, level), existingViews, out bool _);
                                try
                                {
                                    viewList.Add(
                                        Make3DViews(doc, scopeBox, uniqueName, threeDSettings.vf, threeDSettings.viewTemplate, 0, threeDViewSettings.v.ParameterSetter)
                                        ?? throw new CYROREXException("Plan view failed")
                                        );
                                    existingViews.Add(uniqueName);
                                }
                                catch (CYROREXException e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.Create3DView,
                                        Status = Status.Failed,
                                        Notes = e.Message,
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                                catch (Exception e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.Create3DView,
                                        Status = Status.Failed,
                                        Notes = e.ToString(),
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                            }
                        }
                        #endregion

                        #region Structural plans

                        {
                            #region Structural Plan views
                            var structuralPlanSettings = structuralPlanViewSettings;
                            // Structural plans reuse MakePlanViews with their own family type,
                            // parent view and template; failures are logged as CreatePlanView.
                            if (structuralPlanSettings.v != null || structuralPlanSettings.vf != null
                            || structuralPlanSettings.parentView != null || structuralPlanSettings.viewTemplate != null)
                            {
                                var uniqueName = ViewUtil.GetUniqueViewName(
                                    structuralPlanViewSettings.v.ViewNaming.GetSettingString(scopeBox, level), existingViews, out bool _);
                                try
                                {
                                    viewList.Add(
                                        MakePlanViews(doc, level, uniqueName, scopeBox, structuralPlanSettings.vf.Id, structuralPlanSettings.v.CreationModeSelected, structuralPlanSettings.parentView, structuralPlanSettings.viewTemplate, structuralPlanViewSettings.v.ParameterSetter)
                                        ?? throw new CYROREXException("Plan view failed")
                                        );
                                    existingViews.Add(uniqueName);
                                }
                                catch (CYROREXException e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreatePlanView,
                                        Status = Status.Failed,
                                        Notes = e.Message,
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                                catch (Exception e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreatePlanView,
                                        Status = Status.Failed,
                                        Notes = e.ToString(),
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                            }

                            #endregion
                        }
                        #endregion

                        #region Area plans

                        {
                            #region Area Plan views
                            var areaPlanSettings = areaPlanViewSettings;
                            // Area plans also go through MakePlanViews, and their failures are
                            // logged as CreatePlanView like floor and structural plans.
                            if (areaPlanSettings.v != null || areaPlanSettings.vf != null
                            || areaPlanSettings.parentView != null || areaPlanSettings.viewTemplate != null)
                            {
                                var uniqueName = ViewUtil.GetUniqueViewName(
                                    areaPlanViewSettings.v.ViewNaming.GetSettingString(scopeBox, level), existingViews, out bool _);
                                try
                                {
                                    viewList.Add(
                                        MakePlanViews(doc, level, uniqueName, scopeBox, areaPlanSettings.vf.Id, areaPlanSettings.v.CreationModeSelected, areaPlanSettings.parentView, areaPlanSettings.viewTemplate, areaPlanViewSettings.v.ParameterSetter)
                                        ?? throw new CYROREXException("Plan view failed")
                                        );
                                    existingViews.Add(uniqueName);
                                }
                                catch (CYROREXException e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreatePlanView,
                                        Status = Status.Failed,
                                        Notes = e.Message,
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                                catch (Exception e)
                                {
                                    var taskLog = new TaskLog
                                    {
                                        ElementId = level.Id + " - " + scopeBox.Id,
                                        ElementName = level.Name + " - " + scopeBox.Name,
                                        ElementAction = ElementAction.CreatePlanView,
                                        Status = Status.Failed,
                                        Notes = e.ToString(),
                                    };
                                    CYROREXLogger.Log(taskLog);
                                }
                            }

                            #endregion
                        }
                        #endregion

                        // An entry is added for every pair even when viewList is empty, so Execute
                        // reports one unit per pair regardless of failures.
                        levelScopeBoxViewsList.Add(new LevelScopeboxViews
                        {
                            LevelScopeBox = (level, scopeBox),
                            Views = viewList
                        });
                    }
                }
                // Merges every transaction committed inside the group into one undoable operation.
                transactionGroup.Assimilate();
            }
            return levelScopeBoxViewsList;
        }

        /// <summary>
        /// Holds one pair, level first and scope box second, with the views made for it; Execute
        /// reads Item1 and Item2 in that order for the input ids.
        /// </summary>
        private struct LevelScopeboxViews
        {
            public (Element, Element) LevelScopeBox;
            public List<Autodesk.Revit.DB.View> Views;
        }
        /// <summary>
        /// Creates one plan-type view on the level and sets it up through a chain of separately
        /// committed transactions: create, name, tag and apply the template; set the scope box;
        /// adjust the annotation crop; hide viewers that cross its bounds; write parameter values.
        /// Each step commits before the next starts, so a failure rolls back only the step in
        /// progress and the exception reaches the caller as a CYROREXException. With NewView the
        /// view is created directly; otherwise it is a dependent of a parent plan on the same
        /// level, switched to the requested family type.
        /// </summary>
        private Autodesk.Revit.DB.View MakePlanViews(Autodesk.Revit.DB.Document doc, Level level, string uniqueName, Element scopeBox, ElementId viewFamilyTypeId, ViewCreationMode viewCreationMode, View parentView, View viewTemplate, CYROREXFilterSet cyrorexParameterSetter)
        {
            Autodesk.Revit.DB.ViewPlan newView = null;
            using (var transaction = new Transaction(doc).SetFailureHandling())
            {
                try
                {
                    transaction.Start("Create Plan View");
                    if (viewCreationMode == ViewCreationMode.NewView)
                    {
                        newView = ViewPlan.Create(doc, viewFamilyTypeId, level.Id);
                    }
                    else
                    {
                        // The parent from the settings is used only when it sits on this level.
                        // Otherwise the first view whose GenLevel is this level is taken, and the
                        // as-cast turns it into null if it is not a ViewPlan.
                        if (parentView == null || !parentView.GenLevel.Id.Equals(level.Id))
                        {
                            parentView =
                                new FilteredElementCollector(doc)
                                .OfClass(typeof(View))
                                .OfType<View>()
                                .Where(x => x.GenLevel != null)
                                .ToList()
                                .FirstOrDefault(x => x.GenLevel.Id.Equals(level.Id)) as ViewPlan;
                        }
                        // With no plan on the level, a plan is created from the requested family
                        // type and becomes the parent, so the result is still a dependent view;
                        // that new parent stays in the document as well.
                        if (parentView == null)
                        {
                            parentView = ViewPlan.Create(doc, viewFamilyTypeId, level.Id);
                        }
                        // Duplicate returns an id, and the element it names must be a ViewPlan or
                        // the step fails. The duplicate then takes the family type from the
                        // settings, which may differ from its parent's.
                        if (!(doc.GetElement(parentView.Duplicate(ViewDuplicateOption.AsDependent)) is Autodesk.Revit.DB.ViewPlan dupView))
                        {
                            throw new CYROREXException("Unable to create plan view.");
                        }
                        newView = dupView;
                        newView.ChangeTypeId(viewFamilyTypeId);
                    }

                    if (newView == null)
                    {
                        throw new CYROREXException("Unable to create plan view.");
                    }

                    // Revit rejects a view name that is already in use, which is why the caller
                    // passes a name checked against existingViews.
                    newView.Name = uniqueName;

                    // RCPs come through this same method, so the view type Revit reports decides
                    // whether the success entry is tagged RCP or plan; a further Empty entry is
                    // written for every view.
                    if (newView.ViewType == Autodesk.Revit.DB.ViewType.CeilingPlan)
                    {
                        var logItemCeiling = new TaskLog
                        {
                            ElementId = newView.Id.ToString(),
                            ElementName = newView.Name,
                            ElementAction = ElementAction.CreateRCPView,
                            Status = Status.Success,
                        };
                        CYROREXLogger.Log(logItemCeiling);
                    }
                    else
                    {
                        var logItemPlan = new TaskLog
                        {
                            ElementId = newView.Id.ToString(),
                            ElementName = newView.Name,
                            ElementAction = ElementAction.CreatePlanView,
                            Status = Status.Success,
                        };
                        CYROREXLogger.Log(logItemPlan);
                    }
                    var logItemFloorPlan = new TaskLog
                    {
                        ElementId = newView.Id.ToString(),
                        ElementName = newView.Name,
                        ElementAction = ElementAction.Empty,
                        Status = Status.Success,
                    };
                    CYROREXLogger.Log(logItemFloorPlan);
                    // A template is applied only when the element really is a template; the
                    // ViewTemplateApplied entry below is written on either path.
                    if (viewTemplate != null && viewTemplate.IsTemplate)
                    {
                        newView.ViewTemplateId = viewTemplate.Id;
                    }

                    var logItemTemplate = new TaskLog
                    {
                        ElementId = newView.Id.ToString(),
                        ElementName = newView.Name,
                        ElementAction = ElementAction.ViewTemplateApplied,
                        Status = Status.Success,
                    };
                    CYROREXLogger.Log(logItemTemplate);
                    // Creation and naming are committed first, and the same Transaction object is
                    // then restarted for each later step, so a later failure cannot undo the view
                    // itself.
                    transaction.Commit();
                    transaction.Start("Update scope box view parameter");
                    // VIEWER_VOLUME_OF_INTEREST_CROP is the view's scope box parameter, and
                    // setting it to the scope box id assigns that scope box to the view. When the
                    // parameter is read-only a Failed entry is logged and the remaining steps
                    // still run.
                    var scopeBoxParameter = newView.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP);
                    if (!scopeBoxParameter.IsReadOnly)
                    {
                        scopeBoxParameter.Set(scopeBox.Id);
                        var logItem = new TaskLog
                        {
                            ElementId = newView.Id.ToString(),
                            ElementName = newView.Name,
                            ElementAction = ElementAction.UpdateScopeBoxParameter,
                            Status = Status.Success,
                        };
                        CYROREXLogger.Log(logItem);
                    }
                    else
                    {
                        var logItem = new TaskLog
                        {
                            ElementId = newView.Id.ToString(),
                            ElementName = newView.Name,
                            ElementAction = ElementAction.UpdateScopeBoxParameter,
                            Status = Status.Failed
                        };
                        CYROREXLogger.Log(logItem);
                    }
                    transaction.Commit();

                    transaction.Start("Adjust Annotation Crop");
                    // The annotation crop is adjusted by a helper shared with the room command,
                    // with an offset of 0, in its own transaction.
                    CreateViewsByRoomCommand.AdjustViewAnnotationCrop(newView, 0);
                    transaction.Commit();

                    transaction.Start("Hide Views and Sections");
                    // Markers whose extents leave this view's bounds are hidden; the helper
                    // swallows its own exceptions, so this step never fails the view.
                    HideSectionsAndViewsThatCrossViewBoundingBox(newView);
                    transaction.Commit();

                    // Each filter names a parameter and an input value. Every result is logged on
                    // its own entry, under the level's id and name rather than the new view's, and
                    // a failed parameter does not stop the rest.
                    if (cyrorexParameterSetter != null && cyrorexParameterSetter.Filters.Any())
                    {
                        transaction.Start("Set Parameters");
                        foreach (var filter in cyrorexParameterSetter.Filters)
                        {
                            var result = ParameterSetterUtil.SetParameter(newView, filter.ParameterName, filter.Input, out var paramTaskLogNotes);

                            var log = new TaskLog
                            {
                                ElementId = level.Id.ToString(),
                                ElementName = level.Name,
                                Status = result ? Status.Success : Status.Failed,
                                ElementAction = ElementAction.SetParameter,
                                Notes = "Parameter Name:" + filter.ParameterName + ". " + paramTaskLogNotes
                            };

                            CYROREXLogger.Log(log);
                        }
                        transaction.Commit();
                    }
                }
                catch (CYROREXException e)
                {
                    // Only the transaction currently open is rolled back; steps already committed,
                    // including creation, remain in the document.
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    throw e;
                }
                catch (Exception e)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    // Other exceptions are wrapped, with the caught exception attached as inner,
                    // so the caller's CYROREXException handler logs this message.
                    throw new CYROREXException("Unexpected failure creating Plans:", e);
                }
            }


            return newView;
        }

        /// <summary>
        /// Places four elevations around the scope box on a host floor plan, then names them,
        /// applies the template, sets the scope box parameter and writes parameter values. The host
        /// is the non-template plan whose level lies nearest project elevation zero, regardless of
        /// the level being processed; only if no plan exists at all does the method try to create
        /// one on a level matching the scope box's level by name. Names are applied only when as
        /// many elevations were made as names were given, otherwise it throws.
        /// </summary>
        private List<Autodesk.Revit.DB.View> MakeElevationViews(Autodesk.Revit.DB.Document doc, Element scopeBox, IList<string> elevationNames,
            ViewFamilyType viewFamilyType, View viewTemplate, CYROREXFilterSet cyrorexParameterSetter)
        {
            var newViews = new List<Autodesk.Revit.DB.View>();
            // Any plan in the document can host the markers; ordering by the absolute
            // ProjectElevation picks the one nearest zero, so plans at -3 and 10 give the one at
            // -3.
            var floorPlan =
                new FilteredElementCollector(doc)
                .OfClass(typeof(ViewPlan))
                .WhereElementIsNotElementType()
                .OfType<ViewPlan>()
                .Where(p => !p.IsTemplate)
                .OrderBy(v => System.Math.Abs(0 - v.GenLevel.ProjectElevation))
                .FirstOrDefault();

            // The fallback runs only when there is no plan at all and the scope box's LevelId
            // resolves to a Level in this document.
            if (floorPlan == null && doc.GetElement(scopeBox.LevelId) is Level level)
            {
                // Levels are collected from RevitState.Document and matched by upper-cased name,
                // so Level 1 matches LEVEL 1.
                var allLevels = ElementCollector.CollectLevels(RevitState.Document).ToList();

                var levelOfEquivalentName = allLevels.FirstOrDefault(x => x.Name.ToUpper().Equals(level.Name.ToUpper()));
                if (levelOfEquivalentName is not null)
                {
                    // Of all floor plan family types, the one first by family name is used for the
                    // fallback plan.
                    var viewFamilyTypeForFloorPlans =
                    new FilteredElementCollector(doc)
                    .OfClass(typeof(ViewFamilyType))
                    .OfType<ViewFamilyType>()
                    .ToList()
                    .OrderBy(v => v.FamilyName)
                    .FirstOrDefault(x => x.ViewFamily == ViewFamily.FloorPlan);
                    if (viewFamilyTypeForFloorPlans != null)
                    {
                        // Any exception from creating the fallback plan is swallowed by the empty
                        // catch.
                        using (var transaction = new Transaction(doc).SetFailureHandling())
                        {
                            try
                            {
                                transaction.Start("Create Room Elevation View");
                                floorPlan = ViewPlan.Create(doc, viewFamilyTypeForFloorPlans.Id, levelOfEquivalentName.Id);
                                transaction.Commit();
                            }
                            catch
                            {
                            }
                        }
                        // The note says a floor plan was created to host the elevations; its
                        // status is Failed even though the plan was made.
                        var logItemPlan = new TaskLog
                        {
                            ElementId = floorPlan.Id.ToString(),
                            ElementName = floorPlan.Name,
                            ElementAction = ElementAction.CreateElevationView,
                            Status = Status.Failed,
                            Notes =
                                $"To place elevations, CYROREX had to create a floor plan called \"{floorPlan.Title}\", since there was no existing floor plan using the level \"{levelOfEquivalentName.Name}\"."
                        };
                        CYROREXLogger.Log(logItemPlan);
                    }
                }

                // With still no plan, a Failed entry is logged and an empty list is returned
                // without throwing, so the caller records no elevations and no further error for
                // this pair.
                if (floorPlan == null)
                {
                    var taskLog = new TaskLog
                    {
                        ElementId = scopeBox.Id.ToString(),
                        ElementName = scopeBox.Name,
                        ElementAction = ElementAction.CreateElevationView,
                        Status = Status.Failed,
                        Notes = "Linked scopeboxes associated level not found. The level associated with the linked scope box must match a level in your current document by name."
                    };
                    CYROREXLogger.Log(taskLog);

                    return new List<Autodesk.Revit.DB.View>();
                }
            }

            // Reached when no plan exists and the scope box's level is not a Level in this
            // document; this case throws instead of returning empty.
            if (floorPlan == null)
            {
                throw new CYROREXException("Level to place elevation marker was not found.");
            }

            using (var transaction = new Transaction(doc))
            {
                try
                {
                    transaction.SetFailureHandling();
                    transaction.Start("Create Elevations");
                    // All four markers and their elevations are created and committed in one
                    // transaction before any naming; 48 is passed on as the marker scale.
                    var newViewSections =
                        CreateElevationsByScopeBox(doc, floorPlan, scopeBox,
                            viewFamilyType.Id, 48)
                        .Where(x => x != null).ToList();
                    transaction.Commit();

                    // Names are matched to views by index. MakeScopeBoxViewList gives four names
                    // and CreateElevationsByScopeBox makes four views, so the counts differ only
                    // when some views came back null and were filtered out.
                    if (newViewSections.Count == elevationNames.Count)
                    {
                        var index = 0;
                        foreach (var viewSection in newViewSections)
                        {
                            // Each view gets its own naming and template transaction followed by a
                            // scope box transaction, so views are finished one at a time; index
                            // advances in step with the foreach.
                            transaction.Start("Set Parameters");
                            viewSection.Name = elevationNames[index];

                            var logItemElevation = new TaskLog
                            {
                                ElementId = viewSection.Id.ToString(),
                                ElementName = viewSection.Name,
                                ElementAction = ElementAction.CreateElevationView,
                                Status = Status.Success,
                            };
                            CYROREXLogger.Log(logItemElevation);

                            var logItemDefault = new TaskLog
                            {
                                ElementId = viewSection.Id.ToString(),
                                ElementName = viewSection.Name,
                                ElementAction = ElementAction.Empty,
                                Status = Status.Success,
                            };
                            CYROREXLogger.Log(logItemDefault);
                            
                            if (viewTemplate != null && viewTemplate.IsTemplate)
                            {
                                viewSection.ViewTemplateId = viewTemplate.Id;
                            }

                            var logItemTemplate = new TaskLog
                            {
                                ElementId = viewSection.Id.ToString(),
                                ElementName = viewSection.Name,
                                ElementAction = ElementAction.ViewTemplateApplied,
                                Status = Status.Success,
                            };
                            CYROREXLogger.Log(logItemTemplate);

                            transaction.Commit();

                            transaction.Start("Update scope box view parameter");
                            var scopeBoxParameter =
                                viewSection.get_Parameter(
                                    BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP);
                            // Unlike plans, a read-only scope box parameter here is logged with a
                            // note saying so.
                            if (!scopeBoxParameter.IsReadOnly)
                            {
                                scopeBoxParameter.Set(scopeBox.Id);
                                var logItem = new TaskLog
                                {
                                    ElementId = viewSection.Id.ToString(),
                                    ElementName = viewSection.Name,
                                    ElementAction = ElementAction.UpdateScopeBoxParameter,
                                    Status = Status.Success,
                                };
                                CYROREXLogger.Log(logItem);
                            }
                            else
                            {
                                var logItem = new TaskLog
                                {
                                    ElementId = viewSection.Id.ToString(),
                                    ElementName = viewSection.Name,
                                    ElementAction = ElementAction.UpdateScopeBoxParameter,
                                    Status = Status.Failed,
                                    Notes = "ScopeBox parameter is set to ReadOnly"
                                };
                                CYROREXLogger.Log(logItem);
                            }

                            transaction.Commit();
                            index++;
                            newViews.Add(viewSection);
                        }

                        // Parameter values are written for all elevations in one transaction after
                        // every view is named; each entry carries the scope box name and the view
                        // id.
                        if (cyrorexParameterSetter != null && cyrorexParameterSetter.Filters.Any())
                        {
                            transaction.Start("Set Parameters");
                            foreach (var newView in newViews)
                            {
                                foreach (var filter in cyrorexParameterSetter.Filters)
                                {
                                    var result = ParameterSetterUtil.SetParameter(newView, filter.ParameterName, filter.Input, out var paramTaskLogNotes);

                                    var log = new TaskLog
                                    {
                                        Name = scopeBox.Name,
                                        ElementId = newView.Id.ToString(),
                                        Status = result ? Status.Success : Status.Failed,
                                        ElementAction = ElementAction.SetParameter,
                                        Notes = "Parameter Name:" + filter.ParameterName + ". " + paramTaskLogNotes
                                    };

                                    CYROREXLogger.Log(log);
                                }
                            }
                            transaction.Commit();
                        }
                    }
                    else
                    {
                        // The markers and elevations committed above remain in the document when
                        // this is thrown, and the caller logs the failure for the pair.
                        throw new CYROREXException("Creating elevations failed.");
                    }
                }
                catch (CYROREXException e)
                {
                    // Only an open transaction is rolled back, and the exception then goes on
                    // unchanged to MakeScopeBoxViewList's handlers.
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    throw e;
                }
                catch (Exception e)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    throw e;
                }

            }

            return newViews;
        }


        /// <summary>
        /// Makes the two sections for a scope box, choosing the host plan as MakeElevationViews
        /// does but with no fallback. Creation, naming and templates share one transaction, and all
        /// sections are returned even when their count does not match the names; in that case they
        /// keep Revit's default names and are logged with a Failed Empty entry. Scope box
        /// parameters and parameter values follow in two more transactions.
        /// </summary>
        private List<Autodesk.Revit.DB.View> MakeSectionViews(Document doc, Element scopeBox,
            IList<string> sectionNames, ViewFamilyType viewFamilyType, View viewTemplate, CYROREXFilterSet cyrorexParameterSetter)
        {
            var newViews = new List<Autodesk.Revit.DB.View>();
            // The host plan is picked by level elevation nearest zero, as for elevations; it only
            // feeds the geometry helpers and is not tied to the level being processed.
            var floorPlan =
                new FilteredElementCollector(doc)
                .OfClass(typeof(ViewPlan))
                .WhereElementIsNotElementType()
                .OfType<ViewPlan>()
                .Where(p => !p.IsTemplate)
                .OrderBy(v => System.Math.Abs(0 - v.GenLevel.ProjectElevation))
                .FirstOrDefault();

            // No fallback plan is created here, so with no plan in the document the section step
            // fails for every pair.
            if (floorPlan == null)
            {
                throw new CYROREXException("Level to place section marker was not found.");
            }
            using (var transaction = new Transaction(doc))
            {
                try
                {
                    transaction.SetFailureHandling();
                    transaction.Start("Create Sections");
                    IList<ViewSection> newViewSections = CreateSectionsByScopeBox(doc, floorPlan, scopeBox, viewFamilyType.Id).Where(x => x != null).ToList();
                    // Views are added before naming, so the return value includes them whether or
                    // not names were applied.
                    newViews.AddRange(newViewSections);
                    // CreateSectionsByScopeBox returns two sections unless one is null, and
                    // MakeScopeBoxViewList passes two names.
                    if (newViewSections.Count == sectionNames.Count)
                    {
                        var index = 0;
                        foreach (var viewSection in newViewSections)
                        {
                            viewSection.Name = sectionNames[index];
                            var logItemSection = new TaskLog
                            {
                                ElementId = viewSection.Id.ToString(),
                                ElementName = viewSection.Name,
                                ElementAction = ElementAction.CreateSectionView,
                                Status = Status.Success,
                            };
                            CYROREXLogger.Log(logItemSection);

                            var logItemDefault = new TaskLog
                            {
                                ElementId = viewSection.Id.ToString(),
                                ElementName = viewSection.Name,
                                ElementAction = ElementAction.Empty,
                                Status = Status.Success,
                            };
                            CYROREXLogger.Log(logItemDefault);
                            index++;
                        }
                    }
                    else
                    {
                        // Unnamed sections still get a CreateSectionView success entry, while the
                        // Empty entry is marked Failed to show the naming was skipped.
                        foreach (var viewSection in newViewSections)
                        {
                            var logItemSection = new TaskLog
                            {
                                ElementId = viewSection.Id.ToString(),
                                ElementName = viewSection.Name,
                                ElementAction = ElementAction.CreateSectionView,
                                Status = Status.Success,
                            };
                            CYROREXLogger.Log(logItemSection);

                            var logItemDefault = new TaskLog
                            {
                                ElementId = viewSection.Id.ToString(),
                                ElementName = viewSection.Name,
                                ElementAction = ElementAction.Empty,
                                Status = Status.Failed,
                            };
                            CYROREXLogger.Log(logItemDefault);
                        }
                    }

                    // The template is applied to every section regardless of which naming branch
                    // ran.
                    foreach (var viewSection in newViewSections)
                    {
                        if (viewTemplate != null && viewTemplate.IsTemplate)
                        {
                            viewSection.ViewTemplateId = viewTemplate.Id;
                        }
                        var logItemTemplate = new TaskLog
                        {
                            ElementId = viewSection.Id.ToString(),
                            ElementName = viewSection.Name,
                            ElementAction = ElementAction.ViewTemplateApplied,
                            Status = Status.Success,
                        };
                        CYROREXLogger.Log(logItemTemplate);
                    }
                    transaction.Commit();


                    transaction.Start("Update scope box view parameter");
                    foreach (var view in newViewSections)
                    {
                        // The scope box is set wherever the parameter is writable, and the Success
                        // entry is written either way.
                        var scopeBoxParameter = view.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP);
                        if (!scopeBoxParameter.IsReadOnly)
                        {
                            scopeBoxParameter.Set(scopeBox.Id);
                        }
                        var logItem = new TaskLog
                        {
                            ElementId = view.Id.ToString(),
                            ElementName = view.Name,
                            ElementAction = ElementAction.UpdateScopeBoxParameter,
                            Status = Status.Success,
                        };
                        CYROREXLogger.Log(logItem);
                    }
                    transaction.Commit();

                    // Parameter values go onto every returned section, named or not, and each
                    // entry carries the scope box name and the view id.
                    if (cyrorexParameterSetter != null && cyrorexParameterSetter.Filters.Any())
                    {
                        transaction.Start("Set Parameters");
                        foreach (var newView in newViews)
                        {
                            foreach (var filter in cyrorexParameterSetter.Filters)
                            {
                                var result = ParameterSetterUtil.SetParameter(newView, filter.ParameterName, filter.Input, out var paramTaskLogNotes);

                                var log = new TaskLog
                                {
                                    Name = scopeBox.Name,
                                    ElementId = newView.Id.ToString(),
                                    Status = result ? Status.Success : Status.Failed,
                                    ElementAction = ElementAction.SetParameter,
                                    Notes = "Parameter Name:" + filter.ParameterName + ". " + paramTaskLogNotes
                                };

                                CYROREXLogger.Log(log);
                            }
                        }
                        transaction.Commit();
                    }
                }
                catch (CYROREXException e)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    throw e;
                }
                catch (Exception e)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    throw e;
                }
            }

            return newViews;
        }

        /// <summary>
        /// Creates one 3D view from the scope box through ViewCreation.CreateElement3DView with the
        /// given crop offset, then names it, applies the template, sets the scope box parameter and
        /// writes parameter values, with creation and each later step in its own committed
        /// transaction. No level is involved, so the view depends only on the scope box and the
        /// family type.
        /// </summary>
        private Autodesk.Revit.DB.View Make3DViews(Autodesk.Revit.DB.Document doc, Element scopeBox,
            string uniqueName, ViewFamilyType viewFamilyType, View viewTemplate, double cropOffset, CYROREXFilterSet cyrorexParameterSetter)
        {
            Autodesk.Revit.DB.View newView = null;

            using (var transaction = new Transaction(doc))
            {
                try
                {
                    transaction.SetFailureHandling();
                    transaction.Start("Create 3D View");
                    newView = ViewCreation.CreateElement3DView(scopeBox, viewFamilyType.Id, cropOffset);
                    if (newView == null)
                    {
                        throw new CYROREXException("Unable to create 3D view.");
                    }
                    newView.Name = uniqueName;

                    var logItemStandard3D = new TaskLog
                    {
                        ElementId = newView.Id.GetElementIdInteger().ToString(),
                        ElementName = newView.Name,
                        ElementAction = ElementAction.Create3DView,
                        Status = Status.Success,
                    };
                    CYROREXLogger.Log(logItemStandard3D);

                    var logItemDefault = new TaskLog
                    {
                        ElementId = newView.Id.GetElementIdInteger().ToString(),
                        ElementName = newView.Name,
                        ElementAction = ElementAction.Empty,
                        Status = Status.Success,
                    };
                    CYROREXLogger.Log(logItemDefault);

                    if (viewTemplate != null && viewTemplate.IsTemplate)
                    {
                        newView.ViewTemplateId = viewTemplate.Id;
                    }

                    var logItemTemplate = new TaskLog
                    {
                        ElementId = newView.Id.GetElementIdInteger().ToString(),
                        ElementName = newView.Name,
                        ElementAction = ElementAction.ViewTemplateApplied,
                        Status = Status.Success,
                    };
                    CYROREXLogger.Log(logItemTemplate);

                    transaction.Commit();

                    transaction.Start("Set scope box parameter");
                    var scopeBoxParameter =
                        newView.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP);
                    // A missing parameter is tolerated here as well as a read-only one; both give
                    // a Failed entry and the method goes on.
                    if (scopeBoxParameter is not null && !scopeBoxParameter.IsReadOnly)
                    {
                        scopeBoxParameter.Set(scopeBox.Id);
                        var logItem = new TaskLog
                        {
                            ElementId = newView.Id.GetElementIdInteger().ToString(),
                            ElementName = newView.Name,
                            ElementAction = ElementAction.UpdateScopeBoxParameter,
                            Status = Status.Success,
                        };
                        CYROREXLogger.Log(logItem);
                    }
                    else
                    {
                        var logItem = new TaskLog
                        {
                            ElementId = newView.Id.GetElementIdInteger().ToString(),
                            ElementName = newView.Name,
                            ElementAction = ElementAction.UpdateScopeBoxParameter,
                            Status = Status.Failed
                        };
                        CYROREXLogger.Log(logItem);
                    }
                    transaction.Commit();

                    if (cyrorexParameterSetter != null && cyrorexParameterSetter.Filters.Any())
                    {
                        transaction.Start("Set Parameters");
                        foreach (var filter in cyrorexParameterSetter.Filters)
                        {
                            var result = ParameterSetterUtil.SetParameter(newView, filter.ParameterName, filter.Input, out var paramTaskLogNotes);

                            // Parameter entries here identify the scope box rather than the new
                            // view.
                            var log = new TaskLog
                            {
                                ElementId = scopeBox.Id.ToString(),
                                ElementName = scopeBox.Name,
                                Status = result ? Status.Success : Status.Failed,
                                ElementAction = ElementAction.SetParameter,
                                Notes = "Parameter Name:" + filter.ParameterName + ". " + paramTaskLogNotes
                            };

                            CYROREXLogger.Log(log);
                        }
                        transaction.Commit();
                    }
                }
                catch (CYROREXException e)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    throw e;
                }
                catch (Exception e)
                {
                    if (transaction.HasStarted())
                    {
                        transaction.RollBack();
                    }
                    throw e;
                }
            }

            return newView;
        }


        /// <summary>
        /// Builds the scope box outline as a curve loop in the host plan, extrudes it to a solid
        /// and keeps its side faces. It then turns a direction vector by -90 degrees four times,
        /// each time placing an elevation marker on the side face whose normal is closest to that
        /// direction and creating one elevation from it. The four elevations come back in the order
        /// made, which is the order the caller names them in.
        /// </summary>
        private IList<Autodesk.Revit.DB.ViewSection> CreateElevationsByScopeBox(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ViewPlan levelPlan, Autodesk.Revit.DB.Element scopeBox, ElementId elevationViewTypeId, int scale = 48)
        {
            IList<ViewSection> sections = new List<ViewSection>();
            var defaultViewDirection = XYZUtil.RotateUnitVector2D(new XYZ(0, 1, 0), 0);
            var scopeBoxRectangleLoop = ViewCreation.MakeCurveLoopFromScopeBoxInPlanView(levelPlan, scopeBox);
            if (scopeBoxRectangleLoop == null)
            {
                throw new CYROREXException("Elevation curve loop failed.");
            }
            // A height of 1, one foot in Revit's internal units, is enough because only the side
            // faces and their normals are used; the top and bottom faces are dropped below.
            var solid = GeometryCreationUtilities.CreateExtrusionGeometry(
                new List<CurveLoop>()
                {
                scopeBoxRectangleLoop
                }, XYZ.BasisZ, 1);

            if (solid == default)
            {
                throw new CYROREXException("Solid Extrusion failed.");
            }

            // Faces whose normal is +Z or -Z are the top and bottom; what remains are the side
            // faces, four for a rectangular outline.
            var faces = solid.Faces.ToList().Where(f =>
            {
                var faceNormal = f.ComputeNormal(f.GetFaceCenter());
                return !faceNormal.IsAlmostEqualTo(XYZ.BasisZ) && !faceNormal.IsAlmostEqualTo(-XYZ.BasisZ);
            }).ToList();
            // The outline's rotation angle is passed to every marker.
            var angle = ViewUtil.FindAngleToRotate(scopeBoxRectangleLoop);
            var directionToMatchFaceNormal = XYZUtil.RotateUnitVector2D(defaultViewDirection, EvraVio.CYROREX.Core.Helpers.Math.Math.Angle2Rads(-90));
            for (var i = 0; i < 4; i++)
            {
                // The side face with the smallest angle to the current direction gets the marker,
                // and as the direction turns a different face can win each pass. A new marker is
                // made on every pass and its slot i is used, so pass 0 uses slot 0 and pass 3 uses
                // slot 3.
                var sectionMarker =
                    ViewCreation.CreateElevationMarkerAtFace(faces.OrderBy(f => f.ComputeNormal(f.GetFaceCenter()).AngleTo(directionToMatchFaceNormal)).FirstOrDefault(),
                        levelPlan, elevationViewTypeId, scale, angle)
                    ?? throw new CYROREXException("Elevation Marker creation failed.");
                var view = sectionMarker.CreateElevation(doc, levelPlan.Id, i);
                directionToMatchFaceNormal = XYZUtil.RotateUnitVector2D(directionToMatchFaceNormal, EvraVio.CYROREX.Core.Helpers.Math.Math.Angle2Rads(-90));
                sections.Add(view);
            }
            return sections;
        }

        /// <summary>
        /// Builds a solid from the scope box, reduces its side faces to one per horizontal
        /// direction, and cuts one section through the solid's centroid along each of the two face
        /// normals. Section sizes come from the horizontal edge lengths of the two faces and from
        /// the vertical edges of the first. It throws unless exactly two non-parallel side
        /// directions are found, which a box-shaped solid gives.
        /// </summary>
        private IList<ViewSection> CreateSectionsByScopeBox(Autodesk.Revit.DB.Document doc, ViewPlan plan, Element scopeBox, ElementId viewFamilyTypeId)
        {
            IList<ViewSection> views = new List<ViewSection>();
            // MakeCubeFromScopeBox builds the solid from the scope box and host plan, and a null
            // result stops here.
            var scopeBoxSolid = ViewCreation.MakeCubeFromScopeBox(plan, scopeBox);
            if (scopeBoxSolid == default)
            {
                throw new CYROREXException("Solid creation failed.");
            }
            var faces = scopeBoxSolid.Faces.ToList().Where(f =>
            {
                var faceNoraml = f.ComputeNormal(f.GetFaceCenter());
                return !faceNoraml.IsAlmostEqualTo(XYZ.BasisZ) && !faceNoraml.IsAlmostEqualTo(-XYZ.BasisZ);
            }).ToList();
            // Opposite faces have parallel normals, so a box's four side faces reduce to two, one
            // from each pair; which of the pair is kept depends on face order.
            IList<Face> majorFaces = new List<Face>();
            foreach (var face in faces)
            {
                if (!majorFaces.Any(x => x.FaceNormal().IsParallel(face.FaceNormal())))
                {
                    majorFaces.Add(face);
                }
            }

            // A count other than two, as from a solid whose sides run in more than two directions,
            // stops section creation.
            if (majorFaces.Count() != 2)
            {
                throw new CYROREXException("Section creation failed.");
            }

            // Both sections are given the solid's centroid, so they cross at the middle of the
            // scope box.
            var scopeBoxSolidCenter = scopeBoxSolid.ComputeCentroid();
            var face1 = majorFaces.FirstOrDefault();
            if (face1 == default)
            {
                throw new CYROREXException("Section creation failed.");
            }

            var face1Normal = face1.FaceNormal();
            // Depth and height stay at 1 when the loop has no edge of that kind.
            var face1Depth = 1.0;

            var face1Height = 1.0;

            var face1Curve = face1.GetEdgesAsCurveLoops().FirstOrDefault();
            if (face1Curve == default)
            {
                throw new CYROREXException("Section creation failed.");
            }

            // This walks the first edge loop of face1. Vertical edges set the height, and
            // non-vertical edges set the depth, whichever comes first.
            foreach (var curve in face1Curve)
            {
                // With no break, every matching edge overwrites the value, so the last horizontal
                // and last vertical edge in the loop decide; on a rectangular face both edges of a
                // pair have equal length, so the result is the same.
                if (!curve.Direction().IsParallel(XYZ.BasisZ))
                {
                    face1Depth = curve.Length;
                }
                else
                {
                    face1Height = curve.Length;
                }
            }

            var face2 = majorFaces[1];
            if (face2 == default)
            {
                throw new CYROREXException("Section creation failed.");
            }

            var face2Normal = face2.FaceNormal();
            var face2Depth = 1.0;
            var face2Curve = face2.GetEdgesAsCurveLoops().FirstOrDefault();
            if (face2Curve == default)
            {
                throw new CYROREXException("Section creation failed.");
            }

            // For face2 the first horizontal edge is taken and its height is never read; both
            // sections use face1's height.
            foreach (var curve in face2Curve)
            {
                if (!curve.Direction().IsParallel(XYZ.BasisZ))
                {
                    face2Depth = curve.Length;
                    break;
                }
            }
            // The two sections swap the horizontal lengths: for a box 30 by 20 and 12 high, with
            // face1's horizontal edge 30 and face2's 20, section1 gets 30, 12, 20 and section2
            // gets 20, 12, 30. Names are applied in this order, so E-W goes to the section along
            // face1's normal, whatever its compass direction.
            var section1 = ViewCreation.CreateSection(doc, viewFamilyTypeId, scopeBoxSolidCenter, face1Normal, face1Depth, face1Height, face2Depth);
            views.Add(section1);
            var section2 = ViewCreation.CreateSection(doc, viewFamilyTypeId, scopeBoxSolidCenter, face2Normal, face2Depth, face1Height, face1Depth);
            views.Add(section2);
            return views;
        }

        /// <summary>
        /// Hides Viewers-category elements in the given view whose bounding box in that view
        /// extends past the view's own bounding box. Plan-type views compare only X and Y, and
        /// other views compare all three axes. HideElements changes the document, so this must run
        /// inside an open transaction, as MakePlanViews does; any exception is swallowed and the
        /// view is then left unchanged.
        /// </summary>
        public static void HideSectionsAndViewsThatCrossViewBoundingBox(View view)
        {
            try
            {
                var hiddenSectionsAndViews = new List<ElementId>();
                // Passing null asks for the view's bounding box in model space, which is the limit
                // every marker is tested against.
                var outline = view.get_BoundingBox(null);
                var minPoint = outline.Min;
                var maxPoint = outline.Max;
                // The collector is scoped to the view, so only viewers visible in it are tested.
                var elementCollector = new FilteredElementCollector(view.Document, view.Id)
                    .WherePasses(new ElementCategoryFilter(BuiltInCategory.OST_Viewers))
                    .WhereElementIsNotElementType()
                    .ToElements().ToList();

                foreach (var element in elementCollector)
                {
                    var elementType = element.GetTypeId();
                    if (elementType == ElementId.InvalidElementId)
                    {
                        continue;
                    }

                    // Viewers whose type is not a ViewFamilyType, or whose family is Detail, stay
                    // visible.
                    if (view.Document.GetElement(elementType) is not ViewFamilyType viewFamilyType
                        || viewFamilyType.ViewFamily == ViewFamily.Detail)
                    {
                        continue;
                    }

                    var elementOutline = element.get_BoundingBox(view);

                    // FloorPlan, CeilingPlan, AreaPlan and EngineeringPlan views ignore Z. With
                    // view bounds from X 0 to 100, a marker spanning X 90 to 110 is hidden and one
                    // spanning 10 to 20 stays.
                    if (view.ViewType == Autodesk.Revit.DB.ViewType.FloorPlan || view.ViewType == Autodesk.Revit.DB.ViewType.CeilingPlan ||
                        view.ViewType == Autodesk.Revit.DB.ViewType.AreaPlan || view.ViewType == Autodesk.Revit.DB.ViewType.EngineeringPlan)
                    {
                        if (elementOutline.Max.X > maxPoint.X || elementOutline.Max.Y > maxPoint.Y ||
                            elementOutline.Min.X < minPoint.X || elementOutline.Min.Y < minPoint.Y)
                        {
                            hiddenSectionsAndViews.Add(element.Id);
                            continue;
                        }
                    }
                    else
                    {
                        if (elementOutline.Max.X > maxPoint.X || elementOutline.Max.Y > maxPoint.Y ||
                            elementOutline.Max.Z > maxPoint.Z || elementOutline.Min.X < minPoint.X ||
                            elementOutline.Min.Y < minPoint.Y || elementOutline.Min.Z < minPoint.Z)
                        {
                            hiddenSectionsAndViews.Add(element.Id);
                            continue;
                        }
                    }
                }

                if (!hiddenSectionsAndViews.Any())
                {
                    return;
                }

                // All collected ids are hidden in one call, made only when at least one was found.
                view.HideElements(hiddenSectionsAndViews);
            }
            catch (Exception)
            {
            }
        }
    }
}
