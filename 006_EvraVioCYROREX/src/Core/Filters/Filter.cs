/*
 * Filters Revit elements by one named parameter compared against a user-entered string.
 * GetAllParameterValues collects the candidate parameters and their distinct display strings for a
 * category. FilterElements can take those lists back and then match the input to a real parameter,
 * so numeric parameters compare by stored value. The evaluators offered for each storage type come
 * from GetPossibleEvaluatorsForParameterType. The Compare overloads try a numeric ordering first
 * and otherwise fall back to string comparison.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using System;
using System.Collections.Generic;
using System.Linq;
using StorageType = Autodesk.Revit.DB.StorageType;
using ModelStorageType = EvraVio.CYROREX.Model.Enums.StorageType;

namespace EvraVio.CYROREX.Core.Filters
{
    public static class Filter
    {
        /// <summary>
        /// Filter elements based on parameter of element and its value.
        /// </summary>
        /// <param name="inputElements">Elements collected from FilteredElementCollector.</param>
        /// <param name="parameterName">The name of parameter <code>e.g TypeId, FamilyAndType</code> </param>
        /// <param name="input">Input value from user</param>
        /// <param name="filterEvaluator">Filter evaluator: <code>e.g Equals, Contains, IsGreater Than</code> </param>
        /// <returns>Collection of elements that match the criterias.</returns>
        public static List<Element> FilterElements(List<Element> inputElements, string parameterName, string input, FilterEvaluator filterEvaluator, List<Parameter> possibleTypeParameters = null, List<Parameter> possibleParameters = null)
        {
            List<Element> result = new List<Element>();

            // The flag lives across the whole loop, so the metric conversion of input happens
            // once, at the first element with a Double parameter, and the converted text is reused
            // for every later element.
            Boolean hasBeenConverted = false;
            foreach (Element e in inputElements)
            {
                if (e is null)
                {
                    continue;
                }

                // The Type pseudo-parameter is compared on its display text without upper-casing,
                // so this branch is case-sensitive.
                if (parameterName == LanguageConverter.TypeString())
                {
                    string elementParameter = e.LookupParameter(parameterName)?.AsValueString();
                    if (e is Wall wall)
                    {
                        if(wall.WallType!=null)
                        {
                            // For walls the family name is prefixed, so family F and type T give
                            // "F: T", the same form GetAllParameterValues produces for the wall
                            // category.
                            elementParameter =  wall.WallType.FamilyName + ": " + e.LookupParameter(parameterName)?.AsValueString();
                        }                       
                    }

                    if (Compare(filterEvaluator, elementParameter, input))
                    {
                        result.Add(e);
                    }
                }
                else
                {
                    // Without both value lists, only the instance parameter is looked up and both
                    // sides are upper-cased, so the match ignores case.
                    if (possibleTypeParameters == null || possibleParameters == null)
                    {
                        Parameter elementParameter = e.LookupParameter(parameterName);
                        // If the name carries the scope-box prefix and nothing matched, the lookup
                        // is retried with the prefix stripped.
                        if (elementParameter is null && parameterName.Contains(LanguageConverter.ScopeBoxString() + " - "))
                        {
                            // parameterName itself is reassigned, so every later element is looked
                            // up by the stripped name.
                            parameterName = parameterName.Replace(LanguageConverter.ScopeBoxString() + " - ", "");
                            elementParameter = e.LookupParameter(parameterName);
                        }
                        // A missing parameter becomes an empty string here, so it can still match
                        // DoesNotEqual or DoesNotContain.
                        if (Compare(filterEvaluator, GetParameterValueAsString(elementParameter).ToUpper(), input.ToUpper()))
                            result.Add(e);
                    }
                    else
                    {
                        // lookup type parameter
                        ElementType elementType = e.Document.GetElement(e.GetTypeId()) as ElementType;

                        // A type parameter with the same Definition.Name takes precedence over the
                        // instance parameter.
                        Parameter typeParameter = null;
                        if (elementType != null)
                            typeParameter = elementType.Parameters.OfType<Parameter>().FirstOrDefault(p => p.Definition.Name == parameterName);
                        Parameter elementParameter = typeParameter ?? e.LookupParameter(parameterName);

                        // Elements without the parameter are skipped for every evaluator,
                        // DoesNotEqual included.
                        if (elementParameter != null && elementParameter.Element != null)
                        {
                            Parameter userSelectedParameterValue = null;
                            if (elementParameter.StorageType == StorageType.Integer)
                            {
                                // The input is matched against the display strings of the
                                // candidate parameters, so a shown value maps back to a parameter
                                // holding the raw integer.
                                userSelectedParameterValue = possibleParameters?.FirstOrDefault(p => GetParameterValueAsString(p) == input);
                            }

                            // The candidate lookup uses the input as typed. Only after that is the
                            // input passed through UnitUtil.GetCorrectUnitsBasedOnProjectUnits for
                            // the string comparison below.
                            if (elementParameter.StorageType == StorageType.Double && e.Document.DisplayUnitSystem == DisplayUnit.METRIC && hasBeenConverted == false)
                            {
                                double number;
                                if (double.TryParse(input, out number))
                                {
                                    userSelectedParameterValue = possibleParameters?.FirstOrDefault(p => GetParameterValueAsString(p) == input);
                                    input = UnitUtil.GetCorrectUnitsBasedOnProjectUnits(DisplayUnit.METRIC, number).ToString();
                                    hasBeenConverted = true;
                                }
                            }

                            // With a matched candidate, the comparison is parameter to parameter.
                            // Otherwise it falls back to upper-cased strings, which are parsed as
                            // numbers where the storage type allows.
                            if (userSelectedParameterValue != null)
                            {
                                if (Compare(filterEvaluator, elementParameter, userSelectedParameterValue))
                                    result.Add(e);
                            }
                            else if (Compare(filterEvaluator, elementParameter.StorageType, GetParameterValueAsString(elementParameter).ToUpper(), input.ToUpper()))
                            {
                                result.Add(e);
                            }
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// These are the evaluator sets offered per storage type. String, ElementId and any other
        /// type not Integer or Double get the text evaluators.
        /// </summary>
        private static IEnumerable<FilterEvaluator> stringEvaluators = new List<FilterEvaluator>
        {
            FilterEvaluator.Equals,
            FilterEvaluator.DoesNotEqual,
            FilterEvaluator.Contains,
            FilterEvaluator.DoesNotContain,
            FilterEvaluator.StartsWith,
            FilterEvaluator.EndsWith
        };

        private static IEnumerable<FilterEvaluator> doubleEvaluators = new List<FilterEvaluator>
        {
            FilterEvaluator.Equals,
            FilterEvaluator.DoesNotEqual,
            FilterEvaluator.GreaterThan,
            FilterEvaluator.LessThan
        };

        /// <summary>
        /// Integers offer only equality tests.
        /// </summary>
        private static IEnumerable<FilterEvaluator> intEvaluators = new List<FilterEvaluator>
        {
            FilterEvaluator.Equals,
            FilterEvaluator.DoesNotEqual
        };

        public static List<FilterEvaluator> GetPossibleEvaluatorsForParameterType(ModelStorageType currentParameterStorageType)
        {
            IEnumerable<FilterEvaluator> allEvaluators;
            switch (currentParameterStorageType)
            {
                case ModelStorageType.Integer:
                    allEvaluators = intEvaluators;
                    break;
                case ModelStorageType.Double:
                    allEvaluators = doubleEvaluators;
                    break;
                default:
                    allEvaluators = stringEvaluators;
                    break;
            }

            // A new list is returned each call, so callers can change it without touching the
            // shared sets.
            return allEvaluators.ToList();
        }

        public static (List<Parameter>, List<Parameter>, List<string>) GetAllParameterValues(Document doc, int categoryId, string parameterName)
        {
            // Only element types of the category are collected at first. categoryId is cast
            // directly to BuiltInCategory.
            var things = doc.NewCollector().OfCategory((BuiltInCategory)categoryId).WhereElementIsElementType().ToElements().ToList();

            List<Parameter> allParameters = null;
            List<Parameter> typeParameters = null;

            if (parameterName == LanguageConverter.TypeString())
            {
                // Wall types give "Family: Type" strings to match FilterElements. Other categories
                // give bare type names, which are not de-duplicated.
                if (categoryId == (int)BuiltInCategory.OST_Walls && things.OfType<WallType>().Any())
                {
                    var distinctValues = things.OfType<WallType>().ToList().Select(t => t.FamilyName + ": " + t.Name).ToList();
                    // Both parameter lists are null here, and FilterElements takes its Type branch
                    // regardless of them.
                    return (null, null, distinctValues);
                }
                else
                {
                    var distinctValues = things.Select(t =>
                    {
                        return t.Name;
                    }).ToList();

                    return (null, null, distinctValues);
                }
            }
            else
            {
                // Each type contributes its first parameter with that name, but only if it has a
                // value. typeParameters keeps this type-level list even when the instance fallback
                // below replaces allParameters.
                typeParameters = things.Select(e =>
                {
                    return e.Parameters.OfType<Parameter>().FirstOrDefault(p => p.Definition.Name == parameterName);
                }).Where(p => p != null).Where(p => p.HasValue).ToList();

                allParameters = typeParameters;

                // If no type carries a valued parameter of that name, instances of the category
                // are searched instead, and typeParameters stays an empty list.
                if (!allParameters.Any())
                {
                    allParameters = doc.NewCollector().OfCategory((BuiltInCategory)categoryId).WhereElementIsNotElementType().ToElements().ToList()
                    .Select(e =>
                    {
                        return e.Parameters.OfType<Parameter>().FirstOrDefault(p => p.Definition.Name == parameterName);
                    })
                    .Where(p => p != null).Where(p => p.HasValue).ToList();
                }
            }

            // default is (null, null, null), so callers get no value strings when nothing was
            // found.
            if (!allParameters.Any())
                return default;

            // These are the distinct display strings, in first-seen order, that a user picks from
            // and that FilterElements later matches its input against.
            var distinctOnlyValues = allParameters.Select(p => GetParameterValueAsString(p)).Distinct().ToList();

            return (allParameters, typeParameters, distinctOnlyValues);
        }

        public static string GetParameterValueAsString(Parameter parameter)
        {
            // A null or valueless parameter yields an empty string, so callers can call ToUpper on
            // the result without a null check.
            if (parameter is null || !parameter.HasValue)
                return "";

            switch (parameter.StorageType)
            {
                case StorageType.Integer:
                    // Display text is preferred, and the raw value is used when there is none.
                    return parameter.AsValueString() ?? parameter.AsInteger().ToString();
                case StorageType.Double:
                    // Doubles always use the raw internal value, formatted with the current
                    // culture, not the display text.
                    return parameter.AsDouble().ToString();
                case StorageType.String:
                    return parameter.AsValueString() ?? parameter.AsString().ToString();
                case StorageType.ElementId:
                    return parameter.AsValueString() ?? parameter.AsElementId().ToString();
            }

            return string.Empty; //StorageType.None and unspecified fall here
        }

        /// <summary>
        /// GreaterThan and LessThan on Integer or Double compare the stored values. Every other
        /// evaluator and storage type compares the display strings of both parameters.
        /// </summary>
        public static bool Compare(FilterEvaluator filterEvaluator, Parameter elementParameter, Parameter userSelectedParameterValue)
        {
            if (elementParameter.StorageType == StorageType.Integer)
            {
                switch (filterEvaluator)
                {
                    case FilterEvaluator.GreaterThan:
                        return elementParameter.AsInteger().CompareTo(userSelectedParameterValue.AsInteger()) == 1;
                    case FilterEvaluator.LessThan:
                        return elementParameter.AsInteger().CompareTo(userSelectedParameterValue.AsInteger()) == -1;
                }
            }

            if (elementParameter.StorageType == StorageType.Double)
            {
                switch (filterEvaluator)
                {
                    case FilterEvaluator.GreaterThan:
                        return elementParameter.AsDouble().CompareTo(userSelectedParameterValue.AsDouble()) == 1;
                    case FilterEvaluator.LessThan:
                        return elementParameter.AsDouble().CompareTo(userSelectedParameterValue.AsDouble()) == -1;
                }
            }

            string currentStorageTypeValue = GetParameterValueAsString(elementParameter);
            string currentUserParameterValue = GetParameterValueAsString(userSelectedParameterValue);

            return Compare(filterEvaluator, currentStorageTypeValue, currentUserParameterValue);
        }
        /// <summary>
        /// For Integer and Double, both strings are parsed and GreaterThan and LessThan compare
        /// numerically. For example, "10" GreaterThan "9" is true as integers but false as strings,
        /// because '1' sorts before '9'. A failed parse or another evaluator falls through to
        /// string comparison.
        /// </summary>
        public static bool Compare(FilterEvaluator filterEvaluator,StorageType storageType, string value1, string value2)
        {
            if (storageType == StorageType.Integer)
            {
                if (int.TryParse(value1,out int int1) && int.TryParse(value2, out int int2))
                {
                    switch (filterEvaluator)
                    {
                        case FilterEvaluator.GreaterThan:
                            return int1.CompareTo(int2) == 1;
                        case FilterEvaluator.LessThan:
                            return int1.CompareTo(int2) == -1;
                    }
                }
            }

            if (storageType == StorageType.Double)
            {
                if (double.TryParse(value1, out double double1) && double.TryParse(value2, out double double2))
                {
                    switch (filterEvaluator)
                    {
                        case FilterEvaluator.GreaterThan:
                            return double1.CompareTo(double2) == 1;
                        case FilterEvaluator.LessThan:
                            return double1.CompareTo(double2) == -1;
                    }
                }
            }

            return Compare(filterEvaluator, value1, value2);
        }

        /// <summary>
        /// Equals and the Contains, StartsWith and EndsWith tests are case-sensitive, so callers
        /// upper-case both sides where case should not matter.
        /// </summary>
        public static bool Compare(FilterEvaluator filterEvaluator, string value1, string value2)
        {
            // A null on either side never matches, even for DoesNotEqual or DoesNotContain.
            if (value1 == null || value2 == null) return false;
            switch (filterEvaluator)
            {
                case FilterEvaluator.Equals:
                    return value1.Equals(value2);
                case FilterEvaluator.DoesNotEqual:
                    return !value1.Equals(value2);
                case FilterEvaluator.GreaterThan:
                    // Ordering here is the string's culture-sensitive CompareTo, not numeric.
                    return value1.CompareTo(value2) > 0;
                case FilterEvaluator.LessThan:
                    return value1.CompareTo(value2) == -1;
                case FilterEvaluator.Contains:
                    return value1.ToString().Contains(value2);
                case FilterEvaluator.DoesNotContain:
                    return !value1.ToString().Contains(value2);
                case FilterEvaluator.StartsWith:
                    return value1.StartsWith(value2);
                case FilterEvaluator.EndsWith:
                    return value1.EndsWith(value2);
            }
            // An evaluator not listed above matches nothing.
            return false;
        }
    }
}
