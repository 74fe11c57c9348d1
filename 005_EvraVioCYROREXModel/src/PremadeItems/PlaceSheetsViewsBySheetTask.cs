/*
 * Defines a premade task that places views on sheets. The constructor passes Place, View and Sheet
 * to the base, sets a localized name, a fixed description and an icon, takes its settings from
 * SheetPackSettings.CreateDefaultSheetPackSettings and uses the generic tab. It assigns no
 * ElementSelectionLists.
 */
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;
using System;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class PlaceSheetsViewsBySheetTask : CYROREXTask
    {
        public PlaceSheetsViewsBySheetTask()
            : base(ItemAction.Place, TaskObject.View, TaskObject.Sheet)
        {
            Name = LanguageConverter.LanguageConverterTaskBundleNames.PlaceSheetsViewsBySheet();
            Description = "Place views on the sheets" + Environment.NewLine + Environment.NewLine +
                          "Use the task settings to adjust the title block type and the location of the view on the sheet.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Place, TaskObject.View);
            Settings = SheetPackSettings.CreateDefaultSheetPackSettings();
            TabHost = LanguageConverter.LanguageConverter.GenericString();
        }
    }
}
