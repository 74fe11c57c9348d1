// Stand-in for the Revit API (Autodesk.Revit.UI): only what this add-in calls; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }

    /// <summary>
    /// The running host as add-ins see it. Stand-in host hooks: OpenAndActivateDocument (reads a JSON model
    /// file), ActivateView (raises ViewActivated), CloseDocument (raises DocumentClosing), RunPendingExternalEvents
    /// / RaiseIdling (runs raised external events), RunCommand (runs a ribbon button's command).
    /// </summary>
    public class UIApplication : IDisposable
    {
        // The add-in reads the UIApplication of a UIControlledApplication through this field name by reflection;
        // the UIApplication keeps one too, pointing to itself.
        private readonly UIApplication m_uiapplication;
        private readonly Dictionary<Document, UIDocument> uiDocuments = new Dictionary<Document, UIDocument>();
        private UIDocument activeUIDocument;

        public UIApplication(Application application)
        {
            Application = application ?? new Application();
            m_uiapplication = this;
            ActiveAddInId = new AddInId(Guid.NewGuid(), "Add-in");
        }

        /// <summary>Stand-in host hook: a new host with a fresh application of the given version.</summary>
        public UIApplication()
            : this(new Application())
        {
        }

        public Application Application { get; }

        public UIDocument ActiveUIDocument => activeUIDocument;

        public AddInId ActiveAddInId { get; set; }

        public IntPtr MainWindowHandle => IntPtr.Zero;

        public bool IsViewerModeActive => false;

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public event EventHandler<ViewActivatingEventArgs> ViewActivating;

        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>Opens a JSON model file, makes it the active document and activates its active view.</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            Document document = Application.OpenDocumentFile(fileName);
            return ActivateDocument(document);
        }

        /// <summary>Stand-in host hook: makes a document active and activates its active view (or its first view).</summary>
        public UIDocument ActivateDocument(Document document)
        {
            UIDocument uidoc = GetUIDocument(document);
            activeUIDocument = uidoc;
            View view = document.ActiveView
                ?? document.GetAllElements().OfType<View>().FirstOrDefault(v => !v.IsTemplate && v.ViewType != ViewType.DrawingSheet && !(v is ViewSchedule))
                ?? document.GetAllElements().OfType<View>().FirstOrDefault();
            if (view != null)
            {
                ActivateView(view);
            }
            return uidoc;
        }

        /// <summary>Stand-in host hook: activates a view (and its document) and raises ViewActivated.</summary>
        public void ActivateView(View view)
        {
            Document document = view.Document;
            View previous = activeUIDocument?.Document?.ActiveView;
            ViewActivating?.Invoke(this, new ViewActivatingEventArgs(previous, view));
            activeUIDocument = GetUIDocument(document);
            document.ActiveView = view;
            activeUIDocument.Opened(view);
            ViewActivated?.Invoke(this, new ViewActivatedEventArgs(document, previous == view ? null : previous, view));
        }

        /// <summary>Stand-in host hook: closes a document, raising DocumentClosing first.</summary>
        public void CloseDocument(Document document)
        {
            document.Close(false);
            uiDocuments.Remove(document);
            if (activeUIDocument?.Document == document)
            {
                activeUIDocument = null;
            }
        }

        internal UIDocument GetUIDocument(Document document)
        {
            if (!uiDocuments.TryGetValue(document, out UIDocument uidoc))
            {
                uidoc = new UIDocument(document) { Host = this };
                uiDocuments[document] = uidoc;
            }
            return uidoc;
        }

        /// <summary>Stand-in host hook: runs the external events raised so far (as the host's idle step does).</summary>
        public int RunPendingExternalEvents() => ExternalEvent.RunPending(this);

        /// <summary>Stand-in host hook: raises Idling, then runs the raised external events.</summary>
        public int RaiseIdling()
        {
            Idling?.Invoke(this, new IdlingEventArgs());
            return RunPendingExternalEvents();
        }

        /// <summary>
        /// Stand-in host hook: runs a push button's command the way the host does: raises UIElementActivated for
        /// the button, loads the command class from the button's assembly and calls Execute.
        /// </summary>
        public Result RunCommand(PushButton button, out string message)
        {
            Autodesk.Windows.ComponentManager.RaiseUIElementActivated(button.ControlId);
            Type type = FindType(button.AssemblyName, button.ClassName);
            if (type == null)
            {
                message = "The command class " + button.ClassName + " was not found.";
                return Result.Failed;
            }
            var command = (IExternalCommand)Activator.CreateInstance(type);
            message = string.Empty;
            return command.Execute(new ExternalCommandData(this), ref message, new ElementSet());
        }

        private static Type FindType(string assemblyPath, string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(className, false);
                if (t != null)
                {
                    return t;
                }
            }
            if (!string.IsNullOrEmpty(assemblyPath) && System.IO.File.Exists(assemblyPath))
            {
                return Assembly.LoadFrom(assemblyPath).GetType(className, false);
            }
            return null;
        }

        public bool CanPostCommand(RevitCommandId commandId) => false;

        public void PostCommand(RevitCommandId commandId) { }

        public void Dispose() { }
    }

    /// <summary>The host at add-in startup: ribbon, dockable panes and events.</summary>
    public class UIControlledApplication
    {
        // The add-in reads these fields by reflection (m_uiapplication from 2017 on, m_application before).
        private readonly UIApplication m_uiapplication;
        private readonly UIApplication m_application;
        private readonly List<RibbonPanel> panels = new List<RibbonPanel>();
        private readonly List<string> tabs = new List<string>();
        private readonly Dictionary<Guid, KeyValuePair<string, IDockablePaneProvider>> panes = new Dictionary<Guid, KeyValuePair<string, IDockablePaneProvider>>();

        /// <summary>Stand-in host hook: the startup view of a host.</summary>
        public UIControlledApplication(UIApplication uiApplication)
        {
            m_uiapplication = uiApplication;
            m_application = uiApplication;
            ControlledApplication = new ControlledApplication(uiApplication.Application);
        }

        public ControlledApplication ControlledApplication { get; }

        public AddInId ActiveAddInId => m_uiapplication.ActiveAddInId;

        public IntPtr MainWindowHandle => m_uiapplication.MainWindowHandle;

        public event EventHandler<ViewActivatedEventArgs> ViewActivated
        {
            add => m_uiapplication.ViewActivated += value;
            remove => m_uiapplication.ViewActivated -= value;
        }

        public event EventHandler<IdlingEventArgs> Idling
        {
            add => m_uiapplication.Idling += value;
            remove => m_uiapplication.Idling -= value;
        }

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (panes.ContainsKey(id.Guid))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The pane is already registered.");
            }
            provider?.SetupDockablePane(new DockablePaneProviderData());
            panes[id.Guid] = new KeyValuePair<string, IDockablePaneProvider>(title, provider);
        }

        public bool IsDockablePaneRegistered(DockablePaneId id) => panes.ContainsKey(id.Guid);

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.Contains(tabName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The tab already exists.");
            }
            tabs.Add(tabName);
            Autodesk.Windows.ComponentManager.Ribbon.EnsureTab(tabName);
        }

        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel("Add-Ins", panelName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (panels.Any(p => p.TabName == tabName && p.Name == panelName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The panel already exists.");
            }
            var panel = new RibbonPanel(tabName, panelName);
            panels.Add(panel);
            Autodesk.Windows.ComponentManager.Ribbon.EnsureTab(tabName);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels() => panels.Where(p => p.TabName == "Add-Ins").ToList();

        public List<RibbonPanel> GetRibbonPanels(string tabName) => panels.Where(p => p.TabName == tabName).ToList();

        /// <summary>Stand-in host hook: every panel created so far.</summary>
        public IList<RibbonPanel> AllRibbonPanels => panels.ToList();

        /// <summary>Stand-in host hook: the push button with this name in any panel, or null.</summary>
        public PushButton FindPushButton(string name) =>
            panels.SelectMany(p => p.GetItems()).OfType<PushButton>().FirstOrDefault(b => b.Name == name || b.ItemText == name);

        /// <summary>Stand-in host hook: the UIApplication behind this object.</summary>
        public UIApplication UIApplication => m_uiapplication;
    }

    /// <summary>What a command receives.</summary>
    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; set; }

        public IDictionary<string, string> JournalData { get; set; } = new Dictionary<string, string>();

        public View View => Application?.ActiveUIDocument?.ActiveView;
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    /// <summary>A set of categories (passed to availability checks).</summary>
    public class CategorySet : APIObject, IEnumerable<Category>
    {
        private readonly List<Category> items = new List<Category>();

        public int Size => items.Count;
        public bool Insert(Category item)
        {
            items.Add(item);
            return true;
        }

        public IEnumerator<Category> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class RevitCommandId
    {
        private RevitCommandId(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static RevitCommandId LookupCommandId(string name) => new RevitCommandId(name);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted = 0,
        Pending = 1,
        Denied = 2,
        TimedOut = 3,
    }

    /// <summary>An event an add-in raises from outside the API context; the host runs its handler at its idle step.</summary>
    public class ExternalEvent : IDisposable
    {
        private static readonly object Gate = new object();
        private static readonly List<ExternalEvent> Pending = new List<ExternalEvent>();
        private readonly IExternalEventHandler handler;
        private bool disposed;

        private ExternalEvent(IExternalEventHandler handler)
        {
            this.handler = handler;
        }

        public bool IsPending
        {
            get
            {
                lock (Gate)
                {
                    return Pending.Contains(this);
                }
            }
        }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            if (handler == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(handler));
            }
            return new ExternalEvent(handler);
        }

        public ExternalEventRequest Raise()
        {
            if (disposed)
            {
                return ExternalEventRequest.Denied;
            }
            lock (Gate)
            {
                if (Pending.Contains(this))
                {
                    return ExternalEventRequest.Pending;
                }
                Pending.Add(this);
                return ExternalEventRequest.Accepted;
            }
        }

        /// <summary>
        /// Stand-in host hook: runs each handler raised so far once, in the order raised. Handlers raised while
        /// these run wait for the next call. Answers how many ran.
        /// </summary>
        public static int RunPending(UIApplication app)
        {
            List<ExternalEvent> batch;
            lock (Gate)
            {
                batch = Pending.ToList();
                Pending.Clear();
            }
            foreach (ExternalEvent e in batch)
            {
                e.handler.Execute(app);
            }
            return batch.Count;
        }

        /// <summary>Stand-in host hook: how many raised events wait for the idle step.</summary>
        public static int PendingCount
        {
            get
            {
                lock (Gate)
                {
                    return Pending.Count;
                }
            }
        }

        public void Dispose()
        {
            disposed = true;
            lock (Gate)
            {
                Pending.Remove(this);
            }
        }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }

    public class DockablePaneProviderData
    {
        public object FrameworkElement { get; set; }

        public DockablePaneState InitialState { get; set; } = new DockablePaneState();

        public bool VisibleByDefault { get; set; } = true;
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Right;
    }

    public enum DockPosition
    {
        Floating = 0,
        Left = 1,
        Right = 2,
        Top = 3,
        Bottom = 4,
        Tabbed = 5,
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }
}

namespace Autodesk.Revit.UI.Events
{
    /// <summary>Raised when a view becomes active.</summary>
    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(Document document, View previousActiveView, View currentActiveView)
        {
            Document = document;
            PreviousActiveView = previousActiveView;
            CurrentActiveView = currentActiveView;
        }

        public Document Document { get; }

        public View PreviousActiveView { get; }

        public View CurrentActiveView { get; }

        public Autodesk.Revit.DB.Events.RevitAPIEventStatus Status => Autodesk.Revit.DB.Events.RevitAPIEventStatus.Succeeded;
    }

    public class ViewActivatingEventArgs : EventArgs
    {
        public ViewActivatingEventArgs(View currentActiveView, View newActiveView)
        {
            CurrentActiveView = currentActiveView;
            NewActiveView = newActiveView;
        }

        public View CurrentActiveView { get; }

        public View NewActiveView { get; }
    }

    public class IdlingEventArgs : EventArgs
    {
        public void SetRaiseWithoutDelay() { }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }
}
