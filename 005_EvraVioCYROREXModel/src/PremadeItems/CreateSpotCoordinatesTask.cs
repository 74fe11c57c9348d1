/*
 * Builds a ready-made task that places spot coordinate annotations in views for elements chosen by
 * category. The constructor sets a fixed English name and description, preloads one element
 * selection list, and gives the settings a single placement position. The using alias names the
 * LanguageConverter class directly, so StructureString can be reached without repeating the
 * namespace.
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
    /// A precreated CYROREXTask that creates spot coordinate annotations.
    /// </summary>
    public class CreateSpotCoordinatesTask : CYROREXTask
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateSpotCoordinatesTask() : base(ItemAction.SpotCoordinate, TaskObject.View, TaskObject.Category)
        {
            Name = "Create Spot Coordinates";
            Description = $"Create spot coordinate annotations for the selected elements." +
                           $"{Environment.NewLine}{Environment.NewLine}" +
                           $"Use the task settings to pick the spot coordinate family type and one or more placement positions per element: " +
                           $"bottom left, bottom right, top left, top right, center. " +
                           $"Existing annotations at the same point are skipped.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.SpotCoordinate, TaskObject.View);

            ElementSelectionLists = new List<ElementSelectionList>()
            {
                new ElementSelectionList()
                {
                    // The category id is set both on the list and on its filter set, so keep the
                    // two in step when changing the default category. The filter list starts empty
                    // with TrueForAll false, and the selection draws on existing elements.
                    AllowCategoryChange = true,
                    CategoryId = -2001330,
                    CategoryName = "Structural Columns",
                    FilterSet = new CYROREXFilterSet
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = -2001330,
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements,
                }
            };

            // Only BottomLeft is preset, but the list can hold several positions per element.
            Settings = new SpotCoordinateSettings()
            {
                Positions = new List<SpotAnnotationPosition>() { SpotAnnotationPosition.BottomLeft },
            };

            TabHost = LanguageConverterClass.StructureString();
        }
    }
}
