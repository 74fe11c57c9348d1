#region Namespaces

using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Threading;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;

using EvraVio.CYROREX.Analytics;
using EvraVio.CYROREX.Analytics.Enum;
using EvraVio.CYROREX.Analytics.Helper;

using EvraVio.CYROREX.Core;
using EvraVio.CYROREX.Core.Application;
using EvraVio.CYROREX.Core.Application.Ribbon;
using EvraVio.CYROREX.Core.CommandQueue;
using EvraVio.CYROREX.Core.DependencyInjection;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.JSON;
using EvraVio.CYROREX.Core.RibbonManagement;
using EvraVio.CYROREX.Core.State;
using EvraVio.CYROREX.Core.UI;

using EvraVio.CYROREX.Model;
using EvraVio.CYROREX.Model.JSON;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.PremadeItems;
using EvraVio.CYROREX.Model.Resources;
using EvraVio.CYROREX.Model.Settings.Dimension;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using EvraVio.CYROREX.Model.Task;

using EvraVio.CYROREX.Revit.Commands;
using EvraVio.CYROREX.Revit.Convert.Units;
using EvraVio.CYROREX.Revit.Revit.RevitBlazorConnectors;
using EvraVio.CYROREX.Revit.State;

using EvraVio.CYROREX.UI;
using EvraVio.CYROREX.UI.ViewModel;
using EvraVio.CYROREX.UI.Web2;
using EvraVio.CYROREX.UI.Web2.Models;
using EvraVio.CYROREX.UI.Web2.Pages;

using Newtonsoft.Json;

using Document = Autodesk.Revit.DB.Document;
using Point = System.Windows.Point;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Element = Autodesk.Revit.DB.Element;
using WinApp = System.Windows.Application;

#endregion

