/*
 * Manages an ordered group of selection rows in which the first row's category limits the others.
 * CYROREXDimensions.CategoryRulesInt maps a leading category id to a predicate over other category
 * ids. The query methods filter RevitStateViewModel's supported categories by that predicate and
 * drop categories already used by other rows. ChangeInCategoryInsideList reports which later rows
 * would break if the first row switched category. Saving converts each row in order. The returned
 * category sequences are lazy, so SupportedCategories is read only when they are enumerated.
 */
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.UI.ViewModel.State;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel.Selection
{
    public class GroupElementViewModelSelectionList : BaseViewModelSelectionList
    {
        public string GroupName { get; set; }

        public List<ElementViewModelSelectionList> ElementSelectionViewModelsListInsideGroup { get; set; } = new List<ElementViewModelSelectionList>();

        public GroupElementViewModelSelectionList(string groupName)
        {
            GroupName = groupName;
        }

        public GroupElementViewModelSelectionList(string groupName, List<ElementViewModelSelectionList> elementSelectionViewModelsListInsideGroup)
        {
            GroupName = groupName;
            ElementSelectionViewModelsListInsideGroup = elementSelectionViewModelsListInsideGroup;
        }

        #region Category Management
        /// <summary>
        /// The first row may pick any category that has a rule and is not used by another row. Any
        /// other row is limited by the first row's rule, also excluding used categories. A row not
        /// in the group has index -1 and takes the second path. For example, with rows A (10), B
        /// (20) and the current row, the used set is {10, 20} and the result is the categories c
        /// where rule10(c) is true and c is neither 10 nor 20.
        /// </summary>
        public IEnumerable<CategoryViewModel> GetAllUnusedFilteredCategories(ElementViewModelSelectionList currentRow)
        {
            if (ElementSelectionViewModelsListInsideGroup == null)
                return Enumerable.Empty<CategoryViewModel>();

            var index = ElementSelectionViewModelsListInsideGroup.IndexOf(currentRow);

            // Rows with no category map to -1 and are left out, so they block nothing.
            var usedCategoryIds = new HashSet<int>(ElementSelectionViewModelsListInsideGroup
                .Where(x => x != currentRow)
                .Select(x => x.Category?.ElementId ?? -1)
                .Where(id => id != -1));

            if (index == 0)
            {
                var validIds = CYROREXDimensions.CategoryRulesInt.Keys;
                return RevitStateViewModel.Instance.SupportedCategories
                    .Where(c => validIds.Contains(c.ElementId) && !usedCategoryIds.Contains(c.ElementId));
            }

            // The rule comes from the first row, not from the row just before currentRow. A first
            // row without a category yields no choices.
            int prevCatId = ElementSelectionViewModelsListInsideGroup
                .FirstOrDefault()?.Category?.ElementId ?? -1;
            if (prevCatId == -1)
                return Enumerable.Empty<CategoryViewModel>();

            if (CYROREXDimensions.CategoryRulesInt.TryGetValue(prevCatId, out var ruleFunc))
            {
                return RevitStateViewModel.Instance.SupportedCategories
                    .Where(cat => ruleFunc(cat.ElementId) && !usedCategoryIds.Contains(cat.ElementId));
            }

            return Enumerable.Empty<CategoryViewModel>();
        }

        /// <summary>
        /// This matches the non-first branch of GetAllUnusedFilteredCategories but ignores the
        /// row's position, so even the first row is filtered by its own category's rule.
        /// </summary>
        public IEnumerable<CategoryViewModel> GetNextAvailableCategories(ElementViewModelSelectionList currentRow)
        {
            if (ElementSelectionViewModelsListInsideGroup == null)
                return Enumerable.Empty<CategoryViewModel>();

            var usedCategoryIds = new HashSet<int>(ElementSelectionViewModelsListInsideGroup
                .Where(x => x != currentRow)
                .Select(x => x.Category?.ElementId ?? -1)
                .Where(id => id != -1));

            int prevCatId = ElementSelectionViewModelsListInsideGroup
                .FirstOrDefault()?.Category?.ElementId ?? -1;
            if (prevCatId == -1)
                return Enumerable.Empty<CategoryViewModel>();

            if (CYROREXDimensions.CategoryRulesInt.TryGetValue(prevCatId, out var ruleFunc))
            {
                return RevitStateViewModel.Instance.SupportedCategories
                    .Where(cat => ruleFunc(cat.ElementId) && !usedCategoryIds.Contains(cat.ElementId));
            }

            return Enumerable.Empty<CategoryViewModel>();
        }
        /// <summary>
        /// Unlike the other queries, categories already used in the group are not excluded. The
        /// result is empty for -1 or for a category with no rule.
        /// </summary>
        public IEnumerable<CategoryViewModel> GetCompatibleCategories(int category)
        {
            if (ElementSelectionViewModelsListInsideGroup == null || category == -1)
                return Enumerable.Empty<CategoryViewModel>();

            if (CYROREXDimensions.CategoryRulesInt.TryGetValue(category, out var ruleFunc))
            {
                return RevitStateViewModel.Instance.SupportedCategories
                    .Where(cat => ruleFunc(cat.ElementId));
            }

            return Enumerable.Empty<CategoryViewModel>();
        }

        /// <summary>
        /// Only reports conflicts; no category is changed here. An empty list comes back when the
        /// row is absent, is not first, or is the only row. Later rows with no category are never
        /// reported. For example, for rows [first, B (20), C (30)] and a new category whose rule
        /// accepts 20 but not 30, the result is [C].
        /// </summary>
        public List<ElementViewModelSelectionList> ChangeInCategoryInsideList(ElementViewModelSelectionList list, CategoryViewModel categoryToUpdateTo)
        {
            if (!ElementSelectionViewModelsListInsideGroup.Contains(list))
            {
                EvraVio.CYROREX.Model.Utilities.DebugLogger.Log($"ElementSelectionViewModelsListInsideGroup does not contain list");
                return new List<ElementViewModelSelectionList>();
            }    

            var indexOfCurList = ElementSelectionViewModelsListInsideGroup.IndexOf(list);

            if (indexOfCurList != 0)
            {
                EvraVio.CYROREX.Model.Utilities.DebugLogger.Log($"ElementSelectionViewModelsListInsideGroup is not first - index {indexOfCurList}");
                return new List<ElementViewModelSelectionList>();
            }    

            if (ElementSelectionViewModelsListInsideGroup.Count == 1)
            {
                EvraVio.CYROREX.Model.Utilities.DebugLogger.Log($"ElementSelectionViewModelsListInsideGroup only 1 category {indexOfCurList}");
                return new List<ElementViewModelSelectionList>();
            }    

            var listsNotCompatible = new List<ElementViewModelSelectionList>();

            var compatibleCategories = GetCompatibleCategories(categoryToUpdateTo.ElementId);

            // compatibleCategories is lazy, so this count and each lookup in the loop re-run the
            // filter over SupportedCategories.
            EvraVio.CYROREX.Model.Utilities.DebugLogger.Log($"compatibleCategories count 21 {compatibleCategories.Count()}");
            EvraVio.CYROREX.Model.Utilities.DebugLogger.Log($"ElementSelectionViewModelsListInsideGroup listsNotCompatible count: {ElementSelectionViewModelsListInsideGroup.Count}");

            foreach (var item in ElementSelectionViewModelsListInsideGroup.Skip(1))
            {
                if (item.Category != null && compatibleCategories.FirstOrDefault(x => x.ElementId == item.Category.ElementId) == null)
                {
                    EvraVio.CYROREX.Model.Utilities.DebugLogger.Log("listsNotCompatible category name: " + item.Category.Name);
                    listsNotCompatible.Add(item);
                }
            }

            return listsNotCompatible;
        }
        #endregion

        #region Save
        /// <summary>
        /// A null group gives a default-constructed model. Otherwise rows are saved in group order
        /// through SaveElementSelectionList, which needs each row's Category and FilterSet to be
        /// set.
        /// </summary>
        public static GroupedElementSelectionLists SaveGroupElementSelectionLists(GroupElementViewModelSelectionList groupElementViewModelSelectionList)
        {
            if (groupElementViewModelSelectionList == null)
                return new GroupedElementSelectionLists();

            return new GroupedElementSelectionLists()
            {
                GroupName = groupElementViewModelSelectionList.GroupName,
                ElementSelectionListInsideGroup = groupElementViewModelSelectionList
                                                  .ElementSelectionViewModelsListInsideGroup
                                                  .Select(x => ElementViewModelSelectionList.SaveElementSelectionList(x)).ToList()
            };
        }
        #endregion
    }
}
