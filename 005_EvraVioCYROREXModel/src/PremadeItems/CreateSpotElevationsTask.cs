/*
 * Builds a ready-made task that places spot elevation annotations in views for elements chosen by
 * category, shown on the Structure tab. The constructor sets a fixed English name and description,
 * preloads one element selection list for the Floors category, and enables only the top-level
 * placement in the settings.
 */
using EvraVio.CYROREX.Model.CommandSettings.SpotAnnotations;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using System;
using System.Collections.Generic;
using LanguageConverterClass = EvraVio.CYROREX.Model.LanguageConverter.LanguageConverter;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    /// <summary>
    /// A precreated CYROREXTask that creates spot elevation annotations.
    /// </summary>
    public class CreateSpotElevationsTask : CYROREXTask
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateSpotElevationsTask() : base(ItemAction.SpotElevation, TaskObject.View, TaskObject.Category)
        {
            Name = "Create Spot Elevations";
            Description = $"Create spot elevation annotations for the selected elements." +
                           $"{Environment.NewLine}{Environment.NewLine}" +
                           $"Use the task settings to pick the spot elevation family type and place spot elevations at the top level and/or bottom " +
                           $"level of each element. Existing annotations at the same point are skipped.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.SpotElevation, TaskObject.View);

            ElementSelectionLists = new List<ElementSelectionList>()
            {
                new ElementSelectionList()
                {
                    // The same category id is set on the list and on its filter set, so both must
                    // change together. The empty filter list, TrueForAll false and IndexOrderList
                    // "1" form the starting state, and AllowCategoryChange is true.
                    AllowCategoryChange = true,
                    CategoryId = -2000032,
                    CategoryName = "Floors",
                    FilterSet = new CYROREXFilterSet
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = -2000032,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                }
            };

            // TopLevel is on and BottomLevel is off; the description allows either one or both.
            Settings = new SpotElevationSettings()
            {
                TopLevel = true,
                BottomLevel = false,
            };

            TabHost = LanguageConverterClass.StructureString();
        }
    }
}
