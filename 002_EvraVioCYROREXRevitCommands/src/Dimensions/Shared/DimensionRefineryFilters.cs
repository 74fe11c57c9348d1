/*
 * Cleans up candidate elements for dimension chains and the dimension refineries built from them.
 * FilterOutSplitOrNearbyElements first gives all curves a consistent direction and sorts them
 * along the run. It then clusters collinear or touching segments of the same type and keeps the
 * longest segment of each cluster. FilterFinalLocationCurveDimensionRefineries and
 * FilterOutDuplicatedLines work on already ordered refineries. The first stops later refineries
 * from re-dimensioning element pairs an earlier one already covers; the second drops refineries
 * whose element id sequence repeats.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Shared
{
    public class DimensionRefineryFilters : DimensionRefinery
    {
        public static IList<DimElement> FilterOutSplitOrNearbyElements(IList<DimElement> elements,
            out List<List<DimElement>> groups, double ratioDistance = 1)
        {
            IList<DimElement> truncatedDimElements = new List<DimElement>();
            groups = new List<List<DimElement>>();

            // Reverses curves that point toward negative X, or toward negative Y when X rounds to
            // zero, so that endpoint 0 is the low end. The start-point sort and the nearestEnd
            // chaining below rely on this. The list's curves are modified in place.
            foreach (var dimElem in elements)
            {
                var dir = dimElem.ElementCurve.Direction();
                if (Math.Round(dir.X, 1) == 0 && Math.Round(dir.Y, 1).ToString().Contains('-') ||
                    Math.Round(dir.X, 1).ToString().Contains('-'))
                {
                    dimElem.ElementCurve = dimElem.ElementCurve.CreateReversed();
                }
            }

            // The first element sets the sort axis for the whole list, so an empty list throws
            // here. The descending sort followed by Reverse gives ascending start coordinates.
            if (elements[0].ElementCurve.Direction().IsParallel(XYZ.BasisY))
            {
                elements = elements.OrderByDescending(x => x.ElementCurve.GetEndPoint(0).Y).Reverse().ToList();
            }
            else
            {
                elements = elements.OrderByDescending(x => x.ElementCurve.GetEndPoint(0).X).Reverse().ToList();
            }

            var processedIds = new List<string>();

            // Each element not yet absorbed into a group and not vertical starts a new group.
            // Later elements it absorbs are skipped as group seeds.
            foreach (var element in elements)
            {
                if (processedIds.Contains(element.ModelElement.Element.UniqueId) ||
                    element.ElementCurve.Direction().IsParallel(XYZ.BasisZ)) continue;
                processedIds.Add(element.ModelElement.Element.UniqueId);
                var groupedDimElements = new List<DimElement>();
                groupedDimElements.Add(element);

                var refinedElemPoint1 = element.ElementCurve.GetEndPoint(0);
                var refinedElemPoint2 = element.ElementCurve.GetEndPoint(1);
                var refinedElemPoint1Fl = new XYZ(refinedElemPoint1.X, refinedElemPoint1.Y, 0);
                XYZ refinedElemPoint2Fl = new XYZ(refinedElemPoint2.X, refinedElemPoint2.Y, 0);
                // nearestEnd is the far end of the chain grown so far, flattened to Z = 0. It
                // begins as the seed's own end and moves forward as segments join.
                var nearestEnd = refinedElemPoint2Fl;
                foreach (var dimElement in elements)
                {
                    if (element.ModelElement.Element.UniqueId == dimElement.ModelElement.Element.UniqueId ||
                        processedIds.Contains(dimElement.ModelElement.Element.UniqueId) ||
                        dimElement.ElementCurve.Direction().IsParallel(XYZ.BasisZ)) continue;

                    var comparedElemPoint1Fl = new XYZ(dimElement.ElementCurve.GetEndPoint(0).X,
                        dimElement.ElementCurve.GetEndPoint(0).Y, 0);
                    var comparedElemPoint2Fl = new XYZ(dimElement.ElementCurve.GetEndPoint(1).X,
                        dimElement.ElementCurve.GetEndPoint(1).Y, 0);

                    var co1 = dimElement.ElementCurve.Midpoint();
                    var comparedElemMid = new XYZ(co1.X, co1.Y, 0);

                    var boundLine = Line.CreateBound(comparedElemPoint1Fl, comparedElemPoint2Fl);
                    var boundLine2 = Line.CreateBound(
                        new XYZ(element.ElementCurve.GetEndPoint(0).X, element.ElementCurve.GetEndPoint(0).Y, 0),
                        new XYZ(element.ElementCurve.GetEndPoint(1).X, element.ElementCurve.GetEndPoint(1).Y, 0));

                    // A candidate joins in one of two cases. In the first, its line passes within
                    // ratioDistance of the chain end and its end lies farther from the seed start
                    // than the chain end does, so it extends the chain. In the second, its
                    // midpoint lies within ratioDistance of the seed line, so it overlaps or runs
                    // alongside. Example: the seed runs from (0,0) to (10,0) and the candidate
                    // from (10.5,0) to (20,0), with ratioDistance 1. The distance is 0.5 and 20 >
                    // 10, so it joins and nearestEnd becomes (20,0).
                    if (
                        (boundLine.Distance(nearestEnd) <= ratioDistance && refinedElemPoint1Fl.DistanceTo(comparedElemPoint2Fl) > refinedElemPoint1Fl.DistanceTo(nearestEnd))
                         ||
                        boundLine2.Distance(comparedElemMid) <= ratioDistance
                       )
                    {
                        // Type checks apply only when both elements share a category. A wall and a
                        // duct that meet the distance test are still grouped.
                        if (element.ModelElement.Element is Wall wall1 && dimElement.ModelElement.Element is Wall wall2)
                        {
                            if (wall1.WallType.UniqueId != wall2.WallType.UniqueId) continue;
                        }

                        if (element.ModelElement.Element is Duct duct1 && dimElement.ModelElement.Element is Duct duct2)
                        {
                            if (duct1.DuctType.UniqueId != duct2.DuctType.UniqueId) continue;
                        }

                        if (element.ModelElement.Element is FabricationPart fp1 &&
                            dimElement.ModelElement.Element is FabricationPart fp2)
                        {
                            if (fp1.GetTypeId().GetElementIdInteger() != fp2.GetTypeId().GetElementIdInteger()) continue;
                        }

                        nearestEnd = boundLine.GetEndPoint(1);
                        groupedDimElements.Add(dimElement);
                        processedIds.Add(dimElement.ModelElement.Element.UniqueId);
                    }
                }

                groups.Add(groupedDimElements);
                // The group's representative is its longest member. When lengths tie, the earliest
                // member in the sorted order wins.
                truncatedDimElements.Add(groupedDimElements.FirstOrDefault(x =>
                {
                    var length = x.ElementCurve.Length;
                    return length.Equals(groupedDimElements.Select(j => j.ElementCurve.Length).Max());
                })!);
            }

            return truncatedDimElements;
        }

        public static List<DimensionRefinery> FilterFinalLocationCurveDimensionRefineries(
            List<DimensionRefinery> orderedDimensionRef)
        {
            // The first refinery is kept whole and claims its elements. Any later pair made only
            // of claimed elements counts as already dimensioned.
            var processedElems = orderedDimensionRef[0].ElementsBeingDimensioned.Select(x => x.ModelElement.Element.UniqueId)
                .ToList();
            var dimensionRefineries = new List<DimensionRefinery>();

            dimensionRefineries.Add(orderedDimensionRef[0]);
            int counter = 0;
            foreach (var dimensionRefinery in orderedDimensionRef)
            {
                if (counter == 0)
                {
                    counter++;
                    continue;
                }

                var dimElems = dimensionRefinery.ElementsBeingDimensioned;
                IList<DimElement> elemsBeingDimensioned = new List<DimElement>();

                var dimCount = 1;
                // Walks adjacent pairs from the end of the list backwards. dimCount = 0 records
                // that the last pair was fully claimed, marking a gap. Example with A,B,C,D where
                // B and C are claimed: the pair (C,D) is collected and (B,C) is a gap. At (A,B),
                // [C,D] is emitted as a new refinery, and [A,B] ends up in the original refinery.
                for (int i = dimElems.Count - 1; i >= 1; i--)
                {
                    var subElem2 = dimElems[i - 1];

                    var subElem1 = dimElems[i];

                    if (processedElems.Contains(subElem2.ModelElement.Element.UniqueId) &&
                        processedElems.Contains(subElem1.ModelElement.Element.UniqueId))
                    {
                        dimCount = 0;
                        continue;
                    }

                    // At a gap, the pairs collected so far are split off into their own refinery
                    // via DuplicateDimensionRefinery, and collection starts over.
                    if (dimCount == 0 && elemsBeingDimensioned.Count >= 2)
                    {
                        var dimensionRefinery1 =
                            DuplicateDimensionRefinery(dimensionRefinery, elemsBeingDimensioned);
                        dimensionRefineries.Add(dimensionRefinery1);
                        elemsBeingDimensioned = new List<DimElement>();
                    }

                    if (!elemsBeingDimensioned.Contains(subElem2))
                        elemsBeingDimensioned.Add(subElem2);

                    if (!elemsBeingDimensioned.Contains(subElem1))
                        elemsBeingDimensioned.Add(subElem1);

                    if (!processedElems.Contains(subElem2.ModelElement.Element.UniqueId))
                        processedElems.Add(subElem2.ModelElement.Element.UniqueId);

                    if (!processedElems.Contains(subElem1.ModelElement.Element.UniqueId))
                        processedElems.Add(subElem1.ModelElement.Element.UniqueId);

                    dimCount = 1;
                }

                // The input refinery object is reused and its element list overwritten, so callers
                // see the trimmed list on their own instances. A refinery left with fewer than two
                // elements is dropped.
                if (elemsBeingDimensioned.Count >= 2)
                {
                    dimensionRefinery.ElementsBeingDimensioned = elemsBeingDimensioned;
                    dimensionRefineries.Add(dimensionRefinery);
                }
            }

            return dimensionRefineries;
        }

        public static List<DimensionRefinery> FilterOutDuplicatedLines(
            List<DimensionRefinery> dimensionRefineries)
        {
            List<DimensionRefinery> filteredDimensionRefineries = new List<DimensionRefinery>();
            List<string> refineryKeys = new List<string>();

            foreach (var dimensionRefinery in dimensionRefineries)
            {
                // Refineries with no elements are dropped rather than keyed.
                if (dimensionRefinery.ElementsBeingDimensioned.Count == 0) continue;
                var ids =
                    dimensionRefinery.ElementsBeingDimensioned.Select(x => x.ModelElement.Element.UniqueId).ToList();

                // The key is the ordered UniqueId sequence. The same elements in a different order
                // count as distinct, and only the first refinery with a given key is kept.
                var refineryKey = string.Join("-", ids.ToArray());
                if (!refineryKeys.Contains(refineryKey))
                {
                    filteredDimensionRefineries.Add(dimensionRefinery);
                    refineryKeys.Add(refineryKey);
                }
            }

            return filteredDimensionRefineries;
        }
    }
}
