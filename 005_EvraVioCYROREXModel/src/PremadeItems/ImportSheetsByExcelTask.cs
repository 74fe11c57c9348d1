/*
 * Defines a preset task that creates sheets from an imported spreadsheet. The constructor sets its
 * name, description, icon and generic tab, and gives it a fresh SheetImportSettings. No element
 * selection lists or dimension rules are set here; input comes through those settings.
 */
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace EvraVio.CYROREX.Model.PremadeItems;

public class ImportSheetsByExcelTask : CYROREXTask
{
    public ImportSheetsByExcelTask() :
        base(ItemAction.Import, TaskObject.Sheet, TaskObject.Spreadsheet)
    {
        Name = LanguageConverterTaskBundleNames.ImportSheetsByExcel();
        Description = "Create sheets based on the spreadsheet imported." + Environment.NewLine +
                      Environment.NewLine +
                      "Use the task settings to adjust the sheet settings and to import the spreadsheet.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Import,TaskObject.Spreadsheet);


        // Each instance gets its own new settings object, so two instances of this task never
        // share import settings.
        this.Settings = new SheetImportSettings();
                    
        TabHost = LanguageConverter.LanguageConverter.GenericString();
    }
}
