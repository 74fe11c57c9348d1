/*
 * Maps the model's enums to display text, category ids and default parameters used elsewhere. Text
 * comes either from fixed switches or from a DescriptionAttribute read by reflection. EnumHelper
 * reads ElementTypeAttribute off DimensionOption fields to list the options tied to one category
 * id. Localized names come from LanguageConverter, and ViewTypeToRevitViewFamilyName can take the
 * language from the shared CYROREXState singleton. Each switch returns a neutral value for an
 * unlisted case: an empty string, -1 or DimensionOption.None.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using EvraVio.CYROREX.Model.Converters;

namespace EvraVio.CYROREX.Model.Enums
{
    /// <summary>
    /// Gives the long help text for each grouping mode; any mode without a case yields an empty
    /// string.
    /// </summary>
    public class DimensionGroupOptionHelper
    {
        public static string GetGroupOptionLongDescription(DimensionGroupOption dimensionGroupOption)
        {
            switch (dimensionGroupOption)
            {
                case DimensionGroupOption.IndividualDimension:
                    return "Creates a separate dimension for each element and reference selected. No grouping is applied.";
                case DimensionGroupOption.GroupByProximity:
                    return "Groups elements that are close together based on the distance tolerance setting. Elements within the specified distance will be dimensioned together.";
                case DimensionGroupOption.GroupByDirection:
                    return "Groups elements that are aligned in the same direction as the selected reference. Uses the direction tolerance to determine alignment.";
                case DimensionGroupOption.GroupByProximityAndDirection:
                    return "First groups elements by proximity, then further groups them by reference direction. Combines both distance and alignment criteria for optimal grouping.";
                case DimensionGroupOption.IndividualDimensionsWithGroupedReferences:
                    return "Creates individual dimensions for each element, but groups the references together within the same element. Groups them by reference direction.";
                default:
                    return "";
            }
        }
    }
    
    /// <summary>
    /// Tags an enum field with one category id. AllowMultiple is false, so a field links to at most
    /// one category, and EnumHelper.GetDimensionOptions filters on this id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ElementTypeAttribute : Attribute
    {
        public int CategoryId { get; }

        public ElementTypeAttribute(int categoryId)
        {
            CategoryId = categoryId;
        }
    }

    /// <summary>
    /// DO NOT CALL these methods from the Revit API thread, only the UI thread, because you're going to need to
    /// use "CYROREXState.Instance.UILanguage".
    /// Use ".ViewTypeToRevitViewFamilyNameRevitThread()" when calling from the Revit API/Revit thread. (ExternalCommand's Execute).
    /// </summary>
    /// <remarks> "CYROREXState.Instance.UILanguage" is never "NotSet", so you won't get strings from { "AssemblyXXXX" } for sections & elevations, etc</remarks>
    public static class EnumExtensions
    {
        /// <summary>
        /// Maps a task object to its category id, mostly through EnumToIntConverter constants; any
        /// value without an arm returns -1.
        /// </summary>
        public static int TaskObjectToRevitCategoryId(this TaskObject projectElement) =>
            projectElement switch
            {
                TaskObject.Room => EnumToIntConverter.RoomCategoryEnum,
                TaskObject.Level => -2000240,
                TaskObject.View => EnumToIntConverter.ViewCategoryEnum,
                TaskObject.Sheet => EnumToIntConverter.SheetCategoryEnum,
                TaskObject.ScopeBox => EnumToIntConverter.ScopeBoxCategoryEnum,
                TaskObject.Category => -2000011,
                TaskObject.Assembly => -2000267,
                _ => -1
            };
        
        /// <summary>
        /// Builds the default naming-scheme parameters as two parallel lists: Item1 holds parameter
        /// ids and Item2 holds the matching display names at the same index, so each case adds to
        /// both in step. Room and ScopeBox yield two pairs each and Assembly returns both lists
        /// empty. An unlisted value returns one placeholder pair of null and -1.
        /// </summary>
        public static (IList<int>, IList<string>) GetDefaultParametersForNewNamingScheme(this TaskObject tObj)
        {
            // only these for now
            (IList<int>, IList<string>) revitParameters;
            revitParameters.Item1 = new List<int>();
            revitParameters.Item2 = new List<string>();

            switch (tObj)
            {
                case TaskObject.Room:
                    // The name label comes from LanguageConverter so it follows the current
                    // language, while the number label below is fixed text.
                    revitParameters.Item2.Add(LanguageConverter.LanguageConverter.NameString()); // Make sure the language is correct
                    revitParameters.Item1.Add(EnumToIntConverter.Parameter_Room_Name);

                    revitParameters.Item2.Add("Number");
                    revitParameters.Item1.Add(EnumToIntConverter.Parameter_Room_Number);
                    break;

                case TaskObject.Level:
                    revitParameters.Item2.Add(LanguageConverter.LanguageConverter.NameString());
                    revitParameters.Item1.Add(EnumToIntConverter.Parameter_DatumText);
                    break;

                case TaskObject.View:
                    revitParameters.Item2.Add("View Name");
                    revitParameters.Item1.Add(EnumToIntConverter.Parameter_View_Name);
                    break;

                case TaskObject.Sheet:
                    revitParameters.Item2.Add("Sheet Name");
                    revitParameters.Item1.Add(EnumToIntConverter.Parameter_Sheet_Name);
                    break;

                case TaskObject.ScopeBox:
                    revitParameters.Item2.Add("Level Name");
                    revitParameters.Item1.Add(EnumToIntConverter.Parameter_DatumText);

                    // The label joins two localized words with a space: the scope box word, then
                    // the name word.
                    revitParameters.Item2.Add(LanguageConverter.LanguageConverter.ScopeBoxString() + " " + LanguageConverter.LanguageConverter.NameString());
                    revitParameters.Item1.Add(EnumToIntConverter.Parameter_ScopeBox_Name);
                    break;

                case TaskObject.Category:
                    revitParameters.Item2.Add("Type");
                    revitParameters.Item1.Add(EnumToIntConverter.Parameter_Element_Type); // ALL categories in Revit have a "Type" parameter
                    break;

                case TaskObject.Assembly:
                    break;

                default:
                    revitParameters.Item2.Add(null);
                    revitParameters.Item1.Add(-1);
                    break;
            }

            return revitParameters;
        }
        
        /// <summary>
        ///     DO NOT CALL from Revit thread
        /// </summary>
        public static string ViewTypeToRevitViewFamilyName(this ViewType viewType, LanguageType revitLanguage = LanguageType.NotSet)
        {
            // NotSet falls back to the UI language from CYROREXState, which is why this must run on
            // the UI thread.
            var language =
                revitLanguage == LanguageType.NotSet ? CYROREXState.Instance.UILanguage : revitLanguage;

            // Standard view families use the resolved language. The assembly and category schedule
            // entries call parameterless converters and ignore it, the two assembly view entries
            // are fixed text, and an unlisted view type gives an empty string.
            return viewType switch
            {
                ViewType.Plan => LanguageConverter.LanguageConverter.FloorPlanString(language),
                ViewType.Elevation => LanguageConverter.LanguageConverter.ElevationString(language),
                ViewType.Section => LanguageConverter.LanguageConverter.SectionString(language),
                ViewType.ReflectedCeilingPlan => LanguageConverter.LanguageConverter.CeilingPlanString(language),
                ViewType.StructuralPlan => LanguageConverter.LanguageConverter.StructuralPlanString(language),
                ViewType.AreaPlan => LanguageConverter.LanguageConverter.AreaPlanString(language),

                ViewType.Detail => LanguageConverter.LanguageConverter.DetailViewString(language),
                ViewType.DraftingViews => LanguageConverter.LanguageConverter.DraftingViewString(language),
                ViewType.ThreeD => LanguageConverter.LanguageConverter.ThreeDViewString(language),
                ViewType.Schedule => LanguageConverter.LanguageConverter.ScheduleString(language),

                ViewType.SectionA => LanguageConverter.LanguageConverter.AssemblySectionAString(),
                ViewType.SectionB => LanguageConverter.LanguageConverter.AssemblySectionBString(),
                ViewType.ElevationTop => LanguageConverter.LanguageConverter.AssemblyElevationTopString(),
                ViewType.ElevationBottom => LanguageConverter.LanguageConverter.AssemblyElevationBottomString(),
                ViewType.ElevationLeft => LanguageConverter.LanguageConverter.AssemblyElevationLeftString(),
                ViewType.ElevationRight => LanguageConverter.LanguageConverter.AssemblyElevationRightString(),
                ViewType.ElevationFront => LanguageConverter.LanguageConverter.AssemblyElevationFrontString(),
                ViewType.ElevationBack => LanguageConverter.LanguageConverter.AssemblyElevationBackString(),
                ViewType.PartList => LanguageConverter.LanguageConverter.AssemblyPartListString(),
                ViewType.MaterialTakeOff => LanguageConverter.LanguageConverter.AssemblyMaterialTakeOffString(),

                ViewType.CategorySchedule => LanguageConverter.LanguageConverter.CategoryScheduleString(),

                ViewType.AssemblyView => "Assembly View",
                ViewType.Assembly3DView => "Assembly 3D View",

                _ => ""
            };
        }
        

        /// <summary>
        /// Returns the first DescriptionAttribute text on the enum field named by value.ToString(),
        /// or that name itself when the field has none. GetField returns null when the name matches
        /// no declared field, such as an undefined numeric value, so value must be a named member.
        /// </summary>
        public static string GetEnumDescription<TEnum>(this TEnum value)
        {
            DescriptionAttribute[] descriptionAttributes = (DescriptionAttribute[])value.GetType()
                .GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (descriptionAttributes == null || descriptionAttributes.Length == 0)
            {
                return value.ToString();
            }

            return descriptionAttributes[0].Description;
        }
    }
    
    public static class EnumHelper
    {
        /// <summary>
        /// Lists every DimensionOption whose ElementTypeAttribute carries the given category id, in
        /// Enum.GetValues order. Fields without the attribute are never included, and an id that no
        /// field uses gives an empty list.
        /// </summary>
        public static List<DimensionOption> GetDimensionOptions(int categoryId)
        {
            var options = new List<DimensionOption>();

            foreach (DimensionOption option in Enum.GetValues(typeof(DimensionOption)).Cast<DimensionOption>())
            {
                // The member is looked up by name so its attributes can be read; the
                // null-conditional keeps a missing member from throwing.
                var field = typeof(DimensionOption).GetMember(option.ToString()).FirstOrDefault();
                var attribute = field?.GetCustomAttributes(typeof(ElementTypeAttribute), false).FirstOrDefault() as ElementTypeAttribute;
                if (attribute != null && attribute.CategoryId == categoryId)
                {
                    options.Add(option);
                }
            }

            return options;
        }
    }
    
    public class ExtensionDimensionWallOption
    {
        /// <summary>
        /// Converts each wall option to the DimensionOption of the same name; any other wall option
        /// maps to None.
        /// </summary>
        public static DimensionOption GetDimensionOptionFromWallOption(DimensionWallOption option)
        {
            switch (option)
            {
                case DimensionWallOption.InteriorDimensions:
                    return DimensionOption.InteriorDimensions;
                case DimensionWallOption.ExteriorRoughOpeningsDimensions:
                    return DimensionOption.ExteriorRoughOpeningsDimensions;
                case DimensionWallOption.OverallExteriorWallAndCenterOpeningsDimension:
                    return DimensionOption.OverallExteriorWallAndCenterOpeningsDimension;
                case DimensionWallOption.OverallExteriorWallDimension:
                    return DimensionOption.OverallExteriorWallDimension;
                case DimensionWallOption.OverallBuildingDimension:
                    return DimensionOption.OverallBuildingDimension;
                case DimensionWallOption.CurtainWallDimension:
                    return DimensionOption.CurtainWallDimension;
                case DimensionWallOption.SectionWallOpenings:
                    return DimensionOption.SectionWallOpenings;
                case DimensionWallOption.WallToDatumGrid:
                    return DimensionOption.WallToDatumGrid;
                default:
                    return DimensionOption.None;
            }
        }
    }

}
