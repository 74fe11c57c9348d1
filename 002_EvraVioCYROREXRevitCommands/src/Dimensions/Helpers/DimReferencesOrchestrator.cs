/*
 * Builds the Revit ReferenceArray a dimension string is drawn through. GetDimElementReferences
 * first gets element references from GetDimensionReferenceBasedOnSettings, which splits the
 * dimensioned elements by category and sends each group to GetDimensionReferenceForSingleCategory,
 * a switch that picks the extractor for that category. When a tie condition is set and the
 * settings allow it, the grid and level curves in the view are then collected and passed with
 * those references to TieConditionHandler. Elements hidden by collision graphics are unhidden
 * around that collection, in two transactions run on one Transaction object.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
public static class DimReferencesOrchestrator
{
    /// <summary>
    /// Returns the element references alone when the tie condition is None, when the category is
    /// grids, or when settings are null or turn grid and level references off. Otherwise it returns
    /// what TieConditionHandler builds from those references plus the grids and levels of the view.
    /// referenceType is only passed on to the category lookup.
    /// </summary>
    public static ReferenceArray GetDimElementReferences(View view, DimensionRefinery dimensionRefinery, List<int> references, List<string> customReferences, DimStringTieCondition dimStringTieCondition, WallLocationReference wallLocationReference, int categoryId, AnnotationCollision.AnnotationCollision annotationCollision, DimensionReferenceType referenceType = DimensionReferenceType.ByReferencePlanes)
    {
        var referencePicker = GetDimensionReferenceBasedOnSettings(view, dimensionRefinery, categoryId, references, customReferences, referenceType);
        // Grid categories skip the tie step even when a tie condition is set.
        if (dimStringTieCondition == DimStringTieCondition.None || categoryId == (int)BuiltInCategory.OST_Grids)
            return referencePicker;

        // Null Settings counts as off here, although ElementRefinerySettings itself defaults
        // AddGridLevelReference to true.
        if (dimensionRefinery.Settings == null || !dimensionRefinery.Settings.AddGridLevelReference)
            return referencePicker;

        //get the grids & levels in the view
        var gridCurves = new List<DimElement>();
        // Both lists stay empty if the collision branch below fails before filling them.
        var levelCurves = new List<DimElement>();

        // The unhide and hide path runs only when collision graphics recorded at least one hidden
        // element; a null anywhere along this chain falls through to the plain collection.
        if (annotationCollision != null && annotationCollision.CollisionOverrideGraphics != null && annotationCollision.CollisionOverrideGraphics.ElementsHiddenFromView != null && annotationCollision.CollisionOverrideGraphics.ElementsHiddenFromView.Any())
        {
            using var t = TransactionUtilities.SetFailureHandling(new Transaction(view.Document));
            {
                // Exceptions are caught and not rethrown: an open transaction is rolled back, and
                // execution goes on to the tie step with whichever lists were already assigned, so
                // a failure while re-hiding still keeps the collected curves.
                try
                {
                    t.Start("UnHide elements");

                    //unhide elements that were previously hidden by the dimension graphics manager in this case we call the gridlevel that were hidden
                    view.UnhideElements(annotationCollision.CollisionOverrideGraphics.ElementsHiddenFromView);
                    
                    // The unhide is committed before collecting, so the collection below runs
                    // while the recorded elements are unhidden in the view.
                    t.Commit();

                    gridCurves = ElementCollector.CollectGridsInView(view).Select(grid =>
                    {
                        // Each grid takes its first view-specific curve, reversed; a grid with no
                        // curve in this view becomes null and is filtered out.
                        var curve = ((DatumPlane)grid).GetCurvesInView(DatumExtentType.ViewSpecific, view).FirstOrDefault();
                        
                        return curve is null ? null : new DimElement(new ModelElement(grid), curve.CreateReversed());
                    }).Where(crv => crv is not null).ToList();

                    // Levels use the DimElement constructor that takes a bool, here false, instead
                    // of a view curve.
                    levelCurves = ElementCollector.CollectLevelsInView(view).Select(x => new DimElement(new ModelElement(x), false)).ToList();

                    t.Start("Hide");

                    // Hides the same element set again, restoring the hidden state the view had
                    // before the call.
                    view.HideElements(annotationCollision.CollisionOverrideGraphics.ElementsHiddenFromView);
                    
                    t.Commit();
                }
                catch (Exception)
                {
                    // Rolls back only a transaction that is still open; a step that was already
                    // committed is not undone.
                    if (t.HasStarted())
                        t.RollBack();
                }
            }
        }
        else
        {
            //in normal use didnt change anything from the dimension collector
            gridCurves = ElementCollector.CollectGridsInView(view).Select(grid =>

            {
                // Same grid and level collection as the collision branch, without changing
                // visibility.
                var curve = ((DatumPlane)grid).GetCurvesInView(DatumExtentType.ViewSpecific, view).FirstOrDefault();
                
                return curve is null ? null : new DimElement(new ModelElement(grid), curve.CreateReversed());
            }).Where(crv => crv is not null).ToList();

            levelCurves = ElementCollector.CollectLevelsInView(view).Select(x => new DimElement(new ModelElement(x), false)).ToList();
        }

        //add the new references
        return DimensionReferences.TieConditionHandler.AddGridOrLevelsReferences(view, categoryId, dimStringTieCondition, wallLocationReference, dimensionRefinery, referencePicker, gridCurves, levelCurves);
    }

    /// <summary>
    /// Groups the elements by category id and joins each group's references into one array, in the
    /// order GroupBy first meets each category. Example: a wall, a door, then a second wall give a
    /// walls group of two and then a doors group, so the array holds both wall references followed
    /// by the door references. An element whose Category is null is grouped under the categoryId
    /// argument.
    /// </summary>
    public static ReferenceArray GetDimensionReferenceBasedOnSettings(View view, DimensionRefinery dimensionRefinery, int categoryId, List<int> references, List<string> customReferences, DimensionReferenceType referenceType = DimensionReferenceType.ByReferencePlanes)
    {
        var elementBeingDimensions = dimensionRefinery.ElementsBeingDimensioned;
        var finalReferenceArray = new ReferenceArray();

        // Elements with a null ModelElement or Element are left out of the grouping, because the
        // key reads Element.Category.
        var group = elementBeingDimensions
            .Where(de => de.ModelElement?.Element != null)  // Filter out null ModelElement and Element at the start
            .GroupBy(de =>
            {
                var category = de.ModelElement.Element.Category;
                return category == null
                    ? categoryId  // Return the provided categoryId if category is null
                    : FamilyElementUtil.GetElementIdInteger(category.Id);  
            })
            .ToList();

        // If any element has no ModelElement, the grouping is not used and the whole refinery is
        // resolved once under categoryId.
        var isContainsSingleCategory = elementBeingDimensions.Any(x => x.ModelElement == null);

        // This path passes the original refinery unchanged, with all its elements and Settings.
        if (isContainsSingleCategory)
        {
            var grouppedReferences = GetDimensionReferenceForSingleCategory(view, dimensionRefinery, categoryId, references, customReferences, referenceType);
            if (grouppedReferences != null)
            {
                // A null result from an extractor adds nothing instead of throwing.
                foreach (Reference grouppedReference in grouppedReferences)
                {
                    finalReferenceArray.Append(grouppedReference);
                }
            }
            return finalReferenceArray;
        }

        foreach (var subGroup in group)
        {
            var subCategoryId = subGroup.Key;
            var subCategoryElements = subGroup.ToList();
            // Each group gets its own refinery on the parent's dimension line, holding only that
            // group's elements.
            var subDimensionRefinery = new DimensionRefinery(dimensionRefinery.Line, subCategoryElements);

            // When the parent has no Settings, the sub-refinery keeps the Settings its constructor
            // gives it and OverrideReferenceForGraphics is not copied.
            if (dimensionRefinery.Settings != null)
            {
                // Lists are copied, so changes made while extracting one group do not reach the
                // parent or the other groups. CustomReferencePlaneNames comes from the
                // customReferences argument rather than the parent settings, and DimensionOption
                // stays at its default of None.
                subDimensionRefinery.Settings = new ElementRefinerySettings()
                {
                    CategoryId = dimensionRefinery.Settings.CategoryId,
                    UseStoredFamilyReferences = dimensionRefinery.Settings.UseStoredFamilyReferences,
                    DimensionReferenceType = dimensionRefinery.Settings.DimensionReferenceType,
                    AddGridLevelReference = dimensionRefinery.Settings.AddGridLevelReference,
                    PointsToReviseWallReferences = dimensionRefinery.Settings.PointsToReviseWallReferences?.ToList() ?? new List<XYZ>(),
                    ReferencesSelectedIndexes = dimensionRefinery.Settings.ReferencesSelectedIndexes?.ToList() ?? new List<int>(),
                    CustomReferencePlaneNames = customReferences != null ? new List<string>(customReferences) : new List<string>()
                };
                subDimensionRefinery.OverrideReferenceForGraphics = dimensionRefinery.OverrideReferenceForGraphics;

            }


            // The group key acts as the category id, so the switch picks an extractor for each
            // group, while references and customReferences are shared by all groups.
            var subReferences = GetDimensionReferenceForSingleCategory(view, subDimensionRefinery, subCategoryId, references, customReferences, referenceType);
            if (subReferences != null)
            {
                foreach (Reference subReference in subReferences)
                {
                    finalReferenceArray.Append(subReference);
                }
            }
        }

        // Empty when no element passed the filter.
        return finalReferenceArray;
    }

    /// <summary>
    /// Picks the reference array for the elements of a single category
    /// </summary>
    /// <param name="view"></param>
    /// <param name="dimensionRefinery"></param>
    /// <param name="categoryId"></param>
    /// <param name="references"></param>
    /// <param name="customReferences"></param>
    /// <param name="referenceType"></param>
    /// <returns></returns>
    private static ReferenceArray GetDimensionReferenceForSingleCategory(View view, DimensionRefinery dimensionRefinery, int categoryId, List<int> references, List<string> customReferences, DimensionReferenceType referenceType = DimensionReferenceType.ByReferencePlanes)
    {
        // Some extractors get only this element list, while the family-instance, floor, wall,
        // framing-face and room extractors get the whole refinery with its settings and line.
        var dimensionableElements = dimensionRefinery.ElementsBeingDimensioned;

        // categoryId is cast straight to BuiltInCategory; a value matching no case falls to
        // default.
        switch ((BuiltInCategory)categoryId)
        {
            // Matched by a raw integer value and sent to the family-instance extractor like the
            // other family categories.
            case (BuiltInCategory)(-2008234):
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_FabricationPipework:
                return MEPReferenceExtractor.GetFabricationPipeworkReferences(view, dimensionableElements);

            case BuiltInCategory.OST_FabricationHangers:
                return MEPReferenceExtractor.GetFabricationHangersReferences(view, dimensionableElements);

            case BuiltInCategory.OST_CableTray:
                return MEPReferenceExtractor.GetCableReferenceReferences(view, dimensionableElements);

            case BuiltInCategory.OST_PipeCurves:
                return MEPReferenceExtractor.GetPipeReferences(view, dimensionableElements);

            case BuiltInCategory.OST_DuctTerminal:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_DuctCurves:
                return MEPReferenceExtractor.GetDuctElementReferences(view, dimensionableElements);

            case BuiltInCategory.OST_SpecialityEquipment:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_StructuralColumns:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_StructuralFraming:
                // Framing uses face references only for ByFaces; any other reference type falls
                // back to the generic element references.
                if (referenceType == DimensionReferenceType.ByFaces)
                    return FamilyInstanceReferenceExtractor.GetFramingFaceReferences(view, dimensionRefinery);

                return ReferenceExtractorUtil.GetElementReferences(dimensionableElements, view);

            case BuiltInCategory.OST_StructuralFoundation:
                // Foundations share the floor and ceiling extractor, which receives referenceType
                // but not customReferences.
                return StructuralReferenceExtractor.GetFloorsOrCeilingsReferences(view, categoryId, dimensionRefinery, references, referenceType);

            case BuiltInCategory.OST_PlumbingFixtures:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_MechanicalEquipment:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_LightingFixtures:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_ElectricalFixtures:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_ElectricalEquipment:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_Casework:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            // Matched by a raw integer value and sent to the railing extractor, the same as
            // OST_StairsRailing.
            case (BuiltInCategory)(-2000946):
                return ArchitecturalReferenceExtractor.GetRailingReferences(dimensionableElements);

            // Curtain grids and mullions go through the wall extractor with the full refinery.
            case BuiltInCategory.OST_CurtainGridsWall:
                return ArchitecturalReferenceExtractor.GetWallDimensionReferences(view, dimensionRefinery, references);

            // Levels, grids and room separation lines use the generic element references and
            // ignore referenceType.
            case BuiltInCategory.OST_Levels:
                return ReferenceExtractorUtil.GetElementReferences(dimensionableElements, view);

            case BuiltInCategory.OST_Grids:
                return ReferenceExtractorUtil.GetElementReferences(dimensionableElements, view);

            case BuiltInCategory.OST_CurtainWallMullions:
                return ArchitecturalReferenceExtractor.GetWallDimensionReferences(view, dimensionRefinery, references);

            case BuiltInCategory.OST_Rooms:
                var roomRefs = ArchitecturalReferenceExtractor.GetRoomReferences(view, dimensionRefinery);
                return roomRefs;

            case BuiltInCategory.OST_GenericModel:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_StairsRailing:
                return ArchitecturalReferenceExtractor.GetRailingReferences(dimensionableElements);

            case BuiltInCategory.OST_Columns:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_Furniture:
                return FamilyInstanceReferenceExtractor.GetFamilyInstanceReferences(view, categoryId, dimensionRefinery, references, customReferences, referenceType);

            case BuiltInCategory.OST_RoomSeparationLines:
                return ReferenceExtractorUtil.GetElementReferences(dimensionableElements, view);

            case BuiltInCategory.OST_Ceilings:
            case BuiltInCategory.OST_Floors:
                return StructuralReferenceExtractor.GetFloorsOrCeilingsReferences(view, categoryId, dimensionRefinery, references, referenceType);

            case BuiltInCategory.OST_Doors:
            case BuiltInCategory.OST_Windows:
                // Doors and windows receive the element list and dimension line rather than the
                // refinery, so its Settings do not reach this extractor.
                return ArchitecturalReferenceExtractor.GetDoorOrWindowReferences(view, dimensionRefinery.ElementsBeingDimensioned, dimensionRefinery.Line, references);

            case BuiltInCategory.OST_Walls:
                return ArchitecturalReferenceExtractor.GetWallDimensionReferences(view, dimensionRefinery, references);

            default:
                // An unsupported category logs a warning naming the category and returns an empty
                // array, so the caller appends nothing for it.
                var taskLog = new TaskLog
                {
                    ElementId = categoryId.ToString(),
                    ElementAction = ElementAction.FamilyReference,
                    Status = Status.Warning,
                    Notes = $"Category {(BuiltInCategory)categoryId} reference is not set"
                };

                CYROREXLogger.Log(taskLog);

                return new ReferenceArray();
        }
    }
}
