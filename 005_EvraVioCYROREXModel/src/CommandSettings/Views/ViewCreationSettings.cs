/*
 * Holds a task's list of view creation settings and builds default sets of them for each kind of
 * TaskObject. Every Create method funnels into CreateViewSetting, which appends one entry with a
 * default naming scheme and returns this so calls can be chained. GetViewCreationSettingsList
 * builds a fresh default set for one object kind without reading the instance's own list.
 * EnsureAllViewCreationSettingsArePresent compares a stored settings object against that default
 * set and appends any missing view type with MakeView off, leaving existing entries untouched.
 * JSON reads and writes the private creationSettings; AllViewCreationSettings exposes the same
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.LanguageConverter;
using Newtonsoft.Json;
using EvraVio.CYROREX.Model.Settings.NamingScheme;

namespace EvraVio.CYROREX.Model.CommandSettings.Views
{
    [JsonObject]
    public class ViewCreationSettings : ISDWTaskSettings
    {
        /// <summary>
        /// [JsonProperty] makes Json.NET serialize this private property under the key
        /// "creationSettings". Loading goes through the parameterless constructor, so the list is
        /// empty and stored entries are added without duplicates.
        /// </summary>
        [JsonProperty]
        private List<ViewCreationSetting> creationSettings { get; set; } = new List<ViewCreationSetting>();

        /// <summary>
        /// Returns the live list, not a copy, so callers that add to or edit it change this object
        /// and what gets saved.
        /// </summary>
        [JsonIgnore]
        public List<ViewCreationSetting> AllViewCreationSettings => creationSettings;

        [JsonConstructor]
        public ViewCreationSettings()
        {
        }

        /// <summary>
        /// Seeds a new task with a floor plan and a ceiling plan, both with MakeView true.
        /// </summary>
        public ViewCreationSettings(TaskObject taskObject)
        {
            CreateFloorPlanViewSetting(taskObject, true);
            CreateCeilingPlanViewSetting(taskObject, true);
        }

        public ViewCreationSettings CreateFloorPlanViewSetting(TaskObject taskObject, bool defaultMakeView = false)
        {
            // Each suffix is fetched with LanguageType.NotSet and passed to
            // NamingScheme.MakeDefaultNaming with the task object.
            return CreateViewSetting(defaultMakeView, taskObject, ViewType.Plan, LanguageConverter.LanguageConverter.FloorPlanString(LanguageType.NotSet));
        }

        public ViewCreationSettings CreateCeilingPlanViewSetting(TaskObject taskObject, bool defaultMakeView = false)
        {
            return CreateViewSetting(defaultMakeView, taskObject, ViewType.ReflectedCeilingPlan, LanguageConverter.LanguageConverter.CeilingPlanString(LanguageType.NotSet));
        }
        public ViewCreationSettings CreateStructuralPlanViewSetting(TaskObject taskObject, bool defaultMakeView = false)
        {
            return CreateViewSetting(defaultMakeView, taskObject, ViewType.StructuralPlan, LanguageConverter.LanguageConverter.StructuralPlanString(LanguageType.NotSet));
        }
        public ViewCreationSettings CreateAreaPlanViewSetting(TaskObject taskObject, bool defaultMakeView = false)
        {
            return CreateViewSetting(defaultMakeView, taskObject, ViewType.AreaPlan, LanguageConverter.LanguageConverter.AreaPlanString(LanguageType.NotSet));
        }
        public ViewCreationSettings CreateElevationViewSetting(TaskObject taskObject, bool defaultMakeView = false)
        {
            return CreateViewSetting(defaultMakeView, taskObject, ViewType.Elevation, LanguageConverter.LanguageConverter.ElevationString(LanguageType.NotSet));
        }
        public ViewCreationSettings CreateSectionViewSetting(TaskObject taskObject, bool defaultMakeView = false)
        {
            return CreateViewSetting(defaultMakeView, taskObject, ViewType.Section, LanguageConverter.LanguageConverter.SectionString(LanguageType.NotSet));
        }
        public ViewCreationSettings CreateDetailViewSetting(TaskObject taskObject, bool defaultMakeView = false)
        {
            return CreateViewSetting(defaultMakeView, taskObject, ViewType.Detail, LanguageConverter.LanguageConverter.DetailViewString(LanguageType.NotSet));
        }

        /// <summary>
        /// Like the other single-view creators, this can be called again for the same type and will
        /// add a second entry.
        /// </summary>
        public ViewCreationSettings Create3DViewSetting(TaskObject taskObject, bool defaultMakeView = false)
        {
            return CreateViewSetting(defaultMakeView, taskObject, ViewType.ThreeD, LanguageConverter.LanguageConverter.ThreeDViewString(LanguageType.NotSet));
        }

        public ViewCreationSettings CreateRoomScheduleSetting(TaskObject taskObject, bool defaultMakeView = false)
        {
            // Uses ViewType.Schedule; assembly schedules instead go through
            // CreateAssemblyViewSetting with their own ViewType values.
            return CreateViewSetting(defaultMakeView, taskObject, ViewType.Schedule, LanguageConverter.LanguageConverter.ScheduleString(LanguageType.NotSet));
        }

        private ViewCreationSettings CreateViewSetting(bool makeView, TaskObject taskObject, ViewType viewType, string viewNameSuffix)
        {
            // Appends without checking for an existing entry of the same ViewType; only
            // EnsureAllViewCreationSettingsArePresent checks that. Every entry gets ViewTemplate
            // "-1".
            this.creationSettings.Add(new ViewCreationSetting(viewType)
            {
                MakeView = makeView,
                ViewNaming = NamingScheme.MakeDefaultNaming(taskObject, viewNameSuffix),
                ViewTemplate = "-1"
            });
            // Returning this is what lets the chained calls in GetViewCreationSettingsList build a
            // whole default set in one expression.
            return this;
        }

        /// <summary>
        /// Adds the given instance as is, with no duplicate check and no default naming.
        /// </summary>
        public ViewCreationSettings AddSetting(ViewCreationSetting settingToAdd)
        {
            this.creationSettings.Add(settingToAdd);
            return this;
        }

        /// <summary>
        /// Ignores this instance's own list and returns new default entries for the kind passed in.
        /// In every set, only the floor plan has MakeView true. Sizes are Category 4, Level 4, Room
        /// 5, ScopeBox 7 and Assembly 14; any other TaskObject yields an empty list.
        /// </summary>
        public List<ViewCreationSetting> GetViewCreationSettingsList(TaskObject elementObject)
        {
            List<ViewCreationSetting> settingToShow = new List<ViewCreationSetting>();
            if (elementObject == TaskObject.Category)
            {
                // A throwaway instance collects the chain so the defaults never touch the list of
                // the object this is called on.
                ViewCreationSettings categoryDefault = new ViewCreationSettings();
                categoryDefault.
                CreateFloorPlanViewSetting(TaskObject.Category, true).
                CreateCeilingPlanViewSetting(TaskObject.Category, false).
                CreateElevationViewSetting(TaskObject.Category, false).
                Create3DViewSetting(TaskObject.Category, false);
                settingToShow.AddRange(categoryDefault.AllViewCreationSettings);
            }

            // The blocks are independent ifs, but a single TaskObject value can match only one of
            // them.
            if (elementObject == TaskObject.Level)
            {
                ViewCreationSettings levelDefault = new ViewCreationSettings();
                levelDefault.
                CreateFloorPlanViewSetting(TaskObject.Level, true).
                CreateCeilingPlanViewSetting(TaskObject.Level, false).
                CreateStructuralPlanViewSetting(TaskObject.Level, false).
                CreateAreaPlanViewSetting(TaskObject.Level, false);
                settingToShow.AddRange(levelDefault.AllViewCreationSettings);
            }

            // Room is the only kind whose defaults include the plain Schedule view.
            if (elementObject == TaskObject.Room)
            {
                ViewCreationSettings roomDefault = new ViewCreationSettings();
                roomDefault.
                CreateFloorPlanViewSetting(TaskObject.Room, true).
                CreateCeilingPlanViewSetting(TaskObject.Room, false).
                CreateElevationViewSetting(TaskObject.Room, false).
                Create3DViewSetting(TaskObject.Room, false).
                CreateRoomScheduleSetting(TaskObject.Room, false);
                settingToShow.AddRange(roomDefault.AllViewCreationSettings);
            }

            // ScopeBox gets the widest set of standard views: every plan type plus elevation,
            // section and 3D.
            if (elementObject == TaskObject.ScopeBox)
            {
                ViewCreationSettings scopeBoxDefault = new ViewCreationSettings();
                scopeBoxDefault.
                CreateFloorPlanViewSetting(TaskObject.ScopeBox, true).
                CreateCeilingPlanViewSetting(TaskObject.ScopeBox, false).
                CreateStructuralPlanViewSetting(TaskObject.ScopeBox, false).
                CreateAreaPlanViewSetting(TaskObject.ScopeBox, false).
                CreateElevationViewSetting(TaskObject.ScopeBox, false).
                CreateSectionViewSetting(TaskObject.ScopeBox, false).
                Create3DViewSetting(TaskObject.ScopeBox, false);
                settingToShow.AddRange(scopeBoxDefault.AllViewCreationSettings);
            }

            // The assembly views, including the plain Elevation, go through
            // CreateAssemblyViewSetting. Their suffix therefore comes from the view family name,
            // not from the LanguageConverter strings.
            if (elementObject == TaskObject.Assembly)
            {
                ViewCreationSettings assemblyDefault = new ViewCreationSettings();
                assemblyDefault.
                CreateFloorPlanViewSetting(TaskObject.Assembly, true).
                Create3DViewSetting(TaskObject.Assembly, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.Elevation, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationTop, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationBottom, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationLeft, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationRight, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationFront, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.ElevationBack, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.SectionA, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.SectionB, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.PartList, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.MaterialTakeOff, false).
                CreateAssemblyViewSetting(TaskObject.Assembly, ViewType.CategorySchedule, false);
                settingToShow.AddRange(assemblyDefault.AllViewCreationSettings);
            }
            // A new list on each call, so callers can change the returned entries without
            // affecting later calls.
            return settingToShow;
        }
        public ViewCreationSettings CreateAssemblyViewSetting(TaskObject taskObject, ViewType viewType, bool defaultMakeView = false)
        {
            // The suffix is taken from EnumExtensions.ViewTypeToRevitViewFamilyName with
            // LanguageType.NotSet, so one method covers all the assembly view types.
            string nameSuffix = EnumExtensions.ViewTypeToRevitViewFamilyName(viewType, LanguageType.NotSet);
            return CreateViewSetting(defaultMakeView, taskObject, viewType, nameSuffix);
        }
        /// <summary>
        /// Works on the existingViewSettings argument, not on this, so it behaves the same on
        /// whichever instance it is called. Example: stored Room settings with only Plan and
        /// ReflectedCeilingPlan gain Elevation, ThreeD and Schedule entries, all with MakeView
        /// false.
        /// </summary>
        public void EnsureAllViewCreationSettingsArePresent(ViewCreationSettings existingViewSettings, TaskObject projectElement)
        {
            // The loop walks a freshly built default list, separate from the stored one. Appending
            // to existingViewSettings inside the loop therefore does not disturb the enumeration.
            foreach (var defaultSetting in existingViewSettings.GetViewCreationSettingsList(projectElement))
            {
                // Presence is judged by ViewType alone. An existing entry with different naming or
                // a different template still counts as present and is left unchanged.
                if (!existingViewSettings.AllViewCreationSettings.Any(existing => existing.ViewType == defaultSetting.ViewType))
                {
                    // Forces MakeView off before the value is passed on, so a restored view is
                    // never switched on. This applies even to the floor plan, whose default is
                    // true.
                    defaultSetting.MakeView = false;
                    // Rebuilds each missing entry through the matching Create method rather than
                    // adding defaultSetting itself. Every case that any default set produces is
                    // covered here.
                    switch (defaultSetting.ViewType)
                    {
                        case ViewType.Plan:
                            existingViewSettings.CreateFloorPlanViewSetting(projectElement, defaultSetting.MakeView);
                            break;
                        case ViewType.Elevation:
                            existingViewSettings.CreateElevationViewSetting(projectElement, defaultSetting.MakeView);
                            break;
                        case ViewType.Section:
                            existingViewSettings.CreateSectionViewSetting(projectElement, defaultSetting.MakeView);
                            break;
                        case ViewType.ReflectedCeilingPlan:
                            existingViewSettings.CreateCeilingPlanViewSetting(projectElement, defaultSetting.MakeView);
                            break;
                        case ViewType.StructuralPlan:
                            existingViewSettings.CreateStructuralPlanViewSetting(projectElement, defaultSetting.MakeView);
                            break;
                        case ViewType.AreaPlan:
                            existingViewSettings.CreateAreaPlanViewSetting(projectElement, defaultSetting.MakeView);
                            break;
                        case ViewType.ThreeD:
                            existingViewSettings.Create3DViewSetting(projectElement, defaultSetting.MakeView);
                            break;
                        // Schedule maps back to the room schedule creator, the only source of that
                        // ViewType among the defaults.
                        case ViewType.Schedule:
                            existingViewSettings.CreateRoomScheduleSetting(projectElement, defaultSetting.MakeView);
                            break;
                        // From here to the end, each assembly view type is recreated by passing
                        // that same ViewType to CreateAssemblyViewSetting.
                        case ViewType.SectionA:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.SectionA, defaultSetting.MakeView);
                            break;
                        case ViewType.SectionB:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.SectionB, defaultSetting.MakeView);
                            break;
                        case ViewType.ElevationTop:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.ElevationTop, defaultSetting.MakeView);
                            break;
                        case ViewType.ElevationBottom:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.ElevationBottom, defaultSetting.MakeView);
                            break;
                        case ViewType.ElevationLeft:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.ElevationLeft, defaultSetting.MakeView);
                            break;
                        case ViewType.ElevationRight:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.ElevationRight, defaultSetting.MakeView);
                            break;
                        case ViewType.ElevationFront:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.ElevationFront, defaultSetting.MakeView);
                            break;
                        case ViewType.ElevationBack:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.ElevationBack, defaultSetting.MakeView);
                            break;
                        case ViewType.PartList:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.PartList, defaultSetting.MakeView);
                            break;
                        case ViewType.MaterialTakeOff:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.MaterialTakeOff, defaultSetting.MakeView);
                            break;
                        case ViewType.CategorySchedule:
                            existingViewSettings.CreateAssemblyViewSetting(projectElement, ViewType.CategorySchedule, defaultSetting.MakeView);
                            break;
                    }
                }
            }
        }


    }
}
