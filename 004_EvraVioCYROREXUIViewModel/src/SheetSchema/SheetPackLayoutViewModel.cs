/*
 * Builds the editable zone view models for one sheet pack layout and writes their edits back into
 * that layout. The constructor picks a path by data format. A layout whose NewZonesAndSettings has
 * entries is loaded directly, pairing each stored (panel, settings) entry with the stored zone
 * panel of the same Index. A layout holding only the older ZonesAndSettings is first converted
 * through SheetPackGridData into new-format pairs rescaled to the editor size, then loaded the
 * same way; this conversion writes into the layout it is given and can replace Layout with a
 * layout from CreateColumnSheetPackLayout(1). Viewport types, schedules and legends are looked up
 * by unique id on RevitStateViewModel.Instance, and SaveZonesAndSettingsToLayout reverses the load
 * by rebuilding NewZonesAndSettings from the current view models and their panels' anchor points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.SheetSchema.Helper;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.UI.ViewModel.Filters;
using EvraVio.CYROREX.UI.ViewModel.SheetSchema.Zones;
using EvraVio.CYROREX.UI.ViewModel.State;
using ZoneViewModel = EvraVio.CYROREX.UI.ViewModel.SheetSchema.Zones.ZoneViewModel;
using static EvraVio.CYROREX.Model.Settings.SheetSchema.SheetPackGridData;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using System.Collections.ObjectModel;

namespace EvraVio.CYROREX.UI.ViewModel.SheetSchema
{
    public class SheetPackLayoutViewModel : BaseViewModel
    {
        /// <summary>
        /// The same value is passed to every FilterSetViewModel built on load and stored as
        /// Category on every CYROREXFilterSet written on save, so loading and saving agree on it.
        /// </summary>
        private const int FilterCategoryId = -2000279;

        /// <summary>
        /// Starts as an empty collection, so reading ZoneViewModels before the constructor assigns
        /// it yields no items instead of null.
        /// </summary>
        private ObservableCollection<ZoneViewModel> _zoneViewModels = new ObservableCollection<ZoneViewModel>();

        /// <summary>
        /// Can be swapped during construction when old data collapses to a single zone, so a caller
        /// holding the SheetPackLayout it passed in may not hold the object this view model edits
        /// and saves into.
        /// </summary>
        public SheetPackLayout Layout { get; set; }

        public ObservableCollection<ZoneViewModel> ZoneViewModels
        {
            get => _zoneViewModels;
            // Assigning replaces the whole collection instance;
            // CreateZoneViewModelsFromNewSheetPackLayout uses this to swap in its rebuilt list.
            set
            {
                _zoneViewModels = value;
                DebugLogger.Log("_zoneViewModels Updated");
            }
        }

        /// <summary>
        /// Set to the first zone view model by the constructor and by two of the handlers below; it
        /// is null when no zone view models were built.
        /// </summary>
        public ZoneViewModel SelectedZoneViewModel { get; set; }

        /// <summary>
        /// The passed layout is changed in place: its orientation may be corrected here, and the
        /// conversion path rewrites its zone data.
        /// </summary>
        public SheetPackLayoutViewModel(SheetPackLayout sheetPackLayout)
        {
            Layout = sheetPackLayout;

            // A 1-row, 2-column layout stored with Columns orientation is switched to Rows first,
            // so that if its data needs converting it takes the single-row branch (Rows == 1 and
            // Orientation Rows) instead of collapsing to one zone. Only exactly two columns
            // qualify; a 1x3 Columns layout is left as it is.
            if (Layout.Orientation == Orientation.Columns && Layout.Rows == 1 && Layout.Columns == 2)
            {
                Layout.Orientation = Orientation.Rows;
                DebugLogger.Log($"Orientation Updated" );
            }
            DebugLogger.Log("///////////");
            DebugLogger.Log($"sheetPackLayout.NewZonesAndSettings?.Count() {sheetPackLayout.NewZonesAndSettings?.Count()}");
            DebugLogger.Log($"sheetPackLayout.zonepanel Count {sheetPackLayout.ZonePanels.Count}");
            DebugLogger.Log("///////////");

            // A non-null NewZonesAndSettings with at least one entry means the layout is already
            // in the new format; a null or empty one, for example an empty list, sends it through
            // conversion.
            if (sheetPackLayout.NewZonesAndSettings != null && sheetPackLayout.NewZonesAndSettings.Any())
            {
                ZoneViewModels  = CreateZoneViewModelsFromExistingSheetPackLayout(Layout);
                DebugLogger.Log($"ZonePanel counts inside Layout {Layout.ZonePanels.Count}");
                DebugLogger.Log($"ZoneViewModels {ZoneViewModels.Count()}");
                DebugLogger.Log($"Layout newzoneSettings {Layout.NewZonesAndSettings.Count()}");
                DebugLogger.Log("CreateZoneViewModelsFromExistingSheetPackLayout called");
                DebugLogger.Log($"Orientation {Layout.Orientation}");
            }
            else
            {
                // Conversion may replace Layout, so the count logged after it can belong to the
                // replacement layout rather than the one passed in.
                ZoneViewModels = CreateZoneViewModelsAndConvertOldDataModels(Layout);
                DebugLogger.Log("CreateZoneViewModelsAndConvertOldDataModels called");
                DebugLogger.Log($"ZonePanel counts inside Layout {Layout.ZonePanels.Count}");
            }

            // FirstOrDefault leaves the selection null when conversion produced nothing, such as
            // when the grid data had no zones.
            SelectedZoneViewModel = ZoneViewModels.FirstOrDefault();
       
        }

        /// <summary>
        /// Converts the legacy ZonesAndSettings into NewZonesAndSettings and returns view models
        /// built from the result. A single row or a single column is rescaled zone by zone; one
        /// zone, or any other arrangement, goes to CreateSingleZoneViewModelFromOldData, which
        /// keeps only the first zone's settings.
        /// </summary>
        public ObservableCollection<ZoneViewModel> CreateZoneViewModelsAndConvertOldDataModels(SheetPackLayout sheetPackLayout)
        {
            var zoneViewModels = new ObservableCollection<ZoneViewModel>();


            //=========================================================================
            //Conversion of data
            //========================================================================
            var gridData = new SheetPackGridData(SheetPackLayout.CloneSheetPackLayout(sheetPackLayout),true);

            // With no grid zones the method stops here, leaving ZonesAndSettings in place and
            // NewZonesAndSettings unset, so the constructor ends with no zone view models.
            if (gridData == null || gridData.Zones == null)
            {
                return new ObservableCollection<ZoneViewModel>();
            }
            var resizerCount = 0;

            // This loop only logs each resizer's orientation; resizers play no part in the
            // conversion.
            if (gridData.Resizers != null)
            {
                foreach (var resizer in gridData.Resizers)
                {
                    DebugLogger.Log($"Resizer index {resizerCount}");
                    DebugLogger.Log($"Resizer orientation {resizer.Orientation}");
                    resizerCount++;
                }

            }

         
            // Filled by whichever single-row or single-column branch runs, then stored on the
            // layout as its new-format data.
            var newZoneSettings = new List<(ZonePanel, ZoneSettings)>();

            // Stored settings are paired with grid zones purely by position, so when the counts
            // differ all of them are replaced by defaults. For example, 3 grid zones with 2 stored
            // settings give 3 default settings and the 2 stored ones are lost. This also
            // guarantees that ElementAtOrDefault(count) below always finds an entry.
            if (sheetPackLayout.ZonesAndSettings == null || gridData.Zones.Count != sheetPackLayout.ZonesAndSettings.Count)
            {
                sheetPackLayout.ZonesAndSettings = SheetPackLayout.CreateDefaultZoneSettings(gridData.Zones);
                DebugLogger.Log("CreateDefaultZoneSettings called");
             }

            //=========================================================================
            //ANALYSIS number of panels 1 rows Rows and 2 columns 
            //========================================================================
            if (gridData.Zones.Count()==1)
            {
                // A layout with exactly one zone is rebuilt as a fresh layout instead of being
                // rescaled.
                return CreateSingleZoneViewModelFromOldData(sheetPackLayout);

            }
            else
            {



                // Single-row case: every zone spans the full editor height, and its left and right
                // edges are scaled from a source width of 588 to SheetPackEditorWidth. The first
                // zone's left is pinned to 0 and the last zone's right to the full width. With an
                // editor width of 1176, a zone edge at 294 maps to 1176 * 294 / 588 = 588. The
                // percentages set here are recomputed from the Zone bounds when the view models
                // are built.
                if (sheetPackLayout.Rows == 1 && sheetPackLayout.Orientation == Orientation.Rows)
                {
                    var count = 0;
                    foreach (var zone in gridData.Zones)
                    {
                        var zonePanel = new ZonePanel()
                        {
                            Index = zone.Index,
                            ZonePanelsInside = new List<ZonePanel>(),
                            HeightPercentageDouble = 100,
                            WidthPercentageDouble = zone.WidthPercentage,

                            Zone = new Zone()
                            {
                                Index = zone.Index,
                                Left =
                                    zone.Index == 0
                                        ? 0
                                        : SheetPackLayout.SheetPackEditorWidth * zone.Left / 588,
                                Right =
                                    gridData.Zones.LastOrDefault().Equals(zone)
                                        ? SheetPackLayout.SheetPackEditorWidth
                                        : SheetPackLayout.SheetPackEditorWidth * zone.Right / 588,

                                Top = 0,
                                Bottom = SheetPackLayout.SheetPackEditorHeight
                            }
                        };

                        // The zone at position count takes the stored settings at the same
                        // position, which the count check above keeps in range.
                        newZoneSettings.Add(
                            (zonePanel, sheetPackLayout.ZonesAndSettings.ElementAtOrDefault(count).Item2));
                        count++;
                    }

                    // Marks the layout as converted: the new pairs are stored and the legacy list
                    // is cleared, so a later load of this layout takes the existing-data path. The
                    // call below matches each pair to a stored zone panel by Index, and pairs with
                    // no matching panel produce no view model.
                    sheetPackLayout.NewZonesAndSettings = newZoneSettings;
                    sheetPackLayout.ZonesAndSettings = null;
                    DebugLogger.Log("LOGIC FOR 1 ROW but multiple columns");



                    return CreateZoneViewModelsFromExistingSheetPackLayout(sheetPackLayout);

                    
                }
                else
                {


                    // Single-column case, mirroring the row case: every zone spans the full width
                    // and its top and bottom are scaled from a source height of 420 to
                    // SheetPackEditorHeight, with no pinning of the end edges. With an editor
                    // height of 840, a top of 210 becomes 840 * 210 / 420 = 420.
                    if (sheetPackLayout.Columns == 1 && sheetPackLayout.Orientation == Orientation.Columns)
                    {
                        var count = 0;
                        foreach (var zone in gridData.Zones)
                        {
                            var zonePanel = new ZonePanel()
                            {
                                Index = zone.Index,
                                ZonePanelsInside = new List<ZonePanel>(),
                                HeightPercentageDouble = Math.Round(zone.HeightPercentage),
                                WidthPercentageDouble = 100,

                                Zone = new Zone()
                                {
                                    Index = zone.Index,
                                    Left = 0,
                                    Right = SheetPackLayout.SheetPackEditorWidth,
                                    Top = SheetPackLayout.SheetPackEditorHeight * zone.Top / 420,
                                    Bottom = SheetPackLayout.SheetPackEditorHeight * zone.Bottom / 420,
                                }
                            };

                            newZoneSettings.Add(
                                ( zonePanel, sheetPackLayout.ZonesAndSettings.ElementAtOrDefault(count).Item2));
                            count++;
                        }

                        sheetPackLayout.NewZonesAndSettings = newZoneSettings;
                        sheetPackLayout.ZonesAndSettings = null;
                        DebugLogger.Log("LOGIC FOR 1 column but multiple rows");
                        return CreateZoneViewModelsFromExistingSheetPackLayout(sheetPackLayout);
                       
                    }


                    else
                    {



                        // Layouts with both several rows and several columns, or whose orientation
                        // doesn't match a single row or column, fall back to a single zone. Only
                        // the first zone's settings are kept.
                        return CreateSingleZoneViewModelFromOldData(sheetPackLayout);

                    }

                }
            }
          
        }

        //=========================================================================
        //ANALYSIS number of panels 2 rows Rows and 2 columns  that are complex currently working
        //========================================================================
        public ObservableCollection<ZoneViewModel> CreateZoneViewModelsFromComplexOldLayout(SheetPackLayout layout, SheetPackGridData gridData)

        {
            // Needs one stored setting per grid zone, or it returns an empty collection without
            // touching the layout. It appends to layout.NewZonesAndSettings and layout.ZonePanels
            // without clearing them, so both must already exist.
            if (gridData.Zones.Count != layout.ZonesAndSettings.Count)
            {
                return new ObservableCollection<ZoneViewModel>();
            }
            int columnCount = 0;
            int rowCount = 0;
            ObservableCollection<ZoneViewModel> zoneViewModels = new ObservableCollection<ZoneViewModel>();

            List<int> xLocations = new List<int>();
            List<int> yLocations = new List<int>();

            // rowCount counts zones whose bottom is 420 and columnCount counts zones whose left is
            // 0. The distinct right and bottom edges are also gathered and sorted.
            foreach (var zone in gridData.Zones)
            {
                if (zone.Bottom == 420)
                {
                    rowCount++;
                }

                if (zone.Left == 0)
                {
                    columnCount++;
                }

                if (!xLocations.Contains(zone.Right))
                {
                    xLocations.Add(zone.Right);
                }

                if (!yLocations.Contains(zone.Bottom))
                {
                    yLocations.Add(zone.Bottom);
                }
            }

            xLocations.Sort();
            yLocations.Sort();

            int arrangementNbPlan;
            // For two columns each split in two, 2 zones touch the bottom and 2 touch the left, so
            // the plan is 1. For three full-width stacked rows, 1 touches the bottom and 3 touch
            // the left, so the plan is 0. Only plan 1 is handled below, so plan 0 returns an empty
            // collection.
            if (rowCount < columnCount)
            {
                arrangementNbPlan = 0;
            }
            else
            {
                arrangementNbPlan = 1;
            }

            // Plan 1 groups zones into columns keyed by their shared right edge.
            Dictionary<int, List<Zone>> zoneDictionary = new Dictionary<int, List<Zone>>();

            if (arrangementNbPlan == 1)
            {
                foreach (var zone in gridData.Zones)
                {


                    if (!zoneDictionary.ContainsKey(zone.Right))
                    {
                        zoneDictionary.Add(zone.Right, new List<Zone>());
                    }

                    zoneDictionary[zone.Right].Add(zone);

                }


                foreach (var columnEntry in zoneDictionary)
                {
                    var zoneColumn = columnEntry.Value;
                    // A column holding one zone becomes a full-height top-level panel.
                    // WidthPercentage is multiplied by 100, which turns a fraction such as 0.5
                    // into 50.
                    if (zoneColumn.Count == 1)
                    {
                        var zone = zoneColumn.FirstOrDefault();
                        var zonePanel = new ZonePanel()
                        {
                            Index = zone.Index,
                            ZonePanelsInside = new List<ZonePanel>(),
                            HeightPercentageDouble = 100,
                            WidthPercentageDouble = zone.WidthPercentage * 100,

                            Zone = new Zone()
                            {
                                Index = zone.Index,
                                Left =
                                    zone.Left == 0
                                        ? 0
                                        : SheetPackLayout.SheetPackEditorWidth * zone.Left / 588,
                                Right =
                                    zone.Right == 588
                                        ? SheetPackLayout.SheetPackEditorWidth
                                        : SheetPackLayout.SheetPackEditorWidth * zone.Right / 588,

                                Top = 0,
                                Bottom = SheetPackLayout.SheetPackEditorHeight
                            }
                        };

                        // Settings are taken by the zone's position in gridData.Zones rather than
                        // its place in the column grouping, so each zone keeps its own stored
                        // settings.
                        var zoneSetting = layout.ZonesAndSettings.ElementAtOrDefault(gridData.Zones.IndexOf(zone))
                            .Item2;

                        // A single-zone column is registered both as a new-format pair and as a
                        // top-level panel in ZonePanels.
                        layout.NewZonesAndSettings.Add((zonePanel, zoneSetting));
                        layout.ZonePanels.Add(zonePanel);
                          // If the stored viewport type id matches no known viewport type, the
                          // first available type is used, or null when there are none.
                          var zoneVm = new ZoneViewModel(zonePanel, 1)
                            {
                                ArrangeOrientation = zoneSetting.ArrangeOrientation,
                                HorizontalSpacing = zoneSetting.HorizontalSpacing,
                                VerticalSpacing = zoneSetting.VerticalSpacing,

                                ViewportTypeSelected =
                                    RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault(x => x.UniqueId.Equals(zoneSetting.ViewportTypeId)) ==
                                    null
                                        ? RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault()
                                        : RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault(x =>
                                            x.UniqueId.Equals(zoneSetting.ViewportTypeId)),
                            };


                        // Building the pack item view models can also write a default pack item
                        // into zoneSetting when it has none.
                        zoneVm.ZonePackItemVMCollection.ZonePackItemViewModels =
                            CreateZonePackItemSettings(zoneSetting);

                        zoneViewModels.Add(zoneVm);

                    }
                    else
                    {

                        // A column with several zones becomes a wrapper panel with Index -1 and no
                        // Zone, whose children hold the stacked zones. Only the wrapper goes into
                        // ZonePanels, and lookups reach the children through ZonePanelsInside.
                        var zonePanelStandAlone = new ZonePanel()
                        {
                            Index = -1,
                            ZonePanelsInside = new List<ZonePanel>(),
                            HeightPercentageDouble = 100,
                            WidthPercentageDouble = 100,



                        };





                        foreach (var zone in zoneColumn)
                        {
                            // Bottom is pinned to the editor height for zones ending at 420, and
                            // Top is always scaled. With an editor height of 840, a zone from 210
                            // to 420 gets Top 420 and Bottom 840.
                            var zonePanel = new ZonePanel()
                            {
                                Index = zone.Index,
                                ZonePanelsInside = new List<ZonePanel>(),
                                HeightPercentageDouble = Math.Round(zone.HeightPercentage * 100),
                                WidthPercentageDouble = Math.Round(zone.WidthPercentage * 100),

                                Zone = new Zone()
                                {
                                    Index = zone.Index,
                                    Left =
                                        zone.Left == 0
                                            ? 0
                                            : SheetPackLayout.SheetPackEditorWidth * zone.Left / 588,

                                    Right =
                                        zone.Right == 588
                                            ? SheetPackLayout.SheetPackEditorWidth
                                            : SheetPackLayout.SheetPackEditorWidth * zone.Right / 588,

                                    Top = SheetPackLayout.SheetPackEditorHeight * zone.Top /
                                          420,
                                    Bottom = zone.Bottom == 420
                                        ? SheetPackLayout.SheetPackEditorHeight
                                        : SheetPackLayout.SheetPackEditorHeight * zone.Bottom /
                                          420,
                                }
                            };

                            var zoneSetting = layout.ZonesAndSettings.ElementAtOrDefault(gridData.Zones.IndexOf(zone))
                                .Item2;

                            // Each inner zone is stored as its own new-format pair; the wrapper
                            // gets none.
                            layout.NewZonesAndSettings.Add((zonePanel, zoneSetting));


                            zonePanelStandAlone.ZonePanelsInside.Add(zonePanel);





                           // Each inner zone gets its own view model, which wraps its own inner
                           // panel.
                           var zoneVm = new ZoneViewModel(zonePanel, 1)
                            {
                                ArrangeOrientation = zoneSetting.ArrangeOrientation,
                                HorizontalSpacing = zoneSetting.HorizontalSpacing,
                                VerticalSpacing = zoneSetting.VerticalSpacing,

                                ViewportTypeSelected =
                                    RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault(x =>
                                        x.UniqueId.Equals(zoneSetting.ViewportTypeId)) ==
                                    null
                                        ? RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault()
                                        : RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault(x =>
                                            x.UniqueId.Equals(zoneSetting.ViewportTypeId)),
                            };


                            zoneVm.ZonePackItemVMCollection.ZonePackItemViewModels =
                                CreateZonePackItemSettings(zoneSetting);

                            zoneViewModels.Add(zoneVm);

                        }


                        // The wrapper is added only after all of its children have been attached.
                        layout.ZonePanels.Add(zonePanelStandAlone);


                    }


                }
            }

            // One view model per zone, ordered by column group and then by position within each
            // column.
            return zoneViewModels;
        }


        /// <summary>
        /// Builds a fresh layout, carries over the name and the first stored zone settings, and
        /// makes it the new Layout. The callers have already matched ZonesAndSettings to the grid
        /// zone count, so it has at least one entry. The original layout object keeps its legacy
        /// ZonesAndSettings.
        /// </summary>
        private ObservableCollection<ZoneViewModel> CreateSingleZoneViewModelFromOldData(SheetPackLayout sheetPackLayout)
        {
            //lets create a new sheet pack layout

            var newSheetPackLayout = SheetPackLayout.CreateColumnSheetPackLayout(1);

            newSheetPackLayout.Name = sheetPackLayout.Name;

            // The replacement layout's first panel is paired with the first legacy settings; every
            // other stored zone setting is dropped.
            newSheetPackLayout.NewZonesAndSettings = new List<(ZonePanel, ZoneSettings)>()
            {
               
             (newSheetPackLayout.ZonePanels.FirstOrDefault(), sheetPackLayout.ZonesAndSettings.FirstOrDefault().Item2 )
            };

            newSheetPackLayout.ZonesAndSettings = null;

            DebugLogger.Log("LOGIC FOR 1 ZONE (1 COLUMN AND 1 ROW) CALLED");

            // Replacing Layout here makes SaveZonesAndSettingsToLayout and ToString work on the
            // new layout from now on.
            Layout = newSheetPackLayout;

            return CreateZoneViewModelsFromExistingSheetPackLayout(newSheetPackLayout);



        }

        /// <summary>
        /// Walks NewZonesAndSettings in order and finds the stored panel with the same Index,
        /// skipping entries whose panel is missing. It copies the saved anchor point onto that
        /// panel, wraps the stored panel (not the one in the pair) in a view model, and recomputes
        /// the panel's percentages from its bounds. NewZonesAndSettings must be non-null, since its
        /// Count is logged first.
        /// </summary>
        public ObservableCollection<ZoneViewModel> CreateZoneViewModelsFromExistingSheetPackLayout(SheetPackLayout sheetPackLayout)
        { 
            ObservableCollection<ZoneViewModel> zoneViewModels = new ObservableCollection<ZoneViewModel>();

            DebugLogger.Log($"sheetPackLayout pre {sheetPackLayout.ZonePanels.Count}");
            DebugLogger.Log($"sheetPackLayout.ZonesAndSettings CreateZoneViewModelsFromExistingSheetPackLayout {sheetPackLayout.NewZonesAndSettings.Count}");
            DebugLogger.Log($"sheetPackLayout.Orientation {sheetPackLayout.Orientation}");
            DebugLogger.Log($"rows Count {sheetPackLayout.Rows}");
            DebugLogger.Log($"Columns Count {sheetPackLayout.Columns}");

            DebugLogger.Log($"rows y locations {string.Join(",", sheetPackLayout.RowYLocations)}");
            DebugLogger.Log($"Column x locations {string.Join(",", sheetPackLayout.ColumnsXLocations)}");
            

            foreach ((ZonePanel zone, ZoneSettings settings) in sheetPackLayout.NewZonesAndSettings)
            {
            

                DebugLogger.Log("---1--");
                DebugLogger.Log("--2---");
                DebugLogger.Log("--3---");


                var zonePanel = zone;
                var zoneSettings = settings;
                
                DebugLogger.Log($"Anchor Point {zoneSettings.AnchorPoint}");
                DebugLogger.Log("ViewType " + zoneSettings.ZonePackItemSettings.FirstOrDefault().viewType.ToString());
                // The panel object in the pair is used only for its Index; the view model wraps
                // the panel found in ZonePanels, so edits reach the layout's own panel tree.
                var zonePanelfound = FindZonePanelStored(sheetPackLayout.ZonePanels, zonePanel.Index);

                // If no panel has this index, the entry produces no view model.
                if (zonePanelfound == null)
                {
                    continue;
                }

                DebugLogger.Log($"zonePanelFound {zonePanelfound.AnchorPoint}");
                DebugLogger.Log($"zonePanel.AnchorPoint {zonePanel.AnchorPoint}");



                // On load the saved anchor point overrides the panel's;
                // SaveZonesAndSettingsToLayout copies it back from the panel on save.
                zonePanelfound.AnchorPoint = zoneSettings.AnchorPoint;

                DebugLogger.Log($"zonePanelFound.AnchorPoint {zonePanelfound.AnchorPoint}");

                var zoneVm = new ZoneViewModel(zonePanelfound, 1)
                {
                    ViewSortingOptionsSelected = zoneSettings.ViewSortingOptionsSelected,
                    ArrangeOrientation = zoneSettings.ArrangeOrientation,
                    HorizontalSpacing = zoneSettings.HorizontalSpacing,
                    VerticalSpacing = zoneSettings.VerticalSpacing,

                    ViewportTypeSelected =
                        RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault(x  => x.UniqueId.Equals(zoneSettings.ViewportTypeId)) ==
                        null
                            ? RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault()
                            : RevitStateViewModel.Instance.ViewportTypes.FirstOrDefault(x =>
                                x.UniqueId.Equals(zoneSettings.ViewportTypeId)),
                };




                zoneVm.ZonePackItemVMCollection.ZonePackItemViewModels =
                    CreateZonePackItemSettings(zoneSettings);
                zoneViewModels.Add(zoneVm);

                // Percentages come from the panel's Zone bounds, overwriting whatever was set
                // during conversion. For example, a zone 450 wide in a 900-wide editor gives 50.
                // FindZonePanelStored returns a panel's children instead of a wrapper that has
                // them, so this uses a leaf panel's own bounds.
                zonePanelfound.WidthPercentageDouble = Math.Round(zonePanelfound.Zone.Width * 100 / SheetPackLayout.SheetPackEditorWidth);
                zonePanelfound.HeightPercentageDouble = Math.Round(zonePanelfound.Zone.Height * 100 / SheetPackLayout.SheetPackEditorHeight);
            }

          

            // Only a null name is filled in, for example "3 Zones Layout" for three view models;
            // an existing name, even an empty one, is kept.
            if (sheetPackLayout.Name == null)
            {
                sheetPackLayout.Name = $"{zoneViewModels.Count} Zones Layout";
            }

            return zoneViewModels;


        }


        /// <summary>
        /// Searches one level deep: top-level panels without children, then the children of panels
        /// that have them. Top-level leaves are checked first and the first Index match wins.
        /// Deeper descendants are not searched, and null is returned when nothing matches.
        /// </summary>
        private ZonePanel FindZonePanelStored(ObservableCollection<ZonePanel> zonePanelsStored, int zoneIndex)
        {


            List<ZonePanel> zonePanelsAll = new List<ZonePanel>();


            zonePanelsAll.AddRange(zonePanelsStored.Where(x => !x.ZonePanelsInside.Any()));
            zonePanelsAll.AddRange(zonePanelsStored.Where(x => x.ZonePanelsInside.Any()).SelectMany(z => z.ZonePanelsInside));


            return zonePanelsAll.FirstOrDefault(x => x.Index.Equals(zoneIndex));

        }


        /// <summary>
        /// This is called when we make a NewSave
        /// </summary>
        public ObservableCollection<ZoneViewModel> CreateZoneViewModelsFromNewSheetPackLayout(SheetPackLayout sheetPackLayout)
        {
            // Rebuilds the view models after the layout's panels change. Current view models are
            // keyed by IndexZonePanel, so two sharing an index make ToDictionary throw. A panel
            // whose index already has a view model keeps it with all its edits, a new index gets a
            // fresh one, and view models whose index is gone are dropped.
            ObservableCollection<ZoneViewModel> zoneViewModels = new ObservableCollection<ZoneViewModel>();

            // Step 1: Create a dictionary of the current ZoneViewModels for quick lookup
            var currentZoneViewModelsDict = ZoneViewModels.ToDictionary(vm => vm.IndexZonePanel, vm => vm);

            // Step 2: Create a list of ZonePanel instances to use for processing
            List<ZonePanel> zonePanels = new List<ZonePanel>();

            // Flattens one level while keeping panel order: a wrapper is replaced in place by its
            // children, so [A, W{B, C}] becomes [A, B, C].
            foreach (var zonePanel in sheetPackLayout.ZonePanels)
            {
                if (zonePanel.ZonePanelsInside.Any())
                {
                    zonePanels.AddRange(zonePanel.ZonePanelsInside);
                }
                else
                {
                    zonePanels.Add(zonePanel);
                }
            }

        
            // Get the count of zone panels
            var zonePanelCount = zonePanels.Count;

            // Step 3: Check if a ZoneViewModel already exists for each ZonePanel using the dictionary
            foreach (var zonePanel in zonePanels)
            {
                // A newly created view model receives the total leaf-panel count as its second
                // argument, whereas the load paths pass 1.
                if (currentZoneViewModelsDict.TryGetValue(zonePanel.Index, out var existingZoneViewModel))
                {
                    // If a matching ZoneViewModel exists, reuse it
                    zoneViewModels.Add(existingZoneViewModel);
                    DebugLogger.Log($"Preserved existing ZoneViewModel for zone index {zonePanel.Index}");
                }
                else
                {
                    // If no matching ZoneViewModel is found, create a new one
                    var zoneVm = new ZoneViewModel(zonePanel, zonePanelCount);
                    zoneViewModels.Add(zoneVm);
                    DebugLogger.Log($"Created new ZoneViewModel for zone index {zonePanel.Index}");
                }
            }

            // Step 4: Assign the newly created ZoneViewModels back to the class-level property
            ZoneViewModels = zoneViewModels;


            
            return zoneViewModels;


        }


        /// <summary>
        /// Turns stored pack item tuples into view model sets in their stored order.
        /// SaveZonePackItems performs the opposite step.
        /// </summary>
        private ObservableCollection<ZonePackItemViewModelSet> CreateZonePackItemSettings(ZoneSettings zoneSettings)
        {
            ObservableCollection<ZonePackItemViewModelSet> zoneViewModelSets = new ObservableCollection<ZonePackItemViewModelSet>();

            // A missing or empty item list is replaced on the settings object itself by one
            // default entry with an empty filter set, so the change persists in those settings.
            if (zoneSettings.ZonePackItemSettings == null || !zoneSettings.ZonePackItemSettings.Any())
            {
                // Create a default Filter Set

                var defaultFilterSet = new CYROREXFilterSet()
                {
                    TrueForAll = false,
                    Filters = new List<CYROREXFilter>()
                };

                zoneSettings.ZonePackItemSettings = new List<(ZoneViewItemType viewItemType, ViewType viewType,
                        string uniqueId, CYROREXFilterSet filterSet)>()
                {
                    (ZoneViewItemType.None, ViewType.BCF, "", defaultFilterSet)
                };
            }

            foreach (var sheetPackItemSet in zoneSettings.ZonePackItemSettings)
            {
                // Only Legend items are looked up among legends; every other item type, None
                // included, is looked up among schedules. An id with no matching element leaves
                // ScheduleOrLegendSelected null.
                var element = sheetPackItemSet.viewItemType == ZoneViewItemType.Legend
                    ? RevitStateViewModel.Instance.Legends.FirstOrDefault(x => x.UniqueId.Equals(sheetPackItemSet.uniqueId))
                    : RevitStateViewModel.Instance.Schedules.FirstOrDefault(x => x.UniqueId.Equals(sheetPackItemSet.uniqueId));


                // Each item gets its own filter set view model. The stored filterSet and its
                // Filters list must be non-null, which the default entry above provides.
                var filterSetVm = new FilterSetViewModel(FilterCategoryId,false)
                {
                    TrueForAll = sheetPackItemSet.filterSet.TrueForAll
                };
                      
                // Stored filters are re-added in order, rebuilding one filter entry per saved
                // CYROREXFilter.
                foreach (var filter in sheetPackItemSet.filterSet.Filters)
                {
                    filterSetVm.AddFilter(filter.CategoryId, filter.ParameterName, filter.Evaluator,
                        filter.Input);
                }

                zoneViewModelSets.Add(new ZonePackItemViewModelSet()
                {
                    ViewItemTypeSelected = sheetPackItemSet.viewItemType,
                    ViewTypeSelected = sheetPackItemSet.viewType,
                    ScheduleOrLegendSelected = element,
                    FilterSet = filterSetVm
                });
            }

            return zoneViewModelSets;
        }




        //=========================================================================
        //Update Everything when user changes a value
        //========================================================================
        public void UpdateZoneViewModels()
        {
            foreach (var zoneViewModel in ZoneViewModels)
            {
            }
        }

        //=========================================================================
        //Script has Width Toggle . Currently not active the intention is for other screens to align to A1 size. eg Sheets.
        //========================================================================
        private void UpdatePreviewCanvasWidth(object o)
        {
            // Each handler catches any exception and posts it as a failed ErrorCYROREX analytics
            // event. A fixed tag is put in front of the message and stack trace, so the three
            // handlers' reports can be told apart.
            try
            {
                // Only a boxed double argument triggers the update; any other argument is ignored.
                if (o is double width)
                {
                    UpdateZoneViewModels();
                }
            }
            catch (Exception ex)
            {
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                    EventName.ErrorCYROREX.ToString(),
                    AnalyticsEventStatus.Failed,
                    new List<AnalyticsEventParam>()
                    {
                        new AnalyticsEventParam(EventProperty.Name.ToString(),
                            AnalyticsHelper.TrimErrorAndGetLine("13d9:" + ex.Message + ex.StackTrace))
                    });
            }
        }

        private void CreateZonesFromData(object o)
        {
            try
            {
                // Needs a double greater than 1: 0 or 1 do nothing, while 1.5 selects the first
                // zone view model.
                if (o is double width && width > 1)
                {
                    SelectedZoneViewModel = ZoneViewModels.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                    EventName.ErrorCYROREX.ToString(),
                    AnalyticsEventStatus.Failed,
                    new List<AnalyticsEventParam>()
                    {
                        new AnalyticsEventParam(EventProperty.Name.ToString(),
                            AnalyticsHelper.TrimErrorAndGetLine("b183:" + ex.Message + ex.StackTrace))
                    });
            }
        }

        private void UpdatesZonesAfterSwitchingLayouts(object o)
        {
            try
            {
                // Any double, including 0, resets the selection to the first zone view model.
                if (o is double width)
                {
                    SelectedZoneViewModel = ZoneViewModels.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                    EventName.ErrorCYROREX.ToString(),
                    AnalyticsEventStatus.Failed,
                    new List<AnalyticsEventParam>()
                    {
                        new AnalyticsEventParam(EventProperty.Name.ToString(),
                            AnalyticsHelper.TrimErrorAndGetLine("7204:" + ex.Message + ex.StackTrace))
                    });
            }
        }

        //=========================================================================
        //After changes we update the Layout Data for saving
        //========================================================================
        public void SaveZonesAndSettingsToLayout()
        {
            // Rebuilds NewZonesAndSettings from the current view models, replacing the old list
            // wholesale. ZonesAndSettings is not touched.
            List<(ZonePanel, ZoneSettings)> newZoneSettings = new List<(ZonePanel, ZoneSettings)>();

            foreach (var zoneViewModel in ZoneViewModels)
            {
                // Top-level panels are checked first, then the children of wrapper panels, the
                // same one-level search used on load.
                var zonePanel = Layout.ZonePanels.FirstOrDefault(x =>
                                    x.Index.Equals(zoneViewModel.IndexZonePanel)) ??
                                Layout.ZonePanels.SelectMany(x => x.ZonePanelsInside).FirstOrDefault(z => z.Index.Equals(zoneViewModel.IndexZonePanel));



                // A view model with no matching panel is left out of the saved data, so its
                // settings are lost on save.
                if (zonePanel == null)
                {
                    DebugLogger.Log("zonePanel is null");

                    continue;
                }
                else
                {
                    DebugLogger.Log($"anchorPOintZoneViewModel {zoneViewModel.IndexZonePanel}---- {zonePanel.AnchorPoint} ");
                }

                // The anchor point is taken from the panel, which the load path set from the
                // stored settings. ViewportTypeId becomes null when no viewport type is selected.
                var zoneSettings = new ZoneSettings()
                {
                    ViewSortingOptionsSelected = zoneViewModel.ViewSortingOptionsSelected,
                    ArrangeOrientation = zoneViewModel.ArrangeOrientation,
                    HorizontalSpacing = zoneViewModel.HorizontalSpacing,
                    VerticalSpacing = zoneViewModel.VerticalSpacing,
                    
                    AnchorPoint = zonePanel.AnchorPoint,
                    
                    ZonePackItemSettings = SaveZonePackItems(zoneViewModel),
                    ViewportTypeId = zoneViewModel.ViewportTypeSelected?.UniqueId,
                };

                newZoneSettings.Add((zonePanel, zoneSettings));

            }

            Layout.NewZonesAndSettings = newZoneSettings;
        }

        /// <summary>
        /// Only FilterViewModel entries in FilterOrFilterSets are written, so entries of any other
        /// type are not saved. ParameterName is null when no parameter is selected, and every saved
        /// set carries FilterCategoryId as its category.
        /// </summary>
        private List<(ZoneViewItemType, ViewType, string, CYROREXFilterSet)> SaveZonePackItems(
            ZoneViewModel zoneViewModel)
        {
            List<(ZoneViewItemType, ViewType, string, CYROREXFilterSet)> zoneViewItemSet =
                new List<(ZoneViewItemType, ViewType, string, CYROREXFilterSet)>();

            foreach (var x in zoneViewModel.ZonePackItemVMCollection.ZonePackItemViewModels)
            {
                var filterSet = new CYROREXFilterSet()
                {
                    TrueForAll = x.FilterSet.TrueForAll,
                    Filters = x.FilterSet.FilterOrFilterSets
                        .OfType<FilterViewModel>().Select(f => new CYROREXFilter()
                        {
                            CategoryId = f.Category,
                            Evaluator = f.CurrentFilterEval,
                            ParameterName = f.CurrentParameter?.ParameterName,
                            Input = f.CurrentUserInput
                        }).ToList(),
                    Category = FilterCategoryId
                };

                // A missing schedule or legend is saved as an empty id, the same form the default
                // pack item uses when loading.
                var uniqueId = x.ScheduleOrLegendSelected == null ? "" : x.ScheduleOrLegendSelected.UniqueId;
               

                var zoneViewItemSetInstance = (x.ViewItemTypeSelected, x.ViewTypeSelected, uniqueId, filterSet);

                zoneViewItemSet.Add(zoneViewItemSetInstance);

            }

            return zoneViewItemSet;
        }

        public override string ToString()
        {
            // Reads the current Layout, which may be the replacement created for single-zone data.
            return Layout.Name;
        }
        public override int GetHashCode()
        {
            // The hash comes from ViewModelGuid rather than the layout contents, so it stays the
            // same while the layout and zones are edited.
            return ViewModelGuid.GetHashCode();

        }
        public override bool Equals(object obj)
        {
            // Equality compares the ViewModelGuid hash codes, so two view models over the same
            // layout are equal only when those hashes match.
            if (obj is SheetPackLayoutViewModel other)
            {
                return other.GetHashCode() == GetHashCode();
            }
            return false;
        }

        
    }
}
