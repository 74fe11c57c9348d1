/*
 * Keeps the add-in's shared state in step with the active Revit project document and moves the
 * stored item list between the document, JSON files and memory. ChangeStateToNewDocument(Document)
 * decides whether the document counts as new, reloads language, units and the item list into
 * RevitState and CYROREXState, then hands freshly built view-model sequences to its overload,
 * which clears and refills the RevitStateViewModel collections and rebuilds the element registry.
 * Items are kept as a JSON string in an extensible-storage entity on a DataStorage element found
 * or created by EnsureDataStorageWait; CreateOrLoadCYROREXItems reads it and SaveItems writes it.
 * Element creation and writes run as transactions inside actions handed to RevitExecutionQueue,
 * and the Wait variants block until that action has run. ChangeStateToNewDocument and
 * CreateOrLoadCYROREXItems post failures to analytics and carry on, while SaveItems rethrows.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI.Events;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Helper;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.JSON;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.Dimensions;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.JSON;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.PremadeItems;
using EvraVio.CYROREX.Model.Settings.Dimension;
using EvraVio.CYROREX.Model.Task;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Converters;
using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Revit.Convert.Units;
using EvraVio.CYROREX.Revit.Convert.UI;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.ViewModel.Revit;
using EvraVio.CYROREX.UI.ViewModel.Revit.Elements;
using EvraVio.CYROREX.UI.ViewModel.Revit.Views;
using EvraVio.CYROREX.UI.ViewModel.State;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace EvraVio.CYROREX.Revit.State
{
    /*
     *  NEVER UPDATE CLIENT STATES INSIDE THIS FILE
     */
    public static class DocumentStateManager
    {
        /// <summary>
        /// Changes State Of Application To The New Document.
        /// </summary>
        public static void ChangeStateToNewDocument(Document doc)
        {
            // Exceptions in this method, including the family or linked rejection below, are
            // caught and posted as analytics events, so callers do not see the failure and state
            // may be left partly updated.
            try {
                // Family and linked documents are refused; the thrown CYROREXException lands in
                // the first catch and only produces an ErrorCYROREX event.
                if (doc.IsFamilyDocument || doc.IsLinked) {
                    throw new CYROREXException("Cannot update with Family Document");
                }

                // check if new document
                if (RevitState.Document == null ||
                    !RevitState.Document.IsValidObject ||
                    !RevitState.Document.Equals(doc) ||
                    RevitState.CYROREXItemList == null ||
                    (!RevitState.CYROREXItemList.Tasks.Any() && !RevitState.CYROREXItemList.Bundles.Any())) {
                    // The reload runs when there is no current document, it is no longer valid, a
                    // different document is passed, or the loaded item list is missing or holds
                    // neither tasks nor bundles. For example, switching back to the same project
                    // that already has one task skips this block, and only the view-model lists
                    // below are rebuilt.
                    RevitState.Document = doc;

                    // LoadUserUIPreferences reports whether saved preferences were found, and that
                    // result decides below whether the UI language is overridden.
                    var isUIPreferencesLoaded = CYROREXState.LoadUserUIPreferences();
                    CYROREXState.Instance.RevitLanguage = LanguageRevitConverter.ConvertRevitLanguageToCYROREXLanguage(RevitState.UiApplication.Application.Language);
                    // Without saved preferences the UI language falls back to Revit's language;
                    // with them, the user's stored choice is kept.
                    if (!isUIPreferencesLoaded) {
                        CYROREXState.Instance.UILanguage = CYROREXState.Instance.RevitLanguage;
                    }

                    // Reads units from RevitState.Document, which is already doc after the
                    // assignment above.
                    CYROREXState.Instance.RevitCYROREXUnit = RevitDisplayUnitConverter.ConvertRevitUnitsToCYROREXRevitUnits(RevitState.Document.DisplayUnitSystem);
                    // May block on the execution queue when the document has no matching
                    // DataStorage yet, because EnsureDataStorageWait waits for the creating
                    // transaction.
                    RevitState.CYROREXItemList = CreateOrLoadCYROREXItems(RevitState.Document);
                }

                // Title and version are refreshed on every call, including when the reload block
                // above was skipped.
                RevitStateViewModel.Instance.CurrentProjectName = doc.Title;
                RevitStateViewModel.Instance.RevitVersion = RevitState.UiApplication.Application.VersionNumber;

                // Runs after CYROREXItemList and RevitVersion are set: the custom-category parameter
                // list is built from CYROREXItemList, and BuildSupportedCategories reads RevitVersion.
                ChangeStateToNewDocument(
                    categoryViewModels: RevitViewModelBuilder.BuildCategoryViewModels(RevitState.Document),
                    levelViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<LevelViewModel>(),
                    scopeBoxViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<ScopeBoxViewModel>(),
                    roomViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<RoomViewModel>(),
                    dimensionTypeViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<DimensionTypeViewModel>(),
                    viewTemplateViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<ViewTemplateViewModel>(),
                    viewFamilyTypeViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<ViewFamilyTypeViewModel>(),
                    revitViewViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<RevitViewViewModel>(),
                    revitScheduleViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<RevitScheduleViewModel>(),
                    revitLegendViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<RevitLegendViewModel>(),
                    titleBlockTypeViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<TitleBlockTypeViewModel>(),
                    sheetViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<SheetViewModel>(),
                    assemblyViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<AssemblyViewModel>(),
                    phaseViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<PhaseViewModel>(),
                    viewportTypeViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<ViewportTypeViewModel>(),
                    revitModelsInDocument: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<RevitModelViewModel>(),
                    categoryAndParameters: RevitViewModelBuilder.BuildCategoryParameters(RevitViewModelBuilder.GetCustomCategoriesForParameterBuilder(RevitState.CYROREXItemList)),
                    tagCategoryViewModels: RevitViewModelBuilder.BuildViewModelsFromCurrentDocument<TagCategoryViewModel>()
                    );
                // Pushed to the view model last, after every element list has been refilled by the
                // overload.
                RevitStateViewModel.Instance.UpdateCYROREXItemList(RevitState.CYROREXItemList);
            }

            catch (CYROREXException ex)
            {
                // CYROREXException failures are posted as ErrorCYROREX, kept separate from the
                // ErrorException event used for all other exceptions below.
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                    eventName: EventName.ErrorCYROREX.ToString(),
                    AnalyticsEventStatus.Failed,
                    eventParams: new List<AnalyticsEventParam> { new AnalyticsEventParam(EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine($"46dc1:{ex.Message}{ex.StackTrace}")) },
                    isErrorEvent: true,
                    isRevitSide: false
                    );
            }

            catch (Exception ex)
            {
                // Any other exception, such as one thrown while building view models, is posted as
                // ErrorException and not rethrown.
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                    eventName: EventName.ErrorException.ToString(),
                    AnalyticsEventStatus.Failed,
                    eventParams: new List<AnalyticsEventParam> { new AnalyticsEventParam(EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine($"46dc2:{ex.Message}{ex.StackTrace}")) },
                    isErrorEvent: true,
                    isRevitSide: false
                    );
            }
        }

        /// <summary>
        /// Changes State Of Items In Current Document.
        /// </summary>
        public static void ChangeStateToNewDocument(
            IEnumerable<CategoryViewModel> categoryViewModels,
            IEnumerable<LevelViewModel> levelViewModels,
            IEnumerable<ScopeBoxViewModel> scopeBoxViewModels,
            IEnumerable<RoomViewModel> roomViewModels,
            IEnumerable<DimensionTypeViewModel> dimensionTypeViewModels,
            IEnumerable<ViewTemplateViewModel> viewTemplateViewModels,
            IEnumerable<ViewFamilyTypeViewModel> viewFamilyTypeViewModels,
            IEnumerable<RevitViewViewModel> revitViewViewModels,
            IEnumerable<RevitScheduleViewModel> revitScheduleViewModels,
            IEnumerable<RevitLegendViewModel> revitLegendViewModels,
            IEnumerable<TitleBlockTypeViewModel> titleBlockTypeViewModels,
            IEnumerable<SheetViewModel> sheetViewModels,
            IEnumerable<AssemblyViewModel> assemblyViewModels,
            IEnumerable<PhaseViewModel> phaseViewModels,
            IEnumerable<ViewportTypeViewModel> viewportTypeViewModels,
            IEnumerable<RevitModelViewModel> revitModelsInDocument,
            IEnumerable<(int caregoryId, List<ParameterViewModel> parameters)> categoryAndParameters,
            IEnumerable<TagCategoryViewModel> tagCategoryViewModels
            )
        {
            // Build The Supported Categories
            foreach (var category in categoryViewModels.Where(e => !RevitStateViewModel.Instance.Categories.Contains(e))) {
                // Categories is never cleared here, so it accumulates across documents; the
                // Contains check, which uses the view models' equality, keeps a category from
                // being added twice.
                RevitStateViewModel.Instance.Categories.Add(category);    
            }
            // Replaced with a new collection rather than edited in place, and computed after the
            // additions so that newly added categories are included.
            RevitStateViewModel.Instance.SupportedCategories = BuildSupportedCategories();

            // Element Registry
            CYROREXRegistry.Instance.elementRegistry = new Dictionary<int, (ElementViewModel ElementViewModel, ObservableCollection<ElementViewModel> Collection)>();

            // Levels Registry
            RevitStateViewModel.Instance.Levels.Clear();
            // The registry dictionary was replaced just above, so each AddElementToListAndRegistry
            // call from here on registers into a fresh map and entries from an earlier document
            // are gone. Each collection is cleared before refilling for the same reason.
            foreach (var vm in levelViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.Levels);
            }

            // Scope Boxes Registry
            RevitStateViewModel.Instance.ScopeBoxes.Clear();
            foreach (var vm in scopeBoxViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.ScopeBoxes);
            }

            // Room Registry
            RevitStateViewModel.Instance.Rooms.Clear();
            foreach (var vm in roomViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.Rooms);
            }

            // DimensionType Registry
            RevitStateViewModel.Instance.DimensionTypes.Clear();
            foreach (var vm in dimensionTypeViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.DimensionTypes);
            }

            // ViewTemplate Registry
            RevitStateViewModel.Instance.ViewTemplates.Clear();
            // A "None" placeholder built from fixed negative values is put ahead of the document's
            // templates, so it is the first entry in ViewTemplates and is registered like a real
            // element.
            List<ViewTemplateViewModel> list = new List<ViewTemplateViewModel>()
            {
                new ViewTemplateViewModel(name: "None", -1000000001, "-100000000", "None", false)
            };
            list.AddRange(viewTemplateViewModels);
            foreach (var vm in list) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.ViewTemplates);
            }

            // ViewFamilyType Registry
            RevitStateViewModel.Instance.ViewFamilyTypes.Clear();
            foreach (var vm in viewFamilyTypeViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.ViewFamilyTypes);
            }

            // Revit View Registry
            RevitStateViewModel.Instance.Views.Clear();
            foreach (var vm in revitViewViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.Views);
            }

            // Revit Schedule Registry
            RevitStateViewModel.Instance.Schedules.Clear();
            foreach (var vm in revitScheduleViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.Schedules);
            }

            // Revit Legend Registry
            RevitStateViewModel.Instance.Legends.Clear();
            foreach (var vm in revitLegendViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.Legends);
            }

            // TitleBlock Registry
            RevitStateViewModel.Instance.TitleBlocks.Clear();
            foreach (var vm in titleBlockTypeViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.TitleBlocks);
            }

            // Sheet Registry
            RevitStateViewModel.Instance.Sheets.Clear();
            foreach (var vm in sheetViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.Sheets);
            }

            // Assemblies Registry
            RevitStateViewModel.Instance.Assemblies.Clear();
            foreach (var vm in assemblyViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.Assemblies);
            }

            // Phase Registry
            RevitStateViewModel.Instance.Phases.Clear();
            // Phases gets the same kind of leading "None" placeholder as ViewTemplates, built from
            // its own fixed negative values.
            var list2 = new List<PhaseViewModel>() {
                new PhaseViewModel(-100000000, "None", "-100000000")
            };
            list2.AddRange(phaseViewModels);
            foreach (var vm in list2) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.Phases);
            }

            // ViewportType Registry
            RevitStateViewModel.Instance.ViewportTypes.Clear();
            foreach (var vm in viewportTypeViewModels) {
                CYROREXRegistry.Instance.AddElementToListAndRegistry(vm, RevitStateViewModel.Instance.ViewportTypes);
            }

            // RevitModel Registry
            RevitStateViewModel.Instance.RevitModelsInDocument.Clear();
            // Models, category parameters and tag categories below go straight into their
            // collections and are not entered in the element registry.
            foreach (var vm in revitModelsInDocument) {
                RevitStateViewModel.Instance.RevitModelsInDocument.Add(vm);
            }

            // Revit Model Parameters
            RevitStateViewModel.Instance.CategoryAndParameters.Clear();
            // Each entry pairs a category id with its parameter list, built by the caller from the
            // custom categories of CYROREXItemList.
            foreach (var categoryAndParam in categoryAndParameters) {
                RevitStateViewModel.Instance.CategoryAndParameters.Add(categoryAndParam);
            }

            // Tag Categories
            RevitStateViewModel.Instance.TagCategories.Clear();
            foreach (var tagCategoryViewModel in tagCategoryViewModels) {
                RevitStateViewModel.Instance.TagCategories.Add(tagCategoryViewModel);
            }

            // Spot Dimension Types
            RevitStateViewModel.Instance.SpotElevationTypes.Clear();
            RevitStateViewModel.Instance.SpotCoordinateTypes.Clear();
            // Spot types are built from RevitState.Document instead of being passed in. They are
            // skipped entirely when no document is set, which leaves both lists empty.
            if (RevitState.Document is not null) {
                foreach (var spotViewModel in RevitViewModelBuilder.BuildSpotDimensionTypeViewModels(RevitState.Document, isCoordinateType: false)) {
                    RevitStateViewModel.Instance.SpotElevationTypes.Add(spotViewModel);
                }
                // The same builder is called twice: once with isCoordinateType false for elevation
                // types and once with true for coordinate types.
                foreach (var spotViewModel in RevitViewModelBuilder.BuildSpotDimensionTypeViewModels(RevitState.Document, isCoordinateType: true)) {
                    RevitStateViewModel.Instance.SpotCoordinateTypes.Add(spotViewModel);
                }
            }
        }

        /// <summary>
        /// Filters the accumulated Categories to those whose ElementId appears as Item2 of
        /// SupportedCategoriesIntegers, then drops one version-gated category for older Revit
        /// versions.
        /// </summary>
        private static ObservableCollection<CategoryViewModel> BuildSupportedCategories()
        {
            // Produces a new ObservableCollection, so removing from it below leaves Categories
            // untouched.
            var supportedCategories = RevitStateViewModel.Instance.Categories
                .Where(s => CYROREXDimensions.SupportedCategoriesIntegers.Select(x => x.Item2).Contains(s.ElementId))
                .ToObservableCollection();

            int revitVersion;
            // Version rule: for RevitVersion "2022", parsing gives 2022 < 2023 and the category
            // with ElementId -2008234 is removed. "2023" or later keeps it, and an empty or
            // non-numeric version string also keeps it.
            if (!string.IsNullOrEmpty(RevitStateViewModel.Instance.RevitVersion)
                && int.TryParse(RevitStateViewModel.Instance.RevitVersion, out revitVersion)
                && revitVersion < 2023
                && supportedCategories.Any(x => x.ElementId == -2008234)) {

                // Only the first matching entry is removed; the Any check above makes sure
                // FirstOrDefault finds one.
                supportedCategories.Remove(supportedCategories.FirstOrDefault(x => x.ElementId == -2008234));
            }

            return supportedCategories;
        }

        /// <summary>
        /// Creates Or Loads CYROREX Items In Current Document.
        /// </summary>
        public static CYROREXItemList CreateOrLoadCYROREXItems(Document doc)
        {
            // The storage returned may be newly created; when HasCYROREXSchema is false for it,
            // defaults are returned without reading anything.
            var dataStorage = EnsureDataStorageWait(doc);
            if (!CYROREXExtensibleStorage.HasCYROREXSchema(dataStorage)) {
                return CYROREXTaskDocumentBuilder.BuildDefaultDocumentItems();
            }

            try {
                // The stored field is a JSON string; the four converters supply custom handling
                // for task settings, naming units, task commands and dimension category settings.
                var taskString = CYROREXExtensibleStorage.GetCYROREXItemsField(dataStorage);
                // A null result, such as JSON text that is just null, also falls back to defaults.
                return JsonConvert.DeserializeObject<CYROREXItemList>(taskString, new JsonConverter[] {
                    new CYROREXTaskSettingsJsonConverter(),
                    new NamingUnitJsonConverter(),
                    new CYROREXTaskCommandJsonConverter(),
                    new BaseDimensionCategorySettingJsonConverter(),
                }) ?? CYROREXTaskDocumentBuilder.BuildDefaultDocumentItems();
            }

            catch (Exception ex) {
                // A parse failure is logged, and defaults are returned in place of the stored
                // items; the note records that bundles and tasks are replaced.
                RevitBlazorRevitSide.AddCYROREXLog(new AppLog() {
                    Status = Status.Failed,
                    AppAction = AppAction.LoadingItems,
                    Notes = $"Bundles / Tasks overwritten due to serialization failure.{ex.Message}",
                });

                // AppAnalytics is null-checked here, so a missing analytics instance does not turn
                // a load failure into a new exception.
                CYROREXState.Instance.AppAnalytics?.PostRevitAnalyticsEvent(
                    eventName: EventName.ErrorCYROREX.ToString(),
                    AnalyticsEventStatus.Failed,
                    eventParams: new List<AnalyticsEventParam> { new AnalyticsEventParam(EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine($"e5d0:{ex.Message}{ex.StackTrace}")) },
                    isErrorEvent: true,
                    isRevitSide: false
                    );

                return CYROREXTaskDocumentBuilder.BuildDefaultDocumentItems();
            }
        }

        /// <summary>
        /// Sets CYROREX Items
        /// </summary>
        public static void SaveItems(Document doc, CYROREXItemList cyrorexItemList)
        {
            // Family and linked documents are skipped silently here, not rejected with an
            // exception as in ChangeStateToNewDocument.
            if (doc.IsFamilyDocument || doc.IsLinked) {
                return;
            }

            // The transaction object is created here but only started inside the queued action, so
            // the outer using disposes it after EnqueueWait returns.
            using (var t = new Transaction(doc).SetErrorHandling()) {
                try {
                    // Serializing and finding the storage happen before anything is queued. A
                    // failure at this point reaches the catch with the transaction not started,
                    // which is why the rollback checks HasStarted.
                    var itemsString = cyrorexItemList.ToString();
                    var dataStorage = EnsureDataStorageWait(doc);

                    // EnqueueWait blocks until the queued action has run, so the write is
                    // committed or has failed before SaveItems returns.
                    RevitExecutionQueue.EnqueueWait(() => {
                        t.Start("Saving CYROREX Bundles / Tasks");
                        // Writes the serialized string under the field name CYROREXTasksField on
                        // the storage found or created above.
                        CYROREXExtensibleStorage.SetSchemaEntity(dataStorage,
                            "CYROREXTasksField", itemsString);
                        t.Commit();
                    });
                }

                catch (Exception ex) {
                    CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                        eventName: EventName.ErrorCYROREX.ToString(),
                        AnalyticsEventStatus.Failed,
                        eventParams: new List<AnalyticsEventParam> { new AnalyticsEventParam(EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine($"f1f8:{ex.Message}{ex.StackTrace}")) },
                        isErrorEvent: true,
                        isRevitSide: false
                        );

                    // RollBack is only valid on a started transaction; the guard avoids a second
                    // exception that would hide the original one.
                    if (t.HasStarted()) {
                        t.RollBack();
                    }
                    // Callers get an CYROREXException, which ChangeStateToNewDocument would report as
                    // Error rather than UnknownError.
                    throw new CYROREXException($"CYROREX Items could not be saved.{ex.Message}");
                }
            }
        }

        /// <summary>
        /// Returns the first DataStorage that carries the CYROREX schema. When none exists, a new one
        /// is created inside its own transaction through the execution queue, and this waits for
        /// that to finish.
        /// </summary>
        private static DataStorage EnsureDataStorageWait(Document doc)
        {
            // Searches every DataStorage in the document and takes the first for which
            // HasCYROREXSchema is true; when there are several matches, collector order decides
            // which one wins.
            var dataStorage = new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .FirstOrDefault(e => CYROREXExtensibleStorage.HasCYROREXSchema(e)) as DataStorage;

            if (dataStorage is not null) {
                return dataStorage;
            }

            // Create new DataStorage if none exists
            RevitExecutionQueue.EnqueueWait(() => {
                using (var t = new Transaction(doc).SetErrorHandling()) {
                    try {
                        t.Start("Create CYROREX DataStorage");
                        // The lambda assigns the captured local, so once EnqueueWait has come back
                        // the value returned below is the created element.
                        dataStorage = DataStorage.Create(doc);
                        t.Commit();
                    }

                    catch (Exception ex) {
                        CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            eventName: EventName.ErrorCYROREX.ToString(),
                            AnalyticsEventStatus.Failed,
                            eventParams: new List<AnalyticsEventParam> { new AnalyticsEventParam(EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine($"f873:{ex.Message}{ex.StackTrace}")) },
                            isErrorEvent: true,
                            isRevitSide: false
                            );
                        throw ex;
                    }
                }
            });

            return dataStorage;
        }

        /// <summary>
        /// Non-blocking counterpart of EnsureDataStorageWait. An existing matching storage is
        /// returned at once, while a missing one is created by a queued transaction whose result
        /// reaches the caller through callback.
        /// </summary>
        public static DataStorage EnsureDataStorage(Document doc, Action<DataStorage> callback)
        {
            var dataStorage = new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .FirstOrDefault(e => CYROREXExtensibleStorage.HasCYROREXSchema(e)) as DataStorage;

            if (dataStorage is not null) {
                return dataStorage;
            }

            // Create new DataStorage if none exists
            RevitExecutionQueue.Enqueue(() => {
                using (var t = new Transaction(doc).SetErrorHandling()) {
                    try {
                        t.Start("Create CYROREX DataStorage");
                        dataStorage = DataStorage.Create(doc);
                        t.Commit();
                        // The callback runs only after a successful commit, still inside the
                        // queued action. An exception from the callback is caught and posted like
                        // a creation failure.
                        callback?.Invoke(dataStorage);
                    }

                    catch (Exception ex) {
                        CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(
                            eventName: EventName.ErrorCYROREX.ToString(),
                            AnalyticsEventStatus.Failed,
                            eventParams: new List<AnalyticsEventParam> { new AnalyticsEventParam(EventProperty.ErrorMessage.ToString(), AnalyticsHelper.TrimErrorAndGetLine($"f873:{ex.Message}{ex.StackTrace}")) },
                            isErrorEvent: true,
                            isRevitSide: false
                            );
                        throw ex;
                    }
                }
            });

            return dataStorage;
        }

        #region Helpers For Importing CYROREX Items From JSON File

        /// <summary>
        /// Writes the same serialized text that SaveItems stores in the document and replaces any
        /// existing file at path; a null path or list makes the call do nothing.
        /// </summary>
        public static void ExportItems(string path, CYROREXItemList cyrorexItemList)
        {
            if (path is null || cyrorexItemList is null) {
                return;
            }

            File.WriteAllText(path, cyrorexItemList.ToString());
        }

        public static CYROREXItemList ImportItems(string path)
        {
            // File and JSON errors are not caught here and reach the caller. The result can be
            // null, and unlike CreateOrLoadCYROREXItems it is not replaced with defaults.
            var cyrorexItemsString = File.ReadAllText(path);
            // Uses the same converter set as CreateOrLoadCYROREXItems, so a file written by
            // ExportItems is read the same way as stored items.
            var items = JsonConvert.DeserializeObject<CYROREXItemList>(cyrorexItemsString, new JsonConverter[] {
                    new CYROREXTaskSettingsJsonConverter(),
                    new NamingUnitJsonConverter(),
                    new CYROREXTaskCommandJsonConverter(),
                    new BaseDimensionCategorySettingJsonConverter()
            });
            return items;
        }
        #endregion

        #region Handlers For Revit Events

        public static void HandleRevitViewChangeEvent(ViewActivatedEventArgs e)
        {
        }
        #endregion
    }
}
