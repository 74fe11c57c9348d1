/*
 * Builds a premade tagging task preset for the category id -2001160, with one selection list and
 * one tag setting. The constructor passes the Tag action and the View and Category objects to
 * CYROREXTask, then fills in the localized name, fixed description, icon, element list, settings
 * and tab. The four distance arguments are converted through UnitUtil with the unit in
 * CYROREXState.Instance at construction, so that state must be ready first.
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

public class TagPlumbingFixturesTask : CYROREXTask
{
    public TagPlumbingFixturesTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.TagPlumbingFixtures();
        Description =
            "Tag all the elements in the views selected based on the tag categories selected." + System.Environment.NewLine + System.Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
        ElementSelectionLists =
        [
            new ElementSelectionList
            {
                // -2001160 is written three times, in CategoryId, FilterSet.Category and the tag
                // setting. These must stay the same id. The list starts from existing elements and
                // has the order index "1".
                AllowCategoryChange = true,
                CategoryId = -2001160,
                CategoryName = "Plumbing Fixtures",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = [],
                    TrueForAll = false,
                    Category = -2001160
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        ];

        // The flag pair is true, true, and the leader, orientation, elbow and grouping choices
        // match the other premade tag tasks. Each of 2, 5, 2 and 15 goes through the same unit
        // conversion at construction time.
        Settings = new TagCreationSettings
        {
            TagCategorySettings =
            [
                new TagCreationSetting(
                    -2001160,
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
        // The tab is the literal "MEP", shared with the lighting and mechanical tasks.
        TabHost = "MEP";
    }
}
