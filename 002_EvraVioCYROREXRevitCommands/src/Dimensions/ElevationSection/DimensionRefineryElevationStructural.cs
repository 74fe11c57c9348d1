/*
 * Builds seed DimensionRefinery objects for structural columns and framing in elevation and
 * section views. Each seed pairs a unit-length line, which fixes position and direction, with the
 * DimElements to be measured. Column elevation seeds measure between the two horizontal faces
 * found in a column's symbol geometry. The column section seed spans all columns with one
 * horizontal line below the lowest bounding box. Each framing member gets one horizontal line
 * above it and one vertical line to its left. Elements that are not FamilyInstances, or that have
 * no bounding box in the view, are skipped.
 */
namespace EvraVio.CYROREX.Revit.Commands.Dimensions.ElevationSection;

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using Shared;
using Helpers;

public class DimensionRefineryElevationStructural : DimensionRefinery
{
    /// <summary>
    /// Creates a vertical DimensionRefinery for each column between its two horizontal faces,
    /// placed to the right of the column by the given offset
    /// </summary>
    public static List<DimensionRefinery> CreateColumnElevationDimensionRefineries(View view, IList<ModelElement> columnModelElements,
        List<int> references, double dimensionOffset)
    {
        var columnGridDimensionRefineries = new List<DimensionRefinery>();

        foreach (var columnModelElement in columnModelElements)
        {
            if (columnModelElement.Element is not FamilyInstance columnInstance) continue;

            // ComputeReferences must be true so the collected faces carry references that a
            // dimension can attach to.
            var columnGeometry = columnInstance.get_Geometry(new Options { ComputeReferences = true });
            var horizontalFaces = new List<Face>();


            // Faces are read only from the symbol geometry of each GeometryInstance; solids at the
            // top level of the geometry are not inspected.
            foreach (var geomObj in columnGeometry)
            {
                if (geomObj is GeometryInstance geomInst)
                {
                    foreach (var instObj in geomInst.GetSymbolGeometry())
                    {
                        if (instObj is Solid symSolid)
                        {
                            foreach (Face face in symSolid.Faces)
                            {
                                // Faces whose normal passes the IsParallel test against global Z
                                // are taken as the column's top and bottom.
                                if (face.FaceNormal().IsParallel(XYZ.BasisZ))
                                {
                                    horizontalFaces.Add(face);
                                }
                            }
                        }
                    }
                }
            }


            // Skip if there aren't exactly 2 horizontal faces
            if (horizontalFaces.Count != 2) continue;

            // Each of the two faces becomes a DimElement, so the dimension measures between them.
            var dimElements = new List<DimElement>();
            foreach (var horizontalFace in horizontalFaces)
            {
                dimElements.Add(new DimElement(columnModelElement, horizontalFace));
            }
            
            
            var pt = DimensionRefineryUtilities.GetFamilyInstanceModelElementPoint(columnModelElement)
                        .MovePointByVectorAndDistance(view.RightDirection, dimensionOffset);
                        
            // The seed runs one unit along the negated UpDirection, which makes the dimension
            // vertical in the view.
            var seedElevationDimLine = Line.CreateBound(pt, pt.MovePointByVectorAndDistance(view.UpDirection.Negate(), 1));
            columnGridDimensionRefineries.Add(new DimensionRefinery(seedElevationDimLine, dimElements));
        }

        return columnGridDimensionRefineries;
    }
    
    
    /// <summary>
    /// Creates one horizontal DimensionRefinery across the columns in a section.
    /// Horizontally it is placed at the center of the first column found, projected onto the view plane.
    /// Vertically it is placed below the bottom of the lowest column by the offset.
    /// </summary>
    public static List<DimensionRefinery> CreateColumnSectionHorizontalDimensionRefineries(View view, 
        IList<ModelElement> columnModelElements, 
        double dimensionOffset)
    {
        var dimRefineries = new List<DimensionRefinery>();

        var dimElements = new List<DimElement>();

        // Starting at double.MaxValue ensures the first bounding box sets minZ.
        var minZ = double.MaxValue;
        XYZ? anyReferencePoint = null;
        
        foreach (ModelElement columnModelElement in columnModelElements)
        {
            if (columnModelElement.Element is not FamilyInstance fi) continue;

            // A column with no bounding box in this view is skipped and is neither measured nor
            // used for placement.
            BoundingBoxXYZ? bb = fi.get_BoundingBox(view);
            if (bb == null) continue;
            
            dimElements.Add( new DimElement(columnModelElement));

            XYZ min = bb.Min;
            XYZ max = bb.Max;
            
            minZ = Math.Min(minZ, min.Z);
            
            // The ??= keeps only the first column's box center as the horizontal anchor.
            anyReferencePoint ??= (min + max) / 2;
        }

        // A single column gives nothing to span, so fewer than two returns an empty list.
        if (dimElements.Count < 2) return dimRefineries;
        
        var viewDirection = view.ViewDirection;
        // Projects the anchor onto the view plane by removing its offset from view.Origin along
        // ViewDirection; a point 5 units in front of the plane moves back 5. Only X and Y of the
        // result are kept.
        var horizontalProjectedPoint = anyReferencePoint! - viewDirection.DotProduct(anyReferencePoint! - view.Origin) * viewDirection;
        // The line sits dimensionOffset below the lowest box bottom; for example, minZ 0 with
        // offset 3 gives z = -3.
        var z  = minZ - dimensionOffset;
        var startPoint = new XYZ(horizontalProjectedPoint.X, horizontalProjectedPoint.Y, z);
        var endPooint = startPoint.MovePointByVectorAndDistance(view.RightDirection, 1);
        var dimensionRefinery = new DimensionRefinery(Line.CreateBound(startPoint, endPooint), dimElements);
        
        dimRefineries.Add(dimensionRefinery);


        return dimRefineries;
    }

