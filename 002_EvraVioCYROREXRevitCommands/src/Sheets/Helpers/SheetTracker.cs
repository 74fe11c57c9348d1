using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Sheets.Helpers
{
    /// <summary>
    /// Holds the planned view placement for one sheet. The zones come from the title block drawing
    /// area, and one overflow zone is always added after the normal zones.
    /// </summary>
    public class SheetTracker
    {
        public ElementId RevitId { get; }
        private TitleBlockDrawingArea DrawingArea { get; }
        private XYZ BottomLeftCorner { get; }
        public List<ZoneTracker> Zones { get; set; } = new List<ZoneTracker>();
        /// <summary>
        /// All the positioned views across all zones, including the overflow zone.
        /// </summary>
        public IEnumerable<ViewTracker> PositionedViews => Zones.SelectMany(z => z.PositionedViews);

        /// <summary>
        /// The overflow zone is a square of this size, placed with its top-left corner at the
        /// sheet's bottom-left corner, so it sits below the sheet.
        /// </summary>
        public static double overflowZoneDimension = 1000;
        private ZoneSettings overflowZoneSettings = new ZoneSettings()
        {
            AnchorPoint = AnchorPoint.TopLeft,
            ArrangeOrientation = ZoneArrangeOrientation.Columns,
            VerticalSpacing = 1,
            HorizontalSpacing = 0
        };

        public SheetTracker(ElementId revitSheetId, List<(ZonePanel, ZoneSettings)> zonesAndSettings, TitleBlockDrawingArea titleBlockDrawingArea, XYZ bottomLeftCornerOfTitleBlock)
        {
            RevitId = revitSheetId;
            this.BottomLeftCorner = bottomLeftCornerOfTitleBlock;
            DrawingArea = titleBlockDrawingArea;
            Zones = GenerateZones(zonesAndSettings);
        }

        /// <summary>
        /// Positions a View on the sheet. Note that this only changes the data on the SheetTracker object, but does not reflect anything on the Sheet in Revit yet.
        /// 
        /// Tries to place the view in every normal zone, using the viewport type configured on the zone.
        /// If that doesn't work the overflow zone will be used. The overflow zone uses its own viewport type.
        /// 
        /// If the view can't be placed in a normal zone and forcePlacement = true, the function tries once more to force the placement of the view
        /// in the first empty zone where a forced placement is possible.
        /// 
        /// The method return true if it can place the view.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="view"></param>
        /// <param name="overflow"></param>
        /// <param name="forcePlacement"></param>
        public bool SetViewPosition(Document doc, ViewTracker view, bool overflow, bool forcePlacement = false)
        {
            bool posSuccesfull = false;

            var normalZones = this.Zones.Where(z => !z.IsOverflow);

            ElementId _preferredViewportTypeId = null;
            ZoneTracker _forcePlacementCandidate = null;
            ElementId _forcePlacementViewport = null;
            foreach (var zone in normalZones)
            {
                //Determine preferred viewport type
                if (zone.Settings.ViewportTypeId != null)
                    _preferredViewportTypeId = doc.GetElement(zone.Settings.ViewportTypeId)?.Id;

                //In case of placing viewing schedule, World sheet and specific zone type, skip processing over this zone
                if (doc.GetElement(view.RevitId) is View _view && _view.ViewType == Autodesk.Revit.DB.ViewType.Schedule)
                {
                    var _worldSheetScheduleZones = normalZones.SelectMany(x => x.Settings.ZonePackItemSettings).Where(x => x.Item1 == ZoneViewItemType.WorldSheetSchedule).ToList();

                    if (_worldSheetScheduleZones.Any())
                    {
                        var _viewNames = _worldSheetScheduleZones.Select(x => x.Item3).ToList();

                        if (zone.Settings.ZonePackItemSettings.Any(x => x.Item1 == ZoneViewItemType.None && x.Item2 == EvraVio.CYROREX.Model.Enums.ViewType.None) && _viewNames.Contains(_view.UniqueId))
                            continue;
                    }
                }

                //Try to position the view in the zone with the preferred viewport type
                posSuccesfull = zone.SetViewPosition(doc, view, _preferredViewportTypeId);
                if (posSuccesfull) break;

                //If no succes placing the view, check if we can position in any other zone with force.
                if (!zone.PositionedViews.Any() && _forcePlacementCandidate == null && zone.SetViewPosition(doc, view, _preferredViewportTypeId, false, true))
                {
                    _forcePlacementCandidate = zone;
                    _forcePlacementViewport = _preferredViewportTypeId;
                }
            }

            //If positioning was unsuccesful but there is a zone where a forced position was possible, try to position in that zone again with force.
            if (!posSuccesfull & forcePlacement && _forcePlacementCandidate != null)
            {
                posSuccesfull = _forcePlacementCandidate.SetViewPosition(doc, view, _forcePlacementViewport, true);
                if (posSuccesfull)
                    _preferredViewportTypeId = _forcePlacementViewport;
            }

            //If the view is in overflow, try to position in the overflow zone
            if (overflow && !posSuccesfull)
            {
                var _overFlowZone = this.Zones.Where(z => z.IsOverflow).FirstOrDefault();

                //we make use of a seperate overflowzone viewport. Elsewise the characteristics of a viewport from a valid zone may mean it does not fit inside the overflowzone.
                _preferredViewportTypeId = _overFlowZone == null || _overFlowZone.Settings == null || _overFlowZone.Settings.ViewportTypeId == null ? new FilteredElementCollector(doc).OfClass(typeof(ElementType)).Cast<ElementType>().FirstOrDefault(q => q.FamilyName == LanguageConverter.ViewportString()).Id : doc.GetElement(_overFlowZone.Settings.ViewportTypeId).Id;

                posSuccesfull = _overFlowZone.SetViewPosition(doc, view, _preferredViewportTypeId);
                if (posSuccesfull) view.IsInOverflow = true;
            }

            // This assignment runs even when placement fails, so the tracker carries the last
            // viewport type that was tried.
            view.ViewportTypeId = _preferredViewportTypeId;
            return posSuccesfull;
        }

        /// <summary>
        /// Merges zone panels by Index. Nested panels inherit their parent's settings, and a panel
        /// seen again keeps the settings it received first. A top-level panel seen again takes the
        /// new settings but keeps the panel it already had.
        /// </summary>
        private List<ZoneTracker> GenerateZones(List<(ZonePanel, ZoneSettings)> zonesAndSettings)
        {
            var lstZones = new List<ZoneTracker>();

            Dictionary<int, (ZonePanel, ZoneSettings)> dctZonesToUse = new Dictionary<int, (ZonePanel, ZoneSettings)>();

            //Flatten nested zones
            foreach (var zonesAndSetting in zonesAndSettings)
            {
                //There is a 1 on 1 relationship between zone panels and zone settings. If the zone panel contains nested zone panels, than apparantly the zone has doesn't deal with regular panel geometry
                if (zonesAndSetting.Item1.ZonePanelsInside.Any())
                {
                    //Duplicate the zone settings for the nested zones
                    foreach (var zone in zonesAndSetting.Item1.ZonePanelsInside)
                    {
                        if (dctZonesToUse.ContainsKey(zone.Index))
                            dctZonesToUse[zone.Index] = (zone, dctZonesToUse[zone.Index].Item2); //If the zone already exists, update it's data but keep the existing zone settings, in some cases you are able to set the same zonesetting for multiple zones
                        else
                            dctZonesToUse.Add(zone.Index, (zone, zonesAndSetting.Item2));
                    }
                    continue;
                }
                if (dctZonesToUse.ContainsKey(zonesAndSetting.Item1.Index))
                    dctZonesToUse[zonesAndSetting.Item1.Index] = (dctZonesToUse[zonesAndSetting.Item1.Index].Item1, zonesAndSetting.Item2);
                else
                    dctZonesToUse.Add(zonesAndSetting.Item1.Index, zonesAndSetting);
            }

            //Generate Zone Trackers based on data from prior step
            foreach (var kvp in dctZonesToUse)
            {
                var _zone = kvp.Value.Item1.Zone;

                //Calculate positions
                var _widthRaw = _zone.WidthPercentage * DrawingArea.Width;
                // Percentages are fractions of the drawing area measured from the top-left. For
                // example, with a 100×50 area, left 0.1, width 0.5, top 0.2 and height 0.4, the
                // zone is 50×20 with its center at U = BorderLeft + 35 and V = BorderBottom + 20
                // from the sheet corner.
                var _heightRaw = _zone.HeightPercentage * DrawingArea.Height;
                var _location = new UV(BottomLeftCorner.X + DrawingArea.BorderLeft + (_widthRaw / 2) + (_zone.LeftPercentage * DrawingArea.Width), BottomLeftCorner.Y + DrawingArea.BorderBottom + (_heightRaw / 2) + ((1 - (_zone.TopPercentage + _zone.HeightPercentage)) * DrawingArea.Height));
                var _width = _widthRaw;
                var _height = _heightRaw;

                //Create zone
                var _zoneTracker = new ZoneTracker(_width, _height, _location, kvp.Value.Item2, RevitId);
                lstZones.Add( _zoneTracker);
            }

            //Add the overflow zone
            var _overflowZone = new ZoneTracker(overflowZoneDimension, overflowZoneDimension, new UV(BottomLeftCorner.X + overflowZoneDimension / 2, BottomLeftCorner.Y - overflowZoneDimension / 2), overflowZoneSettings, RevitId, true
                ); ;
            lstZones.Add(_overflowZone);

            return lstZones;
        }
    }
}
