using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Helpers;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.Enums;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.LanguageConverter;
using EvraVio.CYROREX.Model.Selection;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.ViewModel.Revit;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.Revit.Views;
using Autodesk.Revit.DB;
using ViewType = Autodesk.Revit.DB.ViewType;
using Autodesk.Revit.DB.Architecture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvraVio.CYROREX.Core.State;

namespace EvraVio.CYROREX.Revit.Convert.UI
{
    public static class RevitViewModelBuilder
    {
        private static readonly int[] categoriesToCatch =
        {
            EnumToIntConverter.ViewportTypeEnum,
            EnumToIntConverter.ViewportTypeEnum,
            -2000560,
            -2005103,
            -2001140,
            -2001120,
            -2001320,
            EnumToIntConverter.ViewportTypeEnum,
            -2005011,
            -2000023
        };

        private static readonly BuiltInCategory[] ViewDependentTaggableCategories =
        {
            (BuiltInCategory)(-2002000),
            (BuiltInCategory)(-2006060)
        };

        public static IEnumerable<T> BuildViewModelsFromCurrentDocument<T>() where T : ElementViewModel
        {
            var doc = RevitState.Document;

            IEnumerable<ElementViewModel> viewModels;

            if (typeof(T) == typeof(ScopeBoxViewModel))
            {
                viewModels = BuildScopeBoxViewModels(doc);
            }
            else if (typeof(T) == typeof(LevelViewModel))
            {
                viewModels = BuildLevelViewModels(doc);
            }
            else if (typeof(T) == typeof(RoomViewModel))
            {
                viewModels = BuildRoomViewModels(doc);
            }
            else if (typeof(T) == typeof(ViewTemplateViewModel))
            {
                viewModels = BuildViewTemplateViewModels(doc);
            }
            else if (typeof(T) == typeof(ViewFamilyTypeViewModel))
            {
                viewModels = BuildViewFamilyTypeViewModels(doc);
            }
            else if (typeof(T) == typeof(ViewportTypeViewModel))
            {
                viewModels = BuildViewportTypeViewModels(doc);
            }
            else if (typeof(T) == typeof(RevitViewViewModel))
            {
                viewModels = BuildRevitViewViewModels(doc);
            }
            else if (typeof(T) == typeof(RevitScheduleViewModel))
            {
                viewModels = BuildRevitScheduleViewViewModels(doc);
            }
            else if (typeof(T) == typeof(RevitLegendViewModel))
            {
                viewModels = BuildRevitLegendViewViewModels(doc);
            }
            else if (typeof(T) == typeof(SheetViewModel))
            {
                viewModels = BuildSheetViewModels(doc);
            }
            else if (typeof(T) == typeof(TitleBlockTypeViewModel))
            {
                viewModels = BuildTitleBlockViewModels(doc);
            }
            else if (typeof(T) == typeof(DimensionTypeViewModel))
            {
                viewModels = BuildDimensionTypeViewModels(doc);
            }
            else if (typeof(T) == typeof(CategoryViewModel))
            {
                viewModels = BuildCategoryViewModels(doc);
            }
            else if (typeof(T) == typeof(TagCategoryViewModel))
            {
                viewModels = BuildTagCategoryViewModels(doc);
            }
            else if (typeof(T) == typeof(PhaseViewModel))
            {
                viewModels = BuildPhaseViewModels(doc);
            }
            else if (typeof(T) == typeof(RevitModelViewModel))
            {
                viewModels = BuildLinkedModelsViewModels(doc);
            }
            else if (typeof(T) == typeof(AssemblyViewModel))
            {
                viewModels = BuildAssemblyViewModels(doc);
            }
            else
            {
                throw new CYROREXException("ViewModel type does not exist");
            }

            foreach (var vm in viewModels)
            {
                yield return (T)vm;
            }
        }

        public static IEnumerable<StateChangeByCategory> BuildElementViewModelsForStateChange(IEnumerable<int> addedElementIds, IEnumerable<int> modifiedElementIds)
        {
            var doc = RevitState.Document;

            var categoryGroups = new Dictionary<int, StateChangeByCategory>();

            // Group elements by their category Id and
            // find out whether the element was added or modified.
            var addedElmGroupedByCat = GroupElementsByCategory(doc, addedElementIds);
            var addedModelsByCategory = SortCategoriesAndAddToDictionary(addedElmGroupedByCat, categoryGroups, (int)AddMod.Add);
            var modifiedElmGroupedByCat = GroupElementsByCategory(doc, modifiedElementIds);
            var finalSortedList = SortCategoriesAndAddToDictionary(modifiedElmGroupedByCat, addedModelsByCategory, (int)AddMod.Mod);

            return finalSortedList.Values;
        }

        private static Dictionary<int, StateChangeByCategory> SortCategoriesAndAddToDictionary(IEnumerable<IGrouping<int, Element>> elementsGroupedByCategory, Dictionary<int, StateChangeByCategory> categoryGroups, int addMod)
        {
            // Sort the grouped elements according to their category Id and
            // fill in the provided dictionary
            foreach (var groupedElements in elementsGroupedByCategory)
            {
                var categoryId = groupedElements.Key;
                StateChangeByCategory stateChangeByCategory;
                if (!categoryGroups.ContainsKey(categoryId))
                {
                    stateChangeByCategory = new StateChangeByCategory(categoryId);
                    categoryGroups.Add(categoryId, stateChangeByCategory);
                }
                else
                {
                    stateChangeByCategory = categoryGroups[categoryId];
                }

                if (AddMod.Add == (AddMod)addMod)
                {
                    stateChangeByCategory.AddedElements = BuildElementViewModelsFromCurrentDocument(groupedElements).ToList();
                }
                else if (AddMod.Mod == (AddMod)addMod)
                {
                    stateChangeByCategory.ModifiedElements = BuildElementViewModelsFromCurrentDocument(groupedElements).ToList();
                }
            }

            return categoryGroups;
        }

