/*
 * Builds ParameterViewModel lists and lists of value strings for one Revit built-in category,
 * reading from the document held in RevitState. The category path combines two sets of parameters:
 * those of one sample instance element, and each type parameter once per group-and-name key. It
 * then groups them by name so that clashing names get the group type id as a prefix, and gives
 * every Integer parameter Yes/No options. When Sheets yields nothing, a throwaway sheet is created
 * inside a transaction that is rolled back, and its parameters are read instead. Value lookup
 * reads type elements first, falls back to instances, and turns each parameter into text through
 * GetParameterValueAsString.
 */
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.UI.ViewModel.Revit;
using Autodesk.Revit.DB;
using StorageType = Autodesk.Revit.DB.StorageType;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace EvraVio.CYROREX.Revit.Convert.UI;

public static class ParameterViewModelBuilder
{
    /// <summary>
    /// Gets the parameter view models for category.
    /// </summary>
    /// <param name="builtInCategoryId">The built in category identifier.</param>
    /// <returns>IEnumerable&lt;ParameterViewModel&gt;.</returns>
    public static IEnumerable<ParameterViewModel> GetParameterViewModelsForCategory(int builtInCategoryId, bool editableOnly = false)
    {
        // The int is cast straight to BuiltInCategory with no range check, so an out-of-range
        // value reaches the collector unchanged.
        var builtInCategory = (BuiltInCategory)builtInCategoryId;
        var parameters = GetParametersForCategory(RevitState.Document, builtInCategory);
        // Sheet için yedek parametre okuma
        if (!parameters.Any() && builtInCategory == BuiltInCategory.OST_Sheets)
        {
            // This branch runs only when GetParametersForCategory returned nothing, which happens
            // when the category has no instance element. The fallback list is yielded as is, and
            // the method then stops without reaching the grouping below.
            var sheetFallback = GetSheetParameterViewModelsFromTemporarySheet(RevitState.Document);
            foreach (var item in sheetFallback)
            {
                yield return item;
            }
            yield break;
        }
        if (editableOnly)
        {
            // JSON export: readonly parametreleri hariç tut
            parameters = parameters.Where(p => !p.IsReadOnly).ToList();
        }
        // Parameters are bucketed by definition name only, so the type and instance copies of the
        // same name land in one bucket.
        var dict = new Dictionary<string, List<Parameter>>();

        foreach (var param in parameters)
        {
            var name = param.Definition.Name;
            if (!dict.ContainsKey(name))
                dict.Add(name, new List<Parameter>());
            dict[name].Add(param);
        }

        foreach (var parameters1 in dict.Values)
        {
            foreach (var param in parameters1)
            {
                var definition = param.Definition;
                var displayName = definition.Name;

                // Worked case: if a type element and the sample instance both expose "Comments",
                // that bucket has 2 entries, so each becomes "<group type id> - Comments". A name
                // seen once keeps its bare name.
                if (parameters1.Count > 1)
                {
                    displayName = definition.GetGroupTypeId().TypeId + " - " + displayName;
                }

                // The boolean argument is whether the owning element reports a valid type id, and
                // the storage type is mapped through StorageTypeConvertType.
                var viewModel = new ParameterViewModel(
                    param.Element.Category.Id.GetElementIdInteger(),
                    displayName,
                    param.Id.GetElementIdInteger(),
                    param.UserModifiable,
                    param.IsReadOnly,
                    param.Element.GetTypeId() != ElementId.InvalidElementId,
                    StorageTypeConvertType(param.StorageType))
                {
                    UserInputValueOptions = new List<string>()
                };

                // Every Integer parameter gets the options, whether or not it is a Yes/No
                // parameter. The list starts empty here, so both Contains checks pass and "Yes",
                // "No" is always the result.
                if (param.StorageType == StorageType.Integer)
                {
                    if (!viewModel.UserInputValueOptions.Contains("Yes"))
                        viewModel.UserInputValueOptions.Add("Yes");

                    if (!viewModel.UserInputValueOptions.Contains("No"))
                        viewModel.UserInputValueOptions.Add("No");
                }

                yield return viewModel;
            }
        }
    }

