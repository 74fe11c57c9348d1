using System;
using System.Collections.Generic;
using EvraVio.CYROREX.Model.ImportSheetsViewModels.IO;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Sheets
{
    /// <summary>
    /// Worksheets read for sheet import, and which column feeds which sheet parameter.
    /// </summary>
    [JsonObject]
    public class SheetImportData
    {
        public List<TabularSheetData> WorkbookData { get; set; } = new List<TabularSheetData>();

        /// <summary>
        /// Column id to parameter id; unmapped columns are absent.
        /// </summary>
        public Dictionary<Guid, int> ColumnIdToParameterIdDict { get; set; } = new Dictionary<Guid, int>();

        [JsonConstructor]
        public SheetImportData()
        {
        }

        /// <summary>
        /// Maps a column to a parameter; a column mapped again takes the later parameter.
        /// </summary>
        public void AddColumnParameterKeyValuePair(Guid columnId, int parameterId)
        {
            ColumnIdToParameterIdDict[columnId] = parameterId;
        }
    }
}
