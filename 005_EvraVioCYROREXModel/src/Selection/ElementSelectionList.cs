using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.Selection
{
    /// <summary>
    /// A task's stored choice of input elements of one category: how they are picked, the filter
    /// they must pass, the models they come from and the elements chosen.
    /// </summary>
    [JsonObject]
    public class ElementSelectionList
    {
        public int CategoryId { get; set; }

        public string CategoryName { get; set; }

        /// <summary>
        /// Whether the user may change the category; only such lists are stored and restored with
        /// their filters.
        /// </summary>
        public bool AllowCategoryChange { get; set; }

        public CYROREXFilterSet FilterSet { get; set; } = new CYROREXFilterSet { Filters = new List<CYROREXFilter>() };

        /// <summary>
        /// Position of the list among the task's lists, as text.
        /// </summary>
        public string IndexOrderList { get; set; }

        public ElementSelectionOption ElementSelectionOptionSelected { get; set; }

        public UniqueElementSelection UniqueElementSelectionSelected { get; set; }

        /// <summary>
        /// Unique ids of the chosen elements; an element of a linked model is "uniqueId@documentTitle".
        /// </summary>
        public List<string> SelectedFilteredElements { get; set; } = new List<string>();

        /// <summary>
        /// Unique ids of the models to take elements from; an empty id is the open model itself.
        /// An empty list means the open model only.
        /// </summary>
        public List<string> RevitModelsSelected { get; set; } = new List<string>();

        /// <summary>
        /// Unique ids the user picked by hand; when any are present they are used instead of the
        /// filter.
        /// </summary>
        public List<string> ElementsSelectedManually { get; set; } = new List<string>();
    }
}
