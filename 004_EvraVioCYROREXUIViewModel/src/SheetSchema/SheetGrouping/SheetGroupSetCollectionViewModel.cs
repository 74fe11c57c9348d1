/*
 * Builds and maintains the pairing of selected sheets with selected views, held two ways:
 * SheetGroupViewModel groups that each list ViewGroupViewModel entries, and a flat DropItem list
 * that names each view's sheet by its element name. The constructor either lays out a fresh
 * pairing or carries one over from a previous instance. UnassignedAllsViewsSelectedTracker starts
 * with every selected view, and each placement step removes or clears what it has placed.
 * ValidateViewsInMapper updates an existing instance in place when the selection changes. The
 * static SaveGroupSheetsWithViewsMapper turns the drop items into sheet ids mapped to view ids,
 * resolving names against the sheets in RevitStateViewModel.Instance.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.Selection;
using EvraVio.CYROREX.UI.ViewModel.State;
using System.Collections.ObjectModel;

namespace EvraVio.CYROREX.UI.ViewModel.SheetSchema.SheetGrouping;

public class SheetGroupSetCollectionViewModel : BaseViewModel
{
    public ObservableCollection<ElementViewModel> AllViewsSelected { get; set; }
    /// <summary>
    /// Views not yet placed in any sheet group; the build and validate steps shrink or clear it as
    /// views get placed.
    /// </summary>
    public ObservableCollection<ElementViewModel> UnassignedAllsViewsSelectedTracker { get; set; }
    public ElementViewModel UnassignedViewsSelected { get; set; }
    public ObservableCollection<SheetGroupViewModel> SheetGroupViewModelSets { get; set; } = new();

    /// <summary>
    /// One entry per selected view, whose SheetIdentifier holds a sheet's element name or the
    /// literal "Unassigned Views".
    /// </summary>
    public List<DropItem> DropItems { get; set; } = new();

    public SheetGroupSetCollectionViewModel(
        List<ElementViewModel> sheetsSelected,
        List<ElementViewModel> viewsSelected,
        SheetGroupSetCollectionViewModel existingGroupViewModelSetCollection)
    {
        AllViewsSelected = viewsSelected.ToObservableCollection();
        // The tracker must be filled before the group builders run, because they remove placed
        // views from it or clear it.
        UnassignedAllsViewsSelectedTracker = viewsSelected.ToObservableCollection();

        SheetGroupViewModelSets =
            existingGroupViewModelSetCollection is null ?
            CreateSheetGroupViewModelSets(sheetsSelected, viewsSelected) :
            CreateSheetGroupViewModelSetsFromExisting(sheetsSelected, viewsSelected, existingGroupViewModelSetCollection);

        // Drop items are built separately from the groups and take only the previous drop items
        // into account, not the groups built just above.
        DropItems = CreateDropItems(sheetsSelected, viewsSelected, existingGroupViewModelSetCollection);
    }

    /// <summary>
    /// Keeps a view's earlier sheet only if that sheet's name is still among the selected sheets.
    /// For example, if view A was on "Sheet 1" and "Sheet 1" is still selected, A stays there;
    /// otherwise A falls back to "Unassigned Views".
    /// </summary>
    private List<DropItem> CreateDropItems(
        List<ElementViewModel> sheetsSelected,
        List<ElementViewModel> viewsSelected,
        SheetGroupSetCollectionViewModel existingGroupViewModelSetCollection)
    {
        List<DropItem> result = new();

        // Sheets are matched by element name here, not by UniqueId, so two sheets with the same
        // name count as one.
        var sheetNames = new HashSet<string>(sheetsSelected.Select(s => s.ElementName));

        var existingMappings = new Dictionary<string, string>();

        if (existingGroupViewModelSetCollection?.DropItems is not null)
        {
            foreach (var dropItem in existingGroupViewModelSetCollection.DropItems)
            {
                // Old items that were unassigned, have no sheet, or point at a sheet that is no
                // longer selected are left out, so those views default to unassigned below.
                if (dropItem.Name is not null &&
                    !string.IsNullOrEmpty(dropItem.SheetIdentifier) &&
                    dropItem.SheetIdentifier != "Unassigned Views" &&
                    sheetNames.Contains(dropItem.SheetIdentifier))
                {
                    // Keyed by view UniqueId; if the same view appears twice, the later item wins.
                    existingMappings[dropItem.Name.UniqueId] = dropItem.SheetIdentifier;
                }
            }
        }

        foreach (var view in viewsSelected)
        {
            // Every selected view gets exactly one item, including views that were never in the
            // previous collection.
            string sheetName = existingMappings.TryGetValue(view.UniqueId, out var mappedSheet)
                ? mappedSheet
                : "Unassigned Views";

            result.Add(new DropItem
            {
                Name = view,
                SheetIdentifier = sheetName
            });
        }

        return result;
    }

    /// <summary>
    /// Chooses a layout from the counts: equal counts pair the sheet and view at the same index; a
    /// single sheet gets every view; otherwise each sheet takes one view in order. With zero sheets
    /// and zero views the first case applies and yields an empty list.
    /// </summary>
    private ObservableCollection<SheetGroupViewModel> CreateSheetGroupViewModelSets(List<ElementViewModel> sheetsSelected, List<ElementViewModel> viewsSelected)
    {
        ObservableCollection<SheetGroupViewModel> sheetGroupViewModelSets = new();

        if (sheetsSelected.Count.Equals(viewsSelected.Count))
        {
            int count = 0;
            foreach (var sheetVm in sheetsSelected)
            {
                SheetGroupViewModel sheetGroupViewModel = new(sheetVm);
                sheetGroupViewModel.ViewGroupsViewModels = new ObservableCollection<ViewGroupViewModel> { new(viewsSelected[count]) };
                sheetGroupViewModelSets.Add(sheetGroupViewModel);
                count++;
            }
            // Every view was placed, so nothing is left unassigned.
            UnassignedAllsViewsSelectedTracker.Clear();
            return sheetGroupViewModelSets;
        }
        else if (sheetsSelected.Count.Equals(1))
        {
            // With one sheet every view goes to it; this case is checked after the equal-count
            // case, so 1 sheet with 1 view is handled above.
            sheetGroupViewModelSets.Add(new SheetGroupViewModel(sheetsSelected.FirstOrDefault())
            {
                ViewGroupsViewModels = viewsSelected.Select(x => new ViewGroupViewModel(x)).ToObservableCollection()
            });
            UnassignedAllsViewsSelectedTracker.Clear();
            return sheetGroupViewModelSets;
        }
        else
        {
            // Each sheet takes the next view in order while views remain; with 3 sheets and
            // 2 views, views 0 and 1 are placed and sheet 3 stays empty.
            int count = 0;
            foreach (var sheetVm in sheetsSelected)
            {
                SheetGroupViewModel sheetGroupViewModel = new(sheetVm);
                if (viewsSelected.Count - count > 0)
                {
                    sheetGroupViewModel.ViewGroupsViewModels.Add(new ViewGroupViewModel(viewsSelected[count]));
                    // With 2 sheets and 5 views, views 0 and 1 are placed and views 2 to 4 stay in
                    // the tracker as unassigned.
                    UnassignedAllsViewsSelectedTracker.Remove(viewsSelected[count]);
                    count++;
                }
                sheetGroupViewModelSets.Add(sheetGroupViewModel);
            }
            return sheetGroupViewModelSets;
        }
    }

    /// <summary>
    /// Rebuilds groups for the current sheets and keeps only those earlier view placements whose
    /// view is still selected. A sheet that had no group before gets an empty group.
    /// </summary>
    private ObservableCollection<SheetGroupViewModel> CreateSheetGroupViewModelSetsFromExisting(List<ElementViewModel> sheetsSelected, List<ElementViewModel> viewsSelected, SheetGroupSetCollectionViewModel existingGroupViewModelSetCollection)
    {
        ObservableCollection<SheetGroupViewModel> sheetGroupViewModelSets = new();
        // With one sheet, the passed-in collection is rewritten in place to hold that sheet with
        // every selected view, so the loop below copies all of those views into the new group.
        if (sheetsSelected.Count.Equals(1))
        {
            existingGroupViewModelSetCollection.SheetGroupViewModelSets.Clear();
            SheetGroupViewModel sheetGroupViewModel = new(sheetsSelected.FirstOrDefault());
            //FirstOrDefault is used to get the first sheet in the list, so others wont matter.
            foreach (var vs in viewsSelected)
            {
                sheetGroupViewModel.ViewGroupsViewModels.Add(new ViewGroupViewModel(vs));
            }
            existingGroupViewModelSetCollection.SheetGroupViewModelSets.Add(sheetGroupViewModel);
            existingGroupViewModelSetCollection.UnassignedAllsViewsSelectedTracker.Clear();
        }

        foreach (var sheetViewModel in sheetsSelected)
        {
            SheetGroupViewModel sheetGroupViewModel = new(sheetViewModel);

            // Sheets are matched to earlier groups by UniqueId, unlike the name-based matching
            // used for drop items.
            if (existingGroupViewModelSetCollection.SheetGroupViewModelSets
                    .Any(x => x.SheetViewModel.UniqueId.Equals(sheetViewModel.UniqueId)))
            {
                foreach (var viewGroupViewModel in existingGroupViewModelSetCollection.SheetGroupViewModelSets
                    .FirstOrDefault(x => x.SheetViewModel.UniqueId.Equals(sheetViewModel.UniqueId))
                    .ViewGroupsViewModels)
                {
                    if (viewGroupViewModel.ViewSelected is not null)
                    {
                        if (viewsSelected.Select(x => x.UniqueId)
                            .Contains(viewGroupViewModel.ViewSelected.UniqueId))
                        {
                            // The group gets the matching view model from the current selection,
                            // not the earlier instance.
                            ElementViewModel viewMatch = viewsSelected.FirstOrDefault(v => v.UniqueId.Equals(viewGroupViewModel.ViewSelected.UniqueId));
                            sheetGroupViewModel.ViewGroupsViewModels
                            .Add(new ViewGroupViewModel(viewMatch));
                            // Removes the view from this instance's tracker, so after the loop the
                            // tracker holds only the views that no group kept.
                            UnassignedAllsViewsSelectedTracker.Remove(viewMatch);
                        }
                    }
                }
            }
            sheetGroupViewModelSets.Add(sheetGroupViewModel);
        }
        return sheetGroupViewModelSets;
    }

    /// <summary>
    /// Returns null when there is no collection or it has no drop items, and an empty dictionary
    /// when items exist but none name a known sheet.
    /// </summary>
    public static Dictionary<string, List<string>> SaveGroupSheetsWithViewsMapper(
    SheetGroupSetCollectionViewModel sheetGroupViewModelSetCollection)
    {
        if (sheetGroupViewModelSetCollection is null || !sheetGroupViewModelSetCollection.DropItems.Any())
            return null;

        Dictionary<string, List<string>> groupedResult = new();
        foreach (var dropItem in sheetGroupViewModelSetCollection.DropItems)
        {
            // Resolves the sheet name against the shared sheet list; if several sheets share the
            // name, the first one is used.
            var matchingSheet = RevitStateViewModel.Instance.Sheets
                .FirstOrDefault(x => x.ElementName.Equals(dropItem.SheetIdentifier));

            // Unassigned items and names with no matching sheet add nothing to the result.
            if (matchingSheet == null)
            {
                continue;
            }

            if (!groupedResult.ContainsKey(matchingSheet.UniqueId))
            {
                groupedResult.Add(matchingSheet.UniqueId, new List<string>());
            }

            // View ids are added in drop-item order, and a sheet appears as a key only if at least
            // one view points to it.
            groupedResult[matchingSheet.UniqueId].Add(dropItem.Name.UniqueId);
        }

        return groupedResult;
    }

    /// <summary>
    /// Updates the groups in place after a selection change. With one sheet it rebuilds everything.
    /// Otherwise it drops groups for deselected sheets and then either pairs sheets and views by
    /// index or merges the kept placements with new sheets.
    /// </summary>
    public void ValidateViewsInMapper(List<ElementViewModel> currentSheetsSelected, List<ElementViewModel> viewsSelected)
    {
        // The single-sheet case returns early, so AllViewsSelected keeps its earlier value here.
        if (currentSheetsSelected.Count.Equals(1))
        {
            SheetGroupViewModelSets.Clear();
            SheetGroupViewModel sheetGroupViewModel = new(currentSheetsSelected.FirstOrDefault());
            //FirstOrDefault is used to get the first sheet in the list, so others wont matter.
            foreach (var vs in viewsSelected)
            {
                sheetGroupViewModel.ViewGroupsViewModels.Add(new ViewGroupViewModel(vs));
            }
            SheetGroupViewModelSets.Add(sheetGroupViewModel);
            UnassignedAllsViewsSelectedTracker.Clear();
            return;
        }
        AllViewsSelected = viewsSelected.ToObservableCollection();
        // The tracker is reset to all current views; the steps below remove the ones that end up
        // placed.
        UnassignedAllsViewsSelectedTracker = viewsSelected.ToObservableCollection();
        List<string> newViewsUniqueIds = viewsSelected.Select(x => x.UniqueId).ToList();
        List<string> newSheetGroupsUniqueIds = currentSheetsSelected.Select(x => x.UniqueId).ToList();
        List<string> oldSheetGroupsUniqueIds = SheetGroupViewModelSets.Select(x => x.SheetViewModel.UniqueId).ToList();
        // Loops over a copy because the loop removes entries from oldSheetGroupsUniqueIds.
        foreach (var oldSheetGroup in oldSheetGroupsUniqueIds.ToList())
        {
            if (!newSheetGroupsUniqueIds.Contains(oldSheetGroup))
            {
                var sheetGroupToRemove = SheetGroupViewModelSets.FirstOrDefault(x => x.SheetViewModel.UniqueId.Equals(oldSheetGroup));
                if (sheetGroupToRemove is not null)
                {
                    SheetGroupViewModelSets.Remove(sheetGroupToRemove);
                    // Keeps the old-id list in step with the groups that remain, so later checks
                    // only see sheets that still have a group.
                    oldSheetGroupsUniqueIds.Remove(oldSheetGroup);
                }
            }
        }

        if (currentSheetsSelected.Count().Equals(viewsSelected.Count()))
        {
            int countAllDifferentSheets = currentSheetsSelected.Where(s => !oldSheetGroupsUniqueIds.Contains(s.UniqueId)).ToList().Count;
            if (countAllDifferentSheets.Equals(currentSheetsSelected.Count()))
            {
                SheetGroupViewModelSets.Clear();

                foreach (var currentSheet in currentSheetsSelected)
                {
                    SheetGroupViewModel sheetGroupViewModel = new(currentSheet);
                    SheetGroupViewModelSets.Add(sheetGroupViewModel);
                    var unassignedView = UnassignedAllsViewsSelectedTracker.FirstOrDefault();
                    if (unassignedView is not null)
                    {
                        sheetGroupViewModel.ViewGroupsViewModels.Add(new ViewGroupViewModel(unassignedView));
                        UnassignedAllsViewsSelectedTracker.Remove(unassignedView);
                    }
                }
            }
            // When sheet and view counts are equal, the result is sheet i paired with view i, and
            // the tracker is emptied because every view is placed.
            SheetGroupViewModelSets.Clear();
            UnassignedAllsViewsSelectedTracker.Clear();
            int count = 0;
            foreach (var currentSheet in currentSheetsSelected)
            {
                SheetGroupViewModel sheetGroupViewModel = new(currentSheet);
                sheetGroupViewModel.ViewGroupsViewModels.Add(new ViewGroupViewModel(viewsSelected[count]));
                SheetGroupViewModelSets.Add(sheetGroupViewModel);
                count++;
            }
        }
        else
        {
            // Sheets without a group get an empty one, and existing groups lose any view that is
            // no longer selected.
            foreach (var currentSheetViewModel in currentSheetsSelected)
            {
                if (!oldSheetGroupsUniqueIds.Contains(currentSheetViewModel.UniqueId))
                {
                    //The currentSheetViewModel is new, needs to be added to SheetGroupViewModelSets.
                    SheetGroupViewModelSets.Add(new(currentSheetViewModel));
                    continue;
                }
                SheetGroupViewModel existingSheetGroupViewModel = SheetGroupViewModelSets.FirstOrDefault(x => x.SheetViewModel.UniqueId.Equals(currentSheetViewModel.UniqueId));
                if (existingSheetGroupViewModel is not null)
                {
                    // Collects the placed view ids first so the loop below can remove entries from
                    // ViewGroupsViewModels.
                    List<string> offGridViews = existingSheetGroupViewModel.ViewGroupsViewModels
                    .Where(x => x.ViewSelected is not null)
                    .Select(x => x.ViewSelected.UniqueId)
                    .ToList();

                    foreach (var viewUniqueId in offGridViews.ToList())
                    {
                        if (!newViewsUniqueIds.Contains(viewUniqueId))
                        {
                            var viewGroupToRemove = existingSheetGroupViewModel.ViewGroupsViewModels.FirstOrDefault(x =>
                            x.ViewSelected.UniqueId.Equals(viewUniqueId));
                            existingSheetGroupViewModel.ViewGroupsViewModels.Remove(viewGroupToRemove);
                        }
                        else
                        {
                            // A view that stays on its sheet is no longer unassigned.
                            var viewRemove = UnassignedAllsViewsSelectedTracker.FirstOrDefault(x => x.UniqueId.Equals(viewUniqueId));
                            if (viewRemove is not null)
                                UnassignedAllsViewsSelectedTracker.Remove(viewRemove);
                        }
                    }
                }
            }

            // Empty groups are filled only when their number equals the number of unassigned
            // views, so each view goes, in order, to one empty group. For example, with 2 empty
            // groups and 2 unassigned views, the first group gets the first view; with 2 empty
            // groups and 3 unassigned views, nothing is filled.
            var onSheetViewSheetGroups = (SheetGroupViewModelSets.Where(x => !x.ViewGroupsViewModels.Any())).ToList();
            if (onSheetViewSheetGroups.Any() && UnassignedAllsViewsSelectedTracker.Any() &&
                onSheetViewSheetGroups.Count() == UnassignedAllsViewsSelectedTracker.Count())
            {
                foreach (var onSheetGroupView in onSheetViewSheetGroups)
                {
                    ElementViewModel unassignedViewToAdd = UnassignedAllsViewsSelectedTracker.FirstOrDefault();
                    if (unassignedViewToAdd != null)
                    {
                        onSheetGroupView.ViewGroupsViewModels.Add(new ViewGroupViewModel(unassignedViewToAdd));
                        UnassignedAllsViewsSelectedTracker.Remove(unassignedViewToAdd);
                    }
                }
            }
        }
    }
}

/// <summary>
/// One sheet together with the views placed on it; the view list starts empty, so sheets can exist
/// with no views.
/// </summary>
public class SheetGroupViewModel : BaseViewModel
{
    public ElementViewModel SheetViewModel { get; set; }
    public ObservableCollection<ViewGroupViewModel> ViewGroupsViewModels { get; set; } = new();
    public SheetGroupViewModel(ElementViewModel sheetViewModel)
    {
        SheetViewModel = sheetViewModel;
    }
}

/// <summary>
/// One view placed in a sheet group.
/// </summary>
public class ViewGroupViewModel : BaseViewModel
{
    public ElementViewModel ViewSelected { get; set; }
    public ViewGroupViewModel(ElementViewModel selectedView)
    {
        ViewSelected = selectedView;
    }
}
