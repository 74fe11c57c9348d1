/*
 * Defines a premade tagging task for doors, windows and rooms, filling the base task's name,
 * description, icon, element selection lists, tag creation settings and tab host in its
 * constructor. Each category appears twice: once as an element selection list with an empty filter
 * set, and once as a tag creation setting with the same category id. The two lists use the same
 * category order. Lengths in the tag settings are converted to display units from the project unit
 * held when the task is built.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    /// <summary>
    /// The class adds no members of its own; all of its state is set in the constructor.
    /// </summary>
    public class TagWindowsRoomsAndDoorsTask : CYROREXTask
    {
        /// <summary>
        /// Passes the tag action to the base with view and category as task objects; the icon
        /// lookup below uses the same action with view.
        /// </summary>
        public TagWindowsRoomsAndDoorsTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.TagWindowsRoomsAndDoors();
            // The two NewLine values leave an empty line between the two sentences.
            Description =
                $"Tag all the elements in the views selected based on the tag categories selected.{System.Environment.NewLine + System.Environment.NewLine}" +
                $@"Use the task settings to adjust the placement of the tag and the tag settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
            // Three selection lists with IndexOrderList set to the strings "1" to "3". Each starts
            // with no filters and TrueForAll false, takes existing elements, and lets the user
            // change the category.
            ElementSelectionLists = new List<ElementSelectionList>
            {
                new()
                {
                    // Within each entry the filter set's Category is set to the same value as
                    // CategoryId.
                    AllowCategoryChange = true,
                    CategoryId = -2000023,
                    CategoryName = "Doors",
                    FilterSet = new CYROREXFilterSet{Filters = new List<CYROREXFilter>(),TrueForAll = false,Category = -2000023},
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                },new()
                {
                    AllowCategoryChange = true,
                    CategoryId = -2000014,
                    CategoryName = "Windows",
                    FilterSet = new CYROREXFilterSet{Filters = new List<CYROREXFilter>(),TrueForAll = false,Category = -2000014},
                    IndexOrderList = "2",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                },new()
                {
                    AllowCategoryChange = true,
                    CategoryId = EnumToIntConverter.RoomCategoryEnum,
                    CategoryName = "Rooms",
                    FilterSet = new CYROREXFilterSet{Filters = new List<CYROREXFilter>(),TrueForAll = false,Category = EnumToIntConverter.RoomCategoryEnum},
                    IndexOrderList = "3",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                }
            };
            // One tag setting per category, in the same order and with the same ids as the
            // selection lists. All three pass identical values. Each numeric length is converted
            // from project units to display units using CYROREXState.Instance.RevitCYROREXUnit as
            // read when this constructor runs.
            Settings = new TagCreationSettings
            {
                TagCategorySettings = new List<TagCreationSetting>
                {
                    new(-2000023, null, false, false, UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 5), TagLeaderCondition.AttachedEnd, TagOrientation.Horizontal,
                        false, TagElbowOrientationEnum.Horizontal,UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                        TagGroupingStrategy.SingleIndividual,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit,15)),
                    new(-2000014, null, false, false, UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 5), TagLeaderCondition.AttachedEnd, TagOrientation.Horizontal,
                        false, TagElbowOrientationEnum.Horizontal,UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                        TagGroupingStrategy.SingleIndividual,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit,15)),
                    new(EnumToIntConverter.RoomCategoryEnum, null, false, false, UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 5), TagLeaderCondition.AttachedEnd, TagOrientation.Horizontal,
                        false, TagElbowOrientationEnum.Horizontal,UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                        TagGroupingStrategy.SingleIndividual,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit,15))
                }
            };
            // Places the task under the architecture tab label taken from the language converter.
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
