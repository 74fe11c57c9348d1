/*
 * Collects element view models from the host Revit document and from any selected linked models,
 * narrows them with a user filter set, and turns the matching Revit elements back into view
 * models. GetFilterElementsBasedOnElementSelectionList drives the path. GetAllModelElements yields
 * one (document, elements) pair per resolved model, and ReturnFilteredElements applies the filter
 * set to each pair. FilterElements does the work for a single filter: it resolves view models to
 * Revit elements, calls Filter.FilterElements and rebuilds view models. Filters combine as AND
 * when TrueForAll is set and as OR otherwise, and
 * ReturnFilteredElementsBasedOnNewlyCreatedElements runs the same combination on given unique ids
 * in the host document.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Filters;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Revit.Convert.UI;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Revit.RevitBlazorConnectors
{
    /// <summary>
    /// Holds no state; every member is static and works on the documents and filter sets passed in
    /// or on the shared RevitState document.
    /// </summary>
    public class FilterElementsHelper
    {
        /// <summary>
        /// Returns the filtered elements of every selected model as one flat list, in the order the
        /// models were selected; models that could not be resolved contribute nothing.
        /// </summary>
        public static List<ElementViewModel> GetFilterElementsBasedOnElementSelectionList(
            ElementSelectionList elementSelectionList)
        {
            // Each pair keeps the document its elements came from, because filtering must resolve
            // unique ids in that same document.
            var data = GetAllModelElements(elementSelectionList);
            var finalElementList = new List<ElementViewModel>();
            foreach (var (doc, allElementsOfCategory) in data)
            {
                finalElementList.AddRange(ReturnFilteredElements(doc, allElementsOfCategory, elementSelectionList.FilterSet));
            }

            return finalElementList;
        }

        /// <summary>
        /// Produces one (document, elements) pair per entry in RevitModelsSelected that can be
        /// resolved, and silently skips the others.
        /// </summary>
        public static List<(Document, List<ElementViewModel>)> GetAllModelElements(
            ElementSelectionList elementSelectionList)
        {
            var returnSet = new List<(Document, List<ElementViewModel>)>();
            foreach (var linkedModelId in elementSelectionList.RevitModelsSelected)
            {
                // A null or empty id stands for the host document rather than a linked model.
                if (string.IsNullOrEmpty(linkedModelId))
                {
                    // Copies the selection's category into its filter set as a side effect. Only
                    // the host branch does this, so a selection that holds linked models alone
                    // leaves FilterSet.Category unchanged.
                    elementSelectionList.FilterSet.Category = elementSelectionList.CategoryId;
                    var hostPieces = RevitViewModelBuilder.BuildElementViewModelsFromCurrentDocument(
                        elementSelectionList.CategoryId).ToList();

                    returnSet.Add((RevitState.Document, hostPieces));
                    continue;
                }

                // A linked model is matched by UniqueId against the models listed in
                // RevitStateViewModel; when there is no match, the id is skipped.
                var linkedModelViewModel = RevitStateViewModel.Instance.RevitModelsInDocument.FirstOrDefault(x =>
                    x.UniqueId.Equals(linkedModelId));
                if (linkedModelViewModel != null)
                {
                    var (linkedDoc, linkedPieces) = ElementFilterSelection.GetLinkedModelElements(
                        RevitState.Document, linkedModelViewModel.ElementName, elementSelectionList.CategoryId);

                    // A linked model whose document comes back null is dropped, so this pair is
                    // never paired with a null document.
                    if (linkedDoc != null)
                    {
                        returnSet.Add((linkedDoc, linkedPieces.Select(x => (ElementViewModel)x).ToList()));
                    }
                }
            }

            return returnSet;
        }

        /// <summary>
        /// Applies every filter in the set to elements of one document and returns the survivors.
        /// </summary>
        public static IEnumerable<ElementViewModel> ReturnFilteredElements(Document doc,
            List<ElementViewModel> allElementsOfCategory, CYROREXFilterSet cyrorexFilterSet)
        {
            // With no filters, the input list itself is returned, not a copy.
            if (!cyrorexFilterSet.Filters.Any())
            {
                return allElementsOfCategory;
            }

            // AND starts from a copy of every element and narrows it with each filter. OR starts
            // empty and grows with each filter's matches.
            var elementsPassingFilters = cyrorexFilterSet.TrueForAll
                ? new List<ElementViewModel>(allElementsOfCategory)
                : new List<ElementViewModel>();

            foreach (var filter in cyrorexFilterSet.Filters)
            {
                // Writes an empty string back into the filter object, so the caller's filter no
                // longer holds null after this call.
                if (filter.Input == null)
                {
                    filter.Input = "";
                }

                // Candidate instance and type parameter values are looked up per filter, using the
                // filter's own CategoryId and parameter name in this document.
                var (possibleParameters, possibleTypeParameters, _) =
                    Filter.GetAllParameterValues(doc, filter.CategoryId, filter.ParameterName);

                // Under AND, each filter only sees what the previous filters kept. For example, if
                // filter A keeps {1,2} and filter B keeps {2,3}, the result is [2].
                if (cyrorexFilterSet.TrueForAll)
                {
                    elementsPassingFilters =
                        FilterElements(doc, elementsPassingFilters, filter, possibleParameters, possibleTypeParameters)
                            .ToList();
                }
                else
                {
                    // Under OR, each filter runs against the full element list. With the same A
                    // and B, the list grows to [1,2], then to [1,2,3].
                    var otherFilteredElements = FilterElements(
                            doc,
                            allElementsOfCategory,
                            filter,
                            possibleParameters,
                            possibleTypeParameters).Where(e => !elementsPassingFilters.Contains(e))
                        .ToList();


                    // Except also removes duplicates within one filter's own matches, so each
                    // element appears at most once, as decided by the view model's equality.
                    elementsPassingFilters.AddRange(otherFilteredElements.Except(elementsPassingFilters));
                }
            }

            return elementsPassingFilters;
        }

        /// <summary>
        /// Filters only the host-document elements whose UniqueId appears in uniqueIds, taking the
        /// category from the filter set rather than from a selection.
        /// </summary>
        public static IEnumerable<ElementViewModel> ReturnFilteredElementsBasedOnNewlyCreatedElements(
            List<string> uniqueIds, CYROREXFilterSet cyrorexFilterSet)
        {
            // Every element of the category is built first, then narrowed by a linear Contains
            // lookup for each element.
            var elementsOfCategory = RevitViewModelBuilder
                .BuildElementViewModelsFromCurrentDocument(cyrorexFilterSet.Category).Where(x => uniqueIds.Contains(x.UniqueId)).ToList();


            // When the set has no filters, all matching elements are returned unfiltered.
            if (!cyrorexFilterSet.Filters.Any())
            {
                return elementsOfCategory;
            }

            // Combines filters with the same AND/OR rules as ReturnFilteredElements, always
            // against RevitState.Document.
            var elementsPassingFilters = cyrorexFilterSet.TrueForAll
                ? new List<ElementViewModel>(elementsOfCategory)
                : new List<ElementViewModel>();

            foreach (var filter in cyrorexFilterSet.Filters)
            {
                var (possibleParameters, possibleTypeParameters, _) =
                    Filter.GetAllParameterValues(RevitState.Document, filter.CategoryId, filter.ParameterName);

                if (cyrorexFilterSet.TrueForAll)
                {
                    elementsPassingFilters = FilterElements(
                            RevitState.Document,
                            elementsPassingFilters,
                            filter,
                            possibleParameters,
                            possibleTypeParameters)
                        .ToList();
                }
                else
                {
                    var otherFilteredElements = FilterElements(
                            RevitState.Document,
                            elementsOfCategory,
                            filter,
                            possibleParameters,
                            possibleTypeParameters).Where(e => !elementsPassingFilters.Contains(e))
                        .ToList();

                    elementsPassingFilters.AddRange(otherFilteredElements.Except(elementsPassingFilters));
                }
            }

            return elementsPassingFilters;
        }


        /// <summary>
        /// Applies a single filter to elements of doc and returns new view models for the matches,
        /// built from the Revit elements and not from the inputs.
        /// </summary>
        public static List<ElementViewModel> FilterElements(Document doc,
            List<ElementViewModel> elements,
            CYROREXFilter cyrorexFilter,
            List<Parameter> possibleParameters,
            List<Parameter> possibleTypeParameters)
        {
            List<Element> results = new List<Element>();

            // Linked documents need ids stripped of their "@title" suffix before lookup; host ids
            // are used as they are.
            if (doc.IsLinked)
            {
                var resolvedElements = new List<Element>();
                foreach (var je in elements)
                {
                    if (je is LinkedElementViewModel)
                    {
                        // Linked entries carry "uniqueId@docTitle"; only the part before '@' is
                        // looked up in the linked document. Other entries, such as those an
                        // earlier filter returned, are looked up by their plain UniqueId.
                        var p = je.UniqueId.Split('@');

                        var element =
                            doc.GetElement(p.FirstOrDefault());
                        if (element != null)
                        {
                            resolvedElements.Add(element);
                        }
                    }
                    else
                    {
                        var element = doc.GetElement(je.UniqueId);
                        if (element != null)
                        {
                            resolvedElements.Add(element);
                        }
                    }
                }

                // Passes only elements that were found in this document; ids that do not resolve
                // here are lost from the result.
                var filteredLinkedElements = resolvedElements.Where(e => e != null).ToList();
                results = Filter.FilterElements(filteredLinkedElements, cyrorexFilter.ParameterName, cyrorexFilter.Input,
                    cyrorexFilter.Evaluator, possibleTypeParameters, possibleParameters).ToList();
            }
            else
            {
                // Host path: each UniqueId is looked up directly, and ids that are missing in doc
                // are dropped.
                results = Filter.FilterElements(
                        elements.Select(e => doc.GetElement(e.UniqueId))
                            .Where(e => e != null).ToList(),
                        cyrorexFilter.ParameterName, cyrorexFilter.Input, cyrorexFilter.Evaluator, possibleTypeParameters,
                        possibleParameters)
                    .ToList();
            }

            // Results are rebuilt by element kind, so linked rooms and levels again carry the
            // "@title" suffix that a later filter pass splits off.
            var returnSet = new List<ElementViewModel>();

            foreach (var element in results)
            {
                switch (element)
                {
                    // A room in a linked document named Office, numbered 101, in a document titled
                    // Arch gets the display text "101 - Office@Arch" and the id "<uniqueId>@Arch".
                    case Autodesk.Revit.DB.Architecture.Room room:
                        if (doc.IsLinked)
                        {
                            returnSet.Add(new RoomViewModel(
                                doc.Title,
                                room.Id.GetElementIdInteger(),
                                room.Number + " - " + room.get_Parameter(
                                    BuiltInParameter.ROOM_NAME).AsString() + "@" + doc.Title,
                                room.Number,
                                element.UniqueId + "@" + doc.Title));
                        }
                        else
                        {
                            // Host rooms keep the plain UniqueId and are shown as "Number - Name"
                            // with no suffix.
                            returnSet.Add(new ElementViewModel(
                                doc.Title,
                                room.Id.GetElementIdInteger(),
                                room.UniqueId,
                                room.Number + " - " + room.get_Parameter(
                                    BuiltInParameter.ROOM_NAME).AsString(),
                                false));
                        }

                        break;

                    // ViewSheet derives from View, so this case must come before the View case, or
                    // sheets would be matched as plain views.
                    case ViewSheet viewSheet:
                        returnSet.Add(new ElementViewModel(
                            doc.Title,
                            viewSheet.Id.GetElementIdInteger(),
                            viewSheet.UniqueId,
                            viewSheet.Title,
                            false));
                        break;

                    case View view:
                        returnSet.Add(new ElementViewModel(
                            doc.Title,
                            view.Id.GetElementIdInteger(),
                            view.UniqueId,
                            view.Title,
                            false));
                        break;

                    // Linked levels also record ProjectElevation and get the same "@title" suffix
                    // on both name and id.
                    case Level level:
                        if (doc.IsLinked)
                        {
                            returnSet.Add(new LevelViewModel(
                                doc.Title,
                                level.Id.GetElementIdInteger(),
                                level.Name + "@" + doc.Title,
                                level.ProjectElevation,
                                element.UniqueId + "@" + doc.Title));
                        }
                        else
                        {
                            returnSet.Add(new ElementViewModel(
                                doc.Title,
                                element.Id.GetElementIdInteger(),
                                element.UniqueId,
                                element.Name,
                                false));
                        }

                        break;

                    // Every other element kind, linked or not, uses its plain UniqueId and Name.
                    default:
                        returnSet.Add(new ElementViewModel(
                            doc.Title,
                            element.Id.GetElementIdInteger(),
                            element.UniqueId,
                            element.Name,
                            false));
                        break;
                }
            }


            return returnSet;
        }
    }
}
