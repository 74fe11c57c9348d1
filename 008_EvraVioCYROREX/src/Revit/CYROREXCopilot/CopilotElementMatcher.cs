/*
 * Turns free-text element names into concrete selections on a task. SelectBestElement picks one
 * element from a list it is given. ApplyPreSelectedElementsToTask first resolves phrases such as
 * "current" or "active" to the active view. Then, for each selection list on the task and inside
 * its groups, it fetches that category's elements from the shared RevitStateViewModel and
 * fuzzy-matches every remaining name. Scores come from CalculateFuzzyScore, which gives fixed
 * scores for equality and containment and a Levenshtein-based percentage otherwise. Most methods
 * catch exceptions and return null, an empty list or false instead.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using EvraVio.CYROREX.UI.Web2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


namespace EvraVio.CYROREX.Revit.CYROREXCopilot
{
    public static class CopilotElementMatcher
    {
        /// <summary>
        /// Returns the highest-scoring element above 65. Failing that, it returns the first element
        /// whose name contains the search text, and failing that, the first element of the list. It
        /// returns null for blank input or for a null or empty list.
        /// </summary>
        public static ElementViewModel SelectBestElement(
            string desiredValue,
            List<ElementViewModel> availableElements)
        {
            if (string.IsNullOrWhiteSpace(desiredValue)) return null;
            if (availableElements == null) return null;
            if (!availableElements.Any()) return null;
            try
            {
                // Upper-casing here lets the containment fallback below compare without regard to
                // case.
                var searchValue = desiredValue.ToUpper();
                var allElementMatches = new List<(ElementViewModel element, int score)>();
                foreach (var element in availableElements)
                {
                    // Null or unnamed elements get no score, so they can't win the scored pass,
                    // though the first-element fallback can still return them.
                    if (element == null || string.IsNullOrWhiteSpace(element.ElementName))
                        continue;
                    var score = CalculateFuzzyScore(searchValue, element.ElementName.ToUpper());
                    allElementMatches.Add((element, score));
                }
                // A score above 65 is required. OrderByDescending is stable, so on a tie the
                // element earlier in the list wins; for example "KITCHN" against "KITCHEN" scores
                // 85 and is accepted.
                var exactMatch = allElementMatches
                    .Where(m => m.score > 65)
                    .OrderByDescending(m => m.score)
                    .FirstOrDefault();

                // When nothing passes the threshold, FirstOrDefault yields a default tuple whose
                // element is null.
                if (exactMatch.element != null)
                {
                    return exactMatch.element;
                }
                var containsMatch = availableElements.FirstOrDefault(e =>
                    !string.IsNullOrEmpty(e.ElementName) &&
                    e.ElementName.ToUpper().Contains(searchValue));
                if (containsMatch != null)
                {
                    return containsMatch;
                }

                // As a last resort the first element is returned whatever its name, so a non-empty
                // list gives a non-null result unless its first entry is null.
                var defaultElement = availableElements.FirstOrDefault();
                return defaultElement ;
            }
            catch (Exception)
            {
                return availableElements.FirstOrDefault();
            }
        }

        /// <summary>
        /// Rewrites the task's selection lists from user-supplied names and reports whether
        /// anything was set. A name that selects the active view is removed from the caller's list,
        /// which is therefore modified. With no names it can still return true for category tasks
        /// and for selection or element tasks aimed at views or sheets, even when no list changed.
        /// </summary>
        public static bool ApplyPreSelectedElementsToTask(CYROREXTask cyrorexTask, List<string> preSelectedElements)
        {
            try
            {
                var changesApplied = false;
                if (preSelectedElements == null || !preSelectedElements.Any())
                {
                    // For Transfer or Archive tasks, an empty name list means the active view is
                    // selected by default.
                    if (cyrorexTask.Action == ItemAction.Transfer || cyrorexTask.Action == ItemAction.Archive)
                    {
                        changesApplied = AddActiveViewToList(cyrorexTask);
                    }

                    return (cyrorexTask.ActionObject == TaskObject.Category ||
                            (cyrorexTask.ActionObject == TaskObject.Selection && cyrorexTask.ProjectElement == TaskObject.View) ||
                            (cyrorexTask.ActionObject == TaskObject.Element && cyrorexTask.ProjectElement == TaskObject.View) ||
                            (cyrorexTask.ActionObject == TaskObject.Element && cyrorexTask.ProjectElement == TaskObject.Sheet) ||
                            (cyrorexTask.ActionObject == TaskObject.Selection && cyrorexTask.ProjectElement == TaskObject.Sheet) ||
                            changesApplied);
                }
                // Handle Shared/LocalExport tasks with element names mixed together
                if (cyrorexTask.Action == ItemAction.Transfer || cyrorexTask.Action == ItemAction.Archive)
                {
                    // ActiveViewNames are upper-case, so each input is upper-cased before the
                    // substring test; "Current view" matches "CURRENT".
                    if (preSelectedElements.Any(x => ActiveViewNames.Any(name => x.ToUpper().Contains(name))))
                    {
                        var foundActiveView = false;
                        var matchedElement = "";

                        foreach (var selectedElement in preSelectedElements)
                        {
                            // Only the first phrase that actually selects the active view is
                            // removed; any other view phrases stay in the list and go through
                            // fuzzy matching below.
                            foundActiveView = false;

                            if (ActiveViewNames.Any(name => selectedElement.ToUpper().Contains(name)))
                            {
                                foundActiveView = AddActiveViewToList(cyrorexTask);
                            }

                            if (foundActiveView)
                            {
                                matchedElement = selectedElement;
                                break;
                            }
                        }

                        // Remove deletes only the first occurrence, so a duplicated phrase leaves
                        // one copy in the list.
                        if (foundActiveView && preSelectedElements.Contains(matchedElement))
                        {
                            preSelectedElements.Remove(matchedElement);
                            changesApplied = true;
                        }
                    }
                }

                // If the active-view phrase was the only name, nothing is left to fuzzy-match.
                if (!preSelectedElements.Any())
                {
                    return changesApplied;
                }

                // Every list is switched to picker mode before matching, but its selection is
                // replaced only when at least one name matched.
                foreach (ElementSelectionList selectionList in cyrorexTask.ElementSelectionLists)
                {
                    selectionList.ElementSelectionOptionSelected = ElementSelectionOption.SelectByPicker;
                    List<string> matchedElements = SelectElementsUsingFuzzyMatching(selectionList, preSelectedElements);
                    if (matchedElements.Any())
                    {
                        selectionList.SelectedFilteredElements = matchedElements;
                        changesApplied = true;
                    }
                }
                foreach (GroupedElementSelectionLists groupedList in cyrorexTask.GroupedElementSelectionLists)
                {
                    // A null inner collection is treated as empty.
                    foreach (ElementSelectionList nestedList in groupedList.ElementSelectionListInsideGroup ?? new List<ElementSelectionList>())
                    {
                        nestedList.ElementSelectionOptionSelected = ElementSelectionOption.SelectByPicker;
                        List<string> matchedElements = SelectElementsUsingFuzzyMatching(nestedList, preSelectedElements);
                        if (matchedElements.Any())
                        {
                            nestedList.SelectedFilteredElements = matchedElements;
                            changesApplied = true;
                        }
                    }
                }
                // Transfer and Archive tasks fall back to the active view when no name matched
                // anything.
                if (!changesApplied && (cyrorexTask.Action == ItemAction.Transfer || cyrorexTask.Action == ItemAction.Archive))
                {
                    changesApplied = AddActiveViewToList(cyrorexTask);
                }
                return changesApplied;
            }
            catch (Exception)
            { }
            return false;
        }

        /// <summary>
        /// Replaces the target list's selection with the active view's UniqueId. Selection tasks
        /// use the view-category list and element tasks use the sheet-category list; any other
        /// action object returns false. When a UI application is present, its active graphical view
        /// takes precedence over the document's active view.
        /// </summary>
        private static bool AddActiveViewToList(CYROREXTask cyrorexTask)
        {
            ElementSelectionList viewList = null;
            if (cyrorexTask.ActionObject == TaskObject.Selection)
            {
                viewList = cyrorexTask.ElementSelectionLists.FirstOrDefault(x => x.CategoryId == EnumToIntConverter.ViewCategoryEnum);

            }
            else if (cyrorexTask.ActionObject == TaskObject.Element)
            {
                viewList = cyrorexTask.ElementSelectionLists.FirstOrDefault(x => x.CategoryId == EnumToIntConverter.SheetCategoryEnum);
            }
            if (viewList == null) return false;
            viewList.ElementSelectionOptionSelected = ElementSelectionOption.SelectByPicker;
            View currentView = RevitState.Document.ActiveView;
            if (RevitState.UiApplication != null)
                currentView = RevitState.UiApplication.ActiveUIDocument.ActiveGraphicalView;

            viewList.SelectedFilteredElements = new List<string> { currentView.UniqueId }; return true;
        }

        /// <summary>
        /// Maps each input name to at most one element UniqueId in the list's category. A repeated
        /// match is added once, and the order follows the input names. If an exception occurs, the
        /// ids collected so far are returned.
        /// </summary>
        private static List<string> SelectElementsUsingFuzzyMatching(ElementSelectionList elementSelectionList, List<string> preSelectedElements)
        {
            List<string> selectedElementUniqueIds = new List<string>();

            try
            {
                // Return empty if no pre-selected elements
                if (preSelectedElements != null && preSelectedElements.Count == 0) { return selectedElementUniqueIds; }

                List<ElementViewModel> availableElements =
                    GetAvailableElementsForCategory(elementSelectionList.CategoryId);

                if (availableElements.Count == 0) { return selectedElementUniqueIds; }

                // Index i here is the same element as availableElements[i]; FindBestElementMatch
                // relies on that alignment to map scores back to elements.
                List<string> availableElementNames = availableElements.Select(e => e.ElementName.ToUpper()).ToList();

                foreach (string preSelectedElement in preSelectedElements)
                {
                    ElementViewModel bestMatch = FindBestElementMatch(preSelectedElement, availableElementNames,
                                               availableElements, elementSelectionList.CategoryId);

                    if (bestMatch != null && !selectedElementUniqueIds.Contains(bestMatch.UniqueId))
                    {
                        selectedElementUniqueIds.Add(bestMatch.UniqueId);
                    }
                }
            }
            catch (Exception)
            { }

            return selectedElementUniqueIds;
        }

        /// <summary>
        /// Scores the input several ways and pools the results. It tries the raw text, the text
        /// with the category word removed (singular and plural separately), and for rooms the
        /// extracted room number against full names and against bare room numbers. The highest
        /// pooled score of at least 85 wins.
        /// </summary>
        private static ElementViewModel FindBestElementMatch(string userInput, List<string> availableElementNames,
                                           List<ElementViewModel> availableElements, int categoryId)
        {
            try
            {
                // These words are stripped from the input, so "Level 3" can also be scored as "3".
                // Categories not listed here skip stripping.
                string categoryName = "";
                string categoryNamePlural = "";

                if (categoryId == -2000240)
                {
                    categoryName = "LEVEL";
                    categoryNamePlural = "LEVELS";
                }
                else if (categoryId == EnumToIntConverter.ScopeBoxCategoryEnum)
                {
                    categoryName = "SCOPE BOX";
                    categoryNamePlural = "SCOPEBOX";
                }
                else if (categoryId == EnumToIntConverter.ViewCategoryEnum)
                {
                    categoryName = "VIEW";
                    categoryNamePlural = "VIEWS";
                }
                else if (categoryId == EnumToIntConverter.SheetCategoryEnum)
                {
                    categoryName = "SHEET";
                    categoryNamePlural = "SHEETS";
                }
                else if (categoryId == -2000267)
                {
                    categoryName = "ASSEMBLY";
                    categoryNamePlural = "ASSEMBLIES";
                }

                // Find all potential matches with scores
                var allMatches = new List<(int score, int elementIndex, string matchedName)>();

                // Try exact match
                allMatches.AddRange(GetFuzzyMatches(userInput.ToUpper(), availableElementNames, availableElements));

                // Remove category prefix/suffix
                if (!string.IsNullOrEmpty(categoryName))
                {
                    // For "LEVELS 2", cleanedTerm is "S 2" because LEVEL is removed inside LEVELS,
                    // while cleanedTermPlural is "2"; scoring both covers either wording.
                    string cleanedTerm = userInput.ToUpper().Replace(categoryName, "").Trim();
                    string cleanedTermPlural = userInput.ToUpper().Replace(categoryNamePlural, "").Trim();

                    if (!string.IsNullOrEmpty(cleanedTerm))
                    {
                        allMatches.AddRange(GetFuzzyMatches(cleanedTerm, availableElementNames, availableElements));
                    }

                    if (!string.IsNullOrEmpty(cleanedTermPlural))
                    {
                        allMatches.AddRange(GetFuzzyMatches(cleanedTermPlural, availableElementNames, availableElements));
                    }
                }

                // Special handling for ROOMS category
                if (categoryId == EnumToIntConverter.RoomCategoryEnum)
                {
                    // "Room 204B" yields "204B". That is scored against full names such as "204B -
                    // OFFICE" (95 by containment) and against the numbers pulled from those names
                    // (100).
                    string roomNumber = ExtractRoomNumber(userInput);
                    if (!string.IsNullOrEmpty(roomNumber))
                    {
                        allMatches.AddRange(GetFuzzyMatches(roomNumber, availableElementNames, availableElements));
                        // Names without a number become empty strings, which GetFuzzyMatches
                        // skips, so the indices still line up with availableElements.
                        List<string> roomNumbersOnly = availableElementNames.Select(name => ExtractRoomNumber(name)).ToList();
                        allMatches.AddRange(GetFuzzyMatches(roomNumber, roomNumbersOnly, availableElements));
                    }
                }

                // Sort by score and find the best match with threshold
                var bestMatch = allMatches
                    .Where(r => r.score >= 85)
                    .OrderByDescending(r => r.score)
                    .FirstOrDefault();

                if (bestMatch.score > 0 && bestMatch.elementIndex >= 0 && bestMatch.elementIndex < availableElements.Count)
                {
                    ElementViewModel bestElement = availableElements[bestMatch.elementIndex];

                    // Special handling for rooms with multiple matches
                    if (categoryId == EnumToIntConverter.RoomCategoryEnum && allMatches.Count >= 2)
                    {
                        string roomNumber = ExtractRoomNumber(userInput);
                        if (!string.IsNullOrEmpty(roomNumber))
                        {
                            var roomNumberMatch = availableElements.FirstOrDefault(e => e.ElementName.StartsWith(roomNumber + " - "));
                            if (roomNumberMatch != null)
                            {
                                return roomNumberMatch;
                            }
                        }
                    }

                    return bestElement;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Returns a (score, index, name) entry for each non-empty target scoring above zero. The
        /// index is the target's position in targets.
        /// </summary>
        private static List<(int score, int index, string matchedName)> GetFuzzyMatches(string input, List<string> targets, List<ElementViewModel> elements)
        {
            var matches = new List<(int score, int index, string matchedName)>();

            for (int i = 0; i < targets.Count; i++)
            {
                if (!string.IsNullOrEmpty(targets[i]))
                {
                    int score = CalculateFuzzyScore(input, targets[i]);
                    if (score > 0)
                    {
                        matches.Add((score, i, targets[i]));
                    }
                }
            }

            return matches;
        }

        /// <summary>
        /// Returns a score from 0 to 100: 100 for equal strings, 95 when the input is inside the
        /// target and 90 when the target is inside the input. Otherwise it is the share of the
        /// longer length not covered by the edit distance, truncated. For "KITCHN" against
        /// "KITCHEN", the distance is 1 and the longer length 7, so (7−1)/7×100 = 85.7, giving 85.
        /// Containment ignores length, so a one-letter input scores 95 against every name holding
        /// that letter.
        /// </summary>
        private static int CalculateFuzzyScore(string input, string target)
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(target))
                return 0;

            input = input.ToUpper();
            target = target.ToUpper();

            // Exact match gets highest score
            if (input == target)
                return 100;

            // Check if target contains input (user typed part of the name)
            if (target.Contains(input))
                return 95;

            // Check if input contains target (user typed full name plus extra)
            if (input.Contains(target))
                return 90;

            // Use Levenshtein distance for general fuzzy matching
            int maxLength = Math.Max(input.Length, target.Length);
            int distance = LevenshteinDistance(input, target);

            return Math.Max(0, (int)(((double)(maxLength - distance) / maxLength) * 100));
        }

        /// Calculates the Levenshtein distance between two strings
        private static int LevenshteinDistance(string source, string target)
        {
            if (source.Length == 0) return target.Length;
            if (target.Length == 0) return source.Length;

            int[,] matrix = new int[source.Length + 1, target.Length + 1];

            // Initialize first column
            for (int i = 0; i <= source.Length; matrix[i, 0] = i++) ;
            // Initialize first row
            for (int j = 0; j <= target.Length; matrix[0, j] = j++) ;

            // Fill the matrix
            for (int i = 1; i <= source.Length; i++)
            {
                for (int j = 1; j <= target.Length; j++)
                {
                    int cost = (target[j - 1] == source[i - 1]) ? 0 : 1;
                    matrix[i, j] = Math.Min(Math.Min(matrix[i - 1, j] + 1, matrix[i, j - 1] + 1), matrix[i - 1, j - 1] + cost);
                }
            }

            return matrix[source.Length, target.Length];
        }

        /// <summary>
        /// Returns the first run of digits, optionally followed by one letter, that stands as its
        /// own word, or "" if there is none. "Room 101A east" gives "101A", while "L2" and "12AB"
        /// give "" because no word boundary surrounds the digits.
        /// </summary>
        public static string ExtractRoomNumber(string input)
        {
            if (string.IsNullOrEmpty(input))
                return "";

            Match match = Regex.Match(input, @"\b(\d+[A-Za-z]?)\b");
            return match.Success ? match.Groups[1].Value : "";
        }

        /// <summary>
        /// Copies the matching collection from the RevitStateViewModel singleton into a new list,
        /// so adding or removing items doesn't touch the shared collection. An unrecognised
        /// category or an exception gives an empty list.
        /// </summary>
        private static List<ElementViewModel> GetAvailableElementsForCategory(int categoryId)
        {
            try
            {
                List<ElementViewModel> availableElements = new List<ElementViewModel>();
                RevitStateViewModel revitStateViewModel = RevitStateViewModel.Instance;
                if (categoryId == -2000240)
                {
                    availableElements.AddRange(revitStateViewModel.Levels);
                }
                else if (categoryId == EnumToIntConverter.ScopeBoxCategoryEnum)
                {
                    availableElements.AddRange(revitStateViewModel.ScopeBoxes);
                }
                else if (categoryId == EnumToIntConverter.RoomCategoryEnum)
                {
                    availableElements.AddRange(revitStateViewModel.Rooms);
                }
                else if (categoryId == EnumToIntConverter.ViewCategoryEnum)
                {
                    availableElements.AddRange(revitStateViewModel.Views);
                }
                else if (categoryId == EnumToIntConverter.SheetCategoryEnum)
                {
                    availableElements.AddRange(revitStateViewModel.Sheets);
                }
                else if (categoryId == EnumToIntConverter.TitleBlockCategoryEnum)
                {
                    availableElements.AddRange(revitStateViewModel.TitleBlocks);
                }
                else if (categoryId == -2000267)
                {
                    availableElements.AddRange(revitStateViewModel.Assemblies);
                }
                return availableElements;
            }
            catch (Exception)
            {
                return new List<ElementViewModel>();
            }
        }

        /// <summary>
        /// These upper-case phrases are matched as substrings, so "Opening Detail" contains "OPEN"
        /// and is read as the active view. Because the list is public and settable, editing it
        /// changes which inputs count as the active view.
        /// </summary>
        public static List<string> ActiveViewNames { get; set; } = new List<string> { "CURRENT", "ACTIVE", "DISPLAYED", "SELECTED", "ON-SCREEN", "OPEN", "VIEW IN USE", "HIGHLIGHTED" };
    }
}
