/*
 * Packs view trackers into a rectangular zone of a sheet, placing each viewport after the previous
 * one along a primary direction and starting a new line along a secondary direction when the
 * current line is full. The constructor fixes both directions, their spacings and the
 * anchor-to-center offset from the zone's anchor point and arrangement. SetViewPosition then
 * checks the view against the zone's pack item filters, asks CalcViewportOverallCenterpoint for a
 * center, and records the view in the newest ViewArray. PlacedViewArrays is the shared layout
 * state: every fit test and next position is measured from the arrays already placed, so views
 * must arrive in the order they should be laid out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Filters;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using ViewType = Autodesk.Revit.DB.ViewType;
using CYROREXViewType = EvraVio.CYROREX.Model.Enums.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
    /// <summary>
    /// Width and Height come from the Rectangle base, built from the center point and size given to
    /// the constructor; every fit test measures against them.
    /// </summary>
    public class ZoneTracker : Rectangle
    {
        private List<ViewType> revitScheduelViewTypes = new List<ViewType>
        {
            ViewType.Schedule
        };

        private List<ViewType> revitLegendViewTypes = new List<ViewType>
        {
            ViewType.Legend
        };

        /// <summary>
        /// The general views list also holds Schedule and Legend, so a check against it accepts
        /// those types too.
        /// </summary>
        private List<ViewType> revitViewViewTypes = new List<ViewType>
        {
            ViewType.FloorPlan,
            ViewType.AreaPlan,
            ViewType.CeilingPlan,
            ViewType.Elevation,
            ViewType.Section,
            ViewType.Detail,
            ViewType.ThreeD,
            ViewType.Schedule,
            ViewType.DraftingView,
            ViewType.Legend
        };

        private List<ViewType> revitPlanViewTypes = new List<ViewType>
        {
            ViewType.FloorPlan,
            ViewType.AreaPlan
        };

        private List<ViewType> revitRcpViewTypes = new List<ViewType>
        {
            ViewType.CeilingPlan
        };

        private List<ViewType> revitElevationViewTypes = new List<ViewType>
        {
            ViewType.Elevation
        };

        private List<ViewType> revitSectionViewTypes = new List<ViewType>
        {
            ViewType.Section
        };

        private List<ViewType> revitDetailViewTypes = new List<ViewType>
        {
            ViewType.Detail,
            ViewType.DraftingView
        };

        private List<ViewType> revitThreeDViewTypes = new List<ViewType>
        {
            ViewType.ThreeD
        };

        public ZoneSettings Settings { get; }

        private ElementId SheetId { get; }
 
        /// <summary>
        /// Flattens the arrays in the order they were created, and each array's views in the order
        /// they were added.
        /// </summary>
        public IEnumerable<ViewTracker> PositionedViews => PlacedViewArrays.SelectMany(pva => pva.PlacedViews);

        /// <summary>
        /// Each ViewArray is one row or column; the last one is the line that receives the next
        /// same-line view.
        /// </summary>
        public List<ViewArray> PlacedViewArrays { get; set; } = new List<ViewArray>();

        private IEnumerable<ElementId> EligibleViews { get; }

        private UV PrimaryViewArrayDirection { get; set; }

        private UV SecondaryViewArrayDirection { get; set; }

        private double PrimaryViewSpacingDistance { get; set; }

        private double SecondaryViewSpacingDistance { get; set; }

        private UV DirectionFromViewAnchorPointToViewCenter { get; set; }

        /// <summary>
        /// An overflow zone skips the pack item filters and takes any view that fits.
        /// </summary>
        public bool IsOverflow { get; }

        /// <summary>
        /// SetZoneDirections runs here because every placement reads the directions and spacings it
        /// sets; Settings must be assigned before it.
        /// </summary>
        public ZoneTracker(double width, double height, UV centerPoint, ZoneSettings settings, ElementId sheetId, bool isOverflow = false) : base(centerPoint, width, height)
        {
            SheetId = sheetId;
            Settings = settings;
            IsOverflow = isOverflow;
            SetZoneDirections();
        }

        /// <summary>
        /// Returns true when the view was placed or, with checkFilterOnly, when it only passes the
        /// filters. forcePlacement lets a view that fits nowhere go to the zone's anchor point if
        /// its area is close enough to the zone's.
        /// </summary>
        public bool SetViewPosition( Document doc, ViewTracker view, ElementId viewportTypeId, bool forcePlacement = false, bool checkFilterOnly = false)
        {
            // Filters apply only to non-overflow zones with at least one pack item; the view must
            // match any one item, tried in order.
            if (!IsOverflow && Settings.ZonePackItemSettings != null && Settings.ZonePackItemSettings.Any())
            {
                // Get the actual revit view
                View revitView = doc.GetElement(view.RevitId) as View;
                if (revitView == null) return false;

                bool allFiltersMatched = false;

                foreach (var item in Settings.ZonePackItemSettings)
                {
                    var zoneViewItemType = item.viewItemType;
                    var viewTypeFilterSelection = item.viewType;
                    var filterSet = item.filterSet;

                    // A legend returns false as soon as an item of this kind is reached, before
                    // any later item is tried.
                    if (zoneViewItemType == ZoneViewItemType.Views && viewTypeFilterSelection == CYROREXViewType.All)
                    {
                        // Special case. Do not pack legends for any view type
                        if (revitView.ViewType == Autodesk.Revit.DB.ViewType.Legend) return false;
                    }

                    switch (zoneViewItemType)
                    {
                        case ZoneViewItemType.Legend:
                            if (revitView.ViewType == Autodesk.Revit.DB.ViewType.Legend)
                            {
                                allFiltersMatched = true;
                            }
                            break;
                        case ZoneViewItemType.Schedule:
                            if (revitView.ViewType == Autodesk.Revit.DB.ViewType.Schedule)
                            {
                                allFiltersMatched = true;
                            }
                            break;
                        // A sheet index item never accepts a view.
                        case ZoneViewItemType.SheetIndex:
                            allFiltersMatched = false;
                            break;
                        // Other item types run the view alone through FilterViews; it matches when
                        // it is the one element returned.
                        default:
                            // Filter-based filtering
                            var filteredViews = FilterViews(new List<Element> { revitView }, viewTypeFilterSelection, filterSet);
                            if (filteredViews != null && filteredViews.Count == 1)
                            {
                                allFiltersMatched = true;
                            }
                            break;
                    }

                    // The first matching item ends the search.
                    if (allFiltersMatched) break;
                }

                if (!allFiltersMatched)
                {
                    return false; // View doesn't meet filter requirements
                }
            }

            // Filter-only callers stop here, before any size is computed or the layout state
            // changes.
            if (checkFilterOnly) return true;

            // SetViewportSize runs only when the tracker reports its size as not yet calculated,
            // and is given the sheet and viewport type; the fit tests below read Width and Height.
            if (!view.IsViewportSizeCalculated)
            {
                view.SetViewportSize(doc, SheetId, viewportTypeId);
            }

            // A null center means the view fits neither on the current line nor on a new line or,
            // for the first view, is larger than the zone.
            UV centerPt = CalcViewportOverallCenterpoint(view, out bool fitsInSameViewLine);

            if (centerPt == null)
            {
                if (!forcePlacement)
                {
                    return false;
                }

                // Compare the view area with the zone area before force-placing
                double viewArea = view.Width * view.Height;
                double zoneArea = (Width * Height);
                double areaRatio = viewArea / zoneArea;

                // Only force-place if the view area is at most 1.8 times the zone area
                const double maxOverflowRatio = 1.80;
                // Areas are compared, not sides: a 3 by 2 view in a 2 by 2 zone gives 6 / 4 = 1.5,
                // which is force-placed and logged as 50% larger, while a ratio above 1.8 is
                // refused.
                if (areaRatio <= maxOverflowRatio)
                {
                    // A forced view always starts a new line at the zone's anchor point,
                    // regardless of views already placed.
                    centerPt = CalcInitialViewportOverallCenterpointForced(view);
                    fitsInSameViewLine = false;
                    var logEntry = new TaskLog
                    {
                        Status =  Model.Logger.Status.Warning,
                        ElementAction = ElementAction.PlacedView,
                        Notes = $"View was force-placed in zone (view area is {((areaRatio - 1.0) * 100):F0}% larger than zone)"
                    };
                    CYROREXLogger.Log(logEntry);
                }
                else
                {
                    // View is too large, don't place it - let it go to overflow
                    var logEntry = new TaskLog
                    {
                        Status =  Model.Logger.Status.Warning,
                        ElementAction = ElementAction.PlacedView,
                        Notes = $"View area is {((areaRatio - 1.0) * 100):F0}% larger than zone (exceeds 70% threshold), placing in overflow"
                    };
                    CYROREXLogger.Log(logEntry);
                    // Returning false leaves the view for the caller to place elsewhere.
                    return false;
                }
            }

            // A new line gets its own ViewArray before the view is stored; for the first view this
            // also creates the array that Last() reads below.
            if (!fitsInSameViewLine)
            {
                PlacedViewArrays.Add(new ViewArray(Settings.ArrangeOrientation, Settings.AnchorPoint));
            }

            view.SetLocation(centerPt);

            // Store the view in the array, ensure we are working with the current array!
            PlacedViewArrays.Last().PlacedViews.Add(view);

            return true;
        }

        /// <summary>
        /// Primary is the direction along one line and secondary the direction in which new lines
        /// stack; Columns runs lines vertically away from the anchor's top or bottom, Rows runs
        /// them horizontally away from its left or right side.
        /// </summary>
        private void SetZoneDirections()
        {
            UV primaryViewArrayDir = null;
            UV secondaryViewArrayDir = null;
            UV upVector = UV.BasisV; // up
            UV downVector = UV.BasisV.Negate(); // down
            UV rightVector = UV.BasisU;  // right
            UV leftVector = UV.BasisU.Negate(); // left

            // Sets the primary and secondary view array direction based on the anchor point and orientation of the zone
            switch (Settings.AnchorPoint)
            {
                case AnchorPoint.TopLeft:
                    if (Settings.ArrangeOrientation == ZoneArrangeOrientation.Columns)
                    {
                        primaryViewArrayDir = downVector;
                        secondaryViewArrayDir = rightVector;
                    }
                    else
                    {
                        primaryViewArrayDir = rightVector;
                        secondaryViewArrayDir = downVector;
                    }
                    break;
                case AnchorPoint.TopRight:
                    if (Settings.ArrangeOrientation == ZoneArrangeOrientation.Columns)
                    {
                        primaryViewArrayDir = downVector;
                        secondaryViewArrayDir = leftVector;
                    }
                    else
                    {
                        primaryViewArrayDir = leftVector;
                        secondaryViewArrayDir = downVector;
                    }
                    break;
                // A centered anchor uses zero vectors, so the anchor-to-center offset and every
                // step between views are zero.
                case AnchorPoint.Center:
                    primaryViewArrayDir = UV.Zero;
                    secondaryViewArrayDir = UV.Zero;
                    break;
                case AnchorPoint.BottomLeft:
                    if (Settings.ArrangeOrientation == ZoneArrangeOrientation.Columns)
                    {
                        primaryViewArrayDir = upVector;
                        secondaryViewArrayDir = rightVector;
                    }
                    else
                    {
                        primaryViewArrayDir = rightVector;
                        secondaryViewArrayDir = upVector;
                    }
                    break;
                case AnchorPoint.BottomRight:
                    if (Settings.ArrangeOrientation == ZoneArrangeOrientation.Columns)
                    {
                        primaryViewArrayDir = upVector;
                        secondaryViewArrayDir = leftVector;
                    }
                    else
                    {
                        primaryViewArrayDir = leftVector;
                        secondaryViewArrayDir = upVector;
                    }
                    break;
            }

            // Spacing follows the axis: a vertical primary direction steps by VerticalSpacing
            // along a line and by HorizontalSpacing between lines, otherwise the reverse.
            PrimaryViewArrayDirection = primaryViewArrayDir;
            SecondaryViewArrayDirection = secondaryViewArrayDir;

            // Determine the vertical and horizontal spacing distances between placed views.
            if (PrimaryViewArrayDirection.IsVertical())
            {
                PrimaryViewSpacingDistance = Settings.VerticalSpacing;
                SecondaryViewSpacingDistance = Settings.HorizontalSpacing;
            }
            else
            {
                PrimaryViewSpacingDistance = Settings.HorizontalSpacing;
                SecondaryViewSpacingDistance = Settings.VerticalSpacing;
            }

            // Adding the two unit directions gives the quadrant a view extends into from its
            // anchor: TopLeft with Columns is down (0,-1) plus right (1,0) = (1,-1), so the center
            // lies half a width right of and half a height below the anchor.
            DirectionFromViewAnchorPointToViewCenter = new UV(PrimaryViewArrayDirection.U + SecondaryViewArrayDirection.U, PrimaryViewArrayDirection.V + SecondaryViewArrayDirection.V);
        }

        /// <summary>
        /// Keeps the elements that match the view type and the filter set, combining filters with
        /// AND when TrueForAll is set and with OR otherwise.
        /// </summary>
        private List<Element> FilterViews(List<Element> viewsToFilter, CYROREXViewType viewType, CYROREXFilterSet filterSet)
        {
            // Legends never pass the view filters
            if (viewType == CYROREXViewType.Legend)
            {
                return new List<Element>();
            }

            // First do filtering by view type.
            List<Element> passedTypeFilters = viewType != CYROREXViewType.All
                ? viewsToFilter.Where(e => e is View)
                    .Where(v => ConvertToRevitViewType(viewType).Contains((v as View).ViewType)).ToList()
                : viewsToFilter;

            // Early return for no filters
            if (filterSet.Filters == null || !filterSet.Filters.Any())
            {
                // With no filters the type-filtered list is returned; for All this is the input
                // list itself.
                return passedTypeFilters;
            }

            var passedFilters = new List<Element>();
            
            // Each filter runs only on what the previous filters kept, so an element must pass all
            // of them.
            if (filterSet.TrueForAll)
            {
                // AND logic: All filters must pass
                var filteredElements = passedTypeFilters.ToList();
                
                foreach (var filter in filterSet.Filters)
                {
                    filteredElements = Filter.FilterElements(
                        filteredElements, 
                        filter.ParameterName, 
                        filter.Input, 
                        filter.Evaluator);
                }
                passedFilters = filteredElements;
            }
            else
            {
                // OR logic: Any filter can pass
                var viewsPassingAnyCYROREXFilter = new List<Element>();
                
                foreach (var filter in filterSet.Filters)
                {
                    var filteredViews = Filter.FilterElements(
                        passedTypeFilters, 
                        filter.ParameterName, 
                        filter.Input, 
                        filter.Evaluator);
                    
                    // Each filter runs on the full type-filtered list; elements already collected
                    // are skipped, so a view passing several filters appears once.
                    viewsPassingAnyCYROREXFilter.AddRange(filteredViews.Where(v => !viewsPassingAnyCYROREXFilter.Contains(v)));
                }
                passedFilters = viewsPassingAnyCYROREXFilter;
            }

            return passedFilters;
        }

        /// <summary>
        /// Plan covers only floor plans, Callout shares Detail and Camera shares ThreeD; any type
        /// without a case gets an empty list, so nothing passes the type filter.
        /// </summary>
        private List<ViewType> ConvertToRevitViewType(CYROREXViewType viewType)
        {
            switch (viewType)
            {
                case CYROREXViewType.Plan:
                    return new() { ViewType.FloorPlan };
                case CYROREXViewType.Elevation:
                    return new() { ViewType.Elevation };
                case CYROREXViewType.Section:
                    return new() { ViewType.Section };
                case CYROREXViewType.ReflectedCeilingPlan:
                    return new() { ViewType.CeilingPlan };
                case CYROREXViewType.StructuralPlan:
                    return new() { ViewType.EngineeringPlan };
                case CYROREXViewType.AreaPlan:
                    return new() { ViewType.AreaPlan };
                case CYROREXViewType.Detail:
                    return new() { ViewType.Detail };
                case CYROREXViewType.DraftingViews:
                    return new() { ViewType.DraftingView };
                case CYROREXViewType.ThreeD:
                    return new() { ViewType.ThreeD };
                case CYROREXViewType.Schedule:
                    return new() { ViewType.Schedule };
                case CYROREXViewType.Callout:
                    return new() { ViewType.Detail };
                case CYROREXViewType.Camera:
                    return new() { ViewType.ThreeD };
                default:
                    return new();
            }
        }

        /// <summary>
        /// Tests a view against the type lists held in the fields; a ZoneViewItemType with no case
        /// throws instead of returning false.
        /// </summary>
        private bool DoesViewMatchZonesViewItemTypeSetting(View view, ZoneViewItemType zoneViewItemType)
        {
            switch (zoneViewItemType)
            {
                case ZoneViewItemType.Views:
                    return revitViewViewTypes.Contains(view.ViewType);
                case ZoneViewItemType.Legend:
                    return revitLegendViewTypes.Contains(view.ViewType);
                case ZoneViewItemType.Schedule:
                    return revitScheduelViewTypes.Contains(view.ViewType);
                case ZoneViewItemType.SheetIndex:
                    return false;
                default:
                    throw new CYROREXException($"The '{nameof(DoesViewMatchZonesViewItemTypeSetting)}' method could not determine if view {view.Id} could be placed in this zone. Perhaps a new {nameof(ZoneViewItemType)} enum was added that is not yet accounted for?");
            }
        }

        /// <summary>
        /// Tries three placements in order: the first view goes to the zone's anchor point, a later
        /// view follows the last one on the current line if it fits both along and across that
        /// line, and otherwise it starts a new line if one still fits. fitsInSameViewLine tells
        /// SetViewPosition whether a new ViewArray is needed.
        /// </summary>
        private UV CalcViewportOverallCenterpoint(ViewTracker viewToPlace, out bool fitsInSameViewLine)
        {
            // For the first view calculatet the initial location of placement
            if (!PlacedViewArrays.Any())
            {
                fitsInSameViewLine = false;
                return CalcInitialViewportOverallCenterpoint(viewToPlace);
            }

            if (DoesViewFitInPrimaryDirection(viewToPlace) && DoesViewFitAcrossCurrentLine(viewToPlace))
            {
                // Calclate the placement location of the next view in the same row.
                fitsInSameViewLine = true;
                return CalcNextViewportOverallCenterpoint(viewToPlace);
            }

            if (DoesViewFitInSecondaryDirection(viewToPlace, out double perpendicularDirectionLengthOfExistingArrays)
                && DoesViewFitInPrimaryDirection(viewToPlace, true))
            {
                // Calculeate the placement location of the view on a new row
                fitsInSameViewLine = false;
                return CalcNextViewportOverallCenterpoint(viewToPlace, false);
            }
             
            fitsInSameViewLine = false;
            return null;
        }

        /// <summary>
        /// The new view's anchor is the last array's anchor position moved by that array's length
        /// plus one spacing: with a primary direction to the right, an array anchored at (1, 9)
        /// that is 4 long with 0.5 spacing gives (5.5, 9). For a new line the last array's
        /// perpendicular length is used, so each line follows the one before it.
        /// </summary>
        private UV CalcNextViewportOverallCenterpoint(ViewTracker viewToPlace, bool primaryDirection = true)
        {
            ViewArray viewArray = PlacedViewArrays.Last();

            UV arrayDir = primaryDirection ? PrimaryViewArrayDirection : SecondaryViewArrayDirection;

            double viewSpacingDistance = primaryDirection ? PrimaryViewSpacingDistance : SecondaryViewSpacingDistance;
            double arrayLength = primaryDirection ? viewArray.ArrayDirectionLength : viewArray.PerpendicularDirectionLength;

            // The anchor point of the next view is calculated from the previous last anchor point
            UV anchorPointOfView = viewArray.AnchorPointPosition + arrayDir * arrayLength + arrayDir * viewSpacingDistance;

            return CalcCenterFromAnchorPoint(anchorPointOfView, viewToPlace.Width, viewToPlace.Height);
        }

        private UV CalcInitialViewportOverallCenterpoint(ViewTracker view)
        {
            UV anchorPoint = GetAnchorPoint(this, Settings.AnchorPoint);

            // Sizes are rounded to two decimals before comparing, so a view 10.004 wide still fits
            // a zone 10 wide; the center itself uses the unrounded size.
            double viewWidth = Math.Round(view.Width, 2);
            double viewHeight = Math.Round(view.Height, 2);

            if (viewWidth > Width || viewHeight > Height)
            {
                return null;
            }

            return CalcCenterFromAnchorPoint(anchorPoint, view.Width, view.Height);
        }

        /// <summary>
        /// Same as the initial placement but without the size check; SetViewPosition calls it only
        /// after the area ratio test.
        /// </summary>
        private UV CalcInitialViewportOverallCenterpointForced(ViewTracker view)
        {
            UV anchorPoint = GetAnchorPoint(this, Settings.AnchorPoint);
            return CalcCenterFromAnchorPoint(anchorPoint, view.Width, view.Height);
        }

        /// <summary>
        /// Moves the anchor by half the viewport size on each axis, signed by
        /// DirectionFromViewAnchorPointToViewCenter, so the anchor becomes the viewport's corner on
        /// the anchor side.
        /// </summary>
        private UV CalcCenterFromAnchorPoint(UV anchorPoint, double viewportWidth, double viewportHeight)
        {
            double halfWidth = viewportWidth / 2;
            double halfHeight = viewportHeight / 2;
            return new UV(
                anchorPoint.U + (halfWidth * DirectionFromViewAnchorPointToViewCenter.U),
                anchorPoint.V + (halfHeight * DirectionFromViewAnchorPointToViewCenter.V));
        }

        /// <summary>
        /// Checks if the view-to-be-placed fits in the same view array.
        /// </summary>
        private bool DoesViewFitInPrimaryDirection(ViewTracker viewToPlace, bool newRow = false)
        {
            // A new line measures from the zone edge; otherwise the current line's length plus one
            // spacing is already taken.
            double occupiedLength = newRow
                ? 0
                : PlacedViewArrays.Last().ArrayDirectionLength + PrimaryViewSpacingDistance;

            double remainingLength, viewLength;

            if (PrimaryViewArrayDirection.IsVertical())
            {
                 remainingLength = Height - occupiedLength;
                 viewLength = viewToPlace.Height;
            }
            else
            {
                 remainingLength = Width - occupiedLength;
                 viewLength = viewToPlace.Width;
            }

            // A view that overruns the remaining length by at most 25% of its own length still
            // fits, with a warning logged: in a zone 10 wide with 7 taken, a 3.8 wide view
            // overruns by 0.8 / 3.8 ≈ 0.21 and is accepted, while a 4.5 wide view overruns by 1.5
            // / 4.5 ≈ 0.33 and is refused.
            if (viewLength <= remainingLength) return true;

            double differenceRatio = (viewLength - remainingLength) / viewLength;
            double tolerance = 0.25;

            if (differenceRatio > tolerance) return false;

            var logEntry = new TaskLog
            {
                Status =  Model.Logger.Status.Warning,
                ElementAction = ElementAction.PlacedView,
                Notes = $"Viewport overlapped schema boundary within tolerance"
            };
            CYROREXLogger.Log(logEntry);

            return true;
        }

        private bool DoesViewFitInSecondaryDirection(ViewTracker viewToPlace, out double offset)
        {
            offset = 0;
            double occupiedLength = 0;

            // Calculate occupied width by summing spacing and view widths
            for (int i = 0; i < PlacedViewArrays.Count(); i++)
            {
                occupiedLength += PlacedViewArrays[i].PerpendicularDirectionLength + SecondaryViewSpacingDistance;
            }

            double remainingLength, viewLength;

            if (SecondaryViewArrayDirection.IsVertical())
            {
                remainingLength = Height - occupiedLength;
                viewLength = viewToPlace.Height;
            }
            else
            {
                remainingLength = Width - occupiedLength;
                viewLength = viewToPlace.Width;
            }

            return viewLength <= remainingLength;
        }

        /// <summary>
        /// Like the secondary test but leaves out the current line, so the view's cross size must
        /// fit between where the current line starts and the zone edge.
        /// </summary>
        private bool DoesViewFitAcrossCurrentLine(ViewTracker viewToPlace)
        {
            double occupiedLength = 0;

            // Only the lines before the current one are occupied across the current line
            for (int i = 0; i < PlacedViewArrays.Count - 1; i++)
            {
                occupiedLength += PlacedViewArrays[i].PerpendicularDirectionLength + SecondaryViewSpacingDistance;
            }

            bool isVertical = SecondaryViewArrayDirection.IsVertical();
            double remainingLength = (isVertical ? Height : Width) - occupiedLength;
            double viewLength = isVertical ? viewToPlace.Height : viewToPlace.Width;

            return viewLength <= remainingLength;
        }
    }
}
