/*
 * Creates Revit sheets from a task's settings and reports which source ids produced which sheets.
 * Execute checks the settings and the title block, then builds one source id per sheet: each valid
 * input element repeated per-element times, or numbered placeholder ids in generic mode.
 * MakeCreateSettingsFromTemplate turns that list into one settings object per sheet, each with the
 * next sheet number and a name derived from its source id. MakeSheets creates them one transaction
 * at a time inside a single transaction group, skipping sheet numbers already in use, applying
 * parameter setters and logging each step. The progress callback climbs to about 90 across the
 * sheets and ends at 100.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Revit.Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Core.Elements;
using Autodesk.Revit.UI;
using windowsFormInterop = System.Windows.Forms;
using EvraVio.CYROREX.Revit.Commands.General.ParameterSetter;

namespace EvraVio.CYROREX.Revit.Commands.Sheets
{
    /// <summary>
    /// Manual mode lets MakeSheets open its own transactions and the group that wraps them.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SheetCreationGenericCommand : CYROREXExternalCommand
    {
        /// <summary>
        /// Prefix for the placeholder source ids built in generic mode, where sheets are not tied
        /// to model elements.
        /// </summary>
        public static string fakeUniqueIdPrefix { get; } = "fakeId";
        public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
        {
            // Any other settings type is logged as a failure and stops the task before anything is
            // created.
            if (taskSettings is not SheetCreationSettings)
            {
                var log = new TaskLog()
                {
                    Status = Status.Failed,
                    Notes = "Task settings were not found."
                };
                CYROREXLogger.Log(log);
                throw new CYROREXException(Status.Failed, "Task settings were not found.");
            }

            var elementSettings = taskSettings as SheetCreationSettings;

            // Input ids are flattened across all units and de-duplicated, so an element listed in
            // two units still gets only one set of sheets.
            var uniqueIds = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).Distinct().ToList();


            // Parameter naming units read values from source elements, so with no inputs the names
            // could not be built and the task stops with a warning.
            if (!uniqueIds.Any() && elementSettings.SheetNaming.GetNamingSchemeUnits().OfType<ParameterNamingUnit>().Any())
            {
                var log = new TaskLog()
                {
                    Status = Status.Warning,
                    Notes = "No elements are present in the model based on the category selected. Erase parameter naming scheme units to continue."
                };
                CYROREXLogger.Log(log);
                throw new CYROREXException(Status.Warning, "No elements are present in the model based on the category selected. Erase parameter naming scheme units to continue.");
            }

            // Ids that no longer resolve in the active document are dropped, so NumberOfSheets
            // below counts only existing elements.
            var elementIds = uniqueIds?.Select(i => RevitState.Document.GetElement(i)).Where(e => e != null).Select(e => e.UniqueId).ToList();

            // The title block type must resolve here because MakeSheets reads its Id without a
            // null check.
            if (RevitState.Document.GetElement(elementSettings.TitleBlockTypeUniqueId) is null)
            {
                var log = new TaskLog()
                {
                    Status = Status.Failed,
                    Notes = "Title Block selected is invalid."
                };
                CYROREXLogger.Log(log);
                throw new CYROREXException(Status.Failed, "Title Block selected is invalid.");
            }

            List<string> sheetUniqueIds;
            if (!elementSettings.UseAsGenericTask)
            {
                // NumberOfSheets is overwritten so that it equals the length of the list built
                // below, which MakeCreateSettingsFromTemplate indexes up to that count. For
                // example, 3 elements at 2 sheets each give 6 and the list [a, a, b, b, c, c].
                elementSettings.NumberOfSheets = elementIds.Count * elementSettings.NumberOfSheetsPerElement;
                var sheetUniqueIdsFake = new List<string>();

                foreach (var uniqueId in elementIds)
                {
                    for (int i = 0; i < elementSettings.NumberOfSheetsPerElement; i++)
                    {
                        sheetUniqueIdsFake.Add(uniqueId);
                    }
                }

                sheetUniqueIds = sheetUniqueIdsFake;
            }
            else
            {
                var fake = new List<string>();
                for (var i = 0; i < elementSettings.NumberOfSheets; i++)
                {
                    // Placeholder ids are the prefix followed by a negative number, so i = 0 gives
                    // "fakeId-100000000000000000" and i = 2 gives "fakeId-99999999999999998".
                    fake.Add(fakeUniqueIdPrefix + (-100000000000000000 + i).ToString());
                }

                sheetUniqueIds = fake;
            }

            // Each tuple becomes one element unit that pairs its source ids with the unique ids of
            // the sheets created for it.
            return SheetCreationExecute(RevitState.Document, elementSettings, sheetUniqueIds, updateProgressBar).Select(e =>
             new CYROREXElementUnit()
             {
                 InputUniqueIds = e.Item1.ToList(),
                 OutputUniqueIds = e.Item2.Select(v => v.UniqueId).ToList()
             }).ToList();
        }

        /// <summary>
        /// The template is expanded into per-sheet settings first, then sheets are made. The final
        /// 100 completes the progress left at up to 90 by MakeSheets.
        /// </summary>
        public List<(string[], List<ViewSheet>)> SheetCreationExecute(Document doc, SheetCreationSettings sheetCreationSettings, List<string> uniqueIds, Action<int> updateProgressBar)
        {
            var createSettings = MakeCreateSettingsFromTemplate(doc, sheetCreationSettings, uniqueIds);
            var output = MakeSheets(doc, createSettings, updateProgressBar);
            updateProgressBar.Invoke(100);
            return output;
        }
        public List<(string[], List<ViewSheet>)> MakeSheets(Document doc, IEnumerable<SheetCreationSettings> sheetCreationSettings, Action<int> updateProgressBar)
        {
            // Existing sheet numbers are held locally and extended as sheets are numbered, so
            // later sheets in this same run also avoid earlier ones.
            var sheets = ElementCollector.CollectAllSheetsInDocument(doc).Select(x => x.SheetNumber).ToList();
            var currentLoad = 0;
            // Integer division spreads 90 over the settings. For example, 4 settings step by 22
            // and end at 88, while more than 90 settings step by 0.
            var increment = sheetCreationSettings == null || !sheetCreationSettings.Any() ? 0 : 90 / sheetCreationSettings.Count();
            updateProgressBar.Invoke(currentLoad);
            var output = new List<(string[], List<ViewSheet>)>();
            // The group gathers the per-sheet transactions so that Assimilate can merge them into
            // one undoable "Create Sheets" operation.
            using (TransactionGroup tg = new TransactionGroup(doc))
            {
                tg.Start("Create Sheets");
                foreach (var createSetting in sheetCreationSettings)
                {
                    currentLoad += increment;
                    updateProgressBar.Invoke(currentLoad);
                    var sheetsCreated = new List<ViewSheet>();
                    var sheetNumber = createSetting.SheetNumber;

                    // A taken number is incremented until it is free. The number stored in the
                    // settings is not changed.
                    while (sheets.Contains(sheetNumber))
                    {
                        sheetNumber = StringUtil.IncrementAlphanumString(sheetNumber);
                    }

                    var titleBlock = doc.GetElement(createSetting.TitleBlockTypeUniqueId);
                    var titleBlockTypeElementId = titleBlock.Id;
                    using (var transaction = TransactionUtilities.SetFailureHandling(new Transaction(doc)))
                    {
                        try
                        {
                            // A transaction is started only when the document is not already
                            // modifiable. When the caller already has one open, the work joins it
                            // and no commit is made here.
                            if (!doc.IsModifiable)
                            {
                                transaction.Start("Create Sheet");
                            }

                            ViewSheet viewSheet = ViewSheet.Create(doc, titleBlockTypeElementId);
                            viewSheet.Name = createSetting.SheetName;
                            // If assigning the number throws, the sheet is deleted and a new one
                            // is created with the same title block. The replacement keeps the
                            // number Revit gave it and is not renamed, and its number is not added
                            // to the used list.
                            try
                            {
                                viewSheet.SheetNumber = sheetNumber;
                                sheets.Add(sheetNumber);
                            }
                            catch
                            {
                                doc.Delete(viewSheet.Id);
                                viewSheet = ViewSheet.Create(doc, titleBlockTypeElementId);
                            }

                            var log = new TaskLog()
                            {
                                ElementId = viewSheet.Id.ToString(),
                                ElementName = viewSheet.Title,
                                ElementAction = ElementAction.CreateSheet
                            };
                            log.Status = Status.Success;
                            CYROREXLogger.Log(log);
                            var log2 = new TaskLog()
                            {
                                ElementId = viewSheet.Id.ToString(),
                                ElementName = viewSheet.Title,
                                ElementAction = ElementAction.CreateSheet
                            };

                            log2.Status = Status.Success;
                            CYROREXLogger.Log(log2);
                            var log3 = new TaskLog()
                            {
                                ElementId = viewSheet.Id.ToString(),
                                ElementName = viewSheet.Title,
                                ElementAction = ElementAction.SetParameter
                            };

                            log3.Status = Status.Success;
                            CYROREXLogger.Log(log3);

                            // Each filter names a parameter and an input value. Success or failure
                            // and the setter's message are logged per parameter, and a failed set
                            // does not stop the sheet.
                            if (createSetting.ParameterSetter?.Filters is not null && createSetting.ParameterSetter.Filters.Any())
                            {
                                foreach (var filters in createSetting.ParameterSetter.Filters)
                                {
                                    var success = ParameterSetterUtil.SetParameter(viewSheet, filters.ParameterName, filters.Input, out string message);
                                    var log4 = new TaskLog()
                                    {
                                        ElementId = viewSheet.Id.ToString(),
                                        ElementName = viewSheet.Name,
                                        Status = success ? Status.Success : Status.Failed,
                                        ElementAction = ElementAction.SetParameter,
                                        Notes = "Parameter Name:" + filters.ParameterName + ". " + message,
                                    };
                                    CYROREXLogger.Log(log4);
                                }
                            }

                            // A sheet is kept only when nothing above it threw, so each list holds
                            // at most one sheet.
                            sheetsCreated.Add(viewSheet);
                            if (transaction.HasStarted())
                            {
                                transaction.Commit();
                            }
                        }
                        catch (Exception ex)
                        {
                            if (transaction.HasStarted())
                            {
                                transaction.RollBack();
                            }

                            var log = new TaskLog()
                            {
                                Status = Status.Failed,
                                Notes = ex.ToString()
                            };
                            CYROREXLogger.Log(log);
                            throw new Exception(ex.ToString());
                        }
                    }
                    // Each entry pairs the source ids that produced the sheet with the sheets
                    // actually created for it.
                    output.Add((createSetting.SourceElements, sheetsCreated));
                }
                tg.Assimilate();
            }

            return output;
        }

        private IList<SheetCreationSettings> MakeCreateSettingsFromTemplate(Document doc, SheetCreationSettings sheetCreationSettings, List<string> uniqueIds)
        {
            var sheetTemplateNumber = sheetCreationSettings.SheetNumber;
            var settings = new List<SheetCreationSettings>();
            var sheetTemplateNumber2 = sheetTemplateNumber;
            // In generic mode, parameter naming units are removed from the template's naming
            // scheme and written back with UpdateNamingScheme. The caller's settings object
            // therefore loses them too.
            if (sheetCreationSettings.UseAsGenericTask)
            {
                if (sheetCreationSettings.SheetNaming.GetNamingSchemeUnits().OfType<ParameterNamingUnit>().Any())
                {
                    var log = new TaskLog()
                    {
                        Status = Status.Warning,
                        ElementAction = ElementAction.CreateSheet,
                        Notes = "If using the task as a generic task, no parameter must be present in the naming scheme. Possible solution: Delete the parameter naming unit or uncheck \"Use as Generic Task \". Verify name"
                    };
                    CYROREXLogger.Log(log);
                    var units = sheetCreationSettings.SheetNaming.GetNamingSchemeUnits().ToList();
                    // The units are copied to a separate list first, so that removing them does
                    // not change the sequence being iterated.
                    foreach (var paramUnit in units.OfType<ParameterNamingUnit>().ToList())
                    {
                        units.Remove(paramUnit);
                    }

                    sheetCreationSettings.SheetNaming.UpdateNamingScheme(units);
                }
            }

            

            // The loop reads uniqueIds[i] for every i below NumberOfSheets, so the list must be at
            // least that long. Execute builds it at exactly that length in both modes.
            for (int i = 0; i < sheetCreationSettings.NumberOfSheets; i++)
            {
                // All generated settings share the same SheetNaming instance and ParameterSetter,
                // so only the number, name and source differ per sheet.
                var setting = new SheetCreationSettings
                {
                    SheetNumber = sheetTemplateNumber2,
                    SheetNaming = sheetCreationSettings.SheetNaming,
                };
                
                // The name is built from the naming scheme against this sheet's single source id.
                // In generic mode that id is a placeholder, which is why parameter units were
                // removed above.
                setting.SheetName = CommandHelpers.GetElementSheetName(doc, setting.SheetNaming, new string[1] { uniqueIds[i] });
                setting.TitleBlockTypeUniqueId = sheetCreationSettings.TitleBlockTypeUniqueId;
                setting.SourceElements = new string[1] { uniqueIds[i] };
                setting.ParameterSetter = sheetCreationSettings.ParameterSetter;

                settings.Add(setting);
                // Each sheet's proposed number comes from incrementing the previous one.
                // Collisions with existing sheets are resolved later in MakeSheets.
                sheetTemplateNumber2 = StringUtil.IncrementAlphanumString(sheetTemplateNumber2);
            }

            return settings;
        }
    }
}
