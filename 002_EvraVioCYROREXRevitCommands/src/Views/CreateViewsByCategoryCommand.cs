/*
 * Creates Revit views for each selected element from user view-creation settings: a floor plan, a
 * reflected ceiling plan, an elevation and a 3D view, each only when its setting asks for it.
 * Execute first runs SettingsPreprocessor, which validates the settings, resolves each view kind's
 * family type and template, and turns the selected unique ids into ElementRefined items.
 * MakeCategoryViewList then walks those items inside one transaction group and calls the per-kind
 * creators. Each creator commits its own chain of transactions: create and name, crop, rotate,
 * then set parameters. Results can be sorted by a parameter and are returned as input-to-output id
 * units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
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
using StorageType = Autodesk.Revit.DB.StorageType;

namespace EvraVio.CYROREX.Revit.Commands.Views
{
/// <summary>
/// Manual mode is needed because every creator method opens and commits its own Transaction, and
/// MakeCategoryViewList wraps those in a TransactionGroup.
/// </summary>
[TransactionAttribute(TransactionMode.Manual)]

public class CreateViewsByCategoryCommand : CYROREXExternalCommand
{
	/// <summary>
	/// Validates input in a fixed order and stops at the first problem: empty selection, wrong
	/// settings type, no chosen view kinds, then each chosen kind's family type. Each failure is
	/// logged and thrown as CYROREXException with Warning or Failed status. Returns the usable
	/// elements plus one (setting, family type, template) triple per view kind. A triple stays
	/// all-default when that kind isn't chosen, which is how MakeCategoryViewList knows to skip it.
	/// </summary>
	private (List<ElementRefined>, (ViewCreationSetting? PlanViewSettings, ViewFamilyType? PlanViewFamilyType, View? ViewTemplate), (ViewCreationSetting? RCPViewSettings, ViewFamilyType? RCPViewFamilyType, View? RCPViewTemplate), (ViewCreationSetting? ElevationViewSettings, ViewFamilyType? ElevationViewFamilyType, View? ElevationViewTemplate), (ViewCreationSetting? ThreeDViewSettings, ViewFamilyType? ThreeDViewFamilyType, View? ThreeDViewTemplate)) SettingsPreprocessor(Document doc, ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits)
	{
		if (cyrorexElementUnits == null || !cyrorexElementUnits.Any())
		{
			var log = new TaskLog();
			log.Status = Status.Warning;
			log.Notes = "No elements were selected.";
			CYROREXLogger.Log(log);
			throw new CYROREXException(Status.Warning, "No elements were selected.");
		}

		// Units can carry several ids each, and they are flattened. Two units naming the same id
		// therefore produce two entries, and that element is processed twice.
		var elementUniqueIds = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).ToList();
		if (elementUniqueIds == null || !elementUniqueIds.Any())
		{
			var log = new TaskLog();
			log.Status = Status.Warning;
			log.Notes = "No elements were selected.";
			CYROREXLogger.Log(log);
			throw new CYROREXException(Status.Warning, "No elements were selected.");
		}

		if (taskSettings is not ViewCreationSettings factorySetting)
		{
			var log = new TaskLog();
			log.Status = Status.Failed;
			log.Notes = "Setting are invalid.";
			CYROREXLogger.Log(log);
			throw new CYROREXException(Status.Failed, "Setting are invalid.");
		}

		// Only settings with MakeView set count. If none are set there is nothing to create, and
		// the run stops with a warning.
		var viewSettingsToUse = factorySetting.AllViewCreationSettings.Where(x => x.MakeView).ToList();
		if (factorySetting is null || !viewSettingsToUse.Any())
		{
			var log = new TaskLog();
			log.Status = Status.Warning;
			log.Notes = "No view type settings were chosen.";
			CYROREXLogger.Log(log);
			throw new CYROREXException(Status.Warning, "No view type settings were chosen.");
		}

		((ViewCreationSetting? PlanViewSettings, ViewFamilyType? PlanViewFamilyType, View? ViewTemplate) planViewSettings, (ViewCreationSetting? RCPViewSettings, ViewFamilyType? RCPViewFamilyType, View? RCPViewTemplate) rcpViewSettings, (ViewCreationSetting? ElevationViewSettings, ViewFamilyType? ElevationViewFamilyType, View? ElevationViewTemplate) elevationViewSettings, (ViewCreationSetting? ThreeDViewSettings, ViewFamilyType? ThreeDViewFamilyType, View? ThreeDViewTemplate) threeDViewSettings) = (default, default, default, default);

		// Only the first plan setting with MakeView is used, and any further plan entries are
		// ignored. The same first-match rule holds for the RCP, elevation and 3D lookups below.
		var planSettings = factorySetting.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == EvraVio.CYROREX.Model.Enums.ViewType.Plan);
		if (planSettings != null)
		{
			// A missing id, an id not found in the document, or an element that isn't a
			// ViewFamilyType all end up null and fail the run.
			var planViewFamilyTypeUnitySelected = planSettings.ViewFamilyTypeId != null ? doc.GetElement(planSettings.ViewFamilyTypeId) as ViewFamilyType : null;
			if (planViewFamilyTypeUnitySelected == null)
			{
				var log = new TaskLog();
				log.Status = Status.Failed;
				log.Notes = "Plan view family type selected is invalid.";
				CYROREXLogger.Log(log);
				throw new CYROREXException(Status.Failed, "Plan view family type selected is invalid.");
			}

			// The chosen type must belong to the Revit view family that
			// ViewTypeToRevitViewFamilyName maps the setting's ViewType to. A plan setting
			// pointing at an elevation family type is therefore rejected here, before anything is
			// created.
			if (!planViewFamilyTypeUnitySelected.FamilyName.Equals(planSettings.ViewType.ViewTypeToRevitViewFamilyName()))
			{
				var log = new TaskLog();
				log.ElementAction = ElementAction.CreatePlanView;
				log.Status = Status.Failed;
				log.Notes = "View family type is not valid to create " + planSettings.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s";
				CYROREXLogger.Log(log);
				throw new CYROREXException(Status.Failed, "View family type is not valid to create " + planSettings.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
			}

			// The template is looked up but not checked. An id that resolves to nothing or to a
			// non-View gives null, and the creators apply a template only when it is a real
			// template view.
			planViewSettings = (planSettings, planViewFamilyTypeUnitySelected, doc.GetElement(planSettings.ViewTemplate) as View);
		}


		var rcpSettings = factorySetting.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == EvraVio.CYROREX.Model.Enums.ViewType.ReflectedCeilingPlan);
		if (rcpSettings != null)
		{
			var rcpViewFamilyTypeUnitySelected = rcpSettings.ViewFamilyTypeId != null ? doc.GetElement(rcpSettings.ViewFamilyTypeId) as ViewFamilyType : null;
			if (rcpViewFamilyTypeUnitySelected == null)
			{
				var log = new TaskLog();
				log.Status = Status.Failed;
				log.Notes = "Plan view family type selected is invalid.";
				CYROREXLogger.Log(log);
				throw new CYROREXException(Status.Failed, "Plan view family type selected is invalid.");
			}

			if (!rcpViewFamilyTypeUnitySelected.FamilyName.Equals(rcpSettings.ViewType.ViewTypeToRevitViewFamilyName()))
			{
				var log = new TaskLog();
				log.ElementAction = ElementAction.CreatePlanView;
				log.Status = Status.Failed;
				log.Notes = "View family type is not valid to create " + rcpSettings.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s";
				CYROREXLogger.Log(log);
				throw new CYROREXException(Status.Failed, "View family type is not valid to create " + rcpSettings.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
			}

			rcpViewSettings = (rcpSettings, rcpViewFamilyTypeUnitySelected, doc.GetElement(rcpSettings.ViewTemplate) as View);
		}


		var elevationSettings = factorySetting.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == EvraVio.CYROREX.Model.Enums.ViewType.Elevation);
		if (elevationSettings != null)
		{
			var elevationFamilyType = elevationSettings.ViewFamilyTypeId != null ? doc.GetElement(elevationSettings.ViewFamilyTypeId) as ViewFamilyType : null;
			if (elevationFamilyType == null)
			{
				var log = new TaskLog();
				log.Status = Status.Failed;
				log.Notes = "Elevation view family type selected is invalid.";
				CYROREXLogger.Log(log);
				throw new CYROREXException(Status.Failed, "Elevation view family type selected is invalid.");
			}

			if (!elevationFamilyType.FamilyName.Equals(elevationSettings.ViewType.ViewTypeToRevitViewFamilyName()))
			{
				var log = new TaskLog();
				log.ElementAction = ElementAction.NameChanged;
				log.Status = Status.Failed;
				log.Notes = "View family type is not valid to create " + elevationSettings.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s";
				CYROREXLogger.Log(log);
				throw new CYROREXException(Status.Failed, "View family type is not valid to create " + elevationSettings.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
			}

			var elevationViewTemplate = elevationSettings != null ? doc.GetElement(elevationSettings.ViewTemplate) as View : null;
			elevationViewSettings = (elevationSettings, elevationFamilyType, elevationViewTemplate);
		}


		var threeDSettings = factorySetting.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == EvraVio.CYROREX.Model.Enums.ViewType.ThreeD);
		if (threeDSettings != null)
		{
			var familyTypeToUse = threeDSettings.ViewFamilyTypeId != null ? doc.GetElement(threeDSettings.ViewFamilyTypeId) as ViewFamilyType : null;
			if (familyTypeToUse == null)
			{
				var log = new TaskLog();
				log.Status = Status.Failed;
				log.Notes = "Elevation view family type selected is invalid.";
				CYROREXLogger.Log(log);
				throw new CYROREXException(Status.Failed, "Elevation view family type selected is invalid.");
			}

			if (!familyTypeToUse.FamilyName.Equals(threeDSettings.ViewType.ViewTypeToRevitViewFamilyName()))
			{
				var log = new TaskLog();
				log.ElementAction = ElementAction.NameChanged;
				log.Status = Status.Failed;
				log.Notes = "View family type is not valid to create " + threeDSettings.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s";
				CYROREXLogger.Log(log);
				throw new CYROREXException(Status.Failed, "View family type is not valid to create " + threeDSettings.ViewType.ViewTypeToRevitViewFamilyName().ToLower() + "s");
			}

			var viewTemplateToUse = threeDSettings != null ? doc.GetElement(threeDSettings.ViewTemplate) as View : null;
			threeDViewSettings = (threeDSettings, familyTypeToUse, viewTemplateToUse);
		}


		// Element problems don't stop the run. Each unresolvable id, or element without a bounding
		// box, is logged and skipped, and only an empty result throws.
		var elementsRefined = new List<ElementRefined>();
		foreach (var uniqueId in elementUniqueIds)
		{
			var element = doc.GetElement(uniqueId);

			if (element == null)
			{
				var log = new TaskLog
				{
					ElementId = uniqueId,
					ElementName = ""
				};
				log.Status = Status.Failed;
				log.Notes = "Element Invalid.";
				CYROREXLogger.Log(log);
				continue;
			}

			// get_BoundingBox(null) asks for the model bounding box. Elements with none are
			// dropped, except assembly instances, which are kept and later handled through
			// ElementRefined.ElementBoundingBox.
			if (element.get_BoundingBox(null) == null && element is not AssemblyInstance)
			{
				var log = new TaskLog
				{
					ElementId = uniqueId,
					ElementName = ""
				};
				log.Status = Status.Failed;
				log.Notes = "Element boundingBox Invalid.";
				CYROREXLogger.Log(log);
				continue;
			}

			var elementRefined = new ElementRefined(doc, element);
			elementsRefined.Add(elementRefined);
		}

		if (!elementsRefined.Any())
		{
			var log = new TaskLog();
			log.Status = Status.Failed;
			log.Notes = "No elements selected are valid.";
			CYROREXLogger.Log(log);
			throw new CYROREXException(Status.Failed, "No elements selected are valid.");
		}

		// Items are returned by position, and Execute reads them as Item1 to Item5 in this order.
		return (elementsRefined, planViewSettings, rcpViewSettings, elevationViewSettings, threeDViewSettings);
	}

    /// <summary>
    /// Entry point: runs preprocessing and view creation against the active document, then reports
    /// 100 percent. Returns one unit per processed element, with that element's unique id as input
    /// and the ids of every view made for it as output. An element whose views all failed still
    /// appears, with an empty output list.
    /// </summary>
    public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> selectedElementLists, Action<int> updateProgressBar)
    {
        try
        {
        var result = SettingsPreprocessor(RevitState.Document, taskSettings, selectedElementLists);

        var outputElementUnits = MakeCategoryViewList(RevitState.Document, result.Item1, result.Item2, result.Item3, result.Item4, result.Item5, updateProgressBar)
            .Select(e => new CYROREXElementUnit
            {
                InputUniqueIds = new List<string> { e.Element.UniqueId },
                OutputUniqueIds = e.Views.Select(v => v.UniqueId).ToList()
            }).ToList();

        updateProgressBar(100);
        return outputElementUnits;

        }
        catch (CYROREXException exception)
        {
            // Expected failures are rethrown with the same message but always with Failed status,
            // including those the preprocessor raised as Warning.
            throw new CYROREXException(Status.Failed, exception.Message);
        }
        catch (Exception exception)
        {
            // Any other exception is logged with its full text, including the stack trace, before
            // being rethrown.
            var log = new TaskLog();
            log.Status = Status.Failed;
            log.Notes = exception.ToString();
            CYROREXLogger.Log(log);
            throw exception;
        }
    }

	/// <summary>
	/// Builds every requested view for each element inside one TransactionGroup, which is
	/// assimilated at the end so the run merges into a single transaction. Per element the order is
	/// plan, RCP, elevation, 3D. Each step's expected failure is logged and skipped, while an
	/// unexpected exception in the plan, RCP or elevation step ends the whole loop. Returns
	/// (element, views) pairs in input order unless sorting is enabled.
	/// </summary>
	private List<(Element Element, List<View> Views)> MakeCategoryViewList(Document doc, List<ElementRefined> elementsToCreateViews, (ViewCreationSetting? PlanViewSettings, ViewFamilyType? PlanViewFamilyType, View? ViewTemplate) planViewSettings, (ViewCreationSetting? RCPViewSettings, ViewFamilyType? RCPViewFamilyType, View? RCPViewTemplate) rcpViewSettings, (ViewCreationSetting? ElevationViewSettings, ViewFamilyType? ElevationViewFamilyType, View? ElevationViewTemplate) elevationViewSettings, (ViewCreationSetting? ThreeDViewSettings, ViewFamilyType? ThreeDViewFamilyType, View? ThreeDViewTemplate) threeDViewSettings, Action<int> updateProgressBar)
	{
		// The names of all views already in the document seed the name check. Each name chosen
		// below is appended, so later checks in this run see it too.
		var existingViewNames = ElementCollector.CollectAllViewsInDocument(doc).Select(x => x.Name).ToList();

		var outputElements = new List<(Element Element, List<View> Views)>();
		var progress = 0;
		// Integer division keeps the loop within roughly 0 to 90, and Execute's final call jumps
		// to 100. With 7 elements the step is 12 and the bar ends at 84. With more than 90
		// elements the step is 0, and the bar stays at 0 until the end.
		var progressDivisor = (elementsToCreateViews == null || !elementsToCreateViews.Any())
			? 0
			: 90 / elementsToCreateViews.Count;

		updateProgressBar(progress);
		// Disposing the group without reaching Assimilate discards everything created in this run.
		// That happens when an exception leaves the loop.
		using (var tx = new TransactionGroup(doc))
		{
			tx.Start("Create Views By Category");

			foreach (var elementRefined in elementsToCreateViews)
			{
				progress += progressDivisor;
				updateProgressBar(progress);
				var views = new List<View>();
				// Reset for each element. It holds the last plan or RCP view created for this
				// element, and that view becomes the host plan for the elevation marker.
				View view = null;

				// The preprocessor fills either all three parts or none, so this test is true
				// exactly when plan views were requested.
				if (planViewSettings.PlanViewSettings != null || planViewSettings.PlanViewFamilyType != null || planViewSettings.ViewTemplate != null)
				{
					var levelViewSettings = planViewSettings.PlanViewSettings;
					var viewFamilyType = planViewSettings.PlanViewFamilyType;
					var viewTemplate = planViewSettings.ViewTemplate;
				
					var uniqueViewName = levelViewSettings.ViewNaming.GetSettingString(elementRefined.Element);
					// Returns the name to use, checked against existingViewNames.
					// hadIllegalCharacters reports whether prohibited characters were stripped, so
					// the change can be logged as a warning.
					var uniqueViewNameHadIllegalChars = ViewUtil.GetUniqueViewName(uniqueViewName, existingViewNames, out var hadIllegalCharacters);

					// The name is reserved before creation is attempted, so even a failed plan
					// keeps its name in the list for later checks.
					existingViewNames.Add(uniqueViewNameHadIllegalChars);
					if (hadIllegalCharacters)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Element.Name,
							ElementAction = ElementAction.CreatePlanView
						};
						log.Status = Status.Warning;
						log.Notes = $"View name '{uniqueViewName}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. " +
						            $"New name: '{uniqueViewNameHadIllegalChars}'";
						CYROREXLogger.Log(log);
					}

					// A CYROREXException here is an expected per-view failure: it is logged, and
					// the element moves on to its next view kind. Any other exception is logged,
					// wrapped and rethrown, which ends the whole run.
					try
					{
						view = CreatePlanViewByElement(doc, elementRefined, uniqueViewNameHadIllegalChars, 
							viewFamilyType.Id, viewTemplate, levelViewSettings.GetCropOffsetTupleClockWise(), levelViewSettings.ParameterSetter, 
							levelViewSettings.IsOrientationEnabled, levelViewSettings.SelectedViewOrientation);
						if (view == null)
						{
							throw new CYROREXException("View plan failed");
						}
						views.Add(view);
					}
					catch (CYROREXException exception)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Element.Name,
							ElementAction = ElementAction.CreatePlanView
						};
						log.Status = Status.Failed;
						log.Notes = exception.Message;
						CYROREXLogger.Log(log);
					}
					catch (Exception exception)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Element.Name,
							ElementAction = ElementAction.CreatePlanView
						};
						log.Status = Status.Failed;
						log.Notes = exception.ToString();
						CYROREXLogger.Log(log);
						throw new CYROREXException(Status.Failed, "9012" + exception.Message + exception.StackTrace);
					}
				}
				
				// Same flow as the plan branch, but using the RCP family type. If both are made,
				// view ends up holding the RCP, and that becomes the elevation host.
				if (rcpViewSettings.RCPViewSettings != null || rcpViewSettings.RCPViewFamilyType != null || rcpViewSettings.RCPViewTemplate != null)
				{
					var levelViewSettings = rcpViewSettings.RCPViewSettings;
					var viewFamilyType = rcpViewSettings.RCPViewFamilyType;
					var viewTemplate = rcpViewSettings.RCPViewTemplate;
				
					var uniqueViewName = levelViewSettings.ViewNaming.GetSettingString(elementRefined.Element);
					var uniqueViewNameHadIllegalChars = ViewUtil.GetUniqueViewName(uniqueViewName, existingViewNames, out var hadIllegalCharacters);

					existingViewNames.Add(uniqueViewNameHadIllegalChars);
					if (hadIllegalCharacters)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Element.Name,
							ElementAction = ElementAction.NameChanged
						};
						log.Status = Status.Warning;
						log.Notes = $"View name '{uniqueViewName}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. " +
						            $"New name: '{uniqueViewNameHadIllegalChars}'";
						CYROREXLogger.Log(log);
					}

					try
					{
						view = CreatePlanViewByElement(doc, elementRefined, uniqueViewNameHadIllegalChars, viewFamilyType.Id, viewTemplate,
							levelViewSettings.GetCropOffsetTupleClockWise(), levelViewSettings.ParameterSetter, levelViewSettings.IsOrientationEnabled,
							levelViewSettings.SelectedViewOrientation);
						if (view == null)
						{
							throw new CYROREXException("View plan failed");
						}
						views.Add(view);
					}
					catch (CYROREXException exception)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Element.Name,
							ElementAction = ElementAction.CreatePlanView
						};
						log.Status = Status.Failed;
						log.Notes = exception.Message;
						CYROREXLogger.Log(log);
					}
					catch (Exception exception)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Element.Name,
							ElementAction = ElementAction.CreatePlanView
						};
						log.Status = Status.Failed;
						log.Notes = exception.ToString();
						CYROREXLogger.Log(log);
						throw new CYROREXException(Status.Failed, "9013" + exception.Message + exception.StackTrace);
					}
				}

				if (elevationViewSettings.ElevationViewSettings != null || elevationViewSettings.ElevationViewFamilyType != null ||
				    elevationViewSettings.ElevationViewTemplate != null)
				{
					var levelViewSettings = elevationViewSettings.ElevationViewSettings;
					var viewFamilyType = elevationViewSettings.ElevationViewFamilyType;
					var viewTemplate = elevationViewSettings.ElevationViewTemplate;

					var uniqueViewName = levelViewSettings.ViewNaming.GetSettingString(elementRefined.Element);
					var uniqueViewNameHadIllegalChars = ViewUtil.GetUniqueViewName(uniqueViewName, existingViewNames, out var hadIllegalCharacters);

					existingViewNames.Add(uniqueViewNameHadIllegalChars);
					if (hadIllegalCharacters)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Element.Name,
							ElementAction = ElementAction.NameChanged
						};
						log.Status = Status.Warning;
						log.Notes = $"View name '{uniqueViewName}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. New name: '{uniqueViewNameHadIllegalChars}'";
						CYROREXLogger.Log(log);
					}

					try
					{
						// Picks the host plan for the elevation marker: the plan or RCP made for
						// this element, or else the first existing view whose GenLevel is the
						// element's level. If neither exists, the elevation is skipped with a
						// logged failure.
						var planView = view ?? new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().Where(x => x.GenLevel != null).ToList()
							.FirstOrDefault(x => x.GenLevel.Id.Equals(elementRefined.LevelId));
						if (planView == null)
						{
							throw new CYROREXException("View to place elevation could not be found.");
						}

						// A null result from MakeElevationViews is turned into an expected
						// failure, so it is logged like the other failures.
						views.Add(MakeElevationViews(doc, elementRefined, uniqueViewNameHadIllegalChars, viewFamilyType.Id, viewTemplate,
							levelViewSettings.GetCropOffsetTupleClockWise(), planView, levelViewSettings.ParameterSetter, levelViewSettings.IsOrientationEnabled, levelViewSettings.SelectedViewOrientation, levelViewSettings.ElevationMarkerOffset) ?? throw new CYROREXException("Elevation view failed."));
					}
					catch (CYROREXException exception)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Element.Name,
							ElementAction = ElementAction.NameChanged
						};
						log.Status = Status.Failed;
						log.Notes = exception.Message;
						CYROREXLogger.Log(log);
					}
					catch (Exception exception)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Element.Name,
							ElementAction = ElementAction.NameChanged
						};
						log.Status = Status.Failed;
						log.Notes = exception.ToString();
						CYROREXLogger.Log(log);
						throw new CYROREXException(Status.Failed, "9014" + exception.Message + exception.StackTrace);
					}
				}

				if (threeDViewSettings.ThreeDViewSettings != null || threeDViewSettings.ThreeDViewFamilyType != null || threeDViewSettings.ThreeDViewTemplate != null)
				{
					var levelViewSettings = threeDViewSettings.ThreeDViewSettings;
					var viewFamilyType = threeDViewSettings.ThreeDViewFamilyType;
					var viewTemplate = threeDViewSettings.ThreeDViewTemplate;

					var uniqueViewName = levelViewSettings.ViewNaming.GetSettingString(elementRefined.Element);
					// Unlike the other kinds, the 3D name is added to existingViewNames only after
					// the view is created. A failed 3D view's name is not recorded.
					var uniqueViewNameHadIllegalChars = ViewUtil.GetUniqueViewName(uniqueViewName, existingViewNames, out var hadIllegalCharacters);

					if (hadIllegalCharacters)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Name,
							ElementAction = ElementAction.Create3DView
						};
						log.Status = Status.Warning;
						log.Notes = $"View name '{uniqueViewName}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. New name: '{uniqueViewNameHadIllegalChars}'";
						CYROREXLogger.Log(log);
					}

					try
					{
						var threeDView = Create3DView(doc, elementRefined.Element, uniqueViewNameHadIllegalChars, viewFamilyType, viewTemplate,
							levelViewSettings.GetCropOffsetTupleClockWise(), levelViewSettings.ParameterSetter, levelViewSettings.IsOrientationEnabled, levelViewSettings.SelectedViewOrientation);
						if (threeDView == null)
						{
							throw new CYROREXException("3D view failed");
						}
						existingViewNames.Add(uniqueViewNameHadIllegalChars);
						views.Add(threeDView);
					}
					catch (CYROREXException exception)
					{
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Name,
							ElementAction = ElementAction.Create3DView
						};
						log.Status = Status.Failed;
						log.Notes = exception.Message;
						CYROREXLogger.Log(log);
					}
					catch (Exception exception)
					{
						// Unexpected 3D failures are only logged, and the loop moves on to the
						// next element instead of stopping.
						var log = new TaskLog
						{
							ElementId = elementRefined.Element.Id.ToString(),
							ElementName = elementRefined.Name,
							ElementAction = ElementAction.Create3DView
						};
						log.Status = Status.Failed;
						log.Notes = exception.ToString();
						CYROREXLogger.Log(log);
					}
				}
				
				// Every element gets an entry, even with an empty view list, so Execute still
				// reports it as an input.
				outputElements.Add((elementRefined.Element, views));
			}

			tx.Assimilate();
		}
		
		// Sorting runs when either the elevation or the plan setting enables it. Whenever
		// elevation settings exist, their option and parameter name are used. Plan settings are
		// used only when no elevation views were requested.
		if (elevationViewSettings.ElevationViewSettings is { IsSortingOutputEnabled: true } ||
		    planViewSettings.PlanViewSettings is { IsSortingOutputEnabled: true })
		{
			return elevationViewSettings.ElevationViewSettings == null
				? SortViewsBasedOnSettings(outputElements, planViewSettings.PlanViewSettings.SelectedViewSortingOption, planViewSettings.PlanViewSettings.SelectedSortingParameterName)
				: SortViewsBasedOnSettings(outputElements, elevationViewSettings.ElevationViewSettings.SelectedViewSortingOption, elevationViewSettings.ElevationViewSettings.SelectedSortingParameterName);
		}

		return outputElements;
	}
	
	/// <summary>
	/// Sorts the pairs by the value of a named parameter on each source element. Each value is
	/// stripped to letters and digits and split into text and number runs, which
	/// AlphaNumericComparer orders. Descending order is the ascending order reversed. If any
	/// element lacks the value, a failure is logged and the input is returned unchanged.
	/// </summary>
	private List<(Element Element, List<View> Views)> SortViewsBasedOnSettings(List<(Element Element, List<View> Views)> initialInput, ViewSortingOption viewSortingOption, string parameterName)
	{
		var initialInputWithParameterValue = new List<(Element Element, List<View> Views, string ParameterValue)>();
		foreach(var tuple in initialInput)
		{
			// An empty string covers a null element, a missing parameter, an empty value and
			// StorageType.None.
			string parameterValue = GetParameterValue(tuple.Element, parameterName);
			if (string.IsNullOrEmpty(parameterValue))
			{
				var log = new TaskLog
				{
					ElementId = "-1",
					ElementName = "All",
					ElementAction = ElementAction.SortingViews
				};
				log.Status = Status.Failed;
				log.Notes = "Sorting Views Failed, parameter not found in family";
				CYROREXLogger.Log(log);
				return initialInput;
			}

			// Every character except ASCII letters and digits is removed. For example, "A-10"
			// becomes "A10" and "Rm 2.5" becomes "Rm25".
			var regexPattern = "[^a-zA-Z0-9]";
			var cleanedParameterString = Regex.Replace(parameterValue, regexPattern, string.Empty);

			initialInputWithParameterValue.Add((tuple.Element, tuple.Views, cleanedParameterString));
		}

		List<(Element Element, List<View> Views, string ParameterValue)> sortedInputList;
		if (viewSortingOption == ViewSortingOption.NameAscending)
		{
			sortedInputList = initialInputWithParameterValue.OrderBy(s => ExtractAlphaNumericParts((s.ParameterValue)), new AlphaNumericComparer()).ToList();
		}
		else
		{
			// Reverse is applied after OrderBy to the whole list, so elements with equal keys also
			// come out in reverse of their input order.
			sortedInputList = initialInputWithParameterValue.OrderBy(s => ExtractAlphaNumericParts((s.ParameterValue)), new AlphaNumericComparer()).Reverse().ToList();
		}

		var output = new List<(Element Element, List<View> Views)>();
		foreach (var tuple in sortedInputList)
		{
			output.Add((tuple.Element, tuple.Views));
		}

		var log2 = new TaskLog
		{
			ElementId = "-1",
			ElementName = "All",
			ElementAction = ElementAction.SortingViews
		};
		log2.Status = Status.Success;
		log2.Notes = "";
		CYROREXLogger.Log(log2);
		return output;
	}
	
	/// <summary>
	/// Splits a string into alternating runs of non-digits and digits. Text runs yield (text, 0)
	/// and digit runs yield (null, number); for example, "B12C" gives ("B",0), (null,12), ("C",0).
	/// A digit run too large for int fails TryParse and is yielded as text with 0.
	/// </summary>
	private static IEnumerable<(string, int)> ExtractAlphaNumericParts(string input)
	{
		var matches = Regex.Matches(input, @"([^\d]+|\d+)");
		foreach (Match match in matches)
		{
			if (int.TryParse(match.Value, out int number))
			{
				yield return (null, number); 
			}
			else
			{
				yield return (match.Value, 0); 
			}
		}
	}
	
	/// <summary>
	/// Reads a parameter as a string according to its storage type: integers and doubles as number
	/// text, strings as stored, and element ids through AsValueString. Returns empty for a null
	/// element, an unknown name or StorageType.None.
	/// </summary>
	public static string GetParameterValue(Element element, string parameterName)
	{
		if (element == null)
			return string.Empty;
		var parameter = element.LookupParameter(parameterName);
		if (parameter == null)
			return string.Empty;

		switch (parameter.StorageType)
		{
			case StorageType.None:
				return string.Empty;
			case StorageType.Integer:
				return parameter.AsInteger().ToString();
			case StorageType.Double:
				// AsDouble returns Revit internal units, and ToString formats them with the
				// current culture.
				return parameter.AsDouble().ToString();
			case StorageType.String:
				return parameter.AsString();
			case StorageType.ElementId:
				return parameter.AsValueString();
			default:
				return string.Empty;
		}
	}

	#region CreatingViews

	/// <summary>
	/// Makes one plan on the element's level using the given family type, whose plan kind decides
	/// what ViewPlan.Create produces. The steps run as separate commits on one Transaction: create,
	/// name and template; crop; rotate; annotation crop; parameters. If a step throws, only a
	/// transaction still open is rolled back, and the earlier steps stay committed within the
	/// caller's group.
	/// </summary>
	private View CreatePlanViewByElement(Document doc, ElementRefined elementRefined, string uniqueName, ElementId viewFamilyTypeId, View viewTemplate, (double Top, double Right, double Bot, double Left) viewCropOffset, CYROREXFilterSet cyrorexParameterSetter, bool isOrientationEnabled, ViewOrientationEnum viewOrientation)
	{
		ViewPlan viewPlan = null;
		using (var tx = TransactionUtilities.SetFailureHandling(new Transaction(doc)))
		{
			try
			{
				tx.Start("Create Plan View");
				viewPlan = ViewPlan.Create(doc, viewFamilyTypeId, elementRefined.LevelId);
				if (viewPlan == null)
				{
					throw new CYROREXException("View Plan Failed");
				}

				// Revit throws when a view name is already in use. The generic catch below wraps
				// that, and the caller then logs it as a failed view.
				viewPlan.Name = uniqueName;
				var taskLog = new TaskLog
				{
					ElementId = viewPlan.Id.ToString(),
					ElementName = viewPlan.Name
				};
				taskLog.Status = Status.Success;
				taskLog.ElementAction = ElementAction.CreatePlanView;
				CYROREXLogger.Log(taskLog);
				
				// The template is applied only when the view really is a template; a normal view
				// passed here is ignored.
				if (viewTemplate != null && viewTemplate.IsTemplate)
				{
					viewPlan.ViewTemplateId = viewTemplate.Id;
				}

				var templateLog = new TaskLog
				{
					ElementId = viewPlan.Id.ToString(),
					ElementName = viewPlan.Name
				};
				templateLog.Status = Status.Success;
				templateLog.ElementAction = ElementAction.ViewTemplateApplied;
				CYROREXLogger.Log(templateLog);

				tx.Commit();

				// The crop shape is set before rotation, and RotateView then turns the crop box
				// element so the crop follows the element's orientation.
				tx.Start("Set Crop Box");
				SetCropBox(elementRefined, viewPlan, viewCropOffset);
				tx.Commit();

				// CropBox is read after the crop commit, so the rotation pivot is the center of
				// the crop just set.
				var cropBox = viewPlan.CropBox;
				if (cropBox == null)
				{
					throw new CYROREXException("View did not have a bounding box");
				}

				var cropBoxElement = GetViewCropBox(viewPlan);
				if (cropBoxElement == null)
				{
					throw new CYROREXException("View did not have a crop box");
				}

				tx.Start("Rotate");
				RotateView(doc, elementRefined, viewPlan, null, cropBox, cropBoxElement, isOrientationEnabled, viewOrientation, 0, viewCropOffset);
				tx.Commit();

				tx.Start("Adjust Annotation Crop");
				CreateViewsByRoomCommand.AdjustViewAnnotationCrop(viewPlan);
				tx.Commit();

				// Each filter sets one parameter on the new view. Failures are logged per
				// parameter and don't stop the other parameters or the view.
				if (cyrorexParameterSetter != null && cyrorexParameterSetter.Filters.Any())
				{
					tx.Start("Set Parameters");
					foreach (var cyrorexFilter in cyrorexParameterSetter.Filters)
					{
						var isValid = ParameterSetterUtil.SetParameter(viewPlan, cyrorexFilter.ParameterName, cyrorexFilter.Input, out var message);

						var setParameterLog = new TaskLog
						{
							ElementId = viewPlan.Id.ToString(),
							ElementName = viewPlan.Name
						};
						setParameterLog.Status = isValid ? Status.Success : Status.Failed;
						setParameterLog.ElementAction = ElementAction.SetParameter;
						setParameterLog.Notes = "Parameter Name:" + cyrorexFilter.ParameterName + ". " + message;
						CYROREXLogger.Log(setParameterLog);
					}
					tx.Commit();
				}
			}
			catch (CYROREXException exception)
			{
				// Rolls back only a transaction that is still open. If the failure came after a
				// commit, the committed state stays.
				if (tx.HasStarted() && !tx.HasEnded())
					tx.RollBack();
				throw exception;
			}
			catch (Exception exception)
			{
				if (tx.HasStarted())
					tx.RollBack();
				throw new CYROREXException("Unexpected failure creating Plans:", exception);
			}
		}

		return viewPlan;
	}

	/// <summary>
	/// Creates one elevation by placing a marker in planView at a point derived from the element,
	/// then creating the elevation from the marker. Far clip, template, rotation, crop and
	/// parameters are then set in separate commits. The marker point and the far clip depend on the
	/// element kind and on whether orientation is enabled. Expected failures are rethrown as
	/// CYROREXException after rolling back any open step.
	/// </summary>
	public static View MakeElevationViews(Document doc, ElementRefined elementRefined, string uniqueName, ElementId viewFamilyTypeId, View viewTemplate, (double Top, double Right, double Bot, double Left) viewCropOffset, View planView, CYROREXFilterSet cyrorexParameterSetter, bool isOrientationEnabled, ViewOrientationEnum viewOrientation, double elevationMarkerOffset)
	{
		View elevation = null;

		// Default position is one unit out from the element's line midpoint along ElOrient. It is
		// used for anything not matched below, including walls when orientation is off.
		XYZ elevationMarkerPoint = elementRefined.LineMidpoint + elementRefined.ElOrient;
														  
		// For walls with orientation on, Exterior places the marker on the ElOrient side and
		// Interior on the opposite side, elevationMarkerOffset from the midpoint. A non-positive
		// offset is replaced by 1, so 0 puts the marker 1 unit out.
		if (isOrientationEnabled && elementRefined.Element is Wall wall)
		{
			var wallOrientation = wall.Orientation;
			var elevationMarkerDirection = viewOrientation == ViewOrientationEnum.Exterior
				? elementRefined.ElOrient 
				: elementRefined.ElOrient.Negate();
			if (elevationMarkerOffset <= 0)
				elevationMarkerOffset = 1;
			elevationMarkerPoint = elementRefined.LineMidpoint + (elevationMarkerDirection * elevationMarkerOffset);
		}
		else if (elementRefined.Element is FamilyInstance familyInstance)
		{
			// For family instances, the offset becomes the larger of the instance's width and
			// height as seen in planView, and the marker sits half that distance out. For example,
			// a 3 by 2 box gives offset 3 and a point 1.5 out. Without a box, the default point
			// and the passed offset are kept.
			var elementBoundingBox = BoundingBoxUtil.MakeBoundingBoxFromElements(planView, new List<Element>(){familyInstance});
			
			if(elementBoundingBox != null)
			{
				var height = elementBoundingBox.GetHeight();
				elevationMarkerOffset = Math.Max(elementBoundingBox.GetWidth(), height);
				elevationMarkerPoint =elementRefined.LineMidpoint + (elementRefined.ElOrient * (elevationMarkerOffset / 2));
			}
			
		}
		else if (elementRefined.Element is AssemblyInstance)
		{
			// Assemblies use the reverse sides from walls: Exterior is against ElOrient and
			// Interior along it, again with a minimum offset of 1.
			if (elementRefined.ElementBoundingBox != null)
			{
				var wallOrientation = elementRefined.ElOrient;
				var elevationMarkerDirection = viewOrientation == ViewOrientationEnum.Exterior
					? elementRefined.ElOrient.Negate()
					: elementRefined.ElOrient;
				if (elevationMarkerOffset <= 0)
					elevationMarkerOffset = 1;
				elevationMarkerPoint = elementRefined.LineMidpoint + (elevationMarkerDirection * elevationMarkerOffset);
				
			}
		}
		
		using (var tx = TransactionUtilities.SetFailureHandling(new Transaction(doc)))
		{
			try
			{
				tx.Start("Create elevation View");
				// The last argument is the view scale that ElevationMarker.CreateElevationMarker
				// takes.
				var marker = ElevationMarker.CreateElevationMarker(doc, viewFamilyTypeId, elevationMarkerPoint, 48);

				if (marker == null)
				{
					throw new CYROREXException("Create elevation failed. Elevation marker is invalid");
				}

				// Markers with room for more than one view get the elevation at index 1. A
				// single-view marker only has index 0.
				elevation = marker.MaximumViewCount != 1
					? marker.CreateElevation(doc, planView.Id, 1)
					: marker.CreateElevation(doc, planView.Id, 0);
				
				if (elevation == null)
				{
					throw new CYROREXException("Create elevation failed. Elevation is invalid");
				}

				elevation.Name = uniqueName;
				var taskLog = new TaskLog
				{
					ElementId = elevation.Id.ToString(),
					ElementName = elevation.Name
				};
				taskLog.Status = Status.Success;
				taskLog.ElementAction = ElementAction.NameChanged;
				CYROREXLogger.Log(taskLog);

				tx.Commit();

				tx.Start("Change far clip offset");
				// With orientation on, walls add their thickness, or a fixed 0.6 for curtain
				// walls, to the marker offset. Assemblies add their box size. Other kinds keep the
				// plain offset.
				if (isOrientationEnabled)
				{
					var elevationOffset = elevationMarkerOffset;
					if (elementRefined.Element is Wall wallElement)
					{
						var wallType = wallElement.WallType;
						if (wallType != null)
						{
							if (wallType.Kind == WallKind.Curtain)
							{
								elevationOffset = elevationMarkerOffset + 0.6;
							}
							else
							{
								elevationOffset = elevationMarkerOffset + wallType.Width;
							}
						}
					}else if (elementRefined.Element is AssemblyInstance)
					{

						// The box height is used when ElOrient is parallel to the Y axis, and its
						// width otherwise. For example, ElOrient (0,1,0), offset 1 and height 4
						// give a far clip of 5.
						var sizeToUse = elementRefined.ElOrient.IsParallel(XYZ.BasisY)
							? elementRefined.ElementBoundingBox.GetHeight()
							: elementRefined.ElementBoundingBox.GetWidth();
						
						elevationOffset = elevationMarkerOffset + sizeToUse;
					}

					elevation.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).Set(elevationOffset);
				}
				else if(elementRefined.Element is FamilyInstance familyInstance)
				{ 
						// Without orientation, a family instance clips at the offset alone. That
						// is the size computed above when its box was found, or the passed-in
						// value otherwise.
						var elevationOffset = elevationMarkerOffset;
						elevation.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).Set(elevationOffset);
				}
				else if (elementRefined.Element is AssemblyInstance)
				{
					var sizeToUse = elementRefined.ElOrient.IsParallel(XYZ.BasisY)
						? elementRefined.ElementBoundingBox.GetHeight()
						: elementRefined.ElementBoundingBox.GetWidth();
					var elevationOffset = elevationMarkerOffset + sizeToUse;
					elevation.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).Set(elevationOffset);
				}
				else
				{
					// Every other element kind clips at a fixed 2.0 internal units.
					elevation.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR).Set(2.0);
				}
				
				tx.Commit();
				tx.Start("Change View Template");
				if (viewTemplate != null && viewTemplate.IsTemplate)
				{
					elevation.ViewTemplateId = viewTemplate.Id;
				}
				
				var templateLog = new TaskLog
				{
					ElementId = elevation.Id.ToString(),
					ElementName = elevation.Name
				};
				templateLog.Status = Status.Success;
				templateLog.ElementAction = ElementAction.ViewTemplateApplied;
				CYROREXLogger.Log(templateLog);

				tx.Commit();
				
				// Unlike the plan, the elevation is rotated before its crop shape is set.
				var cropBox = elevation.CropBox;
				if (cropBox == null)
				{
					throw new CYROREXException("View did not have a bounding box");
				}

				var cropBoxElement = GetViewCropBox(elevation);
				if (cropBoxElement == null)
				{
					throw new CYROREXException("View did not have a crop box");
				}
				
				// For elevations, RotateView turns the marker rather than the crop box, and uses
				// elevationMarkerPoint as the pivot for family instances.
				tx.Start("Rotate");
				RotateView(doc, elementRefined, elevation, marker, cropBox, cropBoxElement, isOrientationEnabled, viewOrientation, elevationMarkerOffset, viewCropOffset, elevationMarkerPoint);
				tx.Commit();

				tx.Start("Set Crop Box");
				SetCropBox(elementRefined, elevation, viewCropOffset);
				tx.Commit();


				if (cyrorexParameterSetter != null && cyrorexParameterSetter.Filters.Any())
				{
					tx.Start("Set Parameters");
					foreach (var cyrorexFilter in cyrorexParameterSetter.Filters)
					{
						var isValid = ParameterSetterUtil.SetParameter(elevation, cyrorexFilter.ParameterName, cyrorexFilter.Input, out var message);
						
						var setParameterLog = new TaskLog
						{
							ElementId = elevation.Id.ToString(),
							ElementName = elevation.Name
						};
						setParameterLog.Status = isValid ? Status.Success : Status.Failed;
						setParameterLog.ElementAction = ElementAction.SetParameter;
						setParameterLog.Notes = "Parameter Name:" + cyrorexFilter.ParameterName + ". " + message;
						CYROREXLogger.Log(setParameterLog);
					}
					tx.Commit();
				}
			}
			catch (CYROREXException exception)
			{
				if (tx.HasStarted() && !tx.HasEnded())
					tx.RollBack();
				throw exception;
			}
			catch (Exception exception)
			{
				if (tx.HasStarted())
					tx.RollBack();
				throw new CYROREXException("Unexpected failure creating Elevation:", exception);
			}
		}

		return elevation;
	}

	/// <summary>
	/// Creates an isometric 3D view, names it and applies the template. If the element has a
	/// bounding box, it then fits a section box widened by the crop offsets, hides section box
	/// elements in the view, optionally aims the camera at a wall, and sets parameters. When no
	/// bounding box is found, it returns right after the first commit.
	/// </summary>
	private View Create3DView(Document doc, Element element, string uniqueName, ViewFamilyType viewFamilyType, View viewTemplate, (double Top, double Right, double Bot, double Left) viewCropOffset, CYROREXFilterSet cyrorexParameterSetter, bool isOrientationEnabled, ViewOrientationEnum viewOrientation)
	{
		using (var tx = TransactionUtilities.SetFailureHandling(new Transaction(doc)))
		{
			try
			{
				tx.Start("Create 3D View");
				var view3D = View3D.CreateIsometric(doc, viewFamilyType.Id);

				if (view3D == null)
				{
					throw new CYROREXException("Unable to create room plan view.");
				}

				view3D.Name = uniqueName;
				var taskLog = new TaskLog
				{
					ElementId = FamilyElementUtil.GetElementIdInteger(view3D.Id).ToString(),
					ElementName = view3D.Name
				};
				taskLog.ElementAction = ElementAction.Create3DView;
				taskLog.Status = Status.Success;
				CYROREXLogger.Log(taskLog);

				var taskLog2 = new TaskLog
				{
					ElementId = FamilyElementUtil.GetElementIdInteger(view3D.Id).ToString(),
					ElementName = view3D.Name
				};
				taskLog2.ElementAction = ElementAction.Empty;
				taskLog2.Status = Status.Success;
				CYROREXLogger.Log(taskLog2);

				if (viewTemplate != null && viewTemplate.IsTemplate)
				{
					view3D.ViewTemplateId = viewTemplate.Id;
				}

				var templateLog = new TaskLog
				{
					ElementId = FamilyElementUtil.GetElementIdInteger(view3D.Id).ToString(),
					ElementName = view3D.Name
				};
				templateLog.ElementAction = ElementAction.ViewTemplateApplied;
				templateLog.Status = Status.Success;
				CYROREXLogger.Log(templateLog);

				tx.Commit();
				var elementBoundingBox = ElementRefined.GetElementBoundingBox(element);

				if (elementBoundingBox == null)
				{
					return view3D;
				}
				
				var topCropOffset = viewCropOffset.Top;
				var rightCropOffset = viewCropOffset.Right;
				var botCropOffset = viewCropOffset.Bot;
				var leftCropOffset = viewCropOffset.Left;

				// Offsets are applied along the bounding box's own X and Y axes: top and right
				// push Max outward, bottom and left push Min outward, and Z is unchanged. For
				// example, with an identity transform and offsets (1, 2, 1, 2), Max moves by (2,
				// 1, 0) and Min by (-2, -1, 0).
				var topCropVector = elementBoundingBox.Transform.BasisY * topCropOffset;
				var rightCropVector = elementBoundingBox.Transform.BasisX * rightCropOffset;
				var botCropVector = elementBoundingBox.Transform.BasisY * botCropOffset;
				var leftCropVector = elementBoundingBox.Transform.BasisX * leftCropOffset;

				elementBoundingBox.Max += topCropVector + rightCropVector;
				elementBoundingBox.Min -= botCropVector + leftCropVector;

				tx.Start("Set Crop Box");
				view3D.SetSectionBox(elementBoundingBox);
				var taskLog3 = new TaskLog
				{
					ElementId = FamilyElementUtil.GetElementIdInteger(view3D.Id).ToString(),
					ElementName = view3D.Name
				};
				taskLog3.ElementAction = ElementAction.SetCropBox;
				taskLog3.Status = Status.Success;
				CYROREXLogger.Log(taskLog3);
				tx.Commit();

				// The section box outline in the new view is hidden once the box has been set.
				tx.Start("Hide Section Boxes");
				HideAllSectionBoxes(view3D);
				tx.Commit();

				// The camera changes only when orientation is enabled, and SetViewCamera itself
				// acts only on walls.
				if (isOrientationEnabled)
				{
					tx.Start("Set view camera");
					SetViewCamera(view3D, element, viewOrientation);
					tx.Commit();
				}

				if (cyrorexParameterSetter != null && cyrorexParameterSetter.Filters.Any())
				{
					tx.Start("Set Parameters");
					foreach (var cyrorexFilter in cyrorexParameterSetter.Filters)
					{
						var isValid = ParameterSetterUtil.SetParameter(view3D, cyrorexFilter.ParameterName, cyrorexFilter.Input, out var message);

						var setParameterLog = new TaskLog
						{
							ElementId = FamilyElementUtil.GetElementIdInteger(view3D.Id).ToString(),
							ElementName = view3D.Name
						};
						setParameterLog.Status = isValid ? Status.Success : Status.Failed;
						setParameterLog.ElementAction = ElementAction.SetParameter;
						setParameterLog.Notes = "Parameter Name:" + cyrorexFilter.ParameterName + ". " + message;
						CYROREXLogger.Log(setParameterLog);
					}

					tx.Commit();
				}

				return view3D;
			}
			catch (CYROREXException exception)
			{
				if (tx.HasStarted())
					tx.RollBack();
				throw exception;
			}
			catch (Exception exception)
			{
				if (tx.HasStarted())
					tx.RollBack();
				throw new CYROREXException("Unexpected failure creating 3d view:", exception);
			}
		}
	}

	/// <summary>
	/// Aims the 3D camera at a wall's midpoint from one side: 10 units back, shifted 2 units along
	/// the wall and 5 units up. Exterior negates the wall direction when the wall is not flipped,
	/// and other orientations negate it when it is flipped. Non-walls, walls without a curve, and
	/// any exception leave the view unchanged.
	/// </summary>
	private static void SetViewCamera(View3D view, Element element, ViewOrientationEnum viewOrientation)
	{
		try
		{
			if (element is not Wall wall || wall.Location is not LocationCurve locationCurve ||
			    locationCurve.Curve == null)
			{
				return;
			}

			var startPoint = locationCurve.Curve.GetEndPoint(0);
			var endPoint = locationCurve.Curve.GetEndPoint(1);

			var wallDirection = (endPoint - startPoint).Normalize();

			switch (viewOrientation)
			{
				case ViewOrientationEnum.Exterior:
				{
					if (!wall.Flipped)
					{
						wallDirection = wallDirection.Negate();
					}
					break;
				}
				default:
				{
					if (wall.Flipped)
					{
						wallDirection = wallDirection.Negate();
					}
					break;
				}
			}

			// Rotating the direction a quarter turn counterclockwise in plan gives the side the
			// camera backs away from. For example, wall (0,0,0) to (10,0,0), not flipped,
			// Interior: direction (1,0,0) gives (0,1,0), a lateral shift of (2,0,0), and a camera
			// at (7,-10,5) looking toward (5,0,0).
			var wallOrientationDirection = new XYZ(-wallDirection.Y, wallDirection.X, 0).Normalize();

			var wallMidpoint = (startPoint + endPoint) / 2;

			var offset = 10.0;

			var lateralOffsetValue = -2.0; // Lateral offset value
			// The perpendicular of the orientation direction equals minus the wall direction. The
			// -2 factor therefore shifts the camera 2 units along wallDirection.
			var lateralOffset = (new XYZ(-wallOrientationDirection.Y, wallOrientationDirection.X, 0).Normalize()) * lateralOffsetValue;

			var verticalOffset = new XYZ(0, 0, 5); // Vertical offset

			var cameraPosition = wallMidpoint - (wallOrientationDirection * offset) + lateralOffset + verticalOffset;

			var viewDirection = (wallMidpoint - cameraPosition).Normalize();

			// Crossing BasisZ with the view direction twice gives a vector perpendicular to it in
			// the vertical plane through it. The sign check below keeps that vector pointing
			// upward, and ViewOrientation3D needs forward and up to be perpendicular.
			var upDirection = XYZ.BasisZ
				.CrossProduct(viewDirection)
				.CrossProduct(viewDirection)
				.Normalize();

			if (upDirection.Z < 0)
			{
				upDirection = -upDirection;
			}

			view.SetOrientation(new ViewOrientation3D(cameraPosition, upDirection, viewDirection));
		}
		catch (Exception _)
		{
			// ignored
		}
	}

	/// <summary>
	/// Hides every non-type section box element that the view's collector returns. An empty result
	/// or any exception leaves the view as it is.
	/// </summary>
	private static void HideAllSectionBoxes(View view)
	{
		try
		{
			var elementCollector = new FilteredElementCollector(view.Document, view.Id);
			var filter = new ElementCategoryFilter(BuiltInCategory.OST_SectionBox);

			var elementsToHide = elementCollector.WherePasses(filter).WhereElementIsNotElementType().ToElements().ToList();

			var elementIdsToHide = new List<ElementId>();

			foreach (var e in elementsToHide)
			{
				elementIdsToHide.Add(e.Id);
			}
			if (!elementIdsToHide.Any())
				return;

			view.HideElements(elementIdsToHide);
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Sets a plan's crop to a rectangle around the wall footprint, centered on midPoint: wall
	/// length along its direction by wall width across it, then widened by the offsets. The
	/// -direction end takes Left, the +direction end Right, the -orientation side Bot and the
	/// +orientation side Top. For example, a wall 10 long and 1 thick with all offsets 2 gives 14
	/// by 5. Errors while building the loop are swallowed, and errors applying it are rethrown.
	/// </summary>
	public static void SetCropBoxFloorPlanBasedOnViewOrientation(View view, Wall wall, XYZ midPoint, Curve wallCurve, ViewOrientationEnum viewOrientation, (double Top, double Right, double Bot, double Left) planOffsetTb)
	{
		var curveLoop = new CurveLoop();
		try
		{
			var wallDirection = wallCurve.Direction();
			var wallOrientation = wall.Orientation;
			var wallWidth = wall.Width;

			var rightTop = midPoint
				.MovePointByVectorAndDistance(wallDirection, -wallCurve.Length / 2)
				.MovePointByVectorAndDistance(wallOrientation, -wallWidth / 2);
			var rightBottom = midPoint
				.MovePointByVectorAndDistance(wallDirection, -wallCurve.Length / 2)
				.MovePointByVectorAndDistance(wallOrientation, wallWidth / 2);
			var leftTop = midPoint
				.MovePointByVectorAndDistance(wallDirection, wallCurve.Length / 2)
				.MovePointByVectorAndDistance(wallOrientation, wallWidth / 2);
			var leftBottom = midPoint
				.MovePointByVectorAndDistance(wallDirection, wallCurve.Length / 2)
				.MovePointByVectorAndDistance(wallOrientation, -wallWidth / 2);

			if (planOffsetTb.Top != 0 || planOffsetTb.Right != 0 || planOffsetTb.Bot != 0 || planOffsetTb.Left != 0)
			{
				var topCropOffset = planOffsetTb.Top;
				var rightCropOffset = planOffsetTb.Right;
				var botCropOffset = planOffsetTb.Bot;
				var leftCropOffset = planOffsetTb.Left;

				rightTop = rightTop.MovePointByVectorAndDistance(wallDirection.Negate(), leftCropOffset)
						 .MovePointByVectorAndDistance(wallOrientation.Negate(), botCropOffset);
				rightBottom = rightBottom.MovePointByVectorAndDistance(wallDirection.Negate(), leftCropOffset)
					.MovePointByVectorAndDistance(wallOrientation, topCropOffset);
				leftTop = leftTop.MovePointByVectorAndDistance(wallDirection, rightCropOffset)
					.MovePointByVectorAndDistance(wallOrientation, topCropOffset);
				leftBottom =  leftBottom.MovePointByVectorAndDistance(wallDirection, rightCropOffset)
					.MovePointByVectorAndDistance(wallOrientation.Negate(), botCropOffset);

			}
			
			// The five points go around the rectangle's corners in order and return to rightTop to
			// close it.
			var points = new List<XYZ> { rightTop, rightBottom, leftTop, leftBottom, rightTop };
			for (int i = 0; i < points.Count - 1; i++)
			{
				var pointLine = Line.CreateBound(points[i], points[i + 1]);
				curveLoop.Append(pointLine);
			}

		}
		catch (Exception exception)
		{ }
		
		if (curveLoop == null)
			return;

		try
		{
			view.CropBoxVisible = true;
			view.CropBoxActive = true;
			view.GetCropRegionShapeManager().SetCropShape(curveLoop);
		}
		catch (Exception exception)
		{
			throw exception;
		}
	}

	/// <summary>
	/// Applies the element-derived crop, using the elevation builder for elevation views and the
	/// plan builder for all others. A builder that returns null is logged and thrown as
	/// CYROREXException. A shape Revit rejects is only logged.
	/// </summary>
	public static void SetCropBox(ElementRefined elementRefined, View view, (double Top, double Right, double Bot, double Left) viewCropOffset)
	{
		var curveLoop = view.ViewType == Autodesk.Revit.DB.ViewType.Elevation
			? ElementRefined.MakeElementRefinedElevationCrop(elementRefined, viewCropOffset)
			: ElementRefined.MakePlanCrop(elementRefined, viewCropOffset);
		if (curveLoop != null)
		{
			try
			{
				view.CropBoxVisible = true;
				view.CropBoxActive = true;
				view.GetCropRegionShapeManager().SetCropShape(curveLoop);
			}
			catch (Exception exception)
			{
				var log = new TaskLog();
				log.Name = elementRefined.Name;
				log.Status = Status.Failed;
				log.ElementAction = ElementAction.SetCropBox;
				log.Notes = "Unable to crop view. Crop region curves were invalid.";
				CYROREXLogger.Log(log);
			}
		}
		else
		{
			{
				var log = new TaskLog();
				log.Name = elementRefined.Name;
				log.Status = Status.Failed;
				log.ElementAction = ElementAction.SetCropBox;
				log.Notes = "Unable to crop view. Crop region curves were invalid.";
				CYROREXLogger.Log(log);
				throw new CYROREXException("Unable to crop view. Crop region curves were invalid.");
			}
		}
	}

	/// <summary>
	/// Turns a view to face along the element. theta is the angle of ElOrient plus a quarter turn.
	/// The pivot is the crop box center for plans, or a point on the marker side for elevations.
	/// Plans of walls with orientation on are then re-cropped by
	/// RotateViewToMatchOrientationSetting.
	/// </summary>
	private static void RotateView(Document doc, ElementRefined elementRefined, View view, ElevationMarker elevationMarker, BoundingBoxXYZ bbox, Element cropBoxElement, bool isOrientationEnabled, ViewOrientationEnum viewOrientation, double elevationMarkerOffset, (double Top, double Right, double Bot, double Left) viewCropOffset, XYZ? elevationMarketPoint = null)
	{
		var elemNormalX = Math.Round(elementRefined.ElOrient.X, 6);
		var elemNormalY = Math.Round(elementRefined.ElOrient.Y, 6);

		// For example, ElOrient (1,0,0) gives theta = π/2, and ElOrient (0,1,0) gives π.
		var theta = Math.Atan2(elementRefined.ElOrient.Y, elementRefined.ElOrient.X) + (0.5 * Math.PI);

		if (bbox == null && cropBoxElement == null)
			return;
		// Handles ElOrient near (-1,0,0) with a Y slightly below zero. Atan2 then returns close to
		// -π, so theta comes out near -1.57 instead of near 4.71. It is replaced by the value a Y
		// of exactly zero would produce.
		if (!theta.ToString().StartsWith("4.7123"))
		{
			if (elemNormalX == -1 && elemNormalY == 0)
			{
				theta = 4.71238898038469;
			}
		}
		
		XYZ point; 
		if (view.ViewType != Autodesk.Revit.DB.ViewType.Elevation)
		{
			point = 0.5 * (bbox.Max + bbox.Min);
		}
		else
		{
			// The elevation pivot defaults to one unit out along ElOrient, the same as the default
			// marker position in MakeElevationViews.
			point = elementRefined.LineMidpoint + elementRefined.ElOrient;
			// Walls with orientation on pivot at their marker position. Interior also builds theta
			// from the negated direction, which turns it by half a turn.
			if (isOrientationEnabled && elementRefined.Element is Wall)
			{
				var elevationMarkerDirection = viewOrientation == ViewOrientationEnum.Exterior
					? elementRefined.ElOrient 
					: elementRefined.ElOrient.Negate();
				point = elementRefined.LineMidpoint + (elevationMarkerDirection * elevationMarkerOffset);
				if (viewOrientation == ViewOrientationEnum.Interior)
				{
					theta = Math.Atan2(elementRefined.ElOrient.Negate().Y, elementRefined.ElOrient.Negate().X) + (0.5 * Math.PI);
				}
			}else if (elementRefined.Element is AssemblyInstance)
			{
			// Assemblies pivot at their marker position and take theta from the marker direction,
			// so Exterior is half a turn from Interior.
			var elevationMarkerDirection = viewOrientation == ViewOrientationEnum.Exterior
				? elementRefined.ElOrient.Negate() 
				: elementRefined.ElOrient;
			point = elementRefined.LineMidpoint + (elevationMarkerDirection * elevationMarkerOffset);
			theta = Math.Atan2(elevationMarkerDirection.Y, elevationMarkerDirection.X) + (0.5 * Math.PI);
			if (viewOrientation == ViewOrientationEnum.Interior)
			{
				theta = Math.Atan2(elementRefined.ElOrient.Y, elementRefined.ElOrient.X) + (0.5 * Math.PI);
			}
		}
			else if (elementRefined.Element is FamilyInstance)
			{
				// Family instances pivot at the marker point passed in from MakeElevationViews.
				point = elevationMarketPoint;
			}
		}

		// Vertical axis through the pivot, so all rotations below happen in plan.
		var line = Line.CreateBound(point, point + XYZ.BasisZ);
		
		try
		{
			view.CropBoxVisible = true;
			view.CropBoxActive = true;
			// Without a marker the view's crop box is rotated, which is the plan case. With a marker,
			// the marker is rotated, which carries its elevation view with it.
			if (elevationMarker == null)
			{
				// After the crop rotation, walls with orientation on get a second rotation and a
				// crop fitted to the wall footprint.
				RotateView(doc, cropBoxElement, theta, line);
				if (!isOrientationEnabled || elementRefined.Element is not Wall)
				{
					return;
				}
				RotateViewToMatchOrientationSetting(view, elementRefined, viewOrientation, viewCropOffset);
			}
			else RotateView(doc, elevationMarker, theta, line);
		}
		catch (Exception exception)
		{
			throw exception;
		}
	}

	// This function rotates a given element in the document by the specified angle around the given axis.
	public static void RotateView(Document doc, Element elementToRotate, double angle, Line axis)
	{
		// Positive angles are applied in steps of 9 degrees, then the remainder is applied unless
		// it is within 0.001 radians of zero. For example, 20 degrees rotates 9, 9, then 2. Zero
		// or negative angles skip the loop and rotate in one call.
		var bigEnoughAmountToRotate = 9 * (Math.PI / 180.0);
		while (angle > bigEnoughAmountToRotate)
		{
			var amountToRotateThisTime = 9 * (Math.PI / 180.0);
			angle -= amountToRotateThisTime;
			ElementTransformUtils.RotateElement(doc, elementToRotate.Id, axis, amountToRotateThisTime);
		}

		var isAlmostEqual = EvraVio.CYROREX.Core.Helpers.Math.Math.IsAlmostEqual(angle, 0, 0.001);
		if (isAlmostEqual)
			return;

		ElementTransformUtils.RotateElement(doc, elementToRotate.Id, axis, angle);
	}

	/// <summary>
	/// For a wall plan with orientation on, rotates the crop box about the wall midpoint and then
	/// resets the crop to the wall footprint. The angle is atan2 of ElOrient, plus a quarter turn
	/// if the wall is flipped or minus one if not, with a further half turn for Interior. For
	/// example, ElOrient (0,1,0), not flipped, gives 0 for Exterior and π for Interior.
	/// </summary>
	public static void RotateViewToMatchOrientationSetting(View view, ElementRefined elementRefined, ViewOrientationEnum viewOrientation, (double Top, double Right, double Bot, double Left) viewCropOffset)
	{
		Curve curve = null;
		WallType wallType = null;

		// Non-curve locations, missing curves and non-walls return without changes. The
		// assignments inside the test capture the curve and the wall type for use below.
		if (elementRefined.Element.Location is not LocationCurve locationCurve ||
		    (curve = locationCurve.Curve) == null ||
		    (wallType = (elementRefined.Element as Wall)?.WallType) == null)
		{
			return;
		}
		view.CropBoxVisible = true;

		var wallWidth = wallType.Width;
		var midPoint = curve.Evaluate(0.5, true);
		var cropBox = GetViewCropBox(view);

		var line = Line.CreateBound(midPoint, midPoint + XYZ.BasisZ);
		var wall = (elementRefined.Element as Wall);

		var lastRotationAngle = viewOrientation == ViewOrientationEnum.Exterior
			? wall.Flipped
				? Math.Atan2(elementRefined.ElOrient.Y, elementRefined.ElOrient.X) + 0.5 * Math.PI
				: Math.Atan2(elementRefined.ElOrient.Y, elementRefined.ElOrient.X) - (0.5 * Math.PI)
			: (wall.Flipped
				? Math.Atan2(elementRefined.ElOrient.Y, elementRefined.ElOrient.X) + 0.5 * Math.PI
				: Math.Atan2(elementRefined.ElOrient.Y, elementRefined.ElOrient.X) - (0.5 * Math.PI)) +
			  Math.PI;
		ElementTransformUtils.RotateElement(view.Document, cropBox.Id, line, lastRotationAngle);

		SetCropBoxFloorPlanBasedOnViewOrientation(view, wall, midPoint, curve, viewOrientation, viewCropOffset);
	}

	/// <summary>
	/// Finds the element whose ID_PARAM holds the view's id, excluding the view itself. The plan
	/// and elevation code uses it as the crop box element. Returns null when no other element
	/// carries the view's id.
	/// </summary>
	public static Element GetViewCropBox(View view)
	{
		var elementParameterFilter = new ElementParameterFilter(new FilterElementIdRule(
			new ParameterValueProvider(new ElementId(BuiltInParameter.ID_PARAM)),
			new FilterNumericEquals(), view.Id));
		return new FilteredElementCollector(view.Document).WherePasses(elementParameterFilter).ToElements()
			.Where(a => FamilyElementUtil.GetElementIdInteger(a.Id) !=
			            FamilyElementUtil.GetElementIdInteger(view.Id)).FirstOrDefault();
	}
	#endregion
}
}
