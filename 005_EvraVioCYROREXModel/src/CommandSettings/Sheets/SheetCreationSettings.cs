using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Sheets
{
    /// <summary>
    /// Settings of the sheet creation tasks. The same class also carries one planned sheet while a
    /// command runs (SheetName, SourceElements and the duplicate fields are filled in then).
    /// </summary>
    [JsonObject]
    public class SheetCreationSettings : ISDWTaskSettings
    {
        public NamingScheme SheetNaming { get; set; }

        /// <summary>
        /// Parameter values written to each created sheet.
        /// </summary>
        public CYROREXFilterSet ParameterSetter { get; set; } = new CYROREXFilterSet();

        public string TitleBlockTypeUniqueId { get; set; }

        /// <summary>
        /// First sheet number; later sheets step it up until a free number is found.
        /// </summary>
        public string SheetNumber { get; set; } = "A100";

        public string SheetName { get; set; }

        /// <summary>
        /// Unique ids of the elements a planned sheet was made for.
        /// </summary>
        public string[] SourceElements { get; set; }

        /// <summary>
        /// Sheets made from assemblies are created as assembly sheets.
        /// </summary>
        public bool CreateSheetInsideAssembly { get; set; } = true;

        /// <summary>
        /// Reuse a sheet already made for the same source instead of creating another.
        /// </summary>
        public bool AvoidDuplicateSheets { get; set; } = true;

        /// <summary>
        /// Make a fixed number of sheets instead of one set per selected element.
        /// </summary>
        public bool UseAsGenericTask { get; set; }

        public int NumberOfSheets { get; set; } = 1;

        public int NumberOfSheetsPerElement { get; set; } = 1;

        public string DuplicatedSheetUniqueId { get; set; }

        public bool DuplicateSheetFound { get; set; }

        [JsonConstructor]
        public SheetCreationSettings()
        {
        }
    }
}
