/*
 * Defines a premade task that tags structural columns in selected views; the structural
 * documentation bundle uses it after its dimension tasks. The constructor sets a localized name, a
 * description, an icon from the tag action and view object, one selection list and one tag
 * setting. Both the list and the setting use the literal category -2001330, which appears three
 * times and must change in every place at once. The tag lengths are passed through UnitUtil using
 * the unit in CYROREXState.Instance, so they depend on that shared state when the task is built.
 */
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.CommandSettings.Tags;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public class TagColumnsTask : CYROREXTask
    {
        /// <summary>
        /// Base task gets the tag action and the view and category objects.
        /// </summary>
        public TagColumnsTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.TagColumns();
            Description = "Tag all the elements in the views selected based on the tag categories selected." + Environment.NewLine + Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
            // Starts from ExistingElements here; the bundle replaces this with
            // ElementsPreviousTask after construction.
            ElementSelectionLists = new List<ElementSelectionList> {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = -2001330,
                    CategoryName = "Structural Columns",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = -2001330
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                } };
            // One positional TagCreationSetting for the column category.
            Settings = new TagCreationSettings
            {
                TagCategorySettings = new List<TagCreationSetting>
                {
                    new TagCreationSetting(
                        -2001330,
                        null,
                        true,
                        true,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), // After tag glyph will be between element and this position
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 5),
                        TagLeaderCondition.AttachedEnd,
                        TagOrientation.Horizontal,
                        false,
                        TagElbowOrientationEnum.Horizontal,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 2), // min distance before leader
                        TagGroupingStrategy.SingleIndividual,
                        UnitUtil.ConvertBackToDisplayUnitsBasedOnProjectUnits(CYROREXState.Instance.RevitCYROREXUnit, 15), // Group distance tolerance,
                        0,
                        0
                        )
                }
            };
            // Placed on the structure tab, like the bundle that uses it.
            TabHost = LanguageConverter.LanguageConverter.StructureString();
        }
    }
}
