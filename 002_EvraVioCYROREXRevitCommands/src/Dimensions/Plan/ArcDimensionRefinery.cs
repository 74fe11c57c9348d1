/*
 * Holds what one arc wall needs for a radial and an arc-length dimension: the arc, four Revit
 * references and the location-reference choice. The constructor sets the arc and the choice, and
 * makes the element with that arc the only entry in the inherited ElementsBeingDimensioned list.
 * The references are filled in afterwards.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model.CommandSettings.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Revit.Commands.Dimensions.DimensionReferences;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Plan
{
    public class ArcDimensionRefinery : DimensionRefinery
    {
        public Arc Arc { get; set; }
        public Reference FirstEndReference { get; set; }
        public Reference SecondEndReference { get; set; }
        public Reference ArcReferenceForRadial { get; set; }
        public Reference ArcReferenceForArchLength { get; set; }
        /// <summary>
        /// Integer form of the location-reference setting; the processor casts it to
        /// WallLocationReference to pick which face becomes the radial reference.
        /// </summary>
        public int WallLocationReferenceIndex { get; set; }

        public ArcDimensionRefinery(Arc arc, ModelElement modelElement, int wallLocationReferenceIndex)
        {
            Arc = arc;
            WallLocationReferenceIndex = wallLocationReferenceIndex;
            ElementsBeingDimensioned = new List<DimElement> { new DimElement(modelElement, arc) };
        }
    }
}
