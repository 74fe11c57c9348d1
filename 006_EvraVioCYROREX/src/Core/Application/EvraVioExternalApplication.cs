/*
 * Base class for a Revit external application. On startup it stores the controlled application,
 * pulls the UIApplication out of a private field by reflection, records the Revit version, main
 * window handle and add-in identity, runs the subclass Startup, and then subscribes handlers.
 * Those handlers keep CurrentUIDocument, CurrentDocument and CurrentActiveView in step with view
 * switches and document closes. Shutdown runs the subclass Shutdown and then unsubscribes.
 * Exceptions in either phase are shown in a task dialog and reported as Result.Failed.
 */
using System;
using System.Reflection;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Model;
using Autodesk.Revit.DB.Events;
using EvraVio.CYROREX.Core.Helpers;

namespace EvraVio.CYROREX.Core.Application
{
    public abstract class EvraVioExternalApplication : IEvraVioExternalApplication, IExternalApplication
    {
        /// <summary>
        /// Static, so it is shared by every instance; it is written only by StartupSetup.
        /// </summary>
        private static IntPtr revitHandle;

        public abstract Assembly Assembly { get; protected set; }

        protected abstract Result Startup();
        protected abstract Result Shutdown();

        public string AssemblyPath { get { return Assembly.Location; } }
        public Guid AppGuid { get; private set; }
        public string AppName { get; private set; }
        public string AppVersion { get { return AssemblyUtil.GetAssemblyVersionStr(Assembly); } }
        public virtual string BugSubmittalFormLink { get { return "https://support.example/contact"; } }
        // So that the UIControlledApplication can be accessed within the app.
        protected internal static UIControlledApplication UiControlledApplication { get; set; }
        /// <summary>
        /// Static and filled in OnStartup from a non-public field, so code that has no
        /// UIApplication of its own can still reach one after startup.
        /// </summary>
        protected internal static UIApplication UiApplication { get; set; }

        public IntPtr RevitWindowHandle { get { return revitHandle; } }
        public int RevitVersion { get; private set; }

        /// <summary>
        /// These three properties are refreshed by OnViewActivated and all reset to null by
        /// OnDocumentClosing when the tracked document closes.
        /// </summary>
        public UIDocument CurrentUIDocument { get; internal set; }
        public Document CurrentDocument { get; internal set; }
        public View CurrentActiveView { get; internal set; }

        /// <summary>
        /// The static UiControlledApplication is assigned first because RegisterDockablePane and
        /// OnShutdown depend on it. StartupSetup then runs the subclass Startup.
        /// </summary>
        public Result OnStartup(UIControlledApplication uiControlApp)
        {
            Result result;
            try
            {
                UiControlledApplication = uiControlApp;
                UiApplication = ReflectExtractUIApplication(UiControlledApplication);
                result = StartupSetup(this, UiApplication);
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Error in Startup method", ex.ToString());
                if (ex is ReflectionTypeLoadException)
                {
                    ReflectionTypeLoadException t = (ReflectionTypeLoadException)ex;
                    // Only the first loader exception's message is shown.
                    TaskDialog.Show("Loader Exceptions", t.LoaderExceptions[0].Message);
                }
                return Result.Failed;
            }
            return result;
        }

        #region PaneRegistration
        /// <summary>
        /// Depends on OnStartup having already assigned the static UiControlledApplication.
        /// </summary>
        public static void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider viewWindow)
        {
            UiControlledApplication.RegisterDockablePane(id, title, viewWindow);
        }
        #endregion
        public Result OnShutdown(UIControlledApplication application)
        {
            Result result;
            try
            {
                // The subclass Shutdown runs before the handlers are removed, so events can still
                // reach the app while it shuts down.
                result = Shutdown();
                UiControlledApplication.ViewActivated -= new EventHandler<ViewActivatedEventArgs>(OnViewActivated);
                UiControlledApplication.ControlledApplication.DocumentClosing -= OnDocumentClosing;
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Error in Shutdown method", ex.ToString());
                return Result.Failed;
            }
            return result;
        }

        protected virtual void ViewActivated(UIApplication uiapp, ViewActivatedEventArgs e) { }
        private void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
            var uiapp = sender as UIApplication;
            // The document is re-read only when the new view belongs to a different document. If
            // there was no previous view, the ?. yields null and Equals(null) is false, so the
            // document is also re-read.
            if (!e.CurrentActiveView.Document.Equals(e.PreviousActiveView?.Document))
            {
                CurrentUIDocument = uiapp.ActiveUIDocument;
                CurrentDocument = CurrentUIDocument.Document;
            }
            CurrentActiveView = e.CurrentActiveView;
            ViewActivated(uiapp, e);
        }

        protected virtual void DocumentClosing(UIApplication app, DocumentClosingEventArgs args) { }
        private void OnDocumentClosing(object sender, DocumentClosingEventArgs args)
        {
            var uiapp = UiApplication;
            // Only the closing of the tracked document clears state; closing any other document
            // leaves the current properties untouched.
            if (CurrentDocument != null && CurrentDocument.Equals(args.Document))
            {
                CurrentDocument = null;
                CurrentUIDocument = null;
                CurrentActiveView = null;
            }
            DocumentClosing(uiapp, args);
        }

        public static Result StartupSetup(EvraVioExternalApplication app, UIApplication uiapp)
        {
            int revitVersion;
            // If VersionNumber does not parse, RevitVersion keeps its default of 0.
            if (int.TryParse(uiapp.Application.VersionNumber, out revitVersion))
            {
                app.RevitVersion = revitVersion;
            }
            revitHandle = uiapp.MainWindowHandle;
            app.AppGuid = uiapp.ActiveAddInId.GetGUID();
            app.AppName = uiapp.ActiveAddInId.GetAddInName();
            // The subclass Startup runs before the handlers are attached, so view activations
            // during startup do not update the current properties.
            var result = app.Startup();
            uiapp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(app.OnViewActivated);
            uiapp.Application.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(app.OnDocumentClosing);
            return result;
        }

        private static UIApplication ReflectExtractUIApplication(UIControlledApplication uiControlledApplication)
        {
            // Example: VersionNumber "2018" selects "m_uiapplication", while "2016" or an
            // unparsable string selects "m_application". If the field is not found, GetValue
            // throws and OnStartup reports the failure.
            string fieldName = int.TryParse(uiControlledApplication.ControlledApplication.VersionNumber, out int revitVersionNumber)
                && revitVersionNumber >= 2017 ? "m_uiapplication" : "m_application";
            return (UIApplication)uiControlledApplication.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(uiControlledApplication);
        }
    }
}
