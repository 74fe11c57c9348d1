/*
 * Wraps a curtain wall so its mullions can be dimensioned. The constructor measures the wall,
 * lifts its location curve to the base offset and derives a top curve from it. It then reads the
 * grid lines, panels and mullions from the wall's curtain grid. Next it sorts the mullions into
 * vertical and horizontal lists. Last, it keeps one mullion per column (the highest) and one per
 * row (the farthest along the wall). The two private steps must run in that order, because the
 * selection step reads only the lists the sorting step fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using EvraVio.CYROREX.Model.Converters;

namespace EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers
{
    public class CurtainWallDimElement : DimElement
    {
        public CurtainGrid CurtainGrid;
        public Curve WallTopCurve { get; set; }

        private double WLength { get; set; }
        public double WHeight { get; set; }
        private double WWidth { get; set; }
        public List<MullionDimElement> AllMullions { get; set; } = [];
        public List<MullionDimElement> AllVerticalMullions { get; set; } = [];
        public List<MullionDimElement> AllHorizontalMullions { get; set; } = [];
        public List<MullionDimElement> FinalVerticalMullions { get; set; } = [];
        public List<MullionDimElement> FinalHorizontalMullions { get; set; } = [];
        public List<Panel> CurtainWallPanels { get; set; } = [];
        public List<CurtainGridLine> HorizontalCurtainGridLines { get; set; } = [];
        public List<CurtainGridLine> VerticalCurtainGridLines { get; set; } = [];

        /// <summary>
        /// The base constructor stores wallCurve unchanged as ElementCurve; the block below shifts
        /// it and derives the other geometry from it.
        /// </summary>
        public CurtainWallDimElement(Wall wall, Curve wallCurve) : base(new ModelElement(wall), wallCurve)
        {
            {
                CurtainGrid = wall.CurtainGrid;
                var doc = wall.Document;
                // Get the value of the base offset
                var baseOffset = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET).AsDouble();
                // Store the element Height without the elevation
                var wLocHeight = wall.get_BoundingBox(null);
                // Height is the Z extent of the model bounding box, so it is independent of the
                // level elevation the wall sits on.
                WHeight = wLocHeight.Max.Z - wLocHeight.Min.Z;
                WWidth = wall.WallType.Width;

                // Normalizing the location curve to z= base offset
                ElementCurve = ElementCurve.CreateTransformed(
                    Transform.CreateTranslation(
                        baseOffset * XYZ.BasisZ));
                // Length is taken after the shift, which does not change it, and WallTopCurve
                // below is built from this shifted curve.
                WLength = ElementCurve.Length;
                // Get the wall Top Curve
                WallTopCurve =
                    ElementCurve.CreateTransformed(
                        Transform.CreateTranslation(WHeight * XYZ.BasisZ));

                // U grid lines are stored as horizontal and V grid lines as vertical; any id that
                // does not resolve to the expected type becomes a null entry because of the as
                // cast.
                HorizontalCurtainGridLines.AddRange(CurtainGrid.GetUGridLineIds().Select(x => doc.GetElement(x) as CurtainGridLine));
                VerticalCurtainGridLines.AddRange(CurtainGrid.GetVGridLineIds().Select(x => doc.GetElement(x) as CurtainGridLine));
                CurtainWallPanels.AddRange(CurtainGrid.GetPanelIds().Select(x => doc.GetElement(x) as Panel));
                AllMullions.AddRange(CurtainGrid.GetMullionIds().Select(x => doc.GetElement(x) as Mullion)
                    .Select(j => new MullionDimElement(j)));
            }

            // Sorting must come first, since FiguredTopAndRightMullions groups only
            // AllVerticalMullions and AllHorizontalMullions.
            GetHorizontalAndVerticalMullions();
            FiguredTopAndRightMullions();
        }

        private void GetHorizontalAndVerticalMullions()
        {
            foreach (var element in AllMullions)
            {
                // Wrappers without a curve are skipped, so they never reach the vertical or
                // horizontal lists.
                if (element == null || element.MullionCurve == null) continue;
                var currentEdgeDirection = element.MullionCurve.Direction();

                // A mullion parallel to Z is vertical, and one parallel to the wall's curve is
                // horizontal; a mullion matching neither, such as a sloped one, is left out of
                // both lists.
                if (currentEdgeDirection.IsParallel(XYZ.BasisZ))
                {
                    AllVerticalMullions.Add(element);
                }
                else if (currentEdgeDirection.IsParallel(ElementCurve.Direction()))
                {
                    AllHorizontalMullions.Add(element);
                }
            }
        }

        private void FiguredTopAndRightMullions()
        {
            var topMullions = new List<IGrouping<double, MullionDimElement>>();
            var rightMullions = new List<IGrouping<double, MullionDimElement>>();

            // Vertical mullions are grouped into columns by their point's X rounded to 0.1, or by
            // Y when the wall runs along Y, where X does not vary; for example X values 2.96 and
            // 3.04 both round to 3.0 and share a column.
            topMullions = !ElementCurve.Direction().IsParallel(XYZ.BasisY)
                ? AllVerticalMullions.GroupBy(x => Math.Round(x.MullionPoint.X, 1)).ToList()
                : AllVerticalMullions.GroupBy(x => Math.Round(x.MullionPoint.Y, 1)).ToList();

            foreach (var groupedMullions in topMullions)
            {
                var mullionsToDimension = groupedMullions.ToList();
                // Each column keeps the mullion with the highest point Z; on a tie, FirstOrDefault
                // returns the earliest one in list order.
                var maxDistance = mullionsToDimension.Select(j => j.MullionPoint.Z).Max();
                FinalVerticalMullions.Add(mullionsToDimension.FirstOrDefault(x => x.MullionPoint.Z.Equals(maxDistance)));
            }

            // Horizontal mullions are grouped into rows by point Z rounded to 0.1; each row then
            // keeps the mullion farthest from the curve's start point, the one nearest the wall's
            // end.
            rightMullions = AllHorizontalMullions.GroupBy(x => Math.Round(x.MullionPoint.Z, 1)).ToList();
            foreach (var groupedMullions in rightMullions)
            {
                var mullionsToDimension = groupedMullions.ToList();
                var maxDistance = mullionsToDimension.Select(x => x.MullionPoint.DistanceTo(ElementCurve.GetEndPoint(0))).Max();
                // The exact equality works because the distance here is computed the same way as
                // the maximum just found.
                FinalHorizontalMullions.Add(mullionsToDimension.FirstOrDefault(x => x.MullionPoint.DistanceTo(ElementCurve.GetEndPoint(0)).Equals(maxDistance)));
            }
        }
    }
}
