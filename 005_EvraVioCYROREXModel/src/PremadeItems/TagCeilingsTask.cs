/*
 * Defines a premade task that tags ceilings in selected views. The constructor sets a localized
 * name, a description, an icon from the tag action and view object, a selection list on the
 * ceilings category from EnumToIntConverter, and one tag setting for that category. The tag
 * setting is built from fifteen positional arguments. Four of them are lengths converted by
 * UnitUtil using the unit held in CYROREXState.Instance, so they are fixed at construction from
 * that shared state. The premade tag tasks differ from one another in their category, the two
 * booleans after the null, and their tab.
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
    public class TagCeilingsTask : CYROREXTask
    {
        /// <summary>
        /// Tag action with the view and category objects, matching the icon lookup below.
        /// </summary>
        public TagCeilingsTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.TagCeilings();
            Description = "Tag all the elements in the views selected based on the tag categories selected." + Environment.NewLine + Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
            // One list starting from ExistingElements with category change allowed and an empty
            // filter set on the same ceilings category as the tag setting.
            ElementSelectionLists = new List<ElementSelectionList> {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = EnumToIntConverter.CeilingsCategoryEnum,
                    CategoryName = "Ceilings",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = EnumToIntConverter.CeilingsCategoryEnum
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                } };
            // A single tag setting for ceilings.
            Settings = new TagCreationSettings
            {
                TagCategorySettings = new List<TagCreationSetting>
                {
                    new TagCreationSetting(
                        EnumToIntConverter.CeilingsCategoryEnum,
                        null,
                        false,
                        false,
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
            // Shown on the tab from ArchitectureString.
            TabHost = LanguageConverter.LanguageConverter.ArchitectureString();
        }
    }
}