    /// <summary>
    /// Tüm elementlerden belirli kategorideki parametrenin tüm değerlerini döndürür (JSON export için).
    /// categoryId: Revit BuiltInCategory int; parameterName: parametre adı; JSON'daki "Name" da olabilir.
    /// </summary>
    public static List<string> GetAllParameterValues(Document doc, int categoryId, string parameterName)
    {
        // Only type elements of the category are read first; instances are consulted further down
        // and only if no type element has a usable value.
        var collector = doc.NewCollector().OfCategory((BuiltInCategory)categoryId).WhereElementIsElementType().ToElements().ToList();
        
        // When the requested name equals the type label from LanguageConverter.TypeString, the
        // type names themselves are returned rather than a parameter's values.
        if (parameterName == LanguageConverter.TypeString())
        {
            // Walls with WallType elements are reported as "FamilyName: Name", e.g. "Basic Wall:
            // Generic - 200mm"; other categories give the bare element name.
            if ((BuiltInCategory)categoryId == BuiltInCategory.OST_Walls && collector.OfType<WallType>().Any())
                return collector.OfType<WallType>().ToList().Select(t => $"{t.FamilyName}: {t.Name}").ToList();

            return collector.Select(t => t.Name).ToList();
        }
        
        // Per element, the first parameter whose definition name matches is taken. Elements
        // lacking it, or holding it without a value, drop out.
        var values = collector
            .Select(e => e.Parameters.OfType<Parameter>().FirstOrDefault(p => p.Definition.Name == parameterName))
            .Where(p => p != null && p.HasValue)
            .ToList();
        
        // Falls back to instance elements only when no type element produced a valued parameter;
        // results from both kinds are never mixed.
        if (!values.Any())
        {
            var parameters = doc.NewCollector()
                .OfCategory((BuiltInCategory)categoryId)
                .WhereElementIsNotElementType()
                .ToElements().ToList();
            
            values = parameters.Select(e => e.Parameters.OfType<Parameter>().FirstOrDefault(p => p.Definition.Name == parameterName))
                .Where(p => p != null && p.HasValue).ToList();
        }
        
        if (!values.Any())
            return new List<string>();

        // Parameters are grouped by element and parameter id, and one parameter per pair is kept. The string
        // values are then de-duplicated, so each value appears once in first-seen order.
        var uniqueParams = values.GroupBy(p => new { ElementId = p.Element.Id.GetElementIdInteger(), ParamId = p.Id.GetElementIdInteger() }).Select(g => g.First()).ToList();
        // Example: two elements both reading "Concrete" and one reading "Steel" give ["Concrete",
        // "Steel"].
        var includedKeys = uniqueParams.Select(p => GetParameterValueAsString(p)).Distinct().ToList();

        return includedKeys;
    }
    
