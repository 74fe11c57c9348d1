/*
 * Creates views for the selected rooms. Execute first runs SettingsPreprocessor, which checks the
 * selection and resolves each enabled view type into a RoomViewSetting. It then runs
 * CreateViewsByRoom, which works inside one transaction group. For each room it makes whichever
 * are enabled: a plan or ceiling plan, four interior elevations, a 3D view and a schedule copy.
 * Existing view names are collected once and grown with every new name, so names stay unique
 * across the run. A failing view is logged against its room without stopping the others.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.CommandSettings.Views;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Models;
using EvraVio.CYROREX.Revit.Commands.Dimensions.Helpers;
using EvraVio.CYROREX.Revit.Commands.General.ParameterSetter;
using EvraVio.CYROREX.Revit.Commands.Helpers;
using EvraVio.CYROREX.Revit.Commands.Views.Helpers;
using EvraVio.CYROREX.Revit.Core.Commands;
using StorageType = Autodesk.Revit.DB.StorageType;
using ViewType = EvraVio.CYROREX.Model.Enums.ViewType;
using RoomViewCropUtil = EvraVio.CYROREX.Revit.Commands.Views.Helpers.ViewCropUtil;
using CoreViewCropUtil = EvraVio.CYROREX.Revit.Commands.Helpers.ViewCropUtil;

namespace EvraVio.CYROREX.Revit.Commands.Views;

/// <summary>
/// Creates views by Room: floor plans (new, dependent, duplicated or as callouts of a parent plan),
/// ceiling plans, interior elevations, 3D views and room schedules, each cropped to its room and
/// named by the setting's naming scheme.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class CreateViewsByRoomCommand : CYROREXExternalCommand
{
    /// <summary>
    /// Annotation crop offset used when the caller gives none: a quarter inch.
    /// </summary>
    private const double DefaultAnnotationCropOffset = 0.25 / 12;

    /// <summary>
    /// One enabled view type with what it resolved to; ViewFamilyType is null for schedules and
    /// ParentView is null when the mode needs none.
    /// </summary>
    private sealed class RoomViewSetting
    {
        /// <summary>
        /// The enabled setting this entry was resolved from; its view type picks the creation
        /// method.
        /// </summary>
        public ViewCreationSetting Setting;
        public ViewFamilyType ViewFamilyType;
        /// <summary>
        /// Set only for plan and ceiling plan settings whose mode is not NewView and that name a
        /// parent; it is checked to be a ViewPlan that is not a template.
        /// </summary>
        public View ParentView;
        /// <summary>
        /// ApplyTemplate uses this only when it is a view template; anything else is ignored.
        /// </summary>
        public View ViewTemplate;
        /// <summary>
        /// Set only for schedule settings, found by unique id or, failing that, by name.
        /// </summary>
        public ViewSchedule ScheduleTemplate;
    }

    /// <summary>
    /// Turns the annotation crop on and sets it the same offset on all four sides. Views that can
    /// have no annotation crop are left as they are; the caller opens the transaction.
    /// </summary>
    public static void AdjustViewAnnotationCrop(View view, double offset = DefaultAnnotationCropOffset)
    {
        if (view is null) return;
        var cropManager = view.GetCropRegionShapeManager();
        // A view whose crop shape manager is missing, or cannot hold an annotation crop, returns
        // before anything changes.
        if (cropManager is null || !cropManager.CanHaveAnnotationCrop) return;

        var annotationCrop = view.get_Parameter(BuiltInParameter.VIEWER_ANNOTATION_CROP_ACTIVE);
        // The annotation crop is switched on where the parameter exists and can be written; the
        // offsets below are set even when it cannot be.
        if (annotationCrop != null && !annotationCrop.IsReadOnly) annotationCrop.Set(1);

        // All four sides take the same value; the default 0.25 / 12 is about 0.0208 feet.
        cropManager.LeftAnnotationCropOffset = offset;
        cropManager.RightAnnotationCropOffset = offset;
        cropManager.TopAnnotationCropOffset = offset;
        cropManager.BottomAnnotationCropOffset = offset;
    }

    public override List<CYROREXElementUnit> Execute(ISDWTaskSettings taskSettings,
        List<CYROREXElementUnit> cyrorexElementUnits, Action<int> updateProgressBar)
    {
        try
        {
            Document doc = RevitState.Document;
            // Throws before any transaction when the selection or settings are unusable, so
            // nothing is created in that case.
            var (rooms, settings) = SettingsPreprocessor(doc, taskSettings, cyrorexElementUnits);

            // There is one unit per valid room, including rooms whose views all failed; those get
            // an empty output list.
            var units = CreateViewsByRoom(doc, rooms, settings, updateProgressBar).Select(r => new CYROREXElementUnit
            {
                InputUniqueIds = new List<string> { r.Room.UniqueId },
                OutputUniqueIds = r.Views.Select(v => v.UniqueId).ToList()
            }).ToList();

            // CreateViewsByRoom stops at 90 at most, so the last 10 percent is given here.
            updateProgressBar(100);
            return units;
        }
        catch (CYROREXException e)
        {
            // Rethrown with Failed status and the same message, whatever status the inner
            // exception carried.
            throw new CYROREXException(Status.Failed, e.Message ?? "");
        }
        catch (Exception e)
        {
            // Any other exception is logged with its full text, then rethrown unchanged.
            CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = e.ToString() });
            throw;
        }
    }

    /// <summary>
    /// Checks the selection and settings before the model is touched and resolves every enabled
    /// view type. Ids that are not rooms, and unplaced rooms, are logged and skipped.
    /// </summary>
    private (List<Room> Rooms, List<RoomViewSetting> Settings) SettingsPreprocessor(Document doc, ISDWTaskSettings taskSettings, List<CYROREXElementUnit> cyrorexElementUnits)
    {
        // A null unit list gives an empty id list; the ids of all units are pooled into one list.
        List<string> roomIds = cyrorexElementUnits?.SelectMany(u => u.InputUniqueIds).ToList() ?? new List<string>();
        if (!roomIds.Any())
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No rooms were selected." });
            throw new CYROREXException(Status.Warning, "No rooms were selected.");
        }

        if (taskSettings is not ViewCreationSettings viewSettings)
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "No view creation settings were chosen." });
            throw new CYROREXException(Status.Failed, "No view creation settings were chosen.");
        }

        var rooms = new List<Room>();
        // Duplicate ids are handled once. An id that is not a room, or a room with no location
        // point or no positive area, is logged and skipped.
        foreach (var roomId in roomIds.Distinct())
        {
            if (doc.GetElement(roomId) is not Room room || room.Location is not LocationPoint || room.Area <= 0)
            {
                CYROREXLogger.Log(new TaskLog { ElementId = roomId, Status = Status.Failed, ElementAction = ElementAction.Error, Notes = "Room selected is invalid or not placed." });
                continue;
            }
            rooms.Add(room);
        }
        if (!rooms.Any())
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No rooms were selected." });
            throw new CYROREXException(Status.Failed, "No rooms were selected.");
        }

        var resolved = new List<RoomViewSetting>();
        // This fixed order is also the order in which each room's views are created and returned.
        foreach (var viewType in new[] { ViewType.Plan, ViewType.ReflectedCeilingPlan, ViewType.Elevation, ViewType.ThreeD, ViewType.Schedule })
        {
            // Only the first enabled setting of a view type is used, as in the other view commands.
            var setting = viewSettings.AllViewCreationSettings.FirstOrDefault(x => x.MakeView && x.ViewType == viewType);
            // ResolveSetting throws on an invalid type, schedule or parent view, so one bad
            // setting stops the whole run before any view is made.
            if (setting != null) resolved.Add(ResolveSetting(doc, setting));
        }
        if (!resolved.Any())
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Warning, Notes = "No view type settings were chosen." });
            throw new CYROREXException(Status.Warning, "No view type settings were chosen.");
        }
        return (rooms, resolved);
    }

    private RoomViewSetting ResolveSetting(Document doc, ViewCreationSetting setting)
    {
        // A template id that finds nothing, or finds something that is not a view, leaves
        // ViewTemplate null, and no template is applied.
        var resolved = new RoomViewSetting { Setting = setting, ViewTemplate = doc.GetElement(setting.ViewTemplate ?? "") as View };

        if (setting.ViewType == ViewType.Schedule)
        {
            // The schedule to copy is found by unique id, or by name when the id is gone.
            resolved.ScheduleTemplate = doc.GetElement(setting.RevitScheduleTemplateSelectedUniqueId ?? "") as ViewSchedule
                ?? new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                    .FirstOrDefault(s => !s.IsTemplate && s.Name == setting.RevitScheduleTemplateSelectedName);
            if (resolved.ScheduleTemplate is null)
            {
                CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Room schedule selected is invalid." });
                throw new CYROREXException(Status.Failed, "Room schedule selected is invalid.");
            }
            return resolved;
        }

        // The chosen view family type must have the family name that ViewTypeToRevitViewFamilyName
        // gives for the view type; otherwise the run stops.
        string familyName = setting.ViewType.ViewTypeToRevitViewFamilyName();
        if (setting.ViewFamilyTypeId == null || (resolved.ViewFamilyType = doc.GetElement(setting.ViewFamilyTypeId) as ViewFamilyType) == null)
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = familyName + " view family type selected is invalid." });
            throw new CYROREXException(Status.Failed, familyName + " view family type selected is invalid.");
        }
        if (!resolved.ViewFamilyType.FamilyName.Equals(familyName))
        {
            CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "View family type is not valid to create " + familyName.ToLower() + "s" });
            throw new CYROREXException(Status.Failed, "View family type is not valid to create " + familyName.ToLower() + "s");
        }

        bool isPlan = setting.ViewType == ViewType.Plan || setting.ViewType == ViewType.ReflectedCeilingPlan;
        // A parent is looked up only for plans and ceiling plans whose mode is not NewView and
        // that give a parent id. Without one, CreateRoomPlan later uses a plan on the room's
        // level.
        if (isPlan && setting.CreationModeSelected != ViewCreationMode.NewView && !string.IsNullOrEmpty(setting.ParentViewIdSelected))
        {
            resolved.ParentView = doc.GetElement(setting.ParentViewIdSelected) as View;
            var option = DuplicateOption(setting.CreationModeSelected);
            // For duplicate modes the parent must allow that kind of duplicate. Callout has no
            // duplicate option, so for a callout only the plan and template checks apply.
            if (resolved.ParentView is not ViewPlan || resolved.ParentView.IsTemplate
                || (option.HasValue && !resolved.ParentView.CanViewBeDuplicated(option.Value)))
            {
                CYROREXLogger.Log(new TaskLog { Status = Status.Failed, Notes = "Parent view selected is invalid." });
                throw new CYROREXException(Status.Failed, "Parent view selected is invalid.");
            }
        }
        return resolved;
    }

    /// <summary>
    /// Maps the three duplicate modes to Revit's duplicate options; NewView, Callout and any other
    /// mode give null.
    /// </summary>
    private static ViewDuplicateOption? DuplicateOption(ViewCreationMode mode) => mode switch
    {
        ViewCreationMode.Dependent => ViewDuplicateOption.AsDependent,
        ViewCreationMode.DuplicateView => ViewDuplicateOption.Duplicate,
        ViewCreationMode.DuplicateViewWithDetailingAsTemplate => ViewDuplicateOption.WithDetailing,
        _ => null
    };

    /// <summary>
    /// Makes the enabled views for every room inside one transaction group, so the run is one undo
    /// step. A failure for one view is logged against its room and the run goes on.
    /// </summary>
    private List<(Room Room, List<View> Views)> CreateViewsByRoom(Document doc, List<Room> rooms, List<RoomViewSetting> settings, Action<int> updateProgressBar)
    {
        // Collected once and shared by every UniqueName call, which adds each new name, so two
        // rooms with the same naming result still get distinct names.
        var existingViewNames = doc.CollectAllViewsInDocument().Select(v => v.Name).ToList();
        var result = new List<(Room, List<View>)>();
        int progress = 0;
        // Each room gets an integer share of 90; rooms is never empty here. For example, 7 rooms
        // give 12 each and reach 84, while more than 90 rooms give 0, so the bar stays at 0 until
        // Execute sets 100.
        int step = 90 / rooms.Count;
        updateProgressBar(progress);

        using (var group = new TransactionGroup(doc))
        {
            group.Start("Create Views By Room");
            foreach (var room in rooms)
            {
                progress += step;
                updateProgressBar(progress);
                var views = new List<View>();
                foreach (var roomSetting in settings)
                {
                    try
                    {
                        switch (roomSetting.Setting.ViewType)
                        {
                            case ViewType.Plan:
                            case ViewType.ReflectedCeilingPlan:
                                views.Add(CreateRoomPlan(doc, room, roomSetting, existingViewNames));
                                break;
                            case ViewType.Elevation:
                                views.AddRange(CreateRoomElevations(doc, room, roomSetting, existingViewNames));
                                break;
                            case ViewType.ThreeD:
                                views.Add(CreateRoom3DView(doc, room, roomSetting, existingViewNames));
                                break;
                            case ViewType.Schedule:
                                views.Add(CreateRoomSchedule(doc, room, roomSetting, existingViewNames));
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        // The failure is logged against the room, and views already made for
                        // earlier settings of the same room are kept.
                        CYROREXLogger.Log(new TaskLog
                        {
                            ElementId = room.Id.ToString(),
                            ElementName = room.Name,
                            ElementAction = ElementAction.Error,
                            Status = Status.Failed,
                            Notes = e.Message
                        });
                    }
                }
                // A room is added even when all its views failed, with an empty list.
                result.Add((room, views));
            }
            // Assimilate merges the transactions of every room into one undo step; views committed
            // before a later failure stay.
            group.Assimilate();
        }
        return result;
    }

    private string UniqueName(ViewCreationSetting setting, Room room, List<string> existingViewNames, string suffix = "")
    {
        // The naming scheme's text for the room plus the suffix, for example " - North" for an
        // elevation.
        string wanted = setting.ViewNaming.GetSettingString(room) + suffix;
        // GetUniqueViewName returns the name to use and reports through the out flag whether
        // invalid characters were replaced.
        string uniqueName = wanted.GetUniqueViewName(existingViewNames, out bool replacedInvalidChars);
        if (replacedInvalidChars)
        {
            CYROREXLogger.Log(new TaskLog
            {
                ElementId = room.Id.ToString(),
                ElementName = room.Name,
                ElementAction = ElementAction.NameChanged,
                Status = Status.Warning,
                Notes = $"View name '{wanted}' contained prohibited characters (\\/:{{}}[]|;<>?~) which were removed. New name: '{uniqueName}'"
            });
        }
        // Recorded at once, so no later view in this run can take the same name.
        existingViewNames.Add(uniqueName);
        return uniqueName;
    }

    /// <summary>
    /// The room's plan extent grown by the crop offsets (north, east, south, west) at the height
    /// of the given z.
    /// </summary>
    private static (XYZ Min, XYZ Max) RoomPlanExtent(Room room, ViewCreationSetting setting, double z)
    {
        // Example: a box from (0,0) to (20,10) with offsets north 1, east 2, south 3 and west 4
        // gives min (-4,-3,z) and max (22,11,z). The room's height is dropped and both corners lie
        // at z.
        var box = room.get_BoundingBox(null) ?? throw new CYROREXException("Room has no extent.");
        var (north, east, south, west) = setting.GetCropOffsetTupleClockWise();
        return (new XYZ(box.Min.X - west, box.Min.Y - south, z), new XYZ(box.Max.X + east, box.Max.Y + north, z));
    }

    private View CreateRoomPlan(Document doc, Room room, RoomViewSetting roomSetting, List<string> existingViewNames)
    {
        var setting = roomSetting.Setting;
        bool isCeiling = setting.ViewType == ViewType.ReflectedCeilingPlan;
        View view;
        using (var trans = new Transaction(doc).SetFailureHandling())
        {
            try
            {
                trans.Start("Create Room Plan");
                // The rectangle lies at the level's project elevation, or at 0 for a room with no
                // level.
                double z = room.Level?.ProjectElevation ?? 0;
                var (min, max) = RoomPlanExtent(room, setting, z);
                // A parent chosen in the setting wins. Otherwise a plan on the room's level, of
                // the family's kind, is used, which may be null.
                View parent = roomSetting.ParentView ?? FindPlanOnLevel(doc, room.LevelId, roomSetting.ViewFamilyType.ViewFamily);
                var option = DuplicateOption(setting.CreationModeSelected);

                // A callout with a parent is drawn on the parent over the room rectangle. A
                // duplicate mode duplicates the parent when it allows that option. Any other case,
                // including a callout or duplicate with no usable parent, makes a new plan on the
                // room's level.
                if (setting.CreationModeSelected == ViewCreationMode.Callout && parent != null)
                {
                    view = ViewSection.CreateCallout(doc, parent.Id, roomSetting.ViewFamilyType.Id, min, max);
                }
                else if (option.HasValue && parent != null && parent.CanViewBeDuplicated(option.Value))
                {
                    view = doc.GetElement(parent.Duplicate(option.Value)) as View;
                }
                else
                {
                    view = ViewPlan.Create(doc, roomSetting.ViewFamilyType.Id, room.LevelId);
                }
                if (view is null) throw new CYROREXException("Unable to create room plan view.");

                view.Name = UniqueName(setting, room, existingViewNames);
                CYROREXLogger.Log(new TaskLog
                {
                    ElementId = view.Id.ToString(),
                    ElementName = view.Name,
                    ElementAction = isCeiling ? ElementAction.CreateRCPView : ElementAction.CreatePlanView,
                    Status = Status.Success
                });

                // The template is set in the creation transaction, so a failure in either is
                // rolled back together.
                ApplyTemplate(view, roomSetting.ViewTemplate);
                trans.Commit();

                // A callout already carries its rectangle; other plans are cropped to the room here.
                if (setting.CreationModeSelected != ViewCreationMode.Callout)
                {
                    // Plans made new or by duplication are cropped to the same rectangle
                    // RoomPlanExtent gave, between the two transactions.
                    CoreViewCropUtil.CropViewToCurveLoop(view, CurveUtil.CreateRectangleCurveLoopByCornerPoints(min, max));
                    CYROREXLogger.Log(new TaskLog { ElementId = view.Id.ToString(), ElementName = view.Name, ElementAction = ElementAction.SetCropBox, Status = Status.Success });
                }

                // The same transaction object is started again for the annotation crop.
                trans.Start("Adjust Annotation Crop");
                AdjustViewAnnotationCrop(view);
                trans.Commit();

                // Parameters are set last, in their own transaction.
                SetParameters(doc, view, setting.ParameterSetter, room);
                return view;
            }
            catch (Exception)
            {
                // Rolls back an open transaction and passes the exception to CreateViewsByRoom,
                // which logs it against the room.
                if (trans.HasStarted()) trans.RollBack();
                throw;
            }
        }
    }

    /// <summary>
    /// A plan of the family's kind on the level to host callouts, duplicates and elevation
    /// markers; null when the level has none.
    /// </summary>
    private static ViewPlan FindPlanOnLevel(Document doc, ElementId levelId, ViewFamily viewFamily)
    {
        var plans = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>()
            .Where(p => !p.IsTemplate && p.GenLevelId == levelId).ToList();
        // A ceiling plan family looks for a ceiling plan and any other family for a floor plan.
        // When neither is present, the first plan on the level is used, so a ceiling setting on a
        // level with only floor plans gets a floor plan.
        var wantedType = viewFamily == ViewFamily.CeilingPlan ? Autodesk.Revit.DB.ViewType.CeilingPlan : Autodesk.Revit.DB.ViewType.FloorPlan;
        return plans.FirstOrDefault(p => p.ViewType == wantedType) ?? plans.FirstOrDefault();
    }

    /// <summary>
    /// Interior elevations of the room, one facing each wall, in clockwise or counter-clockwise
    /// order from north, each cropped to the room's width and to the height the setting chooses.
    /// </summary>
    private List<View> CreateRoomElevations(Document doc, Room room, RoomViewSetting roomSetting, List<string> existingViewNames)
    {
        var setting = roomSetting.Setting;
        var elevations = new List<View>();
        var center = (room.Location as LocationPoint).Point;
        var (north, east, south, west) = setting.GetCropOffsetTupleClockWise();
        // Both orders start at North and face the same four walls; only the order of the
        // elevations, and so of their names, differs.
        var faces = setting.DirectionSelected == ElevationDirection.CounterClockwise
            ? new[] { ("North", XYZ.BasisY), ("West", XYZ.BasisX.Negate()), ("South", XYZ.BasisY.Negate()), ("East", XYZ.BasisX) }
            : new[] { ("North", XYZ.BasisY), ("East", XYZ.BasisX), ("South", XYZ.BasisY.Negate()), ("West", XYZ.BasisX.Negate()) };

        using (var trans = new Transaction(doc).SetFailureHandling())
        {
            try
            {
                trans.Start("Create Room Elevations");
                // Elevation markers need a plan to host their elevations, so a level without any
                // plan stops this room's elevations.
                var plan = FindPlanOnLevel(doc, room.LevelId, ViewFamily.FloorPlan) ?? throw new CYROREXException("No plan on the room's level to place the elevation marker.");
                // The marker takes the plan's scale; a plan with no positive scale gives 48.
                int scale = plan.Scale > 0 ? plan.Scale : 48;

                List<ViewSection> sharedElevations = null;
                foreach (var (label, facing) in faces)
                {
                    // A single marker at the room's point holds all four elevations; otherwise each
                    // elevation gets its own marker, moved from the point toward the wall it faces,
                    // and the marker's elevations that look elsewhere are deleted.
                    ViewSection elevation;
                    if (setting.ElevationMarkerOption == ElevationMarkerOption.SingleElevationMarker)
                    {
                        // The shared marker and its elevations are made on the first face and
                        // reused for the rest.
                        sharedElevations ??= CreateMarkerElevations(doc, ElevationMarker.CreateElevationMarker(doc, roomSetting.ViewFamilyType.Id, center, scale), plan);
                        // An elevation looks against its view direction, so the one facing a wall
                        // has a ViewDirection equal to the negated facing vector.
                        elevation = sharedElevations.FirstOrDefault(e => e.ViewDirection.Negate().IsAlmostEqualTo(facing));
                    }
                    else
                    {
                        // The marker is moved ElevationMarkerOffset from the room point toward the
                        // wall it faces.
                        var marker = ElevationMarker.CreateElevationMarker(doc, roomSetting.ViewFamilyType.Id, center.MovePointByVectorAndDistance(facing, setting.ElevationMarkerOffset), scale);
                        var markerElevations = CreateMarkerElevations(doc, marker, plan);
                        elevation = markerElevations.FirstOrDefault(e => e.ViewDirection.Negate().IsAlmostEqualTo(facing));
                        foreach (var other in markerElevations.Where(e => e != elevation)) doc.Delete(other.Id);
                    }
                    // When no elevation faces the wall, the throw rolls back the whole
                    // transaction, so none of this room's elevations are kept.
                    if (elevation is null) throw new CYROREXException("Unable to create room elevation.");

                    elevation.Name = UniqueName(setting, room, existingViewNames, " - " + label);
                    CYROREXLogger.Log(new TaskLog { ElementId = elevation.Id.ToString(), ElementName = elevation.Name, ElementAction = ElementAction.CreateElevationView, Status = Status.Success });

                    // Crop, template and annotation crop are set inside the creation transaction,
                    // so a failure in any of them undoes every elevation of the room.
                    CropElevationToRoom(doc, elevation, room, setting, (north, east, south, west), facing);
                    ApplyTemplate(elevation, roomSetting.ViewTemplate);
                    AdjustViewAnnotationCrop(elevation);
                    elevations.Add(elevation);
                }
                trans.Commit();
            }
            catch (Exception)
            {
                if (trans.HasStarted()) trans.RollBack();
                throw;
            }
        }

        // Parameters are set after the commit, each elevation in its own transaction.
        foreach (var elevation in elevations)
        {
            SetParameters(doc, elevation, setting.ParameterSetter, room);
        }
        return elevations;
    }

    /// <summary>
    /// Fills every free index of the marker with an elevation.
    /// </summary>
    private static List<ViewSection> CreateMarkerElevations(Document doc, ElevationMarker marker, ViewPlan plan)
    {
        var elevations = new List<ViewSection>();
        // Each index from 0 up to MaximumViewCount that is still free gets an elevation hosted in
        // the plan.
        for (int index = 0; index < marker.MaximumViewCount; index++)
        {
            if (marker.IsAvailableIndex(index)) elevations.Add(marker.CreateElevation(doc, plan.Id, index));
        }
        return elevations;
    }

    /// <summary>
    /// Sets the elevation's crop to the room's width across the view and its far clip to the
    /// room's depth, then fits the height with the room crop helpers. The offsets are the
    /// setting's (north, east, south, west): north is added at the top and south at the bottom,
    /// west on the left and east on the right.
    /// </summary>
    private static void CropElevationToRoom(Document doc, ViewSection elevation, Room room, ViewCreationSetting setting,
        (double North, double East, double South, double West) offsets, XYZ facing)
    {
        var box = room.get_BoundingBox(null) ?? throw new CYROREXException("Room has no extent.");
        // The four corners of the box's bottom face; only their horizontal spread is used, for
        // width and depth.
        var corners = new[]
        {
            new XYZ(box.Min.X, box.Min.Y, box.Min.Z), new XYZ(box.Max.X, box.Min.Y, box.Min.Z),
            new XYZ(box.Max.X, box.Max.Y, box.Min.Z), new XYZ(box.Min.X, box.Max.Y, box.Min.Z)
        };
        XYZ origin = elevation.Origin;
        // Projecting the corners on the right direction gives the room's extent across the view,
        // relative to the elevation origin.
        double minRight = corners.Min(c => (c - origin).DotProduct(elevation.RightDirection));
        double maxRight = corners.Max(c => (c - origin).DotProduct(elevation.RightDirection));
        // Depth is the distance to the farthest corner ahead of the elevation; an origin at the
        // centre of a room 10 feet deep, facing north, gives 5.
        double depth = corners.Max(c => (c - origin).DotProduct(facing));

        Level level = CommandHelpers.GetLevelIdOfRoom(new ModelElement(room)) ?? room.Level;
        // The crop bottom is the level's elevation plus the room's base offset; the level comes
        // from GetLevelIdOfRoom and falls back to the room's own level.
        double bottom = (level?.ProjectElevation ?? 0) + room.BaseOffset;
        // The crop box uses the elevation's own frame: x right, y up and z toward the viewer, with
        // the origin at the elevation origin.
        var transform = Transform.Identity;
        transform.Origin = origin;
        transform.BasisX = elevation.RightDirection;
        transform.BasisY = elevation.UpDirection;
        transform.BasisZ = elevation.ViewDirection;
        elevation.CropBoxActive = true;
        // Heights are made relative to the origin's z. Depth runs from -depth to 0 because the
        // view looks along the negative ViewDirection, into the room. The top sits the room's
        // unbounded height above the bottom.
        elevation.CropBox = new BoundingBoxXYZ
        {
            Transform = transform,
            Min = new XYZ(minRight, bottom - origin.Z, -depth),
            Max = new XYZ(maxRight, bottom + room.UnboundedHeight - origin.Z, 0)
        };
        var far = elevation.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR);
        // The far clip is set to the same depth, so the view reaches to the room's far side.
        if (far != null && !far.IsReadOnly) far.Set(depth);

        var modelElement = new ModelElement(room);
        switch (setting.RoomElevationHeight)
        {
            // The room crop helpers take the offsets as (North, South, West, East), while the core
            // helpers below take (North, East, South, West); each call passes the tuple in its
            // helper's order.
            case RoomElevationHeight.BottomOfFloorOrRoof:
                RoomViewCropUtil.AdjustElevationCropBoundaryToFloorRoofAbove(elevation, modelElement, level, (offsets.North, offsets.South, offsets.West, offsets.East));
                break;
            case RoomElevationHeight.BottomOfCeilingOrFloor:
                RoomViewCropUtil.AdjustElevationCropBoundaryToBottomOfCeilingOrFloorAbove(elevation, modelElement, level, (offsets.North, offsets.South, offsets.West, offsets.East));
                break;
            case RoomElevationHeight.TopOfCeilingOrFloor:
                RoomViewCropUtil.AdjustElevationCropBoundaryToTopOfCeilingOrFloorAbove(elevation, modelElement, level, (offsets.North, offsets.South, offsets.West, offsets.East));
                break;
            case RoomElevationHeight.TopOfWall:
                RoomViewCropUtil.AdjustElevationCropBoundaryToTopOfWall(elevation, modelElement, level, (offsets.North, offsets.South, offsets.West, offsets.East));
                break;
            case RoomElevationHeight.TwoMeters:
            case RoomElevationHeight.OneMeter:
                // Millimetres to feet: 2000 / 304.8 is about 6.56 feet and 1000 / 304.8 about 3.28
                // feet, measured up from the crop bottom.
                double height = (setting.RoomElevationHeight == RoomElevationHeight.TwoMeters ? 2000 : 1000) / 304.8;
                CoreViewCropUtil.AdjustElevationCropBoundaryToElevations(elevation, bottom, bottom + height, (offsets.North, offsets.East, offsets.South, offsets.West));
                break;
            default:
                // Any other height option fits the crop to the room's own height.
                CoreViewCropUtil.AdjustElevationCropBoundaryToRoomHeight(elevation, room, (offsets.North, offsets.East, offsets.South, offsets.West));
                break;
        }
        CYROREXLogger.Log(new TaskLog { ElementId = elevation.Id.ToString(), ElementName = elevation.Name, ElementAction = ElementAction.SetCropBox, Status = Status.Success });
    }

    private View CreateRoom3DView(Document doc, Room room, RoomViewSetting roomSetting, List<string> existingViewNames)
    {
        var setting = roomSetting.Setting;
        using (var trans = new Transaction(doc).SetFailureHandling())
        {
            try
            {
                trans.Start("Create Room 3D View");
                // The section box is the room's box grown by the largest crop offset.
                var (north, east, south, west) = setting.GetCropOffsetTupleClockWise();
                // Offsets of 1, 2, 3 and 4 give 4, passed as one value to CreateElement3DView.
                View3D view = ViewCreation.CreateElement3DView(room, roomSetting.ViewFamilyType.Id, new[] { north, east, south, west }.Max());
                if (view is null) throw new CYROREXException("Unable to create room 3D view.");
                view.Name = UniqueName(setting, room, existingViewNames);
                CYROREXLogger.Log(new TaskLog { ElementId = view.Id.ToString(), ElementName = view.Name, ElementAction = ElementAction.Create3DView, Status = Status.Success });
                ApplyTemplate(view, roomSetting.ViewTemplate);
                trans.Commit();
                // Parameters are set after the commit, in their own transaction.
                SetParameters(doc, view, setting.ParameterSetter, room);
                return view;
            }
            catch (Exception)
            {
                if (trans.HasStarted()) trans.RollBack();
                throw;
            }
        }
    }

    /// <summary>
    /// Copies the chosen room schedule and points its filters at the room: each filter that is not
    /// read-only takes the room's value of the filter's parameter.
    /// </summary>
    private View CreateRoomSchedule(Document doc, Room room, RoomViewSetting roomSetting, List<string> existingViewNames)
    {
        var setting = roomSetting.Setting;
        using (var trans = new Transaction(doc).SetFailureHandling())
        {
            try
            {
                trans.Start("Create Room Schedule");
                var schedule = doc.GetElement(roomSetting.ScheduleTemplate.Duplicate(ViewDuplicateOption.Duplicate)) as ViewSchedule
                    ?? throw new CYROREXException("Unable to create room schedule.");
                schedule.Name = UniqueName(setting, room, existingViewNames);
                CYROREXLogger.Log(new TaskLog { ElementId = schedule.Id.ToString(), ElementName = schedule.Name, ElementAction = ElementAction.ScheduleCreated, Status = Status.Success });

                var definition = schedule.Definition;
                var fields = ViewUtil.GetScheduleFields(definition);
                // Filters are matched by index. Each schedule filter's field id gives its field
                // name, and the setting's room filter of that name decides whether the filter
                // changes.
                for (int i = 0; i < definition.GetFilterCount(); i++)
                {
                    var filter = definition.GetFilter(i);
                    string fieldName = fields.FirstOrDefault(f => f.FieldId.IntegerValue == filter.FieldId.IntegerValue)?.GetName();
                    var roomFilter = setting.RoomScheduleFilters?.FirstOrDefault(f => f.ParameterName == fieldName);
                    // A filter with no matching room filter, or one marked read-only, keeps the
                    // value it had in the copied schedule.
                    if (roomFilter is null || roomFilter.IsReadOnly) continue;

                    // The room parameter is named by the room filter's Filter when it has one,
                    // otherwise by the room filter's own parameter name.
                    var parameter = room.LookupParameter(roomFilter.Filter?.ParameterName ?? roomFilter.ParameterName);
                    // Text parameters give their raw string; other storage types give their
                    // formatted display value.
                    string value = parameter == null ? null : parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
                    // A missing parameter, or one with no value, leaves the filter unchanged.
                    if (value is null) continue;
                    ViewUtil.SetScheduleFilterValue(definition, i, filter, value);
                    CYROREXLogger.Log(new TaskLog { ElementId = schedule.Id.ToString(), ElementName = schedule.Name, ElementAction = ElementAction.SetScheduleFilter, Status = Status.Success, Notes = $"{fieldName}: {value}" });
                }
                trans.Commit();
                SetParameters(doc, schedule, setting.ParameterSetter, room);
                return schedule;
            }
            catch (Exception)
            {
                if (trans.HasStarted()) trans.RollBack();
                throw;
            }
        }
    }

    private static void ApplyTemplate(View view, View template)
    {
        // Only a view template is applied; a plain view chosen as template is ignored without a
        // log.
        if (template is null || !template.IsTemplate) return;
        view.ViewTemplateId = template.Id;
        CYROREXLogger.Log(new TaskLog { ElementId = view.Id.ToString(), ElementName = view.Name, ElementAction = ElementAction.ViewTemplateApplied, Status = Status.Success });
    }

    private static void SetParameters(Document doc, View view, CYROREXFilterSet parameterSetter, Room room)
    {
        // Without filters no transaction is opened.
        if (parameterSetter?.Filters == null || !parameterSetter.Filters.Any()) return;
        using (var trans = new Transaction(doc).SetFailureHandling())
        {
            trans.Start("Set Parameters");
            foreach (CYROREXFilter filter in parameterSetter.Filters)
            {
                // Each filter is set and logged on its own, against the room rather than the view;
                // a failed one does not stop the rest.
                bool setSuccess = ParameterSetterUtil.SetParameter(view, filter.ParameterName, filter.Input, out string reportMessage);
                CYROREXLogger.Log(new TaskLog
                {
                    ElementId = room.Id.ToString(),
                    ElementName = room.Name,
                    ElementAction = ElementAction.SetParameter,
                    Status = setSuccess ? Status.Success : Status.Failed,
                    Notes = $"Parameter Name:{filter.ParameterName}. {reportMessage}"
                });
            }
            trans.Commit();
        }
    }
}