        private static IEnumerable<ElementViewModel> BuildElementViewModelsFromCurrentDocument(IGrouping<int, Element> groupedElements)
        {
            var categoryEnum = (BuiltInCategory)groupedElements.Key;
            IEnumerable<ElementViewModel> revitViewViewModels, scheduleViewModels, titleBlockViewModels, sheetViewModels, assemblyViewModels, levelViewModels, dimensionTypeViewModels, roomVievModel, scopeBoxViewModels;

            switch (categoryEnum)
            {
                case BuiltInCategory.OST_VolumeOfInterest:
                    scopeBoxViewModels = BuildScopeBoxViewModels(RevitState.Document, groupedElements);
                    return scopeBoxViewModels;
                case BuiltInCategory.OST_Sheets:
                    sheetViewModels = BuildSheetViewModels(groupedElements.OfType<ViewSheet>());
                    return sheetViewModels;
                case BuiltInCategory.OST_Schedules:
                    scheduleViewModels = BuildRevitScheduleViewViewModels(groupedElements.OfType<ViewSchedule>());
                    return scheduleViewModels;
                case BuiltInCategory.OST_TitleBlocks:
                    titleBlockViewModels = BuildTitleBlockViewModels(groupedElements.Where(e => e is FamilySymbol).OfType<FamilySymbol>());
                    return titleBlockViewModels;
                case BuiltInCategory.OST_Views:
                    revitViewViewModels = BuildRevitViewViewModels(groupedElements.OfType<View>());
                    return revitViewViewModels;
                case BuiltInCategory.OST_Assemblies:
                    assemblyViewModels = BuildAssemblyViewModels(RevitState.Document, groupedElements.OfType<AssemblyInstance>());
                    return assemblyViewModels;
                case BuiltInCategory.OST_Dimensions:
                    dimensionTypeViewModels = BuildDimensionTypeViewModels(groupedElements.Where(d => d is DimensionType).OfType<DimensionType>());
                    return dimensionTypeViewModels;
                case BuiltInCategory.OST_Levels:
                    levelViewModels = BuildLevelViewModels(RevitState.Document, groupedElements.OfType<Level>());
                    return levelViewModels;
                case BuiltInCategory.OST_Rooms:
                    roomVievModel = BuildRoomViewModels(RevitState.Document, groupedElements.OfType<Room>());
                    return roomVievModel;
                default:
                    // Family Types, Family Symbols, Annotations are grouped by their BuiltInCategoryEnum.
                    if (groupedElements.Key == EnumToIntConverter.ViewFamilyTypeEnum)
                    {
                        var viewFamilyTypeVm = BuildViewFamilyTypeViewModels(groupedElements.OfType<ViewFamilyType>());
                        return viewFamilyTypeVm;
                    }
                    else if (groupedElements.Key == EnumToIntConverter.ViewportTypeEnum)
                    {
                        var viewportTypesVm = BuildViewportTypesViewModels(groupedElements.OfType<ElementType>());
                        return viewportTypesVm;
                    }
                    else
                    {
                        return BuildModelElementViewModels(groupedElements.FirstOrDefault().Document, groupedElements);
                    }
            }
        }

        public static IEnumerable<CategoryViewModel> BuildCategoryViewModels(Document doc)
        {
            IList<Category> categories = doc.Settings.Categories.OfType<Category>().OrderBy(c => c.Name).ToList();

            foreach (var category in categories)
            {
                var cat = category;
                if (cat != null)
                {
                    int cateogryId;

                    if (categoriesToCatch.FirstOrDefault(n => n.Equals(FamilyElementUtil.GetElementIdInteger(cat.Id))) != 0 ||
                        (cat.CategoryType.Equals(CategoryType.Model) && cat.CategoryType != CategoryType.AnalyticalModel && cat.CanAddSubcategory.Equals(true)))
                    {
                        cateogryId = FamilyElementUtil.GetElementIdInteger(cat.Id);
                    }
                    else if (FamilyElementUtil.GetElementIdInteger(cat.Id).Equals(-2000220))
                    {
                        cateogryId = FamilyElementUtil.GetElementIdInteger(cat.Id);
                    }
                    else if (FamilyElementUtil.GetElementIdInteger(cat.Id).Equals(EnumToIntConverter.TitleBlockCategoryEnum))
                    {
                        cateogryId = FamilyElementUtil.GetElementIdInteger(cat.Id);
                    }
                    else if (FamilyElementUtil.GetElementIdInteger(cat.Id).Equals(-2000267))
                    {
                        cateogryId = -2000267;
                    }
                        
                    else
                    {
                        continue;
                    }

                    yield return new CategoryViewModel(cat.Name, cateogryId);
                }
            }

        }

