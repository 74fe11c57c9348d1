/*
 * Builds seed DimensionRefinery objects for family instances in elevation and section views,
 * either one per group of instances or per instance and reference. With a grouping option,
 * DimensionRefineryGrouping forms the groups, and each group gets a line through its averaged
 * location, oriented by EnsurePositiveDirection. With DimensionGroupOption.None, the work passes
 * to CreateSingleElementFamilyInstanceDimensionRefineries. That method first turns point-located
 * instances into DimElements at their view box centers, converted to host coordinates for linked
 * elements. It then makes refineries for named custom reference planes and for direction groups of
 * the selected built-in reference types. GetElevationDimensionLineVector picks the in-view
 * direction for each built-in reference.
 */
namespace EvraVio.CYROREX.Revit.Commands.Dimensions.ElevationSection;

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using Model.Enums;
using Shared;
using DimensionReferences;
using Helpers;
using ViewType = Autodesk.Revit.DB.ViewType;


public class DimensionRefineryElevationUtilities : DimensionRefinery
{
    public static List<DimensionRefinery> CreateFamilyInstanceWithGroupingDimensionRefineries(View view, IList<ModelElement> columnModelElements,
        List<int> references, double dimensionOffset, DimensionGroupOption groupDimOption, 
        double groupProximityDistance, double groupedDirectionToleranceDistance, List<string> customReferences)
    {
        // DimensionGroupOption.None bypasses grouping entirely and yields per-element refineries.
        if (groupDimOption == DimensionGroupOption.None)
            return CreateSingleElementFamilyInstanceDimensionRefineries(view, columnModelElements, references, dimensionOffset, customReferences);
        
        var dimensionRefineries = new List<DimensionRefinery>();
        IList<List<DimElement>> dimElemsGroup = DimensionRefineryGrouping.GroupFamilyInstancesInPlanView(view, columnModelElements, groupDimOption, references, 
            groupProximityDistance, groupedDirectionToleranceDistance, customReferences);
        foreach (var dimElements in dimElemsGroup) {
            // Empty groups are skipped because the first element's curve is read below.
            if (!dimElements.Any()) continue;

            XYZ pt = DimensionRefineryUtilities.FindAverageOfAllFamilyInstanceLocationInElevation(view, dimElements);
            // The first element's curve direction is flipped toward positive Right or Up, so
            // curves drawn in either orientation offset the line to the same side.
            XYZ dirSelected = EnsurePositiveDirection(view,
                dimElements.FirstOrDefault().ElementCurve.Direction());
            
            // A quarter turn about ViewDirection gives the in-plane dimension direction; the
            // anchor itself is pushed along dirSelected by dimensionOffset.
            XYZ temporalLocationVector = dirSelected.RotateUnitVector3D(view.ViewDirection, -Math.PI / 2);
            XYZ point = pt.MovePointByVectorAndDistance(dirSelected, dimensionOffset);
            var dimensionLine = Line.CreateBound(point,
                point.MovePointByVectorAndDistance(temporalLocationVector, 1));
            
            
            DimensionRefinery oneRefinery = new(dimensionLine, dimElements);
            // Grouped refineries measure the family's stored references.
            oneRefinery.Settings.UseStoredFamilyReferences = true;

            dimensionRefineries.Add(oneRefinery);
        }
        
        return dimensionRefineries;
    }

    private static XYZ EnsurePositiveDirection(View view, XYZ direction)
    {
        // A null or zero-length direction falls back to view.RightDirection.
        if (direction == null || direction.IsZeroLength())
            return view.RightDirection;

        XYZ normalized = direction.Normalize();

        // If aligned or antiparallel with view.UpDirection, we want it to be view.UpDirection or negative (grid lines in rvt sections are deteminned in clockwise)
        // If aligned or antiparallel with view.RightDirection, we want it to be view.RightDirection or negative (grid lines in rvt sections are deteminned in clockwise)
        // Otherwise just return normalized direction
        if (view.ViewType == ViewType.Elevation || view.ViewType == ViewType.Section)
        {
            var alignedViewRight = normalized.DotProduct(view.RightDirection);
            var alignedViewUp = normalized.DotProduct(view.UpDirection);
            // Compares against the closer view axis and flips when the component is negative; for
            // example, (-1,0,0) with Right (1,0,0) becomes (1,0,0). At an exact 45° tie, the Up
            // branch decides.
            if (Math.Abs(alignedViewRight) > Math.Abs(alignedViewUp))
            {
                if (alignedViewRight < 0)
                    return normalized.Negate();
            }
            else
            {
                if (alignedViewUp < 0)
                     return normalized.Negate();
            }
        } 
        
        return normalized; // 3D views or default
    }


