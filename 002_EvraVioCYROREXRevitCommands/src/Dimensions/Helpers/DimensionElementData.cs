/*
 * Bundles the elements to dimension with their category settings; the first constructor marks the
 * data as ungrouped with null group fields, and the second marks it as grouped with a group name
 * and group settings.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers
{
    public class DimensionElementData
    {
        public List<ModelElement> Elements { get; set; }
        public DimensionCategorySetting Settings { get; set; }
        public bool IsGrouped { get; set; }
        public string GroupName { get; set; }
        public GroupDimensionCategorySetting GroupSettings { get; set; }

        public DimensionElementData(List<ModelElement> elements, DimensionCategorySetting settings)
        {
            Elements = elements;
            Settings = settings;
            IsGrouped = false;
            GroupName = null;
            GroupSettings = null;
        }

        /// <summary>
        /// IsGrouped is set from the chosen constructor, not from whether groupName or
        /// groupSettings are null.
        /// </summary>
        public DimensionElementData(List<ModelElement> elements, DimensionCategorySetting settings, string groupName,
            GroupDimensionCategorySetting groupSettings)
        {
            Elements = elements;
            Settings = settings;
            IsGrouped = true;
            GroupName = groupName;
            GroupSettings = groupSettings;
        }
    }
}
