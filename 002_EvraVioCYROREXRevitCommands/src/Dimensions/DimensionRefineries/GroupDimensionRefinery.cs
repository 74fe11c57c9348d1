using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionRefineries;

using Helpers;

/// <summary>
/// Represents a dimension that combines multiple elements, each with their own properties
/// </summary>
public class GroupDimensionRefinery : DimensionRefinery
{
    public Dictionary<DimElement, ElementRefinerySettings> ElementSettings { get; set; }
    
    public GroupDimensionRefinery(Line line, IList<DimElement> dimElements) 
        : base(line, dimElements)
    {
        ElementSettings = new Dictionary<DimElement, ElementRefinerySettings>();
    }
    
    public void AddElementWithSettings(DimElement dimElement, ElementRefinerySettings settings)
    {
        // Add to base collection if not already there
        if (!ElementsBeingDimensioned.Any(existing => 
            existing.ModelElement.Element.UniqueId == dimElement.ModelElement.Element.UniqueId &&
            existing.FamilyInstanceReferenceType == dimElement.FamilyInstanceReferenceType &&
            existing.ElementCurve == dimElement.ElementCurve &&
            existing.Edge == dimElement.Edge &&
            existing.Face == dimElement.Face))
        {
            // This mutates the base list, so the base class list must be modifiable.
            ElementsBeingDimensioned.Add(dimElement);
        }
        
        // Store the element-specific settings
        ElementSettings[dimElement] = settings;
    }

    /// <summary>
    /// Gets the settings for a specific element
    /// </summary>
    /// <param name="dimElement">The dimension element to get settings for</param>
    /// <returns>The settings for the element, or null if not found</returns>
    public ElementRefinerySettings? GetElementSettings(DimElement dimElement)
    {
        return ElementSettings.TryGetValue(dimElement, out var settings) ? settings : null;
    }
    
    /// <summary>
    /// Combines multiple refineries into a single GroupDimensionRefinery
    /// </summary>
    /// <param name="combinedLine">The line to use for the combined dimension</param>
    /// <param name="sourceRefineries">The source refineries to combine</param>
    /// <param name="refinerySettingsMap">The mapping of refineries to their settings</param>
    /// <returns>A new GroupDimensionRefinery containing all elements from the source refineries</returns>
    public static GroupDimensionRefinery CombineRefineries(
        Line combinedLine,
        List<DimensionRefinery> sourceRefineries,
        Dictionary<DimensionRefinery, ElementRefinerySettings> refinerySettingsMap)
    {
        // The combined refinery starts empty and is filled only through AddElementWithSettings, so
        // duplicates across sources are merged.
        var combinedRefinery = new GroupDimensionRefinery(
            combinedLine,
            new List<DimElement>());

        // Merge global settings
        MergeGlobalSettings(combinedRefinery, sourceRefineries);

        // Process each refinery's elements
        foreach (var sourceRefinery in sourceRefineries)
        {
            // Refineries missing from the map fall back to default settings built from that
            // refinery.
            var settings = refinerySettingsMap.TryGetValue(sourceRefinery, out var setting) 
                ? setting
                : ElementRefinerySettings.CreateDefault(sourceRefinery);

            foreach (var dimElement in sourceRefinery.ElementsBeingDimensioned)
            {
                combinedRefinery.AddElementWithSettings(dimElement, settings);
            }
        }

        return combinedRefinery;
    }

    private static void MergeGlobalSettings(GroupDimensionRefinery target, List<DimensionRefinery> sources)
    {
        // Stored references are on if any source uses them, while grid and level references are on
        // only if all sources want them.
        target.Settings.UseStoredFamilyReferences = sources.Any(r => r.Settings.UseStoredFamilyReferences);
        target.Settings.AddGridLevelReference = sources.All(r => r.Settings.AddGridLevelReference);
        // A new list is built so the target does not share the sources' point lists.
        target.Settings.PointsToReviseWallReferences = new List<XYZ>();
            
        foreach (var refinery in sources)
        {
            if (refinery.Settings.PointsToReviseWallReferences != null)
                target.Settings.PointsToReviseWallReferences.AddRange(refinery.Settings.PointsToReviseWallReferences);
        }
    }
}
