/*
 * Groups dimension refineries, family-instance reference lines, grids, location-curve elements and
 * DimElements into clusters that later become dimension strings in a Revit view. Most routines
 * work in two stages: they first bucket items by parallel or same direction, then split each
 * bucket by proximity or by alignment along a line perpendicular to that direction. Proximity is
 * found either by breadth-first connected components or by a greedy seed-and-collect scan.
 * Family-instance references are resolved to lines through FamilyInstanceReferenceExtractor, and
 * plan views fall back to lines built from the instance orientation. Every member is static and
 * keeps no state between calls, but several grouping routines empty the list they are given.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionRefineries;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Shared;

/// <summary>
/// Every member is static and none reads or writes inherited DimensionRefinery state, so callers
/// use the class only through its static grouping routines.
/// </summary>
public class DimensionRefineryGrouping : DimensionRefinery
{
    /// <summary>
    /// Greedy clustering: the first remaining refinery becomes a seed, and every other remaining
    /// refinery whose line direction passes DirectionsAreSimilar against the seed's direction joins
    /// its group. This repeats until nothing is left. Members are compared only with the seed,
    /// never with each other. Example: directions A(+X), B(+Y), C(+X) give seed A, the downward
    /// scan meets C then B, C matches, so the first group is [A, C]; then B seeds [B]. An empty
    /// list returns an empty result.
    /// </summary>
    public static List<List<DimensionRefinery>> GroupLinesByDirection(List<DimensionRefinery> dimensionRefineries)
    {
        var groupedLines = new List<List<DimensionRefinery>>();
        // Each pass removes at least its seed, so the loop always ends, and on return the caller's
        // list is empty; callers that need the original contents must pass a copy.
        while (dimensionRefineries.Count > 0)
        {
            var mainCurve = dimensionRefineries.FirstOrDefault().Line;
            var match = new List<DimensionRefinery>()
            {
                dimensionRefineries.FirstOrDefault()
            };
            // Removing the seed before the scan stops it from being compared with itself and from
            // entering a second group.
            dimensionRefineries.RemoveAt(0);
            var vector1 = mainCurve.Direction;
            // Walking indices downward lets RemoveAt drop a match without shifting entries still
            // to be visited; matches are therefore appended in reverse of their input order.
            for (int index = dimensionRefineries.Count - 1; index >= 0; index--)
            {
                var vector2 = dimensionRefineries.ElementAtOrDefault(index).Line.Direction;
                if (DimensionRefineryUtilities.DirectionsAreSimilar(vector1, vector2))
                {
                    match.Add(dimensionRefineries.ElementAtOrDefault(index));
                    dimensionRefineries.RemoveAt(index);
                }
            }
            groupedLines.Add(match);
        }
        return groupedLines;
    }

    /// <summary>
    /// Same seed-and-collect clustering as GroupLinesByDirection, using DirectionsAreParallel as
    /// the test. The input list is consumed in the same way, matches are appended in reverse input
    /// order, and each refinery lands in exactly one group, judged only against its seed's
    /// direction.
    /// </summary>
    public static List<List<DimensionRefinery>> GroupLinesByParallelDirection(List<DimensionRefinery> dimensionRefineries)
    {
        var groupedLines = new List<List<DimensionRefinery>>();
        while (dimensionRefineries.Count > 0)
        {
            var mainCurve = dimensionRefineries.FirstOrDefault().Line;
            var match = new List<DimensionRefinery>
            {
                dimensionRefineries.FirstOrDefault(),
            };
            dimensionRefineries.RemoveAt(0);
            var vector1 = mainCurve.Direction;
            for (int index = dimensionRefineries.Count - 1; index >= 0; index--)
            {
                var vector2 = dimensionRefineries.ElementAtOrDefault(index).Line.Direction;
                if (DimensionRefineryUtilities.DirectionsAreParallel(vector1, vector2))
                {
                    match.Add(dimensionRefineries.ElementAtOrDefault(index));
                    dimensionRefineries.RemoveAt(index);
                }
            }
            groupedLines.Add(match);
        }
        return groupedLines;
    }

    /// <summary>
    /// Splits one direction bucket into clusters of nearby lines. It sorts the lines, takes the
    /// first remaining line as a seed, and keeps sweeping the rest, adding any line that
    /// IsLineClose finds within 35.0 of any current member. Closeness is transitive, so A–B and B–C
    /// put A, B and C together even when A and C are far apart. The list must be non-empty, because
    /// the first element's line is read before any check. The caller's list is not modified,
    /// because the sorted copy replaces the local variable.
    /// </summary>
    public static List<List<DimensionRefinery>> GroupLinesByProximity(List<DimensionRefinery> directionList)
    {
        var groupedLines = new List<List<DimensionRefinery>>();
        // Only the first element's direction picks the sort key, which assumes the whole list
        // shares one direction. Non-horizontal buckets are ordered by descending lower Y: min Y
        // values 10 and 4 give keys -10 and -4, so the Y=10 line seeds first. Buckets parallel to
        // X are ordered by ascending lower X.
        directionList = !directionList.FirstOrDefault().Line.Direction.IsParallel(XYZ.BasisX)
            ? directionList.OrderBy(dr => -Math.Min(dr.Line.GetEndPoint(0).Y, dr.Line.GetEndPoint(1).Y)).ToList()
            : directionList.OrderBy(dr => Math.Min(dr.Line.GetEndPoint(0).X, dr.Line.GetEndPoint(1).X)).ToList();
        while (directionList.Count > 0)
        {
            var mainDimensionRefinery = directionList.FirstOrDefault();
            var group = new List<DimensionRefinery>() { mainDimensionRefinery };
            directionList.Remove(mainDimensionRefinery);
            bool newMatchFound;
            // A candidate may become close only after another candidate has joined, so the sweep
            // repeats until a full pass adds nothing.
            do
            {
                newMatchFound = false;
                // Reverse iteration keeps unvisited indices stable while matched candidates are
                // removed.
                for (int i = directionList.Count - 1; i >= 0; i--)
                {
                    var candidate = directionList[i];
                    // The 35.0 threshold is fixed here, not taken from user settings; each
                    // candidate is tested against every current group member.
                    if (group.Any(g => DimensionRefineryUtilities.IsLineClose(g.Line, candidate.Line, 35.0)))
                    {
                        group.Add(candidate);
                        directionList.RemoveAt(i);
                        newMatchFound = true;
                    }
                }
            } while (newMatchFound);
            groupedLines.Add(group);
        }
        return groupedLines;
    }

    /// <summary>
    /// Collects one representative point per model element and drops elements that have none, so
    /// they take part in no grouping option. It then dispatches on groupDimOption. The references
    /// list holds FamilyInstanceReferenceType values as integers, and customReferences names extra
    /// reference planes. An unrecognised option returns an empty list.
    /// </summary>
    public static IList<List<DimElement>> GroupFamilyInstancesInPlanView(
    View view,
    IList<ModelElement> columnsElements,
    DimensionGroupOption groupDimOption,
    List<int> references,
    double groupProximityDistance,
    double groupedDirectionToleranceDistance,
    List<string> customReferences)
    {
        IList<List<DimElement>> result = new List<List<DimElement>>();
        var columns = new List<(XYZ, ModelElement)>();
        foreach (var mel in columnsElements)
        {
            // The point travels with the element into the grouping helpers;
            // GetFamilyInstanceModelElementPoint returning null excludes the element entirely.
            var point = DimensionRefineryUtilities.GetFamilyInstanceModelElementPoint(mel);
            if (point != null)
                columns.Add((point, mel));
        }

        switch (groupDimOption)
        {
            case DimensionGroupOption.GroupByProximity:
                return GroupByProximityWithCustomReferences(view, columns, references, groupProximityDistance, customReferences);

            case DimensionGroupOption.GroupByDirection:
                return GroupByDirectionWithCustomReferences(view, columns, references, groupedDirectionToleranceDistance, customReferences);

            case DimensionGroupOption.GroupByProximityAndDirection:
                var finalCombinedGroups = new List<List<DimElement>>();
                // The combined option first clusters by proximity; each proximity cluster is then
                // refined by direction alignment, using the direction tolerance rather than the
                // proximity distance.
                var proximityGroups = GroupByProximityWithCustomReferences(view, columns, references, groupProximityDistance, customReferences);
                foreach (var group in proximityGroups)
                {
                    // A one-element cluster cannot be split further, so it is passed through
                    // without running direction grouping.
                    if (group.Count == 1)
                    {
                        finalCombinedGroups.Add(group);
                        continue;
                    }
                    // A cluster holds one DimElement per reference, so the same element can appear
                    // several times; keying by UniqueId keeps one point per element for
                    // re-extraction.
                    var representativePoints = new Dictionary<string, (XYZ point, ModelElement mel)>();
                    foreach (var dimElement in group)
                    {
                        var uniqueId = dimElement.ModelElement.Element.UniqueId;
                        if (!representativePoints.ContainsKey(uniqueId))
                        {
                            var point = DimensionRefineryUtilities.GetFamilyInstanceModelElementPoint(dimElement.ModelElement);
                            if (point != null)
                                representativePoints[uniqueId] = (point, dimElement.ModelElement);
                        }
                    }
                    var distinctColumns = representativePoints.Values.ToList();
                    // Direction grouping re-extracts every selected and custom reference of these
                    // elements, including references that the proximity step placed in other
                    // clusters.
                    var directionGroups = GroupByDirectionWithCustomReferences(view, distinctColumns, references, groupedDirectionToleranceDistance, customReferences);
                    var groupKeys = group.Select(d => (d.ModelElement.Element.UniqueId, d.FamilyInstanceReferenceType, d.CustomReferencePlaneName)).ToList();
                    foreach (var directionGroup in directionGroups)
                    {
                        // Keeping only DimElements whose (UniqueId, reference type, custom name)
                        // key is in this proximity cluster removes those foreign references.
                        // Example: element E has Left in cluster G1 and Right in G2; while G1 is
                        // processed, the direction groups hold both E-Left and E-Right, and the
                        // filter keeps only E-Left. Groups left empty by the filter are dropped.
                        var kept = directionGroup.Where(d => groupKeys.Contains((d.ModelElement.Element.UniqueId, d.FamilyInstanceReferenceType, d.CustomReferencePlaneName))).ToList();
                        if (kept.Any())
                            finalCombinedGroups.Add(kept);
                    }
                }
                return finalCombinedGroups;

            case DimensionGroupOption.IndividualDimensionsWithGroupedReferences:
                var result1 = new List<List<DimElement>>();
                foreach (var column in columns)
                {
                    var listOfPointAndElement = new List<(XYZ, ModelElement)>() { column };
                    // Each element is grouped on its own, so no group mixes elements; the fixed
                    // 20.0 tolerance merges that element's references whose midpoints lie within
                    // 20.0 of the seed's perpendicular line.
                    result1.AddRange(GroupByDirectionWithCustomReferences(view, listOfPointAndElement, references, 20.0, customReferences));
                }
                return result1;

            default:
                // Options not handled above, including IndividualDimension, yield no groups here.
                return result;
        }
    }

    /// <summary>
    /// Within each parallel-direction bucket, forms breadth-first connected components over
    /// reference-line midpoints. Two references link when their midpoints are at most
    /// groupProximityDistance apart, and links chain through intermediate members. Buckets are
    /// handled separately, so lines of different directions never share a group.
    /// </summary>
    private static IList<List<DimElement>> GroupByProximityWithCustomReferences(
  View view,
  List<(XYZ, ModelElement)> columns,
  List<int> references,
  double groupProximityDistance,
  List<string> customReferences)
    {
        var groupList = new List<List<DimElement>>();
        foreach (var kvp in GroupByFamilyReferenceSelectedWithCustom(view, columns, references, customReferences))
        {
            var linesAndColumns = kvp.Value;
            var visitedIndices = new HashSet<int>();
            for (int i = 0; i < linesAndColumns.Count; i++)
            {
                if (visitedIndices.Contains(i))
                    continue;
                var group = new List<DimElement>();
                var queue = new Queue<int>();
                queue.Enqueue(i);
                // An index is marked visited when it is enqueued rather than when it is dequeued,
                // so no index can enter the queue twice or appear in two groups.
                visitedIndices.Add(i);
                while (queue.Count > 0)
                {
                    int currentIndex = queue.Dequeue();
                    var currentTuple = linesAndColumns[currentIndex];
                    var dElement = new DimElement(currentTuple.Item2)
                    {
                        FamilyInstanceReferenceType = currentTuple.Item3,
                        ElementCurve = currentTuple.Item1
                    };
                    // The custom plane name is set only for custom references; standard references
                    // keep whatever default DimElement holds.
                    if (!string.IsNullOrWhiteSpace(currentTuple.Item4))
                        dElement.CustomReferencePlaneName = currentTuple.Item4;
                    group.Add(dElement);
                    // Evaluate with normalized parameter 0.5 gives the curve midpoint, which is
                    // the point used for every distance test in this search.
                    var currentMidPoint = currentTuple.Item1.Evaluate(0.5, true);
                    for (int j = 0; j < linesAndColumns.Count; j++)
                    {
                        if (visitedIndices.Contains(j) || i == j)
                            continue;
                        var candidateMidPoint = linesAndColumns[j].Item1.Evaluate(0.5, true);
                        // Example with groupProximityDistance 5: midpoints at x=0, 4 and 8 form
                        // one group, because 0 reaches 4 and 4 then reaches 8, although 0 and 8
                        // are 8 apart.
                        if (currentMidPoint.DistanceTo(candidateMidPoint) <= groupProximityDistance)
                        {
                            queue.Enqueue(j);
                            visitedIndices.Add(j);
                        }
                    }
                }
                groupList.Add(group);
            }
        }
        return groupList;
    }

    /// <summary>
    /// Within each parallel-direction bucket, builds groups of references that line up across that
    /// direction. The first unassigned reference is the seed, and an unbound line runs through its
    /// start point along the view-dependent perpendicular. Every other unassigned reference whose
    /// midpoint lies within groupProximityDistance of that line joins. Because each reference is
    /// measured only against the seed's line, groups are not transitive. Each bucket's groups are
    /// emitted largest first.
    /// </summary>
    private static IList<List<DimElement>> GroupByDirectionWithCustomReferences(
      View view,
      List<(XYZ, ModelElement)> pointAndColumns,
      List<int> references,
      double groupProximityDistance,
      List<string> customReferences)
    {
        IList<List<DimElement>> dimElements = new List<List<DimElement>>();
        foreach (var keyValuePair in GroupByFamilyReferenceSelectedWithCustom(view, pointAndColumns, references, customReferences))
        {
            var perpendicularLines = keyValuePair.Value.ToList();
            var groupedLines = new List<List<(Line lines, ModelElement mel, FamilyInstanceReferenceType familyType, string customRefName)>>();
            var lines = new HashSet<(Line, ModelElement, FamilyInstanceReferenceType, string)>();
            // Each pass assigns at least its seed, so the set of assigned tuples grows until it
            // covers the bucket.
            while (lines.Count < perpendicularLines.Count)
            {
                var localGroupList = new List<(Line noDoubleRef, ModelElement mel, FamilyInstanceReferenceType hostLoc, string customRefName)>();
                var sample = perpendicularLines.FirstOrDefault(t => !lines.Contains(t));
                var (line, columnModelElement, _, _) = sample;
                // FirstOrDefault returns an all-default tuple when every entry is assigned; null
                // line and element mark that case and stop the loop.
                if (line == null && columnModelElement == null)
                    break;
                localGroupList.Add(sample);
                var referenceLine = sample.noDoubleRef;
                var perpendicularDirection = DimensionRefineryUtilities.GetPerpendicularDirection(referenceLine.Direction, view);
                // The line through the seed's start point along the perpendicular direction is the
                // alignment axis; references whose midpoints sit on or near it share the same
                // offset along the bucket's direction.
                var perpendicularLocationPoint = Line.CreateUnbound(referenceLine.GetEndPoint(0), perpendicularDirection);
                foreach (var pLine in perpendicularLines)
                {
                    int num;
                    if (!lines.Contains(pLine))
                    {
                        var (current1, current2, current3, current4) = sample;
                        var (item1, item2, item3, item4) = pLine;
                        // num becomes 1 for already assigned tuples and for the seed itself, so
                        // only other unassigned references reach the distance test.
                        num = current1 == item1 && current2 == item2 && current3 == item3 && current4 == item4 ? 1 : 0;
                    }
                    else
                        num = 1;
                    if (num == 0)
                    {
                        var noDoubleRefGeometryObject = pLine.noDoubleRef;
                        // The distance is measured from the candidate's midpoint to the unbound
                        // axis, so the candidate's length and its position along the axis do not
                        // matter.
                        if (perpendicularLocationPoint.Distance(noDoubleRefGeometryObject.Evaluate(0.5, true)) <= groupProximityDistance)
                            localGroupList.Add(pLine);
                    }
                }
                // Marking every member as assigned only after the scan keeps this group's members
                // from being re-tested as candidates during the same pass.
                foreach (var tuple in localGroupList)
                    lines.Add(tuple);
                groupedLines.Add(localGroupList);
            }
            // Ordering by member count puts the largest aligned sets first within each direction
            // bucket.
            foreach (var localGroup in groupedLines.OrderByDescending(g => g.Count))
            {
                var innerList = new List<DimElement>();
                foreach (var (curve, modelElement, familyType, customRefName) in localGroup)
                {
                    var dimElement = new DimElement(modelElement)
                    {
                        FamilyInstanceReferenceType = familyType,
                        ElementCurve = curve
                    };
                    if (!string.IsNullOrWhiteSpace(customRefName))
                        dimElement.CustomReferencePlaneName = customRefName;
                    innerList.Add(dimElement);
                }
                dimElements.Add(innerList);
            }
        }
        return dimElements;
    }

    /// <summary>
    /// Resolves a line for each selected reference type and each named custom reference plane of
    /// every family instance, then buckets those lines by parallel direction. When the extractor
    /// yields no line for a standard reference, an orientation-based fallback line is used, and the
    /// reference is dropped only if that also fails. Custom planes are tagged WeakReference and
    /// carry their name, which later distinguishes them from standard references. Each dictionary
    /// key is the first normalized direction seen for its bucket.
    /// </summary>
    private static Dictionary<XYZ, List<(Line noDoubleRef, ModelElement mel, FamilyInstanceReferenceType hostLoc, string customRefName)>>
    GroupByFamilyReferenceSelectedWithCustom(
      View view,
      List<(XYZ, ModelElement)> pointAndModelElements,
      List<int> references,
      List<string> customReferences)
    {
        // The integers are cast to FamilyInstanceReferenceType without validation, so any integer
        // value is passed on to the extractor.
        var faRef = references.Select(x => (FamilyInstanceReferenceType)x).ToList();
        // When the list is null or holds only blank names, the custom reference pass is skipped
        // for every element.
        bool hasCustom = customReferences != null && customReferences.Any(n => !string.IsNullOrWhiteSpace(n));
        var linesAndReferences = new List<(Line noDoubleRef, ModelElement mel, FamilyInstanceReferenceType hostLoc, string customRefName)>();

        // Standard + custom ref planes.
        foreach (var (point, modelElement) in pointAndModelElements)
        {
            // Only FamilyInstance elements have family references; other elements contribute no
            // lines.
            if (!(modelElement.Element is FamilyInstance fi))
                continue;

            foreach (var familyInstanceReferenceType in faRef)
            {
                FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, modelElement, fi, familyInstanceReferenceType, out var lineFinal);
                // The fallback line runs from the element's representative point along its
                // orientation vector, so it keeps the reference in the right direction bucket.
                if (lineFinal == null)
                    lineFinal = CreateOrientationFallbackLine(modelElement, fi, familyInstanceReferenceType);
                if (lineFinal != null)
                    linesAndReferences.Add((lineFinal, modelElement, familyInstanceReferenceType, null));
            }

            // Append user-supplied custom reference planes that resolve to a valid line.
            if (hasCustom)
            {
                foreach (var customName in customReferences)
                {
                    if (string.IsNullOrWhiteSpace(customName))
                        continue;
                    FamilyInstanceReferenceExtractor.GetCustomReferencePlaneByName(view, modelElement, fi, customName, out var customLine);
                    // A custom name that resolves to no plane line on this instance is skipped, so
                    // each element may contribute a different number of custom references.
                    if (customLine != null)
                        linesAndReferences.Add((customLine, modelElement, FamilyInstanceReferenceType.WeakReference, customName));
                }
            }
        }

        // Group by normalized direction (handles +X / -X equivalently).
        var dictionary = new Dictionary<XYZ, List<(Line noDoubleRef, ModelElement mel, FamilyInstanceReferenceType hostLoc, string customRefName)>>();
        foreach (var item in linesAndReferences)
        {
            var direction = item.noDoubleRef.Direction.Normalize();
            bool matched = false;
            foreach (var key in dictionary.Keys.ToList())
            {
                // The first existing key parallel to the direction wins, so opposite lines share
                // the key of whichever direction was seen first.
                if (key.IsParallel(direction))
                {
                    dictionary[key].Add(item);
                    matched = true;
                    break;
                }
            }
            if (!matched)
                dictionary[direction] = [item];
        }
        return dictionary;
    }

    /// <summary>
    /// Same breadth-first midpoint-proximity grouping as GroupByProximityWithCustomReferences, but
    /// based on GroupByFamilyReferenceSelected. It therefore has no custom planes, no orientation
    /// fallback lines and no CustomReferencePlaneName.
    /// </summary>
    public static IList<List<DimElement>> GroupByProximity(View view, List<(XYZ, ModelElement)> columns, List<int> references, double groupProximityDistance)
    {
        var elementGroups = new List<List<DimElement>>();
        foreach (var keyValuePair in GroupByFamilyReferenceSelected(view, columns, references))
        {
            var linesAndColumns = keyValuePair.Value;
            var sharedPointReferences = new HashSet<int>();
            for (int index = 0; index < linesAndColumns.Count; ++index)
            {
                if (!sharedPointReferences.Contains(index))
                {
                    var facedByGrids = new List<DimElement>();
                    var vectorOfPoints = new Queue<int>();
                    vectorOfPoints.Enqueue(index);
                    sharedPointReferences.Add(index);
                    while (vectorOfPoints.Count > 0)
                    {
                        int num2 = vectorOfPoints.Dequeue();
                        var tuple = linesAndColumns[num2];
                        var (item1, modelElement, familyInstanceReferenceType) = tuple;
                        // The guard skips an all-default tuple; entries with a null line were
                        // already removed while the buckets were built.
                        if (item1 != null || modelElement != null || familyInstanceReferenceType != 0)
                        {
                            var dimElement = new DimElement(tuple.Item2)
                            {
                                FamilyInstanceReferenceType = tuple.Item3,
                                ElementCurve = tuple.Item1
                            };
                            facedByGrids.Add(dimElement);
                            var lineMidPoint = tuple.Item1.Evaluate(0.5, true);
                            for (int j = 0; j < linesAndColumns.Count; j++)
                            {
                                if (sharedPointReferences.Contains(j))
                                    continue;
                                if (index == j)
                                    continue;
                                // A candidate joins when its midpoint lies within
                                // groupProximityDistance of the dequeued member's midpoint, so
                                // chains link transitively.
                                if (lineMidPoint.DistanceTo(linesAndColumns[j].Item1.Evaluate(0.5, true)) <= groupProximityDistance)
                                {
                                    vectorOfPoints.Enqueue(j);
                                    sharedPointReferences.Add(j);
                                }
                            }
                        }
                    }
                    elementGroups.Add(facedByGrids);
                }
            }
        }
        return elementGroups;
    }

    /// <summary>
    /// Same seed-axis alignment grouping as GroupByDirectionWithCustomReferences, working on
    /// three-part tuples without custom reference names. Within each direction bucket, groups are
    /// emitted in descending size.
    /// </summary>
    public static IList<List<DimElement>> GroupByDirection(View view, List<(XYZ, ModelElement)> pointAndColumns, List<int> references, double groupProximityDistance)
    {
        IList<List<DimElement>> list = new List<List<DimElement>>();
        foreach (var keyValuePair in GroupByFamilyReferenceSelected(view, pointAndColumns, references))
        {
            var perpendicularLines = keyValuePair.Value.ToList();
            var groupedLines = new List<List<(Line lines, ModelElement mel, FamilyInstanceReferenceType hostLoc)>>();
            var lines = new HashSet<(Line, ModelElement, FamilyInstanceReferenceType)>();
            while (lines.Count < perpendicularLines.Count)
            {
                var localGroupList = new List<(Line noDoubleRef, ModelElement mel, FamilyInstanceReferenceType hostLoc)>();
                var tuple1 = perpendicularLines.FirstOrDefault(line => !lines.Contains(line));
                var (line, columnModelElement, referenceType) = tuple1;
                // The default tuple returned when nothing is left unassigned stops the loop.
                if (line == null && columnModelElement == null && referenceType == 0)
                    break;
                localGroupList.Add(tuple1);
                var referenceLine = tuple1.noDoubleRef;
                var perpendicularDirection = DimensionRefineryUtilities.GetPerpendicularDirection(referenceLine.Direction, view);
                var perpendicularLocationPoint = Line.CreateUnbound(referenceLine.GetEndPoint(0), perpendicularDirection);
                foreach (var perpendicularLine in perpendicularLines)
                {
                    bool flag;
                    if (!lines.Contains(perpendicularLine))
                    {
                        var (current, current1, current2) = tuple1;
                        var (item1, item2, item3) = perpendicularLine;
                        // flag is true for the seed itself and for tuples already assigned, and
                        // only the remaining tuples go through the distance check.
                        flag = current == item1 && current1 == item2 && current2 == item3;
                    }
                    else
                        flag = true;
                    if (!flag)
                    {
                        var noDoubleRefGeometryObject = perpendicularLine.noDoubleRef;
                        if (perpendicularLocationPoint.Distance(noDoubleRefGeometryObject.Evaluate(0.5, true)) <= groupProximityDistance)
                            localGroupList.Add(perpendicularLine);
                    }
                }
                foreach (var tuple2 in localGroupList)
                    lines.Add(tuple2);
                groupedLines.Add(localGroupList);
            }
            // Largest aligned groups come first within each bucket.
            foreach (var tupleList in groupedLines.OrderByDescending(g => g.Count).ToList())
            {
                var innerList = new List<DimElement>();
                foreach (var (curve, modelElement, familyType) in tupleList)
                {
                    var dimElement = new DimElement(modelElement)
                    {
                        FamilyInstanceReferenceType = familyType,
                        ElementCurve = curve
                    };
                    innerList.Add(dimElement);
                }
                list.Add(innerList);
            }
        }
        return list;
    }

    /// <summary>
    /// Builds groups of parallel grid bubble ends for grid dimensioning. Each local grid adds one
    /// entry per bubble end visible in the view, with End1 stored as the reversed curve. A linked
    /// grid always adds a single End0 entry. Entries are then clustered greedily by parallel
    /// direction, and only clusters of two or more are returned. When sameDirection is true,
    /// entries pointing opposite ways are kept apart.
    /// </summary>
    public static IList<List<(ModelElement, DatumEnds)>> GroupGridsByDirection(View view, IList<ModelElement> allElements, bool sameDirection = false)
    {
        IList<List<(ModelElement, DatumEnds)>> source = new List<List<(ModelElement, DatumEnds)>>();
        var datumsAdded = new List<string>();
        var validGrids = new List<(ModelElement modelElement, DatumEnds end, Curve curve, XYZ dir)>();
        foreach (var modelElement1 in allElements)
        {
            if (modelElement1.Element is not Grid grid)
                continue;
            // The view-specific grid curve is preferred, and the grid's own curve is the fallback;
            // grids with neither are skipped.
            var curve = CommandHelpers.GetGridCurveBasedOnModelElement(modelElement1, view) ?? grid.Curve;
            if (curve == null)
                continue;
            // A local grid whose bubbles are hidden at both ends adds no entries and so is never
            // grouped.
            if (!modelElement1.IsLinkedElement)
            {
                if (grid.IsBubbleVisibleInView(DatumEnds.End0, view))
                    validGrids.Add((modelElement1, DatumEnds.End0, curve, curve.Direction()));
                if (grid.IsBubbleVisibleInView(DatumEnds.End1, view))
                {
                    // The End1 entry keeps the reversed curve, so the two ends of one grid carry
                    // opposite directions, which matters when sameDirection is set.
                    var reversed = curve.CreateReversed();
                    validGrids.Add((modelElement1, DatumEnds.End1, reversed, reversed.Direction()));
                }
            }
            else
                validGrids.Add((modelElement1, DatumEnds.End0, curve, curve.Direction()));
        }
        for (int index1 = 0; index1 < validGrids.Count; index1++)
        {
            var (modelElement2, datumEnds1, _, direction1) = validGrids[index1];
            if (!(modelElement2.Element is Grid grid))
                continue;
            // The key combines UniqueId and the bubble end, plus the link document title for
            // linked grids, so grids from different links with equal UniqueIds stay distinct.
            string key = !modelElement2.IsLinkedElement ? $"{grid.UniqueId}@{datumEnds1}" : $"{grid.UniqueId}@{modelElement2.RevitLinkInstance?.Document?.Title}@{datumEnds1}";
            if (datumsAdded.Contains(key))
                continue;
            var list = new List<(ModelElement, DatumEnds)>()
            {
                (modelElement2, datumEnds1)
            };
            datumsAdded.Add(key);
            var direction2 = direction1;
            int index2 = 0;
            // index2 tracks the position of the current foreach item, so validGrids[index2] below
            // is that same item.
            foreach (var (modelElement3, datumEnds2, _, direction3) in validGrids)
            {
                if (index1 == index2)
                {
                    ++index2;
                }
                else
                {
                    // Non-parallel entries are skipped. With sameDirection, an entry whose dot
                    // product with the seed is zero or negative is also skipped; for example +X
                    // against -X gives -1, so the opposite bubble end stays out.
                    if (!direction3.IsParallel(direction2))
                        ++index2;
                    else if (sameDirection && direction2.DotProduct(direction3) <= 0.0)
                    {
                        ++index2;
                    }
                    else
                    {
                        var valueTuple2 = validGrids[index2];
                        ModelElement modelElement1 = null;
                        Grid datum = null;
                        // Match requires non-null element, curve and direction and a Grid element
                        // before the entry joins the group.
                        if (validGrids[index2] is { modelElement: not null, curve: not null, dir: not null } && (modelElement1 = valueTuple2.modelElement) != null && (datum = modelElement1.Element as Grid) != null)
                        {
                            string key1 = !modelElement3.IsLinkedElement ? $"{datum.UniqueId}@{datumEnds2}" : $"{datum.UniqueId}@{modelElement3.RevitLinkInstance?.Document?.Title}@{datumEnds2}";
                            // Recording the member's key stops it from seeding a later group of
                            // its own.
                            datumsAdded.Add(key1);
                            list.Add((modelElement1, datumEnds2));
                            ++index2;
                        }
                        else
                            ++index2;
                    }
                }
            }
            // A lone grid end cannot form a dimension between grids, so single-entry groups are
            // dropped.
            if (list.Count <= 1)
                continue;
            source.Add(list);
        }
        return source;
    }

    /// <summary>
    /// Resolves every selected reference type of each family instance to a line through the
    /// extractor, with no fallback and no custom planes. Lines that stay null are discarded, and
    /// the rest are bucketed by parallel direction under the first normalized direction seen. The
    /// input point is carried along in the intermediate list but is not part of the returned
    /// tuples.
    /// </summary>
    public static Dictionary<XYZ, List<(Line noDoubleRef, ModelElement mel, FamilyInstanceReferenceType hostLoc)>> GroupByFamilyReferenceSelected(
      View view, List<(XYZ, ModelElement)> pointAndModelElement, List<int> references)
    {
        var faRef = references.Select(x => (FamilyInstanceReferenceType)x).ToList();
        var pointAndRefs = new List<((XYZ, ModelElement), List<(FamilyInstanceReferenceType, Line)>)>();
        foreach (var (point, modelElement1) in pointAndModelElement)
        {
            var lineRef = new List<(FamilyInstanceReferenceType, Line)>();
            foreach (var familyInstanceReferenceType in faRef)
            {
                // Non-FamilyInstance elements add an empty reference list and so contribute
                // nothing.
                if (!(modelElement1.Element is FamilyInstance fi))
                    continue;
                FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, modelElement1, fi, familyInstanceReferenceType, out var lineFinal);
                // Unresolved references are stored with a null line here and filtered out in the
                // next pass.
                lineRef.Add((familyInstanceReferenceType, lineFinal));
            }
            pointAndRefs.Add(((point, modelElement1), lineRef));
        }

        var linesAndCwPoint = new List<(XYZ, (Line noDoubleRef, ModelElement mel, FamilyInstanceReferenceType hostLoc))>();
        foreach (var pointAndRef in pointAndRefs)
        {
            var (point, modelElement) = pointAndRef.Item1;
            var item2 = pointAndRef.Item2;
            foreach (var (familyInstanceReferenceType, noDoubleRef) in item2)
            {
                // Skipping null lines keeps Direction from being read on a missing line below.
                if (noDoubleRef == null)
                    continue;
                linesAndCwPoint.Add((point, (noDoubleRef, modelElement, familyInstanceReferenceType)));
            }
        }

        var dictionary = new Dictionary<XYZ, List<(Line noDoubleRef, ModelElement mel, FamilyInstanceReferenceType hostLoc)>>();
        foreach (var item in linesAndCwPoint)
        {
            var normalizedDirection = item.Item2.noDoubleRef.Direction.Normalize();

            // Find an existing key with a parallel direction
            XYZ matchingKey = default;
            var hasMatch = false;
            foreach (var existingKey in dictionary.Keys)
            {
                // The first parallel key wins, so opposite directions share a bucket.
                if (existingKey.IsParallel(normalizedDirection))
                {
                    matchingKey = existingKey;
                    hasMatch = true;
                    break;
                }
            }

            if (hasMatch)
            {
                dictionary[matchingKey].Add(item.Item2);
            }
            else
            {
                dictionary[normalizedDirection] = new List<(Line noDoubleRef, ModelElement mel, FamilyInstanceReferenceType hostLoc)>
                {
                    item.Item2
                };
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Assigns family instances with a point location to rooms. An instance belongs to a room when
    /// any of four probe points lies inside it: the location itself, 3.0 below it, or 2.0 along
    /// either side of its facing orientation. The side probes let an instance whose insertion point
    /// sits on or just outside a room boundary still match a room it faces. An instance can match
    /// several rooms, and every room is returned even when its list is empty.
    /// </summary>
    public static List<(Room room, List<DimElement> elements)> GroupElementsByRoom(IList<Element> roomsInView, IList<ModelElement> elements)
    {
        var room_element_list = new List<(Room, List<DimElement>)>();
        // The explicit Room cast in the foreach requires every element of roomsInView to be a
        // Room; any other element type throws InvalidCastException.
        foreach (Room room1 in roomsInView)
        {
            var elementsInRoom = new List<DimElement>();
            foreach (var modelelement in elements)
            {
                LocationPoint modelElementLocationPoint = null;
                if (modelelement.Element is FamilyInstance familyInstance1)
                {
                    modelElementLocationPoint = familyInstance1.Location as LocationPoint;
                    if (modelElementLocationPoint != null)
                    {
                        // The downward probe at 3.0 along negative Z tests a point below the
                        // insertion point.
                        var moveTest = XYZUtil.MovePointByVectorAndDistance(modelElementLocationPoint.Point, XYZ.BasisZ.Negate(), 3.0);
                        var orientationMinusTest =
                            XYZUtil.MovePointByVectorAndDistance(modelElementLocationPoint.Point, familyInstance1.FacingOrientation.Negate(), 2.0);
                        var orientationPlusTest =
                            XYZUtil.MovePointByVectorAndDistance(modelElementLocationPoint.Point, familyInstance1.FacingOrientation, 2.0);
                        // The stored point is flattened to Z=0, so later placement works in plan
                        // regardless of the instance's elevation.
                        if (room1.IsPointInRoom(moveTest) || room1.IsPointInRoom(modelElementLocationPoint.Point) || room1.IsPointInRoom(orientationMinusTest) || room1.IsPointInRoom(orientationPlusTest))
                            elementsInRoom.Add(new DimElement(modelelement, new XYZ(modelElementLocationPoint.Point.X, modelElementLocationPoint.Point.Y, 0)));
                    }
                }
            }
            room_element_list.Add((room1, elementsInRoom));
        }
        return room_element_list;
    }

    /// <summary>
    /// Builds one GroupDimensionRefinery per cluster. Refineries are first split by parallel
    /// direction and then by proximity, and each cluster is merged by CombineRefineries around a
    /// chosen base line. When no settings map is supplied, one with default settings for every
    /// refinery is created.
    /// </summary>
    public static List<GroupDimensionRefinery> GroupDimensionRefineriesWithGroupDimensionRefinery(List<DimensionRefinery> allDimensionRefineries, Dictionary<DimensionRefinery, ElementRefinerySettings> refinerySettingsMap = null)
    {
        // The default map must be built before the next call, because
        // GroupLinesByParallelDirection empties allDimensionRefineries.
        refinerySettingsMap ??= allDimensionRefineries.ToDictionary(r => r, r => ElementRefinerySettings.CreateDefault(r));
        var refineries = GroupLinesByParallelDirection(allDimensionRefineries);
        var linesGroupedByProximity = new List<List<DimensionRefinery>>();
        foreach (var directionList in refineries)
        {
            var groupedWrapped = GroupLinesByProximity(directionList);
            linesGroupedByProximity.AddRange(groupedWrapped);
        }
        var tempDimensionRefineries = new List<GroupDimensionRefinery>();
        foreach (var groupedRefinery in linesGroupedByProximity)
        {
            Line baseLine = null;
            // The base line comes from the first map entry, in map enumeration order, that belongs
            // to the cluster; with the default map this is in effect the earliest cluster member
            // in input order.
            foreach (var keyValuePair in refinerySettingsMap)
            {
                if (groupedRefinery.Contains(keyValuePair.Key))
                {
                    baseLine = keyValuePair.Key.Line;
                    break;
                }
            }
            // When a supplied map covers none of the cluster's refineries, the cluster's first
            // member supplies the base line; an empty cluster is skipped.
            if (baseLine == null)
                baseLine = groupedRefinery.FirstOrDefault()?.Line;
            if (baseLine == null)
                continue;
            var dimensionRefinery = GroupDimensionRefinery.CombineRefineries(baseLine, groupedRefinery, refinerySettingsMap);
            tempDimensionRefineries.Add(dimensionRefinery);
        }
        return tempDimensionRefineries;
    }

    /// <summary>
    /// Merges wall refineries that share a similar direction into one refinery per direction group.
    /// All dimensioned elements are pooled, and the line comes from GetFurthestLine over the
    /// group's lines. The input list is emptied by GroupLinesByDirection.
    /// </summary>
    public static List<DimensionRefinery> GroupDimensionRefineries(List<DimensionRefinery> allWallDimensionRefineries)
    {
        var dimensionRefineriesGroupedByCurvesLocation = GroupLinesByDirection(allWallDimensionRefineries);
        var refineries = new List<DimensionRefinery>();
        foreach (var wallRefineryGroup in dimensionRefineriesGroupedByCurvesLocation)
        {
            var elementsToDimension = new List<DimElement>();
            foreach (var wallDimensionRefinery in wallRefineryGroup)
            {
                // Elements are appended as they are, so an element dimensioned by several
                // refineries appears once per refinery.
                foreach (var tupletest in wallDimensionRefinery.ElementsBeingDimensioned)
                    elementsToDimension.Add(tupletest);
            }
            var furthestLine = DimensionRefineryUtilities.GetFurthestLine(wallRefineryGroup.Select(x => x.Line).ToList());
            refineries.Add(new DimensionRefinery(furthestLine, elementsToDimension));
        }
        return refineries;
    }

    /// <summary>
    /// Groups straight location-curve elements by parallel plan direction. Arcs and elements
    /// without a location curve are skipped. Single-slanted walls are counted, kept out of
    /// grouping, and reported in one warning log. Linked curves are first moved into
    /// current-document coordinates. Sloped curves are flattened onto a horizontal plane, and
    /// vertical or near-vertical ones are dropped. Clustering is greedy by seed, comparing
    /// directions rounded to four decimals.
    /// </summary>
    public static IList<List<ModelElement>> GroupLocationCurveElementsByDirection(View view, IList<ModelElement> elements)
    {
        var rotatedElementsClonedList = new List<List<ModelElement>>();
        var elementsFound = new List<(ModelElement element, XYZ direction)>();
        var logSlantedWallsFound = false;
        var logSlantedWallCount = 0;
        var logCategoryName = "";
        foreach (var modelElement in elements)
        {
            // The category name for the log comes from the first element that has a category.
            if (string.IsNullOrEmpty(logCategoryName) && modelElement.Element != null && modelElement.Element.Category != null)
                logCategoryName = modelElement.Element.Category.Name;
            if (!(modelElement.Element.Location is LocationCurve location1) || location1.Curve is Arc)
                continue;
            // Single-slanted walls are only counted; they reach neither grouping nor the result.
            if (modelElement.Element is Wall { CrossSection: WallCrossSection.SingleSlanted })
            {
                logSlantedWallsFound = true;
                ++logSlantedWallCount;
            }
            else
            {
                // Linked elements are grouped using their curve in current document coordinates
                var groupingCurve = location1.Curve;
                // Linked curves are transformed so their directions compare correctly with host
                // elements.
                if (modelElement.IsLinkedElement)
                    groupingCurve = CommandHelpers.TransformCurveToCurrentDocumentCoordinates(modelElement.RevitLinkInstance, location1.Curve);
                // Any nonzero Z component, however small, sends the curve through the flattening
                // path.
                if (groupingCurve.Direction().Z != 0.0)
                {
                    if (groupingCurve.Direction().IsParallel(XYZ.BasisZ))
                        continue;
                    var endPoint1 = groupingCurve.GetEndPoint(0);
                    // The three points share the start point's elevation, so the plane is
                    // horizontal at the start's height, and projecting both ends gives the plan
                    // footprint of the curve.
                    var oXyPlane = Plane.CreateByThreePoints(
                        endPoint1,
                        XYZUtil.MovePointByVectorAndDistance(endPoint1, XYZ.BasisX, 1.0),
                        XYZUtil.MovePointByVectorAndDistance(endPoint1, XYZ.BasisY, 1.0));
                    var end0Projection = oXyPlane.ProjectOnto(endPoint1);
                    var end1Projection = oXyPlane.ProjectOnto(groupingCurve.GetEndPoint(1));
                    // The unprojected start already lies on the plane, so this measures the plan
                    // length. Curves shorter in plan than the application's short curve tolerance
                    // are skipped, because Line.CreateBound rejects points that close.
                    if (endPoint1.DistanceTo(end1Projection) <= modelElement.Element.Document.Application.ShortCurveTolerance)
                        continue;
                    groupingCurve = Line.CreateBound(end0Projection, end1Projection);
                }
                elementsFound.Add((modelElement, groupingCurve.Direction()));
            }
        }
        var itemAdded = new List<string>();
        for (int index1 = 0; index1 < elementsFound.Count; ++index1)
        {
            var (modelElement, direction1) = elementsFound[index1];
            // Seeds are tracked by UniqueId, so an element already absorbed into a group is not
            // seeded again.
            if (itemAdded.Contains(modelElement.Element.UniqueId))
                continue;
            var list = new List<ModelElement>() { modelElement };
            itemAdded.Add(modelElement.Element.UniqueId);
            var direction2 = direction1;
            int index2 = 0;
            foreach (var (element, direction3) in elementsFound)
            {
                if (index1 == index2)
                {
                    ++index2;
                }
                else
                {
                    // Compare rounded directions
                    var roundedDir2 = new XYZ(
                        Math.Round(direction3.X, 4),
                        Math.Round(direction3.Y, 4),
                        Math.Round(direction3.Z, 4));
                    var roundedDirect1 = new XYZ(
                        Math.Round(direction2.X, 4),
                        Math.Round(direction2.Y, 4),
                        Math.Round(direction2.Z, 4));
                    if (!roundedDir2.IsParallel(roundedDirect1))
                    {
                        ++index2;
                    }
                    else
                    {
                        // index2 is the position of the current foreach item, so this is the
                        // matched element itself.
                        var wall = elementsFound[index2];
                        itemAdded.Add(wall.element.Element.UniqueId);
                        list.Add(wall.element);
                        ++index2;
                    }
                }
            }
            rotatedElementsClonedList.Add(list);
        }
        if (logSlantedWallsFound)
        {
            // One warning is logged per call and reports how many slanted walls were left out in
            // this view and category.
            var cyrorexLog = new TaskLog
            {
                ElementId = $"{view.Id} - {logCategoryName}",
                ElementName = view.Title + " - " + logCategoryName,
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = $"{logSlantedWallCount} Slanted walls cannot be dimensioned using CYROREX"
            };
            CYROREXLogger.Log(cyrorexLog);
        }
        return rotatedElementsClonedList;
    }

    /// <summary>
    /// Buckets refineries by exact orientation, so opposite directions stay apart. Each refinery
    /// carries the category id and DimensionOption from the settings map, or 0 and None when the
    /// map has no entry. refinerySettingsMap must not be null. Refineries or lines that are null
    /// are skipped.
    /// </summary>
    public static Dictionary<XYZ, List<(DimensionRefinery, int, DimensionOption)>> GroupDimensionRefineriesByNormalizedDirection(
        List<DimensionRefinery> allDimensionRefineries,
        Dictionary<DimensionRefinery, ElementRefinerySettings> refinerySettingsMap)
    {
        // Group by normalized direction (same orientation only)
        var directionGroups = new Dictionary<XYZ, List<(DimensionRefinery, int, DimensionOption)>>();

        foreach (var dimensionRefinery in allDimensionRefineries)
        {
            if (dimensionRefinery?.Line == null)
                continue;

            var direction = dimensionRefinery.Line.Direction.Normalize();
            // Rounding to four decimals and normalizing again stabilises the key, so nearly
            // identical directions compare equal within the dot-product test.
            var normalizedDirection = new XYZ(
                Math.Round(direction.X, 4),
                Math.Round(direction.Y, 4),
                Math.Round(direction.Z, 4))
                .Normalize();

            var categoryId = 0;
            var dimensionOption = DimensionOption.None;
            if (refinerySettingsMap.ContainsKey(dimensionRefinery))
            {
                var settings = refinerySettingsMap[dimensionRefinery];
                categoryId = settings.CategoryId;
                dimensionOption = settings.DimensionOption;
            }

            // Example: +X against an existing +X key gives a dot product of 1, a difference of 0
            // and a match; -X gives -1, a difference of 2, and starts its own key.
            XYZ matchingKey = null;
            foreach (var existingKey in directionGroups.Keys)
            {
                // Use dot product to check for same direction (not opposite)
                if (Math.Abs(normalizedDirection.DotProduct(existingKey) - 1.0) < 0.0001)
                {
                    matchingKey = existingKey;
                    break;
                }
            }

            if (matchingKey != null)
            {
                directionGroups[matchingKey].Add((dimensionRefinery, categoryId, dimensionOption));
            }
            else
            {
                directionGroups[normalizedDirection] = new List<(DimensionRefinery, int, DimensionOption)>
                {
                    (dimensionRefinery, categoryId, dimensionOption)
                };
            }
        }

        return directionGroups;
    }

    /// <summary>
    /// Groups the selected reference types of one family instance by the direction of their
    /// reference vectors, using the view-dependent parallel test. Each group is paired with its
    /// seed's vector. The result is null when no vector was found, or when any reference lacked a
    /// vector.
    /// </summary>
    public static List<(XYZ, List<FamilyInstanceReferenceType>)> GroupFamilyReferencesSelectedByDirection(View view, ModelElement modelElement, FamilyInstance familyInstance, List<FamilyInstanceReferenceType> referencesSelected)
    {
        var tupleList = new List<(XYZ, List<FamilyInstanceReferenceType>)>();
        var familyRefVectors = GetReferenceVectors(view, modelElement, familyInstance, referencesSelected);
        // The vectors must line up index by index with referencesSelected, and GetReferenceVectors
        // drops missing vectors, so a count mismatch means the indices no longer correspond.
        if (!familyRefVectors.Any() || !familyRefVectors.Count.Equals(referencesSelected.Count))
            return null;
        var groupedReferences = new List<int>();
        var index1 = 0;
        foreach (var faRef in referencesSelected)
        {
            // A reference already absorbed into an earlier group is skipped as a seed but still
            // advances index1 to stay aligned with the vectors.
            if (groupedReferences.Contains((int)faRef))
            {
                ++index1;
            }
            else
            {
                var references = new List<FamilyInstanceReferenceType>();
                references.Add(faRef);
                groupedReferences.Add((int)referencesSelected[index1]);
                var sampleVector = familyRefVectors[index1];
                int index2 = 0;
                foreach (var familyRefVector in familyRefVectors)
                {
                    if (index1 == index2)
                    {
                        ++index2;
                    }
                    else
                    {
                        // Each candidate is compared only with the seed's vector.
                        if (!AreVectorsParallelForView(familyRefVector, sampleVector, view))
                        {
                            ++index2;
                        }
                        else
                        {
                            groupedReferences.Add((int)referencesSelected[index2]);
                            references.Add(referencesSelected[index2]);
                            ++index2;
                        }
                    }
                }
                // The seed's vector stands for the whole group, and the seed itself is always its
                // first entry.
                tupleList.Add((sampleVector, references));
                ++index1;
            }
        }
        return tupleList;
    }

    /// <summary>
    /// Returns one vector per reference that yields one, in the order of referencesSelected.
    /// Elevation and section views use screen-based vectors. Plan views use the reference line
    /// direction or the orientation fallback. Other views use only the line direction and drop
    /// references without a line.
    /// </summary>
    private static List<XYZ> GetReferenceVectors(View view, ModelElement modelElement, FamilyInstance familyInstance, List<FamilyInstanceReferenceType> referencesSelected)
    {
        // Elevation and section views: use the screen-based reference vectors.
        if (view.ViewType == ViewType.Elevation || view.ViewType == ViewType.Section)
        {
            return referencesSelected
                .Select(f => GetElevationReferenceVector(view, modelElement, familyInstance, f))
                .Where(x => x is not null)
                .ToList();
        }

        // Other views: use the direction of the family reference line.
        bool isPlanView = view.ViewType == ViewType.FloorPlan || view.ViewType == ViewType.CeilingPlan
            || view.ViewType == ViewType.AreaPlan || view.ViewType == ViewType.EngineeringPlan;
        // Nulls are filtered out, so the returned list can be shorter than referencesSelected.
        return referencesSelected
            .Select(f =>
            {
                FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, modelElement, familyInstance, f, out var line);
                if (line != null)
                    return line.Direction;

                // For plan views, get reference vector based on familyInstance. If none, exclude from dimensioning
                return isPlanView
                    ? GetOrientationFallbackVector(familyInstance, f)
                    : null;
            })
            .Where(x => x is not null)
            .ToList();
    }

    /// <summary>
    ///     Returns the orientation vector for a family reference type based on the FamilyInstance's
    ///     facing orientation (or hand orientation when facing is not available), projected to the XY plane.
    ///     Left, center left/right and right references use the facing orientation; all other types use
    ///     the facing orientation rotated by 90 degrees. Returns null when no orientation is available.
    /// </summary>
    public static XYZ? GetOrientationFallbackVector(FamilyInstance familyInstance, FamilyInstanceReferenceType referenceType)
    {
        // A null or zero facing orientation falls back to HandOrientation.
        var baseOrientation = familyInstance.FacingOrientation;
        if (baseOrientation == null || baseOrientation.IsZeroLength())
            baseOrientation = familyInstance.HandOrientation;

        if (baseOrientation == null)
            return null;

        // Dropping Z keeps the vector in plan; a facing that is purely vertical flattens to zero
        // and returns null below.
        baseOrientation = new XYZ(baseOrientation.X, baseOrientation.Y, 0);
        if (baseOrientation.IsZeroLength())
            return null;
        baseOrientation = baseOrientation.Normalize();

        // Example: facing (0,1,3) flattens and normalizes to (0,1,0); Left, CenterLeftRight and
        // Right return (0,1,0), and every other type returns that vector turned a quarter turn in
        // the XY plane.
        switch (referenceType)
        {
            case FamilyInstanceReferenceType.Left:
            case FamilyInstanceReferenceType.CenterLeftRight:
            case FamilyInstanceReferenceType.Right:
                return baseOrientation;

            default:
                return XYZUtil.RotateUnitVector2D(baseOrientation, Math.PI / 2.0);
        }
    }

    /// <summary>
    /// Builds a substitute reference line of length 1.0 from the element's representative point
    /// along the orientation fallback vector. It returns null when either the vector or the point
    /// is missing. Only its direction, used for bucketing, and its midpoint at 0.5 along the
    /// vector, used for proximity and alignment, affect grouping.
    /// </summary>
    private static Line? CreateOrientationFallbackLine(ModelElement modelElement, FamilyInstance familyInstance, FamilyInstanceReferenceType referenceType)
    {
        var vector = GetOrientationFallbackVector(familyInstance, referenceType);
        if (vector == null)
            return null;

        var anchor = DimensionRefineryUtilities.GetFamilyInstanceModelElementPoint(modelElement);
        return anchor != null
            ? Line.CreateBound(
                anchor,
                XYZUtil.MovePointByVectorAndDistance(anchor, vector, 1.0))
            : null;
    }

    private static XYZ? GetElevationReferenceVector(View view, ModelElement modelElement, FamilyInstance familyInstance, FamilyInstanceReferenceType referenceType)
    {
        // Maps reference type to the screen-direction vector in elevation/section views so that
        // columns are grouped by screen position rather than by their rotation in plan.
        // Center front/back = Up | Center left/right = Right
        if (referenceType == FamilyInstanceReferenceType.CenterFrontBack)
        {
            return view.UpDirection;
        }
        if (referenceType == FamilyInstanceReferenceType.CenterLeftRight)
        {
            return view.RightDirection;
        }

        // Other reference types use the extracted line's direction projected onto the view plane.
        FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, modelElement, familyInstance, referenceType, out var line);
        if (line == null)
            return null;
        var lineDir = line.Direction;
        var viewDir1 = view.ViewDirection;
        // Subtracting the component along the view direction projects onto the view plane.
        // Example: view direction (0,-1,0) and line (0.6,0.8,0) give dot -0.8, and (0.6,0.8,0)
        // minus (0,0.8,0) is (0.6,0,0), which normalizes to (1,0,0). A line along the view
        // direction projects to zero and returns null.
        var vectorSquished = lineDir - lineDir.DotProduct(viewDir1) * viewDir1;
        return !vectorSquished.IsZeroLength() ? vectorSquished.Normalize() : null;
    }

    /// <summary>
    /// View-dependent parallel test. Null or zero vectors are never parallel. Plan views and any
    /// other view type use IsParallel. Elevation and section views accept an absolute cosine above
    /// 0.95, about 18 degrees either way, so slightly rotated columns still group on screen.
    /// </summary>
    private static bool AreVectorsParallelForView(XYZ vector1, XYZ vector2, View view)
    {
        if (vector1 == null || vector2 == null || vector1.IsZeroLength() || vector2.IsZeroLength())
            return false;
        if (view.ViewType == ViewType.FloorPlan || view.ViewType == ViewType.CeilingPlan || view.ViewType == ViewType.AreaPlan ||
            view.ViewType == ViewType.EngineeringPlan)
        {
            return vector1.IsParallel(vector2);
        }

        // Example in elevation: (1,0,0) and (0.96,0.28,0) have a dot product of 0.96, which is
        // above 0.95, so they count as parallel.
        return view.ViewType == ViewType.Elevation || view.ViewType == ViewType.Section
            ? Math.Abs(vector1.Normalize().DotProduct(vector2.Normalize())) > 0.95
            : vector1.IsParallel(vector2);
    }

    /// <summary>
    /// Builds the direction-and-proximity layout for dimensioning across categories. Every refinery
    /// is flattened into one list with settings derived from its category's grouped data, and the
    /// list is bucketed by exact orientation. When any refinery belongs to a family-instance
    /// category, opposite buckets are merged and each merged bucket is split by
    /// GroupLinesByProximity. Otherwise each orientation bucket becomes a single group. The
    /// family-instance branch then applies to every bucket, including those of other categories.
    /// </summary>
    public static Dictionary<XYZ, List<List<(DimensionRefinery, int, DimensionOption)>>> GroupRefineriesByDirectionAndProximity(
        Dictionary<(int, DimensionOption), List<DimensionRefinery>> allCategoryRefineries, List<DimensionElementData> groupedDimensionData)
    {
        var allDimensionRefineries = new List<DimensionRefinery>();
        var refinerySettingsMap = new Dictionary<DimensionRefinery, ElementRefinerySettings>();

        foreach (var categoryRefineries in allCategoryRefineries)
        {
            var (categoryId, dimOption) = categoryRefineries.Key;

            foreach (var refinery in categoryRefineries.Value)
            {
                allDimensionRefineries.Add(refinery);

                // Create a map from refinery to its correct settings
                var settings = groupedDimensionData.FirstOrDefault(d => d.Settings.CategoryId == categoryId);
                if (settings != null)
                {
                    var refinerySettings = ElementRefinerySettings.CreateFromCategorySettings(categoryId, settings.Settings, refinery);
                    // The DimensionOption from the dictionary key replaces whatever the category
                    // settings held.
                    refinerySettings.DimensionOption = dimOption;
                    refinerySettingsMap[refinery] = refinerySettings;
                }
            }
        }

        // Step 1: Group by normalized direction first
        var normalizedGroups = GroupDimensionRefineriesByNormalizedDirection(allDimensionRefineries, refinerySettingsMap);

        // Step 2: Organize by parallel lines and group them by proximity for family instance categories
        var refineries = new Dictionary<XYZ, List<List<(DimensionRefinery, int, DimensionOption)>>>();

        // Category ids are compared through Item2 of each tuple, which carries the id read from
        // the settings map.
        if (normalizedGroups.Values.SelectMany(categoryList => categoryList)
            .Any(tuple => CYROREXDimensions.FamilyInstanceCategoryInts.Contains(tuple.Item2)))
        {
            var allOrganizedRefineries = OrganizeRefineriesByParallelDirections(normalizedGroups);

            foreach (var keyValuePair in allOrganizedRefineries)
            {
                var currentDirection = keyValuePair.Key;
                var list = keyValuePair.Value;
                var allListClone = new List<(DimensionRefinery, int, DimensionOption)>(list);
                // Every merged bucket holds at least one refinery, which satisfies
                // GroupLinesByProximity's need for a non-empty list.
                var proximityGroups = GroupLinesByProximity(allListClone.Select(c => c.Item1).ToList());
                var tempList = new List<List<(DimensionRefinery, int, DimensionOption)>>();

                foreach (var groupedRefineries in proximityGroups)
                {
                    var localList = new List<(DimensionRefinery, int, DimensionOption)>();
                    foreach (var refinery in groupedRefineries)
                    {
                        // Refineries are matched back to their tuples by reference; the guard
                        // drops the all-default tuple that FirstOrDefault returns when no match
                        // exists.
                        var tuple = list.FirstOrDefault(c => c.Item1 == refinery);
                        var (valueTuple, i, dimensionOption) = tuple;
                        if (valueTuple != null || i != 0 || dimensionOption != default)
                        {
                            localList.Add(tuple);
                        }
                    }
                    // Proximity groups that map to no tuple are left out.
                    if (localList.Any())
                        tempList.Add(localList);
                }
                refineries[currentDirection] = tempList;
            }
        }
        else
        {
            // For non-column categories, wrap each group in a list for consistent structure
            foreach (var kvp in normalizedGroups)
            {
                var direction = kvp.Key;
                var lineGroup = kvp.Value;
                // Each orientation bucket is wrapped as one group, so the result has the same
                // nested shape as the family-instance branch.
                refineries[direction] = new List<List<(DimensionRefinery, int, DimensionOption)>> { lineGroup };
            }
        }

        return refineries;
    }

    /// <summary>
    ///     Groups dimension elements by their location proximity and parallel direction based on dimension group option and active tool
    ///     continuity filtering. This method applies filtering to check if lines are split or too close in active tool,
    ///     filtering out split/close lines that would create unwanted dimensions between fragmented/overlapping line segments
    ///     (common in imported CAD files like DWG/DGN where elements are often split at intersections causing overlapping or
    ///     nearly touching segments).
    /// </summary>
    /// <param name="dimElements">List of dimension elements to group</param>
    /// <param name="groupOption">The grouping method to apply</param>
    /// <param name="groupProximityDistance">Distance threshold for proximity grouping</param>
    /// <param name="groupedDirectionToleranceDistance">Distance tolerance for direction grouping</param>
    /// <param name="filterSplitElements">Whether to filter out split and close lines when in active tool context</param>
    /// <param name="splitFilterRatioDistance">Distance threshold for splitting filter between elements</param>
    /// <returns>List of groups, where each group contains (direction, list of elements in that group)</returns>
    public static List<(XYZ?, List<DimElement>)> GroupLinesBasedOnDimensionGroupOptionAndContinuity(
        List<DimElement> dimElements, DimensionGroupOption groupOption, double groupProximityDistance,
        double groupedDirectionToleranceDistance, bool filterSplitElements = true, double splitFilterRatioDistance = 1.0)
    {
        var groups = new List<(XYZ?, List<DimElement>)>();

        // Null or empty input returns an empty list rather than throwing.
        if (dimElements == null || !dimElements.Any())
            return groups;

        // Apply continuity filtering for active tool operations
        var elementsToProcess = dimElements;
        // Filtering runs separately inside each parallel-direction bucket, so only same-direction
        // segments are compared for splits or overlaps.
        if (filterSplitElements)
        {
            var elementsForDirectionGrouping1 = GroupElementsByParallelDirection(dimElements);

            // Apply filtering to each set of parallel elements
            elementsToProcess = new List<DimElement>();
            foreach (var directionGroup in elementsForDirectionGrouping1)
            {
                var checkedElements = new List<DimElement>();

                // Skip filtering if only one element
                if (directionGroup.Value.Count <= 1)
                {
                    checkedElements.AddRange(directionGroup.Value);
                    elementsToProcess.AddRange(checkedElements);
                    continue;
                }

                // Apply filtering to remove split/close elements
                var filteredElements = DimensionRefineryFilters.FilterOutSplitOrNearbyElements(directionGroup.Value, out _, splitFilterRatioDistance);

                checkedElements.AddRange(filteredElements);
                elementsToProcess.AddRange(checkedElements);
            }
        }

        // If filtering removed everything, no groups are produced.
        if (!elementsToProcess.Any())
            return groups;

        switch (groupOption)
        {
            case DimensionGroupOption.IndividualDimension:
                // No grouping - each line is its own group
                foreach (var element in elementsToProcess)
                {
                    // Direction comes from the curve projected to XY, and elements without a curve
                    // get a null direction.
                    var direction = element.ElementCurve != null ? GetLineDirectionInPlane(element) : (XYZ?)null;
                    groups.Add((direction, new List<DimElement> { element }));
                }
                break;

            case DimensionGroupOption.GroupByProximity:
                // Group by proximity
                groups = GroupDimElementsByProximity(elementsToProcess, groupProximityDistance);
                // Proximity groups come back already paired with their bucket direction.
                break;

            case DimensionGroupOption.GroupByDirection:
                // Group by direction within tolerance
                groups = GroupDimElementsByDirection(elementsToProcess, groupedDirectionToleranceDistance);
                break;

            case DimensionGroupOption.GroupByProximityAndDirection:
                // Combine both proximity and direction grouping
                var proximityGroups = GroupDimElementsByProximity(elementsToProcess, groupProximityDistance);
                foreach (var (proximityDirection, proximityElements) in proximityGroups)
                {
                    if (proximityElements.Count <= 1)
                    {
                        // A proximity group of one cannot be split by direction, so it is added
                        // directly.
                        groups.Add((proximityDirection, proximityElements));
                        continue;
                    }

                    // Apply direction grouping to proximity groups
                    var directionGroups = GroupDimElementsByDirection(proximityElements, groupedDirectionToleranceDistance);
                    groups.AddRange(directionGroups);
                }
                break;

            // Elements with a missing model element or Element are dropped only in this option,
            // and the rest are grouped per UniqueId.
            case DimensionGroupOption.IndividualDimensionsWithGroupedReferences:
                // Each element's references are grouped by direction separately
                var elementsGroupedByFamily =
                    elementsToProcess
                        .Where(e => e?.ModelElement?.Element != null)
                        .GroupBy(e => e.ModelElement.Element.UniqueId);
                foreach (var groupedByFamilyForElement in elementsGroupedByFamily)
                {
                    // The fixed tolerance of 20.0 aligns one element's references without mixing
                    // elements.
                    var directionGroups = GroupDimElementsByDirection(groupedByFamilyForElement.ToList(), 20.0);
                    groups.AddRange(directionGroups);
                }
                break;

            default:
                // Default case - each line is its own group
                foreach (var element in elementsToProcess)
                {
                    var elementCurve = element.ElementCurve;
                    // Unlike the IndividualDimension case, this uses the unprojected curve
                    // direction.
                    var direction = elementCurve != null ? elementCurve.Direction() : (XYZ?)null;
                    groups.Add((direction, new List<DimElement> { element }));
                }
                break;
        }

        return groups;
    }

    /// <summary>
    ///     Groups dimension elements by their parallel direction
    /// </summary>
    private static Dictionary<XYZ, List<DimElement>> GroupElementsByParallelDirection(List<DimElement> dimElements)
    {
        // Point-only elements share the zero-vector bucket, and every curve-bearing element goes
        // to the first bucket whose key is parallel to its direction.
        var groups = new Dictionary<XYZ, List<DimElement>>();

        foreach (var element in dimElements)
        {
            // Handle null ElementCurve (Point References without End Point References)
            if (element.ElementCurve == null)
            {
                // Put point-only elements in a special "no direction" group
                var noDirectionKey = XYZ.Zero;
                if (!groups.ContainsKey(noDirectionKey))
                {
                    groups[noDirectionKey] = new List<DimElement>();
                }
                groups[noDirectionKey].Add(element);
                continue;
            }

            var direction = element.ElementCurve.Direction().Normalize();

            // Check if this is a FabricationPart
            if (element.ModelElement.Element is FabricationPart && !element.ElementCurve.Direction().IsParallel(XYZ.BasisZ))
            {
                // Non-vertical fabrication parts use their plan direction, so a sloped run such as
                // (0.8,0,0.6) groups with horizontal (1,0,0) parts.
                direction = GetLineDirectionInPlane(element);
            }

            // Find existing group with parallel direction
            bool foundGroup = false;
            // The zero key is skipped in the parallel test, and the first parallel key wins, so
            // opposite directions share a bucket.
            foreach (var key in groups.Keys.ToList())
            {
                // Skip zero vector keys when checking for parallel directions
                if (!key.IsZeroLength() && key.IsParallel(direction))
                {
                    groups[key].Add(element);
                    foundGroup = true;
                    break;
                }
            }

            if (!foundGroup)
            {
                // A new bucket is keyed by the first element's direction, which may be the
                // projected one for fabrication parts.
                groups[direction] = new List<DimElement> { element };
            }
        }

        return groups;
    }

    /// <summary>
    ///     Gets the line direction projected to XY plane (removes Z component)
    /// </summary>
    private static XYZ GetLineDirectionInPlane(DimElement dimElement)
    {
        // Both ends lose their Z value before the direction is taken. Example: a curve from
        // (0,0,0) to (3,0,4) yields the direction of (3,0,0).
        var startPoint = new XYZ(dimElement.ElementCurve.GetEndPoint(0).X, dimElement.ElementCurve.GetEndPoint(0).Y, 0);
        var endPoint = new XYZ(dimElement.ElementCurve.GetEndPoint(1).X, dimElement.ElementCurve.GetEndPoint(1).Y, 0);

        // Project both points to XY plane and calculate direction
        return XYZUtil.FindDirection(
            new XYZ(startPoint.X, startPoint.Y, 0),
            new XYZ(endPoint.X, endPoint.Y, 0)
        );
    }

    /// <summary>
    ///     Groups parallel dimension elements whose end points lie within the proximity distance of each other
    /// </summary>
    private static List<(XYZ, List<DimElement>)> GroupDimElementsByProximity(List<DimElement> dimElements, double proximityDistance)
    {
        var groups = new List<(XYZ, List<DimElement>)>();

        // Buckets are processed independently, so only parallel elements can share a proximity
        // group.
        foreach (var parallelGroup in GroupElementsByParallelDirection(dimElements))
        {
            var direction = parallelGroup.Key;
            var elementsInGroup = parallelGroup.Value;

            // Single-element groups are added as they are
            if (elementsInGroup.Count <= 1)
            {
                groups.Add((direction, elementsInGroup));
                continue;
            }

            // This is a breadth-first connected-components search; indices are marked visited when
            // enqueued, so each element joins exactly one group.
            var visitedIndices = new HashSet<int>();
            for (int i = 0; i < elementsInGroup.Count; i++)
            {
                if (visitedIndices.Contains(i))
                    continue;

                var group = new List<DimElement>();
                var queue = new Queue<int>();
                queue.Enqueue(i);
                visitedIndices.Add(i);

                while (queue.Count > 0)
                {
                    var current = elementsInGroup[queue.Dequeue()];
                    group.Add(current);

                    var currentEndPoints = GetDimElementEndPoints(current);
                    // An element with no end points stays in the group it started, but it cannot
                    // pull in others.
                    if (!currentEndPoints.Any())
                        continue;

                    for (int j = 0; j < elementsInGroup.Count; j++)
                    {
                        if (visitedIndices.Contains(j))
                            continue;

                        // Any pair of end points close enough joins the candidate to the group
                        var candidateEndPoints = GetDimElementEndPoints(elementsInGroup[j]);
                        // Example with proximityDistance 0.5: segments (0,0)-(5,0) and
                        // (5.2,0)-(9,0) have ends 0.2 apart, so they join; chaining continues
                        // through each new member's ends.
                        if (currentEndPoints.Any(p => candidateEndPoints.Any(c => p.DistanceTo(c) <= proximityDistance)))
                        {
                            queue.Enqueue(j);
                            visitedIndices.Add(j);
                        }
                    }
                }

                groups.Add((direction, group));
            }
        }

        return groups;
    }

    /// <summary>
    ///     Gets the end points of a DimElement (curve ends, end point reference line ends or its point)
    /// </summary>
    private static List<XYZ> GetDimElementEndPoints(DimElement dimElement)
    {
        // Null input gives an empty list.
        var endPoints = new List<XYZ>();
        if (dimElement == null)
            return endPoints;

        // The sources are checked in order: element curve, then the end-point reference line, then
        // the single element point; the first one present is used alone.
        if (dimElement.ElementCurve != null)
        {
            endPoints.Add(dimElement.ElementCurve.GetEndPoint(0));
            endPoints.Add(dimElement.ElementCurve.GetEndPoint(1));
            return endPoints;
        }
        if (dimElement.LineWithEndPointReferences != null)
        {
            endPoints.Add(dimElement.LineWithEndPointReferences.GetEndPoint(0));
            endPoints.Add(dimElement.LineWithEndPointReferences.GetEndPoint(1));
            return endPoints;
        }
        if (dimElement.ElementPoint != null)
        {
            endPoints.Add(dimElement.ElementPoint);
        }
        return endPoints;
    }

    /// <summary>
    ///     Groups dimension elements by direction - lines that exist anywhere along the same direction line will be grouped together.
    /// </summary>
    private static List<(XYZ, List<DimElement>)> GroupDimElementsByDirection(List<DimElement> dimElements, double directionToleranceDistance)
    {
        // Within each parallel bucket, elements are grouped when their midpoints lie on a common
        // line perpendicular to the bucket direction, meaning they sit at the same position along
        // that direction. Each seed's perpendicular line is compared only with unprocessed
        // elements, so grouping is not transitive.
        var groups = new List<(XYZ, List<DimElement>)>();
        var parallelGroups = GroupElementsByParallelDirection(dimElements);

        foreach (var parallelGroup in parallelGroups)
        {
            var direction = parallelGroup.Key;
            var elementsInGroup = parallelGroup.Value;

            // Single-element groups are added as they are
            if (elementsInGroup.Count <= 1)
            {
                groups.Add((direction, elementsInGroup));
                continue;
            }

            // Group by direction line similarity
            var directionGroupsList = new List<List<DimElement>>();
            // An element is marked processed as soon as it seeds or joins a group, so it appears
            // in at most one group.
            var processedElements = new HashSet<DimElement>();

            foreach (var element in elementsInGroup)
            {
                if (processedElements.Contains(element)) continue;

                var elementGroup = new List<DimElement> { element };
                processedElements.Add(element);

                // Get element's midpoint
                var elementMidPoint = GetDimElementMidPoint(element);
                // An element without a midpoint is marked processed but added to no group, so it
                // is missing from the result.
                if (elementMidPoint == null) continue;

                // Point-only elements have no direction to align along, so each stays on its own
                if (direction.IsZeroLength())
                {
                    directionGroupsList.Add(elementGroup);
                    continue;
                }

                // Create a line in the direction of grouping
                var directionLine = Line.CreateUnbound(elementMidPoint,
                    new XYZ(-direction.Y, direction.X, 0).Normalize());

                // Check all unprocessed elements to see if they fall within tolerance distance of this direction line
                foreach (var otherElement in elementsInGroup)
                {
                    if (processedElements.Contains(otherElement)) continue;

                    var otherMidPoint = GetDimElementMidPoint(otherElement);
                    if (otherMidPoint == null) continue;

                    // Check if other element's midpoint is within tolerance distance of the direction line
                    var distanceToLine = directionLine.Distance(otherMidPoint);
                    // The line through the seed midpoint runs along (-Y, X, 0), the plan
                    // perpendicular of the direction. Example: direction (1,0,0) gives a line
                    // along (0,1,0) through seed midpoint (2,3); a midpoint at (2.4,7) is 0.4 away
                    // and joins at tolerance 0.5.
                    if (distanceToLine <= directionToleranceDistance)
                    {
                        elementGroup.Add(otherElement);
                        processedElements.Add(otherElement);
                    }
                }

                directionGroupsList.Add(elementGroup);
            }

            // Add all direction groups found within this parallel group
            foreach (var directionGroup in directionGroupsList)
            {
                groups.Add((direction, directionGroup));
            }
        }

        return groups;
    }
    /// <summary>
    ///     Gets the midpoint of a DimElement
    /// </summary>
    private static XYZ GetDimElementMidPoint(DimElement dimElement)
    {
        // The priority order differs from GetDimElementEndPoints: curve midpoint first, then the
        // element point, then the midpoint of the end-point reference line.
        if (dimElement == null) return null;

        if (dimElement.ElementCurve != null)
        {
            return dimElement.ElementCurve.Evaluate(0.5, true);
        }
        if (dimElement.ElementPoint != null)
        {
            return dimElement.ElementPoint;
        }
        if (dimElement.LineWithEndPointReferences != null)
        {
            return dimElement.LineWithEndPointReferences.Evaluate(0.5, true);
        }
        return null;
    }

    /// <summary>
    ///     Calculates the average midpoint of all dimension elements for dimension line placement
    /// </summary>
    /// <param name="dimElements">List of dimension elements to calculate midpoint from</param>
    /// <returns>Average midpoint of all elements, or XYZ.Zero if no elements have valid points</returns>
    public static XYZ CalculateGroupMidpoint(List<DimElement> dimElements)
    {
        // An empty list and a list whose elements all lack midpoints both return XYZ.Zero, so
        // callers cannot tell these cases apart from a real origin midpoint.
        if (dimElements == null || !dimElements.Any())
            return XYZ.Zero;

        var midPoints = new List<XYZ>();

        foreach (var dimElement in dimElements)
        {
            var elementMidPoint = GetDimElementMidPoint(dimElement);
            if (elementMidPoint != null)
            {
                midPoints.Add(elementMidPoint);
            }
        }

        // Only elements that yield a midpoint contribute to the average.
        if (midPoints.Any())
        {
            return DimensionRefineryUtilities.CalculateAveragePoint(midPoints);
        }

        return XYZ.Zero;
    }


    /// <summary>
    /// Merges orientation buckets whose directions are parallel, opposite ones included, under the
    /// first key met in enumeration order. Example: keys +X, +Y, -X give +X holding the +X and -X
    /// refineries, and +Y holding its own.
    /// </summary>
    private static Dictionary<XYZ, List<(DimensionRefinery, int, DimensionOption)>> OrganizeRefineriesByParallelDirections(
        Dictionary<XYZ, List<(DimensionRefinery, int, DimensionOption)>> groupedRefineries)
    {
        var result = new Dictionary<XYZ, List<(DimensionRefinery, int, DimensionOption)>>();
        var processedGroups = new List<XYZ>();

        foreach (var kvp in groupedRefineries)
        {
            var currentDirection = kvp.Key;
            var refineries = kvp.Value;

            // Skip if this direction has already been processed as part of another group
            if (processedGroups.Any(d => DimensionRefineryUtilities.DirectionsAreParallel(d, currentDirection)))
                continue;

            // The current key always leads the list of directions, and its refineries come first
            // in the merged list.
            var parallelDirections = new List<XYZ> { currentDirection };
            var combinedRefineries = new List<(DimensionRefinery, int, DimensionOption)>(refineries);

            // Find all parallel directions and their refineries (including opposite directions)
            foreach (var otherKvp in groupedRefineries)
            {
                var otherDirection = otherKvp.Key;

                // The key's own bucket is already in the merged list, so it is skipped to avoid
                // adding it twice.
                if (currentDirection.Equals(otherDirection)) continue; // Skip the same direction
                if (processedGroups.Any(d => DimensionRefineryUtilities.DirectionsAreParallel(d, otherDirection))) continue; // Skip already processed directions

                // Add parallel directions (including opposite direction)
                if (DimensionRefineryUtilities.DirectionsAreParallel(currentDirection, otherDirection))
                {
                    parallelDirections.Add(otherDirection);
                    combinedRefineries.AddRange(otherKvp.Value);
                }
            }

            // Store all parallel directions and combined refineries under the main direction
            result[currentDirection] = combinedRefineries;
            // Recording every merged direction stops later parallel keys from starting their own
            // entry.
            processedGroups.AddRange(parallelDirections);
        }

        return result;
    }

    /// <summary>
    ///     Removes elements that have the same perpendicular distance from their shared direction line.
    ///     Keeps only one element per perpendicular distance position to avoid duplicate-position dimensions.
    /// </summary>
    /// <param name="dimElements">List of dimension elements to filter</param>
    /// <param name="dimensionDirection">The direction of the dimension line (used to calculate perpendicular distance)</param>
    /// <param name="referencePoint">The point the distances are measured from</param>
    /// <param name="tolerance">Tolerance for considering distances as equal (default = 0.01 feet)</param>
    /// <returns>Filtered list with unique perpendicular distances</returns>
    public static List<DimElement> RemoveElementsWithSamePerpendicularDistance(
        List<DimElement> dimElements,
        XYZ dimensionDirection,
        XYZ referencePoint,
        double tolerance = 0.01)
    {
        // With zero or one element there is nothing to deduplicate; a null list becomes an empty
        // list.
        if (dimElements == null || dimElements.Count <= 1)
            return dimElements ?? new List<DimElement>();

        // Without a usable direction, positions cannot be measured, so the input is returned
        // unchanged.
        if (dimensionDirection == null || dimensionDirection.IsZeroLength())
            return dimElements;

        // Calculate the perpendicular direction for comparison
        var perpendicularDirection = XYZUtil.RotateUnitVector2D(dimensionDirection.Normalize(), -Math.PI / 2.0);

        // Group by perpendicular distance from the direction line
        var distanceGroups = new List<(DimElement element, double distance)>();

        // Create a reference plane along the dimension direction at the reference point
        var directionPlane = Plane.CreateByThreePoints(
            referencePoint,
            XYZUtil.MovePointByVectorAndDistance(referencePoint, XYZ.BasisZ, 1.0), // Z direction
            XYZUtil.MovePointByVectorAndDistance(referencePoint, perpendicularDirection, 1.0)); // Perpendicular direction

        // The plane passes through the reference point and contains Z and the perpendicular, so
        // its normal lies along the plan dimension direction and SignedDistanceTo gives each
        // element's offset along the dimension line.
        foreach (var element in dimElements)
        {
            var elementRefPoint = GetDimElementReferencePoint(element);
            if (elementRefPoint == null)
                continue;

            // Calculate projected perpendicular distance from the reference point
            var perpendicularDistance = Math.Round(directionPlane.SignedDistanceTo(elementRefPoint), 4);

            // Elements without a reference point were skipped above, so they are dropped from the
            // result; distances are rounded to four decimals.
            distanceGroups.Add((element, perpendicularDistance));
        }

        // Keep only one element per distinct perpendicular distance (position)
        var filteredElements = new List<DimElement>();
        var usedDistances = new HashSet<double>();

        // Results come back sorted by offset, not in input order. Example with direction (1,0,0)
        // from the origin: points at x=2, 2.005 and 3 keep 2 and 3, because 2.005 is within 0.01
        // of 2.
        foreach (var (element, distance) in distanceGroups.OrderBy(e => e.distance).ToList())
        {
            // Each offset is checked against every kept offset, so the smallest of a cluster of
            // near-equal offsets survives.
            if (usedDistances.Any(d => Math.Abs(d - distance) <= tolerance))
                continue;

            filteredElements.Add(element);
            usedDistances.Add(distance);
        }

        return filteredElements;
    }

    /// <summary>
    ///     Overload: Removes elements that have the same perpendicular distance.
    ///     Uses the first element that has a reference point as the reference point.
    /// </summary>
    public static List<DimElement> RemoveElementsWithSamePerpendicularDistance(
        List<DimElement> dimElements,
        XYZ dimensionDirection,
        double tolerance = 0.01)
    {
        // The same edge cases as the main overload apply before a reference point is chosen.
        if (dimElements == null || dimElements.Count <= 1)
            return dimElements ?? new List<DimElement>();

        // Find the first element with a reference point
        XYZ referencePoint = null;
        // The first element, in list order, that yields a reference point sets the origin for all
        // offsets.
        foreach (var element in dimElements)
        {
            referencePoint = GetDimElementReferencePoint(element);
            if (referencePoint != null)
                break;
        }

        if (referencePoint != null)
            return RemoveElementsWithSamePerpendicularDistance(dimElements, dimensionDirection, referencePoint, tolerance);

        // When no element yields a point, the list is returned unchanged.
        return dimElements;
    }

    /// <summary>
    ///     Gets the reference point for a DimElement. Checks PointWithReference first, then falls back to midpoint.
    /// </summary>
    private static XYZ GetDimElementReferencePoint(DimElement dimElement)
    {
        // Precedence order: the PointWithReference coordinate, then ElementPoint, then the curve
        // midpoint, then the midpoint of the end-point reference line; null when none exists.
        if (dimElement == null)
            return null;

        if (dimElement.PointWithReference != null)
            return dimElement.PointWithReference.Coord;

        if (dimElement.ElementPoint != null)
            return dimElement.ElementPoint;

        if (dimElement.ElementCurve != null)
            return dimElement.ElementCurve.Evaluate(0.5, true);

        if (dimElement.LineWithEndPointReferences != null)
            return dimElement.LineWithEndPointReferences.Evaluate(0.5, true);

        return null;
    }
}
