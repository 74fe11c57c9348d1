/*
 * Holds a dimension line, the wrappers being dimensioned along it, the reference array gathered
 * for it and refinery settings. Both constructors create default settings.
 * DuplicateDimensionRefinery reuses a refinery's line for a different element list, copying the
 * settings into fresh lists so that changing the copy's lists leaves the source unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers
{
    public class DimensionRefinery
    {
        public IList<DimElement> ElementsBeingDimensioned { get; set; }
        public ReferenceArray References { get; set; }
        public Line Line { get; set; }
        public ElementRefinerySettings Settings { get; set; }
        public bool OverrideReferenceForGraphics { get; set; }

        public DimensionRefinery()
        {
            Settings = new ElementRefinerySettings();
        }

        public DimensionRefinery(Line l, IList<DimElement> dimElements)
        {
            Line = l;
            ElementsBeingDimensioned = dimElements;
            Settings = new ElementRefinerySettings();
        }

        public static DimensionRefinery DuplicateDimensionRefinery(DimensionRefinery dimensionRefinery,
            IList<DimElement> elements)
        {
            // The copy shares the same Line object and gets no References. When the source
            // Settings is null, defaults apply: CategoryId -1, UseStoredFamilyReferences false,
            // AddGridLevelReference true and empty lists.
            var dR = new DimensionRefinery(dimensionRefinery.Line, elements)
            {
                Settings = new ElementRefinerySettings
                {
                    CategoryId = dimensionRefinery.Settings?.CategoryId ?? -1,
                    UseStoredFamilyReferences = dimensionRefinery.Settings != null && dimensionRefinery.Settings.UseStoredFamilyReferences,
                    AddGridLevelReference = dimensionRefinery.Settings == null ||
                                            dimensionRefinery.Settings.AddGridLevelReference,
                    PointsToReviseWallReferences =
                dimensionRefinery.Settings?.PointsToReviseWallReferences?.ToList() ?? new List<XYZ>(),
                    ReferencesSelectedIndexes = dimensionRefinery.Settings?.ReferencesSelectedIndexes?.ToList() ??
                                                new List<int>(),
                    CustomReferencePlaneNames = dimensionRefinery.Settings?.CustomReferencePlaneNames !=
                                                null
                        ? new List<string>(dimensionRefinery.Settings.CustomReferencePlaneNames)
                        : new List<string>()
                },
                OverrideReferenceForGraphics = dimensionRefinery.OverrideReferenceForGraphics
            };
            return dR;
        }
    }
}