    /// <summary>
    /// Gets the parameter value as string.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    /// <returns>System.String.</returns>
    public static string GetParameterValueAsString(Parameter parameter)
    {
        // A null or unset parameter yields an empty string, so callers always get a non-null
        // result.
        if (parameter == null || !parameter.HasValue)
            return "";

        switch (parameter.StorageType)
        {
            case StorageType.Integer:
                // AsValueString gives the display text with units and formatting, and the raw
                // value is used only when it returns null; the Double and String cases follow the
                // same rule.
                return parameter.AsValueString() ?? parameter.AsInteger().ToString();
            case StorageType.Double:
                return parameter.AsValueString() ?? parameter.AsDouble().ToString();
            case StorageType.String:
                return parameter.AsValueString() ?? parameter.AsString().ToString();
            case StorageType.ElementId:
                if (parameter.AsValueString() != null)
                    return parameter.AsValueString();
                
                Element element = null;
                if (parameter.Id != null && (element = RevitState.Document.GetElement(parameter.Id)) != null)
                    return element.Name;

                // The literal "ElementID" is returned when neither the formatted text nor the
                // element lookup gives a name.
                return "ElementID";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Storages the type of the convert.
    /// </summary>
    /// <param name="storageType">Type of the storage.</param>
    /// <returns>StorageType.</returns>
    public static Model.Enums.StorageType StorageTypeConvertType(Autodesk.Revit.DB.StorageType storageType)
    {
        // Maps one-to-one between the two enums; None and any unlisted value both become Invalid.
        switch (storageType)
        {
            case Autodesk.Revit.DB.StorageType.None:
                return Model.Enums.StorageType.Invalid;
            case Autodesk.Revit.DB.StorageType.Integer:
                return Model.Enums.StorageType.Integer;
            case Autodesk.Revit.DB.StorageType.Double:
                return Model.Enums.StorageType.Double;
            case Autodesk.Revit.DB.StorageType.String:
                return Model.Enums.StorageType.String;
            case Autodesk.Revit.DB.StorageType.ElementId:
                return Model.Enums.StorageType.ElementId;
            default:
                return Model.Enums.StorageType.Invalid;
        }
    }

    /// <summary>
    /// Dosyada sheet yoksa gerçek sheet parametrelerini okumak için
    /// geçici transaction içinde sheet oluştur, parametreleri oku, rollback ile geri al.
    /// </summary>
    private static List<ParameterViewModel> GetSheetParameterViewModelsFromTemporarySheet(Document doc)
    {
        var result = new List<ParameterViewModel>();
        // Requires a writable document with no transaction already open, since IsModifiable being
        // true means one is active and a new Transaction could not start. Otherwise the result is
        // empty.
        if (doc == null || doc.IsReadOnly || doc.IsModifiable)
            return result;

        try
        {
            using (var t = new Transaction(doc, "CYROREX - Read sheet parameters"))
            {
                t.Start();
                // Passing InvalidElementId creates the sheet with no title block, which is enough
                // to expose the sheet's own parameters.
                var sheet = ViewSheet.Create(doc, ElementId.InvalidElementId);
                foreach (Parameter param in sheet.GetOrderedParameters())
                {
                    // The category is fixed to Sheets and the type flag to false, because the
                    // temporary sheet is read directly instead of through a collector.
                    var viewModel = new ParameterViewModel(
                        (int)BuiltInCategory.OST_Sheets,
                        param.Definition.Name,
                        param.Id.GetElementIdInteger(),
                        param.UserModifiable,
                        param.IsReadOnly,
                        false,
                        StorageTypeConvertType(param.StorageType))
                    {
                        UserInputValueOptions = new List<string>()
                    };
                    if (param.StorageType == StorageType.Integer)
                    {
                        viewModel.UserInputValueOptions.Add("Yes");
                        viewModel.UserInputValueOptions.Add("No");
                    }
                    result.Add(viewModel);
                }
                // Rolling back removes the temporary sheet, so the document is left unchanged. The
                // view models keep only the ints, strings and flags read before this point.
                t.RollBack();
            }
        }
        catch
        {
            // Any exception discards partial results, so the caller sees either the full list or
            // an empty one. The using block disposes the transaction either way.
            result.Clear();
        }
        return result;
    }

    // Newly created because of filtering the duplicated parameters.
    /// <summary>
    /// Gets the parameters for category.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="builtInCategory">The built in category.</param>
    /// <returns>IList&lt;Parameter&gt;.</returns>
    private static List<Parameter> GetParametersForCategory(Document doc, BuiltInCategory builtInCategory)
    {
        // Instance parameters gate the whole result: with no instance element the list is empty
        // even if types exist, which is what triggers the sheet fallback.
        var instanceParams = (GetInstanceParametersForCategory(doc, builtInCategory)).ToList();

        if (!instanceParams.Any())
        {
            return new List<Parameter>();
        }

        // Type parameters come first and instance parameters are appended after them, so the
        // grouping step sees type copies before instance copies.
        var typeParams = new List<Parameter>(GetTypeParametersForCategory(doc, builtInCategory).ToList());
        typeParams.AddRange(instanceParams);

        return typeParams;
    }

    /// <summary>
    /// Gets the type parameters for category.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="categoryId">The category identifier.</param>
    /// <returns>IEnumerable&lt;Parameter&gt;.</returns>
    public static IEnumerable<Parameter> GetTypeParametersForCategory(Document doc, BuiltInCategory categoryId)
    {
        var collector = doc.NewCollector()
            .OfCategory(categoryId)
            .WhereElementIsElementType()
            .ToElements()
            .ToList();

        // The key is "<group type id> - <name>" and is shared across all type elements, so each
        // key is yielded once: from the first type element that has it.
        var dict = new Dictionary<string, bool>();

        var getBooleanType = false;

        foreach (var element in collector)
        {
            var list = element.GetOrderedParameters().OfType<Parameter>().ToList();
            // For Materials, IFC_EXPORT_ELEMENT_AS is appended when an element has it through
            // get_Parameter but not in its ordered list. getBooleanType limits this to the first
            // such material.
            if (categoryId == BuiltInCategory.OST_Materials)
            {
                if (!list.Any(x =>
                        x.Definition is InternalDefinition { BuiltInParameter: BuiltInParameter.IFC_EXPORT_ELEMENT_AS })
                    && element.get_Parameter(
                        BuiltInParameter.IFC_EXPORT_ELEMENT_AS) is not null && !getBooleanType)
                {
                    list.Add(element.get_Parameter(BuiltInParameter.IFC_EXPORT_ELEMENT_AS));
                    getBooleanType = true;
                }
            }
            foreach (var param in list)
            {
                var definition = param.Definition;
                var name = definition.GetGroupTypeId().TypeId + " - " + definition.Name;
                if (dict.ContainsKey(name))
                    continue;

                dict.Add(name, true);
                // Yields lazily, so the collector query runs when enumeration starts, and each
                // parameter still points to the type element it came from.
                yield return param;
            }
        }
    }

    /// <summary>
    /// Gets the instance parameters for category.
    /// </summary>
    /// <param name="doc">The document.</param>
    /// <param name="categoryId">The category identifier.</param>
    /// <returns>IEnumerable&lt;Parameter&gt;.</returns>
    public static IEnumerable<Parameter> GetInstanceParametersForCategory(Document doc, BuiltInCategory categoryId)
    {
        // A single non-type element is sampled, and its parameters stand for the whole category.
        var element = doc.NewCollector()
            .OfCategory(categoryId)
            .WhereElementIsNotElementType()
            .FirstElement();
        if (categoryId.Equals(BuiltInCategory.OST_Views))
        {
            // For Views a template is swapped for the first non-template view, which leaves
            // element null if every view is a template.
            if (element is View { IsTemplate: true })
            {
                element = doc.NewCollector()
                    .OfCategory(categoryId)
                    .WhereElementIsNotElementType()
                    .ToElements()
                    .OfType<View>().FirstOrDefault(x => !x.IsTemplate);
            }
        }
        // For any category except Sheets, a sampled View that is not an elevation is replaced by
        // the first non-template elevation, section or 3D view. If there is none, the first view
        // of any kind is used.
        if (categoryId != BuiltInCategory.OST_Sheets)
        {
            if (element is View { ViewType: not ViewType.Elevation })
            {
                element = doc.NewCollector()
                    .OfCategory(categoryId)
                    .WhereElementIsNotElementType()
                    .ToElements().OfType<View>().FirstOrDefault(x => !x.IsTemplate
                                                                     && (x.ViewType == ViewType.Elevation
                                                                         || x.ViewType == ViewType.Section
                                                                         || x.ViewType == ViewType.ThreeD))
                          ?? doc.NewCollector()
                              .OfCategory(categoryId)
                              .WhereElementIsNotElementType()
                              .ToElements().OfType<View>().FirstOrDefault();
            }
        }
        
        // With no sample element the sequence is empty, which makes GetParametersForCategory
        // return an empty list.
        if (element == null)
        {
            yield break;
        }

        var list = element.GetOrderedParameters().ToList();
        // Type comments are appended to the instance list when the element has this parameter,
        // since get_Parameter gives null when the element lacks it.
        var param = element.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS);
        if (param != null)
            list.Add(param);

        foreach (var parameter in list)
        {
            yield return parameter;
        }
    }

    /// <summary>
    /// Gets the type parameter view models for category.
    /// </summary>
    /// <param name="inCategory">The in category.</param>
    /// <returns>IEnumerable&lt;ParameterViewModel&gt;.</returns>
    public static IEnumerable<ParameterViewModel> GetTypeParameterViewModelsForCategory(int inCategory)
    {
        // Materialized once so that Count can be checked for every parameter below.
        var parameters = GetTypeParametersForCategory(RevitState.Document, (BuiltInCategory)inCategory).ToList();
        var list = new List<ParameterViewModel>();
        foreach (var param in parameters)
        {
            var def = param.Definition;
            var name = def.Name;
            // Unlike the per-name grouping above, the prefix depends on the total count: with 5
            // type parameters all five names are prefixed, and only a lone parameter keeps its
            // bare name.
            if (parameters.Count > 1)
            {
                name = def.GetGroupTypeId().TypeId + " - " + def.Name;
            }
            var viewModel = new ParameterViewModel(
                param.Element.Category.Id.GetElementIdInteger(),
                name,
                param.Id.GetElementIdInteger(),
                param.UserModifiable,
                param.IsReadOnly,
                param.Element.GetTypeId() != ElementId.InvalidElementId,
                StorageTypeConvertType(param.StorageType));
            list.Add(viewModel);
        }

        // Sorted by the view model's ParameterName; no Yes/No options are set on these models.
        return list.OrderBy(x => x.ParameterName);
    }
}
