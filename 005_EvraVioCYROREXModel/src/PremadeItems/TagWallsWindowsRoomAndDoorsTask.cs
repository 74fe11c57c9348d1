/*
 * Builds a premade tagging task that starts with four element selection lists and four tag
 * settings, one pair for each of the ids -2000011, -2000023, -2000014 and
 * EnumToIntConverter.RoomCategoryEnum. The constructor passes the Tag action and the View and
 * Category objects to CYROREXTask, then sets the name, description, icon, lists, settings and tab.
 * The lists carry IndexOrderList values "1" to "4" in the same order as their positions. The tag
 * settings follow that same order. Every distance is converted with the unit in
 * CYROREXState.Instance when the object is built.
 */
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;

namespace EvraVio.CYROREX.Model.PremadeItems;

public class TagWallsWindowsRoomAndDoorsTask : CYROREXTask
{
    public TagWallsWindowsRoomAndDoorsTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
    {
        // The name comes from the localized bundle, while the description below is a fixed English
        // string.
        Name = LanguageConverterTaskBundleNames.TagWallsWindowsRoomAndDoors();
        Description =
            "Tag all the elements in the views selected based on the tag categories selected." + System.Environment.NewLine + System.Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
        // Each of the four lists has the same shape: category change allowed, a filter set with no
        // filters and TrueForAll false, and ExistingElements. Only the id, the name and the order
        // index differ between them. The order strings run "1", "2", "3" and "4" for the walls,
        // doors, windows and rooms lists. Adding a list means giving it the next string and a tag
        // setting with the same id.
        ElementSelectionLists =
        [
            new ElementSelectionList
            {
                // Within each list, CategoryId and FilterSet.Category hold the same id; for
                // example, the first list uses -2000011 in both places.
                AllowCategoryChange = true,
                CategoryId = -2000011,
                CategoryName = "Walls",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = [],
                    TrueForAll = false,
                    Category = -2000011
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            },
            new ElementSelectionList
            {
                AllowCategoryChange = true,
                CategoryId = -2000023,
                CategoryName = "Doors",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = [],
                    TrueForAll = false,
                    Category = -2000023
                },
                IndexOrderList = "2",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            },
            new ElementSelectionList
            {
                AllowCategoryChange = true,
                CategoryId = -2000014,
                CategoryName = "Windows",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = [],
                    TrueForAll = false,
                    Category = -2000014
                },
                IndexOrderList = "3",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            },
            new ElementSelectionList
            {
                AllowCategoryChange = true,
                CategoryId = EnumToIntConverter.RoomCategoryEnum,
                CategoryName = "Roooms",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = [],
                    TrueForAll = false,
                    Category = EnumToIntConverter.RoomCategoryEnum
                },
                IndexOrderList = "4",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        ];

        // The four settings use the same ids and order as the lists above. Only their flag pairs
        // differ: true, true for -2000011; false, false for -2000023; and true, false for both
        // -2000014 and the room category. Every other argument is the same across all four,
        // including the 2, 5, 2 and 15 distances, which are each converted through UnitUtil with
        // the shared unit. That is sixteen conversions, all done when the constructor runs.
        Settings = new TagCreationSettings
        {
            TagCategorySettings =
            [
                new TagCreationSetting(
                    -2000011,
                    null,
                    true,
                    true,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 5),
                    TagLeaderCondition.AttachedEnd,
                    TagOrientation.Horizontal,
                    false,
                    TagElbowOrientationEnum.Horizontal,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                    TagGroupingStrategy.SingleIndividual,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 15),
                    0, 0
                ),
                new TagCreationSetting(
                    -2000023,
                    null,
                    false,
                    false,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 5),
                    TagLeaderCondition.AttachedEnd,
                    TagOrientation.Horizontal,
                    false,
                    TagElbowOrientationEnum.Horizontal,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                    TagGroupingStrategy.SingleIndividual,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 15),
                    0, 0
                ),
                new TagCreationSetting(
                    -2000014,
                    null,
                    true,
                    false,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 5),
                    TagLeaderCondition.AttachedEnd,
                    TagOrientation.Horizontal,
                    false,
                    TagElbowOrientationEnum.Horizontal,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                    TagGroupingStrategy.SingleIndividual,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 15),
                    0, 0
                ),
                new TagCreationSetting(
                    EnumToIntConverter.RoomCategoryEnum,
                    null,
                    true,
                    false,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 5),
                    TagLeaderCondition.AttachedEnd,
                    TagOrientation.Horizontal,
                    false,
                    TagElbowOrientationEnum.Horizontal,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2),
                    TagGroupingStrategy.SingleIndividual,
                    UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 15),
                    0, 0
                )
            ]
        };
        // The tab is the language converter's architecture string, the same tab the floors task
        // uses.
        TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
    }
}
