/*
 * Finds the title block placed on a sheet and measures the margins of a title block type. The
 * margins come from opening the family document for editing and switching it to the type matching
 * the symbol. Its detail lines are collected, and an outline box is taken from the reference-line
 * curves. From the outline centre, the nearest vertical and horizontal lines on each side mark the
 * inner frame. Each margin is the gap between an outline corner and the matching inner corner. The
 * two methods do not call each other, and the measuring method must be called while the project
 * document has no open transaction.
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.Helpers.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Helpers
{
    public static class SheetUtil
    {
        /// <summary>
        /// Returns an instance of the titleblock placed on a sheet.
        /// If multiple instances exist on the sheet, returns the first.
        /// </summary>
        ///<param name="sheet">The sheet to search.</param>
        ///<returns>An instance of the titleblock placed on a sheet.</returns>
        public static FamilyInstance GetTitleBlockInstance(ViewSheet sheet)
        {
            // The document is taken from the sheet so the dependent id can be resolved to an
            // element below.
            Document doc = sheet.Document;
            // Only elements in the title block category that depend on the sheet are listed, and
            // the first is taken; FirstOrDefault gives null when the sheet has none.
            ElementId id = sheet.GetDependentElements(
              new ElementCategoryFilter(
                BuiltInCategory.OST_TitleBlocks))
              .FirstOrDefault();

            // A sheet without a title block falls through to the null return.
            if (id != null)
            {
                // The cast with "as" yields null if the element is not a FamilyInstance.
                return doc.GetElement(id) as FamilyInstance;

            }
            return null;
        }

        /// <summary>
        /// returns the border size of the titleblock
        /// </summary>
        /// <param name="titleblockFamily">the titleblock Family</param>
        /// <param name="rightBorder">the border size on the right -> border from the right</param>
        /// <param name="topBorder">the border size on the right -> border from the top</param>
        /// <param name="leftBorder">the border size on the right -> border from the left</param>
        /// <param name="bottomBorder">the border size on the right -> border from the bottom</param>
        public static bool GetTitleBlockBorderWidths(FamilySymbol titleblockFamily, out double rightBorder, out double topBorder, out double leftBorder, out double bottomBorder, out BoundingBoxUV titleBlockFamilyOutline)
        {
            bool returnValue = true;
            // Outputs start at zero and null, so every early false return leaves zero margins and
            // no outline.
            rightBorder = topBorder = leftBorder = bottomBorder = 0;
            titleBlockFamilyOutline = null;
            if (titleblockFamily == null) return false;
            Document doc = titleblockFamily.Document;
            // Returns before opening the family when the project document is inside a transaction
            // or is read-only.
            if (doc.IsModifiable || doc.IsReadOnly) return false;
            Document familyDoc = doc.EditFamily(titleblockFamily.Family);
            FamilyManager fm = familyDoc.FamilyManager;
            FamilyType familyType = null;
            foreach (FamilyType ft in fm.Types)
            {
                // Type names are compared without regard to case to find the family type matching
                // the given symbol.
                if (ft.Name.ToLower() == titleblockFamily.Name.ToLower())
                {
                    familyType = ft;
                    break;
                }
            }
            // The current type is switched only when it differs, inside a transaction on the
            // family document, so the curves read below follow that type's values.
            if (familyType != null && fm.CurrentType.Name != familyType.Name)
            {
                Transaction t = new Transaction(familyDoc).SetErrorHandling() as Transaction;
                t.Start("change current family type");
                fm.CurrentType = familyType;
                t.Commit();
            }
            // Detail curves of the family are gathered, and curves in the category with the listed
            // id are dropped.
            CurveElementFilter curveFilter = new CurveElementFilter(CurveElementType.DetailCurve);
            IEnumerable<DetailCurve> col = new FilteredElementCollector(familyDoc)
                                  .WherePasses(curveFilter)
                                  .ToElements()
                                  .Where(e => e.Category.Id.GetElementIdInteger() != -2000083)
                                  .OfType<DetailCurve>();
            // Keeps the curves whose reference-line flag is not driven by a family parameter;
            // these are the candidate frame lines.
            DetailCurve[] curves = col
                                    .Where(d => {
                                        var param = d.get_Parameter(BuiltInParameter.CURVE_IS_REFERENCE_LINE);
                                        return param == null || fm.GetAssociatedFamilyParameter(param) == null;
                                    }).ToArray();

            // Keeps curves with no reference-line parameter or with the flag set (non-zero); these
            // set the outline box.
            DetailCurve[] boundingCurvesHeight = col
                                                .Where(d => {
                                                    var param = d.get_Parameter(BuiltInParameter.CURVE_IS_REFERENCE_LINE);
                                                    return param == null || param.AsInteger() != 0;
                                                }).ToArray();

            // Vertical lines longer than .003 (internal units) are candidates for the left and
            // right inner edges.
            List<Line> lines = (from Curve c in (from d in curves
                                                 select d.GeometryCurve)
                                where c is Line && ((Line)c).Direction.IsParallel(XYZ.BasisY)
                                                                       where ((Curve)c).Length > .003
                                select c).Cast<Line>().ToList();

            // Horizontal lines of the same minimum length are candidates for the top and bottom
            // inner edges.
            List<Line> lineH = (from Curve c in (from d in curves
                                                 select d.GeometryCurve)
                                where c is Line && ((Line)c).Direction.IsParallel(XYZ.BasisX)
                                                                       where ((Curve)c).Length > .003
                                select c).Cast<Line>().ToList();

            // The outline box is built from the reference curves by the
            // MakeBoundingBoxFromElements extension, called on the family's first sheet view.
            BoundingBoxXYZ bb = new FilteredElementCollector(familyDoc).OfClass(typeof(ViewSheet)).ToElements().Cast<ViewSheet>().FirstOrDefault().MakeBoundingBoxFromElements(boundingCurvesHeight);

            BoundingBoxUV b = new BoundingBoxUV(bb.Min.X, bb.Min.Y, bb.Max.X, bb.Max.Y);

            UV min = b.Min;
            UV max = b.Max;
            // For an outline from (0,0) to (2,1), the centre is (1,0.5).
            XYZ center = new XYZ((max.U + min.U) / 2, (max.V + min.V) / 2, 0);
            // An unbounded horizontal line through the centre is intersected with each vertical
            // candidate.
            Line l1 = Line.CreateUnbound(center, XYZ.BasisX);

            double minimumDistanceForPositiveX = Double.PositiveInfinity;
            double minimumDistanceForNegativeX = Double.PositiveInfinity;
            Line boundaryOnPositiveXAxis = null;
            Line boundaryOnNegativeXAxis = null;
            foreach (Line l in lines)
            {
                XYZ intersectionPoint = CurveUtil.FindIntersectionsWithCurves(l1, l).FirstOrDefault();
                if (intersectionPoint != null)
                {
                    double distance = intersectionPoint.DistanceTo(center);
                    // A hit exactly at the centre's X is counted on the negative side; on each
                    // side only the closest line is kept.
                    if (intersectionPoint.X > center.X)
                    {
                        if (distance < minimumDistanceForPositiveX)
                        {
                            minimumDistanceForPositiveX = distance;
                            boundaryOnPositiveXAxis = l;
                        }
                    }
                    else
                    {
                        if (distance < minimumDistanceForNegativeX)
                        {
                            minimumDistanceForNegativeX = distance;
                            boundaryOnNegativeXAxis = l;
                        }
                    }
                }
            }

            // The chosen line is cloned and made unbound so it meets the horizontal edge at a
            // corner even when the two segments do not touch.
            Line positiveXLine;
            if (boundaryOnPositiveXAxis != null)
            {
                positiveXLine = boundaryOnPositiveXAxis.Clone() as Line;
                positiveXLine.MakeUnbound();
            }
            else
            {
                // With no right edge found, the outline's right side stands in and the result
                // becomes false.
                positiveXLine = Line.CreateUnbound(new XYZ(b.Max.U, b.Max.V, 0), -XYZ.BasisY);
                returnValue = false;
            }

            Line negativeXLine;
            if (boundaryOnNegativeXAxis != null)
            {
                negativeXLine = boundaryOnNegativeXAxis.Clone() as Line;
                negativeXLine.MakeUnbound();
            }
            else
            {
                // With no left edge found, the outline's left side stands in, again making the
                // result false.
                negativeXLine = Line.CreateUnbound(new XYZ(b.Min.U, b.Min.V, 0), XYZ.BasisY);
                returnValue = false;
            }

            // The same nearest-line search is repeated vertically through the centre with the
            // horizontal candidates.
            Line l2 = Line.CreateUnbound(center, XYZ.BasisY);

            double minimumDistanceForPositiveY = Double.PositiveInfinity;
            double minimumDistanceForNegativeY = Double.PositiveInfinity;
            Line boundaryOnPositiveYAxis = null;
            Line boundaryOnNegativeYAxis = null;
            foreach (Line l in lineH)
            {
                XYZ intersectionPoint = CurveUtil.FindIntersectionsWithCurves(l2, l).FirstOrDefault();
                if (intersectionPoint != null)
                {
                    double distance = intersectionPoint.DistanceTo(center);
                    if (intersectionPoint.Y > center.Y)
                    {
                        if (distance < minimumDistanceForPositiveY)
                        {
                            minimumDistanceForPositiveY = distance;
                            boundaryOnPositiveYAxis = l;
                        }
                    }
                    else
                    {
                        if (distance < minimumDistanceForNegativeY)
                        {
                            minimumDistanceForNegativeY = distance;
                            boundaryOnNegativeYAxis = l;
                        }
                    }
                }
            }

            Line positiveYLine;
            if (boundaryOnPositiveYAxis != null)
            {
                positiveYLine = boundaryOnPositiveYAxis.Clone() as Line;
                positiveYLine.MakeUnbound();
            }
            else
            {
                positiveYLine = Line.CreateUnbound(new XYZ(b.Min.U, b.Max.V, 0), XYZ.BasisX);
                returnValue = false;
            }


            Line negativeYLine;
            if (boundaryOnNegativeYAxis != null)
            {
                negativeYLine = boundaryOnNegativeYAxis.Clone() as Line;
                negativeYLine.MakeUnbound();
            }
            else
            {
                negativeYLine = Line.CreateUnbound(new XYZ(b.Max.U, b.Min.V, 0), -XYZ.BasisX);
                returnValue = false;
            }

            // The top and right lines give the inner top-right corner; the bottom and left lines
            // give the inner bottom-left corner.
            XYZ intersectionPointPositive = CurveUtil.FindIntersectionsWithCurves(positiveYLine, positiveXLine).FirstOrDefault();
            XYZ intersectionPointNegative = CurveUtil.FindIntersectionsWithCurves(negativeYLine, negativeXLine).FirstOrDefault();

            // A missing intersection falls back to the outline corner, which yields a zero margin
            // on those sides.
            if (intersectionPointPositive == null || intersectionPointNegative == null)
            {
                if (intersectionPointPositive == null)
                {
                    intersectionPointPositive = new XYZ(b.Max.U, b.Max.V, 0);
                    returnValue = false;
                }

                if (intersectionPointNegative == null)
                {
                    intersectionPointNegative = new XYZ(b.Min.U, b.Min.V, 0);
                    returnValue = false;
                }
            }

            // With the outline max at (2,1) and the inner corner at (1.9,0.95), the right margin
            // is 0.1 and the top margin is 0.05.
            rightBorder = max.U - intersectionPointPositive.X;
            topBorder = max.V - intersectionPointPositive.Y;

            // With the outline min at (0,0) and the inner corner at (0.05,0.04), the left margin
            // is 0.05 and the bottom margin is 0.04.
            leftBorder = intersectionPointNegative.X - min.U;
            bottomBorder = intersectionPointNegative.Y - min.V;

            titleBlockFamilyOutline = b;
            // The family document is closed without saving, so the type switch is never written
            // back to the family.
            familyDoc.Close(false);
            return returnValue;
        }
    }
}
