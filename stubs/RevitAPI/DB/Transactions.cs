// Stand-in for the Revit API (Autodesk.Revit.DB): only what this add-in calls; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.Revit.DB
{
    /// <summary>A transaction: changes to a document happen between Start and Commit; RollBack undoes them.</summary>
    public class Transaction : APIObject
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private StateSnapshot snapshot;
        private FailureHandlingOptions failureOptions = new FailureHandlingOptions();

        public Transaction(Document document)
            : this(document, string.Empty)
        {
        }

        public Transaction(Document document, string name)
        {
            this.document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            this.name = name ?? string.Empty;
        }

        internal ChangeSet Changes { get; private set; }

        internal List<FailureMessage> PostedFailures { get; } = new List<FailureMessage>();

        public bool IsValidObject => true;

        public string GetName() => name;

        public void SetName(string name)
        {
            this.name = name;
        }

        public TransactionStatus GetStatus() => status;

        public bool HasStarted() => status == TransactionStatus.Started;

        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;

        public TransactionStatus Start(string name)
        {
            this.name = name;
            return Start();
        }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has no name.");
            }
            if (document.Transactions.OpenTransaction != null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Another transaction is already open in the document.");
            }
            if (document.IsReadOnly || document.IsLinked)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document cannot be modified.");
            }
            snapshot = StateSnapshot.Capture(document);
            Changes = new ChangeSet();
            PostedFailures.Clear();
            status = TransactionStatus.Started;
            document.Transactions.Push(this);
            return status;
        }

        public TransactionStatus Commit() => Commit(failureOptions);

        public TransactionStatus Commit(FailureHandlingOptions options)
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            }
            if (document.Transactions.Top != this)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction is still open.");
            }

            UpdaterRegistry.RunUpdaters(document, Changes);

            if (!ProcessFailures(options ?? failureOptions))
            {
                Restore();
                status = TransactionStatus.RolledBack;
                return status;
            }

            document.Transactions.Pop(this);
            status = TransactionStatus.Committed;
            ChangeSet changes = Changes;
            document.Transactions.Committed(changes);
            document.Application?.RaiseDocumentChanged(document, changes, new[] { name });
            snapshot = null;
            return status;
        }

        public TransactionStatus RollBack() => RollBack(failureOptions);

        public TransactionStatus RollBack(FailureHandlingOptions options)
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            }
            Restore();
            status = TransactionStatus.RolledBack;
            return status;
        }

        private void Restore()
        {
            document.Transactions.PopAbove(this);
            document.Transactions.Pop(this);
            snapshot.Restore();
            snapshot = null;
        }

        /// <summary>Hands posted failures to the preprocessor; unresolved errors roll the transaction back.</summary>
        private bool ProcessFailures(FailureHandlingOptions options)
        {
            if (PostedFailures.Count == 0 && options.FailuresPreprocessor == null)
            {
                return true;
            }
            var accessor = new FailuresAccessor(document, PostedFailures.Select(f => new FailureMessageAccessor(f)).ToList());
            if (options.FailuresPreprocessor != null)
            {
                FailureProcessingResult result = options.FailuresPreprocessor.PreprocessFailures(accessor);
                if (result == FailureProcessingResult.ProceedWithRollBack)
                {
                    return false;
                }
            }
            return !accessor.Remaining.Any(m => m.GetSeverity() == FailureSeverity.Error || m.GetSeverity() == FailureSeverity.DocumentCorruption);
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => failureOptions;

        public void SetFailureHandlingOptions(FailureHandlingOptions options)
        {
            failureOptions = options ?? new FailureHandlingOptions();
        }

        protected override void Dispose(bool disposing)
        {
            if (status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    /// <summary>A part of a transaction that can be rolled back alone.</summary>
    public class SubTransaction : APIObject
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private StateSnapshot snapshot;

        public SubTransaction(Document document)
        {
            this.document = document;
        }

        public bool HasStarted() => status == TransactionStatus.Started;

        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;

        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start()
        {
            if (document.Transactions.OpenTransaction == null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction needs an open transaction.");
            }
            snapshot = StateSnapshot.Capture(document);
            status = TransactionStatus.Started;
            document.Transactions.Push(this);
            return status;
        }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            }
            document.Transactions.Pop(this);
            status = TransactionStatus.Committed;
            return status;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction has not been started.");
            }
            document.Transactions.PopAbove(this);
            document.Transactions.Pop(this);
            snapshot.Restore();
            status = TransactionStatus.RolledBack;
            return status;
        }

        protected override void Dispose(bool disposing)
        {
            if (status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    /// <summary>A group of transactions, committed together (Assimilate) or undone together (RollBack).</summary>
    public class TransactionGroup : APIObject
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private StateSnapshot snapshot;

        public TransactionGroup(Document document)
            : this(document, string.Empty)
        {
        }

        public TransactionGroup(Document document, string name)
        {
            this.document = document;
            this.name = name ?? string.Empty;
        }

        public bool IsFailureHandlingForcedModal { get; set; }

        public string GetName() => name;

        public void SetName(string name)
        {
            this.name = name;
        }

        public bool HasStarted() => status == TransactionStatus.Started;

        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;

        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start(string name)
        {
            this.name = name;
            return Start();
        }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The group has already been started.");
            }
            if (document.Transactions.OpenTransaction != null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction group cannot start inside a transaction.");
            }
            snapshot = StateSnapshot.Capture(document);
            status = TransactionStatus.Started;
            document.Transactions.Push(this);
            return status;
        }

        /// <summary>
        /// Assimilate does exactly what Commit does in this stub, unlike Revit, where Assimilate
        /// merges the group's transactions into one undo record and Commit keeps them separate.
        /// </summary>
        public TransactionStatus Assimilate() => Commit();

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The group has not been started.");
            }
            if (document.Transactions.Top != this)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction inside the group is still open.");
            }
            document.Transactions.Pop(this);
            status = TransactionStatus.Committed;
            return status;
        }

        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The group has not been started.");
            }
            document.Transactions.PopAbove(this);
            document.Transactions.Pop(this);
            snapshot.Restore();
            status = TransactionStatus.RolledBack;
            return status;
        }

        protected override void Dispose(bool disposing)
        {
            if (status == TransactionStatus.Started)
            {
                RollBack();
            }
        }
    }

    /// <summary>The added, modified and deleted ids of one transaction.</summary>
    internal class ChangeSet
    {
        internal List<ElementId> Added { get; } = new List<ElementId>();
        internal List<ElementId> Modified { get; } = new List<ElementId>();
        internal List<ElementId> Deleted { get; } = new List<ElementId>();
        internal Dictionary<long, Element> Elements { get; } = new Dictionary<long, Element>();
    }

    /// <summary>The open transactions, groups and sub-transactions of a document, innermost last.</summary>
    internal class TransactionStack
    {
        private readonly Document document;
        private readonly List<object> open = new List<object>();

        internal TransactionStack(Document document)
        {
            this.document = document;
        }

        internal Transaction OpenTransaction => open.OfType<Transaction>().LastOrDefault();

        internal object Top => open.LastOrDefault();

        internal bool IsModifiable => OpenTransaction != null;

        /// <summary>Stand-in host hook state: the changes of the last committed transaction.</summary>
        internal ChangeSet LastCommitted { get; private set; }

        internal void Push(object scope) => open.Add(scope);

        internal void Pop(object scope) => open.Remove(scope);

        internal void PopAbove(object scope)
        {
            int index = open.IndexOf(scope);
            if (index >= 0)
            {
                open.RemoveRange(index + 1, open.Count - index - 1);
            }
        }

        internal void Committed(ChangeSet changes)
        {
            LastCommitted = changes;
        }

        internal void RecordAdded(Element e)
        {
            ChangeSet c = OpenTransaction?.Changes;
            if (c != null && !c.Added.Contains(e.Id))
            {
                c.Added.Add(e.Id);
                c.Elements[e.Id.Value] = e;
            }
        }

        internal void RecordModified(Element e)
        {
            ChangeSet c = OpenTransaction?.Changes;
            if (c != null && !c.Added.Contains(e.Id) && !c.Modified.Contains(e.Id))
            {
                c.Modified.Add(e.Id);
                c.Elements[e.Id.Value] = e;
            }
        }

        internal void RecordDeleted(Element e)
        {
            ChangeSet c = OpenTransaction?.Changes;
            if (c == null)
            {
                return;
            }
            if (c.Added.Remove(e.Id))
            {
                return;
            }
            c.Modified.Remove(e.Id);
            if (!c.Deleted.Contains(e.Id))
            {
                c.Deleted.Add(e.Id);
                c.Elements[e.Id.Value] = e;
            }
        }
    }

    /// <summary>
    /// A snapshot of a document: its element list and the fields of every element (collections copied,
    /// parameters and locations captured too). Restoring puts everything back.
    /// </summary>
    internal class StateSnapshot
    {
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        private Document document;
        private List<Element> elements;
        private long nextId;
        private readonly List<KeyValuePair<object, Dictionary<FieldInfo, object>>> states = new List<KeyValuePair<object, Dictionary<FieldInfo, object>>>();

        internal static StateSnapshot Capture(Document document)
        {
            var s = new StateSnapshot
            {
                document = document,
                elements = document.ElementListCopy(),
                nextId = document.NextId,
            };
            foreach (Element e in s.elements)
            {
                s.CaptureObject(e);
                foreach (Parameter p in e.ParameterList)
                {
                    s.CaptureObject(p);
                }
                if (e.Location != null)
                {
                    s.CaptureObject(e.Location);
                }
                foreach (object extra in e.OwnedState())
                {
                    s.CaptureObject(extra);
                }
            }
            return s;
        }

        internal void Restore()
        {
            foreach (KeyValuePair<object, Dictionary<FieldInfo, object>> entry in states)
            {
                foreach (KeyValuePair<FieldInfo, object> field in entry.Value)
                {
                    field.Key.SetValue(entry.Key, CopyValue(field.Value));
                }
            }
            document.RestoreElements(elements, nextId);
        }

        private void CaptureObject(object o)
        {
            var values = new Dictionary<FieldInfo, object>();
            foreach (FieldInfo f in FieldsOf(o.GetType()))
            {
                values[f] = CopyValue(f.GetValue(o));
            }
            states.Add(new KeyValuePair<object, Dictionary<FieldInfo, object>>(o, values));
        }

        internal static bool IsCopiedCollection(object value)
        {
            if (value == null || value is Array)
            {
                return false;
            }
            Type t = value.GetType();
            if (!t.IsGenericType)
            {
                return false;
            }
            Type def = t.GetGenericTypeDefinition();
            return def == typeof(List<>) || def == typeof(HashSet<>) || def == typeof(Dictionary<,>);
        }

        private static object CopyValue(object value)
        {
            if (IsCopiedCollection(value))
            {
                return Activator.CreateInstance(value.GetType(), value);
            }
            if (value is BoundingBoxXYZ box)
            {
                return box.Copy();
            }
            return value;
        }

        internal static FieldInfo[] FieldsOf(Type type)
        {
            lock (FieldCache)
            {
                if (FieldCache.TryGetValue(type, out FieldInfo[] cached))
                {
                    return cached;
                }
                var fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                FieldInfo[] result = fields.ToArray();
                FieldCache[type] = result;
                return result;
            }
        }
    }

    // ----- failures -----

    /// <summary>How a transaction handles failures.</summary>
    public class FailureHandlingOptions : APIObject
    {
        internal IFailuresPreprocessor FailuresPreprocessor { get; private set; }
        internal bool ClearAfterRollback { get; private set; }
        /// <summary>
        /// Of these options, only the failures preprocessor is read when a transaction commits;
        /// clear-after-rollback, forced modal handling and delayed mini-warnings are held but have
        /// no effect here, unlike Revit, where they change how failures are handled.
        /// </summary>
        internal bool ForcedModalHandling { get; private set; } = true;
        internal bool DelayedMiniWarnings { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            FailuresPreprocessor = preprocessor;
            return this;
        }

        public IFailuresPreprocessor GetFailuresPreprocessor() => FailuresPreprocessor;

        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback)
        {
            ClearAfterRollback = clearAfterRollback;
            return this;
        }

        public FailureHandlingOptions SetForcedModalHandling(bool forcedModal)
        {
            ForcedModalHandling = forcedModal;
            return this;
        }

        public FailureHandlingOptions SetDelayedMiniWarnings(bool delayed)
        {
            DelayedMiniWarnings = delayed;
            return this;
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    /// <summary>The id of a kind of failure.</summary>
    public class FailureDefinitionId : APIObject
    {
        public FailureDefinitionId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }

        public override bool Equals(object obj) => obj is FailureDefinitionId other && other.Guid == Guid;

        public override int GetHashCode() => Guid.GetHashCode();
    }

    /// <summary>A failure posted to a document; the stand-in's posted failures carry their own severity and text.</summary>
    public class FailureMessage : APIObject
    {
        public FailureMessage(FailureDefinitionId id)
        {
            FailureDefinitionId = id;
        }

        public FailureDefinitionId FailureDefinitionId { get; }
        public FailureSeverity Severity { get; set; } = FailureSeverity.Warning;
        public string DescriptionText { get; set; } = string.Empty;
        public bool HasResolutions { get; set; }
        public ICollection<ElementId> FailingElementIds { get; private set; } = new List<ElementId>();

        public FailureMessage SetFailingElements(ICollection<ElementId> ids)
        {
            FailingElementIds = ids.ToList();
            return this;
        }

        public FailureMessage SetFailingElement(ElementId id)
        {
            FailingElementIds = new List<ElementId> { id };
            return this;
        }
    }

    public class FailureMessageAccessor : APIObject
    {
        private readonly FailureMessage message;
        private FailureResolutionType currentResolution = FailureResolutionType.Default;

        internal FailureMessageAccessor(FailureMessage message)
        {
            this.message = message;
        }

        public string GetDescriptionText() => message.DescriptionText;
        public FailureSeverity GetSeverity() => message.Severity;
        public bool HasResolutions() => message.HasResolutions;
        public FailureResolutionType GetCurrentResolutionType() => currentResolution;
        public void SetCurrentResolutionType(FailureResolutionType resolutionType) => currentResolution = resolutionType;
        public FailureDefinitionId GetFailureDefinitionId() => message.FailureDefinitionId;
        public ICollection<ElementId> GetFailingElementIds() => message.FailingElementIds.ToList();
        /// <summary>
        /// This reports at most one resolution here, whereas Revit returns the real number of
        /// resolutions a failure offers.
        /// </summary>
        public int GetNumberOfResolutions() => message.HasResolutions ? 1 : 0;
    }

    public class FailuresAccessor : APIObject
    {
        private readonly Document document;
        private readonly List<FailureMessageAccessor> messages;

        internal FailuresAccessor(Document document, List<FailureMessageAccessor> messages)
        {
            this.document = document;
            this.messages = messages;
        }

        internal IEnumerable<FailureMessageAccessor> Remaining => messages;

        public Document GetDocument() => document;

        public IList<FailureMessageAccessor> GetFailureMessages() => messages.ToList();

        public IList<FailureMessageAccessor> GetFailureMessages(FailureSeverity severity) => messages.Where(m => m.GetSeverity() == severity).ToList();

        public FailureSeverity GetSeverity() => messages.Count == 0 ? FailureSeverity.None : messages.Max(m => m.GetSeverity());

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The failure is not a warning.");
            }
            messages.Remove(failure);
        }

        public void DeleteAllWarnings() => messages.RemoveAll(m => m.GetSeverity() == FailureSeverity.Warning);

        public bool IsFailureResolutionPermitted(FailureMessageAccessor failure) => failure.HasResolutions();

        public bool IsFailureResolutionPermitted(FailureMessageAccessor failure, FailureResolutionType resolutionType) =>
            failure.HasResolutions() && resolutionType != FailureResolutionType.Invalid;

        /// <summary>
        /// Resolving here only removes the message from the list and changes nothing in the model,
        /// unlike Revit, which applies the chosen resolution to the document, for example by
        /// deleting or changing the failing elements.
        /// </summary>
        public void ResolveFailure(FailureMessageAccessor failure)
        {
            if (!failure.HasResolutions())
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The failure has no resolution.");
            }
            messages.Remove(failure);
        }

        public string GetTransactionName() => document.Transactions.OpenTransaction?.GetName() ?? string.Empty;
    }

    // ----- updaters -----

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        UpdaterId GetUpdaterId();
        ChangePriority GetChangePriority();
        string GetUpdaterName();
        string GetAdditionalInformation();
    }

    /// <summary>An add-in id.</summary>
    public class AddInId : APIObject
    {
        private readonly string name;

        public AddInId(Guid val)
            : this(val, string.Empty)
        {
        }

        /// <summary>Stand-in host hook: an add-in id with a name.</summary>
        public AddInId(Guid val, string name)
        {
            GUID = val;
            this.name = name ?? string.Empty;
        }

        private Guid GUID { get; }

        public Guid GetGUID() => GUID;

        public string GetAddInName() => name;

        public string GetAddInNameFromDocument(Document document) => name;
    }

    public class UpdaterId : APIObject
    {
        public UpdaterId(AddInId addInId, Guid guid)
        {
            AddInId = addInId;
            Guid = guid;
        }

        internal AddInId AddInId { get; }

        public Guid GetGUID() => Guid;

        public AddInId GetAddInId() => AddInId;

        internal Guid Guid { get; }

        public override bool Equals(object obj) => obj is UpdaterId other && other.Guid == Guid;

        public override int GetHashCode() => Guid.GetHashCode();
    }

    /// <summary>What an updater sees of the changes that triggered it.</summary>
    public class UpdaterData : APIObject
    {
        private readonly Document document;
        private readonly List<ElementId> added;
        private readonly List<ElementId> modified;
        private readonly List<ElementId> deleted;

        internal UpdaterData(Document document, List<ElementId> added, List<ElementId> modified, List<ElementId> deleted)
        {
            this.document = document;
            this.added = added;
            this.modified = modified;
            this.deleted = deleted;
        }

        public Document GetDocument() => document;
        public ICollection<ElementId> GetAddedElementIds() => added.ToList();
        public ICollection<ElementId> GetModifiedElementIds() => modified.ToList();
        public ICollection<ElementId> GetDeletedElementIds() => deleted.ToList();
        /// <summary>
        /// The change type is ignored here: an id in any of the three lists counts as triggered,
        /// whereas Revit checks whether that id changed in the way the given ChangeType describes.
        /// </summary>
        public bool IsChangeTriggered(ElementId id, ChangeType type) => added.Contains(id) || modified.Contains(id) || deleted.Contains(id);
    }

    /// <summary>
    /// Registered updaters with their triggers. When a transaction commits, each enabled updater whose trigger
    /// matches an added, deleted or modified element is executed inside that transaction.
    /// </summary>
    public static class UpdaterRegistry
    {
        private sealed class Registration
        {
            internal IUpdater Updater;
            internal Document Document;
            internal bool Enabled = true;
            internal readonly List<KeyValuePair<ElementFilter, ChangeType>> Triggers = new List<KeyValuePair<ElementFilter, ChangeType>>();
        }

        private static readonly Dictionary<Guid, Registration> Registrations = new Dictionary<Guid, Registration>();
        [ThreadStatic]
        private static bool running;

        public static void RegisterUpdater(IUpdater updater) => RegisterUpdater(updater, false);

        /// <summary>
        /// The isOptional flag is ignored in this stub, whereas in Revit it decides whether a
        /// document saved with this updater's changes can open without warnings when the updater is
        /// missing.
        /// </summary>
        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            Guid key = updater.GetUpdaterId().GetGUID();
            if (Registrations.ContainsKey(key))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is already registered.");
            }
            Registrations[key] = new Registration { Updater = updater };
        }

        public static void RegisterUpdater(IUpdater updater, Document document) => RegisterUpdater(updater, document, false);

        public static void RegisterUpdater(IUpdater updater, Document document, bool isOptional)
        {
            RegisterUpdater(updater, isOptional);
            Registrations[updater.GetUpdaterId().GetGUID()].Document = document;
        }

        public static void UnregisterUpdater(UpdaterId id) => Registrations.Remove(id.GetGUID());

        /// <summary>
        /// The document is ignored here, so the whole registration goes away for every document,
        /// unlike Revit, which unregisters the updater only for the given document.
        /// IsUpdaterRegistered with a document likewise only checks the id.
        /// </summary>
        public static void UnregisterUpdater(UpdaterId id, Document document) => Registrations.Remove(id.GetGUID());

        public static bool IsUpdaterRegistered(UpdaterId id) => Registrations.ContainsKey(id.GetGUID());

        public static bool IsUpdaterRegistered(UpdaterId id, Document document) => Registrations.ContainsKey(id.GetGUID());

        public static bool IsUpdaterEnabled(UpdaterId id) => Get(id).Enabled;

        public static void EnableUpdater(UpdaterId id) => Get(id).Enabled = true;

        public static void DisableUpdater(UpdaterId id) => Get(id).Enabled = false;

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) =>
            Get(id).Triggers.Add(new KeyValuePair<ElementFilter, ChangeType>(filter, change));

        /// <summary>
        /// The document is ignored here, so the trigger applies in every document the registration
        /// allows, unlike Revit, which adds the trigger only for the given document.
        /// </summary>
        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change) => AddTrigger(id, filter, change);

        public static void AddTrigger(UpdaterId id, Document document, ICollection<ElementId> elements, ChangeType change) =>
            AddTrigger(id, new ElementIdSetFilter(elements), change);

        public static void RemoveAllTriggers(UpdaterId id) => Get(id).Triggers.Clear();

        /// <summary>Stand-in host hook: forgets every registration (for tests).</summary>
        public static void Reset() => Registrations.Clear();

        private static Registration Get(UpdaterId id)
        {
            if (!Registrations.TryGetValue(id.GetGUID(), out Registration r))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            }
            return r;
        }

        internal static void RunUpdaters(Document document, ChangeSet changes)
        {
            if (running || changes == null || (changes.Added.Count + changes.Modified.Count + changes.Deleted.Count) == 0)
            {
                return;
            }
            running = true;
            try
            {
                // Updaters run in the order their registrations are stored, and GetChangePriority
                // is never consulted, unlike Revit, which orders updaters by change priority.
                foreach (Registration r in Registrations.Values.ToList())
                {
                    if (!r.Enabled || (r.Document != null && r.Document != document))
                    {
                        continue;
                    }
                    var added = new List<ElementId>();
                    var modified = new List<ElementId>();
                    var deleted = new List<ElementId>();
                    foreach (KeyValuePair<ElementFilter, ChangeType> trigger in r.Triggers)
                    {
                        // Both "Geometry" and "Parameter" triggers match any modified element
                        // here, unlike Revit, which fires a geometry trigger only on geometry
                        // changes and a parameter trigger only when that particular parameter
                        // changes.
                        string kind = trigger.Value.Kind;
                        Collect(changes, changes.Added, trigger.Key, kind == "Addition" || kind == "Any", added);
                        Collect(changes, changes.Deleted, trigger.Key, kind == "Deletion" || kind == "Any", deleted);
                        Collect(changes, changes.Modified, trigger.Key, kind == "Any" || kind == "Geometry" || kind == "Parameter", modified);
                    }
                    if (added.Count + modified.Count + deleted.Count > 0)
                    {
                        r.Updater.Execute(new UpdaterData(document, added, modified, deleted));
                    }
                }
            }
            finally
            {
                running = false;
            }
        }

        private static void Collect(ChangeSet changes, List<ElementId> ids, ElementFilter filter, bool applies, List<ElementId> into)
        {
            if (!applies)
            {
                return;
            }
            foreach (ElementId id in ids)
            {
                if (into.Contains(id))
                {
                    continue;
                }
                if (changes.Elements.TryGetValue(id.Value, out Element e) && (filter == null || filter.PassesElement(e)))
                {
                    into.Add(id);
                }
            }
        }
    }
}
