/*
 * Builds dimension refineries for the length of straight pipes, ducts and cable trays in an
 * elevation or section view. Each public method first checks that its length option was chosen and
 * keeps only elements of its own class. It then calls one shared builder, which finds the end
 * faces of each run's solid and places a short line beside the run in the view plane. Runs seen
 * end-on are counted and logged as one warning per call. Runs without a straight location, or with
 * fewer than two end faces, are skipped without a log.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.ElevationSection
{
    /// <summary>
    /// Builds the length dimension lines of pipes, ducts and cable trays in an elevation or section view:
    /// each run is dimensioned between the two end faces of its solid, on a line beside it in the view plane.
    /// </summary>
    public class DimensionRefineryElevationMEP : DimensionRefinery
    {
        public static List<DimensionRefinery> CreatePipeDimensionRefineriesLengthInElevation(View view,
            IList<ModelElement> elements, List<DimensionOption> dimensionOptions, double dimensionOffset)
        {
            if (!HasOption(view, dimensionOptions, DimensionOption.PipesLength, BuiltInCategory.OST_PipeCurves, "Pipes"))
                return new List<DimensionRefinery>();

            // Elements are filtered by runtime class, so one mixed list can be passed to all three
            // methods.
            return CreateLengthDimensionRefineries(view, elements.Where(x => x?.Element is Pipe).ToList(),
                dimensionOffset, BuiltInCategory.OST_PipeCurves, "Pipes", "pipe");
        }

        public static List<DimensionRefinery> CreateDuctDimensionRefineriesLengthInElevation(View view,
            IList<ModelElement> elements, List<DimensionOption> dimensionOptions, double dimensionOffset)
        {
            if (!HasOption(view, dimensionOptions, DimensionOption.DuctsLength, BuiltInCategory.OST_DuctCurves, "Ducts"))
                return new List<DimensionRefinery>();

            return CreateLengthDimensionRefineries(view, elements.Where(x => x?.Element is Duct).ToList(),
                dimensionOffset, BuiltInCategory.OST_DuctCurves, "Ducts", "duct");
        }

        public static List<DimensionRefinery> CreateCableTrayDimensionRefineriesLengthInElevation(View view,
            IList<ModelElement> elements, List<DimensionOption> dimensionOptions, double dimensionOffset)
        {
            if (!HasOption(view, dimensionOptions, DimensionOption.CableTraysLength, BuiltInCategory.OST_CableTray, "Cable Tray"))
                return new List<DimensionRefinery>();

            return CreateLengthDimensionRefineries(view, elements.Where(x => x?.Element is CableTray).ToList(),
                dimensionOffset, BuiltInCategory.OST_CableTray, "Cable Tray", "cable tray");
        }

        /// <summary>
        /// Length is the only option these categories have in elevation; without it nothing is built and a
        /// warning is logged.
        /// </summary>
        private static bool HasOption(View view, List<DimensionOption> dimensionOptions, DimensionOption lengthOption,
            BuiltInCategory category, string categoryLabel)
        {
            // A null option list counts as no option, so the warning below is logged once for this
            // view and category.
            if (dimensionOptions != null && dimensionOptions.Contains(lengthOption)) return true;

            CYROREXLogger.Log(new TaskLog()
            {
                ElementId = $"{view.Id} - {(int)category}",
                ElementName = view.Title + " - " + categoryLabel,
                ElementAction = ElementAction.ElementsBeingDimensioned,
                Status = Status.Warning,
                Notes = "No length dimension option has been selected for elevations and sections."
            });
            return false;
        }

        private static List<DimensionRefinery> CreateLengthDimensionRefineries(View view, IList<ModelElement> modelElements,
            double offset, BuiltInCategory category, string categoryLabel, string elementLabel)
        {
            var dimensionRefineries = new List<DimensionRefinery>();
            // References are computed so that the end faces found below can be dimensioned to.
            var options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = false };

            // At coarse detail the solids may be hidden, so non-visible geometry is requested to
            // still reach the end faces.
            if (view.DetailLevel == ViewDetailLevel.Coarse)
                options.IncludeNonVisibleObjects = true;

            var viewDirection = view.ViewDirection.Normalize();
            var endOnCount = 0;
            foreach (var modelElement in modelElements)
            {
                // Only runs whose location is a straight line are dimensioned; a curve of any
                // other kind skips the element with no log.
                if (modelElement.Element.Location is not LocationCurve locationCurve ||
                    locationCurve.Curve is not Line runLine)
                    continue;

                var direction = runLine.Direction.Normalize();

                // A run along the view direction is seen end-on and has no length in the view.
                if (direction.IsParallel(viewDirection))
                {
                    endOnCount++;
                    continue;
                }

                var endFaces = new List<Face>();
                foreach (GeometryObject geometryObject in modelElement.Element.get_Geometry(options))
                {
                    // Only solids of the element's own geometry are searched; instance geometry
                    // objects are passed over.
                    if (!geometryObject.IsElementGeometry || geometryObject is not Solid solid) continue;
                    foreach (Face face in solid.Faces)
                    {
                        // A planar face whose normal lies along the run counts as an end face,
                        // since the side faces of a straight run have normals across it.
                        if (face is PlanarFace planarFace && planarFace.FaceNormal.IsParallel(direction))
                            endFaces.Add(face);
                    }
                }

                // A run with fewer than two end faces, for example when no solid is returned, is
                // skipped with no log.
                if (endFaces.Count < 2) continue;

                // The run direction projected on the view plane, and the in-plane direction across it.
                var inPlaneDirection = (direction - viewDirection * direction.DotProduct(viewDirection)).Normalize();
                var acrossDirection = viewDirection.CrossProduct(inPlaneDirection).Normalize();

                var midPoint = runLine.Evaluate(0.5, true);
                // The run's midpoint is projected along the view direction onto the plane through
                // the view origin, so the line lies in the view plane.
                var startPoint = midPoint - viewDirection * viewDirection.DotProduct(midPoint - view.Origin);
                // A zero offset leaves the line through the projected midpoint.
                if (offset > 0 || offset < 0)
                    startPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, acrossDirection, offset);

                // The line only fixes position and direction; its length of 1 does not limit the dimension.
                var endPoint = XYZUtil.MovePointByVectorAndDistance(startPoint, inPlaneDirection, 1);
                // Skips the run rather than calling Line.CreateBound on a line shorter than
                // Revit's short curve tolerance.
                if (startPoint.DistanceTo(endPoint) <= view.Document.Application.ShortCurveTolerance) continue;

                // Each end face becomes a dimension element of the same model element, so the
                // dimension spans the run from face to face.
                var dimElements = endFaces.Select(face => new DimElement(modelElement, face)).ToList();
                dimensionRefineries.Add(new DimensionRefinery(Line.CreateBound(startPoint, endPoint), dimElements));
            }

            // One warning per call gives the count of end-on runs, worded in the singular or
            // plural: "1 pipe" or "3 pipes".
            if (endOnCount > 0)
                CYROREXLogger.Log(new TaskLog()
                {
                    ElementId = $"{view.Id} - {(int)category}",
                    ElementName = view.Title + " - " + categoryLabel,
                    ElementAction = ElementAction.ElementsBeingDimensioned,
                    Status = Status.Warning,
                    Notes = endOnCount == 1
                        ? $"{endOnCount} {elementLabel} was not dimensioned because it runs along the view direction."
                        : $"{endOnCount} {elementLabel}s were not dimensioned because they run along the view direction."
                });

            return dimensionRefineries;
        }
    }
}
