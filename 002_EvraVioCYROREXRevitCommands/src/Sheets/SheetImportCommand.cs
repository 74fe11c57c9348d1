/*
 * Creates Revit sheets from imported workbook rows and fills each sheet's parameters from the
 * row's cells. Execute checks the settings, the title block and the workbook, then keeps only the
 * selected non-empty rows. MakeSheetsFromImportSettings creates one sheet per row inside a
 * transaction group. It writes each cell through GetParameterFromId and Set, and it keeps sheet
 * numbers unique against the document and the sheets made earlier in the same run. Every outcome
 * is written to CYROREXLogger, and progress is reported through the callback passed into Execute.
 */
using Autodesk.Revit.Attributes;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.ImportSheetsViewModels.IO;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Revit.Core.Commands;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Logger;
using BuiltInParameter = Autodesk.Revit.DB.BuiltInParameter;
using Element = Autodesk.Revit.DB.Element;
using StorageType = Autodesk.Revit.DB.StorageType;

namespace EvraVio.CYROREX.Revit.Commands.Sheets
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so every model change below
    /// runs in a transaction that the code starts itself.
    /// </summary>
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class SheetImportCommand : CYROREXExternalCommand
    {
        /// <summary>
        /// Returns one unit whose OutputUniqueIds holds the UniqueId of every sheet created. It
        /// throws CYROREXException, after logging the same message, when the settings, workbook
        /// data, title block or selected rows are missing.
        /// </summary>
        public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
        {
            // Throw if no settings were found
            if (taskSettings is not SheetImportSettings sheetImportSettings)
            {
                // Each guard logs a failed TaskLog before throwing, so the reason is recorded in
                // the task log as well as carried by the exception.
                CYROREXLogger.Log(new TaskLog()
                {
                    Status = Model.Logger.Status.Failed,
                    Notes = "Sheet Import Settings not found."
                });
                throw new CYROREXException(Model.Logger.Status.Failed, "Sheet Import Settings not found.");
            }

            if (sheetImportSettings.CreationData is null ||
                sheetImportSettings.CreationData.WorkbookData is null ||
                !sheetImportSettings.CreationData.WorkbookData.Any())
            {
                CYROREXLogger.Log(new TaskLog()
                {
                    Status = Model.Logger.Status.Failed,
                    Notes = "Sheet Import Settings did not correctly load Workbook Data."
                });
                throw new CYROREXException(Model.Logger.Status.Failed, "Sheet Import Settings did not correctly load Workbook Data.");
            }

            // Ensure we have an element to attach
            var titleBlock = RevitState.Document.GetElement(sheetImportSettings.TitleBlockTypeUniqueId);

            if (titleBlock is null)
            {
                CYROREXLogger.Log(new TaskLog()
                {
                    Status = Model.Logger.Status.Failed,
                    Notes = "The intended Titleblock Element could not be found."
                });
                throw new CYROREXException(Model.Logger.Status.Failed, "The intended Titleblock Element could not be found.");
            }

            var workbook = sheetImportSettings.CreationData;

            if (workbook is null || !workbook.WorkbookData.Any())
            {
                CYROREXLogger.Log(new TaskLog()
                {
                    Status = Model.Logger.Status.Failed,
                    Notes = "The Sheet Import Data was not found."
                });
                throw new CYROREXException(Model.Logger.Status.Failed, "The Sheet Import Data was not found.");
            }

            // The input ids are read as row indexes written as strings, so they are compared with
            // the string form of each row's position.
            var selectedRowIndexes = cyrorexElementUnits.SelectMany(x => x.InputUniqueIds).ToList();
            // A row is kept when at least one cell has a value and its index within its own
            // worksheet is among the selected ids. The index is counted per worksheet, so index
            // "2" matches row 2 of every worksheet. The query is deferred and runs again for Any,
            // Count and the foreach below.
            var validRows = workbook.WorkbookData
                .SelectMany(sheet => sheet.Rows.Where(row =>
                    row.Cells.Any(cell => cell.Value != null) &&
                    selectedRowIndexes.Contains(sheet.Rows.IndexOf(row).ToString())));

            if (!validRows.Any())
            {
                CYROREXLogger.Log(new TaskLog()
                {
                    Status = Model.Logger.Status.Failed,
                    Notes = "Could not create sheets. The Imported Workbook appears to be empty."
                });
                throw new CYROREXException(Model.Logger.Status.Failed, "Could not create sheets. The Imported Workbook appears to be empty.");
            }

            List<CYROREXElementUnit> list = new();

            CYROREXElementUnit unit = new();
            // All created sheets go into a single unit. For example, if three rows are valid and
            // one sheet fails to create, the unit holds two UniqueIds.
            unit.OutputUniqueIds = MakeSheetsFromImportSettings(RevitState.Document,
                                                                workbook,
                                                                validRows,
                                                                titleBlock.Id,
                                                                updateProgressBar).Select(e => e.UniqueId).ToList();
            list.Add(unit);

            // The per-row steps are whole-number shares and can stop short of 100, so the bar is
            // set to 100 explicitly once all rows are done.
            updateProgressBar.Invoke(100);

            return list;
        }

        /// <summary>
        /// Rows whose sheet cannot be created are logged and skipped. Parameter failures are logged
        /// per cell and do not remove the sheet from the returned list.
        /// </summary>
        private IList<ViewSheet> MakeSheetsFromImportSettings(Document doc,
            SheetImportData importData,
            IEnumerable<TabularRowData> validRows,
            ElementId titleBlockId,
            Action<int> updateProgressBar)
        {
            IList<ViewSheet> outList = new List<Autodesk.Revit.DB.ViewSheet>();

            // Existing sheet numbers are read once. Numbers assigned during this run are added to
            // the same list, so later rows avoid them too.
            var sheetNums = ElementCollector.CollectAllSheetsInDocument(doc).Select(s => s.SheetNumber).ToList();

            int progress = 0;
            // Integer division: with 3 rows the step is 33, so the bar shows 33, 66 and 99. With
            // more than 100 rows the step is 0 and the bar stays at 0 until Execute sets 100.
            int progressStep = validRows.Any() ? 100 / validRows.Count() : 0;

            updateProgressBar.Invoke(progress);

            // Assimilate at the end merges the many per-sheet and per-cell transactions into a
            // single undo entry named by this group.
            using (TransactionGroup tg = new TransactionGroup(doc))
            {
                tg.Start("Make Sheets from Excel");

                foreach (var newSheet in validRows)
                {
                    // Progress is advanced before the row is processed, so it counts rows started
                    // rather than rows finished.
                    progress += progressStep;
                    updateProgressBar.Invoke(progress);
                    ViewSheet? vs = null;

                    // Each sheet is created in its own transaction, so a failure rolls back only
                    // that sheet and the loop continues with the next row.
                    using var t1 = new Transaction(doc).SetFailureHandling();
                    try
                    {
                        t1.Start("Create Sheet");
                        vs = ViewSheet.Create(doc, titleBlockId);
                        t1.Commit();
                    }
                    catch (Exception e)
                    {
                        if (t1.HasStarted())
                        {
                            t1.RollBack();
                        }

                        var taskLog = new TaskLog()
                        {
                            ElementName = "",
                            ElementAction = ElementAction.CreateSheet
                        };
                        taskLog.Status = Model.Logger.Status.Failed;
                        taskLog.Notes = e.ToString();
                        CYROREXLogger.Log(taskLog);
                        continue;
                    }

                    if (vs != null)
                    {
                        // A success entry is logged here for the creation, and a second success
                        // entry is logged after the cells are written.
                        outList.Add(vs);

                        var taskLog = new TaskLog()
                        {
                            ElementId = vs.UniqueId,
                            ElementName = vs.Title,
                            ElementAction = ElementAction.CreateSheet
                        };
                        taskLog.Status = Model.Logger.Status.Success;
                        taskLog.Notes = "";
                        CYROREXLogger.Log(taskLog);

                        foreach (TabularCellData cell in newSheet.Cells)
                        {
                            // Each cell gets its own transaction, so a bad value rolls back only
                            // that parameter and leaves the others already committed.
                            using var t = new Transaction(doc).SetFailureHandling();
                            try
                            {
                                Parameter vsParam =  GetParameterFromId(importData, vs, cell.ColumnId);

                                // Cells whose column maps to no parameter, or to a parameter named
                                // "None", are skipped without starting a transaction.
                                if (vsParam != null && !vsParam.Definition.Name.Equals("None"))
                                {
                                    t.Start("Set Sheet Parameters");

                                    if (vsParam.Definition is InternalDefinition id)
                                    {
                                        BuiltInParameter bip = id.BuiltInParameter;
                                        // Sheet numbers must be unique in a document, so this
                                        // parameter bypasses Set and goes through the uniqueness
                                        // loop below.
                                        if (bip.Equals(BuiltInParameter.SHEET_NUMBER))
                                        {
                                            var sheetNum = cell != null && cell.Value != null ? cell.Value.ToString() : "";

                                            if (!string.IsNullOrEmpty(sheetNum) && !string.IsNullOrWhiteSpace(sheetNum))
                                            {
                                                var loopGuard = 0;
                                                // While the number is already taken,
                                                // StringUtil.IncrementAlphanumString is applied to
                                                // produce the next candidate. The loop stops at the
                                                // first free value or when loopGuard passes 1500.
                                                while ((sheetNum == "" ||
                                                       sheetNums.Contains(sheetNum)) &&
                                                       loopGuard <= 1500)
                                                {
                                                    sheetNum = StringUtil.IncrementAlphanumString(sheetNum);
                                                    loopGuard++;
                                                }

                                                // Only a number reached within this guard count is
                                                // recorded in sheetNums, set on the sheet and
                                                // committed.
                                                if (loopGuard <= 1000)
                                                {
                                                    sheetNums.Add(sheetNum);
                                                    vsParam.Set(sheetNum);
                                                    t.Commit();
                                                    continue;
                                                }
                                            }
                                            // A blank or whitespace cell, or a number not reached
                                            // in time, leaves the number Revit assigned at
                                            // creation. No Set call is made in that case.
                                            continue;
                                        }
                                    }

                                    string message = "";
                                    // Set returns false with an empty message for storage type
                                    // None or an unhandled type, so those cells pass silently
                                    // without a warning.
                                    var set = Set(vsParam, cell.Value, out message);

                                    // A failure with a message, such as a read-only parameter or
                                    // an unknown collection, is logged as a warning.
                                    if (!string.IsNullOrEmpty(message) && !set)
                                    {
                                        var guidTaskLog = new TaskLog()
                                        {
                                            ElementId = vs.UniqueId,
                                            ElementName = vs.Title,
                                            ElementAction = ElementAction.CreateSheet
                                        };
                                        guidTaskLog.Status = Model.Logger.Status.Warning;
                                        guidTaskLog.Notes = message;
                                        CYROREXLogger.Log(guidTaskLog);
                                    }
                                    // The transaction is committed even when Set returned false,
                                    // because nothing was changed in that case.
                                    t.Commit();
                                }
                            }
                            catch (CYROREXException se)
                            {
                                // A CYROREXException is logged with its message only, while the
                                // general catch below logs the full exception text.
                                if (t.HasStarted())
                                {
                                    t.RollBack();
                                }
                                var parameterLog = new TaskLog()
                                {
                                    ElementId = vs.Id.ToString(),
                                    ElementName = vs.Title,
                                    ElementAction = ElementAction.SetParameter
                                };
                                parameterLog.Status = Model.Logger.Status.Failed;
                                parameterLog.Notes = se.Message;
                                CYROREXLogger.Log(parameterLog);
                            }
                            catch (Exception e)
                            {
                                if (t.HasStarted())
                                {
                                    t.RollBack();
                                }
                                var parameterLog = new TaskLog()
                                {
                                    ElementId = vs.Id.ToString(),
                                    ElementName = vs.Title,
                                    ElementAction = ElementAction.SetParameter
                                };
                                parameterLog.Status = Model.Logger.Status.Failed;
                                parameterLog.Notes = e.ToString();
                                CYROREXLogger.Log(parameterLog);
                            }
                        }

                        var log = new TaskLog()
                        {
                            ElementId = vs.Id.ToString(),
                            ElementName = vs.Title,
                            ElementAction = ElementAction.CreateSheet
                        };
                        log.Status = Model.Logger.Status.Success;
                        CYROREXLogger.Log(log);
                    }
                }

                tg.Assimilate();
            }
            return outList;
        }

        /// <summary>
        /// Converts the object to the parameter's storage type and writes it, returning whether the
        /// write succeeded. It reports a reason through errorMessage only for read-only parameters,
        /// unknown sheet collections and exceptions.
        /// </summary>
        public static bool Set(Parameter p, object o, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (p.IsReadOnly)
            {
                errorMessage = "Parameter is read only";
                return false;
            }

            try
            {
                switch (p.StorageType)
                {
                    case StorageType.None:
                        return false;
                    case StorageType.Integer:
                        // This is an unboxing cast, so a value boxed as another type, such as a
                        // double or a string, throws and is handled by the catch below.
                        var integer = (int)o;
                        return p.Set(integer);
                    case StorageType.Double:
                        var d = (double)o;
                        return p.Set(d);
                    case StorageType.String:
                        // Any non-null value is stored as its ToString form; a null value throws
                        // inside the try.
                        return p.Set(o.ToString());
                    case StorageType.ElementId:
                        if (o is ElementId e)
                        {
                            return p.Set(e);
                        }
                        else
                        {
                            string? value = null;
                            // For the parameter with this specific integer id, a string value is
                            // treated as a sheet collection name. Any other value is unboxed as an
                            // int element id.
                            if (p.Id.GetElementIdInteger() == -1007421 &&
                                o is string)
                            {
                                value = o as string;
                            }
                            if (value == null)
                            {
                                var id = (int)o;
                                return p.Set(id.ToElementId());
                            }

                            // The match on the collection name ignores case and takes the first
                            // collection found.
                            var collection = new FilteredElementCollector(p.Element.Document)
                                             .OfClass(typeof(SheetCollection))
                                               .OfType<SheetCollection>().FirstOrDefault(sc => sc.Name.Equals(value, StringComparison.OrdinalIgnoreCase));
                            if (collection != null)
                            {
                                return p.Set(collection.Id);
                            }
                            else
                            {
                                errorMessage = $"Sheet collection with the name {value} could not be found.";
                                return false;
                            }
                        }
                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                // The message includes both the exception text and its stack trace, and it reaches
                // the log as a warning through the caller.
                errorMessage = "The input value to the parameter was not valid. " + ex.Message + " " + ex.StackTrace;
                return false;
            }
        }

        /// <summary>
        /// Maps a workbook column Guid to a stored integer parameter id, then returns the sheet
        /// parameter whose id has that integer value. It returns null when the column has no
        /// mapping or when the sheet has no such parameter.
        /// </summary>
        public Parameter GetParameterFromId(SheetImportData importData, ViewSheet vs, Guid id)
        {
            //Used to prevent exception
            if (!importData.ColumnIdToParameterIdDict.ContainsKey(id))
            {
                return null;
            }

            var parameterInt = importData.ColumnIdToParameterIdDict[id];

            // The parameters are copied into a list and searched in order, and the first one with
            // a matching id is returned.
            return new List<Autodesk.Revit.DB.Parameter>(vs.Parameters.OfType<Autodesk.Revit.DB.Parameter>()).FirstOrDefault(p => p.Id.GetElementIdInteger().Equals(parameterInt));
        }
    }
}
