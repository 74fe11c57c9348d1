/*
 * Builds a premade tagging task for the category id -2001320, with one element selection list and
 * one tag setting. The constructor passes the Tag action and the View and Category objects to
 * CYROREXTask, then sets the name, description, icon, selection list, settings and tab. The
 * distances in the tag setting are computed from the unit in CYROREXState.Instance when the
 * constructor runs.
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

public class TagStructuralFramingTask : CYROREXTask
{
    public TagStructuralFramingTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.TagStructuralFraming();
        Description =
            "Tag all the elements in the views selected based on the tag categories selected." + System.Environment.NewLine + System.Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
        ElementSelectionLists =
        [
            new ElementSelectionList
            {
                // -2001320 is repeated in CategoryId, FilterSet.Category and the tag setting, and
                // all three must match. The list begins from existing elements with no filters.
                AllowCategoryChange = true,
                CategoryId = -2001320,
                CategoryName = "Structural Framing",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = [],
                    TrueForAll = false,
                    Category = -2001320
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        ];

        // The flags are true, false here, unlike the true, true pair in the foundations and MEP
        // tasks. The values 2, 5, 2 and 15 are each converted with the shared unit during
        // construction.
        Settings = new TagCreationSettings
        {
            TagCategorySettings =
            [
                new TagCreationSetting(
                    -2001320,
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
        // The tab is the language converter's structure string, matching the foundations task.
        TabHost = LanguageConverter.LanguageConverter.StructureString();
    }
}
