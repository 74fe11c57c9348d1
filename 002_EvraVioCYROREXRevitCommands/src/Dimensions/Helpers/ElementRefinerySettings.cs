/*
 * Holds the options that steer reference extraction for a DimensionRefinery: category id,
 * reference type, use of stored references, grid and level tying, and lists of wall revision
 * points, selected reference indexes and custom reference plane names. The constructor leaves
 * every list non-null, and both factories copy the source lists with ToList, so the settings they
 * build share no list with their source.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

public class ElementRefinerySettings
{
    /// <summary>
    /// Defaults to -1, and CreateDefault keeps -1.
    /// </summary>
    public int CategoryId { get; set; } = -1;
    public bool UseStoredFamilyReferences { get; set; }
    public DimensionOption DimensionOption { get; set; } = DimensionOption.None;
    public DimensionReferenceType DimensionReferenceType { get; set; }
    /// <summary>
    /// Defaults to true, which lets GetDimElementReferences add grid and level references when a
    /// tie condition is set.
    /// </summary>
    public bool AddGridLevelReference { get; set; } = true;
    public List<XYZ> PointsToReviseWallReferences { get; set; }
    public List<int> ReferencesSelectedIndexes { get; set; }
    public List<string> CustomReferencePlaneNames { get; set; }

    public ElementRefinerySettings()
    {
        PointsToReviseWallReferences = new List<XYZ>();
        ReferencesSelectedIndexes = new List<int>();
        CustomReferencePlaneNames = new List<string>();
    }

    /// <summary>
    /// Each value comes from sourceRefinery.Settings when it is present, with the fallbacks shown
    /// when it is null. ReferencesSelectedIndexes is not set here and stays the empty list made by
    /// the constructor. sourceRefinery itself must not be null.
    /// </summary>
    public static ElementRefinerySettings CreateDefault(DimensionRefinery sourceRefinery)
    {
        var settings = new ElementRefinerySettings
        {
            CategoryId = -1,
            DimensionOption = DimensionOption.None,
            UseStoredFamilyReferences = sourceRefinery.Settings?.UseStoredFamilyReferences ?? false,
            DimensionReferenceType = sourceRefinery.Settings?.DimensionReferenceType ?? DimensionReferenceType.ByReferencePlanes,
            AddGridLevelReference = sourceRefinery.Settings?.AddGridLevelReference ?? true,
            PointsToReviseWallReferences = sourceRefinery.Settings?.PointsToReviseWallReferences?.ToList() ?? new List<XYZ>(),
            CustomReferencePlaneNames = sourceRefinery.Settings?.CustomReferencePlaneNames?.ToList() ?? new List<string>()
        };

        return settings;
    }

    /// <summary>
    /// Reference type, selected indexes and custom plane names come from categorySettings, which
    /// must not be null; the other values come from the source refinery as in CreateDefault.
    /// </summary>
    public static ElementRefinerySettings CreateFromCategorySettings(
        int categoryId,
        DimensionCategorySetting categorySettings,
        DimensionRefinery sourceRefinery)
    {
        var settings = new ElementRefinerySettings
        {
            CategoryId = categoryId,
            DimensionOption = DimensionOption.None,
            UseStoredFamilyReferences = sourceRefinery.Settings?.UseStoredFamilyReferences ?? false,
            DimensionReferenceType = categorySettings.DimensionReferenceTypeSelected,
            AddGridLevelReference = sourceRefinery.Settings?.AddGridLevelReference ?? true,
            PointsToReviseWallReferences = sourceRefinery.Settings?.PointsToReviseWallReferences?.ToList() ?? new List<XYZ>(),
            ReferencesSelectedIndexes = categorySettings.ReferencesSelectedIndexes?.ToList() ?? new List<int>(),
            CustomReferencePlaneNames = categorySettings.CustomReferencePlaneNames?.ToList() ?? new List<string>()
        };

        return settings;
    }
}
