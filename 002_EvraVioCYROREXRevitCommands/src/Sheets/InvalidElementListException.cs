/*
 * Creates one Revit sheet per selected assembly instance, or reuses an existing assembly sheet,
 * and defines the sheet-pack exception types. Execute checks the settings type, the selected ids,
 * the assemblies and the title block, logging a TaskLog before each throw. It then hands off to
 * SheetCreationExecute, which turns the selection into one settings object per assembly through
 * CreateSettingsList and MakeCreateSettingsFromTemplate. MakeSheets then creates or reuses a sheet
 * for each of those settings inside a single TransactionGroup, drawing on one shared list of sheet
 * numbers. Each resulting pair of assembly ids and sheets is returned as a CYROREXElementUnit
 * mapping input unique ids to output sheet unique ids.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Commands.General.ParameterSetter;

namespace EvraVio.CYROREX.Revit.Commands.Sheets
{
    /// <summary>
    /// Each exception class below takes the caller's Status and uses as its message the description
    /// that EnumUtil.GetDescription returns for the matching SheetPackError member.
    /// </summary>
    public class InvalidElementListException : CYROREXException
    {
        public InvalidElementListException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.InvalidElementList))
        {
        }
    }
    public class InvalidHorizontalSpacingException : CYROREXException
    {
        public InvalidHorizontalSpacingException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.InvalidHorizontalSpacing))
        {
        }
    }
    public class InvalidSheetPackSettingsException : CYROREXException
    {
        public InvalidSheetPackSettingsException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.InvalidSettings))
        {
        }
    }
    public class InvalidVerticalSpacingException : CYROREXException
    {
        public InvalidVerticalSpacingException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.InvalidVerticalSpacing))
        {
        }
    }
    public class InvalidZoneIndexOrderException : CYROREXException
    {
        public InvalidZoneIndexOrderException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.InvalidZoneIndexOrder))
        {
        }
    }
    public class NoSheetPackLayoutSelectedException : CYROREXException
    {
        public NoSheetPackLayoutSelectedException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.NoSelectedSheetPackLayout))
        {
        }
    }

    public class NoValidSheetsOrViewsException : CYROREXException
    {
        public NoValidSheetsOrViewsException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.NoValidSheetsOrViews))
        {
        }
    }

    public class NoValidSheetsException : CYROREXException
    {
        public NoValidSheetsException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.NoValidSheets))
        {
        }
    }

    public class NoValidViewsException : CYROREXException
    {
        public NoValidViewsException(Status status) : base(status, EnumUtil.GetDescription(SheetPackError.NoValidViews))
        {
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class SheetCreationAssemblyCommand : CYROREXExternalCommand
    {
        /// <summary>
        /// The checks run in a fixed order and stop at the first failure. Because every failure
        /// logs a TaskLog before it throws, the log entry exists even when the caller catches the
        /// exception.
        /// </summary>
        public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
        {
            // The type pattern also rejects a null taskSettings, so null gets the same "not found"
            // failure as a settings object of another type.
            if (taskSettings is not SheetCreationSettings sheetCreationSettings)
            {
                TaskLog invalidSettings = new()
                {
                    Status = Status.Failed,
                    Notes = "Task settings were not found."
                };
                CYROREXLogger.Log(invalidSettings);
                throw new CYROREXException(Status.Failed, "Task settings were not found.");
            }

            // Input ids from all units are flattened and de-duplicated. For example, units holding
            // ["A","B"] and ["B","C"] give ["A","B","C"].
            List<string> assemblyIds = cyrorexElementUnits.SelectMany(u => u.InputUniqueIds).Distinct().ToList();
            if (!assemblyIds.Any())
            {
                TaskLog noSelection = new()
                {
                    Status = Status.Warning,
                    Notes = "No assemblies were selected."
                };
                CYROREXLogger.Log(noSelection);
                throw new CYROREXException(Status.Warning, "No assemblies were selected.");
            }

            List<string> filteredAssemblyIds = [];
            foreach (string assemblyId in assemblyIds)
            {
                Element assemblyElement = RevitState.Document.GetElement(assemblyId);
                // An id that does not resolve, or that resolves to a non-assembly element, is
                // logged as Failed and skipped. The run only stops when no valid id remains.
                if (assemblyElement == null || assemblyElement is not AssemblyInstance)
                {
                    TaskLog invalidLog = new()
                    {
                        Status = Status.Failed,
                        Notes = "Assembly selected is invalid."
                    };
                    CYROREXLogger.Log(invalidLog);
                    continue;
                }
                // This list is only used for the emptiness check below. CreateSettingsList filters
                // the original units again, so each invalid id is logged a second time there.
                filteredAssemblyIds.Add(assemblyElement.UniqueId);
            }

            if (!filteredAssemblyIds.Any())
            {
                TaskLog noValidLog = new()
                {
                    Status = Status.Warning,
                    Notes = "No valid assemblies were selected."
                };
                CYROREXLogger.Log(noValidLog);
                throw new CYROREXException(Status.Warning, "No valid assemblies were selected.");
            }

            // Only the existence of the title block is checked here. Its unique id is resolved
            // again for each setting in MakeSheets.
            if (RevitState.Document.GetElement(sheetCreationSettings.TitleBlockTypeUniqueId) == null)
            {
                TaskLog invalidTitle = new()
                {
                    Status = Status.Failed,
                    Notes = "Title Block selected is invalid."
                };
                CYROREXLogger.Log(invalidTitle);
                throw new CYROREXException(Status.Failed, "Title Block selected is invalid.");
            }

            // For each result tuple, Item1 (the source assembly ids) becomes the unit's inputs and
            // the unique ids of the sheets in Item2 become its outputs.
            return [.. SheetCreationExecute(RevitState.Document, sheetCreationSettings, cyrorexElementUnits, updateProgressBar)
                .Select(x => new CYROREXElementUnit()
                {
                    InputUniqueIds = [.. x.Item1],
                    OutputUniqueIds = [.. x.Item2.Select(v => v.UniqueId)]
                })];
        }

        public List<(string[], List<ViewSheet>)> SheetCreationExecute(Document doc, SheetCreationSettings sheetCreationSettings, List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
        {
            IList<SheetCreationSettings> sheetCreationSettingsList = CreateSettingsList(doc, sheetCreationSettings, cyrorexElementUnits);

            List<(string[], List<ViewSheet>)> createdSheets = MakeSheets(doc, sheetCreationSettingsList, updateProgressBar);

            // MakeSheets moves the bar up to at most 90. Setting it to 100 here completes it after
            // all sheets are handled.
            updateProgressBar.Invoke(100);

            return createdSheets;
        }

        public List<(string[], List<ViewSheet>)> MakeSheets(Document doc, IEnumerable<SheetCreationSettings> sheetCreationSettings, Action<int> updateProgressBar)
        {
            List<(string[], List<ViewSheet>)> createdSheets = [];
            int progressBarPoint = 0;
            // The step uses integer division. With 7 settings the step is 90/7 = 12, so the loop
            // ends at 84. With more than 90 settings the step is 0 and the bar stays at 0 until
            // the final 100.
            int progressBarIncrement = sheetCreationSettings == null || !sheetCreationSettings.Any() ? 0 : 90 / sheetCreationSettings.Count();
            updateProgressBar.Invoke(progressBarPoint);
            // This holds a snapshot of every sheet number in the document. Numbers assigned during
            // the loop are appended to it, so later settings in the same run skip them too.
            List<string> currentSheetNumbers = [.. ElementCollector.CollectAllSheetsInDocument(doc).Select(x => x.SheetNumber)];
            // Each sheet gets its own transaction inside this group. Assimilate at the end merges
            // them into one undoable operation named by the group.
            using (var sheetCreationGroup = new TransactionGroup(doc))
            {
                sheetCreationGroup.Start("Create Assembly Sheets");
                foreach (SheetCreationSettings setting in sheetCreationSettings)
                {
                    progressBarPoint += progressBarIncrement;
                    updateProgressBar.Invoke(progressBarPoint);
                    List<ViewSheet> createdSheet = [];
                    ElementId titleBlockElementId = doc.GetElement(setting.TitleBlockTypeUniqueId).Id;
                    // Only the first source element is used, and it must resolve to an
                    // AssemblyInstance. Otherwise the setting is logged as Failed and skipped
                    // without adding a result entry.
                    string sourceElementId = setting.SourceElements?.FirstOrDefault();
                    AssemblyInstance assemblyInstance = (sourceElementId != null ? doc.GetElement(sourceElementId) : null) as AssemblyInstance;
                    if (assemblyInstance == null)
                    {
                        TaskLog invalidAssemblyLog = new()
                        {
                            Status = Status.Failed,
                            Notes = "Assembly instance could not be resolved for sheet creation."
                        };
                        CYROREXLogger.Log(invalidAssemblyLog);
                        continue;
                    }

                    ViewSheet reusableSheet = null;
                    // A sheet is reused only when all four conditions hold.
                    // MakeCreateSettingsFromTemplate sets DuplicateSheetFound and
                    // DuplicatedSheetUniqueId only when AvoidDuplicateSheets is on and the
                    // assembly already has a sheet.
                    if (setting.CreateSheetInsideAssembly && setting.AvoidDuplicateSheets && setting.DuplicateSheetFound && !string.IsNullOrEmpty(setting.DuplicatedSheetUniqueId))
                    {
                        reusableSheet = doc.GetElement(setting.DuplicatedSheetUniqueId) as ViewSheet;
                    }

                    // A reused sheet is added to the results and logged with ElementAction.Empty.
                    // The continue skips the append at the end of the loop, so the entry is not
                    // added twice.
                    if (reusableSheet != null)
                    {
                        createdSheet.Add(reusableSheet);
                        createdSheets.Add((setting.SourceElements, createdSheet));

                        TaskLog reuseSheetLog = new()
                        {
                            ElementId = reusableSheet.Id.ToString(),
                            ElementName = reusableSheet.Title,
                            ElementAction = ElementAction.Empty,
                            Status = Status.SuccessSeeNotes,
                            Notes = "Sheet Reused due to " + Model.LanguageConverter.LanguageConverter.AvoidDuplicateSheets() + " setting."
                        };
                        CYROREXLogger.Log(reuseSheetLog);
                        continue;
                    }

                    using (Transaction transaction = new Transaction(doc).SetFailureHandling())
                    {
                        try
                        {
                            // A transaction is started only when no transaction is already open.
                            // Otherwise the work runs inside the caller's open transaction, and
                            // the HasStarted checks below make sure this code commits or rolls
                            // back only a transaction it started itself.
                            if (!doc.IsModifiable)
                            {
                                transaction.Start("Create Assembly Sheet");
                            }

                            ViewSheet viewSheet;
                            if (setting.CreateSheetInsideAssembly)
                            {
                                // Create sheet for assembly.
                                viewSheet = AssemblyViewUtils.CreateSheet(doc, assemblyInstance.Id, titleBlockElementId);
                                // The name comes straight from the settings; the number is
                                // incremented until free, as for standalone sheets.
                                viewSheet.Name = setting.SheetName;
                                // The requested number is tried first and then passed repeatedly
                                // through StringUtil.IncrementAlphanumString until it is absent
                                // from the document-wide list built before the loop.
                                string assemblySheetNumber = setting.SheetNumber;
                                while (currentSheetNumbers.Contains(assemblySheetNumber))
                                {
                                    assemblySheetNumber = StringUtil.IncrementAlphanumString(assemblySheetNumber);
                                }
                                viewSheet.SheetNumber = assemblySheetNumber;
                                // Recording the number now keeps later settings in this run from
                                // getting the same number.
                                currentSheetNumbers.Add(assemblySheetNumber);
                            }
                            else
                            {
                                // SETTING: If settings pass numbers already in dupe them
                                string tempSheetNumber = setting.SheetNumber;
                                // The free number is found before the sheet is created, using the
                                // same increment loop as for assembly sheets.
                                while (currentSheetNumbers.Contains(tempSheetNumber))
                                {
                                    tempSheetNumber = StringUtil.IncrementAlphanumString(tempSheetNumber);
                                }

                                viewSheet = ViewSheet.Create(doc, titleBlockElementId);
                                viewSheet.Name = setting.SheetName;
                                // If Revit rejects the number, the new sheet is deleted and a
                                // plain sheet is created in its place. The replacement keeps
                                // whatever name and number Revit gives a new sheet, and nothing is
                                // added to currentSheetNumbers.
                                try
                                {
                                    viewSheet.SheetNumber = tempSheetNumber;
                                    currentSheetNumbers.Add(tempSheetNumber);
                                }
                                catch
                                {
                                    doc.Delete(viewSheet.Id);
                                    viewSheet = ViewSheet.Create(doc, titleBlockElementId);
                                }

                            }

                            // Rollback and skip happen only when the sheet is null and this code
                            // started the transaction. The continue also skips the result append
                            // at the end of the loop.
                            if (viewSheet == null && transaction.HasStarted())
                            {
                                transaction.RollBack();
                                continue;
                            }

                            createdSheet.Add(viewSheet);
                            TaskLog sheetLog = new()
                            {
                                ElementId = viewSheet.Id.ToString(),
                                ElementName = viewSheet.Title,
                                ElementAction = ElementAction.CreateSheet,
                                Status = Status.SuccessSeeNotes
                            };
                            CYROREXLogger.Log(sheetLog);

                            // Each filter writes its Input into the parameter named by
                            // ParameterName on the new sheet. A failed write is logged as Failed
                            // but does not undo the sheet.
                            if (setting.ParameterSetter != null && setting.ParameterSetter.Filters.Any())
                            {
                                foreach (CYROREXFilter filter in setting.ParameterSetter.Filters)
                                {
                                    bool successParameter = ParameterSetterUtil.SetParameter(viewSheet, filter.ParameterName, filter.Input, out string parameterNote);
                                    TaskLog parameterLog = new()
                                    {
                                        ElementId = viewSheet.Id.ToString(),
                                        ElementName = viewSheet.Title,
                                        Status = !successParameter ? Status.Failed : Status.SuccessSeeNotes,
                                        ElementAction = ElementAction.SetParameter,
                                        Notes = "Parameter Name:" + filter.ParameterName + ". " + parameterNote
                                    };
                                    CYROREXLogger.Log(parameterLog);
                                }
                            }

                            // The commit happens only when the transaction was started above.
                            // Otherwise the changes stay in the caller's open transaction.
                            if (transaction.HasStarted())
                            {
                                transaction.Commit();
                            }



                        }
                        catch (Exception e)
                        {
                            // Any exception rolls back this sheet's own transaction, logs the full
                            // exception text, and rethrows it as a plain Exception. This ends the
                            // loop before Assimilate is reached.
                            if (transaction.HasStarted())
                            {
                                transaction.RollBack();
                            }
                            TaskLog errorLog = new()
                            {
                                Status = Status.Failed,
                                Notes = e.ToString()
                            };
                            CYROREXLogger.Log(errorLog);
                            throw new Exception(e.ToString());
                        }
                    }
                    // This is reached only after a sheet was created, pairing the setting's source
                    // ids with the new sheet.
                    createdSheets.Add((setting.SourceElements, createdSheet));
                }
                // This merges all the per-sheet transactions into the single group started above.
                sheetCreationGroup.Assimilate();
            }
            return createdSheets;
        }

        /// <summary>
        /// Builds one settings object per assembly id. It copies the title block, naming, parameter
        /// setter and duplicate options from the template and works out a starting sheet number and
        /// any existing assembly sheet.
        /// </summary>
        private IList<SheetCreationSettings> MakeCreateSettingsFromTemplate(Document doc, SheetCreationSettings sheetCreationSettings, string[] elementIds)
        {
            IList<SheetCreationSettings> sheetCreationSettingsList = new List<SheetCreationSettings>();
            List<ViewSheet> existingSheets = [.. ElementCollector.CollectAllSheetsInDocument(doc)];
            foreach (string selectedElementId in elementIds)
            {
                AssemblyInstance assembly = doc.GetElement(selectedElementId) as AssemblyInstance;

                // These are the non-template sheets already associated with this assembly. They
                // are used for duplicate detection and as the first set of numbers to avoid.
                IList<ViewSheet> existinSheetsForAssembly = existingSheets.Where(v => v.IsTemplate == false && v.AssociatedAssemblyInstanceId != null && v.AssociatedAssemblyInstanceId == assembly.Id).ToList();
                bool duplicateFound = false;
                string duplicateSheetUniqueId = "";
                // When duplicates are to be avoided, the first existing sheet of the assembly
                // becomes the one MakeSheets reuses. Otherwise the id stays empty and
                // DuplicateSheetFound stays false.
                if (existinSheetsForAssembly.Any() && sheetCreationSettings.AvoidDuplicateSheets)
                {
                    duplicateFound = true;
                    duplicateSheetUniqueId = existinSheetsForAssembly.FirstOrDefault().UniqueId;
                }
                // Here only this assembly's own sheet numbers are avoided. Collisions with every
                // other sheet in the document are resolved later against the list MakeSheets
                // builds.
                List<string> currentSheetNumbers = [.. existinSheetsForAssembly.Select(s => s.SheetNumber)];
                // The starting sheet number is the assembly's Name, incremented only if it clashes
                // with one of the assembly's own sheet numbers.
                string tempSheetNumber = assembly != null ? assembly.Name : assembly.AssemblyTypeName;
                while (currentSheetNumbers.Contains(tempSheetNumber))
                {
                    tempSheetNumber = StringUtil.IncrementAlphanumString(tempSheetNumber);
                }
                SheetCreationSettings sheetCreateSettings = new()
                {
                    SheetNumber = tempSheetNumber,
                    SheetNaming = sheetCreationSettings.SheetNaming,
                    //SheetName added in later.
                };

                // The name is built from the template's SheetNaming for this single assembly,
                // after the object exists so that its own SheetNaming can be passed in.
                sheetCreateSettings.SheetName = CommandHelpers.GetElementSheetName(doc, sheetCreateSettings.SheetNaming, [selectedElementId]);

                sheetCreateSettings.TitleBlockTypeUniqueId = sheetCreationSettings.TitleBlockTypeUniqueId;
                // Exactly one source id is stored, which is the one MakeSheets reads with
                // FirstOrDefault.
                sheetCreateSettings.SourceElements = [selectedElementId];
                sheetCreateSettings.ParameterSetter = sheetCreationSettings.ParameterSetter;
                sheetCreateSettings.AvoidDuplicateSheets = sheetCreationSettings.AvoidDuplicateSheets;
                sheetCreateSettings.DuplicatedSheetUniqueId = duplicateSheetUniqueId;
                sheetCreateSettings.DuplicateSheetFound = duplicateFound;
                sheetCreateSettings.CreateSheetInsideAssembly = sheetCreationSettings.CreateSheetInsideAssembly;
                sheetCreationSettingsList.Add(sheetCreateSettings);
            }

            return sheetCreationSettingsList;
        }

        /// <summary>
        /// Splits list of element ids into list of sheet instance settings.
        /// </summary>
        public IList<SheetCreationSettings> CreateSettingsList(Document doc, SheetCreationSettings sheetCreationSettings, List<CYROREXElementUnit> cyrorexElementUnits)
        {
            // Collects valid assembly ids from all units in first-seen order, dropping duplicates.
            // For example, units ["A","B"] and ["B"] give ["A","B"].
            var selectedElementIds = new List<string>();
            foreach (var sheetUnit in cyrorexElementUnits)
            {
                foreach (var id in sheetUnit.InputUniqueIds)
                {
                    Element assemblyElement = doc.GetElement(id);
                    // Invalid ids are logged and skipped here as they are in Execute, so no
                    // setting is ever built for a non-assembly id.
                    if (assemblyElement == null || assemblyElement is not AssemblyInstance)
                    {
                        TaskLog invalidLog = new()
                        {
                            Status = Status.Failed,
                            Notes = "Assembly selected is invalid."
                        };
                        CYROREXLogger.Log(invalidLog);
                        continue;
                    }
                    if (!selectedElementIds.Contains(id))
                    {
                        selectedElementIds.Add(id);
                    }
                }
            }

            // The resulting list has one settings entry per distinct valid assembly, in selection
            // order.
            return MakeCreateSettingsFromTemplate(doc, sheetCreationSettings, [.. selectedElementIds]);
        }
    }
}
