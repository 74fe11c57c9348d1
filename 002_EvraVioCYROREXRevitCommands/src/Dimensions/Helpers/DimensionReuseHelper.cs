/*
 * Decides whether a dimension the caller is about to create can reuse one already in the view, and
 * rebuilds that dimension when it must be extended. TryReuseExistingDimension is the entry point.
 * It turns the wanted dimension (a DimensionRefinery) and each candidate Dimension into sets of
 * "elementId" or "elementId:referenceNumber" keys, parsed from Revit stable reference
 * representations. It filters candidates by key overlap and then picks the parallel one with the
 * highest compatibility score. A grid-overall request takes a separate path that only looks at
 * dimensions whose references are all grids. A rebuild deletes the old dimension and creates a new
 * one with merged, sorted references and the old dimension type, so calls must run inside an open
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

public static class DimensionReuseHelper
{
    /// <summary>
    /// Returns (dimension, isModified, isPinned) in one of three forms. When the wanted keys are
    /// already covered, it returns the existing dimension with false/true. When the dimension had
    /// to be extended, it returns the rebuilt dimension with true/false. When nothing fits or an
    /// error was logged, it returns (null, false, false), which leaves the caller to create a new
    /// dimension. dimensionsInView is only read here.
    /// </summary>
    public static (Dimension, bool isModified, bool isPinned) TryReuseExistingDimension(Document doc, View view,
        DimensionRefinery dimRefinery, DimensionCategorySetting dimensionCategorySetting, List<Dimension> dimensionsInView)
    {
        try
        {

            // Only category id -2000220 together with the GridOverall option goes to the
            // grid-specific path. Any other request, including that category with other options,
            // falls through to the general search.
            if (dimensionCategorySetting.CategoryId == -2000220)
            {
                if (dimRefinery?.Settings != null && dimRefinery.Settings.DimensionOption == DimensionOption.GridOverall)
                {
                    return TryReuseOverallGridDimension(doc, view, dimRefinery, dimensionsInView);
                }
            }
            
            // Selection has two stages: a coarse filter by key overlap, then a score-based pick
            // among parallel candidates. Both stages recompute the refinery's keys themselves.
            var existingDimensions = FindExistingDimensionsForElements(view, dimRefinery, dimensionsInView);

            var bestExistingDimension = FindBestCompatibleDimensionForElements(view, existingDimensions, dimRefinery);

            if (bestExistingDimension != null)
            {
                var newElementIds = ExtractElementIdsFromDimRefinery(view, dimRefinery);
                var existingElementIds = ExtractElementIdsFromDimension(bestExistingDimension);
                // This is a subset test on keys. If every key the new dimension would measure
                // already appears on the existing one, nothing is rebuilt. For example, new {12:3,
                // 12:5} against existing {12:3, 12:5, 14:1} is a subset.
                var isNewElementSetSubsetOfExisting = newElementIds.IsSubsetOf(existingElementIds);

                if (isNewElementSetSubsetOfExisting)
                {
                    return (bestExistingDimension, false, true);
                }
                else
                {
                    // Otherwise the old dimension is replaced by one with merged references. A
                    // null result falls through to the final (null, false, false), so the caller
                    // creates its own dimension.
                    var modifiedDimension = ModifyExistingDimensionWithElements(doc, bestExistingDimension, dimRefinery);
                    if (modifiedDimension != null)
                    {
                        return (modifiedDimension, true, false);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any exception is logged against the view id rather than rethrown, and the method
            // then reports no reuse.
            var tl = new TaskLog
            {
                ElementId = view?.Id?.ToString() ?? "Unknown",
                ElementName = "Dimension Reuse Helper",
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Failed,
                Notes = $"Failed to reuse existing dimension: {e.Message}"
            };

            CYROREXLogger.Log(tl);
        }

        return (null, false, false);
    }

    /// <summary>
    /// Collects candidates whose keys overlap the wanted keys significantly. An empty wanted key
    /// set returns an empty list without scanning, and any error is logged and returns what was
    /// found so far.
    /// </summary>
    private static List<Dimension> FindExistingDimensionsForElements(View view, DimensionRefinery dimRefinery,
        List<Dimension> dimensionsInView)
    {
        var existingDimensions = new List<Dimension>();

        try
        {

            var newElementIds = ExtractElementIdsFromDimRefinery(view, dimRefinery);

            if (!newElementIds.Any())
                return existingDimensions;

            foreach (var dimension in dimensionsInView)
            {
                // Null dimensions, dimensions no longer valid (for example one deleted by an
                // earlier rebuild but still in the caller's list) and arc dimensions are never
                // candidates.
                if (dimension == null || !dimension.IsValidObject || dimension.Curve is Arc)
                    continue;

                var existingElementIds = ExtractElementIdsFromDimension(dimension);

                if (existingElementIds.Any() && DoElementSetsHaveSignificantOverlap(newElementIds, existingElementIds))
                {
                    // For the curtain-wall and section-opening options, a candidate must also pass
                    // IsOverallDimension with the matching flag, so only overall-style dimensions
                    // with few references are kept. Other options accept any overlapping
                    // candidate.
                    if (dimRefinery.Settings != null && dimRefinery.Settings.DimensionOption == DimensionOption.CurtainWallDimension ||
                        dimRefinery.Settings != null && dimRefinery.Settings.DimensionOption == DimensionOption.SectionWallOpenings)
                    {
                        var isCurtainWallOverall = dimRefinery.Settings.DimensionOption == DimensionOption.CurtainWallDimension;
                        var isSectionOverall = dimRefinery.Settings.DimensionOption == DimensionOption.SectionWallOpenings;
                        if (IsOverallDimension(newElementIds, existingElementIds, isCurtainWallOverall, isSectionOverall))
                            existingDimensions.Add(dimension);
                    }
                    else
                    {
                        existingDimensions.Add(dimension);
                    }
                }
            }
        }
        catch (Exception e)
        {
            var tl = new TaskLog
            {
                ElementId = view?.Id?.ToString() ?? "Unknown",
                ElementName = view?.Title ?? "Unknown View",
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Failed,
                Notes = $"Error finding existing dimensions for element reuse: {e.Message}"
            };

            CYROREXLogger.Log(tl);
        }

        return existingDimensions;
    }

    /// <summary>
    /// Builds the key set for the dimension about to be created. Edge, railing, face, casework and
    /// special family references give "elementId:number" keys. Mullions, structural framing and
    /// other family instances give a bare "elementId", matching the forms
    /// ExtractElementIdsFromDimension produces so the two sets can be compared. Any exception ends
    /// the scan and returns the keys collected so far.
    /// </summary>
    public static HashSet<string> ExtractElementIdsFromDimRefinery(View view, DimensionRefinery dimRefinery)
    {
        var elementIds = new HashSet<string>();

        try
        {
            if (dimRefinery?.ElementsBeingDimensioned != null)
            {
                foreach (var dimElement in dimRefinery.ElementsBeingDimensioned)
                {
                    if (dimElement?.Edge != null)
                    {
                        // Edge keys use the same element-id extraction as existing dimensions, so
                        // a reference into a linked model is keyed by its linked element id.
                        var reference = ReferenceExtractorUtil.GetEdgeReference(dimElement);
                        if (reference != null)
                        {
                            var stableRef = reference.ConvertToStableRepresentation(view.Document);
                            var refNumber = ExtractReferenceNumberFromStableRepresentation(stableRef);
                            // A reference number of -1 means the stable string could not be
                            // parsed, so the element adds no key.
                            if (refNumber != -1)
                            {
                                elementIds.Add($"{ExtractElementIdFromStableRepresentation(reference, stableRef)}:{refNumber}");
                            }
                        }
                    }
                    else if (dimElement?.ModelElement?.Element is TopRail topRail)
                    {
                        // A top rail can yield several references, and each one gets its own key
                        // under the rail's id.
                        var references = ArchitecturalReferenceExtractor.GetRailingReferences(new List<DimElement> { dimElement });
                        foreach (Reference refItem in references)
                        {
                            var refNumber = ExtractReferenceNumberFromStableRepresentation(refItem.ConvertToStableRepresentation(view.Document));
                            if (refNumber != -1)
                            {
                                elementIds.Add($"{topRail.Id.GetElementIdInteger()}:{refNumber}");
                            }
                        }
                    }
                    else if (dimElement?.Face != null)
                    {
                        if (dimElement.ModelElement?.Element != null)
                        {
                            // Face keys pair the host element id with the face's Id rather than
                            // with a parsed reference number.
                            elementIds.Add($"{dimElement.ModelElement.Element.Id.GetElementIdInteger()}:{dimElement.Face?.Id}");
                        }
                    }
                    else if (dimElement?.ModelElement?.Element is Mullion)
                    {
                        elementIds.Add(dimElement.ModelElement.Element.Id.GetElementIdInteger().ToString());
                    }
                    else if (dimElement?.ModelElement?.Element is FamilyInstance fi)
                    {
                        // Structural framing is keyed by element id only, which mirrors the
                        // host-model framing case in ExtractElementIdsFromDimension.
                        if (fi.Category?.Id.GetElementIdInteger() == (int)BuiltInCategory.OST_StructuralFraming)
                        {
                            elementIds.Add(dimElement.ModelElement.Element.Id.GetElementIdInteger().ToString());
                        }
                        else if (fi.Category?.Id.GetElementIdInteger() == EnumToIntConverter.CaseworkCategoryEnum &&
                                 dimRefinery.Line.Direction.IsParallel(XYZ.BasisZ))
                        {
                            // Casework measured along a vertical line uses the bottom and top
                            // references of all dimensioned elements at once. The method then
                            // returns only these keys, all filed under the current element's id,
                            // and discards anything collected earlier.
                            var caseworkReferences = ArchitecturalReferenceExtractor.GetBottomAndTopCaseworkReferences(
                                view, dimRefinery.ElementsBeingDimensioned, false);
                            var individualElementIds = new HashSet<string>();
                            foreach (Reference refItem in caseworkReferences)
                            {
                                var refNumber = ExtractReferenceNumberFromStableRepresentation(refItem.ConvertToStableRepresentation(view.Document));
                                if (refNumber != -1)
                                {
                                    individualElementIds.Add($"{dimElement.ModelElement.Element.Id.GetElementIdInteger()}:{refNumber}");
                                }
                            }
                            return individualElementIds;
                        }
                        else if (dimElement.FamilyInstanceReferenceType != null)
                        {
                            // The out value is discarded, because only the reference is needed to
                            // form the key.
                            var reference = FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(
                                view, dimElement.ModelElement, fi, dimElement.FamilyInstanceReferenceType, out var _);

                            var refNumber = ExtractReferenceNumberFromStableRepresentation(reference.ConvertToStableRepresentation(view.Document));
                            if(refNumber != -1)
                                elementIds.Add($"{dimElement.ModelElement.Element.Id.GetElementIdInteger()}:{refNumber}");
                        }
                        else
                        {
                            elementIds.Add(dimElement.ModelElement.Element.Id.GetElementIdInteger().ToString());
                        }
                    }
                }
            }
        }
        catch
        {
            // Handle gracefully
        }

        return elementIds;
    }

    /// <summary>
    /// Builds the key set for an existing dimension from its references. A linear reference to a
    /// top rail is keyed by the rail id and number. Other linear references are keyed by extracted
    /// id and number, or skipped if no number parses. Instance references give id:number, except
    /// host-model structural framing, which gives a bare id. Link references give a bare linked id,
    /// and the rest give their element id. On an exception the partial set is returned.
    /// </summary>
    public static HashSet<string> ExtractElementIdsFromDimension(Dimension dimension)
    {
        var elementIds = new HashSet<string>();

        try
        {
            if (dimension?.References != null)
            {
                foreach (Reference reference in dimension.References)
                {
                    var stableRef = reference.ConvertToStableRepresentation(dimension.Document);
                    // Marker substrings in the stable representation decide which branch parses
                    // it.
                    var isRvtLink = stableRef.Contains("RVTLINK");
                    var isInstance = stableRef.Contains("INSTANCE");

                    TopRail topRail = null;
                    // Only linear references with a valid element id are looked up as top rails.
                    if (reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
                    {
                        if (reference?.ElementId != null && reference.ElementId != ElementId.InvalidElementId)
                        {
                            topRail = dimension.Document?.GetElement(reference?.ElementId) as TopRail;
                        }
                    }

                    if (topRail != null)
                    {
                        var refNumberTR = ExtractReferenceNumberFromStableRepresentation(stableRef);
                        if (refNumberTR != -1)
                        {
                            elementIds.Add($"{topRail.Id.GetElementIdInteger()}:{refNumberTR}");
                        }
                    }
                    else
                    {
                        if (reference.ElementReferenceType == ElementReferenceType.REFERENCE_TYPE_LINEAR)
                        {
                            if (reference?.ElementId != null && reference.ElementId != ElementId.InvalidElementId)
                            {
                                var refNumber = ExtractReferenceNumberFromStableRepresentation(stableRef);
                                // A linear reference with no parsable number contributes no key
                                // and skips the instance and link branches below.
                                if (refNumber == -1)
                                    continue;

                                elementIds.Add($"{ExtractElementIdFromStableRepresentation(reference, stableRef)}:{refNumber.ToString()}");

                                continue;
                            }
                        }


                        if (isInstance)
                        {
                            var elementId = ExtractElementIdFromStableRepresentation(reference, stableRef);
                            long findId = elementId;
                            var elem = dimension.Document.GetElement(new ElementId(findId));
                            // Framing in the host model is reduced to a bare id, so it matches the
                            // refinery's framing key whichever face of the beam was referenced.
                            if (!isRvtLink && elem is FamilyInstance familyInstance &&
                                familyInstance.Category.Id.GetElementIdInteger() == (int)BuiltInCategory.OST_StructuralFraming)
                            {
                                elementIds.Add(elementId.ToString());
                                continue;
                            }

                            var refNumber = ExtractReferenceNumberFromStableRepresentation(stableRef);
                            if (refNumber != -1)
                            {
                                elementIds.Add($"{ExtractElementIdFromStableRepresentation(reference, stableRef)}:{refNumber}");
                            }
                        }
                        else if (isRvtLink)
                        {
                            // A non-instance link reference is keyed by its bare extracted id,
                            // with no reference number.
                            elementIds.Add(ExtractElementIdFromStableRepresentation(reference, stableRef).ToString());
                        }
                        else if (reference?.ElementId != null && reference.ElementId != ElementId.InvalidElementId)
                        {
                            // Remaining host references fall back to the bare element id.
                            elementIds.Add(reference.ElementId.GetElementIdInteger().ToString());
                        }
                    }
                }
            }
        }
        catch
        {
            // Handle gracefully
        }

        return elementIds;
    }

    /// <summary>
    /// Parses the reference number from a stable representation split on ':', choosing the part by
    /// marker and part count. A link-plus-instance string with 8 parts uses the last part. An
    /// instance or link string with 6 parts uses index 4. Anything else uses index 1, so a
    /// hypothetical "a:7:b" yields 7. Returns -1 for empty input, fewer than two parts or a
    /// non-numeric part, and callers treat -1 as no key.
    /// </summary>
    private static int ExtractReferenceNumberFromStableRepresentation(string stableRepresentation)
    {
        if (string.IsNullOrEmpty(stableRepresentation))
            return -1;

        var isRvtLink = stableRepresentation.Contains("RVTLINK");
        var isInstance = stableRepresentation.Contains("INSTANCE");

        try
        {
            var parts = stableRepresentation.Split(':');

            if (parts.Length >= 2)
            {
                if (isRvtLink && isInstance && parts.Length == 8)
                {
                    if (int.TryParse(parts[parts.Length - 1], out var num))
                        return num;
                }
                else if (isInstance && parts.Length == 6)
                {
                    if (int.TryParse(parts[4], out var num))
                        return num;
                }
                else if (isRvtLink && parts.Length == 6)
                {
                    if (int.TryParse(parts[4], out var num))
                        return num;
                }
                else
                {
                    if (int.TryParse(parts[1], out var num))
                        return num;
                }
            }
        }
        catch
        {
            // Best effort
        }

        return -1;
    }

    /// <summary>
    /// Returns the id a reference is keyed under. When both markers are present, it returns the
    /// linked element id. For a 6-part link string without the instance marker, it returns the
    /// number at index 3. In every other case it returns the reference's own ElementId. Returns -1
    /// for empty input, fewer than two parts, a non-numeric index 3, or an exception.
    /// </summary>
    private static int ExtractElementIdFromStableRepresentation(Reference reference, string stableRepresentation)
    {
        if (string.IsNullOrEmpty(stableRepresentation))
            return -1;

        var isRvtLink = stableRepresentation.Contains("RVTLINK");
        var isInstance = stableRepresentation.Contains("INSTANCE");

        try
        {
            var parts = stableRepresentation.Split(':');

            if (parts.Length >= 2)
            {
                if (isRvtLink && isInstance)
                    return reference.LinkedElementId.GetElementIdInteger();

                if (isRvtLink && parts.Length == 6)
                {
                    if (int.TryParse(parts[3], out var id))
                        return id;
                }
                else
                {
                    return reference.ElementId.GetElementIdInteger();
                }
            }
        }
        catch (Exception)
        {
            // Best effort
        }

        return -1;
    }

    /// <summary>
    /// True when any of four thresholds holds. Full-key shared/unique ratio is at least 0.5. At
    /// least 70% of the new keys are shared. At least 70% of the existing keys are shared. Or the
    /// shared/unique ratio of base element ids is at least 0.5. The base test lets dimensions on
    /// the same elements match even when they use different faces. For example, new {5:1, 5:3, 9}
    /// and existing {5:1, 5:3} share 2 of 3 unique keys, giving 0.67, so the result is true.
    /// </summary>
    public static bool DoElementSetsHaveSignificantOverlap(HashSet<string> newElementIds,
        HashSet<string> existingElementIds)
    {
        if (!newElementIds.Any() || !existingElementIds.Any())
            return false;

        try
        {
            var commonElements = newElementIds.Intersect(existingElementIds).ToHashSet();
            var totalUniqueElements = newElementIds.Union(existingElementIds).ToHashSet();

            var overlapRatio = (double)commonElements.Count / totalUniqueElements.Count;
            var newToExistingRatio = newElementIds.Count > 0 ? (double)commonElements.Count / newElementIds.Count : 0;
            var existingToNewRatio = existingElementIds.Count > 0
                ? (double)commonElements.Count / existingElementIds.Count
                : 0;

            var newBaseIds = ExtractBaseElementIds(newElementIds);
            var existingBaseIds = ExtractBaseElementIds(existingElementIds);

            var baseCommonIds = new HashSet<string>();
            var baseOverlapRatio = 0.0;

            if (newBaseIds.Any() && existingBaseIds.Any())
            {
                baseCommonIds = newBaseIds.Intersect(existingBaseIds).ToHashSet();
                var baseTotalUniqueIds = newBaseIds.Union(existingBaseIds).ToHashSet();

                if (baseCommonIds.Any())
                {
                    baseOverlapRatio = (double)baseCommonIds.Count / baseTotalUniqueIds.Count;
                }
            }

            return overlapRatio >= 0.5 ||
                   newToExistingRatio >= 0.7 ||
                   existingToNewRatio >= 0.7 ||
                   baseOverlapRatio >= 0.5;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Strips the ":number" suffix so keys compare by element only; for example, "42:3" and "42:5"
    /// both become "42". Bare ids pass through unchanged, and empty strings are dropped.
    /// </summary>
    private static HashSet<string> ExtractBaseElementIds(HashSet<string> elementIds)
    {
        var baseIds = new HashSet<string>();

        foreach (var elementId in elementIds)
        {
            if (string.IsNullOrEmpty(elementId))
                continue;

            if (elementId.Contains(":"))
            {
                var parts = elementId.Split(':');
                if (parts.Length > 0 && !string.IsNullOrEmpty(parts[0]))
                    baseIds.Add(parts[0]);
            }
            else
            {
                baseIds.Add(elementId);
            }
        }

        return baseIds;
    }

    /// <summary>
    /// Among candidates parallel to the refinery line, keeps the one with the highest compatibility
    /// score. Ties keep the first candidate seen, and a score of 0 never wins. A best score under
    /// 0.4 returns null. A candidate that throws is skipped rather than ending the search.
    /// </summary>
    private static Dimension FindBestCompatibleDimensionForElements(View view, List<Dimension> existingDimensions,
        DimensionRefinery dimRefinery)
    {
        if (!existingDimensions.Any() || dimRefinery?.ElementsBeingDimensioned == null)
            return null;

        var newElementIds = ExtractElementIdsFromDimRefinery(view, dimRefinery);

        if (!newElementIds.Any())
            return null;

        Dimension bestMatch = null;
        var bestScore = 0.0;

        foreach (var existingDimension in existingDimensions)
        {
            try
            {
                if (!AreDimensionLinesCompatible(dimRefinery.Line, existingDimension.Curve as Line))
                    continue;

                var existingElementIds = ExtractElementIdsFromDimension(existingDimension);
                if (!existingElementIds.Any()) 
                    continue;

                var compatibilityScore = CalculateElementSetCompatibilityScore(newElementIds, existingElementIds);
                if (compatibilityScore > bestScore)
                {
                    bestScore = compatibilityScore;
                    bestMatch = existingDimension;
                }
            }
            catch
            {
                // Continue to next dimension
            }
        }

        return bestScore < 0.4 ? null : bestMatch;
    }

    /// <summary>
    /// Returns a score between 0 and 1, starting from the shared/unique ratio of base element ids.
    /// It adds 0.2 when the new set is larger and more than 80% of the existing full keys are
    /// shared. It adds 0.1 when the existing set is larger and more than 80% of the new keys are
    /// shared. At most one bonus applies, the total is capped at 1.0, and no shared base id gives
    /// 0. For example, base {10,11,12} against {10,11} is 0.67, plus 0.2 if both existing keys are
    /// shared, giving 0.87.
    /// </summary>
    public static double CalculateElementSetCompatibilityScore(HashSet<string> newElementIds,
        HashSet<string> existingElementIds)
    {
        if (!newElementIds.Any() || !existingElementIds.Any())
            return 0.0;

        try
        {
            var newBaseIds = ExtractBaseElementIds(newElementIds);
            var existingBaseIds = ExtractBaseElementIds(existingElementIds);

            var commonBaseIds = new HashSet<string>(newBaseIds.Intersect(existingBaseIds));
            var totalUniqueIds = new HashSet<string>(newBaseIds.Union(existingBaseIds));

            if (!commonBaseIds.Any())
                return 0.0;

            var baseCompatibility = (double)commonBaseIds.Count / totalUniqueIds.Count;

            var commonFullIds = new HashSet<string>(newElementIds.Intersect(existingElementIds));

            var specificityBonus = 0.0;
            if (newElementIds.Count > existingElementIds.Count &&
                (double)commonFullIds.Count / existingElementIds.Count > 0.8)
                specificityBonus = 0.2;

            var generalityBonus = 0.0;
            if (existingElementIds.Count > newElementIds.Count &&
                (double)commonFullIds.Count / newElementIds.Count > 0.8)
                generalityBonus = 0.1;

            return Math.Min(1.0, baseCompatibility + specificityBonus + generalityBonus);
        }
        catch
        {
            return 0.0;
        }
    }

    /// <summary>
    /// Only direction is tested. Collinearity and the distance between the lines are not checked,
    /// and a curve that is not a Line never counts as compatible.
    /// </summary>
    public static bool AreDimensionLinesCompatible(Line newLine, Line existingLine)
    {
        return newLine != null && existingLine != null && newLine.Direction.IsParallel(existingLine.Direction);
    }

    /// <summary>
    /// Replaces existingDimension with a new dimension over the merged references on a recomputed
    /// line, keeping its dimension type. Returns null when there are too few references or creation
    /// fails. Unless the option is GridOverall, it returns existingDimension unchanged when merging
    /// adds nothing. With combineReferences false, the refinery's references are used as they are
    /// and the old references are dropped.
    /// </summary>
    private static Dimension ModifyExistingDimensionWithElements(Document doc, Dimension existingDimension,
        DimensionRefinery dimRefinery, bool combineReferences = true)
    {
        if (existingDimension == null || dimRefinery?.References == null || dimRefinery.References.Size == 0)
            return null;

        try
        {
            var existingReferences = existingDimension.References;
            if (existingReferences == null)
                return null;

            var combinedReferences = dimRefinery.References;
            if (combineReferences)
            {
                combinedReferences = CreateIntelligentCombinedReferenceArray(doc, existingReferences,
                    dimRefinery.References);
            }

            // A dimension needs at least two references, so a result of one or none cannot be
            // created.
            if (combinedReferences == null || combinedReferences.Size <= 1)
                return null;

            // Merging only keeps or adds references, so a size no larger than the original means
            // every new reference was a duplicate. GridOverall is exempt because it is called
            // without merging and may replace the references with a smaller set.
            if (combinedReferences.Size <= existingReferences.Size && dimRefinery.Settings != null &&
                dimRefinery.Settings.DimensionOption != DimensionOption.GridOverall)
                return existingDimension;

            var optimalLine =
                CalculateOptimalDimensionLine(existingDimension.Curve as Line,
                    dimRefinery.Line, combinedReferences);
            if (optimalLine == null)
                return null;

            // The type and view are read before the delete, because the deleted element can no
            // longer be queried.
            var dimensionType = existingDimension.DimensionType;
            var view = existingDimension.View;

            // Delete and NewDimension both change the model, so the caller must have a transaction
            // open. The delete happens first. If NewDimension then fails or returns null, this
            // method returns null and the delete stands unless the caller rolls back.
            doc.Delete(existingDimension.Id);

            var newDimension = doc.Create.NewDimension(view, optimalLine, combinedReferences);
            if (newDimension == null || dimensionType == null) return null;

            newDimension.DimensionType = dimensionType;
            return newDimension;
        }
        catch (Exception e)
        {
            var tl = new TaskLog
            {
                ElementId = existingDimension?.Id?.ToString() ?? "Unknown",
                ElementName = "Element-based Dimension Modification",
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Failed,
                Notes = $"Failed to modify existing dimension with element analysis: {e.Message}"
            };

            CYROREXLogger.Log(tl);
            return null;
        }
    }

    /// <summary>
    /// Merges two reference arrays. All non-null existing references are kept, and each new
    /// reference that is not equivalent to an existing one is appended. The combined list is then
    /// sorted by position. New references are checked only against existing ones, not against each
    /// other. Returns null when both inputs are null, the result is empty, or an error occurs.
    /// </summary>
    private static ReferenceArray CreateIntelligentCombinedReferenceArray(Document doc,
        ReferenceArray existingReferences, ReferenceArray newReferences)
    {
        if (existingReferences == null && newReferences == null)
            return null;

        try
        {
            var existingRefsList = new List<Reference>();
            var newRefsList = new List<Reference>();

            if (existingReferences != null)
            {
                foreach (Reference reference in existingReferences)
                {
                    if (reference != null)
                        existingRefsList.Add(reference);
                }
            }

            if (newReferences != null)
            {
                foreach (Reference reference in newReferences)
                {
                    if (reference != null)
                        newRefsList.Add(reference);
                }
            }

            var uniqueNewReferences = new List<Reference>();

            foreach (var newRef in newRefsList)
            {
                var isDuplicate = false;

                foreach (var existingRef in existingRefsList)
                {
                    if (AreReferencesEquivalent(doc, existingRef, newRef))
                    {
                        isDuplicate = true;
                        break;
                    }
                }

                if (!isDuplicate)
                {
                    uniqueNewReferences.Add(newRef);
                }
            }

            var allReferences = new List<Reference>();
            allReferences.AddRange(existingRefsList);
            allReferences.AddRange(uniqueNewReferences);

            // Sorting after the merge hands NewDimension the references in position order rather
            // than in existing-then-new order.
            var sortedReferences = SortReferencesForDimension(allReferences);

            var combinedArray = new ReferenceArray();
            foreach (var reference in sortedReferences)
            {
                combinedArray.Append(reference);
            }

            return combinedArray.Size > 0 ? combinedArray : null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Two references can only match when they have the same ElementId. Instance representations
    /// are then reduced to "id:number" so different strings for the same instance reference compare
    /// equal, and other representations are compared whole. If conversion throws, the shared
    /// ElementId alone counts as a match.
    /// </summary>
    private static bool AreReferencesEquivalent(Document doc, Reference ref1, Reference ref2)
    {
        if (ref1 == null || ref2 == null) return false;

        try
        {
            if (ref1.ElementId != ref2.ElementId) return false;
            try
            {
                var stable1 = ref1.ConvertToStableRepresentation(doc);
                if (stable1.Contains("INSTANCE"))
                {
                    stable1 =
                        $"{ExtractElementIdFromStableRepresentation(ref1, ref1.ConvertToStableRepresentation(doc))}:{ExtractReferenceNumberFromStableRepresentation(stable1)}";
                }

                var stable2 = ref2.ConvertToStableRepresentation(doc);
                if (stable2.Contains("INSTANCE"))
                {
                    stable2 =
                        $"{ExtractElementIdFromStableRepresentation(ref2, ref2.ConvertToStableRepresentation(doc))}:{ExtractReferenceNumberFromStableRepresentation(stable2)}";
                }

                return stable1 == stable2;
            }
            catch
            {
                return ref1.ElementId == ref2.ElementId;
            }
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Orders references by X + Y of their element's location point or curve midpoint, looked up in
    /// RevitState.Document. That sum measures position along a diagonal, not along the dimension
    /// line. Elements with neither kind of location, or whose lookup fails, get key 0. OrderBy is
    /// stable, so equal keys keep merge order, and a failure of the whole sort returns the input
    /// list.
    /// </summary>
    private static List<Reference> SortReferencesForDimension(List<Reference> references)
    {
        try
        {
            return references.OrderBy(r =>
            {
                try
                {
                    // Get element location for sorting
                    var element = RevitState.Document.GetElement(r.ElementId);
                    if (element?.Location is LocationPoint locPoint)
                    {
                        return locPoint.Point.X + locPoint.Point.Y; // Simple sort by position
                    }

                    if (element?.Location is LocationCurve locCurve)
                    {
                        var midPoint = locCurve.Curve.Evaluate(0.5, true);
                        return midPoint.X + midPoint.Y;
                    }
                }
                catch
                {
                    // Ignore sorting errors
                }

                return 0.0;
            }).ToList();
        }
        catch
        {
            return references;
        }
    }

    /// <summary>
    /// Uses the existing line's direction and position and spans the references' projections onto
    /// that direction, padded by 2.0 model units at each end. With fewer than two located
    /// references, or on any error, the existing line is kept.
    /// </summary>
    private static Line CalculateOptimalDimensionLine(Line existingLine, Line newLine,
        ReferenceArray combinedReferences)
    {
        // A missing existing line falls back to the refinery line, and a missing refinery line
        // falls back to the existing one. Past these checks the refinery line plays no part in the
        // result.
        if (existingLine == null)
            return newLine;

        if (newLine == null)
            return existingLine;

        try
        {
            var dimensionDirection = existingLine.Direction;

            var referencePoints = new List<XYZ>();
            foreach (Reference reference in combinedReferences)
            {
                try
                {
                    var element = RevitState.Document.GetElement(reference.ElementId);
                    if (element?.Location is LocationPoint locPoint)
                    {
                        referencePoints.Add(locPoint.Point);
                    }
                    else if (element?.Location is LocationCurve locCurve)
                    {
                        var midPoint = locCurve.Curve.Evaluate(0.5, true);
                        referencePoints.Add(midPoint);
                    }
                }
                catch
                {
                    // Skip invalid references
                }
            }

            if (referencePoints.Count < 2)
                return existingLine;

            var perpendicularDir = dimensionDirection.CrossProduct(XYZ.BasisZ).Normalize();

            var minProjection = double.MaxValue;
            var maxProjection = double.MinValue;

            foreach (var point in referencePoints)
            {
                // Projecting onto the direction gives each point's position along the dimension
                // line. For example, with direction (1,0,0), points (1,2,0) and (9,5,0) project to
                // 1 and 9.
                var projection = point.DotProduct(dimensionDirection);
                minProjection = Math.Min(minProjection, projection);
                maxProjection = Math.Max(maxProjection, projection);
            }

            var offset = 2.0;

            // Subtracting the start point's component along the direction leaves a point on the
            // old line's track. For example, start (3,4,0) with direction (1,0,0) gives (0,4,0),
            // so the projections 1 and 9 with 2.0 padding yield a line from (-1,4,0) to (11,4,0).
            var basePoint = existingLine.GetEndPoint(0) -
                            existingLine.GetEndPoint(0).DotProduct(dimensionDirection) * dimensionDirection;
            var startPoint = basePoint + dimensionDirection * (minProjection - offset);
            var endPoint = basePoint + dimensionDirection * (maxProjection + offset);


            return Line.CreateBound(startPoint, endPoint);
        }
        catch
        {
            return existingLine;
        }
    }

    /// <summary>
    /// Handles the grid-overall path, using the first grid-only, parallel dimension that
    /// IsOverallDimension accepts. A pinned match is logged and returned with isPinned true,
    /// unedited. Otherwise the match is rebuilt from the refinery's references alone, without
    /// merging. No match or a failed rebuild gives (null, false, false).
    /// </summary>
    private static (Dimension, bool isModified, bool isPinned) TryReuseOverallGridDimension(Document doc, View view,
        DimensionRefinery dimRefinery, List<Dimension> dimensionsInView)
    {
        var existingDimension =
            FindExistingGridDimensionsForOverallConversion(doc, view, dimRefinery, dimensionsInView);
        if (existingDimension == null)
            return (null, false, false);

        if (existingDimension.Pinned)
        {
            var tl = new TaskLog
            {
                ElementId = view?.Id?.ToString() ?? "Unknown",
                ElementName = view?.Title ?? "Unknown View",
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Failed,
                Notes = "CYROREX tried to modify an existing dimension, but it was pinned."
            };

            CYROREXLogger.Log(tl);
            return (existingDimension, false, true);
        }

        var modifiedDimension = ModifyExistingDimensionWithElements(doc, existingDimension, dimRefinery, false);
        if (modifiedDimension == null)
            return (null, false, false);

        return (modifiedDimension, true, false);
    }

    /// <summary>
    /// Returns the first qualifying dimension in list order, so later matches are never considered.
    /// Errors are logged and give null.
    /// </summary>
    private static Dimension FindExistingGridDimensionsForOverallConversion(Document doc, View view,
        DimensionRefinery dimRefinery, List<Dimension> dimensionsInView)
    {
        try
        {
            var newElementIds = ExtractElementIdsFromDimRefinery(view, dimRefinery);
            if (!newElementIds.Any())
                return null;

            foreach (var dimension in dimensionsInView)
            {
                if (dimension == null || !dimension.IsValidObject || !IsGridDimension(doc, dimension) ||
                    !AreDimensionLinesCompatible(dimRefinery.Line, dimension.Curve as Line))
                    continue;

                var existingElementIds = ExtractElementIdsFromDimension(dimension);

                if (existingElementIds.Any() && IsOverallDimension(newElementIds, existingElementIds))
                    return dimension;
            }
        }
        catch (Exception e)
        {
            var tl = new TaskLog
            {
                ElementId = view?.Id?.ToString() ?? "Unknown",
                ElementName = view?.Title ?? "Unknown View",
                ElementAction = ElementAction.DimensionsCreated,
                Status = Status.Failed,
                Notes = $"Error finding existing grid dimensions for overall conversion: {e.Message}"
            };

            CYROREXLogger.Log(tl);
        }

        return null;
    }

    /// <summary>
    /// True only when every reference resolves to a Grid, either in the host document or, through a
    /// link instance, in the linked document. References with invalid ids count toward the total
    /// but not the grid count, so they make the result false.
    /// </summary>
    private static bool IsGridDimension(Document doc, Dimension dimension)
    {
        try
        {
            if (dimension?.References == null || dimension.References.Size == 0)
                return false;

            var gridReferenceCount = 0;
            var totalReferences = 0;

            foreach (Reference reference in dimension.References)
            {
                totalReferences++;

                if (reference?.ElementId != null && reference.ElementId != ElementId.InvalidElementId)
                {
                    var element = doc.GetElement(reference.ElementId);
                    if (element is Grid) gridReferenceCount++;
                    else if (element is RevitLinkInstance revitLink)
                    {
                        var linkedDoc = revitLink.GetLinkDocument();
                        if (linkedDoc != null && linkedDoc.GetElement(reference.LinkedElementId) is Grid)
                            gridReferenceCount++;
                    }
                }
            }

            return totalReferences > 0 && gridReferenceCount == totalReferences;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// The flags choose the rule. Section openings need exactly two existing keys, and curtain
    /// walls need at most five. Otherwise there must be exactly two existing keys sharing at least
    /// one key with the new set. The section flag is checked first, so it wins when both flags are
    /// set, and empty input on either side gives false.
    /// </summary>
    private static bool IsOverallDimension(HashSet<string> newElementIds, HashSet<string> existingElementIds, bool isCurtainWallOverall = false, bool isSectionOverall = false)
    {
        if (!newElementIds.Any() || !existingElementIds.Any())
            return false;

        try
        {
            if (isSectionOverall)
            {
                return  existingElementIds.Count == 2;
            }
            var hasCommonElements = newElementIds.Intersect(existingElementIds).Any();
            if (isCurtainWallOverall)
            {
                return existingElementIds.Count <= 5;
            }
            return existingElementIds.Count == 2 &&
                   hasCommonElements;
        }
        catch
        {
            return false;
        }
    }
}
