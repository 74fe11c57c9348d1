/*
 * Builds a premade tagging task that starts with one element list and one tag setting, both keyed
 * to EnumToIntConverter.FloorsCategoryEnum. The constructor passes the Tag action and the View and
 * Category task objects to CYROREXTask. It then sets the name, description, icon, element
 * selection, tag settings and tab, in that order. The four distance values are computed during
 * construction from the unit that CYROREXState.Instance holds at that moment.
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

public class TagFloorsTask : CYROREXTask
{
    public TagFloorsTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.TagFloors();
        // The two sentences are joined by two NewLine strings, which leaves one blank line between
        // them. This text is a fixed English literal and does not go through the language
        // converter the way Name does.
        Description =
            "Tag all the elements in the views selected based on the tag categories selected." + System.Environment.NewLine + System.Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
        ElementSelectionLists =
        [
            new ElementSelectionList
            {
                // The same category id is used here, in the filter set and in the tag setting
                // below; keep all three equal so the list, its filter and its tag setting refer to
                // one category. The filter set starts with an empty Filters list.
                AllowCategoryChange = true,
                CategoryId = EnumToIntConverter.FloorsCategoryEnum,
                CategoryName = "Floors",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = [],
                    TrueForAll = false,
                    Category = EnumToIntConverter.FloorsCategoryEnum
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        ];

        // Both flags after the null are false here, whereas the lighting, plumbing and mechanical
        // tasks pass true, true. Each of 2, 5, 2 and 15 is converted once, when the constructor
        // runs.
        Settings = new TagCreationSettings
        {
            TagCategorySettings =
            [
                new TagCreationSetting(
                    EnumToIntConverter.FloorsCategoryEnum,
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
                )
            ]
        };

        // The tab comes from the language converter's architecture string, not from a literal like
        // the "MEP" tabs.
        TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
    }
}
