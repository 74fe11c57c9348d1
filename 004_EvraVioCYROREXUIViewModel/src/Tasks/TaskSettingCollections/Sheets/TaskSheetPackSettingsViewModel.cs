/*
 * Wraps stored sheet pack settings for editing and turns them back into a SheetPackSettings. The
 * constructor copies the item and overflow choices, builds a layout view model for each stored
 * layout (or for the pre-made layouts when none are stored), then picks the selected one by Guid.
 * GetCommandSettings first pushes each layout view model's zone edits into its layout, then packs
 * the layouts, the selection and the sheet-group mapping into a new settings object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using EvraVio.CYROREX.Model.Utilities;
using EvraVio.CYROREX.UI.ViewModel.SheetSchema;
using EvraVio.CYROREX.UI.ViewModel.SheetSchema.SheetGrouping;

namespace EvraVio.CYROREX.UI.ViewModel.Tasks.TaskSettingCollections.Sheets
{
    public class TaskSheetPackSettingsViewModel : BaseCommandSettingViewModel
    {
        // Layouts
        public SheetPackLayoutViewModel SelectedSheetPackLayoutVM { get; set; }
        private SheetPackLayoutViewModel _selectedSheetPackLayoutVM { get; set; }
  
        
        public ObservableCollection<SheetPackLayoutViewModel> AllSheetPackingLayoutsVM { get; } = new();
      

        // LayoutMenu bar
        public SheetPackItemSetting SheetPackItemSettingSelected { get; set; }
        public SheetPackOverflowSetting SheetPackOverflowSettingSelected { get;  set; }
        public bool EditLayout { get; set; }
        
        // Create Group
        public SheetGroupSetCollectionViewModel SheetGroupViewModelSetCollection { get; set; }
        
        
        /// <summary>
        /// The layout view models must be assigned before the selection is resolved, because
        /// SetSelectedSheetPackLayoutViewModel searches AllSheetPackingLayoutsVM.
        /// </summary>
        public TaskSheetPackSettingsViewModel(SheetPackSettings sheetPackSettings)
        {
     
            SheetPackItemSettingSelected = sheetPackSettings.SheetPackItemSetting;
            SheetPackOverflowSettingSelected = sheetPackSettings.SheetPackOverflowSetting;

            AllSheetPackingLayoutsVM = CreateAllSheetPackLayoutsViewModels(sheetPackSettings.AllSheetPackLayoutsCreated);
            SelectedSheetPackLayoutVM = SetSelectedSheetPackLayoutViewModel(sheetPackSettings.SelectedSheetPackLayout);
            _selectedSheetPackLayoutVM = SelectedSheetPackLayoutVM;
        }

        /// <summary>
        /// Returns a new collection instead of filling AllSheetPackingLayoutsVM, so the caller must
        /// assign it. A null list and an empty list both fall back to the pre-made layouts.
        /// </summary>
        public ObservableCollection<SheetPackLayoutViewModel> CreateAllSheetPackLayoutsViewModels(List<SheetPackLayout>? storedSheetPackLayouts)
        {
            AllSheetPackingLayoutsVM.Clear();

            // Helper
            List<SheetPackLayout> allSheetPackLayouts = storedSheetPackLayouts ??  SheetPackLayout.CreatePreMadeSheetPackLayouts();
            List<SheetPackLayout> sheetPackLayouts = allSheetPackLayouts.Any() ? allSheetPackLayouts : SheetPackLayout.CreatePreMadeSheetPackLayouts();
            var sheetPackViewModelLayouts = new ObservableCollection<SheetPackLayoutViewModel>();
            DebugLogger.Log($"allSheetPackLayouts.Count() {sheetPackLayouts.Count()}");
      
            // One view model per layout, in list order, and GetCommandSettings maps them back in
            // that same order.
            foreach (SheetPackLayout layout in sheetPackLayouts)
            { 
                sheetPackViewModelLayouts.Add(new SheetPackLayoutViewModel(layout));
            }

            return sheetPackViewModelLayouts;
        }
        
        /// <summary>
        /// Matches the stored selection by Guid against the wrapped layouts; a null selection or a
        /// Guid with no match both fall back to the first view model.
        /// </summary>
        private SheetPackLayoutViewModel SetSelectedSheetPackLayoutViewModel(SheetPackLayout? storedSelectedSheetPackLayout)
        {
            if (storedSelectedSheetPackLayout == null)
            {
                DebugLogger.Log("SetSelectedSheetPackLayoutViewModel First one was selected");
               
                return AllSheetPackingLayoutsVM.FirstOrDefault()!;
            }

            DebugLogger.Log("storedSelectedSheetPackLayout GUID " + storedSelectedSheetPackLayout.Guid.ToString());
            DebugLogger.Log($"AllSheetPackingLayoutsVM COUNT:  {AllSheetPackingLayoutsVM.Count}");
            
            // Logs each available layout's name and Guid for comparison with the stored Guid; it
            // does not affect the result.
            foreach (var yes in AllSheetPackingLayoutsVM)
            {
                DebugLogger.Log($"layouts {yes.Layout.Name}: GUID {yes.Layout.Guid}");
            }
            
            var thisLayout = AllSheetPackingLayoutsVM.FirstOrDefault(x => x.Layout.Guid.Equals(storedSelectedSheetPackLayout.Guid)) ?? AllSheetPackingLayoutsVM.FirstOrDefault()!;
            return thisLayout;
        }
        

        /// <summary>
        /// Builds a two-column layout with default settings for its zone panels, adds it to the
        /// list and selects it; an exception thrown before the Add is swallowed and leaves the list
        /// and the selection unchanged.
        /// </summary>
        public void CreateNewSheetPackLayout()
        {
            try
            {
                var layout = SheetPackLayout.CreateColumnSheetPackLayout(2);
                layout.NewZonesAndSettings = SheetPackLayout.CreateDefaultZoneSettings(layout.ZonePanels);
                var newLayoutVm = new SheetPackLayoutViewModel(layout);
                AllSheetPackingLayoutsVM.Add(newLayoutVm);
                SelectedSheetPackLayoutVM = newLayoutVm;

            }
            catch (Exception)
            {
            }
        }
        
        protected override ISDWTaskSettings GetCommandSettings()
        {
          // Each view model writes its zone and settings edits back into its Layout first; without
          // this, the Layout objects collected below would lack those edits.
          foreach (SheetPackLayoutViewModel foo in AllSheetPackingLayoutsVM)
          {
              foo.SaveZonesAndSettingsToLayout();
              DebugLogger.Log($"GetCommandSettings Columns {foo.Layout.Columns}");
              DebugLogger.Log($"GetCommandSettings ZonePanels Count {foo.Layout.ZonePanels.Count}");
              DebugLogger.Log($"GetCommandSettings zonepanelSettings Count {foo.Layout.NewZonesAndSettings.Count}");
          }
            // The selected layout is saved next to the full list, and on reload its Guid picks the
            // matching view model.
            return new SheetPackSettings()
            {
                SheetPackItemSetting = SheetPackItemSettingSelected,
                SheetPackOverflowSetting = SheetPackOverflowSettingSelected,
                SelectedSheetPackLayout = SelectedSheetPackLayoutVM.Layout,
                AllSheetPackLayoutsCreated = AllSheetPackingLayoutsVM.Select(s => s.Layout).ToList(),
                GroupSheetsWithViewsIds = SheetGroupSetCollectionViewModel.SaveGroupSheetsWithViewsMapper(SheetGroupViewModelSetCollection)
            };
        }
    }
}
