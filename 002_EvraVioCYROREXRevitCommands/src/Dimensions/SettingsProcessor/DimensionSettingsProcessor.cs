/*
 * Turns a dimensioning task (selected views, sheets and elements plus category settings) into
 * per-view lists of elements and the setting to dimension each with. SettingsPreprocessor is the
 * only public entry point and runs the private steps in order. Each validation step logs a TaskLog
 * and throws a CYROREXException on failure, so later steps can assume what earlier ones checked.
 * The work in each view goes through ProcessIndividualCategory, which filters out family types
 * that lack the configured reference planes. ProcessIndividualCategory is called for both
 * individual and grouped settings and shares a family-type cache across all views, so each type is
 * checked and logged once per run.
 */
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Shared;
using EvraVio.CYROREX.Revit.Commands.Helpers;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.SettingsProcessor;

/// <summary>
/// Holds no instance state; the static category list is the only field, and it is read-only in
/// practice.
/// </summary>
public class DimensionSettingsProcessor
{
  /// <summary>
  /// Category ids whose elements are returned by ProcessIndividualCategory without the
  /// per-family-type reference plane check. They are compared against the integer category keys of
  /// elementsByCategory.
  /// </summary>
  private static List<int> singleBuiltInCategoriesReferences =
  [
    -2000240,
    -2000220,
    -2008000,
    -2000126,
    -2000175,
    -2001320,
    -2008044,
    -2000032,
    -2000038,
    -2000011,
    -2000014,
    -2000023
  ];