    /// <summary>
    /// For each element, creates a separate DimensionRefinery.
    /// </summary>
    public static List<DimensionRefinery> CreateSingleElementFamilyInstanceDimensionRefineries(View view, IList<ModelElement> elements,
        List<int> references, double offset, List<string> customReferences)
    {
        var dimensionRefineries = new List<DimensionRefinery>();

        // First, gather all DimElements, so we can re-use them across every new line.
        var differentDimElementsBeingDimensioned = new List<DimElement>();
        foreach (var modelElement in elements)
        {
            LocationPoint? locationPoint = null;
            var fi = modelElement.Element as FamilyInstance;
            if (fi != null)
            {
                locationPoint = fi.Location as LocationPoint;
            }
            // Only family instances whose Location is a LocationPoint get a DimElement; any other
            // element produces no refinery.
            if (locationPoint != null) {
                XYZ point = locationPoint.Point;

                // The view box center replaces the location point when available. fi is non-null
                // here because locationPoint is set only from fi.
                BoundingBoxXYZ boundingBox = fi!.get_BoundingBox(view);
                if (boundingBox != null)
                {
                    point = BoundingBoxUtil.GetBoundingBoxCenter(boundingBox);
                }
                
                // Linked elements are converted into host coordinates; the key combines the link
                // document title and the link instance id.
                if (modelElement.IsLinkedElement) {
                    var transformedPt = CommandHelpers.TransformPointToCurrentDocumentCoordinates(
                        point,
                        view.Document,
                        $"{modelElement.Element.Document.Title}@{modelElement.RevitLinkInstance.Id}");
                    point = transformedPt;
                }

                differentDimElementsBeingDimensioned.Add(new DimElement(modelElement, point));
            }
        }

        // Turn ints into enum values
        var enumRefs = references.Select(x => (FamilyInstanceReferenceType)x)
            .ToList();

        // Custom references apply only if at least one name is non-blank; blank names are skipped
        // in the loop.
        bool hasCustomReferences = customReferences != null &&
                                   customReferences.Any(name => !string.IsNullOrWhiteSpace(name));
        foreach (var dimElem in differentDimElementsBeingDimensioned) {
            FamilyInstance familyInstance = dimElem.ModelElement.Element as FamilyInstance;

            if (hasCustomReferences) {
                // Use custom reference planes by name to create dim references
                foreach (var referenceName in customReferences)
                {
                    if (string.IsNullOrWhiteSpace(referenceName))
                        continue;
                    Line line;
                    // Only planes found by name produce a refinery; the out line gives the plane's
                    // direction.
                    if (FamilyInstanceReferenceExtractor.GetCustomReferencePlaneByName(view, dimElem.ModelElement,
                            familyInstance,
                            referenceName, out line) != null)
                    {
                        XYZ dirReferenceVector;
                        if (line != null)
                        {
                            var lineDirection = line.Direction;
                            // The dimension runs along the view axis the plane line is least
                            // aligned with; a line along Right yields Up. Ties choose Right.
                            dirReferenceVector = Math.Abs(lineDirection.DotProduct(view.RightDirection)) >
                                Math.Abs(lineDirection.DotProduct(view.UpDirection))
                                ? view.UpDirection
                                : view.RightDirection;
                        }
                        else
                        {
                            dirReferenceVector = view.RightDirection;
                        }


                        // The unit-length seed starts at the point from the first pass.
                        var referenceLine = Line.CreateBound(dimElem.ElementPoint,
                            dimElem.ElementPoint.MovePointByVectorAndDistance(dirReferenceVector, 1));

                        // Apply offset if needed
                        if (offset != 0.0)
                        {
                            // A nonzero offset shifts the line within the view's up/right frame.
                            referenceLine = DimensionRefineryHelper.OffsetLineIn3D(view.UpDirection, view.RightDirection,
                                referenceLine, offset);
                        }

                        // A fresh DimElement without a point is used. Stored references are off
                        // and only this plane name is listed, so each custom plane gets its own
                        // refinery.
                        var singleElement = new DimElement(dimElem.ModelElement);

                        dimensionRefineries.Add(new DimensionRefinery(referenceLine, [singleElement])
                        {
                            Settings =
                            {
                                UseStoredFamilyReferences = false,
                                CustomReferencePlaneNames = new List<string> { referenceName }
                            }
                        });
                    }
                    
                }
            }
            
          
            // Same for the family default references
            if (references.Any())
            {
                // Each returned item becomes at most one refinery; its Item2 lists the reference
                // types measured together.
                var dimElemConvertedWithStyleByReferences = DimensionRefineryGrouping.GroupFamilyReferencesSelectedByDirection(view, dimElem.ModelElement, familyInstance, enumRefs);
                if (dimElemConvertedWithStyleByReferences != null) {
                    foreach (var item in dimElemConvertedWithStyleByReferences) {
                        var equallyDimElements = new List<DimElement>();
                        Line? referenceLine = null;
                        foreach (var referenceEnum in item.Item2)
                        {
                            var singleDimElement = new DimElement(dimElem.ModelElement)
                            {
                                FamilyInstanceReferenceType = referenceEnum
                            };

                            equallyDimElements.Add(singleDimElement);
                            // 3) Compute dimension direction from the chosen reference

                            if (referenceLine != null) continue;
                            // Only the first reference type that yields a direction sets the line;
                            // once it is set, later types are still added as elements but skip
                            // this step.
                            XYZ? dirReferenceVector = GetElevationDimensionLineVector(view, dimElem.ModelElement, familyInstance, referenceEnum);
                            if (dirReferenceVector == null) continue;
                            referenceLine = Line.CreateBound(dimElem.ElementPoint,
                                dimElem.ElementPoint.MovePointByVectorAndDistance(dirReferenceVector, 1));

                            // 4) Apply offset in 3D if needed
                            if (offset != 0.0)
                            {
                                referenceLine = DimensionRefineryHelper.OffsetLineIn3D(view.UpDirection, view.RightDirection, referenceLine, offset);
                            }
                        }

                        // An item whose types all fail to give a direction produces no refinery.
                        if (referenceLine != null)
                        {
                            dimensionRefineries.Add(new DimensionRefinery(referenceLine, equallyDimElements)
                            {
                                Settings =
                                {
                                    UseStoredFamilyReferences = true
                                }
                            });

                        }
                    }
                }
            }
           
        }

        return dimensionRefineries;
    }
    