        public static List<int> GetCustomCategoriesForParameterBuilder(CYROREXItemList list)
        {
            List<int> customCategories = new List<int>()
            {
                -2000240, //levels
                EnumToIntConverter.ScopeBoxCategoryEnum, //Scope Boxes
                EnumToIntConverter.RoomCategoryEnum, //rooms
                EnumToIntConverter.SheetCategoryEnum, //Sheets
                -2000011, //walls
                -2000014,
                -2000023,
                EnumToIntConverter.CaseworkCategoryEnum, //Casework
                EnumToIntConverter.ViewCategoryEnum, //Revit Views
                -2000267 //Assembly Views
            };

            if (list != null)
            {
                foreach (var bundle in list.Bundles)
                {
                    foreach (var task in bundle.Tasks)
                    {
                        if (task == null || task.ProjectElement != TaskObject.Category || task.ElementSelectionLists == null)
                        {
                            continue;
                        }

                        foreach (var list2 in task.ElementSelectionLists.Where(list2 =>
                                     list2.AllowCategoryChange && !customCategories.Contains(list2.CategoryId)))
                        {
                            customCategories.Add(list2.CategoryId);
                        }

                        if (task.Action != ItemAction.Dimension) continue;
                        if (!task.GroupedElementSelectionLists.Any()) continue;
                        foreach (var groupedSelectionLists in task.GroupedElementSelectionLists)
                        {
                            foreach (var list4 in from list3 in groupedSelectionLists.ElementSelectionListInsideGroup
                                     where list3.AllowCategoryChange
                                     where !customCategories.Contains(list3.CategoryId)
                                     select list3)
                            {
                                customCategories.Add(list4.CategoryId);
                            }
                        }
                    }
                }

                foreach (CYROREXTask task in list.Tasks)
                {
                    if (task == null || task.ProjectElement != TaskObject.Category || task.ElementSelectionLists == null)
                    {
                        continue;
                    }

                    foreach (var list2 in task.ElementSelectionLists.Where(list2 =>
                                 list2.AllowCategoryChange && !customCategories.Contains(list2.CategoryId)))
                    {
                        customCategories.Add(list2.CategoryId);
                    }

                    if (task.Action != ItemAction.Dimension) continue;
                    if (!task.GroupedElementSelectionLists.Any()) continue;
                    foreach (var groupedSelectionLists in task.GroupedElementSelectionLists)
                    {
                        foreach (var list4 in from list3 in groupedSelectionLists.ElementSelectionListInsideGroup
                                 where list3.AllowCategoryChange
                                 where !customCategories.Contains(list3.CategoryId)
                                 select list3)
                        {
                            customCategories.Add(list4.CategoryId);
                        }
                    }
                }
            }

            Console.WriteLine(string.Format("customCategories {0}", customCategories.Count()));

            return customCategories;
        }

        public static IEnumerable<(int catId, List<ParameterViewModel> parameters)> BuildCategoryParameters(List<int> customCategories)
        {
            List<(int, List<ParameterViewModel>)> valueTupleList = new List<(int, List<ParameterViewModel>)>();
            foreach (var category in customCategories)
            {
                valueTupleList.Add((category,
                    ParameterViewModelBuilder.GetParameterViewModelsForCategory(category, false).OrderBy(x=>x.ParameterName).ToList()));
            }

            return valueTupleList;
        }

        public static IEnumerable<RevitModelViewModel> BuildLinkedModelsViewModels(Document doc)
        {
            var linkCollector = new FilteredElementCollector(doc);
            var elems = linkCollector
                .OfCategory(BuiltInCategory.OST_RvtLinks)
                .OfClass(typeof(RevitLinkType))
                .ToElements();

            if (!elems.Any())
            {
                yield return new RevitModelViewModel(doc.Title + ".rvt", 0, doc.Title + ".rvt", "");
            }

            int index = 0;
            foreach (var revitDocElement in elems)
            {
                if (revitDocElement == null)
                {
                    index++;
                    continue;
                }

                if (index == 0)
                {
                    index++;
                    yield return new RevitModelViewModel(doc.Title + ".rvt", 0, doc.Title + ".rvt", "");
                }

                var linkType = revitDocElement as RevitLinkType;

                if (!RevitLinkType.IsLoaded(doc, revitDocElement.Id) || linkType == null)
                {
                    index++;
                    continue;
                }

                var link = LinkUtil.GetLinkInstancesFromString(doc, linkType.Name).FirstOrDefault();

                index++;

                if (link != null)
                {
                    var roomViewModels = BuildRoomViewModels(link.GetLinkDocument()).Select(x => (ElementViewModel)x).ToObservableCollection();

                    var levelViewModels = BuildLevelViewModels(link.GetLinkDocument()).Select(x => (ElementViewModel)x).ToObservableCollection();

                    var scoeBoxVms = BuildScopeBoxViewModels(link.GetLinkDocument()).Select(x => (ElementViewModel)x).ToObservableCollection();

                    yield return new RevitModelViewModel(linkType.Name, FamilyElementUtil.GetElementIdInteger(revitDocElement.Id), linkType.Name, revitDocElement.UniqueId, levelViewModels,
                        scoeBoxVms, roomViewModels);
                }
                else
                {
                    yield return new RevitModelViewModel(linkType.Name, FamilyElementUtil.GetElementIdInteger(revitDocElement.Id), linkType.Name, revitDocElement.UniqueId);
                }
            }
        }
        /// <summary>
        /// This method is for document elements categories
        /// </summary>
        /// <param name="builtInCategoryEnum"></param>
        /// <returns></returns>
        public static IEnumerable<ElementViewModel> BuildElementViewModelsFromCurrentDocument(int builtInCategoryEnum)
        {
            var doc = RevitState.Document;
            var builtInCategory = (BuiltInCategory)builtInCategoryEnum;

            IEnumerable<ElementViewModel> elementViewModels;

            if (builtInCategory == BuiltInCategory.OST_VolumeOfInterest)
            {
               var scopeBoxElements = BuildScopeBoxViewModels(doc);
               elementViewModels = scopeBoxElements;
            }
            else if (builtInCategory == BuiltInCategory.OST_Levels)
            {
                var levelElements = BuildLevelViewModels(doc);
                elementViewModels = levelElements;
            }
            else if (builtInCategory == BuiltInCategory.OST_Rooms)
            {
                var roomElements = BuildRoomViewModels(doc);
                elementViewModels = roomElements;
            }
            else if (builtInCategory == BuiltInCategory.OST_Assemblies)
            {
                var assElements = BuildAssemblyViewModels(doc);
                elementViewModels = assElements;
            }
            else if (builtInCategory == BuiltInCategory.OST_Views)
            {
                var revitViewElements = BuildRevitViewViewModels(doc);
                elementViewModels = revitViewElements;
            }
            else if (builtInCategory == BuiltInCategory.OST_Schedules)
            {
                var scheduleElements = BuildRevitScheduleViewViewModels(doc);
                elementViewModels = scheduleElements;
            }
            else if (builtInCategory == BuiltInCategory.OST_Sheets)
            {
                var sheetElements = BuildSheetViewModels(doc);
                elementViewModels = sheetElements;
            }
            else if (builtInCategory == BuiltInCategory.OST_TitleBlocks)
            {
                var titleBlockElements = BuildTitleBlockViewModels(doc);
                elementViewModels = titleBlockElements;
            }
            else if (builtInCategory == BuiltInCategory.OST_Dimensions)
            {
                var dimTypeElements = BuildDimensionTypeViewModels(doc);
                elementViewModels = dimTypeElements;
            }
            else if (builtInCategory.ToString().Contains("Tags"))
            {
                var tagCategoriesElements = BuildTagCategoryViewModels(doc);
                elementViewModels = tagCategoriesElements;
            }
            else
            {
                var modelElements = BuildModelElementViewModels(doc, builtInCategoryEnum);
                elementViewModels = modelElements;
            }

            foreach (var elm in elementViewModels)
            {
                yield return elm;
            }
        }

