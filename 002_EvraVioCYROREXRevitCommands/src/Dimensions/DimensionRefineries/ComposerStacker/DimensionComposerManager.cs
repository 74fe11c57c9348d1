using Autodesk.Revit.DB;

using EvraVio.CYROREX.Core.Helpers.Extensions;

using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;

using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Shared;

using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionRefineries.ComposerStacker
{
    /// <summary>
    /// Manages dimension stacking layers for complex dimension operations
    /// Extracted from DimensionViewsByCategoryCommand to handle multi-layer dimension stacking
    /// </summary>
    public class DimensionComposerManager
    {
        // Track dimension layers for BOTH Direction and Proximity stacking (depends on EnableDirectionGrouping)
        private readonly List<DimensionLayer> _dimensionLayers = new List<DimensionLayer>();

        private readonly View view;

        private readonly double offsetBetweenLayers;

        public DimensionComposerManager(View v, double baseOffset)
        {
            view = v;
            offsetBetweenLayers = baseOffset;
        }

        /// <summary>
        /// Calculate layer offset for stacking complex dimension options
        /// </summary>
        public double CalculateLayerOffset(
            int layerIndex,
            DimensionOption dimensionOption,
            int categoryId,
            List<DimensionRefinery> refineries,
            int totalLayers = 0,
            bool useReverseOffset = false,
            DimensionCategorySetting
            categorySettings = null,
            DimensionCategorySetting firstLayerSettings = null
            )
        {
            // Only the refineries list is looked at. The other parameters are taken in but never
            // change the result. An empty list returns the plain spacing whatever layerIndex is.
            if (refineries.Any())
            {
                // First layer stays in place, later layers are shifted by layerIndex * offset
                var minOffset = this.view.Document.Application.ShortCurveTolerance * 10; // Minimum offset for each layer
                // Layer 0 always gets offset 0, so it stays where the first line of the group
                // sits. A later layer gets layerIndex * spacing, but never less than ten times the
                // application's short-curve tolerance. That keeps a zero or tiny spacing from
                // stacking lines on top of each other. For example, with a spacing of 0.5, layer 3
                // lands at 1.5. With a spacing of 0, layer 3 falls back to the tolerance floor.
                return layerIndex==0 ? 0 : Math.Max(offsetBetweenLayers * (layerIndex), minOffset);
            }

            // Without refineries use the base spacing
            return offsetBetweenLayers;
        }

        /// <summary>
        /// Register dimension layer for consistent stacking
        /// </summary>
        public void RegisterLayer(
            int layerIndex,
            DimensionOption dimensionOption,
            int categoryId,
            List<Autodesk.Revit.DB.Dimension> dimensions,
            double offset)
        {
            // Check if this exact layer+option+category combination is already registered
            var existingLayer = _dimensionLayers.FirstOrDefault(layer =>
                layer.LayerIndex == layerIndex &&
                layer.DimensionOption == dimensionOption &&
                layer.CategoryId == categoryId);

            // Layers are keyed by layer index, option and category. A repeat registration replaces
            // the dimensions and the applied offset. Direction and CalculatedOffset keep the
            // values from the first registration.
            if (existingLayer != null)
            {
                // Update existing layer
                existingLayer.ActualDimensions = dimensions;
                existingLayer.ActualOffset = offset;


                return;
            }

            // Extract direction from the actual dimensions
            XYZ direction = ExtractDirectionFromDimensions(dimensions);

            // Create new layer registration
            var newLayer = new DimensionLayer
            {
                LayerIndex = layerIndex,
                DimensionOption = dimensionOption,
                CategoryId = categoryId,
                Direction = direction,
                ActualDimensions = dimensions,
                ActualOffset = offset,
                CalculatedOffset = offset
            };

            _dimensionLayers.Add(newLayer);
        }

        /// <summary>
        /// Extract direction from a list of dimensions
        /// </summary>
        private XYZ ExtractDirectionFromDimensions(List<Autodesk.Revit.DB.Dimension> dimensions)
        {
            // A null or empty list gives a null direction. The layer is still registered.
            if (dimensions == null || !dimensions.Any())
                return null;

            // Calculate from the first dimension
            try
            {
                var sampleDim = dimensions.First();
                if (sampleDim?.Curve != null)
                {
                    // The direction comes only from the first dimension. It is taken as
                    // representative of the whole layer.
                    return sampleDim.Curve.Direction().Normalize();
                }
            }
            catch
            {
                // No direction if line extraction fails
            }

            // Null is also returned when the first dimension has no curve, or when reading its
            // direction throws.
            return null;
        }





        /// <summary>
        /// Preprocess dimension options for complex dimension processing
        /// </summary>
        public static Dictionary<(int categoryId, DimensionOption dimensionOption), List<DimensionRefinery>>
        PreprocessDimensionOptions(
            View view,
            List<DimensionElementData> groupedDimensionData,
            List<(int categoryId, DimensionOption dimensionOption)> orderOfDimensionOptions,
            SelectionModeEnum selectionMode,
            AnnotationCollision.AnnotationCollision annotationCollision
            )
        {
            // Add preprocessing step before executing different orders
            var preprocessedDimensionOptions = new Dictionary<(int categoryId, DimensionOption dimensionOption), List<DimensionRefinery>>();

            foreach (var orderItem in orderOfDimensionOptions)
            {
                // Find corresponding element data
                var targetElements = groupedDimensionData.FirstOrDefault(d => d.Settings.CategoryId == orderItem.categoryId)
                 ?.Elements;
                var settings = groupedDimensionData
                    .FirstOrDefault(d => d.Settings.CategoryId == orderItem.categoryId)?.Settings;

                // Order items whose category has no elements get no entry at all. Callers must not
                // assume every ordered option has a key.
                if (targetElements != null && targetElements.Any())
                {
                    // Create DimensionRefinery for the specific dimension option
                    var dimensionRefineries = DimensionViewsByCategoryCommand.CreateDimensionRefineriesForSpecificOption(
                        view, targetElements, settings, orderItem.dimensionOption,
                        selectionMode, annotationCollision);
                    // An order item listed twice maps to the same key, so the later result
                    // replaces the earlier one.
                    preprocessedDimensionOptions[orderItem] = dimensionRefineries;
                }
            }
            return preprocessedDimensionOptions;
        }

        /// <summary>
        /// Process dimension creation by direction and proximity groups
        /// </summary>
        public static List<Autodesk.Revit.DB.Dimension> ProcessDirectionAndProximityGroups(
Document doc,
View view,
Dictionary<XYZ, List<List<(DimensionRefinery Refinery, int CategoryId, DimensionOption
DimensionOption)>>> refineriesGroupedByDirectionAndProximity,
List<(int categoryId, DimensionOption dimensionOption)> orderOfDimensionOptions,
List<DimensionElementData> groupedDimensionData,
DimensionComposerManager stackManager,
AnnotationCollision.AnnotationCollision annotationCollision,
bool suppressIndividualLogging = false)
        {
            var allCreatedDimensions = new List<Autodesk.Revit.DB.Dimension>();

            // Process each direction group (or single group if direction grouping disabled)
            foreach (var directionGroup in refineriesGroupedByDirectionAndProximity)
            {
                var direction = directionGroup.Key;
                foreach (var proximityGroup in directionGroup.Value)
                {
                    // Sort by the configured order
                    var sortedProximityGroup = new List<(DimensionRefinery Refinery, int CategoryId,
                    DimensionOption DimensionOption)>();

                    // Refineries are emitted in the configured order. That order sets the layer
                    // index, and so the stacking distance, of each option.
                    foreach (var orderItem in orderOfDimensionOptions)
                    {
                        var matchingRefineries = proximityGroup.Where(r =>
                            r.CategoryId == orderItem.categoryId
                            && r.DimensionOption == orderItem.dimensionOption).ToList();

                        sortedProximityGroup.AddRange(matchingRefineries);
                    }

                    // Append remaining items that don't match any order configuration
                    var remainingItems = proximityGroup.Where(r =>
                        !orderOfDimensionOptions.Any(o =>
                            o.categoryId == r.CategoryId
                            && o.dimensionOption == r.DimensionOption)).ToList();

                    sortedProximityGroup.AddRange(remainingItems);

                    // Check if we need to reverse the offset direction
                    bool useReverseOffset = false;

                    bool shouldReverseOffset = false;
                    // Only the first item after sorting decides the stacking side for the whole
                    // proximity group. A grid-led group stacks along the group direction. Any
                    // other group stacks along the negated direction.
                    if (sortedProximityGroup.Any() &&
                        !IsGridDimensionOption(sortedProximityGroup.First().DimensionOption))
                    {
                        // Non-grid groups stack in the reverse direction
                        useReverseOffset = true;
                        shouldReverseOffset = true;
                    }
                    // The group key is used as the offset direction, so it must be non-null here.
                    // Negate is called on it when the group is non-grid.
                    var actualDirection = shouldReverseOffset ? direction.Negate() : direction;


                    // Process complex dimensions using new DimensionRefinery approach
                    var totalLayers = sortedProximityGroup.Count;

                    // All layers in a group are measured from the origin of the first usable line.
                    // This keeps the spacing relative to one shared base.
                    XYZ firstDimensionOrigin = null;

                    // The index is reset for each proximity group, so every group starts its own
                    // stack at offset 0.
                    int layerIndex = 0;
                    DimensionCategorySetting firstSetting = null;
                    if (sortedProximityGroup.Any())
                    {
                        var firstLayerCategoryId = sortedProximityGroup.First().CategoryId;

                        var settingCategory = groupedDimensionData
                            .FirstOrDefault(d => d.Settings.CategoryId == firstLayerCategoryId);
                        firstSetting = settingCategory?.Settings;
                    }
                    foreach (var (refinery, categoryId, dimensionOption) in sortedProximityGroup)
                    {
                        // Null refineries and refineries without a line are skipped before the
                        // index is incremented. Because of that, the next usable one takes the
                        // free layer slot.
                        if (refinery?.Line == null)
                        {
                            continue;
                        }

                        // Set first dimension origin for layer tracking
                        if (firstDimensionOrigin == null)
                        {
                            firstDimensionOrigin = refinery.Line.Origin;
                        }

                        // Get settings for BOTH StackingSpacing and ReverseDirectionOffset
                        var settingsCategory = groupedDimensionData.FirstOrDefault(d =>
                            d.Settings.CategoryId == categoryId);

                        // A single-item list is passed, so CalculateLayerOffset always takes the
                        // stacking branch here.
                        double currentOffset = stackManager.CalculateLayerOffset(
                            layerIndex,
                            dimensionOption,
                            categoryId,
                            new List<DimensionRefinery> { refinery },
                            totalLayers,
                            useReverseOffset, // Pass the reverse flag
                            settingsCategory?.Settings,
                            firstSetting);

                        // Create repositioned dimension line at calculated offset
                        var repositionedLine = DimensionRefineryUtilities.CreateRepositionedLine(view, refinery.Line,
                            firstDimensionOrigin, currentOffset, actualDirection);

                        // CRITICAL: Preserve the Settings property when creating new DimensionRefinery
                        var repositionedRefinery = new DimensionRefinery(repositionedLine,
                            refinery.ElementsBeingDimensioned)
                        {
                            Settings = refinery.Settings // Preserve the original settings
                        };

                        // When a category has no settings entry, no dimension is created and no
                        // layer is registered. The layer index still advances, which leaves a gap
                        // in the stack.
                        var setting = settingsCategory;
                        if (setting != null)
                        {
                            var dims = DimensionViewsByCategoryCommand.ProcessDimensionRefineries(doc,
                                     view, [repositionedRefinery], setting.Settings, annotationCollision,
                                     suppressLogging: suppressIndividualLogging)
                                     .Item1;
                            allCreatedDimensions.AddRange(dims);

                            // Register this layer with actual created dimensions
                            stackManager.RegisterLayer(layerIndex, dimensionOption, categoryId, dims, currentOffset);
                        }

                        // The index advances once per usable refinery, whether or not a dimension
                        // was actually created.
                        layerIndex++;
                    }
                }
            }

            return allCreatedDimensions;
        }

        /// <summary>
        /// Check if dimension option is grid type
        /// </summary>
        private static bool IsGridDimensionOption(DimensionOption dimensionOption)
        {
            // Only GridX and GridY count as grid options. Every other option stacks in reverse.
            return dimensionOption == DimensionOption.GridOverall || dimensionOption == DimensionOption.GridIndividual;
        }

        /// <summary>
        /// Dimension layer tracking class for stacking optimization
        /// Represents a single layer of dimensions with its geometric properties and stacking information
        /// </summary>
        private class DimensionLayer
        {
            /// <summary>
            /// The 0-based index of this layer in the stacking sequence
            /// Layer 0 is positioned closest to the original building element
            /// Higher layer indices are positioned further away from the element
            /// </summary>
            public int LayerIndex { get; set; }

            /// <summary>
            /// The direction vector along which this layer's dimensions are aligned,
            /// taken from the first created dimension
            /// </summary>
            public XYZ Direction { get; set; }

            /// <summary>
            /// The type of dimension being created on this layer (room, wall, grid, etc.)
            /// </summary>
            public DimensionOption DimensionOption { get; set; }

            /// <summary>
            /// The Revit category ID of elements being dimensioned on this layer
            /// Rooms (-2000160), Walls (-2000011), etc.
            /// </summary>
            public int CategoryId { get; set; }

            /// <summary>
            /// The actual Revit dimension objects created for this layer
            /// </summary>
            public List<Autodesk.Revit.DB.Dimension> ActualDimensions { get; set; }

            /// <summary>
            /// The offset calculated when the layer was first registered
            /// </summary>
            public double CalculatedOffset { get; set; }

            /// <summary>
            /// The offset last applied to this layer
            /// </summary>
            public double ActualOffset { get; set; }
        }
    }
}
