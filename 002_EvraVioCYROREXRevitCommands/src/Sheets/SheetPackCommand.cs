/*
 * Packs Revit views onto sheets using the zones of a selected sheet-pack layout. Execute checks
 * the settings and every zone's spacing and anchor point, turns the element units into grouped and
 * ungrouped views and sheets through ProcessInput, and then calls SheetPackExecute.
 * SheetPackExecute wraps each sheet in a SheetTracker and each view in a ViewTracker. It reserves
 * room for legends and schedules named in zone settings, then works out positions for grouped
 * views and then for ungrouped views, duplicating sheets when the overflow setting allows it.
 * Viewports and schedule instances are created only after all positions are known, inside one
 * transaction group, and every outcome is written to the logger.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Sheets;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Model.Settings.SheetSchema;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.Revit.Commands.Sheets.Helpers;
using EvraVio.CYROREX.Revit.Core.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace EvraVio.CYROREX.Revit.Commands.Sheets
{
    /// <summary>
    /// Manual mode lets the command open its own Transaction and TransactionGroup objects, which
    /// SheetPackExecute, DuplicateSheetTracker, UpdateTitleOnSheet and PlaceView all depend on.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SheetPackCommand : CYROREXExternalCommand
    {
        /// <summary>
        /// IsValidSheetPackingView accepts only these Revit view types. Any other selected view is
        /// logged as invalid and dropped before packing starts.
        /// </summary>
        private static List<ViewType> ValidViewTypes { get; } = new List<ViewType>
        {
            ViewType.FloorPlan,
            ViewType.CeilingPlan,
            ViewType.Elevation,
            ViewType.ThreeD,
            ViewType.Schedule,
            ViewType.DraftingView,
            ViewType.Legend,
            ViewType.EngineeringPlan,
            ViewType.AreaPlan,
            ViewType.Section,
            ViewType.Detail,
            ViewType.Rendering,
        };
        /// <summary>
        /// Used in the CreateANewSheet path for grouped views to tell whether a sheet holds nothing
        /// but legends and schedules.
        /// </summary>
        private static List<ViewType> LegendOrScheduelViewTypes { get; } = new List<ViewType>
        {
            ViewType.Legend,
            ViewType.Schedule
        };
        /// <summary>
        /// Execute rejects any zone whose anchor point is not in this list.
        /// </summary>
        private static List<AnchorPoint> SupportedAnchorPoints { get; } = new List<AnchorPoint>
        {
            AnchorPoint.TopLeft,
            AnchorPoint.TopRight,
            AnchorPoint.BottomRight,
            AnchorPoint.BottomLeft,
            AnchorPoint.Center
        };
        /// <summary>
        /// Runs every check that can fail cheaply before any sheet or viewport is touched. It then
        /// delegates to SheetPackExecute and moves the progress bar to 100 only when that call
        /// returns normally.
        /// </summary>
        public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings, List<CYROREXElementUnit> elementLists, Action<int> updateProgressBar)
        {

            // The settings must be SheetPackSettings. Otherwise the run fails before the document
            // is read.
            if (!(taskSettings is SheetPackSettings settings))
            {
                // Each validation failure writes a TaskLog with the matching error description
                // before throwing. The log therefore records the reason even though the exception
                // itself carries only Status.Failed.
                TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.InvalidSettings.GetDescription() };
                CYROREXLogger.Log(taskLog);
                throw new InvalidSheetPackSettingsException(Status.Failed);
            }
            SheetPackInput sheetPackInput;
            List<(ZonePanel, ZoneSettings)> zonesAndZoneSettings;
            IEnumerable<View> views;
            IEnumerable<ViewSheet> sheets;
            // For each item, Item1 is the item type and Item3 is a unique id. Only those two items
            // are read in this class.
            IEnumerable<List<(ZoneViewItemType, EvraVio.CYROREX.Model.Enums.ViewType, string, CYROREXFilterSet)>> zonesAndViewSettings;
            bool checkGrouping;

            try
            {
                // CYROREXExceptions keep their message but are rethrown as fatal. Any other failure
                // while reading the element lists is reported as an invalid element list.
                sheetPackInput = SheetPackCommand.ProcessInput(RevitState.Document, settings, elementLists);
            }
            catch (CYROREXException e)
            {
                throw new CYROREXException(Status.Failed, e.Message);
            }
            catch (Exception e)
            {
                // Any non-CYROREX exception from ProcessInput becomes InvalidElementListException,
                // and the original exception is not attached.
                TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.InvalidElementList.GetDescription() };
                CYROREXLogger.Log(taskLog);
                throw new InvalidElementListException(Status.Failed);
            }


            SheetPackSettings sheetpackSettings = settings;
            // This check must run before the layout's NewZonesAndSettings is read just below.
            if (settings.SelectedSheetPackLayout == null)
            {
                TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.NoSelectedSheetPackLayout.GetDescription() };
                CYROREXLogger.Log(taskLog);
                throw new NoSheetPackLayoutSelectedException(Status.Failed);
            }
            // Each entry pairs a zone panel with its settings. SheetPackExecute reads the same
            // list again to build sheet trackers.
            zonesAndZoneSettings = sheetpackSettings.SelectedSheetPackLayout.NewZonesAndSettings;

            foreach (var zonesAndZoneSetting in zonesAndZoneSettings)
            {
                var zoneSettings = zonesAndZoneSetting.Item2;

                // Spacing must lie in the inclusive range 0 to 100. For example, 0 and 100 pass,
                // while -1 and 100.5 fail. Zones are checked in order, and the first bad value
                // stops the run.
                if (zoneSettings.HorizontalSpacing < 0 || zoneSettings.HorizontalSpacing > 100)
                {
                    TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.InvalidHorizontalSpacing.GetDescription() };
                    CYROREXLogger.Log(taskLog);
                    throw new InvalidHorizontalSpacingException(Status.Failed);
                }
                if (zoneSettings.VerticalSpacing < 0 || zoneSettings.VerticalSpacing > 100)
                {
                    TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.InvalidVerticalSpacing.GetDescription() };
                    CYROREXLogger.Log(taskLog);
                    throw new InvalidVerticalSpacingException(Status.Failed);
                }
                var zoneAnchorPoint = zoneSettings.AnchorPoint;
                // An anchor point outside SupportedAnchorPoints fails the run even when the
                // spacing values are valid.
                if (!SupportedAnchorPoints.Contains(zoneSettings.AnchorPoint))
                {
                    TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.UnsupportedZoneAnchordPoint.GetDescription() };
                    CYROREXLogger.Log(taskLog);
                    throw new UnsupportedZoneAnchordPointException(Status.Failed);
                }
            }

            // The combined views are the ungrouped views plus the views of every grouping. The
            // combined sheets follow the same pattern.
            views = sheetPackInput.UngroupedViews.Concat(sheetPackInput.SheetPackGroupings.SelectMany(spg => spg.Views));
            sheets = sheetPackInput.UngroupedSheets.Concat(sheetPackInput.SheetPackGroupings.SelectMany(spg => spg.Sheets));


            // The order of these checks sets the error reported. With nothing at all the run
            // reports NoValidSheetsOrViews. With views but no sheets it reports NoValidSheets,
            // because views alone have nowhere to go.
            if (!views.Any() && !sheets.Any())
            {
                TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.NoValidSheetsOrViews.GetDescription() };
                CYROREXLogger.Log(taskLog);
                throw new NoValidSheetsOrViewsException(Status.Failed);
            }
            if (!sheets.Any())
            {
                TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.NoValidSheets.GetDescription() };
                CYROREXLogger.Log(taskLog);
                throw new NoValidSheetsException(Status.Failed);
            }
            // Zones without item settings are dropped, so only lists that can name legends or
            // schedules remain.
            zonesAndViewSettings = zonesAndZoneSettings.Select(zas => zas.Item2.ZonePackItemSettings).Where(x => x != null);
            // This is true when any zone lists a Legend or Schedule item. For example, with zero
            // selected views and one zone naming a legend, the run continues, because
            // SheetPackExecute still places that legend.
            checkGrouping = zonesAndViewSettings.Any() && zonesAndViewSettings.SelectMany(z => z.ToList()).Select(x => x.Item1).
                Where(zvit => zvit == ZoneViewItemType.Legend || zvit == ZoneViewItemType.Schedule).Any();

            if (!views.Any() && !checkGrouping)
            {
                TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.NoValidViews.GetDescription() };
                CYROREXLogger.Log(taskLog);
                throw new NoValidViewsException(Status.Failed);
            }

            // The returned list comes straight from SheetPackExecute.
            var placedElementIds = SheetPackExecute(RevitState.Document, settings, sheetPackInput, updateProgressBar);
            updateProgressBar(100);
            return placedElementIds;
        }
        /// <summary>
        /// Expects SelectedSheetPackLayout to be non-null, which Execute has already checked.
        /// Progress moves through 0, 15, 30, 45, 60 and 80 as each stage finishes. The stages must
        /// run in order, because each one reads the tracker state left by the previous stage.
        /// </summary>
        public List<CYROREXElementUnit> SheetPackExecute(Document doc, SheetPackSettings sheetPackSettings, SheetPackInput sheetPackInput, Action<int> updateProgressBar)
        {
            int progressCounter = 0;
            updateProgressBar(progressCounter);
            var zonesAndZoneSettings = sheetPackSettings.SelectedSheetPackLayout.NewZonesAndSettings;

            // The trackers are stored on the input object. The later stages read them back through
            // UngroupedSheetTrackers, the grouping properties and AllSheetTrackers.
            sheetPackInput.UngroupedViewTrackers = CreateViewTrackers(sheetPackInput.UngroupedViews);
            sheetPackInput.UngroupedSheetTrackers = CreateSheetTrackers(sheetPackInput.UngroupedSheets, zonesAndZoneSettings);
            foreach (var grouping in sheetPackInput.SheetPackGroupings)
            {
                grouping.ViewTrackers = CreateViewTrackers(grouping.Views);
                // A grouping without sheets gets no SheetTrackers. Its views are later placed on
                // ungrouped sheets.
                if (grouping.Sheets.Any())
                {
                    grouping.SheetTrackers = CreateSheetTrackers(grouping.Sheets, zonesAndZoneSettings);
                }
            }
            updateProgressBar(15);
            #region POSITION LEGENDS AND SCHEDULES

            // Legends and schedules named in zone settings are positioned on each sheet before any
            // selected view. This lets them claim their zone space first. This stage runs before
            // the TransactionGroup is opened.
            foreach (var sheetTracker in sheetPackInput.AllSheetTrackers)
            {
                var zonesWithAssociatedLegendsOrSchedules = sheetTracker.Zones
                    .Where(z => z.Settings.ZonePackItemSettings != null)
                    .Where(z => z.Settings.ZonePackItemSettings.Any(s => s.Item1 == ZoneViewItemType.Legend || s.Item1 == ZoneViewItemType.Schedule));

                if (zonesWithAssociatedLegendsOrSchedules.Any())
                {
                    // A legend or schedule named in several zones yields one tracker per mention.
                    var associatedLegendsOrScheduleIds = zonesWithAssociatedLegendsOrSchedules.SelectMany(zt => zt.Settings.ZonePackItemSettings
                        .Where(s => s.Item1 == ZoneViewItemType.Legend || s.Item1 == ZoneViewItemType.Schedule).Select(s => s.Item3)).ToList();

                    var associatedLegendsOrSchedules = new List<ViewTracker>();
                    foreach (var uniqueId in associatedLegendsOrScheduleIds)
                    {
                        // Empty ids and ids that do not resolve in the active document are skipped
                        // without a log entry.
                        if (uniqueId != null && !uniqueId.Equals(""))
                        {
                            var element = doc.GetElement(uniqueId);
                            if (element != null)
                            {
                                associatedLegendsOrSchedules.Add(new ViewTracker(element.Id));
                            }
                        }
                    }
                    if (associatedLegendsOrSchedules.Any())
                    {
                        // Overflow is allowed here, and the result is ignored, so a legend that
                        // does not fit is still kept on this sheet.
                        TryToPositionViewsOnSheet(doc, sheetTracker, associatedLegendsOrSchedules, true);
                    }
                }
            }

            updateProgressBar(30);
            #endregion

            #region PLACE GROUPED SHEETS
            // Ids whose PlaceView call returned true go here. Ids whose call returned false or
            // threw go to overflowedViewIds. Both lists drive the final logging.
            var placedViewIds = new List<ElementId>();
            var overflowedViewIds = new List<ElementId>();


            // The group collects the sheet duplications, title updates and placements from the
            // stages below. It merges them with Assimilate at the end, or undoes them all with
            // RollBack if a stage throws.
            using (var tGroup = new TransactionGroup(doc))
            {
                tGroup.Start("Place Views on Sheets");
                try
                {
                    foreach (var grouping in sheetPackInput.SheetPackGroupings)
                    {
                        if (grouping.Sheets.Any())
                        {
                            // With LeaveViewsOnSheet, the whole grouping is forced onto its first
                            // sheet with overflow allowed, so no view is moved to another sheet.
                            if (sheetPackSettings.SheetPackOverflowSetting == SheetPackOverflowSetting.LeaveViewsOnSheet)
                            {
                                TryToPositionViewsOnSheet(doc, grouping.SheetTrackers.First(), grouping.ViewTrackers, true);
                            }
                            else
                            {
                                // for each view, put it in a sheet
                                var currentSheet = grouping.SheetTrackers.First();
                                // Each view is first tried on the current sheet without overflow.
                                foreach (var view in grouping.ViewTrackers)
                                {
                                    if (!TryToPositionViewsOnSheet(doc, currentSheet, new List<ViewTracker>(){view}, false))
                                    {
                                        // If the current sheet holds no views other than legends
                                        // and schedules, the view is forced onto it with overflow.
                                        // A duplicate sheet then becomes current for the next
                                        // view. For example, a view too large for an otherwise
                                        // empty sheet stays there as overflow, and the following
                                        // views start on the new sheet.
                                        if (!currentSheet.PositionedViews.Where(vt => !LegendOrScheduelViewTypes.Contains((doc.GetElement(vt.RevitId) as View).ViewType)).Any())
                                        {
                                            TryToPositionViewsOnSheet(doc, currentSheet, new List<ViewTracker>(){view}, true);
                                            SheetTracker newSheetTracker = DuplicateSheetTracker(doc, currentSheet, zonesAndZoneSettings);
                                            grouping.SheetTrackers.Add(newSheetTracker);
                                            currentSheet = newSheetTracker;
                                        }
                                        else
                                        {
                                            // Otherwise a duplicate sheet is created and the view
                                            // is tried on it without overflow. If it still does
                                            // not fit, it is forced there with overflow and a
                                            // further duplicate becomes current.
                                            SheetTracker newSheetTracker = DuplicateSheetTracker(doc, currentSheet, zonesAndZoneSettings);
                                            grouping.SheetTrackers.Add(newSheetTracker);
                                            currentSheet = newSheetTracker;
                                            if (!TryToPositionViewsOnSheet(doc, currentSheet, new List<ViewTracker>() { view }, false))
                                            {
                                                TryToPositionViewsOnSheet(doc, currentSheet, new List<ViewTracker>() { view }, true);
                                                SheetTracker secondSheetTracker = DuplicateSheetTracker(doc, currentSheet, zonesAndZoneSettings);
                                                grouping.SheetTrackers.Add(secondSheetTracker);
                                                currentSheet = secondSheetTracker;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // If no sheets use default settings to place views
                        else if (sheetPackSettings.SheetPackItemSetting == SheetPackItemSetting.SingleItemPerSheet)
                        {
                            // For SingleItemPerSheet, the first ungrouped sheet with no positioned
                            // views is used. If none is empty, the last ungrouped sheet is used.
                            // The result is null only when there are no ungrouped sheets.
                            var sheetTracker =
                                sheetPackInput.UngroupedSheetTrackers.Where(st => !st.PositionedViews.Any()).FirstOrDefault() ??
                                    sheetPackInput.UngroupedSheetTrackers.LastOrDefault();

                            if (sheetTracker == null)
                            {
                                // With LeaveViewsOnSheet and no sheet available, the grouping is
                                // skipped. Its views are later logged as not placed on any sheet.
                                if (sheetPackSettings.SheetPackOverflowSetting == SheetPackOverflowSetting.LeaveViewsOnSheet)
                                {
                                    TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.LastSheetWasUsed.GetDescription() };
                                    CYROREXLogger.Log(taskLog);
                                    continue;
                                }
                                // Otherwise a new sheet is duplicated from the last sheet tracker
                                // and added to the ungrouped sheets so later groupings can find
                                // it.
                                var tempSheetTracker = DuplicateSheetTracker(doc, sheetPackInput.AllSheetTrackers.Last(), zonesAndZoneSettings);
                                sheetPackInput.UngroupedSheetTrackers.Add(tempSheetTracker);
                                sheetTracker = tempSheetTracker;
                            }
                            // The whole grouping goes onto the chosen sheet with overflow allowed.
                            TryToPositionViewsOnSheet(doc, sheetTracker, grouping.ViewTrackers, true);
                        }
                        else
                        {
                            // If a grouping has a matched sheet use it, else create a new sheet with new default settings

                            var sheetWithPlacedViews = sheetPackInput.UngroupedSheetTrackers.Where(st => st.PositionedViews.Any());
                            // The target is the last ungrouped sheet that already holds views. If
                            // none holds views, the first ungrouped sheet is used. The value is
                            // null only when there are no ungrouped sheets.
                            var uniqueSheetPositions = sheetWithPlacedViews.Any() ?
                                sheetWithPlacedViews.Last() : sheetPackInput.UngroupedSheetTrackers.FirstOrDefault();
                            if (uniqueSheetPositions == null)
                            {
                                TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.LastSheetWasUsed.GetDescription() };
                                CYROREXLogger.Log(taskLog);
                            }
                            else if (!TryToPositionViewsOnSheet(doc, uniqueSheetPositions, grouping.ViewTrackers, false, true))
                            {
                                // This is true when every ungrouped sheet already holds at least
                                // one view.
                                var noNewSheetAndUsedRemainging = sheetPackInput.UngroupedSheetTrackers.Where(st => !st.PositionedViews.Any()).FirstOrDefault() == null;
                                // A duplicate sheet is made only when no empty ungrouped sheet
                                // remains and the setting is CreateANewSheet. In every other case
                                // the same sheet is reused and the grouping is forced onto it with
                                // overflow.
                                var tempSheetTracker = noNewSheetAndUsedRemainging && sheetPackSettings.SheetPackOverflowSetting == SheetPackOverflowSetting.CreateANewSheet
                                    ? DuplicateSheetTracker(doc, uniqueSheetPositions, zonesAndZoneSettings) : uniqueSheetPositions;
                                if (tempSheetTracker != uniqueSheetPositions)
                                {
                                    sheetPackInput.UngroupedSheetTrackers.Add(tempSheetTracker);
                                }
                                // Because the earlier attempt used allMustFit, a failed try left
                                // this sheet's trackers unchanged. The forced retry therefore
                                // starts from a clean state.
                                TryToPositionViewsOnSheet(doc, tempSheetTracker, grouping.ViewTrackers, true);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Rolling back the group undoes any sheets duplicated so far, and the wrapped
                    // exception keeps the original as its inner exception.
                    if (tGroup.HasStarted())
                        tGroup.RollBack();
                    throw new CYROREXException("Could not calculate View positions for grouped views " + e.Message, e);
                }
                updateProgressBar(45);
                #endregion
                #region POSITION UNGROUPED VIEWS

                try
                {
                    // Ungrouped views are handled one at a time. Each goes to the last ungrouped
                    // sheet that already holds views, or to the first ungrouped sheet when none
                    // does. First throws when there are no ungrouped sheets, and the catch below
                    // turns that into a rolled-back failure.
                    foreach (var view in sheetPackInput.UngroupedViewTrackers)
                    {
                        var viewAndSheetAvailableSheets = sheetPackInput.UngroupedSheetTrackers.Where(st => st.PositionedViews.Any());
                        var view_sheet = viewAndSheetAvailableSheets.Any() ? viewAndSheetAvailableSheets.Last() : sheetPackInput.UngroupedSheetTrackers.First();
                        //last used sheet
                        if (!TryToPositionViewsOnSheet(doc, view_sheet, new List<ViewTracker>() { view }, false))
                        {
                            var unusedSheet = sheetPackInput.UngroupedSheetTrackers.Where(st => !st.PositionedViews.Any() && false).FirstOrDefault();
                            var lastNotEmptySheet = sheetPackInput.UngroupedSheetTrackers.Last();
                            // When no unused sheet is found, LeaveViewsOnSheet keeps the view on
                            // the last ungrouped sheet. Any other setting duplicates that sheet.
                            var sheetToPositionViewOn = unusedSheet
                                ?? (sheetPackSettings.SheetPackOverflowSetting == SheetPackOverflowSetting.LeaveViewsOnSheet ? lastNotEmptySheet :
                                    DuplicateSheetTracker(doc, lastNotEmptySheet, zonesAndZoneSettings));
                            var titleBlockTypeId = SheetUtil.GetTitleBlockInstance(doc.GetElement(lastNotEmptySheet.RevitId) as ViewSheet).Symbol.Id;
                            // A newly duplicated sheet is added to the ungrouped trackers, so the
                            // next view will find it as the last sheet holding views.
                            if (sheetToPositionViewOn != lastNotEmptySheet && unusedSheet == null)
                            {
                                sheetPackInput.UngroupedSheetTrackers.Add(sheetToPositionViewOn);
                            }
                            // Overflow is allowed, so the view stays positioned unless Revit
                            // refuses it for this sheet or SetViewPosition raises a
                            // CYROREXException.
                            TryToPositionViewsOnSheet(doc, sheetToPositionViewOn, new List<ViewTracker>() { view }, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (tGroup.HasStarted())
                        tGroup.RollBack();
                    throw new CYROREXException("Could not calculate View positions for ungrouped views. " + e.Message, e);
                }

                updateProgressBar(60);
                #endregion

                #region PLACE VIEWS
                try
                {
                    // Only here are Revit elements created. Each positioned view is placed at the
                    // placement point and viewport type already stored on its tracker.
                    foreach (var sheetTracker in sheetPackInput.AllSheetTrackers)
                    {
                        foreach (var view in sheetTracker.PositionedViews)
                        {
                            try
                            {
                                var docView = doc.GetElement(view.RevitId) as View;
                                if (docView != null)
                                {
                                    // UpdateTitleOnSheet catches all of its own errors, so a
                                    // failed title change never stops the placement.
                                    UpdateTitleOnSheet(doc, docView);
                                    // Don't calculate viewports and legends etc, just calculate the anchorPoint placements and apply them here
                                    if (PlaceView(doc, view, sheetTracker.RevitId, view.PlacementPoint, view.ViewportTypeId))
                                    {
                                        placedViewIds.Add(view.RevitId);
                                    }
                                    else
                                    {
                                        // A false result is recorded in the same list as a thrown
                                        // exception. Both are later logged as failures to place.
                                        overflowedViewIds.Add(view.RevitId);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // An exception for one view is recorded and the loop continues
                                // with the remaining views, so a single bad view does not roll
                                // back the group.
                                overflowedViewIds.Add(view.RevitId);
                            }
                        }
                    }
                    // Assimilate merges every inner transaction into one undo step.
                    tGroup.Assimilate();
                }
                catch (Exception e)
                {
                    if (tGroup.HasStarted())
                        tGroup.RollBack();

                    throw new CYROREXException("Could not place Views on Sheets", e);
                }
                updateProgressBar(80);
            }

            // Logging runs after the group has closed. Each positioned view is logged as Success
            // if it was placed in a non-overflow zone, Warning if it was placed in an overflow
            // zone, or Failed if it was not placed.
            foreach (var sheetTracker in sheetPackInput.AllSheetTrackers)
            {
                // The sheet's Title is logged as the element name, alongside the sheet's id.
                var sheetNumber = (doc.GetElement(sheetTracker.RevitId) as ViewSheet).Title;
                foreach (var viewTracker in sheetTracker.PositionedViews)
                {
                    string viewName = (doc.GetElement(viewTracker.RevitId) as View).Name;
                    Status status;
                    string message;
                    if (placedViewIds.Contains(viewTracker.RevitId))
                    {
                        // The zone whose positioned views contain this tracker decides between
                        // Success and Warning through its IsOverflow flag.
                        if (!sheetTracker.Zones.Where(z => z.PositionedViews.Contains(viewTracker)).FirstOrDefault().IsOverflow)
                        {
                            status = Status.Success;
                            message = "Placed View Name: \'" + viewName + "\'";
                        }
                        else
                        {
                            status = Status.Warning;
                            message = "View Placed outside Title Block: \'" + viewName + "\'";
                        }
                    }
                    else
                    {
                        status = Status.Failed;
                        message = "Failed to place view \'" + viewName + "\'";
                    }
                    TaskLog taskLog = new TaskLog { Status = status, ElementAction = ElementAction.PlacedView, ElementId = sheetTracker.RevitId.ToString(), ElementName = sheetNumber, Notes = message };
                    CYROREXLogger.Log(taskLog);
                }
            }
            // Views that appear in neither list were never positioned on any sheet. An example is
            // a grouping skipped for lack of a sheet under LeaveViewsOnSheet. These views are
            // logged here as failures.
            var allTrackedViews = placedViewIds.Concat(overflowedViewIds);
            foreach (var view in sheetPackInput.AllViews.Where(v => !allTrackedViews.Contains(v.Id)))
            {
                var viewName = "";
                if (doc.GetElement(view.Id) is View spgvSheetView)
                {
                    viewName = spgvSheetView.Title;
                }
                TaskLog taskLog = new TaskLog { Status = Status.Failed, ElementAction = ElementAction.PlacedView, ElementId = view.Id.GetElementIdInteger().ToString(), ElementName = viewName, Notes = "Could not place view on any sheets" };
                CYROREXLogger.Log(taskLog);
            }
            // An empty list is returned, and all per-view results are reported only through the
            // logger.
            return new List<CYROREXElementUnit>();
            #endregion
        }
        /// <summary>
        /// Positions each view on the sheet tracker in order. It returns true only when every view
        /// was positioned. Views that Revit refuses for this sheet, and views whose positioning
        /// raises an CYROREXException, are skipped and count as not positioned. When allMustFit is set,
        /// the first view that does not fit undoes all earlier placements from this call and leaves
        /// the sheet trackers as they were.
        /// </summary>
        private bool TryToPositionViewsOnSheet(Document doc, SheetTracker sheet, List<ViewTracker> views, bool overflow, bool allMustFit = false)
        {
            // This list holds only the views positioned by this call, so allMustFit can undo them
            // without touching earlier placements.
            List<ViewTracker> placedViews = new List<ViewTracker>();
            // The eq flag is never changed, so SetViewPosition always receives true for that
            // argument.
            var eq = true;
            foreach (var viewTracker in views)
            {
                var view = doc.GetElement(viewTracker.RevitId) as View;
                // Schedules skip the CanAddViewToSheet check, because PlaceView creates a
                // ScheduleSheetInstance for them rather than a Viewport.
                if (Viewport.CanAddViewToSheet(doc, sheet.RevitId, viewTracker.RevitId) || view is ViewSchedule)
                {
                    bool res;
                    try
                    {
                        res = sheet.SetViewPosition(doc, viewTracker, overflow, eq);
                    }
                    catch (CYROREXException e)
                    {
                        // A CYROREXException skips only this view. Any other exception reaches the
                        // caller, whose catch rolls back the transaction group.
                        continue;
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                    if (res)
                    {
                        placedViews.Add(viewTracker);
                    }
                    else if (allMustFit)
                    {
                        // Each earlier view from this call is un-located and removed from every
                        // placed-view array on the sheet's zones.
                        foreach (var alreadyPlacedView in placedViews)
                        {
                            alreadyPlacedView.UnsetLocation();
                            foreach (var zone in sheet.Zones)
                            {
                                foreach (var arr in zone.PlacedViewArrays)
                                {
                                    if (arr.PlacedViews.Where(v => v.RevitId == alreadyPlacedView.RevitId).Any())
                                    {
                                        arr.PlacedViews.Remove(alreadyPlacedView);
                                    }
                                }
                            }
                        }
                        placedViews.Clear();
                        foreach (var zone in sheet.Zones)
                        {
                            // Arrays left empty by the undo are removed, so later positioning does
                            // not see leftover empty rows.
                            zone.PlacedViewArrays.RemoveAll(va => !(va.PlacedViews.Any()));
                        }
                        // Views after the first one that fails are not tried at all.
                        break;
                    }
                }

            }
            // Worked example: three views where Revit refuses the second. placedViews ends with 2
            // entries, which differs from 3, so the method returns false. Without allMustFit, the
            // first and third views stay positioned.
            return placedViews.Count == views.Count;
        }
        /// <summary>
        /// Has two modes. When a sheet-to-views mapper is present, groupings come straight from it.
        /// Otherwise each element unit's input and output id lists are split into plain selections
        /// or keyed groupings. Groupings that end up with no views are dissolved into the ungrouped
        /// sheets.
        /// </summary>
        public static SheetPackInput ProcessInput(Document doc, SheetPackSettings settings,
            List<CYROREXElementUnit> elementLists)
        {
            SheetPackInput result = new SheetPackInput();



            // Check if grouping with sheets mapper, which will have actual sheets selected
            if (settings.GroupSheetsWithViewsIds != null && !settings.GroupSheetsWithViewsIds.Any() == false)
            {
                // Holds the first input id of each unit. It is used to confirm that every mapped
                // view was actually supplied to the command.
                List<string> elementUniqueIds = elementLists.Where(x => x.InputUniqueIds.Any()).Select(x => x.InputUniqueIds.FirstOrDefault()).ToList();
                foreach (var element in elementLists)
                {
                    var uniqueId = element.InputUniqueIds.FirstOrDefault();
                    if (uniqueId != null)
                    {
                        // Only units whose first input id is a ViewSheet start a grouping here.
                        // Units for views take part only by being listed in the mapper.
                        var viewOrSheet = doc.GetElement(uniqueId) as ViewSheet;
                        if (viewOrSheet != null)
                        {
                            // A supplied sheet that is missing from the mapper makes the whole run
                            // fail.
                            if (!settings.GroupSheetsWithViewsIds.ContainsKey(viewOrSheet.UniqueId))
                            {
                                TaskLog taskLog = new TaskLog { Status = Status.Failed, Notes = SheetPackError.GroupMapperFailed.GetDescription() };
                                CYROREXLogger.Log(taskLog);
                                throw new CYROREXException("Rerun sheet with views mapper.");
                            }

                            settings.GroupSheetsWithViewsIds.TryGetValue(viewOrSheet.UniqueId, out List<string> viewIds);
                            // A sheet that maps to no views only produces a warning and gets no
                            // grouping.
                            if (viewIds == null || !viewIds.Any())
                            {
                                TaskLog taskLog = new TaskLog { ElementId = viewOrSheet.Id.ToString(), ElementName = viewOrSheet.Title };
                                taskLog.Status = Status.Warning;
                                taskLog.Notes = "Sheet doesn't contain any views. Check sheet mapper in settings.";
                                CYROREXLogger.Log(taskLog);
                            }
                            else
                            {
                                List<Element> selectedSheets = new List<Element>();
                                //Validate that all ids are valid since now we run any
                                foreach (string viewUniqueId in viewIds)
                                {

                                    // A mapped view that was not among the supplied ids fails the
                                    // run. Execute rethrows it with its message kept.
                                    if (!elementUniqueIds.Contains(viewUniqueId))
                                    {
                                        throw new CYROREXException("Rerun sheet with views mapper.");
                                    }
                                    // Mapped ids that do not resolve to a View are logged and
                                    // skipped. View types are not checked in this mode.
                                    if (doc.GetElement(viewUniqueId) is View v)
                                    {
                                        selectedSheets.Add(doc.GetElement(viewUniqueId));
                                    }
                                    else
                                    {
                                        TaskLog taskLog = new TaskLog { ElementId = viewUniqueId };
                                        taskLog.Status = Status.Failed;
                                        taskLog.Notes = "View selected is Invalid";
                                        CYROREXLogger.Log(taskLog);
                                    }
                                }

                                // The grouping is keyed by the sheet's own id and receives the
                                // mapped views.
                                result.SheetPackGroupings.Add(new SheetPackGrouping(new List<ElementId>() { viewOrSheet.Id }, viewOrSheet) { Views = selectedSheets.Select(x => x as View).ToList() });

                            }
                        }
                    }
                }

                // Mapper mode returns here, so the per-unit path and the dissolving of view-less
                // groupings below do not run.
                return result;
            }

            foreach (var element in elementLists)
            {
                // Lets relax the check, can't work with a sheet thats empty.
                if (!FilterOutInvalidIds(doc, element.InputUniqueIds).Any() && !FilterOutInvalidIds(doc, element.OutputUniqueIds).Any())
                {
                    // A unit whose input and output ids both fail to resolve is skipped with a
                    // warning.
                    TaskLog taskLog = new TaskLog { Status = Status.Warning, Notes = SheetPackWarning.EmptyElementUnit.GetDescription() };
                    CYROREXLogger.Log(taskLog);
                    continue;
                }
                else if (!FilterOutInvalidIds(doc, element.InputUniqueIds).Any() || !FilterOutInvalidIds(doc, element.OutputUniqueIds).Any())
                {
                    // When only one side resolves, both lists are merged and treated as a plain
                    // selection with no grouping.
                    var unselectedIds = element.InputUniqueIds.Concat(element.OutputUniqueIds);
                    List<Element> viewsOrSheetElements = ConvertUniqueIdsToElementsWithWarning(doc, unselectedIds);

                    var viewsOrSheets = ConvertElementsToViewsOrViewSheetsWithWarnings(doc, viewsOrSheetElements, out bool areSheets);
                    if (areSheets)
                    {
                        // Whether the selection counts as sheets is decided by its first valid
                        // view, as ConvertElementsToViewsOrViewSheetsWithWarnings does.
                        result.UngroupedSheets.AddRange(viewsOrSheets.Select(x => x as ViewSheet));
                    }
                    else
                    {
                        result.UngroupedViews.AddRange(viewsOrSheets);
                    }
                }
                else
                {
                    // there is a grouping component
                    List<Element> viewsOrSheetElements = ConvertUniqueIdsToElementsWithWarning(doc, element.InputUniqueIds);
                    // When both sides resolve, one side is the selection of views or sheets and
                    // the other side holds the grouping elements.
                    List<Element> groupingElementIds = ConvertUniqueIdsToElementsWithWarning(doc, element.OutputUniqueIds);
                    List<Element> selections, groupings;

                    // ViewSheet derives from View, so a list that starts with a sheet is also
                    // treated as the selection. For example, with input sheets and an output
                    // level, the sheets are the selection and the level's id keys the grouping.
                    if (viewsOrSheetElements.FirstOrDefault() is View)
                    {
                        selections = viewsOrSheetElements;
                        groupings = groupingElementIds;
                    }
                    else
                    {
                        groupings = viewsOrSheetElements;
                        selections = groupingElementIds;
                    }

                    var views = ConvertElementsToViewsOrViewSheetsWithWarnings(doc, selections, out bool areSheets);
                    // The grouping key is the set of ids of the grouping elements.
                    IEnumerable<ElementId> validGroupingElementIds = groupings.Select(e => e.Id);
                    SheetPackGrouping foundMatch = null;
                    foreach (var grouping in result.SheetPackGroupings)
                    {
                        // Keys are compared by count and containment, so the order does not
                        // matter. For example, the ids {A, B} match an existing grouping keyed {B,
                        // A}.
                        if (grouping.GroupingElements.Count() == validGroupingElementIds.Count())
                        {
                            if (!grouping.GroupingElements.Where(x => !validGroupingElementIds.Contains(x)).Any())
                            {
                                foundMatch = grouping;
                                break;
                            }
                        }
                    }
                    if (foundMatch != null)
                    {
                        // Sheets for a matched grouping replace any sheets it already had, while
                        // views are appended to its existing views.
                        if (areSheets)
                        {
                            foundMatch.Sheets = views.Select(s => s as ViewSheet).ToList();
                        }
                        else
                        {
                            foundMatch.Views.AddRange(views);
                        }
                    }
                    else
                    {
                        // A new sheet grouping receives its first sheet in the constructor and all
                        // of its sheets in Sheets. A new view grouping receives its views in the
                        // constructor.
                        var sheetPackGrouping = areSheets ? new SheetPackGrouping(validGroupingElementIds.ToList(), views.Select(s => s as ViewSheet).FirstOrDefault()) { Sheets = views.Select(s => s as ViewSheet).ToList() }
                                : new SheetPackGrouping(validGroupingElementIds.ToList(), views);

                        result.SheetPackGroupings.Add(sheetPackGrouping);
                    }
                }
            }
            var groupingsWithViews = new List<SheetPackGrouping>();
            var groupingsWithoutViews = new List<SheetPackGrouping>();
            // Groupings without views are dropped, and their sheets join UngroupedSheets so that
            // ungrouped views can still use them.
            foreach (var grouping in result.SheetPackGroupings)
            {
                if (grouping.Views == null || !grouping.Views.Any())
                {
                    groupingsWithoutViews.Add(grouping);
                    result.UngroupedSheets.AddRange(grouping.Sheets);
                }
                else
                {
                    groupingsWithViews.Add(grouping);
                }
            }
            result.SheetPackGroupings = groupingsWithViews;
            return result;
        }

        private static bool IsValidSheetPackingView(View view)
        {
            // Rejects view templates and any view type missing from ValidViewTypes.
            return ValidViewTypes.Contains(view.ViewType) && !view.IsTemplate;
        }
        private static bool IsValidSheetPackingSheet(ViewSheet sheet)
        {
            // Keeps only real drawing sheets and excludes templates and placeholders.
            return !sheet.IsTemplate && !sheet.IsPlaceholder && sheet.ViewType == ViewType.DrawingSheet;
        }
        /// <summary>
        /// Keeps the ids that resolve in the active document or in an open linked document, in
        /// their input order and including duplicates.
        /// </summary>
        public static List<string> FilterOutInvalidIds(Document doc, IEnumerable<string> uniqueIds)
        {
            List<string> result = new List<string>();
            foreach (string uniqueId in uniqueIds)
            {
                if (GetElementLinkedOrNot(doc, uniqueId) != null)
                {
                    result.Add(uniqueId);
                }
            }
            return result.ToList();
        }

        public static Element GetElementLinkedOrNot(Document activeDocument, string uniqueId)
        {
            if (!uniqueId.Contains("@"))
            {
                // The id is in the current document.
                return activeDocument.GetElement(uniqueId);
            }

            // The id references an element in a linked document.
            DocumentSet set = RevitState.Document.Application.Documents;
            var ids = uniqueId.Split('@');
            string linkedModelName = ids.LastOrDefault()?.Replace(".rvt", "");
            Document linkedDoc = set.OfType<Document>().FirstOrDefault(x => x.Title.Equals(linkedModelName));
            return linkedDoc?.GetElement(ids.FirstOrDefault());
        }

        /// <summary>
        /// Empty strings and ids that do not resolve are dropped without a log entry. A resolved id
        /// that contains SheetCreationGenericCommand.fakeUniqueIdPrefix is logged as a warning only
        /// when warnAboutFakeElements is true, and it is still returned.
        /// </summary>
        public static List<Element> ConvertUniqueIdsToElementsWithWarning(Document doc, IEnumerable<string> uniqueIds, bool warnAboutFakeElements = false)
        {
            List<Element> elements = new List<Element>();
            foreach (string uniqueId in uniqueIds)
            {
                if (uniqueId.Equals(""))
                {
                    continue;
                }
                Element element = GetElementLinkedOrNot(doc, uniqueId);
                if (element != null)
                {
                    var isFakeElement = uniqueId.Contains(SheetCreationGenericCommand.fakeUniqueIdPrefix);
                    if ((!isFakeElement && element == null) || ((isFakeElement) && warnAboutFakeElements))
                    {
                        TaskLog taskLog = new TaskLog { Status = Status.Warning, Notes = SheetPackWarning.InvalidUniqueId.GetDescription(), ElementId = uniqueId };
                        CYROREXLogger.Log(taskLog);
                    }
                    if (element != null)
                    {
                        elements.Add(element);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Elements that are not views are logged and dropped. The first remaining view decides
        /// whether the whole list is treated as sheets, and each item is then checked against that
        /// kind's rule. An empty input returns an empty list with areSheets set to false.
        /// </summary>
        public static List<View> ConvertElementsToViewsOrViewSheetsWithWarnings(Document doc, IEnumerable<Element> viewsOrSheetElements, out bool areSheets)
        {
            List<View> views = new List<View>();
            foreach (var potentialView in viewsOrSheetElements)
            {
                if (potentialView is View v)
                {
                    views.Add(v);
                }
                else
                {
                    TaskLog taskLog = new TaskLog { Status = Status.Warning, Notes = SheetPackWarning.ExpectedView.GetDescription(), ElementId = potentialView.Id.ToString() };
                    CYROREXLogger.Log(taskLog);
                }
            }
            if (!views.Any())
            {
                areSheets = false;
                return views;
            }
            // For example, [floor plan, view template] gives areSheets false, keeps the floor
            // plan, and logs the template as an invalid view.
            areSheets = views.FirstOrDefault() is ViewSheet;

            var validViewsOrSheets = new List<View>();
            foreach (var viewOrSheet in views)
            {
                if (areSheets)
                {
                    if (!IsValidSheetPackingSheet(viewOrSheet as ViewSheet))
                    {
                        TaskLog taskLog = new TaskLog { Status = Status.Warning, Notes = SheetPackWarning.InvalidSheet.GetDescription(), ElementId = viewOrSheet.Id.GetElementIdInteger().ToString() };
                        CYROREXLogger.Log(taskLog);
                    }
                    else
                    {
                        validViewsOrSheets.Add(viewOrSheet);
                    }
                }
                else
                {
                    if (!IsValidSheetPackingView(viewOrSheet))
                    {
                        TaskLog taskLog = new TaskLog { Status = Status.Warning, Notes = SheetPackWarning.InvalidView.GetDescription(), ElementId = viewOrSheet.Id.GetElementIdInteger().ToString() };
                        CYROREXLogger.Log(taskLog);
                    }
                    else
                    {
                        validViewsOrSheets.Add(viewOrSheet);
                    }
                }
            }
            return validViewsOrSheets;
        }
        /// <summary>
        /// Keeps the elements that have a model bounding box, meaning get_BoundingBox with a null
        /// view returns a value. Each element without one is logged as an invalid grouping element.
        /// </summary>
        public static List<Element> ValidateGroupingElements(Document doc, List<Element> groupingElements)
        {
            List<Element> validElements = new List<Element>();
            foreach (Element element in groupingElements)
            {
                bool visible = true;
                if (element.get_BoundingBox(null) == null)
                    visible = false;

                if (visible)
                {
                    validElements.Add(element);
                }
                else
                {
                    TaskLog taskLog = new TaskLog { Status = Status.Warning, Notes = SheetPackWarning.InvalidGroupingElement.GetDescription(), ElementId = element.Id.ToString() };
                    CYROREXLogger.Log(taskLog);
                }
            }
            return validElements;
        }
        /// <summary>
        /// Creates one tracker per view, in the same order, keyed by the view's element id.
        /// </summary>
        static List<ViewTracker> CreateViewTrackers(IEnumerable<View> views)
        {
            return views.Select(v => new ViewTracker(v.Id)).ToList();
        }
        /// <summary>
        /// Builds one TitleBlockDrawingArea per distinct title block type found on the sheets.
        /// Because the query is not materialised, each lookup below rebuilds those areas before
        /// matching by type id.
        /// </summary>
        static List<SheetTracker> CreateSheetTrackers(IEnumerable<ViewSheet> sheets, List<(ZonePanel, ZoneSettings)> zonesAndZoneSettings)
        {
            var allPossibleTitleBlockDrawingAreas = sheets
                .Select(s => SheetUtil.GetTitleBlockInstance(s).Symbol)
                .GroupBy(fs => fs.Id).Select(g => g.First())
                .Select(tbt => new TitleBlockDrawingArea(tbt));

            var result = new List<SheetTracker>();
            foreach (var sheet in sheets)
            {
                var titleBlockInstance = SheetUtil.GetTitleBlockInstance(sheet);
                var foundDrawingArea = allPossibleTitleBlockDrawingAreas.Where(tbda =>
                    tbda.TitleBlockTypeId == titleBlockInstance.Symbol.Id.GetElementIdInteger()).FirstOrDefault();

                // The sheet origin is the minimum corner of the title block's bounding box in that
                // sheet's view. Zone placement on the tracker is measured from this point.
                XYZ sheetOrigin = titleBlockInstance.get_BoundingBox(sheet).Min;
                var sheetTracker = new SheetTracker(sheet.Id, zonesAndZoneSettings, foundDrawingArea, sheetOrigin);
                result.Add(sheetTracker);

            }
            return result;
        }
        /// <summary>
        /// Creates a new sheet with the same title block type and name as the given sheet, and
        /// returns a fresh tracker for it. Views already on the source sheet are not copied. The
        /// new sheet starts with the incremented sheet number. If that number is taken, the current
        /// number with "A" appended is used. If that is taken too, Revit's default number is kept.
        /// </summary>
        static SheetTracker DuplicateSheetTracker(Document doc, SheetTracker sheetTracker, List<(ZonePanel, ZoneSettings)> zonesAndZoneSettings)
        {
            var existingSheet = doc.GetElement(sheetTracker.RevitId) as ViewSheet;
            var titleBlockInstance = SheetUtil.GetTitleBlockInstance(existingSheet);
            var titleBlockTypeId = titleBlockInstance.Symbol.Id;
            string incrementedSheetNumber = StringUtil.IncrementAlphanumString(existingSheet.SheetNumber);
            var collector = new FilteredElementCollector(doc);
            IEnumerable<string> sheetNumbers = collector.OfClass(typeof(ViewSheet)).ToElements().Select(e => e as ViewSheet)
                .Where(vs => vs != null).Select(vs => vs.SheetNumber);

            //Check if incremented num is taken
            string finalNewSheetNumber;
            if (!sheetNumbers.Contains(incrementedSheetNumber))
            {
                finalNewSheetNumber = incrementedSheetNumber;
            }
            else
            {
                // For example, if the incremented number already exists and "A101A" is free,
                // copying sheet A101 gives the new sheet the number "A101A".
                finalNewSheetNumber = existingSheet.SheetNumber + "A";
                if (sheetNumbers.Contains(finalNewSheetNumber))
                {
                    finalNewSheetNumber = null;
                }
            }

            ViewSheet sheet;
            // This is a separate transaction, so when it is called inside SheetPackExecute it
            // becomes part of the surrounding TransactionGroup.
            using (Transaction t = new Transaction(doc).SetFailureHandling())
            {
                t.Start("Create Sheet");
                sheet = ViewSheet.Create(doc, titleBlockTypeId);
                if (finalNewSheetNumber != null)
                {
                    sheet.SheetNumber = finalNewSheetNumber;
                }
                sheet.Name = existingSheet.Name;
                t.Commit();
            }
            // The new sheet goes through CreateSheetTrackers, so its zones and drawing area are
            // built the same way as for the selected sheets.
            return CreateSheetTrackers(new List<ViewSheet>() { sheet }, zonesAndZoneSettings).First();
        }
        /// <summary>
        /// Sets a title parameter to the view name after RemoveUniqueViewName has been applied.
        /// Every exception, including the one raised below, is caught by the outer catch, so the
        /// caller never sees a failure.
        /// </summary>
        void UpdateTitleOnSheet(Document doc, View view)
        {
            try
            {
                // Schedules, legends, drafting, detail, report, project browser and undefined
                // views keep their titles unchanged.
                if (view is ViewSchedule || view.ViewType == ViewType.Legend || view.ViewType == ViewType.DraftingView || view.ViewType == ViewType.Report ||
                    view.ViewType == ViewType.ProjectBrowser || view.ViewType == ViewType.Detail || view.ViewType == ViewType.Undefined)
                    return;

                // The parameter is fetched by a numeric BuiltInParameter value. A view without it
                // is left alone.
                Parameter param = view.get_Parameter((BuiltInParameter)(-1005114L));
                if (param == null)
                {
                    return;
                }
                var updatedTitle = view.Name.RemoveUniqueViewName();
                // If stripping changes nothing, no transaction is opened.
                if (updatedTitle == view.Name)
                {
                    return;
                }

                using (Transaction transaction = new Transaction(doc).SetFailureHandling())
                {
                    try
                    {
                        transaction.Start("Update Title On Sheet");
                        param.Set(updatedTitle);
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        if (transaction.HasStarted())
                        {
                            transaction.RollBack();
                        }
                        // This wrapped exception is caught by the method's outer catch and goes no
                        // further.
                        throw new CYROREXException("Update Title OnSheet Failed", e);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Schedules are placed as schedule sheet instances and all other views as viewports. Both
        /// use the precomputed placement point. Any failure is rethrown as CYROREXException, which the
        /// caller records as overflowed.
        /// </summary>
        bool PlaceView(Document doc, ViewTracker view, ElementId sheetId, XYZ placementPoint, ElementId viewportTypeId)
        {
            // Place the view on the sheet
            bool viewPlaced = false;
            using (Transaction transaction = new Transaction(doc).SetFailureHandling())
            {
                try
                {
                    // Schedules need a ScheduleSheetInstance, because a Viewport cannot be created
                    // for them.
                    if (doc.GetElement(view.RevitId) is ViewSchedule)
                    {
                        transaction.Start("Place View on Sheet");
                        var scheduleSheetInstance = ScheduleSheetInstance.Create(doc, sheetId, view.RevitId, placementPoint);
                        transaction.Commit();
                        // viewPlaced stays false if Create returns null, and PlaceView's caller
                        // then records the view as overflowed.
                        if (scheduleSheetInstance != null)
                        {
                            viewPlaced = true;
                        }
                    }
                    else
                    {
                        transaction.Start("Place View on Sheet");
                        var viewport = Viewport.Create(doc, sheetId, view.RevitId, placementPoint);
                        // A null viewportTypeId leaves the viewport with Revit's default type.
                        if (viewportTypeId != null)
                        {
                            viewport.ChangeTypeId(viewportTypeId);
                        }
                        if (viewport != null)
                        {
                            viewPlaced = true;
                        }

                        transaction.Commit();
                    }
                }
                catch (Exception e)
                {
                    // Any failure in either branch is wrapped here. The placement loop in
                    // SheetPackExecute catches it and records the view as overflowed without
                    // stopping the other views.
                    throw new CYROREXException("Could not place view on sheet", e);
                }
            }
            return viewPlaced;
        }
    }
}
