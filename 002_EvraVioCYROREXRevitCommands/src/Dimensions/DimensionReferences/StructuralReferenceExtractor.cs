/*
 * Gathers dimension references for floor or ceiling items held in a DimensionRefinery. Each item
 * is handled in order. A selected edge adds its edge reference, and a selected line adds both
 * endpoints. Otherwise the references come from FamilyInstanceReferenceExtractor: either plan
 * faces perpendicular to the dimension line, or the reference matching the selected reference
 * indexes. An empty or missing element list returns an empty array.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences
{
    public static class StructuralReferenceExtractor
    {
        
        
        public static ReferenceArray GetFloorsOrCeilingsReferences(View view, int categoryId, DimensionRefinery dimensionRefinery,
            List<int> referenceIndexesSelected, DimensionReferenceType referenceType = DimensionReferenceType.ByReferencePlanes)
        {
            var referenceArray = new ReferenceArray();
            if (dimensionRefinery.ElementsBeingDimensioned == null || !dimensionRefinery.ElementsBeingDimensioned.Any())
            {
                return referenceArray;
            }
            
            // Only floor, ceiling, area and engineering plans allow the centerline face lookup
            // below.
            bool isViewValid = view.ViewType == ViewType.FloorPlan ||
                                view.ViewType == ViewType.CeilingPlan ||
                                view.ViewType == ViewType.AreaPlan ||
                               view.ViewType == ViewType.EngineeringPlan;
            
            // This holds the stable strings of plan-face references already added, so a face
            // shared by several items is added once. Only the centerline branch uses it.
            var seenElementStableReps = new HashSet<string>();

            foreach (DimElement dimElement in dimensionRefinery.ElementsBeingDimensioned)
            {
                if (dimElement.Edge != null)
                {
                    referenceArray.Append(ReferenceExtractorUtil.GetEdgeReference(dimElement));
                }
                else if (dimElement.LineWithEndPointReferences != null)
                {
                    var begin = dimElement.LineWithEndPointReferences.GetEndPointReference(0);
                    var end = dimElement.LineWithEndPointReferences.GetEndPointReference(1);
                    referenceArray.Append(begin);
                    referenceArray.Append(end);
                }
                else
                {
                    // The centerline path applies only to local family instances in a plan view.
                    // If it finds no faces, the item falls through to the index-based lookup
                    // below.
                    if (referenceType == DimensionReferenceType.Centerlines && isViewValid
                        && dimElement.ModelElement != null 
                        && !dimElement.ModelElement.IsLinkedElement && dimElement.ModelElement.Element is FamilyInstance fi)
                    {
                        // The dimension line direction is normalized before faces perpendicular to
                        // it are searched for.
                        var planFaceRefs = FamilyInstanceReferenceExtractor
                                .GetPlanFaceReferencesPerpendicularToDimensionLine(
                                    fi,
                                    (dimensionRefinery.Line.Direction).Normalize());

                        if (planFaceRefs.Any())
                        {
                            foreach (var r in planFaceRefs)
                            {
                                if (seenElementStableReps.Add(r.ConvertToStableRepresentation(RevitState.Document)))
                                {
                                    referenceArray.Append(r);
                                }
                            }
                            continue;
                        }
                    }

                    // Each selected integer is cast to FamilyInstanceReferenceType and passed on.
                    // An item with no matching reference adds nothing.
                    var newList = referenceIndexesSelected
                        .Select(x => (FamilyInstanceReferenceType)x).ToList();
                    Reference reference = FamilyInstanceReferenceExtractor
                        .GetFamilyInstanceReference(view, dimElement, categoryId, dimensionRefinery, newList);
                    
                    if (reference == null)
                    {
                        continue;
                    }

                    referenceArray.Append(reference);

                }
            }

            return referenceArray;
        }

    }
}
