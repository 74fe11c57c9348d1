/*
 * Narrows a list of Revit element UniqueIds to one representative per family, type, wall geometry
 * or Mark value, and builds view models for element instances of one category in another open
 * document. The public filter entry point resolves ids against RevitState.Document and sends the
 * resolved elements to one private filter, chosen by the UniqueElementSelection value. Each filter
 * walks the elements in input order and keeps the first element for each key, so the result
 * follows the input order. Every filter returns UniqueId strings, and when nothing is kept it
 * falls back to all resolved ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.Revit.Convert.UI
{
    public static class ElementFilterSelection
    {
        /// <summary>
        /// Gives back the input list itself when it holds zero or one id, when no id resolves to an
        /// element, or when the filter value matches none of the four handled cases. Otherwise ids
        /// that do not resolve are dropped before filtering, so the result can be shorter even
        /// without duplicates.
        /// </summary>
        public static List<string> UniqueElementSelectionFilters(List<string> elementsSelected, UniqueElementSelection specialFilter)
        {
            if(!elementsSelected.Any() || elementsSelected.Count == 1)
            {
                return elementsSelected;
            }

            var elements = elementsSelected.Select(x => RevitState.Document.GetElement(x)).Where(e => e != null).ToList();
            if (!elements.Any())
            {
                return elementsSelected;
            }

            if (specialFilter.Equals(UniqueElementSelection.UniqueElementsByFamily))
            {
                return SpecialFilterUniqueFamilies(elements);
            }
            if (specialFilter.Equals(UniqueElementSelection.UniqueElementsByType))
            {
                return SpecialFilterUniqueTypes(elements);
            }
            if (specialFilter.Equals(UniqueElementSelection.UniqueElementsByGeometry))
            {
                return SpecialFilterUniqueGeometry(elements);
            }
            if (specialFilter.Equals(UniqueElementSelection.UniqueElementsByMark))
            {
                return SpecialFilterUniqueMark(elements);
            }

            return elementsSelected;
        }

        private static List<string> SpecialFilterUniqueFamilies(List<Element> elementsSelected)
        {
            var uniqueElementsIds = new List<string>();
            var uniqueElementsToConvert = new List<Element>();

            // Only the first element decides which branch every element takes, so in a mixed
            // selection the later elements follow the first one's kind.
            var isFamilyInstances = elementsSelected.FirstOrDefault() is FamilyInstance;
            foreach(var element in elementsSelected)
            {
                if (isFamilyInstances)
                {
                    var type = RevitState.Document.GetElement(element.GetTypeId());
                    // The key falls back from the symbol's family to the type itself and then to
                    // the element's own UniqueId. With no type found, the element is its own key
                    // and is always kept.
                    var id = (type as FamilySymbol)?.Family.UniqueId ?? type?.UniqueId ?? element.UniqueId;
                    if (!uniqueElementsIds.Contains(id))
                    {
                        uniqueElementsIds.Add(id);
                        uniqueElementsToConvert.Add(element);
                    }
                }
                else
                {
                    // Non-instance elements are grouped by their ElementType. Two walls of one
                    // wall type share a key, so only the first is kept.
                    var id = (RevitState.Document.GetElement(element.GetTypeId()) as ElementType)?.UniqueId ?? element.UniqueId;
                    if (!uniqueElementsIds.Contains(id))
                    {
                        uniqueElementsIds.Add(id);
                        uniqueElementsToConvert.Add(element);
                    }
                }
            }

            if (uniqueElementsToConvert.Any())
            {
                return uniqueElementsToConvert.Select(x => x.UniqueId).ToList();
            }

            return elementsSelected.Select(x => x.UniqueId).ToList();
        }

        private static List<string> SpecialFilterUniqueTypes(List<Element> elementsSelected)
        {
            var uniqueElementsIds = new List<string>();
            var uniqueElementsToConvert = new List<Element>();

            // Both branches below key on the ElementType UniqueId, so family instances and other
            // elements are grouped the same way here.
            var isFamilyInstances = elementsSelected.FirstOrDefault() is FamilyInstance;
            foreach (var element in elementsSelected)
            {
                if (isFamilyInstances)
                {
                    var id = (RevitState.Document.GetElement(element.GetTypeId()) as ElementType)?.UniqueId ?? element.UniqueId;
                    if (!uniqueElementsIds.Contains(id))
                    {
                        uniqueElementsIds.Add(id);
                        uniqueElementsToConvert.Add(element);
                    }
                }
                else
                {
                    var id = (RevitState.Document.GetElement(element.GetTypeId()) as ElementType)?.UniqueId ?? element.UniqueId;
                    if (!uniqueElementsIds.Contains(id))
                    {
                        uniqueElementsIds.Add(id);
                        uniqueElementsToConvert.Add(element);
                    }
                }
            }

            if (uniqueElementsToConvert.Any())
            {
                return uniqueElementsToConvert.Select(x => x.UniqueId).ToList();
            }

            return elementsSelected.Select(x => x.UniqueId).ToList();
        }

        /// <summary>
        /// Keeps the first element for each non-empty Mark and every element whose Mark is empty.
        /// For marks A, A, empty, B, it keeps the first, third and fourth elements.
        /// </summary>
        private static List<string> SpecialFilterUniqueMark(List<Element> elementsSelected)
        {
            var uniqueMarks = new List<string>();
            var uniqueElementsToConvert = new List<Element>();

            foreach (var element in elementsSelected)
            {
                var elementMark = element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                if(elementMark == null)
                {
                    // If any element has no Mark parameter at all, filtering stops and every
                    // resolved id is returned, including elements already checked.
                    return elementsSelected.Select(x => x.UniqueId).ToList();
                }

                var mark = elementMark.AsString();
                if (!string.IsNullOrEmpty(mark) && !uniqueMarks.Contains(mark))
                {
                    uniqueMarks.Add(mark);
                    uniqueElementsToConvert.Add(element);
                }
                else if(string.IsNullOrEmpty(mark))
                {
                    uniqueElementsToConvert.Add(element);
                }
            }

            if (uniqueElementsToConvert.Any())
            {
                return uniqueElementsToConvert.Select(x => x.UniqueId).ToList();
            }

            return elementsSelected.Select(x => x.UniqueId).ToList();
        }

        private static List<string> SpecialFilterUniqueGeometry(List<Element> elementsSelected)
        {
            // Family instances are grouped by type, not by geometry. Other elements are checked by
            // the first element's category, and any category other than the one tested below is
            // returned unfiltered.
            var isFamilyInstures = elementsSelected.FirstOrDefault() is FamilyInstance;

            if (isFamilyInstures)
            {
                return SpecialFilterUniqueTypes(elementsSelected);
            }

            var firstElementCategory = FamilyElementUtil.GetElementIdInteger(elementsSelected.FirstOrDefault().Category.Id);

            //wall
            if (firstElementCategory.Equals(-2000011))
            {
                return UniqueWallsByGeometry(elementsSelected);
            }

            return elementsSelected.Select(x => x.UniqueId).ToList();
        }

        /// <summary>
        /// Treats two walls as alike when their height parameter and location curve length are
        /// equal after rounding to one decimal place. Elements that are not Wall, or whose location
        /// is not a curve, are skipped and left out of the result.
        /// </summary>
        private static List<string> UniqueWallsByGeometry(List<Element> elementsSelected)
        {
            var uniqueElementsIds = new List<string>();
            var mapOfUniqueElements = new List<(double, double)>();

            foreach(var element in elementsSelected.OfType<Wall>())
            {
                // This check only drops a wall whose UniqueId was already kept, which covers a
                // repeated id in the input.
                if (uniqueElementsIds.Contains(element.UniqueId))
                {
                    continue;
                }

                if (!(element.Location is LocationCurve locationCurve))
                {
                    continue;
                }

                var curve = locationCurve.Curve;
                if (curve == null)
                {
                    continue;
                }

                // Rounding makes near-equal sizes match: a length of 10.04 and one of 9.96 both
                // become 10.0. Math.Round's default rounds a tie to the even digit, so 2.25
                // becomes 2.2.
                var height = Math.Round(element.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 1);
                var length = Math.Round(curve.Length, 1);

                var sample = (height, length);
                if (!mapOfUniqueElements.Contains(sample))
                {
                    mapOfUniqueElements.Add(sample);
                    uniqueElementsIds.Add(element.UniqueId);
                }
            }

            if (uniqueElementsIds.Any())
            {
                return uniqueElementsIds;
            }

            return elementsSelected.Select(x => x.UniqueId).ToList();
        }

        /// <summary>
        /// Looks for an open document whose Title equals linkedModelTitle with every ".rvt"
        /// removed, and returns (null, empty list) when there is none. The first Title match wins.
        /// </summary>
        public static (Document, List<LinkedElementViewModel>) GetLinkedModelElements(Document doc, string linkedModelTitle, int categoryId)
        {
            var documents = doc.Application.Documents;
            Document linkedDocument = null;
            foreach (Document document in documents)
            {
                if (document.Title.Equals(linkedModelTitle.Replace(".rvt", "")))
                {
                    linkedDocument = document;
                    break;
                }
            }

            if (linkedDocument == null)
            {
                return (null, new List<LinkedElementViewModel>());
            }

            // The integer categoryId is cast straight to BuiltInCategory, and
            // WhereElementIsNotElementType keeps only instances, not types.
            var elements = linkedDocument.NewCollector().OfCategory((BuiltInCategory)categoryId).WhereElementIsNotElementType().ToElements().ToList();
            var results = new List<LinkedElementViewModel>();
            foreach (var el in elements)
            {
                // The key joins the element's UniqueId with the title as passed, ".rvt" included,
                // for example an id followed by "@Model.rvt". The first argument uses the matched
                // document's Title, which has no ".rvt".
                results.Add(new LinkedElementViewModel(linkedDocument.Title, FamilyElementUtil.GetElementIdInteger(el.Id), "", el.UniqueId + "@" + linkedModelTitle, linkedModelTitle));
            }

            return (linkedDocument, results);
        }
    }
}
