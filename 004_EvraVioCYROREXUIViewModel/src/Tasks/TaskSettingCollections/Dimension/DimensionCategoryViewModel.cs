/*
 * Builds the editable dimensioning settings for one category and keeps three pieces of state
 * consistent with each other: the dimension option wrappers in AllDimensionOptions, the reference
 * list in References, and the selected references in _selectedReferences. The constructor restores
 * saved values in a fixed order. It first creates and reorders the option wrappers and marks the
 * saved or default ones selected. It then derives References from the selected options, picks
 * stored or default references, and converts distances to display units. Each option wrapper is
 * handed UpdateReferences, which rebuilds References from the selected options and carries over
 * any earlier selection that still applies. For group members, UpdateReferences then passes the
 * view model to UpdateComposerReferences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.UI.ViewModel.Helpers;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.State;
using EnumExtensions = EvraVio.CYROREX.Model.Enums.EnumExtensions;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Dimension
{
    /// <summary>
    /// Per-category settings. Many decisions below compare the category id passed in against the
    /// constants that follow, using equality only.
    /// </summary>
    public class DimensionCategoryViewModel : BaseDimensionCategoryViewModel
    {
        /// <summary>
        /// Category ids that the methods below test for. A category that matches none of them takes
        /// the generic branch of each method.
        /// </summary>
        private const int WallsCategoryId = -2000011;
        private const int DoorsCategoryId = -2000023;
        private const int WindowsCategoryId = -2000014;
        private const int LevelsCategoryId = -2000240;
        private const int GridsCategoryId = -2000220;
        private const int StructuralFramingCategoryId = -2001320;
        private const int StructuralColumnsCategoryId = -2001330;
        private const int ColumnsCategoryId = -2000100;
        private const int LightingFixturesCategoryId = -2001120;
        private const int PlumbingFixturesCategoryId = -2001160;
        private const int DuctCurvesCategoryId = -2008000;
        private const int DuctTerminalCategoryId = -2008013;
        private const int PipeCurvesCategoryId = -2008044;
        private const int CableTrayCategoryId = -2008130;
        private const int FabricationHangersCategoryId = -2008203;
        private const int FabricationPipeworkCategoryId = -2008208;

        /// <summary>
        /// Fallback values used when the stored grouping distance is zero or negative. They go
        /// through the same display-unit conversion as stored values.
        /// </summary>
        private const double DefaultGroupedDimensionProximityDistance = 5.0;
        private const double DefaultGroupedDimensionToleranceDistance = 5.0;

        public string CategoryName { get; }
        public int CategoryElementId { get; }

        /// <summary>
        /// The getter returns the backing list itself. The setter ignores null and stores a new
        /// list built from the value, so later changes to the caller's sequence are not seen here.
        /// </summary>
        public IEnumerable<ReferenceViewModel> SelectedReferences
        {
            get => _selectedReferences;
            // Several methods also write _selectedReferences directly, bypassing this setter.
            set
            {
                if (value == null)
                    return;
                _selectedReferences = value.ToList();
            }
        }

        /// <summary>
        /// Backing field for the reference type. Only the Centerlines value changes other state
        /// when it is set.
        /// </summary>
        private DimensionReferenceType _dimensionReferenceTypeSelected;
        public DimensionReferenceType DimensionReferenceTypeSelected
        {
            get => _dimensionReferenceTypeSelected;
            // The value is stored first. With Centerlines, the current selection is then filtered
            // to placement positions, which are the references VisibleReferences shows in that
            // mode. Any other value only stores the type and leaves the selection as it is.
            set
            {
                _dimensionReferenceTypeSelected = value;
                switch (_dimensionReferenceTypeSelected)
                {
                    case DimensionReferenceType.Centerlines:
                        if (_selectedReferences != null)
                        {
                            // Keep only placement position references
                            _selectedReferences = _selectedReferences
                                .Where(r => IsPlacementPosition(r))
                                .ToList();

                            // If filtering removed every selected entry, the fallback takes every
                            // RiserEnd or PlanCoreCenterline entry from References. This list can
                            // still be empty if References holds neither.
                            if (!_selectedReferences.Any() && References != null)
                            {
                                _selectedReferences = References
                                    .Where(r => r != null &&
                                               (r.ReferenceEnum == (int)WallLocationReference.RiserEnd ||
                                                r.ReferenceEnum == (int)WallLocationReference.PlanCoreCenterline))
                                    .ToList();
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the references visible in the ListBox based on the current DimensionReferenceType.
        /// When Centerlines is selected, only placement position references are visible;
        /// otherwise all references are visible.
        /// </summary>
        public IEnumerable<ReferenceViewModel> VisibleReferences
        {
            get
            {
                if (DimensionReferenceTypeSelected != DimensionReferenceType.Centerlines)
                    return References;

                // When Centerlines selected, show only placement positions
                return References.Where(r => IsPlacementPosition(r));
            }
        }

        /// <summary>
        /// Determines if a reference is a placement position rather than a face reference.
        /// </summary>
        private static bool IsPlacementPosition(ReferenceViewModel reference)
        {
            // The four values tested here are the same ones SelectDefaultReferences(int) picks for
            // casework.
            if (reference == null) return false;

            return reference.ReferenceEnum == (int)WallLocationReference.PlanCoreCenterline ||
                   reference.ReferenceEnum == (int)WallLocationReference.PlanFinishFaceInterior ||
                   reference.ReferenceEnum == (int)WallLocationReference.RiserEnd ||
                   reference.ReferenceEnum == (int)WallLocationReference.NosingStart;
        }

        public bool MultipleReferenceSelectionAllow { get; set; }
        public DimensionGroupOption SelectedGroupedDimensionOption { get; set; }
        public IEnumerable<DimensionOption> SelectedDimensionOptions { get; set; }

        /// <summary>
        /// Replaced with a new collection by the constructor and by UpdateReferences rather than
        /// edited in place.
        /// </summary>
        public ObservableCollection<ReferenceViewModel> References { get; set; } = new ObservableCollection<ReferenceViewModel>();

        /// <summary>
        /// Working selection. SelectDefaultReferences(int), SetMultipleReferenceSelected,
        /// UpdateReferences and the Centerlines branch of DimensionReferenceTypeSelected all modify
        /// or replace it.
        /// </summary>
        private List<ReferenceViewModel> _selectedReferences = [];
        private bool _useCustomDatumGrids { get; set; }
        /// <summary>
        /// Setting this property makes sure DatumGridStringLabels has at least one row whenever the
        /// list exists.
        /// </summary>
        public bool UseCustomDatumGrids
        {
            get => _useCustomDatumGrids;
            set
            {
                _useCustomDatumGrids = value;
                // Nothing is added when the list is null or already holds labels. Saved labels
                // therefore never get the placeholder row appended.
                if (DatumGridStringLabels == null || DatumGridStringLabels.Any())
                    return;

                // The placeholder row has id -1 and the label "1".
                DatumGridStringLabels.Add(new ElementViewModel("", -1, string.Empty, $"{1}", false, null));
            }
        }
        public ReferenceViewModel ReferenceSelected { get; set; }
        public double Offset { get; set; } = 1.0;
        public List<ElementViewModel> DatumGridStringLabels { get; set; } = [];
        public List<SortableDimensionOptionWrapperViewModel> AllDimensionOptions { get; set; } = [];
        public double GroupedProximityDistance { get; set; }
        public double GroupedDirectionToleranceDistance { get; set; }
        public bool ReuseExistingDimensions { get; set; } = true;
        public bool AutoRemoveZeroValues { get; set; } = true;
        public DimStringTieCondition DimStringTieCondition { get; set; }
        public WallLocationReference WallLocationReferenceSelected { get; set; }
        public ObservableCollection<WallLocationReference> WallLocationReferences { get; set; }
        public ElementViewModel DimStyleType { get; set; }
        public bool UseAnnotationCollision { get; set; }
        public bool GroupDimensionsChecked { get; set; }
        public bool PartOfDimensionGroup { get; set; }
        public List<string> CustomReferencePlaneNames { get; set; } = [];
        /// <summary>
        /// Called only at the end of UpdateReferences, and only when PartOfDimensionGroup is true.
        /// </summary>
        public Action<DimensionCategoryViewModel> UpdateComposerReferences { get; set; }

        /// <summary>
        /// Restores one category's settings. The order of the steps matters because later steps
        /// read state that earlier steps set. Distances are passed in stored units and converted to
        /// display units here.
        /// </summary>
        public DimensionCategoryViewModel(
            string categoryName,
            int categoryElementId,
            List<int> referenceSelected,
            DimStringTieCondition dimStringTieCondition,
            WallLocationReference wallLocationReference,
            IList<DimensionWallOption> selectedDimensionWallOptions,
            DimensionGroupOption groupedOption,
            IEnumerable<DimensionOption> dimensionOption,
            double proximityGroupedDistance,
            double groupedDirectionToleranceDistance,
            double offset,
            bool annotationCollision,
            bool reuseExistingDimensions,
            bool autoRemoveZeroValues,
            string uniqueId,
            List<string> datumGridStringLabelsSelected,
            bool useCustomDatumGrids,
            bool groupDimensionsChecked,
            Action<DimensionCategoryViewModel> updateComposerReferences,
            List<string> customReferencePlaneNames,
            bool partOfDimensionGroup = false)
        {
            // Any failure is logged and rethrown, so a partly built instance never reaches the
            // caller.
            try
            {
                CategoryName              = categoryName;
                CategoryElementId         = categoryElementId;
                // Must be set before CreateDimensionOptions runs, because the wall wrapper list
                // depends on it.
                PartOfDimensionGroup      = partOfDimensionGroup;
                // For walls this builds the fixed wrapper list. Other categories get a list from
                // EnumHelper. Every wrapper receives UpdateReferences as its callback.
                AllDimensionOptions       = CreateDimensionOptions(categoryElementId);
                // Moves the saved options to the front in their saved order, before selection
                // marks them.
                AllDimensionOptions       = ReorderToSavedSelection(AllDimensionOptions, dimensionOption);
                // Sets IsSelected on wrappers. References is built from this selection further
                // down, so this call must come first.
                SelectDimensionOptions(categoryElementId, selectedDimensionWallOptions, dimensionOption);
                UpdateComposerReferences  = updateComposerReferences;
                // A group member always starts with grouping checked, whatever value was saved.
                GroupDimensionsChecked    = PartOfDimensionGroup || groupDimensionsChecked;
                // Starts the selection empty, so the default and stored-selection steps below
                // append to a clean list.
                _selectedReferences       = new List<ReferenceViewModel>();
                SelectedReferences        = new List<ReferenceViewModel>();

                // Default is replaced by a category-specific choice. Any other saved value is kept
                // unchanged.
                SelectedGroupedDimensionOption   = groupedOption == DimensionGroupOption.Default
                    ? SetDefaultGroupingOptions(CategoryElementId)
                    : groupedOption;
                // Zero or negative means nothing was stored. For example, 0 or -3 both become the
                // 5.0 default, converted to display units.
                GroupedProximityDistance         = proximityGroupedDistance <= 0
                    ? UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, DefaultGroupedDimensionProximityDistance)
                    : UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, proximityGroupedDistance);
                GroupedDirectionToleranceDistance = groupedDirectionToleranceDistance <= 0
                    ? UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, DefaultGroupedDimensionToleranceDistance)
                    : UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, groupedDirectionToleranceDistance);

                // A null or empty saved list falls back to the category default. For categories
                // not listed in GetDimensionOptionBasedOnCategory, that default is itself empty.
                SelectedDimensionOptions = dimensionOption == null || !dimensionOption.Any()
                    ? GetDimensionOptionBasedOnCategory(categoryElementId)
                    : dimensionOption;

                // Built from the wrappers just marked selected. For walls this decides which
                // reference entries exist at all, and the call also reports whether several
                // references may be selected.
                References = FindReferencesByCategoryInt(
                    categoryElementId,
                    out var multipleSelectionAllow,
                    AllDimensionOptions.Where(x => x.IsSelected).Select(e => e.DimensionOption));

                MultipleReferenceSelectionAllow = multipleSelectionAllow;

                // Stored references or custom plane names take precedence. Otherwise
                // SelectDefaultReferences(int) runs. That method reads
                // MultipleReferenceSelectionAllow and References, so it must run after the two
                // lines above.
                ReferenceSelected = (referenceSelected != null && referenceSelected.Any()) || (customReferencePlaneNames != null && customReferencePlaneNames.Any())
                    ? SelectReferenceStored(categoryElementId, referenceSelected, References)
                    : SelectDefaultReferences(categoryElementId);

                DimStringTieCondition = dimStringTieCondition;

                // Some categories force PreserveExact whatever was saved. For example, a pipe
                // curve with no saved options gets [CenterOverall] from the default above and so
                // is forced. Fabrication pipework is forced unconditionally.
                if (SelectedDimensionOptions != null)
                {
                    if ((categoryElementId == DuctCurvesCategoryId && SelectedDimensionOptions.Contains(DimensionOption.TaggedRoomSeparation)) ||
                        (categoryElementId == PipeCurvesCategoryId && SelectedDimensionOptions.Contains(DimensionOption.CenterOverall)) ||
                        categoryElementId == FabricationPipeworkCategoryId ||
                        (categoryElementId == FabricationHangersCategoryId && SelectedDimensionOptions.Contains(DimensionOption.LocationCenterline)))
                    {
                        DimStringTieCondition = DimStringTieCondition.PreserveExact;
                    }
                }

                // The selected wall location is stored as given. The choice list is always the
                // fixed six plan locations.
                WallLocationReferenceSelected = wallLocationReference;
                WallLocationReferences        = GetWallLocationReferences();
                // Offset is stored in project units and shown in display units.
                Offset                        = UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, offset);

                // Only for multi-select categories. This adds the stored reference values to
                // _selectedReferences, possibly on top of entries added by
                // SelectDefaultReferences(int).
                if (MultipleReferenceSelectionAllow && referenceSelected != null)
                {
                    SetMultipleReferenceSelected(referenceSelected, References);
                }

                // If the id is null or not found among the known dimension types, the first type
                // is used. That is null when the list is empty.
                DimStyleType = (uniqueId == null || !RevitStateViewModel.Instance.DimensionTypes.Any(d => d.UniqueId.Equals(uniqueId)))
                    ? RevitStateViewModel.Instance.DimensionTypes.FirstOrDefault()
                    : RevitStateViewModel.Instance.DimensionTypes.FirstOrDefault(d => d.UniqueId.Equals(uniqueId));

                UseAnnotationCollision = annotationCollision;
                ReuseExistingDimensions = reuseExistingDimensions;
                AutoRemoveZeroValues = autoRemoveZeroValues;

                // Each saved label becomes a row with id -1. The label goes into the fourth
                // constructor argument.
                if (datumGridStringLabelsSelected != null)
                {
                    DatumGridStringLabels = datumGridStringLabelsSelected.Select(x => new ElementViewModel("", -1, "-1", x, false, null)).ToList();
                }

                // Runs after the labels are restored, so the placeholder row is added only when
                // nothing was saved.
                UseCustomDatumGrids   = useCustomDatumGrids;
                // Copied into a new list, so the caller's list is not shared.
                CustomReferencePlaneNames = customReferencePlaneNames != null
                    ? new List<string>(customReferencePlaneNames)
                    : new List<string>();

                DebugLogger.Log("DimensionCategoryViewModel new created");
            }
            catch (Exception e)
            {
                // throw; rethrows the same exception object and keeps its original stack trace.
                DebugLogger.Log(e);
                throw;
            }
        }

        #region Static methods
        /// <summary>
        /// The first matching category branch wins. Categories not listed get every
        /// FamilyInstanceReferenceTypeCYROREX value and multi-select. Only walls build their list from
        /// the chosen dimension options.
        /// </summary>
        public static ObservableCollection<ReferenceViewModel> FindReferencesByCategoryInt(int categoryId, out bool multipleSelectionAllow, IEnumerable<DimensionOption> dimensionWallOptions)
        {
            // Each entry pairs a display label with an int code. Most codes reuse
            // WallLocationReference values even for categories that are not walls.
            var references = new ObservableCollection<ReferenceViewModel>();
            // False unless the walls branch or the generic branch below sets it.
            multipleSelectionAllow = false;

            // These categories offer one curve entry and single selection.
            if (categoryId.Equals(LevelsCategoryId) ||
                categoryId.Equals(GridsCategoryId) ||
                categoryId.Equals(EnumToIntConverter.RailingCategoryEnum) ||
                categoryId.Equals(StructuralFramingCategoryId) ||
                categoryId.Equals(FabricationPipeworkCategoryId) ||
                categoryId.Equals(FabricationHangersCategoryId))
            {
                references.Add(new ReferenceViewModel("Curve References", (int)WallLocationReference.PlanCoreCenterline));
                return references;
            }

            // Floors, ceilings and rooms offer one perimeter entry.
            if (categoryId.Equals(EnumToIntConverter.FloorsCategoryEnum) || categoryId.Equals(EnumToIntConverter.CeilingsCategoryEnum) || categoryId.Equals(EnumToIntConverter.RoomCategoryEnum))
            {
                references.Add(new ReferenceViewModel("Perimeter References", (int)WallLocationReference.PlanCoreCenterline));
                return references;
            }

            // Doors and windows always yield exactly two entries: center at index 0 and rough
            // openings at index 1. SelectReferenceStored relies on this order.
            if (categoryId.Equals(DoorsCategoryId) || categoryId.Equals(WindowsCategoryId))
            {
                var instance = categoryId.Equals(DoorsCategoryId) ? "Door" : "Window";
                references.Add(new ReferenceViewModel("Plan: Center of " + instance, (int)WallLocationReference.PlanCoreCenterline));
                references.Add(new ReferenceViewModel("Plan/Elevation: Rough Openings", (int)WallLocationReference.PlanFinishFaceExterior));
                return references;
            }

            // Walls are the only category whose entries depend on the selected options. They allow
            // multiple selection.
            if (categoryId.Equals(WallsCategoryId))
            {
                multipleSelectionAllow = true;
                return GetWallReferences(dimensionWallOptions);
            }

            // Duct, pipe and cable tray curves offer one center-line entry.
            if (categoryId.Equals(DuctCurvesCategoryId) ||
                categoryId.Equals(PipeCurvesCategoryId) ||
                categoryId.Equals(CableTrayCategoryId))
            {
                references.Add(new ReferenceViewModel("Center Line", (int)WallLocationReference.PlanCoreCenterline));
                return references;
            }

            // Generic fallback: one entry per enum value. The flag is set inside the loop, so it
            // stays false if the enum has no values.
            foreach (var value in Enum.GetValues(typeof(FamilyInstanceReferenceTypeCYROREX)).OfType<FamilyInstanceReferenceTypeCYROREX>())
            {
                references.Add(new ReferenceViewModel(EnumExtensions.GetEnumDescription(value), (int)value));
                multipleSelectionAllow = true;
            }

            return references;
        }

        /// <summary>
        /// Marks wrappers in AllDimensionOptions as selected. Saved options that have no wrapper
        /// are skipped. With no saved options, category-specific defaults apply.
        /// </summary>
        private void SelectDimensionOptions(int categoryId, IList<DimensionWallOption> selectedDimensionWallOptions, IEnumerable<DimensionOption> dimensionOptions)
        {
            // Working copy, so that the wall branch can replace its contents without touching the
            // caller's sequence.
            var updatedDimensionOptions = dimensionOptions == null ? [] : dimensionOptions.ToList();

            DebugLogger.Log($"SelectDimensionOptions -- {categoryId}");

            // For walls, saved wall options take precedence over the generic option list. Each one
            // is converted to a DimensionOption before matching.
            if (categoryId.Equals(WallsCategoryId))
            {
                // Example: wall options [A, B] replace whatever dimensionOptions held with their
                // two converted options.
                if (selectedDimensionWallOptions != null && selectedDimensionWallOptions.Any())
                {
                    updatedDimensionOptions.Clear();
                    foreach (var wallOption in selectedDimensionWallOptions)
                    {
                        updatedDimensionOptions.Add(ExtensionDimensionWallOption.GetDimensionOptionFromWallOption(wallOption));
                    }
                }

                if (updatedDimensionOptions != null && updatedDimensionOptions.Any())
                {
                    foreach (var wallOption in updatedDimensionOptions)
                    {
                        // An option with no wrapper is skipped. For example, WallCenterline has no
                        // wrapper when PartOfDimensionGroup is true, because only three wall
                        // wrappers are created then.
                        if (AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == wallOption) == null)
                            continue;

                        var selected = AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == wallOption);
                        if (selected != null)
                        {
                            selected.IsSelected = true;
                            DebugLogger.Log($" SelectDimensionOptions {selected.DimensionOption} -  {selected.IsSelected = true}");
                        }
                    }
                }
                else
                {
                    // Nothing saved: the first wall wrapper is selected. For walls that is
                    // EntireAssembly.
                    if (!AllDimensionOptions.Any())
                        return;

                    // select the first
                    var firstItem = AllDimensionOptions.FirstOrDefault();
                    firstItem.IsSelected = true;
                    DebugLogger.Log($" SelectDimensionOptions first {firstItem.DimensionOption} -  {firstItem.IsSelected = true}");
                }
            }
            else if (categoryId.Equals(GridsCategoryId))
            {
                // Grids ignore the wall options and match only the generic list.
                DebugLogger.Log($"dimensionOptions != null === {dimensionOptions == null}");

                if ((dimensionOptions != null && dimensionOptions.Any()))
                {
                    DebugLogger.Log("dimensionOptions 1a");

                    foreach (var selectedDimensionOption in dimensionOptions)
                    {
                        if (AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == selectedDimensionOption) == null)
                        {
                            DebugLogger.Log($"dimensionOptions 1a - null");
                            continue;
                        }

                        var selected = AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == selectedDimensionOption);
                        selected.IsSelected = true;
                        DebugLogger.Log($"dimensionOptions 1a - selected - {selected.DimensionOption} - {selected.IsSelected}");
                    }
                }
                else
                {
                    // Nothing saved: the first and last wrappers are selected. With a single
                    // wrapper, both refer to the same item.
                    if (!AllDimensionOptions.Any())
                        return;

                    DebugLogger.Log("dimensionOptions 2a");
                    // select the first and the last
                    var firstItem = AllDimensionOptions.FirstOrDefault();
                    firstItem.IsSelected = true;

                    var lastItem = AllDimensionOptions.LastOrDefault();
                    lastItem.IsSelected = true;
                }
            }
            else if (categoryId.Equals(LevelsCategoryId))
            {
                // Levels follow the same rules as grids.
                DebugLogger.Log($"dimensionOptions != null === {dimensionOptions == null}");

                if (dimensionOptions != null && dimensionOptions.Any())
                {
                    DebugLogger.Log("dimensionOptions 1a");

                    foreach (var selectedDimensionOption in dimensionOptions)
                    {
                        if (AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == selectedDimensionOption) == null)
                        {
                            DebugLogger.Log($"dimensionOptions 1a - null");
                            continue;
                        }

                        var selected = AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == selectedDimensionOption);
                        selected.IsSelected = true;
                        DebugLogger.Log($"dimensionOptions 1a - selected - {selected.DimensionOption} - {selected.IsSelected}");
                    }
                }
                else
                {
                    if (!AllDimensionOptions.Any())
                        return;

                    DebugLogger.Log("dimensionOptions 2a");
                    // select the first and the last
                    var firstItem = AllDimensionOptions.FirstOrDefault();
                    firstItem.IsSelected = true;

                    var lastItem = AllDimensionOptions.LastOrDefault();
                    lastItem.IsSelected = true;
                }
            }
            else if (categoryId.Equals(DoorsCategoryId))
            {
                // Doors select the saved matches, or else the first wrapper.
                if ((dimensionOptions != null && dimensionOptions.Any()))
                {
                    foreach (var selectedDimensionOption in dimensionOptions)
                    {
                        if (AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == selectedDimensionOption) == null)
                            continue;

                        var selected = AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == selectedDimensionOption);
                        selected.IsSelected = true;
                    }
                }
                else
                {
                    if (!AllDimensionOptions.Any())
                        return;

                    var firstItem = AllDimensionOptions.FirstOrDefault();
                    firstItem.IsSelected = true;
                }
            }
            else if (categoryId.Equals(WindowsCategoryId))
            {
                // Windows follow the same rules as doors.
                if ((dimensionOptions != null && dimensionOptions.Any()))
                {
                    foreach (var selectedDimensionOption in dimensionOptions)
                    {
                        if (AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == selectedDimensionOption) == null)
                            continue;

                        var selected = AllDimensionOptions.FirstOrDefault(x => x.DimensionOption == selectedDimensionOption);
                        selected.IsSelected = true;
                    }
                }
                else
                {
                    if (!AllDimensionOptions.Any())
                        return;

                    var firstItem = AllDimensionOptions.FirstOrDefault();
                    firstItem.IsSelected = true;
                }
            }
            else
            {
                // Every other category selects only its first wrapper when it has any. Saved
                // options are not consulted in this branch.
                if (!AllDimensionOptions.Any())
                    return;

                // select the first
                var firstItem = AllDimensionOptions.FirstOrDefault();
                firstItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Converts each location from GetWallLocationReferences into an entry, using its enum
        /// description as the label and its int value as the code. No matching option gives an
        /// empty collection.
        /// </summary>
        public static ObservableCollection<ReferenceViewModel> GetWallReferences(IEnumerable<DimensionOption> dimensionWallOptions)
        {
            var wallLocationReferences = GetWallLocationReferences(dimensionWallOptions);
            return wallLocationReferences.Any()
                ? wallLocationReferences.Select(r => new ReferenceViewModel(EnumExtensions.GetEnumDescription(r), (int)r)).ToObservableCollection()
                : [];
        }

        /// <summary>
        /// Adds each group at most once and in a fixed order. For example, [Faces, TreadLength]
        /// yields the six plan locations followed by NosingStart, seven in total.
        /// </summary>
        public static ObservableCollection<WallLocationReference> GetWallLocationReferences(IEnumerable<DimensionOption> dimensionWallOptions)
        {
            var wallLocationReferences = new List<WallLocationReference>();

            // Any one of these six options adds the same six plan locations.
            if (dimensionWallOptions.Contains(DimensionOption.Faces) ||
                dimensionWallOptions.Contains(DimensionOption.EntireAssembly) ||
                dimensionWallOptions.Contains(DimensionOption.CoreFaces) ||
                dimensionWallOptions.Contains(DimensionOption.WallCenterline) ||
                dimensionWallOptions.Contains(DimensionOption.Openings) ||
                dimensionWallOptions.Contains(DimensionOption.WallMidpoints)
               )
            {
                wallLocationReferences.Add(WallLocationReference.PlanCoreCenterline);
                wallLocationReferences.Add(WallLocationReference.PlanFinishFaceExterior);
                wallLocationReferences.Add(WallLocationReference.PlanFinishFaceInterior);
                wallLocationReferences.Add(WallLocationReference.PlanCoreExterior);
                wallLocationReferences.Add(WallLocationReference.PlanCoreInterior);
                wallLocationReferences.Add(WallLocationReference.PlanCenterline);
            }

            // Stair risers add both riser ends, start first.
            if (dimensionWallOptions.Contains(DimensionOption.StairsRisers))
            {
                wallLocationReferences.Add(WallLocationReference.RiserStart);
                wallLocationReferences.Add(WallLocationReference.RiserEnd);
            }

            if (dimensionWallOptions.Contains(DimensionOption.TreadLength))
            {
                wallLocationReferences.Add(WallLocationReference.NosingStart);
            }

            return [.. wallLocationReferences];
        }

        /// <summary>
        /// Default option list used when nothing is saved. Only the six listed categories have one.
        /// </summary>
        public static IEnumerable<DimensionOption> GetDimensionOptionBasedOnCategory(int categoryElementId)
        {
            DebugLogger.Log($"GetDimensionOptionBasedOnCategory categoryElementId {categoryElementId}");

            if (categoryElementId.Equals(StructuralFramingCategoryId))
                return [DimensionOption.Stairs];

            if (categoryElementId.Equals(DuctCurvesCategoryId))
                return [DimensionOption.TaggedRoomSeparation];

            if (categoryElementId.Equals(PipeCurvesCategoryId))
                return [DimensionOption.CenterOverall];

            if (categoryElementId.Equals(CableTrayCategoryId))
                return [DimensionOption.UnionOfHostOpenings];

            if (categoryElementId.Equals(FabricationPipeworkCategoryId))
                return [DimensionOption.ExcludeFinishedFace];

            if (categoryElementId.Equals(FabricationHangersCategoryId))
                return [DimensionOption.LocationCenterline];

            // Every other category gets an empty list, which leaves SelectedDimensionOptions empty
            // in the constructor.
            return [];
        }
        #endregion

        /// <summary>
        /// The fixed six plan locations, in the same order as the first block of the overload
        /// above, independent of any option selection.
        /// </summary>
        public static ObservableCollection<WallLocationReference> GetWallLocationReferences()
        {
            return new List<WallLocationReference>
            {
                WallLocationReference.PlanCoreCenterline,
                WallLocationReference.PlanFinishFaceExterior,
                WallLocationReference.PlanFinishFaceInterior,
                WallLocationReference.PlanCoreExterior,
                WallLocationReference.PlanCoreInterior,
                WallLocationReference.PlanCenterline,
            }.ToObservableCollection();
        }

        /// <summary>
        /// Chooses the single ReferenceSelected from stored values. Only doors and windows look at
        /// which values were stored. Every other category takes the first entry, or null when
        /// references is empty.
        /// </summary>
        public static ReferenceViewModel SelectReferenceStored(int categoryId, List<int> referenceSelected, ObservableCollection<ReferenceViewModel> references)
        {
            if (categoryId.Equals(LevelsCategoryId) ||
                categoryId.Equals(GridsCategoryId) ||
                categoryId.Equals(DuctCurvesCategoryId) || categoryId.Equals(PipeCurvesCategoryId))
            {
                return references.FirstOrDefault();
            }

            if (categoryId.Equals(EnumToIntConverter.FloorsCategoryEnum) || categoryId.Equals(EnumToIntConverter.CeilingsCategoryEnum) || categoryId.Equals(EnumToIntConverter.StructuralFoundationCategoryEnum))
            {
                return references.FirstOrDefault();
            }

            // For doors and windows, the number of stored values picks the entry, not their
            // contents.
            if (categoryId.Equals(DoorsCategoryId) || categoryId.Equals(WindowsCategoryId))
            {
                if (referenceSelected == null || !referenceSelected.Any())
                {
                    var item = references.FirstOrDefault();
                    return item;
                }

                // One stored value gives references[0] (center). Any larger count, for example 2,
                // gives references[1] (rough openings). Both indexes exist because this category
                // always produces two entries.
                var reference = referenceSelected.Count == 1 ? references[0] : references[1];
                return reference;
            }

            return references.FirstOrDefault();
        }

        /// <summary>
        /// Default selection when nothing was stored. Single-select categories return their first
        /// entry. Casework and multi-select categories return null and instead append to
        /// _selectedReferences.
        /// </summary>
        private ReferenceViewModel SelectDefaultReferences(int categoryId)
        {
            // Casework selects its placement-position entries, the same four values
            // IsPlacementPosition tests.
            if (categoryId.Equals(EnumToIntConverter.CaseworkCategoryEnum))
            {
                foreach (var reference in References)
                {
                    if (reference.ReferenceEnum == (int)WallLocationReference.PlanCoreCenterline ||
                        reference.ReferenceEnum == (int)WallLocationReference.PlanFinishFaceInterior ||
                        reference.ReferenceEnum == (int)WallLocationReference.NosingStart ||
                        reference.ReferenceEnum == (int)WallLocationReference.RiserEnd)
                    {
                        _selectedReferences.Add(reference);
                    }
                }

                return null;
            }

            // Depends on MultipleReferenceSelectionAllow, which the constructor sets before
            // calling here.
            if (!MultipleReferenceSelectionAllow)
                return References.FirstOrDefault();

            // Multi-select categories start with every PlanFinishFaceExterior entry selected.
            foreach (var reference in References)
            {
                if (reference.ReferenceEnum == (int)WallLocationReference.PlanFinishFaceExterior)
                {
                    _selectedReferences.Add(reference);
                }
            }

            return null;
        }

        /// <summary>
        /// Used only when the saved grouping option is Default. Categories not listed here get
        /// None.
        /// </summary>
        private DimensionGroupOption SetDefaultGroupingOptions(int categoryId)
        {
            if (categoryId == DuctTerminalCategoryId ||
                categoryId == StructuralColumnsCategoryId ||
                categoryId == ColumnsCategoryId ||
                categoryId == LightingFixturesCategoryId ||
                categoryId == PlumbingFixturesCategoryId)
            {
                return DimensionGroupOption.GroupByProximity;
            }
            else if (categoryId == FabricationPipeworkCategoryId)
            {
                return DimensionGroupOption.HostMarkOnly;
            }
            else if (categoryId == FabricationHangersCategoryId)
            {
                return DimensionGroupOption.GroupByProximity;
            }

            return DimensionGroupOption.None;
        }

        /// <summary>
        /// Appends the references whose code matches a stored value. Each stored value adds at most
        /// one entry, the first with that code.
        /// </summary>
        public void SetMultipleReferenceSelected(List<int> referenceSelected, ObservableCollection<ReferenceViewModel> references)
        {
            // Special case: one offered entry and one stored value. The entry is added whatever
            // its code is.
            if (references is { Count: > 0 } && references.Count == 1 && referenceSelected.Count == 1)
            {
                _selectedReferences.Add(references.FirstOrDefault()!);
                return;
            }

            // When the saved count is greater than the number offered, nothing is
            // added here.
            if (referenceSelected.Count > references.Count) return;

            // Example: stored [3, 5] against six entries adds the entries whose code is 3 or 5.
            // Values with no match are skipped.
            foreach (var indexOfEnum in referenceSelected)
            {
                var r = references.FirstOrDefault(r => r.ReferenceEnum.Equals(indexOfEnum));
                if (r != null)
                {
                    _selectedReferences.Add(r);
                }
            }
        }

        /// <summary>
        /// Reorders the canonical wrapper ordering so any wrapper whose DimensionOption is in the
        /// saved selection list appears first in the saved-selection order; remaining wrappers follow
        /// in their canonical relative order. No-op when the saved list is null/empty.
        /// </summary>
        private static List<SortableDimensionOptionWrapperViewModel> ReorderToSavedSelection(
            List<SortableDimensionOptionWrapperViewModel> canonical,
            IEnumerable<DimensionOption> savedSelection)
        {
            // Null or empty inputs return canonical unchanged, which may itself be null.
            if (canonical == null || canonical.Count == 0 || savedSelection == null)
                return canonical;

            var ordered = savedSelection.ToList();
            if (ordered.Count == 0)
                return canonical;

            // Example: canonical [EntireAssembly, CoreFaces, Faces, WallCenterline] with saved
            // [Faces, EntireAssembly, Faces] gives matched [Faces, EntireAssembly] and rest
            // [CoreFaces, WallCenterline].
            var matched = new List<SortableDimensionOptionWrapperViewModel>();
            var consumed = new HashSet<DimensionOption>();
            foreach (var opt in ordered)
            {
                var wrapper = canonical.FirstOrDefault(x => x.DimensionOption == opt);
                // consumed.Add returns false on a repeat, so a duplicated saved option is placed
                // only once.
                if (wrapper != null && consumed.Add(opt))
                    matched.Add(wrapper);
            }

            // Unmatched wrappers keep their canonical relative order.
            var rest = canonical.Where(x => !consumed.Contains(x.DimensionOption)).ToList();
            return matched.Concat(rest).ToList();
        }

        /// <summary>
        /// Walls get the fixed wrapper list. Every other category gets one wrapper per option that
        /// EnumHelper returns for its id, in that order.
        /// </summary>
        public List<SortableDimensionOptionWrapperViewModel> CreateDimensionOptions(int categoryId)
        {
            var ret = new List<SortableDimensionOptionWrapperViewModel>();

            if (categoryId.Equals(WallsCategoryId))
                return CreateSortableDimensionOptionWrapperViewModels();

            foreach (var dimensionOption in EnumHelper.GetDimensionOptions(categoryId))
            {
                ret.Add(new SortableDimensionOptionWrapperViewModel(categoryId, dimensionOption, false, UpdateReferences, false));
            }

            return ret;
        }

        /// <summary>
        /// Wall option wrappers in their canonical order, starting with EntireAssembly, CoreFaces
        /// and Faces.
        /// </summary>
        public List<SortableDimensionOptionWrapperViewModel> CreateSortableDimensionOptionWrapperViewModels()
        {
            var sortableDimensionOptionWrapperViewModels = new List<SortableDimensionOptionWrapperViewModel> { };

            sortableDimensionOptionWrapperViewModels.Add(new SortableDimensionOptionWrapperViewModel(WallsCategoryId, DimensionOption.EntireAssembly, false, UpdateReferences, false));
            sortableDimensionOptionWrapperViewModels.Add(new SortableDimensionOptionWrapperViewModel(WallsCategoryId, DimensionOption.CoreFaces, false, UpdateReferences, false));
            sortableDimensionOptionWrapperViewModels.Add(new SortableDimensionOptionWrapperViewModel(WallsCategoryId, DimensionOption.Faces, false, UpdateReferences, false));

            // Group members get only the first three wrappers. Otherwise all eight are created.
            if (!PartOfDimensionGroup)
            {
                sortableDimensionOptionWrapperViewModels.Add(new SortableDimensionOptionWrapperViewModel(WallsCategoryId, DimensionOption.WallCenterline, true, UpdateReferences, false));
                sortableDimensionOptionWrapperViewModels.Add(new SortableDimensionOptionWrapperViewModel(WallsCategoryId, DimensionOption.Openings, true, UpdateReferences, false));
                sortableDimensionOptionWrapperViewModels.Add(new SortableDimensionOptionWrapperViewModel(WallsCategoryId, DimensionOption.StairsRisers, true, UpdateReferences, false));
                sortableDimensionOptionWrapperViewModels.Add(new SortableDimensionOptionWrapperViewModel(WallsCategoryId, DimensionOption.TreadLength, true, UpdateReferences, false));
                sortableDimensionOptionWrapperViewModels.Add(new SortableDimensionOptionWrapperViewModel(WallsCategoryId, DimensionOption.WallMidpoints, true, UpdateReferences, false));
            }

            return sortableDimensionOptionWrapperViewModels;
        }

        /// <summary>
        /// Rebuilds References from the currently selected options, then rebuilds the selection. An
        /// earlier pick is kept if it still exists, and defaults are used if nothing survives. The
        /// rebuild always goes through the wall mapping, so options outside that mapping produce no
        /// entries. Example: previous [PlanFinishFaceExterior] with only StairsRisers selected
        /// gives References [RiserStart, RiserEnd]. The old pick is gone and no NosingStart exists,
        /// so the selection ends up as the default [RiserStart].
        /// </summary>
        public void UpdateReferences()
        {
            // The old codes are captured before References is replaced, because the old entries
            // cannot be found in the new collection.
            var selectedReferencesEnums         = _selectedReferences?.Select(r => r.ReferenceEnum).ToList() ?? [];

            // This query is deferred and is re-evaluated on each Contains call and inside
            // GetWallReferences.
            var wallDimensionOptionSelected     = AllDimensionOptions.Where(x => x.IsSelected)
                                                                     .Select(e => e.DimensionOption);

            // The old collection is emptied before the new one is assigned.
            References.Clear();
            References                          = GetWallReferences(wallDimensionOptionSelected);

            var referenceViewModels             = new List<ReferenceViewModel>();

            // TreadLength puts NosingStart first in the new selection when that entry exists.
            if (wallDimensionOptionSelected.Contains(DimensionOption.TreadLength))
            {
                var wallReferenceViewModel = References.FirstOrDefault(r => r.ReferenceEnum == (int)WallLocationReference.NosingStart);
                if (wallReferenceViewModel != null)
                    referenceViewModels.Add(wallReferenceViewModel);
            }

            // With StairsRisers and no riser previously selected, NosingStart is added if present.
            // It exists only when TreadLength is also selected, and it is never added twice.
            if (wallDimensionOptionSelected.Contains(DimensionOption.StairsRisers))
            {
                if (!_selectedReferences.Any(x => x.ReferenceEnum == (int)WallLocationReference.RiserEnd) &&
                    !_selectedReferences.Any(x => x.ReferenceEnum == (int)WallLocationReference.RiserStart))
                {
                    var wallReferenceViewModel = References.FirstOrDefault(r => r.ReferenceEnum == (int)WallLocationReference.NosingStart);
                    if (wallReferenceViewModel != null)
                        referenceViewModels.Add(wallReferenceViewModel);
                }
            }

            // Carries over earlier picks by code, in their earlier order and without duplicates.
            // Codes absent from the new References are dropped.
            foreach (var previousEnum in selectedReferencesEnums)
            {
                var wallLocationReference = References.FirstOrDefault(r => r.ReferenceEnum == previousEnum);
                if (wallLocationReference != null && !referenceViewModels.Contains(wallLocationReference))
                    referenceViewModels.Add(wallLocationReference);
            }

            if (!referenceViewModels.Any())
            {
                // The selection is cleared first, because SelectDefaultReferences reads
                // SelectedReferences and adds defaults only when it is empty.
                _selectedReferences = referenceViewModels;
                var defaultReferences = SelectDefaultReferences();
                if (defaultReferences != null && defaultReferences.Any())
                {
                    referenceViewModels.AddRange(defaultReferences);
                }
            }

            // Both assignments end with the same contents. The setter stores its own copy.
            _selectedReferences     = referenceViewModels;
            SelectedReferences      = referenceViewModels;

            // Only group members with a callback propagate the change.
            if (!PartOfDimensionGroup || UpdateComposerReferences == null) return;

            UpdateComposerReferences(this);
        }

        /// <summary>
        /// Picks default references for the selected dimension options when no reference is selected.
        /// Used by <see cref="UpdateReferences"/> as a fallback.
        /// </summary>
        public List<ReferenceViewModel> SelectDefaultReferences()
        {
            // For each selected option, adds that option's default entry when SelectedReferences
            // is empty. The selection is not changed inside the loop, so two options mapping to
            // the same entry add it twice. For example, EntireAssembly and Faces both add
            // PlanCoreCenterline.
            var refs = new List<ReferenceViewModel>();

            foreach (var dimensionOptionViewModel in AllDimensionOptions.Where(x => x.IsSelected))
            {
                // The plan-type options default to PlanCoreCenterline.
                if (dimensionOptionViewModel.DimensionOption == DimensionOption.EntireAssembly ||
                    dimensionOptionViewModel.DimensionOption == DimensionOption.CoreFaces ||
                    dimensionOptionViewModel.DimensionOption == DimensionOption.WallCenterline ||
                    dimensionOptionViewModel.DimensionOption == DimensionOption.Openings ||
                    dimensionOptionViewModel.DimensionOption == DimensionOption.Faces)
                {
                    if (!SelectedReferences.Any())
                    {
                        if (!SelectedReferences.Any(x => x.ReferenceEnum < (int)WallLocationReference.NosingStart))
                        {
                            refs.Add(References.FirstOrDefault(x => x.ReferenceEnum == (int)WallLocationReference.PlanCoreCenterline));
                        }
                    }

                    continue;
                }

                // StairsRisers defaults to RiserStart.
                if (dimensionOptionViewModel.DimensionOption == DimensionOption.StairsRisers)
                {
                    if (!SelectedReferences.Any())
                    {
                        if (!SelectedReferences.Any(x => x.ReferenceEnum == (int)WallLocationReference.RiserStart || x.ReferenceEnum == (int)WallLocationReference.RiserEnd))
                        {
                            refs.Add(References.FirstOrDefault(x => x.ReferenceEnum == (int)WallLocationReference.RiserStart));
                        }
                    }

                    continue;
                }

                // TreadLength defaults to NosingStart.
                if (dimensionOptionViewModel.DimensionOption == DimensionOption.TreadLength)
                {
                    if (!SelectedReferences.Any())
                    {
                        if (!SelectedReferences.Any(x => x.ReferenceEnum == (int)WallLocationReference.NosingStart))
                        {
                            refs.Add(References.FirstOrDefault(x => x.ReferenceEnum == (int)WallLocationReference.NosingStart));
                        }
                    }

                    continue;
                }

                // WallMidpoints defaults to PlanFinishFaceInterior.
                if (dimensionOptionViewModel.DimensionOption == DimensionOption.WallMidpoints)
                {
                    if (!SelectedReferences.Any())
                    {
                        if (!SelectedReferences.Any(x => x.ReferenceEnum < (int)WallLocationReference.NosingStart))
                        {
                            refs.Add(References.FirstOrDefault(x => x.ReferenceEnum == (int)WallLocationReference.PlanFinishFaceInterior));
                        }
                    }
                }
            }

            // An entry missing from References is added as null, since FirstOrDefault returns null
            // when nothing matches.
            return refs;
        }
    }
}
