/*
 * Builds a premade tagging task preset for the category id -2001140, with one element selection
 * list and one tag setting. The constructor passes the Tag action and the View and Category
 * objects to CYROREXTask, then sets the name, description, icon, selection list, settings and tab.
 * The tag setting's distances are derived from the unit stored in CYROREXState.Instance when the
 * constructor runs, so they are fixed for the life of this object.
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

public class TagMechanicalEquipmentTask : CYROREXTask
{
    public TagMechanicalEquipmentTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
    {
        Name = LanguageConverterTaskBundleNames.TagMechanicalEquipment();
        Description =
            "Tag all the elements in the views selected based on the tag categories selected." + System.Environment.NewLine + System.Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
        IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
        ElementSelectionLists =
        [
            new ElementSelectionList
            {
                // The id -2001140 is repeated in CategoryId, FilterSet.Category and the tag
                // setting. The list can change category, and its filter set starts with no filters
                // and TrueForAll false.
                AllowCategoryChange = true,
                CategoryId = -2001140,
                CategoryName = "Mechanical Equipment",
                FilterSet = new CYROREXFilterSet
                {
                    Filters = [],
                    TrueForAll = false,
                    Category = -2001140
                },
                IndexOrderList = "1",
                ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
            }
        ];

        // Both flags are true here, as in the lighting and plumbing tasks. The values 2, 5, 2 and
        // 15 are each passed through UnitUtil with the shared unit before the setting is built.
        // The trailing 0, 0 match every other premade tag setting.
        Settings = new TagCreationSettings
        {
            TagCategorySettings =
            [
                new TagCreationSetting(
                    -2001140,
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
        // The tab is given as the literal "MEP", the same string the lighting and plumbing tasks
        // use.
        TabHost = "MEP";
    }
}
