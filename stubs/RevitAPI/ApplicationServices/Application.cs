// Stand-in for the Revit API (Autodesk.Revit.ApplicationServices): only what this add-in calls; see README.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType
    {
        Unknown = -1,
        English_USA = 0,
        German = 1,
        Spanish = 2,
        French = 3,
        Italian = 4,
        Dutch = 5,
        Chinese_Simplified = 6,
        Chinese_Traditional = 7,
        Japanese = 8,
        Korean = 9,
        Russian = 10,
        Czech = 11,
        Polish = 12,
        Hungarian = 13,
        Brazilian_Portuguese = 14,
        English_GB = 15,
    }

    /// <summary>
    /// The session: open documents, version, language and document events. Stand-in host hooks:
    /// OpenDocumentFile reads a JSON model file; RaiseDocumentChanged / CloseDocument raise the events.
    /// </summary>
    public class Application : IDisposable
    {
        /// <summary>The shortest curve the stand-in accepts (as Revit: 1/256 of a foot, rounded).</summary>
        internal const double ShortCurveToleranceValue = 0.00256026455729167;

        private readonly DocumentSet documents = new DocumentSet();

        public Application()
            : this("2024")
        {
        }

        /// <summary>Stand-in host hook: an application reporting the given version number.</summary>
        public Application(string versionNumber)
        {
            VersionNumber = versionNumber ?? "2024";
        }

        public string VersionNumber { get; set; }

        public string VersionBuild { get; set; } = "24.0.0.0";

        public string VersionName => "Stand-in " + VersionNumber;

        public string SubVersionNumber => VersionNumber + ".0";

        public string Username { get; set; } = "user";

        public LanguageType Language { get; set; } = LanguageType.English_USA;

        public double ShortCurveTolerance => ShortCurveToleranceValue;

        public double VertexTolerance => 0.0005233832795;

        public double AngleTolerance => 0.00174532925199433;

        public bool IsQuiescent => true;

        public DocumentSet Documents => documents;

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        /// <summary>Reads a JSON model file (see ModelFile) into a new document of this application.</summary>
        public Document OpenDocumentFile(string fileName)
        {
            Document document = ModelFileReader.Read(this, fileName);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
            return document;
        }

        /// <summary>Stand-in host hook: reads a model from JSON text (the format of the model files).</summary>
        public Document OpenDocumentFromJson(string json, string pathName = "")
        {
            Document document = ModelFileReader.Parse(this, json, pathName);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
            return document;
        }

        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions) =>
            OpenDocumentFile(ModelPathUtils.ConvertModelPathToUserVisiblePath(modelPath));

        /// <summary>An empty project document.</summary>
        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var doc = new Document(this, "Project" + (documents.Size + 1));
            doc.DisplayUnitSystem = unitSystem == UnitSystem.Metric ? DisplayUnit.METRIC : DisplayUnit.IMPERIAL;
            return doc;
        }

        public Document NewProjectDocument(string templateFileName) => NewProjectDocument(UnitSystem.Imperial);

        internal void AddDocument(Document document)
        {
            documents.Insert(document);
        }

        /// <summary>Raises DocumentClosing and removes the document from the session.</summary>
        internal void CloseDocument(Document document)
        {
            DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));
            documents.Erase(document);
        }

        internal void RaiseDocumentChanged(Document document, ChangeSet changes, IEnumerable<string> transactionNames)
        {
            DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(document, changes.Added, changes.Modified, changes.Deleted, UndoOperation.TransactionCommitted, transactionNames));
        }

        /// <summary>Stand-in host hook: raises DocumentChanged as an undo or redo would.</summary>
        public void RaiseDocumentChanged(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted, UndoOperation operation)
        {
            DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(document, added, modified, deleted, operation, new[] { operation.ToString() }));
        }

        public void Dispose() { }
    }

    /// <summary>The application as add-ins see it at startup; its events are the application's.</summary>
    public class ControlledApplication
    {
        private readonly Application application;

        internal ControlledApplication(Application application)
        {
            this.application = application;
        }

        public string VersionNumber => application.VersionNumber;

        public string VersionBuild => application.VersionBuild;

        public string VersionName => application.VersionName;

        public LanguageType Language => application.Language;

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing
        {
            add => application.DocumentClosing += value;
            remove => application.DocumentClosing -= value;
        }

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged
        {
            add => application.DocumentChanged += value;
            remove => application.DocumentChanged -= value;
        }

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened
        {
            add => application.DocumentOpened += value;
            remove => application.DocumentOpened -= value;
        }
    }

    public class OpenOptions
    {
        public bool Audit { get; set; }
    }
}