        public static IEnumerable<ElementTypeViewModel> BuildElementTypeViewModelsFromCurrentDocument(int builtInCategoryEnum)
        {
            var modelElements = BuildModelElementTypeViewModels(RevitState.Document, builtInCategoryEnum);

            foreach (var elm in modelElements)
            {
                yield return elm;
            }
        }

        private static IEnumerable<ScopeBoxViewModel> BuildScopeBoxViewModels(Document doc)
        {
            var scopeBoxes = doc.NewCollector()
                .OfCategory(BuiltInCategory.OST_VolumeOfInterest)
                .WhereElementIsNotElementType()
                .OrderBy(e => e.Name)
                .ToList();
            return BuildScopeBoxViewModels(doc, scopeBoxes);
        }

        private static IEnumerable<ScopeBoxViewModel> BuildScopeBoxViewModels(Document doc, IEnumerable<Element> scopeBoxes)
        {
            foreach (var scopeBox in scopeBoxes)
            {
                if (doc.IsLinked)
                {
                    yield return new ScopeBoxViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(scopeBox.Id), scopeBox.Name + "@" + doc.Title, scopeBox.UniqueId);
                    continue;
                }

                yield return new ScopeBoxViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(scopeBox.Id), scopeBox.Name, scopeBox.UniqueId);
            }
        }

        private static IEnumerable<RoomViewModel> BuildRoomViewModels(Document doc)
        {
            var areaFilter = new ElementParameterFilter((new FilterDoubleRule(
                new ParameterValueProvider(new ElementId(BuiltInParameter.ROOM_AREA)),
                new FilterNumericGreater(), 0.0, 0.001)));

            var roomCategoryFilter = new RoomFilter();

            var roomsInProjectQuery =
                doc
                    .NewCollector()
                    .WherePasses(roomCategoryFilter)
                    .WherePasses(areaFilter)
                    .ToElements()
                    .OfType<Room>()
                    .OrderBy(r => r.Number);

            return BuildRoomViewModels(doc, roomsInProjectQuery);
        }

        private static IEnumerable<RoomViewModel> BuildRoomViewModels(Document doc, IEnumerable<Room> rooms)
        {
            foreach (var room in rooms)
            {
                if (doc.IsLinked)
                {
                    yield return new RoomViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(room.Id), room.Number + " - " + room.get_Parameter(BuiltInParameter.ROOM_NAME).AsString() + "@" + doc.Title, room.Number, room.UniqueId);
                    continue;
                }

                yield return new RoomViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(room.Id), room.Number + " - " + room.get_Parameter(BuiltInParameter.ROOM_NAME).AsString(), room.Number, room.UniqueId);
            }
        }

        private static IEnumerable<AssemblyViewModel> BuildAssemblyViewModels(Document doc, IEnumerable<Element> assemblyInstances)
        {
            var assemblyTypesIds = new List<int>();
            foreach (var assemblyInstance in assemblyInstances)
            {
                if (!(assemblyInstance is AssemblyInstance assemblyInst))
                {
                    continue;
                }

                var categoryIds = GetCategoriesAssociatedWithTheAssembly(doc, assemblyInst);

                var typeId = FamilyElementUtil.GetElementIdInteger(assemblyInst.GetTypeId());

                if (assemblyTypesIds.Contains(typeId))
                {
                    continue;
                }

                assemblyTypesIds.Add(typeId);

                yield return new AssemblyViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(assemblyInst.Id), assemblyInst.Name, assemblyInst.UniqueId,
                    categoryIds);
            }
        }

        private static IEnumerable<AssemblyViewModel> BuildAssemblyViewModels(Document doc)
        {
            var assemblyInstances = doc.NewCollector().OfClass(typeof(AssemblyInstance)).ToElements().OfType<AssemblyInstance>().OrderBy(a => a.Name);

            var assemblyTypesIds = new List<int>();
            foreach (var assemblyInstance in assemblyInstances)
            {
                var categoryIds = GetCategoriesAssociatedWithTheAssembly(doc, assemblyInstance);

                var typeId = FamilyElementUtil.GetElementIdInteger(assemblyInstance.GetTypeId());

                if (assemblyTypesIds.Contains(typeId))
                {
                    continue;
                }

                assemblyTypesIds.Add(typeId);
                yield return new AssemblyViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(assemblyInstance.Id), assemblyInstance.Name, assemblyInstance.UniqueId,
                    categoryIds);
            }

        }

        private static List<int> GetCategoriesAssociatedWithTheAssembly(Document doc, AssemblyInstance assembly)
        {
            if (assembly == null)
            {
                return new List<int>();
            }

            List<int> categoryInts = new List<int>();

            var ids = assembly.GetMemberIds();

            foreach (var id in ids)
            {
                if (id == ElementId.InvalidElementId)
                {
                    continue;
                }

                var elm = doc.GetElement(id);

                var cat = elm.Category;

                if (cat == null)
                {
                    continue;
                }

                var catId = FamilyElementUtil.GetElementIdInteger(cat.Id);

                if (categoryInts.Contains(catId))
                {
                    continue;
                }

                categoryInts.Add(catId);
            }

            return categoryInts;
        }

        private static IEnumerable<LevelViewModel> BuildLevelViewModels(Document doc)
        {
            var levels = JtFilteredElementCollectorExtensions.OfType<Level>(doc.NewCollector().OfCategory(BuiltInCategory.OST_Levels).WhereElementIsNotElementType())
                .OrderBy(l => l.Name);
            
            var levelsList = new List<Level>();
            foreach (var level in levels)
            {
                levelsList.Add(level);
            }

            return BuildLevelViewModels(doc, levelsList);
        }

        private static IEnumerable<LevelViewModel> BuildLevelViewModels(Document doc, IEnumerable<Level> levels)
        {
            foreach (var level in levels)
            {
                var lvlName = level.Name;

                if (level.IsMonitoringLinkElement())
                {
                    var linkElement = level.GetMonitoredLinkElementIds();
                    RevitLinkInstance linkInstance = null;

                    if (linkElement != null && linkElement.Any())
                    {
                        linkInstance = doc.GetElement(linkElement.FirstOrDefault()) as RevitLinkInstance;
                    }

                    if (linkInstance != null)
                    {
                        var linkDocument = linkInstance.GetLinkDocument();

                        if (linkDocument != null)
                        {
                            lvlName = lvlName + "@copy@" + linkDocument.Title;
                        }
                    }
                }

                if (doc.IsLinked)
                {
                    yield return new LevelViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(level.Id), level.Name + "@" + doc.Title, level.ProjectElevation, level.UniqueId);
                    continue;
                }

                yield return new LevelViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(level.Id), lvlName, level.ProjectElevation, level.UniqueId);
            }
        }

        public static IEnumerable<ElementViewModel> BuildSpotDimensionTypeViewModels(Document doc, bool isCoordinateType)
        {
            var styleType = isCoordinateType ? DimensionStyleType.SpotCoordinate : DimensionStyleType.SpotElevation;

            IList<DimensionType> dimTypes = new FilteredElementCollector(doc)
                .OfClass(typeof(DimensionType))
                .OfType<DimensionType>()
                .Where(t => t.StyleType == styleType)
                .OrderBy(t => t.FamilyName)
                .ThenBy(t => t.Name)
                .ToList();

            foreach (var type in dimTypes)
            {
                var dimensionTypeAndFamilyName = type.FamilyName.Equals(type.Name) ? type.Name : type.FamilyName + ": " + type.Name;

                yield return new ElementViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(type.Id), type.UniqueId, dimensionTypeAndFamilyName);
            }
        }

        private static IEnumerable<DimensionTypeViewModel> BuildDimensionTypeViewModels(Document doc)
        {
            var allDimTypes = DimensionUtil
                .GetAllDimensionTypes(doc)
                .Where(t => t.StyleType == DimensionStyleType.Linear || t.StyleType == DimensionStyleType.Diameter)
                .OrderBy(t => t.FamilyName)
                .ThenBy(t => t.Name)
                .ToList();

            var allLinearDimensionTypes = new List<DimensionType>();
            foreach (var dim in allDimTypes)
            {
                if (!dim.FamilyName.Equals(dim.Name))
                {
                    allLinearDimensionTypes.Add(dim);
                }
            }

            return BuildDimensionTypeViewModels(allLinearDimensionTypes);
        }

        private static IEnumerable<DimensionTypeViewModel> BuildDimensionTypeViewModels(IEnumerable<DimensionType> dimTypes)
        {
            foreach (var type in dimTypes)
            {
                yield return new DimensionTypeViewModel(type.FamilyName, type.Name, FamilyElementUtil.GetElementIdInteger(type.Id), type.UniqueId);
            }
        }

        private static IEnumerable<ViewTemplateViewModel> BuildViewTemplateViewModels(Document doc)
        {
            var viewTemplateParameterValueProvider = new ParameterValueProvider(new ElementId(BuiltInParameter.VIEW_TEMPLATE_FOR_SCHEDULE));
            var viewTemplateNumericEquals = new FilterIntegerRule(viewTemplateParameterValueProvider, new FilterNumericGreaterOrEqual(), 0);
            var viewTemplateFilter = new ElementParameterFilter(viewTemplateNumericEquals, inverted: true);

            var viewTemplatesQuery =
                doc
                    .NewCollector()
                    .OfCategory(BuiltInCategory.OST_Views)
                    .WherePasses(viewTemplateFilter)
                    .ToElements()
                    .OfType<View>().OrderBy(x => x.Title);

            foreach (var viewTemplate in viewTemplatesQuery)
            {
                yield return new ViewTemplateViewModel(viewTemplate.Name, FamilyElementUtil.GetElementIdInteger(viewTemplate.Id), viewTemplate.UniqueId, viewTemplate.ViewType.ToString(), false);
            }

            var viewScheduleTemplatesQuery =
                doc
                    .NewCollector()
                    .OfCategory(BuiltInCategory.OST_Schedules)
                    .WherePasses(viewTemplateFilter)
                    .ToElements()
                    .OfType<ViewSchedule>().OrderBy(x => x.Title);

            foreach (var viewScheduleTemplate in viewScheduleTemplatesQuery)
            {
                yield return new ViewTemplateViewModel(viewScheduleTemplate.Name, FamilyElementUtil.GetElementIdInteger(viewScheduleTemplate.Id), viewScheduleTemplate.UniqueId, viewScheduleTemplate.ViewType.ToString(), true);
            }
        }

        private static IEnumerable<ViewFamilyTypeViewModel> BuildViewFamilyTypeViewModels(Document doc)
        {
            var viewFamilyTypes = doc
                .NewCollector()
                .OfClass(typeof(ViewFamilyType))
                .ToElements()
                .OfType<ViewFamilyType>()
                .OrderBy(v => v.Name.Contains("Interior") ? 0 : 1)
                .ThenBy(v => v.FamilyName)
                .ThenBy(v => v.Name)
                .ToList();

            foreach (var viewFamilyType in viewFamilyTypes)
            {
                yield return new ViewFamilyTypeViewModel(FamilyElementUtil.GetElementIdInteger(viewFamilyType.Id), viewFamilyType.FamilyName + ": " + viewFamilyType.Name, viewFamilyType.UniqueId, viewFamilyType.ViewFamily.ToString());
            }
        }

        private static IEnumerable<ViewportTypeViewModel> BuildViewportTypeViewModels(Document doc)
        {
            IList<ElementType> viewportTypes = JtFilteredElementCollectorExtensions.OfType<ElementType>(new FilteredElementCollector(doc).OfClass(typeof(ElementType)))
                .Where(q => q.FamilyName == LanguageConverter.ViewportString()).ToList();

            foreach (var viewportType in BuildViewportTypesViewModels(viewportTypes))
            {
                yield return viewportType;
            }
        }

        private static IEnumerable<ViewportTypeViewModel> BuildViewportTypesViewModels(IEnumerable<ElementType> viewportTypes)
        {
            foreach (var viewportType in viewportTypes)
            {
                yield return new ViewportTypeViewModel(FamilyElementUtil.GetElementIdInteger(viewportType.Id), viewportType.Name, viewportType.UniqueId,
                    viewportType.FamilyName);
            }
        }

        private static IEnumerable<ElementViewModel> BuildRevitViewViewModels(Document doc)
        {
            ElementFilter viewTemplateExcludedFilter = new ElementParameterFilter(
                new FilterIntegerRule(
                    new ParameterValueProvider(
                            new ElementId(BuiltInParameter.VIEW_TEMPLATE_FOR_SCHEDULE)),
                        new FilterNumericGreaterOrEqual(), 0));

            ElementFilter viewTypeFilter = new ElementParameterFilter(
                new FilterStringRule(
                    new ParameterValueProvider(
                            new ElementId(BuiltInParameter.VIEW_FAMILY)),
                    new FilterStringContains(),
                    LanguageConverter.LegendString(LanguageType.English_USA)),
                inverted: true);

            var viewsFromFilteredElementCollector = doc
                .NewCollector()
                .OfCategory(BuiltInCategory.OST_Views)
                .WherePasses(viewTemplateExcludedFilter)
                .WherePasses(viewTypeFilter)
                .ToElements()
                .OfType<View>().OrderBy(v => v.Title);

            foreach (var vm in BuildRevitViewViewModels(viewsFromFilteredElementCollector))
            {
                yield return vm;
            }
        }

        private static IEnumerable<ElementViewModel> BuildRevitViewViewModels(IEnumerable<View> revitViews)
        {
            foreach (var view in revitViews)
            {
                var viewId = FamilyElementUtil.GetElementIdInteger(view.Id);
                var uniqueId = view.UniqueId;

                if (view.ViewType == ViewType.Legend)
                {
                    yield return new RevitLegendViewModel(view.Title, viewId, uniqueId);
                }
                else if (view.IsTemplate)
                {
                    yield return new ViewTemplateViewModel(view.Name, viewId, uniqueId, EnumUtil.GetDescription(view.ViewType), false);
                }
                else
                {
                    yield return new RevitViewViewModel(view.Title, viewId, uniqueId);
                }
            }
        }

        private static IEnumerable<ViewFamilyTypeViewModel> BuildViewFamilyTypeViewModels(IEnumerable<ViewFamilyType> viewFamilyTypes)
        {
            foreach (var viewFamilyType in viewFamilyTypes)
            {
                yield return new ViewFamilyTypeViewModel(FamilyElementUtil.GetElementIdInteger(viewFamilyType.Id), viewFamilyType.FamilyName + ": " + viewFamilyType.Name, viewFamilyType.UniqueId, viewFamilyType.ViewFamily.ToString());
            }
        }

        private static IEnumerable<RevitScheduleViewModel> BuildRevitScheduleViewViewModels(Document doc)
        {
            return BuildRevitScheduleViewViewModels(new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>()
                .OrderBy(vs => vs.Name));
        }

        private static IEnumerable<RevitScheduleViewModel> BuildRevitScheduleViewViewModels(IEnumerable<ViewSchedule> viewSchedules)
        {
            viewSchedules = viewSchedules.Where(s => s.IsTitleblockRevisionSchedule == false);
            foreach (var viewSchedule in viewSchedules.OrderBy(x => x.Title))
            {
                if (!viewSchedule.IsTemplate)
                {
                    yield return new RevitScheduleViewModel(viewSchedule.Title, FamilyElementUtil.GetElementIdInteger(viewSchedule.Id), viewSchedule.UniqueId);
                }
            }
        }

        private static IEnumerable<RevitLegendViewModel> BuildRevitLegendViewViewModels(Document doc)
        {
            var legend_provider = new ParameterValueProvider(new ElementId((BuiltInParameter)(-1012109)));
            FilterStringRule legend_filter_string = new FilterStringRule(
                legend_provider, new FilterStringEquals(), LanguageConverter.LegendString(LanguageType.English_USA) + "s");
            ElementParameterFilter legend_param_filter = new ElementParameterFilter(legend_filter_string);
            var viewsIfLegendFilter = doc.NewCollector()
                .OfClass(typeof(View)) //views
                .WherePasses(legend_param_filter); //filtered name 

            return BuildRevitLegendViewViewModels(JtFilteredElementCollectorExtensions.OfType<View>(viewsIfLegendFilter).OrderBy(v => v.Name).ToList());
        }

        private static IEnumerable<RevitLegendViewModel> BuildRevitLegendViewViewModels(IEnumerable<View> legends)
        {
            foreach (var legend in legends.OrderBy(x => x.Title).ToList())
            {
                var vm = new RevitLegendViewModel(legend.Title, FamilyElementUtil.GetElementIdInteger(legend.Id), legend.UniqueId);
                yield return vm;
            }
        }

        private static IEnumerable<TitleBlockTypeViewModel> BuildTitleBlockViewModels(Document doc)
        {
            IEnumerable<ElementType> titleBlockViewModels = new FilteredElementCollector(doc)
                      .OfCategory(BuiltInCategory.OST_TitleBlocks)
                      .WhereElementIsElementType()
                      .OfClass(typeof(ElementType))
                      .Cast<ElementType>()
                      .OrderBy(t => t.Name.Contains("Cover") ? 1 : t.FamilyName.Contains("42") || t.FamilyName.Contains("30") || t.Name.Contains("42") || t.Name.Contains("30") ? 0 : 1)
                      .ThenBy(t => t.FamilyName)
                      .ThenBy(t => t.Name);
            foreach (var vm in BuildTitleBlockViewModels(titleBlockViewModels).Where(t => t != null))
            {
                yield return vm;
            }
        }

        private static IEnumerable<TitleBlockTypeViewModel> BuildTitleBlockViewModels(IEnumerable<ElementType> titleBlockTypes)
        {
            foreach (var titleBlockType in titleBlockTypes)
            {
                yield return TitleBlockTypeViewModel.CreateTitleBlockTypeViewModel(FamilyElementUtil.GetElementIdInteger(titleBlockType.Id), titleBlockType.FamilyName, titleBlockType.Name, titleBlockType.UniqueId);
            }
        }

        private static IEnumerable<SheetViewModel> BuildSheetViewModels(Document doc)
        {
            return BuildSheetViewModels(
                doc.NewCollector()
                    .OfClass(typeof(ViewSheet))
                    .WhereElementIsNotElementType()
                    .ToElements()
                    .OfType<ViewSheet>()
                    .OrderBy(s => s.SheetNumber));
        }

        private static IEnumerable<SheetViewModel> BuildSheetViewModels(IEnumerable<ViewSheet> sheets)
        {
            foreach (var sheet in sheets)
            {
                yield return new SheetViewModel(sheet.Title, sheet.SheetNumber, FamilyElementUtil.GetElementIdInteger(sheet.Id), sheet.UniqueId);
            }
        }

        public static IEnumerable<ReferenceViewModel> BuildReferenceViewModels()
        {
            var refTypeNames = Enum.GetValues(typeof(FamilyInstanceReferenceType));

            foreach (FamilyInstanceReferenceType refTypeName in refTypeNames)
            {
                if (refTypeName == FamilyInstanceReferenceType.StrongReference ||
                    refTypeName == FamilyInstanceReferenceType.NotAReference ||
                    refTypeName == FamilyInstanceReferenceType.WeakReference ||
                    refTypeName == FamilyInstanceReferenceType.CenterElevation)
                {
                    continue;
                }

                yield return new ReferenceViewModel(refTypeName.ToString(), (int)refTypeName);
            }
        }

        private static IEnumerable<ElementViewModel> BuildModelElementViewModels(Document doc, int builtInCategoryEnum)
        {
            BuiltInCategory builtInCategory = (BuiltInCategory)builtInCategoryEnum;
            IEnumerable<Element> elementsOfCategory;

            if (ViewDependentTaggableCategories.Contains(builtInCategory))
            {
                elementsOfCategory = new FilteredElementCollector(doc)
                    .OfCategoryId(builtInCategoryEnum.ToElementId())
                    .WhereElementIsNotElementType()
                    .ToElements()
                    .Where(e => e.Category != null);
            }
            else
            {
                elementsOfCategory = new FilteredElementCollector(doc)
                    .OfCategoryId(builtInCategoryEnum.ToElementId())
                    .WhereElementIsNotElementType()
                    .WhereElementIsViewIndependent()
                    .ToElements()
                    .Where(e => (e.Category != null && e.Category.CategoryType == CategoryType.Model &&
                                 e.Category.CanAddSubcategory == true) ||
                                (e.Category != null && e.Category.CategoryType == CategoryType.Annotation) ||
                                (e.Category != null && e.Category.BuiltInCategory == (BuiltInCategory)(-2003600)));
            }

            foreach (var vm in BuildModelElementViewModels(doc, elementsOfCategory))
            {
                yield return vm;
            }
        }

        private static IEnumerable<ElementViewModel> BuildModelElementViewModels(Document doc, IEnumerable<Element> elementsOfCategory)
        {
            foreach (var e in elementsOfCategory)
            {
                if (e.Id == ElementId.InvalidElementId)
                {
                    continue;
                }

                var type = doc.GetElement(e.GetTypeId()) as ElementType;

                var mark = e.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString();
                var id = string.IsNullOrWhiteSpace(mark) ? FamilyElementUtil.GetElementIdInteger(e.Id).ToString() : mark;

                var text = type == null
                    ? e.Name + " - " + id
                    : type.FamilyName + ": " + type.Name + " - " + id;

                yield return new ElementViewModel(doc.Title, FamilyElementUtil.GetElementIdInteger(e.Id), e.UniqueId, text);
            }
        }

        private static IEnumerable<TagCategoryViewModel> BuildTagCategoryViewModels(Document doc)
        {
            var tagCategories = doc.Settings.Categories.OfType<Category>()
                .Where(c => c.IsTagCategory && !c.Id.Equals(new ElementId(BuiltInCategory.OST_TitleBlocks)))
                .OrderBy(x => x.Name)
                .ToList();

            foreach (var tCat in tagCategories)
            {
                var tagCategoryId = FamilyElementUtil.GetElementIdInteger(tCat.Id);
                var catId = TagUtil.GetCategoryFromTagCategory(doc, (BuiltInCategory)tagCategoryId);

                if ((int)catId == -1)
                {
                    continue;
                }

                yield return new TagCategoryViewModel(tagCategoryId, tCat.Name, (int)catId, new ObservableCollection<ElementViewModel>(BuildElementTypeViewModelsFromCurrentDocument(tagCategoryId)));
            }
        }

        private static IEnumerable<ElementTypeViewModel> BuildModelElementTypeViewModels(Document doc, int builtInCategoryEnum)
        {
            var allTypes = GetCategoryTypes(doc, builtInCategoryEnum);

            foreach (var vm in BuildModelElementTypeViewModels(allTypes))
            {
                yield return vm;
            }
        }

        private static IEnumerable<ElementTypeViewModel> BuildModelElementTypeViewModels(IEnumerable<ElementType> allTypes)
        {
            foreach (var type in allTypes)
            {
                yield return new ElementTypeViewModel(type.FamilyName, type.Name, FamilyElementUtil.GetElementIdInteger(type.Id), type.UniqueId);
            }
        }

        private static IEnumerable<PhaseViewModel> BuildPhaseViewModels(Document doc)
        {
            var phasesArray = doc.Phases;
            var phasesList = new List<Phase>();
            foreach (Phase phase in phasesArray)
            {
                phasesList.Add(phase);
            }

            return BuildPhaseViewModels(phasesList);
        }

        private static IEnumerable<PhaseViewModel> BuildPhaseViewModels(IEnumerable<Phase> phases)
        {
            foreach (var phase in phases)
            {
                yield return new PhaseViewModel(FamilyElementUtil.GetElementIdInteger(phase.Id), phase.Name, phase.UniqueId);
            }
        }

        private static IEnumerable<ElementType> GetCategoryTypes(Document doc, int builtInCategoryEnum)
        {
            var transDoc = new FilteredElementCollector(doc);
            var builtInCategory = (BuiltInCategory)builtInCategoryEnum;

            if (CYROREXDimensions.SupportedCategoriesIntegers.Any(c => ((int)builtInCategory).Equals(c.Item2)))
            {
                return transDoc.OfCategory(builtInCategory).WhereElementIsElementType().WhereElementIsViewIndependent()
                    .ToElements()
                    .Where(e => e.Category != null && e.Category.CategoryType == CategoryType.Model && e.Category.CanAddSubcategory)
                    .OfType<ElementType>();
            }

            return transDoc.OfCategoryId(builtInCategoryEnum.ToElementId()).WhereElementIsElementType()
                .OfClass(typeof(FamilySymbol)).WhereElementIsViewIndependent().ToElements()
                .Where(e => e.Category != null && e.Category.CategoryType == CategoryType.Annotation && e.Category.CanAddSubcategory)
                .OfType<ElementType>();
        }

        private static IEnumerable<IGrouping<int, Element>> GroupElementsByCategory(Document doc, IEnumerable<int> elementIds)
        {
            return elementIds.Select(i => doc.GetElement(i.ToElementId())).GroupBy(e =>
            {
                if (e.Category != null)
                {
                    return FamilyElementUtil.GetElementIdInteger(e.Category.Id);
                }

                if (e is DimensionType)
                {
                    return (int)BuiltInCategory.OST_Dimensions;
                }

                // We do not have categories for viewports and view family types
                if (e is ElementType type)
                {
                    return type.FamilyName.Equals(LanguageConverter.ViewportString()) ?
                        EnumToIntConverter.ViewportTypeEnum : e.GetType().Name.GetHashCode();
                }

                return e.GetType().Name.GetHashCode();
            });
        }
    }
}
