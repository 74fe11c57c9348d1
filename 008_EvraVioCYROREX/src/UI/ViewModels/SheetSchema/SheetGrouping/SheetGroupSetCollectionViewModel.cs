/*
 * Keeps the assignment of selected views to selected sheets: each SheetGroupViewModel pairs one
 * sheet with a list of ViewGroupViewModel entries, and UnassignedAllsViewsSelectedTracker holds
 * the selected views not placed on any sheet. The constructor builds the groups either fresh from
 * the selections or by carrying matches over from an earlier collection. The three commands then
 * move views between a group and the tracker, and ValidateViewsInMapper reconciles the groups when
 * the sheet or view selection changes. AllViewsSelected is the full view list that
 * GetLeftOverViewUnselected checks to find a view that is neither on a sheet nor in the tracker,
 * and SaveGroupSheetsWithViewsMapper flattens the result to sheet UniqueId to view UniqueIds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit;
using EvraVio.CYROREX.Revit.Commands;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;

namespace EvraVio.CYROREX.UI.ViewModels.SheetSchema.SheetGrouping
{
	public class SheetGroupSetCollectionViewModel : BaseViewModel
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ObservableCollection<SheetGroupViewModel> _SheetGroupViewModelSets_k__BackingField = new ObservableCollection<SheetGroupViewModel>();

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ObservableCollection<ElementViewModel> _AllViewsSelected_k__BackingField;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ObservableCollection<ElementViewModel> _UnassignedAllsViewsSelectedTracker_k__BackingField;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ElementViewModel _UnassignedViewsSelected_k__BackingField;

		public ObservableCollection<ElementViewModel> AllViewsSelected
		{
			get
			{
				return _AllViewsSelected_k__BackingField;
			}
			set
			{
				// ObservableCollection does not override Equals, so this compares references:
				// assigning a new collection raises the change even with the same items, while
				// Add, Remove or Clear on the current collection never pass through this setter.
				if (!object.Equals(AllViewsSelected, value))
				{
					_AllViewsSelected_k__BackingField = value;
					OnPropertyChanged("AllViewsSelected");
				}
			}
		}

		public ObservableCollection<ElementViewModel> UnassignedAllsViewsSelectedTracker
		{
			get
			{
				return _UnassignedAllsViewsSelectedTracker_k__BackingField;
			}
			set
			{
				if (!object.Equals(UnassignedAllsViewsSelectedTracker, value))
				{
					_UnassignedAllsViewsSelectedTracker_k__BackingField = value;
					OnPropertyChanged("UnassignedAllsViewsSelectedTracker");
				}
			}
		}

		public ObservableCollection<SheetGroupViewModel> SheetGroupViewModelSets
		{
			get
			{
				return _SheetGroupViewModelSets_k__BackingField;
			}
			set
			{
				if (!object.Equals(SheetGroupViewModelSets, value))
				{
					_SheetGroupViewModelSets_k__BackingField = value;
					OnPropertyChanged("SheetGroupViewModelSets");
				}
			}
		}

		public ElementViewModel UnassignedViewsSelected
		{
			get
			{
				return _UnassignedViewsSelected_k__BackingField;
			}
			set
			{
				if (!object.Equals(_UnassignedViewsSelected_k__BackingField, value))
				{
					_UnassignedViewsSelected_k__BackingField = value;
					OnPropertyChanged("UnassignedViewsSelected");
				}
			}
		}

		public ICommand AddNewViewToSheetCommand { get; }

		public ICommand RemoveViewFromSheetGroupCommand { get; }

		public ICommand ViewSelectedChangedCommand { get; }

		public SheetGroupSetCollectionViewModel(List<ElementViewModel> sheetsSelected, List<ElementViewModel> viewsSelected, SheetGroupSetCollectionViewModel existingGroupViewModelSetCollection)
		{
			// The tracker starts with every selected view and must be set before the Create
			// methods run, because they remove each view they place from it.
			AllViewsSelected = viewsSelected.ToObservableCollection();
			UnassignedAllsViewsSelectedTracker = viewsSelected.ToObservableCollection();
			// With no earlier collection the groups are built from scratch; otherwise earlier
			// sheet-to-view pairings are carried over where the sheet and view are still selected.
			SheetGroupViewModelSets = ((existingGroupViewModelSetCollection == null) ? CreateSheetGroupViewModelSets(sheetsSelected, viewsSelected) : CreateSheetGroupViewModelSetsFromExisting(sheetsSelected, viewsSelected, existingGroupViewModelSetCollection));
			AddNewViewToSheetCommand = new RelayCommand(AddViewToSheetGroup);
			RemoveViewFromSheetGroupCommand = new RelayCommand(RemoveViewFromSheetGroup);
			ViewSelectedChangedCommand = new RelayCommand(ViewSelectedWithinSheetGroupChangedCommand);
		}

		/// <summary>
		/// Three cases in order: equal sheet and view counts pair sheet i with view i, a single
		/// sheet takes every view, and anything else gives each sheet at most one view. For
		/// example, 2 sheets and 2 views give sheet 0 with view 0 and sheet 1 with view 1. Because
		/// the equal-count test comes first, 1 sheet with 1 view takes the pairing path.
		/// </summary>
		private ObservableCollection<SheetGroupViewModel> CreateSheetGroupViewModelSets(List<ElementViewModel> sheetsSelected, List<ElementViewModel> viewsSelected)
		{
			ObservableCollection<SheetGroupViewModel> sheetGroups = new ObservableCollection<SheetGroupViewModel>();
			int sheetCount = sheetsSelected.Count;
			int index;
			if (sheetCount.Equals(viewsSelected.Count))
			{
				int viewIndex = 0;
				using (List<ElementViewModel>.Enumerator enumerator = sheetsSelected.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ElementViewModel sheetViewModel = enumerator.Current;
						sheetGroups.Add(new SheetGroupViewModel(sheetViewModel)
						{
							ViewGroupsViewModels = new ObservableCollection<ViewGroupViewModel> { new ViewGroupViewModel(viewsSelected[viewIndex]) }
						});
						viewIndex++;
					}
				}
				// Every view was placed, so the tracker is emptied at once instead of removing
				// views one at a time.
				UnassignedAllsViewsSelectedTracker.Clear();
				return sheetGroups;
			}
			sheetCount = sheetsSelected.Count;
			if (sheetCount.Equals(1))
			{
				// With zero views this still adds the one sheet, with an empty view list.
				sheetGroups.Add(new SheetGroupViewModel(sheetsSelected.FirstOrDefault())
				{
					ViewGroupsViewModels = viewsSelected.Select((ElementViewModel x) => new ViewGroupViewModel(x)).ToObservableCollection()
				});
				UnassignedAllsViewsSelectedTracker.Clear();
				return sheetGroups;
			}
			// Here the walk starts at index 0, so each sheet in turn is proposed the next view.
			// For example, with 3 sheets and 5 views, the sheets get views
			// 0, 1 and 2, and views 3 and 4 stay unassigned. With fewer views than sheets, the
			// later sheets get no view.
			index = 0;
			using (List<ElementViewModel>.Enumerator enumerator = sheetsSelected.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ElementViewModel sheetViewModel = enumerator.Current;
					SheetGroupViewModel sheetGroupViewModel = new SheetGroupViewModel(sheetViewModel);
					// True while views remain past the walk position.
					if (viewsSelected.Count - index > 0)
					{
						sheetGroupViewModel.ViewGroupsViewModels.Add(new ViewGroupViewModel(viewsSelected[index]));
						UnassignedAllsViewsSelectedTracker.Remove(viewsSelected[index]);
						index++;
					}
					sheetGroups.Add(sheetGroupViewModel);
				}
			}
			return sheetGroups;
		}

		/// <summary>
		/// Each selected sheet gets a new group; if the earlier collection had a group for the same
		/// sheet UniqueId, that group's views that are still selected are copied in, using the
		/// matching instances from viewsSelected. Sheets without an earlier group get an empty
		/// group. For example, earlier sheet A held v1 and v2 and the selection is now v2 and v3: A
		/// gets v2 and v3 stays in the tracker.
		/// </summary>
		private ObservableCollection<SheetGroupViewModel> CreateSheetGroupViewModelSetsFromExisting(List<ElementViewModel> sheetsSelected, List<ElementViewModel> viewsSelected, SheetGroupSetCollectionViewModel existingGroupViewModelSetCollection)
		{
			ObservableCollection<SheetGroupViewModel> sheetGroups = new ObservableCollection<SheetGroupViewModel>();
			if (sheetsSelected.Count == 1)
			{
				// This rewrites the earlier collection to one group holding every view. The loop
				// below reads those groups, so a single sheet ends up holding every selected view.
				existingGroupViewModelSetCollection.SheetGroupViewModelSets.Clear();
				SheetGroupViewModel singleSheetGroup = new SheetGroupViewModel(sheetsSelected.FirstOrDefault());
				foreach (ElementViewModel view in viewsSelected)
				{
					singleSheetGroup.ViewGroupsViewModels.Add(new ViewGroupViewModel(view));
				}
				existingGroupViewModelSetCollection.SheetGroupViewModelSets.Add(singleSheetGroup);
				existingGroupViewModelSetCollection.UnassignedAllsViewsSelectedTracker.Clear();
			}
			foreach (ElementViewModel sheetItem in sheetsSelected)
			{
				ElementViewModel sheet = sheetItem;
				SheetGroupViewModel sheetGroup = new SheetGroupViewModel(sheet);
				if (existingGroupViewModelSetCollection.SheetGroupViewModelSets.Any((SheetGroupViewModel x) => x.SheetViewModel.UniqueId.Equals(sheet.UniqueId)))
				{
					foreach (ViewGroupViewModel existingViewGroup in existingGroupViewModelSetCollection.SheetGroupViewModelSets.FirstOrDefault((SheetGroupViewModel x) => x.SheetViewModel.UniqueId.Equals(sheet.UniqueId)).ViewGroupsViewModels)
					{
						ViewGroupViewModel viewGroupVM = existingViewGroup;
						// Skips entries with no view and views no longer selected.
						if (viewGroupVM.ViewSelected == null || !viewsSelected.Select((ElementViewModel x) => x.UniqueId).Contains(viewGroupVM.ViewSelected.UniqueId))
						{
							continue;
						}
						ElementViewModel viewSelected = viewsSelected.FirstOrDefault((ElementViewModel v) => v.UniqueId.Equals(viewGroupVM.ViewSelected.UniqueId));
						sheetGroup.ViewGroupsViewModels.Add(new ViewGroupViewModel(viewSelected));
						UnassignedAllsViewsSelectedTracker.Remove(viewSelected);
					}
				}
				sheetGroups.Add(sheetGroup);
			}
			return sheetGroups;
		}

		/// <summary>
		/// The parameter is an object array whose first item is the view entry and whose last item
		/// is its sheet group; any other shape is ignored. The removed entry's view goes back to
		/// the tracker so it can be added again.
		/// </summary>
		private void RemoveViewFromSheetGroup(object obj)
		{
			try
			{
				SheetGroupViewModel sheetGroupViewModel = null;
				if (!(obj is object[] values) || !(values.FirstOrDefault() is ViewGroupViewModel viewGroupVM) || (sheetGroupViewModel = values.LastOrDefault() as SheetGroupViewModel) == null)
				{
					return;
				}
				sheetGroupViewModel.ViewGroupsViewModels.Remove(viewGroupVM);
				UnassignedAllsViewsSelectedTracker.Add(viewGroupVM.ViewSelected);
			}
			catch (Exception ex)
			{
				// Failures are written to the app log and posted as an analytics event with the
				// trimmed message and stack trace, then swallowed so the command does not throw
				// into the UI.
				RevitBlazorRevitSide.AddCYROREXLog(new AppLog
				{
					Status = Status.Failed,
					AppAction = AppAction.RemoveViewFromSheetGroup,
					Notes = ex.ToString()
				});
				CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.RevitWarningError.ToString(), Analytics.AnalyticsEventStatus.Failed, new List<Analytics.AnalyticsEventParam>
				{
					new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine("c1ec:" + ex.Message + ex.StackTrace))
				}, true, false);
			}
		}

		/// <summary>
		/// The parameter is the target sheet group. For example, with tracker v3 and v4 and nothing
		/// picked, v3 is added to the group and the tracker becomes v4.
		/// </summary>
		private void AddViewToSheetGroup(object obj)
		{
			try
			{
				if (!(obj is SheetGroupViewModel sheetGroupViewModel))
				{
					return;
				}
				if (!UnassignedAllsViewsSelectedTracker.Any())
				{
					// With nothing unassigned the user gets an error snackbar and the group is
					// left unchanged.
					RevitBlazorRevitSide.OpenSnackBar("No views unassigned left", ReportType.Error);
					return;
				}
				ElementViewModel viewToAdd = UnassignedAllsViewsSelectedTracker.FirstOrDefault();
				if (UnassignedViewsSelected != null)
				{
					viewToAdd = UnassignedViewsSelected;
				}
				sheetGroupViewModel.ViewGroupsViewModels.Add(new ViewGroupViewModel(viewToAdd));
				UnassignedAllsViewsSelectedTracker.Remove(viewToAdd);
			}
			catch (Exception ex)
			{
				RevitBlazorRevitSide.AddCYROREXLog(new AppLog
				{
					Status = Status.Failed,
					AppAction = AppAction.AddViewToSheetGroup,
					Notes = ex.ToString()
				});
				CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.RevitWarningError.ToString(), Analytics.AnalyticsEventStatus.Failed, new List<Analytics.AnalyticsEventParam>
				{
					new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine("6a29:" + ex.Message + ex.StackTrace))
				}, true, false);
			}
		}

		/// <summary>
		/// Runs after a view entry's ViewSelected changed; the parameter is that entry. Groups are
		/// walked in order looking for an entry holding the same view UniqueId. If the first such
		/// entry is another entry, that one gets a leftover view. If it is the changed entry
		/// itself, a leftover view is given only when the group holds the view more than once. If
		/// no group resolves the duplicate, the tracker is updated instead.
		/// </summary>
		private void ViewSelectedWithinSheetGroupChangedCommand(object obj)
		{
			try
			{
				// A non-entry parameter or no groups posts an analytics warning and stops without
				// changes.
				if (!(obj is ViewGroupViewModel viewGroupViewModel) || SheetGroupViewModelSets == null || !SheetGroupViewModelSets.Any())
				{
					CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.RevitWarningError.ToString(), Analytics.AnalyticsEventStatus.Failed, new List<Analytics.AnalyticsEventParam>
					{
						new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine("1ec03:SheetGroupViewModelSets is null or count=0"))
					}, true, false);
					return;
				}
				foreach (SheetGroupViewModel sheetGroup in SheetGroupViewModelSets)
				{
					if (!sheetGroup.ViewGroupsViewModels.Where((ViewGroupViewModel x) => x.ViewSelected != null).Any((ViewGroupViewModel v) => v.ViewSelected.UniqueId.Equals(viewGroupViewModel.ViewSelected.UniqueId)))
					{
						continue;
					}
					ViewGroupViewModel matchingViewGroup = sheetGroup.ViewGroupsViewModels.FirstOrDefault((ViewGroupViewModel v) => v.ViewSelected.UniqueId.Equals(viewGroupViewModel.ViewSelected.UniqueId));
					if (matchingViewGroup == null)
					{
						continue;
					}
					if (viewGroupViewModel.ViewModelGuid.Equals(matchingViewGroup.ViewModelGuid))
					{
						if (sheetGroup.ViewGroupsViewModels.Count((ViewGroupViewModel x) => x.ViewSelected.UniqueId.Equals(viewGroupViewModel.ViewSelected.UniqueId)) <= 1)
						{
							continue;
						}
						// The changed entry shares its view with another entry in the same group,
						// so it is given the leftover view, which may be null when none is left.
						ElementViewModel viewUnselected = GetLeftOverViewUnselected(SheetGroupViewModelSets.Select((SheetGroupViewModel x) => x.ViewGroupsViewModels.Select((ViewGroupViewModel e) => e.ViewSelected).ToList()).ToList(), AllViewsSelected, UnassignedAllsViewsSelectedTracker);
						matchingViewGroup.ViewSelected = viewUnselected;
						return;
					}
					ElementViewModel leftOverView = GetLeftOverViewUnselected(SheetGroupViewModelSets.Select((SheetGroupViewModel x) => x.ViewGroupsViewModels.Select((ViewGroupViewModel e) => e.ViewSelected).ToList()).ToList(), AllViewsSelected, UnassignedAllsViewsSelectedTracker);
					if (leftOverView != null)
					{
						matchingViewGroup.ViewSelected = leftOverView;
						return;
					}
				}
				// Worked case: all views v1, v2, v3, one entry holding v1, tracker v2 and v3. The
				// user switches the entry to v2, so no duplicate is found. The leftover is v1,
				// which is now on no sheet and not in the tracker, so the tracker becomes v3 and
				// v1.
				ElementViewModel leftOverViewUnselected = GetLeftOverViewUnselected(SheetGroupViewModelSets.Select((SheetGroupViewModel x) => x.ViewGroupsViewModels.Select((ViewGroupViewModel a) => a.ViewSelected).ToList()).ToList(), AllViewsSelected, UnassignedAllsViewsSelectedTracker);
				// If the newly chosen view is not in the tracker, an analytics warning is posted
				// and the tracker stays as it is.
				if (UnassignedAllsViewsSelectedTracker.FirstOrDefault((ElementViewModel x) => x.UniqueId.Equals(viewGroupViewModel.ViewSelected.UniqueId)) == null)
				{
					CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.RevitWarningError.ToString(), Analytics.AnalyticsEventStatus.Failed, new List<Analytics.AnalyticsEventParam>
					{
						new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine("1ec03:View selected not found in unassigned tracker list"))
					}, true, false);
					return;
				}
				UnassignedAllsViewsSelectedTracker.Remove(UnassignedAllsViewsSelectedTracker.FirstOrDefault((ElementViewModel x) => x.UniqueId.Equals(viewGroupViewModel.ViewSelected.UniqueId)));
				if (leftOverViewUnselected != null)
				{
					UnassignedAllsViewsSelectedTracker.Add(leftOverViewUnselected);
				}
			}
			catch (Exception ex)
			{
				RevitBlazorRevitSide.AddCYROREXLog(new AppLog
				{
					Status = Status.Failed,
					AppAction = AppAction.ViewSelectedWithinSheetGroupChanged,
					Notes = ex.ToString()
				});
				CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(Analytics.Enum.EventName.RevitWarningError.ToString(), Analytics.AnalyticsEventStatus.Failed, new List<Analytics.AnalyticsEventParam>
				{
					new Analytics.AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine("1ec03:" + ex.Message + ex.StackTrace))
				}, true, false);
			}
		}

		/// <summary>
		/// Collects every UniqueId held by an entry, then returns the first view in allViews order
		/// whose UniqueId is neither held nor in the unassigned list, or null if none. For example,
		/// all views v1, v2, v3, with v2 on a sheet and v3 unassigned, give v1.
		/// </summary>
		private ElementViewModel GetLeftOverViewUnselected(List<List<ElementViewModel>> selectedViews, ObservableCollection<ElementViewModel> allViews, ObservableCollection<ElementViewModel> unassignedViewModels)
		{
			List<string> selectedViewUniqueIds = new List<string>();
			foreach (List<ElementViewModel> selectedView in selectedViews)
			{
				selectedViewUniqueIds.AddRange(selectedView.Select((ElementViewModel x) => x.UniqueId));
			}
			foreach (ElementViewModel view in allViews)
			{
				if (!selectedViewUniqueIds.Contains(view.UniqueId) && !unassignedViewModels.Any((ElementViewModel x) => x.UniqueId.Equals(view.UniqueId)))
				{
					return view;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null for a null collection. Otherwise each sheet UniqueId maps to its entries'
		/// view UniqueIds in entry order, with entries that have no view left out; a group with no
		/// views maps to an empty list. Dictionary.Add throws if two groups share a sheet UniqueId.
		/// </summary>
		public static Dictionary<string, List<string>> SaveGroupSheetsWithViewsMapper(SheetGroupSetCollectionViewModel sheetGroupViewModelSetCollection)
		{
			if (sheetGroupViewModelSetCollection == null)
			{
				return null;
			}
			Dictionary<string, List<string>> mapper = new Dictionary<string, List<string>>();
			foreach (SheetGroupViewModel sheetGroup in sheetGroupViewModelSetCollection.SheetGroupViewModelSets)
			{
				List<string> viewUniqueIds = new List<string>();
				viewUniqueIds.AddRange((from x in sheetGroup.ViewGroupsViewModels
					where x.ViewSelected != null
					select x.ViewSelected.UniqueId).ToList());
				mapper.Add(sheetGroup.SheetViewModel.UniqueId, viewUniqueIds);
			}
			return mapper;
		}

		/// <summary>
		/// Reconciles the existing groups with a new selection. One sheet takes every view.
		/// Otherwise groups for deselected sheets are dropped, then the method branches on whether
		/// the sheet and view counts are equal.
		/// </summary>
		public void ValidateViewsInMapper(List<ElementViewModel> currentSheetsSelected, List<ElementViewModel> viewsSelected)
		{
			// This path leaves AllViewsSelected unchanged and empties the tracker, since every
			// view is placed on the one sheet.
			if (currentSheetsSelected.Count == 1)
			{
				SheetGroupViewModelSets.Clear();
				SheetGroupViewModel singleSheetGroup = new SheetGroupViewModel(currentSheetsSelected.FirstOrDefault());
				foreach (ElementViewModel view in viewsSelected)
				{
					singleSheetGroup.ViewGroupsViewModels.Add(new ViewGroupViewModel(view));
				}
				SheetGroupViewModelSets.Add(singleSheetGroup);
				UnassignedAllsViewsSelectedTracker.Clear();
				return;
			}
			AllViewsSelected = viewsSelected.ToObservableCollection();
			UnassignedAllsViewsSelectedTracker = viewsSelected.ToObservableCollection();
			List<string> selectedViewsUniqueIds = viewsSelected.Select((ElementViewModel x) => x.UniqueId).ToList();
			List<string> selectedSheetUniqueIds = currentSheetsSelected.Select((ElementViewModel x) => x.UniqueId).ToList();
			List<string> oldSheetGroupsUniqueIds = SheetGroupViewModelSets.Select((SheetGroupViewModel x) => x.SheetViewModel.UniqueId).ToList();
			// Iterates a copy because the loop removes entries from oldSheetGroupsUniqueIds, and
			// changing a List during foreach throws.
			foreach (string uniqueId in oldSheetGroupsUniqueIds.ToList())
			{
				string oldSheetGroup = uniqueId;
				if (!selectedSheetUniqueIds.Contains(oldSheetGroup))
				{
					SheetGroupViewModel staleSheetGroup = SheetGroupViewModelSets.FirstOrDefault((SheetGroupViewModel x) => x.SheetViewModel.UniqueId.Equals(oldSheetGroup));
					if (staleSheetGroup != null)
					{
						SheetGroupViewModelSets.Remove(staleSheetGroup);
						// Afterwards the list holds only sheets that are still selected and
						// already had a group, so any sheet missing from it counts as new below.
						oldSheetGroupsUniqueIds.Remove(oldSheetGroup);
					}
				}
			}
			if (currentSheetsSelected.Count() == viewsSelected.Count())
			{
				List<ElementViewModel> newSheets = currentSheetsSelected.Where((ElementViewModel s) => !oldSheetGroupsUniqueIds.Contains(s.UniqueId)).ToList();
				int newSheetCount = newSheets.Count;
				// No earlier group survived, so the sheets are rebuilt, each taking the next
				// tracker view in order.
				if (newSheetCount.Equals(currentSheetsSelected.Count()))
				{
					SheetGroupViewModelSets.Clear();
					foreach (ElementViewModel sheet in currentSheetsSelected)
					{
						SheetGroupViewModel newSheetGroup = new SheetGroupViewModel(sheet);
						SheetGroupViewModelSets.Add(newSheetGroup);
						ElementViewModel firstUnassignedView = UnassignedAllsViewsSelectedTracker.FirstOrDefault();
						if (firstUnassignedView != null)
						{
							newSheetGroup.ViewGroupsViewModels.Add(new ViewGroupViewModel(firstUnassignedView));
							UnassignedAllsViewsSelectedTracker.Remove(firstUnassignedView);
						}
					}
					return;
				}
				if (newSheetCount >= 1)
				{
					List<ElementViewModel> viewsAlreadyInSheetGroups = SheetGroupViewModelSets.SelectMany((SheetGroupViewModel x) => x.ViewGroupsViewModels.Select((ViewGroupViewModel a) => a.ViewSelected)).ToList();
					// The tracker becomes the selected views that no kept group holds. For
					// example, sheets A, B, C and views v1, v2, v3, with A holding v1, B holding
					// v2 and C new: the tracker is v3, which matches one new sheet, so C gets v3
					// and A and B stay as they were.
					UnassignedAllsViewsSelectedTracker = viewsSelected.Where((ElementViewModel x) => !viewsAlreadyInSheetGroups.Contains(x)).ToObservableCollection();
					if (newSheetCount == UnassignedAllsViewsSelectedTracker.Count)
					{
						foreach (ElementViewModel newSheet in newSheets)
						{
							SheetGroupViewModel newSheetGroup = new SheetGroupViewModel(newSheet);
							newSheetGroup.ViewGroupsViewModels.Add(new ViewGroupViewModel(UnassignedAllsViewsSelectedTracker.FirstOrDefault()));
							UnassignedAllsViewsSelectedTracker.RemoveAt(0);
							SheetGroupViewModelSets.Add(newSheetGroup);
						}
						return;
					}
				}
				// Fallback for equal counts: every group is rebuilt pairing sheet i with view i.
				// The tracker is cleared because every view gets placed, and equal counts keep the
				// index in range.
				SheetGroupViewModelSets.Clear();
				UnassignedAllsViewsSelectedTracker.Clear();
				int viewIndex = 0;
				foreach (ElementViewModel sheet in currentSheetsSelected)
				{
					SheetGroupViewModel sheetGroup = new SheetGroupViewModel(sheet);
					sheetGroup.ViewGroupsViewModels.Add(new ViewGroupViewModel(viewsSelected[viewIndex]));
					SheetGroupViewModelSets.Add(sheetGroup);
					viewIndex++;
				}
				return;
			}
			// Counts differ: new sheets get empty groups, kept groups drop views no longer
			// selected, and views they still hold are taken out of the tracker.
			foreach (ElementViewModel sheetViewModel in currentSheetsSelected)
			{
				ElementViewModel currentSheetViewModel = sheetViewModel;
				if (!oldSheetGroupsUniqueIds.Contains(currentSheetViewModel.UniqueId))
				{
					SheetGroupViewModelSets.Add(new SheetGroupViewModel(currentSheetViewModel));
					continue;
				}
				SheetGroupViewModel existingSheetGroup = SheetGroupViewModelSets.FirstOrDefault((SheetGroupViewModel x) => x.SheetViewModel.UniqueId.Equals(currentSheetViewModel.UniqueId));
				if (existingSheetGroup == null)
				{
					continue;
				}
				// A snapshot of UniqueIds is iterated because the group's own entry list is
				// modified inside the loop.
				foreach (string viewUniqueId in (from x in existingSheetGroup.ViewGroupsViewModels
					where x.ViewSelected != null
					select x.ViewSelected.UniqueId).ToList())
				{
					if (!selectedViewsUniqueIds.Contains(viewUniqueId))
					{
						ViewGroupViewModel removedViewGroup = existingSheetGroup.ViewGroupsViewModels.FirstOrDefault((ViewGroupViewModel x) => x.ViewSelected.UniqueId.Equals(viewUniqueId));
						existingSheetGroup.ViewGroupsViewModels.Remove(removedViewGroup);
					}
					else
					{
						ElementViewModel unassignedView = UnassignedAllsViewsSelectedTracker.FirstOrDefault((ElementViewModel x) => x.UniqueId.Equals(viewUniqueId));
						if (unassignedView != null)
						{
							UnassignedAllsViewsSelectedTracker.Remove(unassignedView);
						}
					}
				}
			}
			List<SheetGroupViewModel> emptySheetGroups = SheetGroupViewModelSets.Where((SheetGroupViewModel x) => !x.ViewGroupsViewModels.Any()).ToList();
			// Empty groups are filled only when their number equals the number of unassigned
			// views; for example, 2 empty groups and 3 unassigned views leave everything as it is.
			if (!emptySheetGroups.Any() || !UnassignedAllsViewsSelectedTracker.Any() || emptySheetGroups.Count() != UnassignedAllsViewsSelectedTracker.Count())
			{
				return;
			}
			foreach (SheetGroupViewModel emptySheetGroup in emptySheetGroups)
			{
				ElementViewModel unassignedView = UnassignedAllsViewsSelectedTracker.FirstOrDefault();
				if (unassignedView != null)
				{
					emptySheetGroup.ViewGroupsViewModels.Add(new ViewGroupViewModel(unassignedView));
					UnassignedAllsViewsSelectedTracker.Remove(unassignedView);
				}
			}
		}
	}
}
