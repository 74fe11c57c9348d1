using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Sheets
{
    /// <summary>
    /// Settings of the task that places views on sheets by zones of a sheet pack layout.
    /// </summary>
    [JsonObject]
    public class SheetPackSettings : ISDWTaskSettings
    {
        /// <summary>
        /// Layout used for packing; expected to be one of AllSheetPackLayoutsCreated.
        /// </summary>
        public SheetPackLayout SelectedSheetPackLayout { get; set; }

        /// <summary>
        /// Replace, so stored layouts are not appended to a list set up before reading.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<SheetPackLayout> AllSheetPackLayoutsCreated { get; set; }

        public SheetPackItemSetting SheetPackItemSetting { get; set; }

        public SheetPackOverflowSetting SheetPackOverflowSetting { get; set; }

        /// <summary>
        /// Sheet unique id to the unique ids of the views grouped with it; null or empty when the
        /// sheets are not chosen ahead.
        /// </summary>
        public Dictionary<string, List<string>> GroupSheetsWithViewsIds { get; set; }

        [JsonConstructor]
        public SheetPackSettings()
        {
        }

        /// <summary>
        /// Settings holding the ready-made layouts, with the first one selected.
        /// </summary>
        public static SheetPackSettings CreateDefaultSheetPackSettings()
        {
            var layouts = SheetPackLayout.CreatePreMadeSheetPackLayouts();
            return new SheetPackSettings
            {
                AllSheetPackLayoutsCreated = layouts,
                SelectedSheetPackLayout = layouts?.FirstOrDefault(),
                GroupSheetsWithViewsIds = new Dictionary<string, List<string>>()
            };
        }
    }
}
