using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Sheets
{
    /// <summary>
    /// Settings of the task that creates sheets from the rows of a workbook.
    /// </summary>
    [JsonObject]
    public class SheetImportSettings : ISDWTaskSettings
    {
        /// <summary>
        /// Workbook the rows were read from; kept so the settings view can reopen it.
        /// </summary>
        public string FilePath { get; set; }

        public string TitleBlockTypeUniqueId { get; set; }

        /// <summary>
        /// Rows read from the workbook and the column to parameter mapping.
        /// </summary>
        public SheetImportData CreationData { get; set; }

        [JsonConstructor]
        public SheetImportSettings()
        {
        }
    }
}