    public static List<DimensionRefinery> CreateFramingSectionDimensionRefineries(View view, 
        IList<ModelElement> framingModelElements, 
        double dimensionOffset)
    {
        var dimRefineries = new List<DimensionRefinery>();
        var viewDirection = view.ViewDirection;
        
        foreach (var framingModelElement in framingModelElements)
        {
            if (framingModelElement.Element is not FamilyInstance fi) continue;
            BoundingBoxXYZ? bb = fi.get_BoundingBox(view);
            if (bb == null) continue;

            var min = bb.Min;
            var max = bb.Max;
            
            var center = (max + min) / 2.0;
            // Same projection as for columns, so the line lies in the view plane at the member's
            // center.
            var point = center - viewDirection.DotProduct(center - view.Origin) * viewDirection;
            // The horizontal line sits dimensionOffset above the top of the member's bounding box.
            var z  = max.Z + dimensionOffset;
            var horizontalStartPoint = new XYZ(point.X, point.Y, z);
            var horizontalEndPoint = horizontalStartPoint.MovePointByVectorAndDistance(view.RightDirection, 1);
            var horizontalDimensionRefinery = new DimensionRefinery(Line.CreateBound(horizontalStartPoint, horizontalEndPoint), new List<DimElement> { new (framingModelElement) });
            
            dimRefineries.Add( horizontalDimensionRefinery);
            
            var widthVector = max - min;
            var widthInViewDir = Math.Abs(widthVector.DotProduct(view.RightDirection));
            var verticalOffset = widthInViewDir / 2;
            
            var verticalStartPoint = new XYZ(point.X, point.Y, center.Z)
                .MovePointByVectorAndDistance(view.RightDirection.Negate(), verticalOffset + dimensionOffset);
            // The vertical seed follows global Z rather than view.UpDirection.
            var verticalEndPoint = verticalStartPoint.MovePointByVectorAndDistance(XYZ.BasisZ, 1);
            var verticalDimensionRefinery = new DimensionRefinery(Line.CreateBound(verticalStartPoint, verticalEndPoint), new List<DimElement> { new(framingModelElement) });
            
            dimRefineries.Add(verticalDimensionRefinery);
        }
        
        return dimRefineries;
    }

   
}