namespace EvraVio.CYROREX.Revit
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.NoCommandData)]
    public class CYROREXExtApp : EvraVioExternalApplication
    {
        // Unique Analytics ID for SpeedyDbWorks RevitApi
        public static string AnalyticsMeasurementId = "YOUR_MEASUREMENT_ID";
        public static string AnalyticsApiSecrect = "YOUR_ANALYTICS_API_SECRET";

        private static CYROREXExtApp app;

        public static CYROREXExtApp Instance => app;

        public override Assembly Assembly { get; protected set; }

        public override string BugSubmittalFormLink => "https://addin-vendor.example/contact";

        public int _button_nr;

        public UIControlledApplication _controlledApp;

        /// <summary>
        ///
        /// Use the Startup method to subscribe to application events, 
        /// to create your ribbon user interface, to insert panels and buttons using RibbonHelper.AddButtons() method and initialize application variables. 
        /// 
        /// This method is usually where you subscribe to application events, such as a document opening, 
        /// or rendering in order to make certain functionality available at certain times.
        /// 
        /// </summary>
        /// <returns> 0 - Succeeded, 1 - Failed and do not load, 2 - Failed and load anyway. </returns>
        protected override Result Startup()
        {
            try
            {
                // The resolver is hooked before anything else so that later startup code touching
                // dependent assemblies can already bind them.
                AppDomain.CurrentDomain.AssemblyResolve += ResolveAddInAssembly;

                // The static instance must be set before initialization, since the event handlers
                // below are static and reach the app through it.
                app = this;
                UIUtil.HaltInternalDialogs = false;

                Assembly = Assembly.GetExecutingAssembly();

                RevitState.UiControlledApplication = UiControlledApplication;

                // Initialize a fresh CYROREX Instance. Fill the singleton.
                
                CYROREXStartup.Initialize(UiApplication);

                // Start with the updater disabled.
                RevitState.Updater.DisableUpdater();

                // event handlers.
                RevitState.UiApplication.ViewActivated += OnViewsActivatedRibbonButtons;
                RevitState.UiApplication.Application.DocumentClosing += OnDocumentClosingRibbonButtons;
                Autodesk.Windows.ComponentManager.UIElementActivated += OnUiElementActivated;

                _controlledApp = UiControlledApplication;

                InitializeRibbon();
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Error in OnStartup method", ex.ToString());
                // This reporting runs inside the catch, so if the state singleton or its analytics
                // were never created here, this line throws out of Startup itself.
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(EventName.ErrorException.ToString(), AnalyticsEventStatus.Failed, new List<AnalyticsEventParam>()
                {
                    new AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(),
                        AnalyticsHelper.TrimErrorAndGetLine($"a895:{ex.Message}{ex.StackTrace}"))
                }, true, false);
                // Returning Failed tells the host the add-in did not load.
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Needed to change the appearance of the base buttons so people understand what the buttons do.
        /// If the button is a plain SpeedyDbWorks or does not have a named document. We should not disable it.
        /// But if it contains tasks, we should disable it.
        /// because they are not in this document anymore.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public static void OnDocumentClosingRibbonButtons(object sender, DocumentClosingEventArgs args)
        {
            try
            {
                if (RevitState.RibbonButtonsTaskWrappers == null ||
                    !RevitState.RibbonButtonsTaskWrappers.Any())
                {
                    return;
                }

                // A family document opened for editing holds no tasks, so its closing leaves the
                // project's task buttons as they are.
                if (args != null && args.Document.IsFamilyDocument)
                {
                    return;
                }

                foreach (var rbutton in RevitState.RibbonButtonsTaskWrappers)
                {
                    // Every task button is hidden when a project document closes, since the tasks
                    // it shows belong to that document.
                    RibbonButtonTaskWrapper.HideRibbonTaskWrapper(rbutton);
                }

            }
            catch (Exception ex)
            {
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(EventName.ErrorException.ToString(), AnalyticsEventStatus.Failed, new List<AnalyticsEventParam>()
                {
                    new AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(),
                        AnalyticsHelper.TrimErrorAndGetLine($"926c:{ex.Message}{ex.StackTrace}"))
                }, true, false);
            }
        }

        /// <summary>
        /// Needed to change the appearance of the base buttons so people understand what the buttons do.
        /// If the button is a plain SpeedyDbWorks or does not have a named document. We should not disable it.
        /// But if it contains tasks, we should disable it.
        /// because they are not in this document anymore.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ev"></param>
        public static void OnViewsActivatedRibbonButtons(object sender, ViewActivatedEventArgs ev)
        {
            try
            {
                // The sender is expected to be the UI application; any other sender ends the
                // handler without changing state.
                if (!(sender is UIApplication revitApplication))
                {
                    return;
                }

                var uidoc = revitApplication.ActiveUIDocument;
                if (uidoc == null)
                {
                    return;
                }

                var doc = uidoc.Document;
                if (doc == null)
                {
                    return;
                }

                var previousView = ev.PreviousActiveView;
                var currentView = ev.CurrentActiveView;

                // The state document is set before the null-view check, so both branches below
                // work on the document that is now active.
                RevitState.Document = doc;

                // if this is null, it means we are switching between families, or family and projects etc..
                if (previousView == null || currentView == null)
                {
                    // Wrappers are built once and reused; building them again would add another
                    // set of fourteen buttons to the panel.
                    if (RevitState.RibbonButtonsTaskWrappers == null ||
                        !RevitState.RibbonButtonsTaskWrappers.Any())
                    {
                        RevitState.RibbonButtonsTaskWrappers =
                            ConstructRibbonButtonTaskWrappers();
                    }

                    CYROREXState.Instance.RevitCYROREXUnit = RevitDisplayUnitConverter.ConvertRevitUnitsToCYROREXRevitUnits(RevitState.Document.DisplayUnitSystem);

                    // The result tells whether saved preferences supplied a UI language; only when
                    // it did not does the UI follow the host language.
                    var hasLoadedLanguagePreferences = CYROREXState.LoadUserUIPreferences();

                    // Always update with Revit Language.
                    CYROREXState.Instance.RevitLanguage = LanguageRevitConverter.ConvertRevitLanguageToCYROREXLanguage(RevitState.UiApplication.Application.Language);

                    if (!hasLoadedLanguagePreferences)
                    {
                        CYROREXState.Instance.UILanguage = CYROREXState.Instance.RevitLanguage;
                    }

                    // recalling the same method because when you close all the revit documents. And then reopen documents. It would not load the CYROREX items
                    CreateOrLoadCYROREXItemsQueueNotWait(RevitState.Document);

                    return;
                }


                // Check if the document is the same to prevent making a new document all the time.
                // This event handler is triggered when its activated but also when its deactivated.
                // So the previous View might have been the same document.
                if (previousView.Document.Equals(currentView.Document))
                {
                    return;
                }

                // Check if any Tasks needed to be saved.
                SaveTasksFromBlazor();
                // Hiding the buttons here reuses the closing handler, which does not read its
                // event args, so passing null is accepted.
                OnDocumentClosingRibbonButtons(previousView.Document.Application, null);

                // The previous document is kept before the current one replaces it.
                RevitState.PreviousDocument = previousView.Document;
                RevitState.Document = currentView.Document;

                // Load the items of the now active document and assign its task buttons.
                CreateOrLoadCYROREXItemsQueueNotWait(RevitState.Document);

                // Handling units.
                CYROREXState.Instance.RevitCYROREXUnit = RevitDisplayUnitConverter.ConvertRevitUnitsToCYROREXRevitUnits(RevitState.Document.DisplayUnitSystem);

                // Handling Language.
                CYROREXState.Instance.RevitLanguage = LanguageRevitConverter.ConvertRevitLanguageToCYROREXLanguage(RevitState.UiApplication.Application.Language);

                // If this document does not have a settings file. It will initialize a LanguageSettings with RevitLanguage.
                if (CYROREXState.LoadUserUIPreferences())
                {
                    return;
                }

                CYROREXState.Instance.UILanguage = CYROREXState.Instance.RevitLanguage;
            }
            catch (Exception ex)
            {
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(EventName.ErrorException.ToString(), AnalyticsEventStatus.Failed, new List<AnalyticsEventParam>()
                {
                    new AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(),
                        AnalyticsHelper.TrimErrorAndGetLine($"8d9b:{ex.Message}{ex.StackTrace}"))
                }, true, false);
            }
        }

        public static void CreateOrLoadCYROREXItemsQueueNotWait(Document doc)
        {
            // The storage call gets a callback that runs the same load and button assignment, so
            // items load whether the storage comes back now or later.
            var dataStorage = DocumentStateManager.EnsureDataStorage(doc, CallBack);

            // When no storage comes back now, the items are left as they were and the callback is
            // left to load them.
            if (dataStorage == null)
            {
                return;
            }

            SetDataStorage(dataStorage);
            AssignButtons();
        }

        private static void SetDataStorage(DataStorage dataStorage)
        {
            // A document without the schema gets the default item list, so the item list is never
            // left null by this method.
            if (dataStorage == null || !CYROREXExtensibleStorage.HasCYROREXSchema(dataStorage))
            {
                RevitState.CYROREXItemList = CYROREXTaskDocumentBuilder.BuildDefaultDocumentItems();
                return;
            }

            try
            {
                // The custom converters are passed because the task settings, naming units,
                // commands and dimension settings need them to deserialize.
                var cyrorexItemList = JsonConvert.DeserializeObject<CYROREXItemList>(
                    CYROREXExtensibleStorage.GetCYROREXItemsField(dataStorage), 
                        // Needs to be manually converted.
                        new CYROREXTaskSettingsJsonConverter(),
                        new NamingUnitJsonConverter(),
                        new CYROREXTaskCommandJsonConverter(),
                        new BaseDimensionCategorySettingJsonConverter());

                // A stored field that yields null, such as the JSON text "null", also falls back
                // to the defaults.
                if (cyrorexItemList == null)
                {
                    RevitState.CYROREXItemList = CYROREXTaskDocumentBuilder.BuildDefaultDocumentItems();
                    return;
                }

                RevitState.CYROREXItemList = cyrorexItemList;
            }
            catch (Exception ex)
            {
                // On a deserialize failure the stored items are replaced by the defaults, and the
                // log entry records that they were overwritten.
                RevitBlazorRevitSide.AddCYROREXLog(new AppLog()
                {
                    Status = Status.Failed,
                    AppAction = AppAction.LoadingItems,
                    Notes = "Bundles / Tasks overwritten due to serialization failure."
                });

                if (CYROREXState.Instance.AppAnalytics != null)
                {
                    CYROREXState.Instance.AppAnalytics?.PostRevitAnalyticsEvent(EventName.ErrorCYROREX.ToString(), AnalyticsEventStatus.Failed, new List<AnalyticsEventParam>()
                    {
                        new AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(),
                            AnalyticsHelper.TrimErrorAndGetLine($"e510:{ex.Message}{ex.StackTrace}"))
                    }, true, false);
                }
                
                RevitState.CYROREXItemList = CYROREXTaskDocumentBuilder.BuildDefaultDocumentItems();
            }
        }

        private static void CallBack(DataStorage dataStorage)
        {
            SetDataStorage(dataStorage);
            AssignButtons();
        }

        private static void AssignButtons()
        {
            try
            {
                // Only tasks flagged for the ribbon are placed; with none flagged, the document
                // state is left unchanged.
                var cyrorexTasksThatShouldBeInRibbon = RevitState.CYROREXItemList.Tasks.Where(x => x.IsTaskInRibbon).ToList();

                if (!cyrorexTasksThatShouldBeInRibbon.Any())
                {
                    return;
                }

                // The document state moves to the current document before buttons are filled with
                // its tasks.
                DocumentStateManager.ChangeStateToNewDocument(RevitState.Document);

                // This is triggered because a different document (BlazorRevitSide.CYROREXDocument) compared to the current document got triggered.
                // We then load the buttons.

                AssignSavedTaskToButtons(cyrorexTasksThatShouldBeInRibbon);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// SaveTasks are triggered only on the next view or document change.
        /// Because we need to send messages from C# to Blazor. But we need to ask permission from Revit's thread using the Requestobject.
        /// That is why we need to again check if the Tasks have any configurations. Tasks that have no configurations are ignored.
        /// </summary>
        private static void SaveTasksFromBlazor()
        {

            // If its a ribbon UI, it means the CYROREXDocument is not opened by the user itself.
            if (CYROREXState.Instance.IsRibbonUI || CYROREXState.Instance.IsCopilotUI)
            {
                return;
            }


            if (!CYROREXPage.WindowOpen)
            {
                return;
            }

            // If we have unsaved changes. We save them.
            OpenUICommand.RequestSavedBlazorCYROREXItemsDocumentChanged();

            // Clear the value.
            CYROREXPage.SendMessage(new PostMessage(RevitToBlazorFunctions.SetFinalizeInitiation.ToString(), string.Format("{0}", false)));
        }

        public static List<RibbonButtonTaskWrapper> ConstructRibbonButtonTaskWrappers()
        {
            // The ribbon holds a fixed pool of fourteen hidden buttons that tasks are mapped onto,
            // so no more than fourteen tasks can appear at once.
            var buttonNumber = 14;
            var panel = RibbonHelper.GetOrCreateRibbonPanel("EvraVio");
            var ribButtons = new List<RibbonButtonTaskWrapper>();

            for (var index = 0; index < buttonNumber; index++)
            {
                var cmd = new CYROREXRibbonButton<RibbonButtonPassThroughCommand>();

                cmd.Text = $"Task{index}";
                cmd.Tooltip = $"Task{index}";
                cmd.HelpUrl = "https://addin-vendor.example/docs";

                var button = RibbonHelper.AddSingleRibbonButton(panel, cmd);
                // Buttons start hidden and are shown only once a task is assigned to them.
                button.Visible = false;
                
                ribButtons.Add(new RibbonButtonTaskWrapper(button));
            }

            return ribButtons;
        }

        /// <summary>
        /// Only works when the mouse is hovering over the button.
        /// Still better than trying to grab the event handler of the ribbon button itemclick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUiElementActivated(object sender, Autodesk.Windows.UIElementActivatedEventArgs e)
        {
            try
            {
                if (e.Item == null)
                {
                    return;
                }

                // if the Id is different than CYROREX task. We are not interested.
                if (!e.Item.Id.Contains("%EvraVio%cmdTask"))
                {
                    return;
                }

                // The Name is Split by %. Therefore we take the last by %.
                var nChar = e.Item.Id.LastIndexOf("%");
                var commandName = e.Item.Id.Remove(0, nChar + 1);

                // The hovered button is remembered so the shared pass-through command knows which
                // task button was pressed; no match stores null.
                RevitState.RibbonButtonClicked = RevitState.RibbonButtonsTaskWrappers.FirstOrDefault(x => x.RibbonItem.Name.Equals(commandName));
            }
            catch (Exception ex)
            {
                CYROREXState.Instance.AppAnalytics.PostRevitAnalyticsEvent(EventName.ErrorException.ToString(), AnalyticsEventStatus.Failed, new List<AnalyticsEventParam>()
                {
                    new AnalyticsEventParam(Analytics.Enum.EventProperty.ErrorMessage.ToString(),
                        AnalyticsHelper.TrimErrorAndGetLine($"5591:{ex.Message}{ex.StackTrace}"))
                }, true, false);
            }
        }

        /// <summary>
        /// Assigns the tasks that should be in the ribbon to available ribbon buttons.
        /// </summary>
        /// <param name="cyrorexTasksThatShouldBeInRibbon"></param>
        private static void AssignSavedTaskToButtons(List<CYROREXTask> cyrorexTasksThatShouldBeInRibbon)
        {
            if (!RevitState.RibbonButtonsTaskWrappers.Any())
            {
                return;
            }

            foreach (var taskShouldBeInRibbon in cyrorexTasksThatShouldBeInRibbon)
            {

                // Get an Available ribbon Id from a stack.
                // Those that have not been associated to any task Id yet.
                // This Ribbon Button already has a command and command parameters associated to it.
                var availableButtonTaskWrapper = RibbonButtonTaskWrapper.FindAvailableRibbonButton();

                // When all buttons are taken, the remaining tasks get no button and are skipped
                // without notice.
                if (availableButtonTaskWrapper == null)
                {
                    continue;
                }

                // This task changes the ribbon appearance and assigns the command
                // found by FindCommandBasedOnCYROREXTask.
                UpdateRibbonProperties(taskShouldBeInRibbon, availableButtonTaskWrapper);
            }
        }

        /// <summary>
        /// Method called to update a RibbonButton with an CYROREXTask information.
        /// This allows us to have a fixed number of Ribbon buttons only. 
        /// </summary>
        /// <param name="cyrorexTask"></param>
        /// <param name="availableButtonTaskWrapper"></param>
        public static void UpdateRibbonProperties(CYROREXTask cyrorexTask, RibbonButtonTaskWrapper availableButtonTaskWrapper)
        {
            try
            {
                // in case it did not have an icon.
                if (string.IsNullOrEmpty(cyrorexTask.IconPathBase64))
                {
                    cyrorexTask.IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(cyrorexTask.Action, cyrorexTask.ActionObject);
                }

                RibbonHelper.UpdateRibbonItemIcon(cyrorexTask.IconPathBase64, availableButtonTaskWrapper.RibbonItem.Name, out var isIconSvg);

                // if it was not an SVG then it was PNG. 
                if (!isIconSvg)
                {
                    // Well, we need to choose a correct icon. PNG is not supported by Revit Distributions. Need to use SVG.
                    cyrorexTask.IconPathBase64 = IconHelper.GetBase64IconBasedOnTask(cyrorexTask.Action, cyrorexTask.ActionObject);
                    RibbonHelper.UpdateRibbonItemIcon(cyrorexTask.IconPathBase64, availableButtonTaskWrapper.RibbonItem.Name, out _);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Sets the Name that is shown in the Ribbon. Not necessarily the Tooltip.
            var buttonName = RibbonHelper.SplitButtonNameIntoTwoSentences(cyrorexTask.Name);

            // The task id is stored on the wrapper, which marks the button as taken for later
            // searches.
            availableButtonTaskWrapper.TaskGuid = cyrorexTask.CYROREXItemId;
            availableButtonTaskWrapper.RibbonItem.ToolTip = buttonName;
            availableButtonTaskWrapper.RibbonItem.ItemText = buttonName;
            availableButtonTaskWrapper.RibbonItem.Visible = true;
            
            // The command is bound last, after the button is already visible.
            availableButtonTaskWrapper.TaskCommand = TaskBundleExecuteHelper.FindCommandBasedOnCYROREXTask(cyrorexTask);
        }

        private static Assembly ResolveAddInAssembly(object sender, ResolveEventArgs args)
        {
            var assemblyName = new AssemblyName(args.Name).Name;

            // Satellite resource lookups are declined so a missing culture falls back to neutral
            // resources instead of being probed on disk.
            if (string.IsNullOrEmpty(assemblyName) || assemblyName.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            foreach (var loadedAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Dynamic assemblies have no location and are skipped while matching by simple
                // name.
                if (loadedAssembly.IsDynamic)
                {
                    continue;
                }

                // Matching is by simple name only, ignoring version, so a same-named assembly
                // already loaded in the domain is reused.
                if (string.Equals(loadedAssembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                {
                    return loadedAssembly;
                }
            }

            // When the runtime cannot bind a dependency, it is searched for first among assemblies
            // already loaded in the domain, then as a DLL beside this add-in's assembly; returning
            // null lets the normal binding failure stand.
            var addInDirectory = Path.GetDirectoryName(typeof(CYROREXExtApp).Assembly.Location);
            if (addInDirectory == null)
            {
                return null;
            }

            var dependencyPath = Path.Combine(addInDirectory, $"{assemblyName}.dll");

            return !File.Exists(dependencyPath) ? null : Assembly.LoadFrom(dependencyPath);
        }

        // This method is called when our add-in is unloaded. 
        protected override Result Shutdown()
        {
            return Result.Succeeded;
        }

        protected override void DocumentClosing(UIApplication uiapp, DocumentClosingEventArgs args)
        {
            // Because revit does not have a "An application is about to close event"...
            // We call Application DocumentClosing event. And then check if its the last document and close the app.

            // Open Documents may include family editor documents (family only documents not part of a project).
            // One of these documents is the original model document which may be closing.
            // One of these documents is an open project.
            // This allows us to decide differently on closing of the application (in the application.)

            var otherOpenProjectFound = false;

            // Scans the open documents for any other project that is neither linked nor a family;
            // the flag is set true when such a project is found.
            foreach (Document doc in RevitState.UiApplication.Application.Documents)
            {
                // Avoid current project (it is closing). We need to know if there are open projects besides it.
                if (doc.Equals(args.Document)) continue;

                // Avoid family only documents.
                if (doc.IsFamilyDocument) continue;

                // Avoid linked documents.
                if (doc.IsLinked) continue;

                otherOpenProjectFound = true;

                // Revit does not exit as long as any documents only families or results of linking are open

                break;
            }

            // there are other documents than the current one. Return.
            if (otherOpenProjectFound)
            {
                // Another project is still open, so the host keeps running and the UI stays.
                return;
            }

            // This is reached only when the closing document is the last open project, and the UI
            // is then closed as if the user pressed close.
            CYROREXState.Instance.CloseButtonClicked = true;

            // Close the UI but not if already registering the closing due to another event.

            if (MainWindow.IsOpen)
            {
                // The closing flag is set first so the window's own close handling does not start
                // a second close.
                MainWindow.IsWindowClosing = true;
            }

            MainWindowViewModel.OnClose();
        }

        private void InitializeRibbon()
        {
            var ribbonButtons = new List<RibbonButton>();

            var button =
                new CYROREXRibbonButton<OpenUICommand>
                {
                    Text = "Start",
                    Tooltip = $"EvraVio is a Revit® plugin that automates and standardizes multiple documentation tasks like view and sheet creation, tagging, dimensioning, and sheet packing.\n EvraVio also provides customizable bundles that combine multiple tasks together and synchronizes custom tasks among multiple projects. ",
                    HelpUrl = "https://addin-vendor.example/docs"
                };

            // The single Start button opens the workspace; the task buttons are added separately
            // into the same panel.
            ribbonButtons.Add(button);
            RibbonHelper.AddButtons(ribbonButtons, "Documentation", "EvraVio");
        }
    }

    public static class CYROREXStartup
    {
        public static bool initialized;

        public static void Initialize(UIApplication uiapp)
        {
            // Guards against running twice, which would register the updater and the injected
            // services twice.
            if (initialized)
            {
                return;
            }

            RevitState.UiApplication = uiapp;
            RevitState.Updater = CYROREXUpdater.InitializeUpdater(uiapp.ActiveAddInId);

            // hack to initialize delegate.
            RevitExecutionQueue.Enqueue(() => { }, ThreadRouter.Main/*this is executed at startup*/);

            // The services are registered lazily, so the active document and the item list are
            // read on first use and not now; the dispatcher and thread are taken from the calling
            // thread at that first use.
            DependencyInjector.Instance.AddLazy(x => uiapp);
            DependencyInjector.Instance.AddLazy(x => uiapp.ActiveUIDocument);
            DependencyInjector.Instance.AddLazy(x => uiapp.ActiveUIDocument.Document);
            DependencyInjector.Instance.AddLazy(x => Dispatcher.CurrentDispatcher);
            DependencyInjector.Instance.AddLazy(x => Thread.CurrentThread);
            DependencyInjector.Instance.AddLazy(x => RevitState.CYROREXItemList);

            initialized = true;
        }
    }
}
