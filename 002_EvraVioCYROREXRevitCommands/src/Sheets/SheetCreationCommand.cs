using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Commands.General.ParameterSetter;
using EvraVio.CYROREX.Revit.Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace EvraVio.CYROREX.Revit.Commands.Sheets
{
  /// <summary>
  /// Creates sheet
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  public class SheetCreationCommand : CYROREXExternalCommand
  {
    /// <inheritdoc/>
    public override List<CYROREXElementUnit> Execute
      (ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
    {
      // Any other settings type is logged as a failure and then thrown, so nothing is created.
      if (taskSettings is not SheetCreationSettings sheetCreationSettings)
      {
        var log = new TaskLog
        {
          Status = Status.Failed,
          Notes = "Task settings were not found.",
        };
        CYROREXLogger.Log(log);
        throw new CYROREXException(Status.Failed, "Task settings were not found.");
      }

      var revitVariables = RevitState.Document;
      // Ids repeated across several units are collapsed here, so each reference is checked once.
      var inputIds = cyrorexElementUnits
        .SelectMany(u => u.InputUniqueIds)
        .Distinct()
        .ToList();
      var selectedElements = new List<string>();
      if (!inputIds.Any())
      {
        var log = new TaskLog
        {
          Status = Status.Failed,
          Notes = "No elements were selected.",
        };
        CYROREXLogger.Log(log);
        throw new CYROREXException(Status.Failed, "No elements were selected.");
      }

      // This loop only checks which inputs resolve; selectedElements is used afterwards just to
      // test that at least one did.
      foreach (var inputId in inputIds)
      {
        if (inputId.Contains("@"))
        {
          var splitArray = inputId.Split('@');
          var activeDocument = revitVariables.Application.Documents;
          var linkedModelName = splitArray.LastOrDefault()?.Replace
            (".rvt", null);
          var linkedModel = activeDocument.OfType<Document>().FirstOrDefault
            (x => x.Title.Equals(linkedModelName));
          if (linkedModel == null)
          {
            var log = new TaskLog
            {
              Status = Status.Failed,
              Notes = "Document selected is invalid.",
            };
            CYROREXLogger.Log(log);
            // An unknown linked document is logged but does not abort the run; the command fails
            // only if no input resolves at all.
            continue;
          }

          if (linkedModel.GetElement(splitArray.FirstOrDefault()) is null) { continue; }
          selectedElements.Add(inputId);
        }
        else
        {
          var revitElement = revitVariables.GetElement(inputId);
          if (revitElement is not null) { selectedElements.Add(revitElement.UniqueId); }
        }
      }

      // The list is never null here, so this throws only when every input id failed to resolve.
      if (selectedElements == null || !selectedElements.Any())
      {
        var log = new TaskLog
        {
          Status = Status.Failed,
          Notes = "No elements were selected or some input element was invalid",
        };
        CYROREXLogger.Log(log);
        throw new CYROREXException(Status.Failed, "No elements were selected or some input element was invalid");
      }

      // The title block is checked once for the whole run, and every per-sheet settings object
      // later copies this same UniqueId.
      var titleBlock = revitVariables.GetElement(sheetCreationSettings.TitleBlockTypeUniqueId);
      if (titleBlock is null)
      {
        var log = new TaskLog
        {
          Status = Status.Failed,
          Notes = "Title Block selected is invalid.",
        };
        CYROREXLogger.Log(log);
        throw new CYROREXException(Status.Failed, "Title Block selected is invalid.");
      }

      // The original units are passed on, not the filtered list; CreateSettingsList resolves the
      // ids again and skips the ones that fail.
      var resultSheetsdwElementUnits = SheetCreationExecute(
        doc: revitVariables, 
        sheetCreationSettings: sheetCreationSettings, 
        cyrorexElementUnits: cyrorexElementUnits, 
        updateProgressBar: updateProgressBar);
      // Each result becomes one unit: its source ids are the inputs, and the UniqueIds of its
      // created sheets are the outputs.
      return resultSheetsdwElementUnits.Select(e => new CYROREXElementUnit()
      {
        InputUniqueIds = e.Item1.ToList(),
        OutputUniqueIds = e.Item2.Select(v => v.UniqueId).ToList(),
      }).ToList();
    }

    /// <summary>
    /// Execution of the command
    /// </summary>
    /// <param name="doc">Contains the details of the current
    /// document from which the command is executed</param>
    /// <param name="sheetCreationSettings">Settings for the command </param>
    /// <param name="cyrorexElementUnits">Input elements</param>
    /// <param name="updateProgressBar">Reports progress to the main window </param>
    /// <returns>A list containing details about the input element and the output element</returns>
    public List<(string[], List<ViewSheet>)> SheetCreationExecute(Document doc, SheetCreationSettings sheetCreationSettings,
      List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
    {
      // All sheet numbers, names and source groupings are fixed here, before any sheet is created.
      var submitOrderCreateSettingsArray = this.CreateSettingsList(doc, sheetCreationSettings, cyrorexElementUnits);

      var returnElements = this.MakeSheets(doc, submitOrderCreateSettingsArray, updateProgressBar);

      // MakeSheets reports at most 90, so the last step to 100 happens only after every sheet is
      // done.
      updateProgressBar(100);
      return returnElements;
    }

    /// <summary>
    /// Makes sheet on the current document
    /// </summary>
    /// <param name="doc">Contains the details of the current
    /// document from which the command is executed</param>
    /// <param name="sheetCreationSettings">Settings for the command </param>
    /// <param name="updateProgressBar">Reports progress to the main window </param>
    /// <returns>A list containing details about the input element and the output element</returns>
    public List<(string[], List<ViewSheet>)> MakeSheets(Document doc,
      IEnumerable<SheetCreationSettings> sheetCreationSettings, Action<int> updateProgressBar)
    {
      // The list grows as sheets are numbered, so later sheets in this run also avoid numbers
      // taken earlier in it.
      var existingSheetNumbers = ElementCollector
        .CollectAllSheetsInDocument(doc)
        .Select(x => x.SheetNumber)
        .ToList();
      var sheets = new List<(string[], List<ViewSheet>)>();
      var progress = 0;
      // Integer division spreads 90 over the sheets: 7 sheets step by 12 and end at 84, and more
      // than 90 sheets step by 0.
      var increment = sheetCreationSettings == null || !sheetCreationSettings.Any()
        ? 0
        : 90 / sheetCreationSettings.Count();
      updateProgressBar(progress);
      // Assimilate merges every per-sheet transaction into one undo entry; if an exception
      // escapes, the group is never assimilated.
      using (var transactionGroup = new TransactionGroup(doc))
      {
        transactionGroup.Start("Create Sheets");
        foreach (var creator in sheetCreationSettings)
        {
          progress += increment;
          updateProgressBar(progress);
          var sheets_cr = new List<ViewSheet>();
          var sheetNumber = creator.SheetNumber;
          // A taken number keeps being passed through IncrementAlphanumString until it is free, so
          // the final number can differ from the planned one.
          while (existingSheetNumbers.Contains(sheetNumber)) { sheetNumber = sheetNumber.IncrementAlphanumString(); }

          var titleBlkTypeId = doc.GetElement(creator.TitleBlockTypeUniqueId).Id;
          using (var transaction = new Transaction(doc).SetFailureHandling())
          {
            try
            {
              // A transaction is started only when none is already open; otherwise the sheet joins
              // the caller's transaction, and HasStarted below skips the commit and rollback.
              if (!doc.IsModifiable) { transaction.Start("Create Sheet"); }

              var sheet = ViewSheet.Create(doc, titleBlkTypeId);
              // The name is set before the number, so a failed number assignment also discards the
              // named sheet.
              sheet.Name = creator.SheetName;
              try
              {
                // Change Sheet Number, while do not create in case of duplicates
                sheet.SheetNumber = sheetNumber;
                existingSheetNumbers.Add(sheetNumber);
              }
              catch
              {
                // If Revit rejects the number, the sheet is deleted and recreated with Revit's
                // default number and no name; that number is not added to existingSheetNumbers.
                doc.Delete(sheet.Id);
                sheet = ViewSheet.Create(doc, titleBlkTypeId);
              }

              sheets_cr.Add(sheet);
              // Each created sheet is logged with its element id and title as a successful
              // CreateSheet.
              var sheetLog = new TaskLog
              {
                ElementId = sheet.Id.ToString(),
                ElementName = sheet.Title,
                ElementAction = ElementAction.CreateSheet,
                Status = Status.Success
              };
              CYROREXLogger.Log(sheetLog);
              var newElementLog = new TaskLog
              {
                ElementId = sheet.Id.ToString(),
                ElementName = sheet.Title,
                ElementAction = ElementAction.CreateSheet,
                Status = Status.Success
              };
              CYROREXLogger.Log(newElementLog);
              var titleBlockLog = new TaskLog
              {
                ElementId = sheet.Id.ToString(),
                ElementName = sheet.Title,
                ElementAction = ElementAction.CreateSheet,
                Status = Status.Success
              };
              CYROREXLogger.Log(titleBlockLog);
              // The null-conditional chain with == true makes a missing setter or filter list skip
              // this block instead of throwing.
              if (creator.ParameterSetter?.Filters?.Any() == true)
              {
                foreach (var filter in creator.ParameterSetter.Filters)
                {
                  // Each filter's result is logged with its notes, and a failed parameter does not
                  // stop the rest or undo the sheet.
                  if (ParameterSetterUtil.SetParameter
                    (sheet, filter.ParameterName, filter.Input, out var notes))
                  {
                    var log = new TaskLog
                    {
                      ElementId = sheet.Id.ToString(),
                      ElementName = sheet.Title,
                      Status = Status.Success,
                      ElementAction = ElementAction.SetParameter,
                      Notes = $"Parameter Name:{filter.ParameterName}. {notes}"
                    };
                    CYROREXLogger.Log(log);
                  }
                  else
                  {
                    var log = new TaskLog
                    {
                      ElementId = sheet.Id.ToString(),
                      ElementName = sheet.Title,
                      Status = Status.Failed,
                      ElementAction = ElementAction.SetParameter,
                      Notes = $"Parameter Name:{filter.ParameterName}. {notes}"
                    };
                    CYROREXLogger.Log(log);
                  }
                }
              }

              // Only a transaction started in this method is committed; a caller's open
              // transaction is left for the caller.
              if (transaction.HasStarted()) { transaction.Commit(); }
            }
            catch (Exception exception)
            {
              // The rollback removes this sheet, and the rethrow stops all remaining sheets; the
              // original exception type is replaced by a plain Exception carrying its text.
              if (transaction.HasStarted()) { transaction.RollBack(); }
              var log = new TaskLog
              {
                Status = Status.Failed,
                Notes = exception.ToString(),
              };
              CYROREXLogger.Log(log);
              throw new Exception(exception.ToString());
            }
          }

          // Each settings object adds exactly one entry, pairing its source ids with the single
          // sheet created for it.
          sheets.Add((creator.SourceElements, sheets_cr));
        }

        transactionGroup.Assimilate();
      }

      return sheets;
    }

    /// <summary>
    /// Builds one settings object per element id with consecutive numbers: three ids from "A101"
    /// get "A101" and then its next two increments. The name comes from the naming pattern applied
    /// to that one element, and every copy shares the template's ParameterSetter object.
    /// </summary>
    private IList<SheetCreationSettings> MakeCreateSettingsFromTemplate
      (Document doc, SheetCreationSettings sheetCreationSettings, string[] elementIds)
    {
      var sheetNumber = sheetCreationSettings.SheetNumber;
      IList<SheetCreationSettings> newCreateSettings = new List<SheetCreationSettings>();
      foreach (var elementId in elementIds)
      {
        var newCreateSetting = new SheetCreationSettings
        {
          SheetNumber = sheetNumber,
          SheetNaming = sheetCreationSettings.SheetNaming,
        };
        newCreateSetting.SheetName = CommandHelpers.GetElementSheetName
          (doc, newCreateSetting.SheetNaming, new[] { elementId });
        newCreateSetting.TitleBlockTypeUniqueId = sheetCreationSettings.TitleBlockTypeUniqueId;
        newCreateSetting.SourceElements = new[] { elementId };
        newCreateSetting.ParameterSetter = sheetCreationSettings.ParameterSetter;
        newCreateSettings.Add(newCreateSetting);
        // These numbers are not checked against the document here; MakeSheets moves any that
        // collide.
        sheetNumber = sheetNumber.IncrementAlphanumString();
      }

      return newCreateSettings;
    }

    /// <summary>
    /// Builds one settings object per pair of ids, each pair taking one id from the first category
    /// group and one from the last, numbered consecutively as in the single-category case.
    /// </summary>
    private IList<SheetCreationSettings> MakeCreateSettingsFromTemplateMultipleElementTypes
      (Document doc, SheetCreationSettings sheetCreationSettings, string[][] elementIds)
    {
      var sheetNumber = sheetCreationSettings.SheetNumber;
      IList<SheetCreationSettings> newCreateSettings = new List<SheetCreationSettings>();
      // Only the first and last groups in the dictionary's order are paired, so with three or more
      // categories the middle groups get no sheets.
      foreach (var groupedElementIds in this.MakeElementIdLists(elementIds.First(), elementIds.Last()))
      {
        var newCreateSetting = new SheetCreationSettings
        {
          SheetNumber = sheetNumber,
          SheetNaming = sheetCreationSettings.SheetNaming,
        };
        newCreateSetting.SheetName = CommandHelpers.GetElementSheetName
          (doc, newCreateSetting.SheetNaming, groupedElementIds);
        newCreateSetting.TitleBlockTypeUniqueId = sheetCreationSettings.TitleBlockTypeUniqueId;
        newCreateSetting.SourceElements = groupedElementIds;
        newCreateSetting.ParameterSetter = sheetCreationSettings.ParameterSetter;
        newCreateSettings.Add(newCreateSetting);
        sheetNumber = sheetNumber.IncrementAlphanumString();
      }

      return newCreateSettings;
    }

    /// <summary>
    /// Builds every combination with the first list as the outer loop: ids [a,b] and [x,y,z] give
    /// six pairs, a-x, a-y, a-z, b-x, b-y, b-z. If either list is empty the result is empty.
    /// </summary>
    private string[][] MakeElementIdLists(string[] elementIdList1, string[] elementIdList2)
    {
      IList<string[]> newElementIdLists = new List<string[]>();
      if (elementIdList1.Length == 0 || elementIdList2.Length == 0)
        return newElementIdLists.ToArray();

      foreach (var firstListId in elementIdList1)
      {
        foreach (var secondListId in elementIdList2)
        {
          var elementIdList = new[] { firstListId, secondListId };
          newElementIdLists.Add(elementIdList);
        }
      }

      return newElementIdLists.ToArray();
    }

    /// <summary>
    /// Groups the input elements by category and builds the settings for each sheet to create
    /// </summary>
    /// <param name="doc">Contains the details of the current
    /// document from which the command is executed</param>
    /// <param name="sheetCreationSettings">Settings for the command</param>
    /// <param name="cyrorexElementUnits">Input elements</param>
    /// <returns>The settings of each sheet to create</returns>
    public IList<SheetCreationSettings> CreateSettingsList
      (Document doc, SheetCreationSettings sheetCreationSettings, List<CYROREXElementUnit> cyrorexElementUnits)
    {
      // Keys are category ids turned into integers by FamilyElementUtil, and each value holds the
      // distinct input ids in that category.
      Dictionary<int, List<string>> inputIdsByCategory = [];
      foreach (var element in cyrorexElementUnits)
      {
        foreach (var inputId in element.InputUniqueIds)
        {
          int elementCategoryId;
          // Linked references are split and matched to an open document the same way as in
          // Execute.
          if (inputId.Contains("@"))
          {
            var splitArray = inputId.Split('@');
            var activeDocument = RevitState.Document.Application.Documents;
            var linkedModelName = splitArray.LastOrDefault()?.Replace
              (".rvt", null);
            var linkedModel = activeDocument.OfType<Document>().FirstOrDefault
              (x => x.Title.Equals(linkedModelName));
            if (linkedModel == null)
            {
              var log = new TaskLog
              {
                Status = Status.Failed,
                Notes = "Document selected is invalid.",
              };
              CYROREXLogger.Log(log);
              continue;
            }

            var revitElement = linkedModel.GetElement(splitArray.FirstOrDefault());
            if (revitElement == null) { continue; }
            // The category comes from the element found in the linked document, while the full
            // "id@file" string is what gets stored.
            elementCategoryId = FamilyElementUtil.GetElementIdInteger(revitElement.Category.Id);
          }
          else
          {
            var localElement = doc.GetElement(inputId);
            if (localElement == null) { continue; }
            elementCategoryId = FamilyElementUtil.GetElementIdInteger(localElement.Category.Id);
          }

          if (!inputIdsByCategory.ContainsKey(elementCategoryId))
          {
            inputIdsByCategory.Add(elementCategoryId, []);
          }
          
          // A repeated id within a category is stored only once, so it yields no duplicate sheet.
          if (!inputIdsByCategory[elementCategoryId].Contains(inputId))
          {
            inputIdsByCategory[elementCategoryId].Add(inputId);
          }
        }
      }

      // More than one category switches to pairing across categories; otherwise each element gets
      // its own sheet.
      if (inputIdsByCategory.Keys.Count > 1)
      {
        return this.MakeCreateSettingsFromTemplateMultipleElementTypes(doc, sheetCreationSettings,
          inputIdsByCategory.Keys.Select(k => inputIdsByCategory[k].ToArray()).ToArray());
      }

      // With one category this yields its ids, and with none it yields an empty array, so no
      // settings and no sheets result.
      var inputIds = inputIdsByCategory.SelectMany(pair => pair.Value).ToArray();
      return this.MakeCreateSettingsFromTemplate(doc, sheetCreationSettings, inputIds);
    }
  }
}
