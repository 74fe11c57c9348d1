using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;
using Newtonsoft.Json;

namespace EvraVio.CYROREX.Model.CommandSettings.Dimensions
{
    /// <summary>
    /// How one category is dimensioned. Lengths are stored in internal units, as passed in.
    /// </summary>
    [JsonObject]
    public class DimensionCategorySetting : BaseDimensionCategorySetting
    {
        /// <summary>
        /// Built-in category id (for example -2000011 for walls).
        /// </summary>
        public int CategoryId { get; set; }

        /// <summary>
        /// Reference kinds as ints: wall location references for walls, family instance reference
        /// types for family instances.
        /// </summary>
        public List<int> ReferencesSelectedIndexes { get; set; } = new List<int>();

        public DimStringTieCondition DimStringTieConditionSelected { get; set; }

        public WallLocationReference WallLocationReferenceSelected { get; set; }

        /// <summary>
        /// Older wall option list; when present the settings view turns it into DimensionOptions.
        /// </summary>
        public List<DimensionWallOption> DimensionWallOptionsSelected { get; set; }

        public DimensionGroupOption GroupedDimensionOption { get; set; }

        /// <summary>
        /// Empty rather than null, so checks such as "walls need an option" can call Any().
        /// </summary>
        public List<DimensionOption> DimensionOptions { get; set; } = new List<DimensionOption>();

        /// <summary>
        /// Zero or less means unset; the settings view then shows its default distance.
        /// </summary>
        public double GroupedProximityDistance { get; set; }

        public double GroupedDirectionToleranceDistance { get; set; }

        public double DimensionOffset { get; set; }

        /// <summary>
        /// Unique id of the dimension type; null uses the first dimension type of the project.
        /// </summary>
        public string DimStyleTypeId { get; set; }

        public bool AutoCollisionSelected { get; set; }

        public bool ReuseExistingDimensions { get; set; } = true;

        public bool AutoRemoveZeroValues { get; set; } = true;

        public bool GroupDimensionsChecked { get; set; }

        /// <summary>
        /// Names of the grids a datum-grid string is tied to when UseCustomDatumGrids is set.
        /// </summary>
        public List<string> DatumGridStringLabelsSelected { get; set; } = new List<string>();

        public bool UseCustomDatumGrids { get; set; }

        /// <summary>
        /// Named reference planes of the family used as references besides the built-in ones.
        /// </summary>
        public List<string> CustomReferencePlaneNames { get; set; } = new List<string>();

        public DimensionReferenceType DimensionReferenceTypeSelected { get; set; }

        /// <summary>
        /// Kept from the preset tasks that ask for it; no command reads it yet.
        /// </summary>
        public bool ShowClosedDimensions { get; set; }

        /// <summary>
        /// Kept from the preset tasks that ask for it; no command reads it yet.
        /// </summary>
        public bool ShowEnds { get; set; }

        [JsonConstructor]
        public DimensionCategorySetting()
        {
        }

        /// <summary>
        /// Short form used by the preset tasks; everything not given keeps the defaults above.
        /// </summary>
        public DimensionCategorySetting(int categoryId, List<int> referencesSelectedIndexes,
            DimStringTieCondition dimStringTieCondition, double dimensionOffset, string dimStyleTypeId = null,
            bool autoCollisionSelected = false, bool showClosedDimensions = false, bool showEnds = false)
        {
            CategoryId = categoryId;
            ReferencesSelectedIndexes = referencesSelectedIndexes ?? new List<int>();
            DimStringTieConditionSelected = dimStringTieCondition;
            DimensionOffset = dimensionOffset;
            DimStyleTypeId = dimStyleTypeId;
            AutoCollisionSelected = autoCollisionSelected;
            ShowClosedDimensions = showClosedDimensions;
            ShowEnds = showEnds;
        }

        /// <summary>
        /// Full form, as saved from the settings view. Null lists are stored as empty lists.
        /// </summary>
        public DimensionCategorySetting(int categoryId, List<int> referencesSelectedIndexes,
            DimStringTieCondition dimStringTieCondition, WallLocationReference wallLocationReference,
            DimensionGroupOption groupedDimensionOption, List<DimensionOption> dimensionOptions,
            double groupedProximityDistance, double groupedDirectionToleranceDistance, double dimensionOffset,
            string dimStyleTypeId, bool autoCollisionSelected, bool reuseExistingDimensions,
            bool autoRemoveZeroValues, bool groupDimensionsChecked, List<string> datumGridStringLabelsSelected,
            bool useCustomDatumGrids, List<string> customReferencePlaneNames)
        {
            CategoryId = categoryId;
            ReferencesSelectedIndexes = referencesSelectedIndexes ?? new List<int>();
            DimStringTieConditionSelected = dimStringTieCondition;
            WallLocationReferenceSelected = wallLocationReference;
            GroupedDimensionOption = groupedDimensionOption;
            DimensionOptions = dimensionOptions ?? new List<DimensionOption>();
            GroupedProximityDistance = groupedProximityDistance;
            GroupedDirectionToleranceDistance = groupedDirectionToleranceDistance;
            DimensionOffset = dimensionOffset;
            DimStyleTypeId = dimStyleTypeId;
            AutoCollisionSelected = autoCollisionSelected;
            ReuseExistingDimensions = reuseExistingDimensions;
            AutoRemoveZeroValues = autoRemoveZeroValues;
            GroupDimensionsChecked = groupDimensionsChecked;
            DatumGridStringLabelsSelected = datumGridStringLabelsSelected ?? new List<string>();
            UseCustomDatumGrids = useCustomDatumGrids;
            CustomReferencePlaneNames = customReferencePlaneNames ?? new List<string>();
        }
    }
}
