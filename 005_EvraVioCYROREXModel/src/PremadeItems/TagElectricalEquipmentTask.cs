/*
 * Defines a premade task that tags electrical equipment in selected views. The constructor sets a
 * localized name, a description, an icon from the tag action and view object, one selection list
 * and one tag setting. Both the list and the setting use the literal category -2001040, repeated
 * three times; all three must be changed together. The tag lengths are converted by UnitUtil with
 * the unit held in CYROREXState.Instance when the task is built. The tab is the literal string
 * "MEP" rather than a value from LanguageConverter.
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
    public class TagElectricalEquipmentTask : CYROREXTask
    {
        /// <summary>
        /// Base task receives the tag action and the view and category objects.
        /// </summary>
        public TagElectricalEquipmentTask() : base(ItemAction.Tag, TaskObject.View, TaskObject.Category)
        {
            Name = LanguageConverterTaskBundleNames.TagElectricalEquipment();
            Description = "Tag all the elements in the views selected based on the tag categories selected." + Environment.NewLine + Environment.NewLine + "Use the task settings to adjust the placement of the tag and the tag settings.";
            IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(ItemAction.Tag, TaskObject.View);
            // Starts from ExistingElements, allows category change, and has no filters.
            ElementSelectionLists = new List<ElementSelectionList> {
                new ElementSelectionList()
                {
                    AllowCategoryChange = true,
                    CategoryId = -2001040,
                    CategoryName = "Electrical Equipment",
                    FilterSet = new CYROREXFilterSet()
                    {
                        Filters = new List<CYROREXFilter>(),
                        TrueForAll = false,
                        Category = -2001040
                    },
                    IndexOrderList = "1",
                    ElementSelectionOptionSelected = ElementSelectionOption.ExistingElements
                } };
            // One positional TagCreationSetting for the electrical equipment category.
            Settings = new TagCreationSettings
            {
                TagCategorySettings = new List<TagCreationSetting>
                {
                    new TagCreationSetting(
                        -2001040,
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
            // A fixed tab name, so it does not go through LanguageConverter like the other tasks'
            // tabs.
            TabHost = "MEP";
        }
    }
}