    private static XYZ? GetElevationDimensionLineVector(View view, ModelElement modelElement, FamilyInstance familyInstance, FamilyInstanceReferenceType referenceSelected)
    {
        XYZ? dirReferenceVector;
        // The centre references map directly: CenterFrontBack to Up and CenterLeftRight to Right.
        if (referenceSelected.Equals(FamilyInstanceReferenceType.CenterFrontBack))
        {
            dirReferenceVector = view.UpDirection;
        }
        else if (referenceSelected.Equals(FamilyInstanceReferenceType.CenterLeftRight))
        {
            dirReferenceVector = view.RightDirection;
        }
        else
        {
            // 2a) Reference side. E.g. Left/Right/Bottom/Top of Family reference planes or element (openings, walls, columns, beams)
            FamilyInstanceReferenceExtractor.GetSpecialFamilyReference(view, modelElement, familyInstance,
                referenceSelected, out var specialRefPlane);

            // A missing plane returns null, and the caller skips that reference type.
            if (specialRefPlane == null)
                // Skip if the reference plane is not found
                return null;

            var lineDirection = specialRefPlane.Direction;
            // Same least-aligned-axis rule as for custom planes, with ties going to Right.
            dirReferenceVector = Math.Abs(lineDirection.DotProduct(view.RightDirection)) >
                                 Math.Abs(lineDirection.DotProduct(view.UpDirection))
                ? view.UpDirection
                : view.RightDirection;
        }

        // Normalizing keeps the seed lines at unit length.
        return dirReferenceVector?.Normalize();
    }
}
