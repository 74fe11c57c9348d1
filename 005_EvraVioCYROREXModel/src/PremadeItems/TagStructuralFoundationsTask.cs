/*
 * Builds a premade tagging task keyed to EnumToIntConverter.StructuralFoundationCategoryEnum, with
 * one element selection list and one tag setting. The constructor passes the Tag action and the
 * View and Category objects to CYROREXTask, then sets the localized name, fixed description, icon,
 * element list, settings and tab. The category comes from the converter rather than a literal id.
 * The same converter value feeds the list, its filter set and the tag setting.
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

public class TagStructuralFoundationsTask : CYROREXTask
{
    public TagStructuralFoundationsTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.TagStructuralFoundations();
        // The text joins two sentences with two NewLine strings, leaving a blank line between
        // them. It is identical to the description of the other view tagging tasks.
        Description =
            "Tag all the elements in the views selected based on the tag categories selected." + System.Environment.NewLine + System.Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
        ElementSelectionLists =
        [
            new ElementSelectionList
            {
                // The list may change category and starts with an empty Filters list and
                // TrueForAll false. Its order index is "1" because it is the only list. If this
                // category id is changed, also change the filter set and the tag setting so all
                // three match.
                AllowCategoryChange = true,
                CategoryId = EnumToIntConverter.StructuralFoundationCategoryEnum,
                CategoryName = "Structural Foundation",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = [],
                    TrueForAll = false,
                    Category = EnumToIntConverter.StructuralFoundationCategoryEnum
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        ];
        // Both flags are true. The distances 2, 5, 2 and 15 are converted from the project units
        // held by CYROREXState when the task is built.
        Settings = new TagCreationSettings
        {
            TagCategorySettings =
            [
                new TagCreationSetting(
                    EnumToIntConverter.StructuralFoundationCategoryEnum,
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
                )
            ]
        };
        // The tab comes from the language converter's structure string, the same tab the framing
        // task uses.
        TabHost = LanguageConverter.LanguageConverter.StructureString();
    }
}
