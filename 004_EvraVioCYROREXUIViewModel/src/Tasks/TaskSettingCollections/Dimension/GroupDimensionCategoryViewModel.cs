/*
 * Groups several dimension categories under one name and keeps one merged list of their selected
 * dimension options for the composer. Adding a category sets or raises the grouping strategy based
 * on its category id and appends its selected options. UpdateDimensionOptions brings one
 * category's entries back in line with its current selections. Both paths raise a static event
 * that every instance shares and that carries the changed group, so handlers must check which
 * group they receive.
 */
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.UI.ViewModel.Helpers;
using EvraVio.CYROREX.Model.Utilities;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Dimension;
public class GroupDimensionCategoryViewModel : BaseDimensionCategoryViewModel
{
	public string GroupName { get; set; }
	public DimensionGroupingStrategy CombineStrategy { get; set; } = DimensionGroupingStrategy.Combine;
	public DimensionGroupOption GlobalDimensionGroupOption { get; set; } = DimensionGroupOption.None;
	public double OffsetBetweenLayers { get; set; } = 2;

	/// <summary>
	/// Static, so a handler attached once hears changes from every group; the argument identifies
	/// the group that changed.
	/// </summary>
	public static event Action<GroupDimensionCategoryViewModel>? AllDimensionOptionsChanged;

	public List<SortableDimensionOptionWrapperViewModel> ComposerDimensionOptions { get; set; } = [];

	public ObservableCollection<DimensionCategoryViewModel> DimensionCategories { get; set; } = [];

	public GroupDimensionCategoryViewModel(string groupName)
	{
		GroupName = groupName;
		IsExpanded = true;
	}

	public void AddDimensionCategory(DimensionCategoryViewModel category, bool overrrideCombineStrategy = true, int indexToInsert = -1)
	{
		// A null category, the same instance, or another category with the same CategoryElementId
		// is ignored, and no event is raised.
		if (category == null || DimensionCategories.Contains(category) || DimensionCategories.Any(x => x.CategoryElementId == category.CategoryElementId))
		{
			return;
		}

		DebugLogger.Log($"AddDimensionCategory indexToInsert {indexToInsert}");
		DebugLogger.Log($"AddDimensionCategory indexToInsert {DimensionCategories.Count < indexToInsert}");
		DebugLogger.Log($"AddDimensionCategory indexToInsert {DimensionCategories.Count}");

		// The default of -1 and any index at or past the end append; with three categories, index
		// 3 or 5 adds at position 3.
		if (indexToInsert != -1 && indexToInsert < DimensionCategories.Count)
		{
			DimensionCategories.Insert(indexToInsert, category);
		}
		else
		{
			DimensionCategories.Add(category);
		}

		// With the override, the new category's default strategy replaces the current one, even if
		// earlier categories needed Composer.
		if (overrrideCombineStrategy)
		{
			CombineStrategy = GetDimensionGroupingStrategyAvailable(category.CategoryElementId);
		}

		// Without the override, Combine is upgraded to Composer when the new category requires it,
		// and Composer is never lowered back to Combine.
		if (CombineStrategy == DimensionGroupingStrategy.Combine && GetDimensionGroupingStrategyAvailable(category.CategoryElementId) == DimensionGroupingStrategy.Composer)
		{
			CombineStrategy = DimensionGroupingStrategy.Composer;
		}

		// An option is skipped when any entry in the whole list already holds the same
		// DimensionOption, even one from another category.
		foreach (var sortabelDimension in category.AllDimensionOptions.Where(x => x.IsSelected))
		{
			if (this.ComposerDimensionOptions.FirstOrDefault(x => x.DimensionOption == sortabelDimension.DimensionOption) == null)
			{
				ComposerDimensionOptions.Add(sortabelDimension);
			}
		}

		AllDimensionOptionsChanged?.Invoke(this);
	}

	/// <summary>
	/// Family-instance categories are checked first, so they default to Combine; the four listed
	/// ids default to Composer; any other id falls back to Combine.
	/// </summary>
	public static DimensionGroupingStrategy GetDimensionGroupingStrategyAvailable(int category)
	{
		if (CYROREXDimensions.FamilyInstanceCategoryInts.Contains(category))
		{
			DebugLogger.Log("GetDimensionGroupingStrategyAvailable Combine");
			return DimensionGroupingStrategy.Combine;
		}

		if (category == -2000011 || category == -2000023 || category == -2000014 || category == -2000220)
		{
			DebugLogger.Log("GetDimensionGroupingStrategyAvailable Composer");
			return DimensionGroupingStrategy.Composer;
		}

		DebugLogger.Log("GetDimensionGroupingStrategyAvailable Combine2");
		return DimensionGroupingStrategy.Combine;
	}

	/// <summary>
	/// Family-instance categories offer both strategies, with Combine listed first; the four listed
	/// ids offer only Composer; all others offer only Combine.
	/// </summary>
	public static List<DimensionGroupingStrategy> GetAllDimensionGroupingStrategiesAvailable(int category)
	{
		List<DimensionGroupingStrategy> toReturn = [];
		if (CYROREXDimensions.FamilyInstanceCategoryInts.Contains(category))
		{
			toReturn.Add(DimensionGroupingStrategy.Combine);
			toReturn.Add(DimensionGroupingStrategy.Composer);
		}
		else if ((category == -2000011) || (category == -2000023) || (category == -2000014) || (category == -2000220))
		{
			toReturn.Add(DimensionGroupingStrategy.Composer);
		}
		else
		{
			toReturn.Add(DimensionGroupingStrategy.Combine);
		}
		return toReturn;
	}

	public void UpdateDimensionOptions(DimensionCategoryViewModel dimensionCategoryViewModel)
	{
		// Only entries whose CategoryInt matches this category are compared, so other categories'
		// entries stay untouched.
		var selectedSortables = this.ComposerDimensionOptions.Where(x => x.CategoryInt == dimensionCategoryViewModel.CategoryElementId).ToList();
		var currentlySelected = dimensionCategoryViewModel.AllDimensionOptions.Where(x => x.IsSelected).ToList();
		bool hasChanged = false;

		foreach (var selectedOptionInSettings in currentlySelected)
		{
			if (selectedSortables.FirstOrDefault(x => x.DimensionOption == selectedOptionInSettings.DimensionOption) == null)
			{
				ComposerDimensionOptions.Add(selectedOptionInSettings);
				hasChanged = true;
			}
		}

		// Entries of this category whose option is no longer selected are removed, and the event
		// fires only if something was added or removed.
		foreach (var existing in selectedSortables.Where(existing => !currentlySelected.Any(current => current.DimensionOption == existing.DimensionOption)).ToList())
		{
			ComposerDimensionOptions.Remove(existing);
			hasChanged = true;
		}
		if (hasChanged)
		{
			AllDimensionOptionsChanged?.Invoke(this);
		}
	}

	public void AllDimensionOptionsChangedInvoke()
	{
		AllDimensionOptionsChanged?.Invoke(this);
	}

	/// <summary>
	/// Only the first category is checked, so the group counts as family-instance whenever its
	/// first category is one.
	/// </summary>
	public bool IsFamilyInstanceGroupCategory()
	{
		if(!DimensionCategories.Any())
		{
			return false;
		}
		var category = DimensionCategories.FirstOrDefault().CategoryElementId;
		return CYROREXDimensions.FamilyInstanceCategoryInts.Contains(category);
	}
}