  /// <summary>
  /// Validates the task input and builds, per view, the elements and settings to dimension. The
  /// steps run in a fixed order: inputs, dimension styles, views, elements, category settings,
  /// per-view data, then the by-line adjustment. Any failing step logs and throws an CYROREXException,
  /// so later steps can rely on what earlier ones checked.
  /// </summary>
  public static (List<ViewDimensionData>, SelectionModeEnum) SettingsPreprocessor(Document doc,
    ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, CYROREXGroupElementUnits groupElementUnits)
  {
    // Must run first: the cast on the next line relies on it having rejected any other settings
    // type, so the cast never yields null afterwards.
    ValidateInitialInputs(cyrorexElementUnits, taskSettings);
    var dimensionViewByCategorySettings = taskSettings as DimensionViewByCategorySettings;
    ValidateDimensionStyles(doc, dimensionViewByCategorySettings);
    // Views are resolved before the element check, so an empty input that does list views or
    // sheets in its output ids fails with the "No elements" warning rather than the views error.
    var viewsSelected = ValidateAndProcessViews(doc, cyrorexElementUnits);
    if (!cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).ToList().Any())
    {
      CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No elements were selected." });
      throw new CYROREXException(Status.Warning, "No elements were selected.");
    }
    // Collects category ids from both top-level settings and settings nested in groups.
    // ValidateAndCollectElements keeps only the elements in these categories.
    var allCategoriesIds = new List<int>();
    allCategoriesIds.AddRange(dimensionViewByCategorySettings.DimensionCategoryOrGroupSettings
      .OfType<DimensionCategorySetting>().Select(x => x.CategoryId));
    allCategoriesIds.AddRange(dimensionViewByCategorySettings.DimensionCategoryOrGroupSettings
      .OfType<GroupDimensionCategorySetting>()
      .SelectMany(g => g.DimensionCategorySettingsInsideGroup.Select(s => s.CategoryId)));
    var elementsByCategory = ValidateAndCollectElements(doc, cyrorexElementUnits, groupElementUnits, allCategoriesIds);
    // Runs after collection because the linked-element checks need to know which documents the
    // collected elements came from.
    ValidateCategorySettings(doc, dimensionViewByCategorySettings, elementsByCategory);
    var viewsDimensionData =
      BuildViewDimensionData(doc, viewsSelected, dimensionViewByCategorySettings, elementsByCategory,
        groupElementUnits);
    // In ByLine mode this can replace the built list with a single entry for the active view, so
    // the returned list is not always what BuildViewDimensionData produced.
    viewsDimensionData =
      ProcessByLineSelectionMode(doc, viewsDimensionData, dimensionViewByCategorySettings.SelectionMode);
    return (viewsDimensionData, dimensionViewByCategorySettings.SelectionMode);
  }

  /// <summary>
  /// Rejects a null or empty unit list and any settings object that is not a
  /// DimensionViewByCategorySettings.
  /// </summary>
  private static void ValidateInitialInputs(List<CYROREXElementUnit> cyrorexElementUnits, ISDWTaskSettings taskSettings)
  {
    if (cyrorexElementUnits == null || cyrorexElementUnits.Count == 0)
    {
      CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No views or elements were selected." });
      throw new CYROREXException(Status.Warning, "No views or elements were selectee4d.");
    }
    if (taskSettings is not DimensionViewByCategorySettings)
    {
      CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Dimension settings were not found." });
      throw new CYROREXException(Status.Failed, "Dimension settings were not found.");
    }
  }

  /// <summary>
  /// Checks that every dimension style id, at the top level and inside groups, resolves to an
  /// element in the host document. The first missing one stops the run.
  /// </summary>
  private static void ValidateDimensionStyles(Document doc, DimensionViewByCategorySettings settings)
  {
    foreach (BaseDimensionCategorySetting item in settings.DimensionCategoryOrGroupSettings)
    {
      if (item is DimensionCategorySetting baseCategorySetting)
      {
        if (doc.GetElement(baseCategorySetting.DimStyleTypeId) == null)
        {
          CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = $"A Dimension Style with ID {baseCategorySetting.DimStyleTypeId} could not be found in the Document." });
          throw new CYROREXException(Status.Failed,
            $"A Dimension Style with ID {baseCategorySetting.DimStyleTypeId} could not be found in the Document.");
        }
      }
      else if (item is GroupDimensionCategorySetting groupSetting)
      {
        foreach (DimensionCategorySetting setting in groupSetting.DimensionCategorySettingsInsideGroup)
          if (doc.GetElement(setting.DimStyleTypeId) == null)
          {
            CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = $"A Dimension Style with ID {setting.DimStyleTypeId} could not be found in the Document." });
            throw new CYROREXException(Status.Failed,
              $"A Dimension Style with ID {setting.DimStyleTypeId} could not be found in the Document.");
          }
      }
    }
  }

  /// <summary>
  /// Builds the list of dimensionable views from the selected ids. A sheet contributes all of its
  /// placed views that can be dimensioned. Invalid or undimensionable entries are logged and
  /// skipped rather than thrown, and the method throws only when no view survives.
  /// </summary>
  private static List<View> ValidateAndProcessViews(Document doc, List<CYROREXElementUnit> cyrorexElementUnits)
  {
    // Output ids are added to the input ids, so a view listed in either list counts as selected.
    var selectedViewsIds = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).ToList();
    selectedViewsIds.AddRange(cyrorexElementUnits.SelectMany(u => u.OutputUniqueIds));
    if (!selectedViewsIds.Any())
    {
      CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No views or elements were selected." });
      throw new CYROREXException(Status.Warning, "No views or elements were selected.");
    }
    var viewsSelected = new List<View>();
    foreach (var eachSelectedViewIdStr in selectedViewsIds)
    {
      // Ids containing '@' point into linked documents and are handled as elements in
      // GetElementFromId, never as views.
      if (eachSelectedViewIdStr.Contains('@')) continue;
      var eachElement = doc.GetElement(eachSelectedViewIdStr);
      switch (eachElement)
      {
        // Any element that is neither a sheet nor a view matches no case and is ignored here;
        // ValidateAndCollectElements picks it up later.
        case null:
          CYROREXLogger.Log(new TaskLog { ElementId = eachSelectedViewIdStr, ElementName = "", Status = Status.Failed, Notes = "Element selected is invalid." });
          continue;
        case ViewSheet sheet:
        {
          var sheetsViews = sheet.GetAllPlacedViews().Select(x => doc.GetElement(x)).OfType<View>()
            .Where(v => v != null && v.IsViewDimensionable()).ToList();
          if (!sheetsViews.Any())
          {
            CYROREXLogger.Log(new TaskLog { ElementId = eachSelectedViewIdStr, ElementName = sheet.Title, Status = Status.Failed, Notes = "Sheet selected doesn't contain any dimensionable views." });
            continue;
          }
          // Deduplication uses UniqueId.Contains, and views already added from another sheet or
          // directly are filtered out. For example, selecting a sheet and one of its placed views
          // adds that view once.
          if (!viewsSelected.Any(x => x.UniqueId.Contains(sheet.UniqueId)))
            viewsSelected.AddRange(sheetsViews.Where(v => !viewsSelected.Any(x => x.UniqueId == v.UniqueId)).ToList());
          break;
        }
        case View view:
          if (!view.IsViewDimensionable())
            CYROREXLogger.Log(new TaskLog { ElementId = eachSelectedViewIdStr, ElementName = view.Title, Status = Status.Failed, Notes = "View selected is not dimensionable." });
          else if (!viewsSelected.Any(x => x.UniqueId.Contains(view.UniqueId)))
            viewsSelected.Add(view); 
          break;
      }
    }
    // Reached when every selected id was a link id, invalid, undimensionable, or an empty sheet.
    if (!viewsSelected.Any())
    {
      CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "There were no views provided to dimension within." });
      throw new CYROREXException(Status.Warning, "There were no views provided to dimension within.");
    }
    return viewsSelected;
  }

  /// <summary>
  /// Applies ValidateDimensionCategorySetting to top-level settings first, then to each setting
  /// inside every group. The first failure throws.
  /// </summary>
  private static void ValidateCategorySettings(Document doc, DimensionViewByCategorySettings settings,
    Dictionary<int, List<Element>> elementsByCategory)
  {
    foreach (DimensionCategorySetting baseDimensionCategorySetting in settings.DimensionCategoryOrGroupSettings
               .OfType<DimensionCategorySetting>())
      ValidateDimensionCategorySetting(doc, baseDimensionCategorySetting, elementsByCategory);
    var settingsGroups = settings.DimensionCategoryOrGroupSettings.OfType<GroupDimensionCategorySetting>();
    foreach (var groupSetting in settingsGroups)
    foreach (var settingUnderGroup in groupSetting.DimensionCategorySettingsInsideGroup)
      ValidateDimensionCategorySetting(doc, settingUnderGroup, elementsByCategory);
  }

  /// <summary>
  /// For each view, gathers the individual category results and then the group results into one
  /// ViewDimensionData. Views that end up with no dimension data are dropped.
  /// </summary>
  private static List<ViewDimensionData> BuildViewDimensionData(Document doc, List<View> viewsSelected,
    DimensionViewByCategorySettings settings, Dictionary<int, List<Element>> elementsByCategory,
    CYROREXGroupElementUnits groupElementUnits)
  {
    var viewsDimensionData = new List<ViewDimensionData>();
    // This map is shared across all views and categories, so each family type's references are
    // checked and logged only once per run instead of once per view; it keeps whether the type was valid.
    var uniqueFamiliesIds = new Dictionary<int, bool>();
    foreach (var view in viewsSelected)
    {
      var newViewDimensionData = new ViewDimensionData(view);
      foreach (var dimensionCategorySetting in settings.DimensionCategoryOrGroupSettings.OfType<DimensionCategorySetting>())
      {
        var modelElementsWithHost = ProcessIndividualCategory(doc, view, elementsByCategory, dimensionCategorySetting, uniqueFamiliesIds);
        // An empty result was already logged inside ProcessIndividualCategory, so it is just not
        // added.
        if (modelElementsWithHost.Any())
          newViewDimensionData.AddDimensionData(new DimensionElementData(modelElementsWithHost, dimensionCategorySetting));
      }
      var groupedSettings = settings.DimensionCategoryOrGroupSettings.OfType<GroupDimensionCategorySetting>();
      foreach (var groupSetting in groupedSettings)
      {
        var processedModelElements = ProcessGroupedCategories(doc, view, elementsByCategory, groupSetting, uniqueFamiliesIds, groupElementUnits);
        foreach (var groupData in processedModelElements)
        {
          var groupModelElements = groupData.ModelElements;
          var setting = groupData.DimensionSetting;
          // Group entries carry the group name and group setting along with the category setting,
          // so later code can tell them apart from individual entries.
          var validGroupedElements = groupModelElements.ToList();
          if (validGroupedElements.Any())
            newViewDimensionData.AddDimensionData(new DimensionElementData(validGroupedElements, setting, groupSetting.GroupName, groupSetting));
        }
      }
      if (newViewDimensionData.DimensionData.Any())
        viewsDimensionData.Add(newViewDimensionData);
    }
    // Throws only when every view came out empty, for example when no selected element is visible
    // in any view.
    if (!viewsDimensionData.Any())
    {
      CYROREXLogger.Log(new TaskLog
      {
        Status = Status.Warning,
        Notes = "Unable to create dimensions. Please ensure that the selected elements are visible in the chosen views and that appropriate dimension settings have been configured for their categories."
      });
      throw new CYROREXException(Status.Warning, "No elements available for dimensioning.");
    }
    return viewsDimensionData;
  }

  /// <summary>
  /// Changes the list only in ByLine mode. ByLine works on a single view, which is the active
  /// document view, and it is refused for views whose up direction is parallel to the Z axis.
  /// </summary>
  private static List<ViewDimensionData> ProcessByLineSelectionMode(Document doc, List<ViewDimensionData> viewDimensionData,
    SelectionModeEnum selectionMode)
  {
    if (selectionMode == SelectionModeEnum.ByLine)
    {
      var viewDimensionDataForByLine = viewDimensionData.FirstOrDefault();
      var target = viewDimensionDataForByLine?.View;
      // Only the first view's data is kept. When that view is not the active one, its dimension
      // data is moved onto a new entry for the active view, which replaces the whole list.
      if (target is not null && target.UniqueId != doc.ActiveView.UniqueId)
      {
        viewDimensionData.Clear();
        var newViewDimensionData = new ViewDimensionData(doc.ActiveView);
        foreach (var dimensionElementData in viewDimensionDataForByLine.DimensionData)
          newViewDimensionData.AddDimensionData(dimensionElementData);
        viewDimensionData.Add(newViewDimensionData);
        target = doc.ActiveView;
      }
      // Checks the view the data now belongs to, which after the move above is always the active
      // view.
      if (target is not null && target.UpDirection.IsParallel(XYZ.BasisZ))
      {
        const string errorMsg = "By Line dimensioning feature is not available for elevations or sections.";
        CYROREXLogger.Log(new TaskLog { ElementAction = ElementAction.DimensionsCreated, Status = Status.Failed, Notes = errorMsg });
        throw new CYROREXException(Status.Failed, errorMsg);
      }
      // Reached with more than one entry only when the first view already was the active view,
      // since the move above leaves a single entry.
      if (viewDimensionData.Count > 1)
        viewDimensionData = new List<ViewDimensionData> { viewDimensionData.FirstOrDefault() };
    }
    return viewDimensionData;
  }

  /// <summary>
  /// Groups the selected elements, from individual units and from group units, by integer category
  /// id. It keeps only categories that have a dimension setting.
  /// </summary>
  private static Dictionary<int, List<Element>> ValidateAndCollectElements(Document doc,
    List<CYROREXElementUnit> cyrorexElementUnits, CYROREXGroupElementUnits groupElementUnits, List<int> allCategoriesIds)
  {
    var elementsByCategory = new Dictionary<int, List<Element>>();
    var selectedElementsIds = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).ToList();
    var groupElementsIds = new List<string>();
    if (groupElementUnits?.DimensionGroups != null)
      groupElementsIds = groupElementUnits.DimensionGroups
        .SelectMany(g => g.ElementUnits)
        .SelectMany(eu => eu.InputUniqueIds)
        .ToList();
    // Distinct means an element selected both individually and inside a group is collected once.
    var allElementsIds = selectedElementsIds.Concat(groupElementsIds).Distinct().ToList();
    if (!allElementsIds.Any())
    {
      CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No elements were selected from either individual selections or grouped selections." });
      throw new CYROREXException(Status.Warning,
        "No elements were selected from either individual selections or grouped selections.");
    }
    foreach (var eachSelectedElementIdStr in allElementsIds)
    {
      // A null result, from an unknown id or an unopened linked document, has no category and is
      // skipped by the check below.
      var eachSelectedElement = GetElementFromId(doc, eachSelectedElementIdStr);
      // Views and sheets were already handled by ValidateAndProcessViews.
      if (eachSelectedElement is View) continue;
      var category = eachSelectedElement?.Category;
      if (category?.Id is not { } eachSelectedElementCategoryId || eachSelectedElementCategoryId == ElementId.InvalidElementId) continue;
      // Elements whose category has no setting are dropped silently; only the empty result is
      // reported.
      if (!allCategoriesIds.Contains(eachSelectedElementCategoryId.GetElementIdInteger())) continue;
      if (!elementsByCategory.ContainsKey(eachSelectedElementCategoryId.GetElementIdInteger()))
        elementsByCategory[eachSelectedElementCategoryId.GetElementIdInteger()] = new List<Element>();
      elementsByCategory[eachSelectedElementCategoryId.GetElementIdInteger()].Add(eachSelectedElement);
    }
    // Throws when elements were selected but none matched a configured category.
    if (!elementsByCategory.Any())
    {
      CYROREXLogger.Log(new TaskLog
      {
        Status = Status.Warning,
        Notes = "No elements from the selected categories are present in any view(s). Elements may have been found in individual or grouped selections, but none match the required categories."
      });
      throw new CYROREXException(Status.Warning, "No elements from selected categories found in views.");
    }
    return elementsByCategory;
  }

  private static Element GetElementFromId(Document doc, string elementId)
  {
    Element selectedElement;
    if (elementId.Contains('@'))
    {
      var splitLink = elementId.Split('@');
      var documentCollection = RevitState.Document.Application.Documents;
      var linkedModelName = splitLink.LastOrDefault()?.Replace(".rvt", "");
      var linkedDocument = documentCollection.OfType<Document>().FirstOrDefault(x => x.Title.Equals(linkedModelName));
      if (linkedDocument == null)
      {
        CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Document selected is invalid." });
        return null;
      }
      // The text before the first '@' is used as the element's id inside the linked document.
      selectedElement = linkedDocument.GetElement(splitLink.FirstOrDefault());
    }
    else
    {
      selectedElement = doc.GetElement(elementId);
    }
    return selectedElement;
  }

  /// <summary>
  /// Checks one category setting: references must be configured, walls need options, and some
  /// categories are refused when their collected elements come from a linked document.
  /// </summary>
  private static void ValidateDimensionCategorySetting(Document doc,
    DimensionCategorySetting dimensionCategorySetting, Dictionary<int, List<Element>> elementsByCategory)
  {
    var builtInCategory = (BuiltInCategory)dimensionCategorySetting.CategoryId;
    // A category id of -1 is BuiltInCategory.INVALID, and such a setting is not checked at all.
    if ((long)builtInCategory == -1L) return;
    // Either built-in reference indexes or at least one non-blank custom reference plane name is
    // enough to pass.
    var hasReferencesSelectedIndexes = dimensionCategorySetting.ReferencesSelectedIndexes is { } selectedIndexes &&
                                       selectedIndexes.Any();
    var hasCustomReferencePlaneNames = dimensionCategorySetting.CustomReferencePlaneNames is { } customNames &&
                                       customNames.Any(n => !string.IsNullOrWhiteSpace(n));
    if (!hasReferencesSelectedIndexes && !hasCustomReferencePlaneNames)
    {
      var categoryName = builtInCategory.ToString();
      CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = $"No references selected for category: {categoryName}, please select the reference in the settings tab." });
      throw new CYROREXException(Status.Failed,
        $"No references selected for category: {categoryName}, please select the reference in the settings tab.");
    }
    // A wall setting with no dimension options cannot produce wall dimensions, so it fails here.
    if (dimensionCategorySetting.CategoryId.Equals((int)BuiltInCategory.OST_Walls) &&
        !dimensionCategorySetting.DimensionOptions.Any())
    {
      CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "No dimension wall options were selected for wall/curtain wall dimensions." });
      throw new CYROREXException(Status.Failed,
        "No dimension wall options were selected for wall/curtain wall dimensions.");
    }
    var elementsForCategory = elementsByCategory.FirstOrDefault(x => x.Key.Equals(dimensionCategorySetting.CategoryId))
      .Value;
    // The remaining checks only apply when at least one collected element of this category belongs
    // to a document whose title differs from the active document's.
    if (elementsForCategory == null ||
        !elementsForCategory.Any(x => x.Document.Title != RevitState.Document.Title)) return;
    // Throws only when every option on this setting falls in the range from
    // ExteriorRoughOpeningsDimensions to OverallBuildingDimension. A mix that includes any other
    // option passes.
    if (dimensionCategorySetting.CategoryId.Equals(-2000011) &&
        dimensionCategorySetting.DimensionOptions.All(o => o is >= DimensionOption.ExteriorRoughOpeningsDimensions and <= DimensionOption.OverallBuildingDimension))
    {
      CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "Exterior wall dimensions are not supported for linked walls at this time" });
      throw new CYROREXException(Status.Warning,
        "Exterior wall dimensions are not supported for linked walls at this time");
    }
    // Only these four category ids are refused for linked elements; any other category returns
    // here.
    if (!dimensionCategorySetting.CategoryId.Equals((int)BuiltInCategory.OST_Levels) &&
        !dimensionCategorySetting.CategoryId.Equals(-2000126) &&
        !dimensionCategorySetting.CategoryId.Equals((int)BuiltInCategory.OST_Doors) &&
        !dimensionCategorySetting.CategoryId.Equals((int)BuiltInCategory.OST_Windows)) return;
    // Picks the word used in the message; levels is the default when none of the later ids match.
    var typeName = "levels";
    if (dimensionCategorySetting.CategoryId.Equals(-2000126)) typeName = "railings";
    else if (dimensionCategorySetting.CategoryId.Equals((int)BuiltInCategory.OST_Doors)) typeName = "doors";
    else if (dimensionCategorySetting.CategoryId.Equals((int)BuiltInCategory.OST_Windows)) typeName = "windows";

    CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = $"The dimensioning of linked {typeName} is not currently supported." });
    throw new CYROREXException(Status.Warning,
      $"The dimensioning of linked {typeName} is not currently supported.");
  }

  /// <summary>
  /// Returns the elements of one category that are visible in the view, dropping elements whose
  /// family type has none of the configured references. Types are checked once per run through the
  /// shared uniqueFamiliesIds map.
  /// </summary>
  private static List<ModelElement> ProcessIndividualCategory(Document doc, View view,
    Dictionary<int, List<Element>> elementsByCategory, DimensionCategorySetting dimensionCategorySetting,
    Dictionary<int, bool> uniqueFamiliesIds)
  {
    // Categories with no collected elements produce an empty list and no log entry.
    if (!elementsByCategory.ContainsKey(dimensionCategorySetting.CategoryId))
      return new List<ModelElement>();
    var modelAndDimensionCategory =
      elementsByCategory.FirstOrDefault(x => x.Key == dimensionCategorySetting.CategoryId);
    // Narrows the collected elements to those of this category found in the view, wrapped as
    // ModelElement.
    var elementsWithHostForCategory = DimensionRefineryUtilities.GetElementsOfCategoryInView(doc, view.Id,
      new ElementId((BuiltInCategory)modelAndDimensionCategory.Key), modelAndDimensionCategory.Value).ToList();
    // When the category lookup fails, the numeric id is used as the name in messages.
    var wallCategory = Category.GetCategory(view.Document, new ElementId((BuiltInCategory)modelAndDimensionCategory.Key));
    var categoryName = wallCategory == null
      ? modelAndDimensionCategory.Key.ToString()
      : wallCategory.Name;
    if (!elementsWithHostForCategory.Any())
    {
      CYROREXLogger.Log(new TaskLog
      {
        ElementId = $"{view.Id} - {modelAndDimensionCategory.Key}",
        ElementName = $"{view.Title} - {categoryName}",
        ElementAction = ElementAction.ElementsBeingDimensioned,
        Status = Status.Warning,
        Notes = "No elements are visible for category: " + categoryName
      });
      return new List<ModelElement>();
    }
    // These categories keep every visible element, with no family-type reference checks.
    if (singleBuiltInCategoriesReferences.Contains(modelAndDimensionCategory.Key))
      return elementsWithHostForCategory;
    // Holds the types checked in this call; invalidFamilyTypeIds collects the types to drop from
    // this call's result.
    var uniqueFamilyTypes = new Dictionary<int, bool>();
    var invalidFamilyTypeIds = new System.Collections.Generic.HashSet<int>();
    // Elements that are not FamilyInstance are never checked and always stay in the result.
    foreach (var modelElement in elementsWithHostForCategory)
      if (modelElement.Element is FamilyInstance familyInstance)
      {
        var familyTypeId = familyInstance.GetTypeId().GetElementIdInteger();
        // Only the first element of a type not seen before in this run is checked; later elements
        // of that type reuse the stored result.
        if (!uniqueFamiliesIds.ContainsKey(familyTypeId) && !uniqueFamilyTypes.ContainsKey(familyTypeId))
        {
          // The message label is the type name with the instance id when the type is a
          // FamilySymbol, and otherwise just the instance id.
          var familyTypeName = view.Document.GetElement(modelElement.Element.GetTypeId()) is FamilySymbol
            ? $"\"{modelElement.Element.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM)?.AsValueString() ?? modelElement.Element.Id.ToString()}\" (ID: {modelElement.Element.Id})"
            : modelElement.Element.Id.ToString();
          var validReferenceCount = 0;
          var missingBuiltInReferences = new List<string>();
          var missingCustomReferenceNames = new List<string>();
          // Each built-in index either counts toward the valid total or adds its reference type
          // name to the missing list.
          foreach (var eachReferenceIndex in dimensionCategorySetting.ReferencesSelectedIndexes)
          {
            var isVerifiedReferencePlane = FamilyInstanceReferenceExtractor
              .DoesReferencePlaneExistInFamily(familyInstance, eachReferenceIndex, out var referenceType);
            if (isVerifiedReferencePlane)
              validReferenceCount++;
            else
              missingBuiltInReferences.Add(referenceType.ToString());
          }
          // Custom names that resolve in any of the casings tried by
          // ResolveCustomReferencePlaneName count as valid.
          var hasCustomReferencePlaneNames = dimensionCategorySetting.CustomReferencePlaneNames is { } customNames && customNames.Any(name => !string.IsNullOrWhiteSpace(name));
          if (hasCustomReferencePlaneNames)
          {
            customNames = dimensionCategorySetting.CustomReferencePlaneNames;
            for (var i = 0; i < customNames.Count; i++)
            {
              var customName = customNames[i];
              if (string.IsNullOrWhiteSpace(customName)) continue;
              var resolvedName = ResolveCustomReferencePlaneName(familyInstance, customName);
              if (resolvedName != null)
              {
                validReferenceCount++;
                // Writes the matched casing back into the setting's own list, so later checks and
                // the dimension step use the name as it exists in the family.
                if (!resolvedName.Equals(customName, StringComparison.Ordinal))
                  customNames[i] = resolvedName;
              }
              else
              {
                missingCustomReferenceNames.Add(customName);
              }
            }
          }
          // One match is enough. For example, two indexes with one found plus one custom name
          // missing gives a count of 1: the type is valid, and the two misses are still logged.
          var isValid = validReferenceCount > 0;
          foreach (var missingReferenceName in missingBuiltInReferences)
            CYROREXLogger.Log(new TaskLog
            {
              ElementId = $"{view.Id} - {modelAndDimensionCategory.Key}",
              ElementName = $"{view.Title} - {categoryName}",
              ElementAction = ElementAction.ElementsBeingDimensioned,
              Status = Status.SuccessSeeNotes,
              Notes =
                $"Standard reference plane \"{missingReferenceName}\" not found in family type {familyTypeName} of category \"{categoryName}\"."
            });
          foreach (var midlleName in missingCustomReferenceNames)
            CYROREXLogger.Log(new TaskLog
            {
              ElementId = $"{view.Id} - {modelAndDimensionCategory.Key}",
              ElementName = $"{view.Title} - {categoryName}",
              ElementAction = ElementAction.ElementsBeingDimensioned,
              Status = Status.SuccessSeeNotes,
              Notes =
                $"Custom reference plane \"{midlleName}\" not found in family type {familyTypeName} of category \"{categoryName}\"."
            });
          // The "checked" total adds the built-in indexes to the non-blank custom names, for
          // example 2 + 1 = 3 gives "0 out of 3".
          if (!isValid)
            CYROREXLogger.Log(new TaskLog
            {
              ElementId = $"{view.Id} - {modelAndDimensionCategory.Key}",
              ElementName = $"{view.Title} - {categoryName}",
              ElementAction = ElementAction.ElementsBeingDimensioned,
              Status = Status.SuccessSeeNotes,
              Notes =
                $"Family type {familyTypeName} of category \"{categoryName}\" has no valid references (0 out of {dimensionCategorySetting.ReferencesSelectedIndexes.Count + (hasCustomReferencePlaneNames ? dimensionCategorySetting.CustomReferencePlaneNames.Count(n => !string.IsNullOrWhiteSpace(n)) : 0)} checked). Elements of this type will be skipped."
            });
          // The result is stored in the per-call map and the per-run map, so other views and
          // groups with the same type skip the check.
          uniqueFamilyTypes[familyTypeId] = isValid;
          uniqueFamiliesIds[familyTypeId] = isValid;
          if (!isValid)
            invalidFamilyTypeIds.Add(familyTypeId);
        }
        // A type found invalid in an earlier call stays invalid here.
        else if (!uniqueFamiliesIds[familyTypeId])
          invalidFamilyTypeIds.Add(familyTypeId);
      }
    // Removes only FamilyInstance elements whose type was marked invalid.
    var filteredModelElements = elementsWithHostForCategory
      .Where(modelElement => !(modelElement.Element is FamilyInstance fi &&
                               invalidFamilyTypeIds.Contains(fi.GetTypeId().GetElementIdInteger()))).ToList();
    // Reports only when filtering emptied a list that had visible elements.
    if (!filteredModelElements.Any() && elementsWithHostForCategory.Any())
    {
      var excludedLog = new TaskLog
      {
        ElementId = $"{view.Id} - {modelAndDimensionCategory.Key}",
        ElementName = $"{view.Title} - {categoryName}",
        ElementAction = ElementAction.ElementsBeingDimensioned,
        Status = Status.Warning
      };
      // With ByFaces the filter is dropped and all visible elements are returned, since face
      // references do not need named planes.
      if (dimensionCategorySetting.DimensionReferenceTypeSelected == DimensionReferenceType.ByFaces)
      {
        excludedLog.Notes = $"Family types of category \"{categoryName}\" have no matching named reference planes; dimensioning to their geometry faces/edges instead.";
        CYROREXLogger.Log(excludedLog);
        return elementsWithHostForCategory;
      }
      // In every other reference type the empty filtered list is returned, so the category adds
      // nothing for this view.
      excludedLog.Notes = $"All elements of category \"{categoryName}\" were excluded because their family types are missing the selected reference planes. Set Reference Type to \"By Faces\" to dimension them by their geometry faces.";
      CYROREXLogger.Log(excludedLog);
    }
    return filteredModelElements;
  }

  /// <summary>
  /// Only one CYROREXGroupElementUnits is passed in, so a group setting is processed only when its name
  /// equals that unit's GroupName. Mismatches are logged and give an empty result.
  /// </summary>
  private static List<(List<ModelElement> ModelElements, DimensionCategorySetting DimensionSetting)>
    ProcessGroupedCategories(Document doc, View view,
    Dictionary<int, List<Element>> elementsByCategory, GroupDimensionCategorySetting groupSetting,
    Dictionary<int, bool> uniqueFamiliesIds, CYROREXGroupElementUnits groupElementUnits)
  {
    // Each entry pairs a category's elements with its own setting. Callers add one
    // DimensionElementData per entry.
    var groupedModelElements = new List<(List<ModelElement> ModelElements, DimensionCategorySetting DimensionSetting)>();
    // A null groupElementUnits only matches a group setting whose name is also null.
    if (groupElementUnits?.GroupName != groupSetting.GroupName)
    {
      CYROREXLogger.Log(new TaskLog
      {
        ElementId = $"{view.Id} - Group",
        ElementName = view.Title + " - " + groupSetting.GroupName,
        ElementAction = ElementAction.ElementsBeingDimensioned,
        Status = Status.Warning,
        Notes = "No matching group found for: " + groupSetting.GroupName + ". Available group: " +
                groupElementUnits?.GroupName
      });
      return groupedModelElements;
    }
    // Combine stores results keyed by category id, so when two settings in the group share a
    // category, the later one replaces the earlier.
    if (groupSetting.CombineStrategy == DimensionGroupingStrategy.Combine)
    {
      var categoryDimensionsMap = new Dictionary<int, (List<ModelElement>, DimensionCategorySetting)>();
      foreach (var eachDimensionCategorySetting in groupSetting.DimensionCategorySettingsInsideGroup)
      {
        var validModelElements = ProcessIndividualCategory(doc, view, elementsByCategory, eachDimensionCategorySetting, uniqueFamiliesIds);
        if (validModelElements.Any())
          categoryDimensionsMap[eachDimensionCategorySetting.CategoryId] =
            (validModelElements, eachDimensionCategorySetting);
      }
      if (categoryDimensionsMap.Any())
        foreach (var categoryData in categoryDimensionsMap)
          groupedModelElements.Add((categoryData.Value.Item1, categoryData.Value.Item2));
    }
    else if (groupSetting.CombineStrategy == DimensionGroupingStrategy.Composer)
    {
      // Composer keeps one entry per setting in group order, including duplicates of a category.
      // Any other strategy leaves the result empty.
      foreach (var eachDimensionCategorySetting in groupSetting.DimensionCategorySettingsInsideGroup)
      {
        var validModelElements = ProcessIndividualCategory(doc, view, elementsByCategory, eachDimensionCategorySetting, uniqueFamiliesIds);
        if (validModelElements.Any()) groupedModelElements.Add((validModelElements, eachDimensionCategorySetting));
      }
    }
    return groupedModelElements;
  }

  /// <summary>
  /// Finds a named reference on the instance, trying the name as given, then upper case, then title
  /// case, then lower case. Returns the first casing that resolves, or null.
  /// </summary>
  private static string ResolveCustomReferencePlaneName(FamilyInstance familyInstance, string name)
  {
    // Blank names never resolve.
    if (string.IsNullOrWhiteSpace(name)) return null;
    if (familyInstance.GetReferenceByName(name) != null) return name;
    // Each variant is tried only when it differs from the casings already tried. For example
    // "left" tries "left", "LEFT" and "Left", and skips the lower-case form because it equals the
    // input.
    var upper = name.ToUpperInvariant();
    if (!upper.Equals(name, StringComparison.Ordinal) &&
        familyInstance.GetReferenceByName(upper) != null)
      return upper;
    // Title case is built from the lower-cased name, so "TOP edge" becomes "Top Edge".
    var title = System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase(name.ToLowerInvariant());
    if (!title.Equals(name, StringComparison.Ordinal) &&
        !title.Equals(upper, StringComparison.Ordinal) &&
        familyInstance.GetReferenceByName(title) != null)
      return title;
    var lower = name.ToLowerInvariant();
    if (!lower.Equals(name, StringComparison.Ordinal) &&
        !lower.Equals(upper, StringComparison.Ordinal) &&
        !lower.Equals(title, StringComparison.Ordinal) &&
        familyInstance.GetReferenceByName(lower) != null)
      return lower;
    // Returning null makes the caller log the name as missing for that family type.
    return null;
  }
}
