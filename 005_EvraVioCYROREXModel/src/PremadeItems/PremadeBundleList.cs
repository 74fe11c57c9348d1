/*
 * Lists the premade bundles. Bundles is an expression-bodied property, so every read builds a new
 * array of nine new bundle instances and runs each bundle's constructor again.
 */
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Task;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.PremadeItems
{
    public static class PremadeBundleList
    {
        public static IEnumerable<CYROREXBundle> Bundles => new CYROREXBundle[] { new EnlargedPlansBundle(), new AnnotateFloorPlansBundle(), new CurtainWallElevationsBundle(), new AreaPlansBundle(), new StructuralDocumentationBundle(), new MEPDocumentationBundle(), new InteriorElevationsBundle(), new FullFloorPlanDocumentationBundle(), new AssemblyDocumentationBundle() };
    }
}
