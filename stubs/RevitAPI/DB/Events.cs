// Stand-in for the Revit API (Autodesk.Revit.DB.Events): only what this add-in calls; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Events
{
    public enum UndoOperation
    {
        TransactionCommitted = 0,
        TransactionUndone = 1,
        TransactionRedone = 2,
        TransactionGroupRolledBack = 3,
    }

    public class RevitAPIEventArgs : EventArgs
    {
        /// <summary>
        /// This is always false in this stub, for every event including DocumentClosing; in Revit,
        /// pre-events such as DocumentClosing report true and can be cancelled.
        /// </summary>
        public bool Cancellable => false;
    }

    /// <summary>Raised after a transaction commits (or by the stand-in host's RaiseDocumentChanged).</summary>
    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        private readonly Document document;
        private readonly List<ElementId> added;
        private readonly List<ElementId> modified;
        private readonly List<ElementId> deleted;
        private readonly List<string> transactionNames;

        public DocumentChangedEventArgs(Document document, IEnumerable<ElementId> added, IEnumerable<ElementId> modified, IEnumerable<ElementId> deleted, UndoOperation operation, IEnumerable<string> transactionNames)
        {
            this.document = document;
            this.added = (added ?? Enumerable.Empty<ElementId>()).ToList();
            this.modified = (modified ?? Enumerable.Empty<ElementId>()).ToList();
            this.deleted = (deleted ?? Enumerable.Empty<ElementId>()).ToList();
            Operation = operation;
            this.transactionNames = (transactionNames ?? Enumerable.Empty<string>()).ToList();
        }

        public UndoOperation Operation { get; }

        public bool IsValidObject => document != null && document.IsValidObject;

        public Document GetDocument() => document;

        public ICollection<ElementId> GetAddedElementIds() => added.ToList();

        public ICollection<ElementId> GetModifiedElementIds() => modified.ToList();

        public ICollection<ElementId> GetDeletedElementIds() => deleted.ToList();

        public IList<string> GetTransactionNames() => transactionNames.ToList();

        public ICollection<ElementId> GetAddedElementIds(ElementFilter filter) =>
            added.Where(id => filter.PassesFilter(document, id)).ToList();

        public ICollection<ElementId> GetModifiedElementIds(ElementFilter filter) =>
            modified.Where(id => filter.PassesFilter(document, id)).ToList();
    }

    /// <summary>Raised before a document closes.</summary>
    public class DocumentClosingEventArgs : RevitAPIEventArgs
    {
        public DocumentClosingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public int DocumentId => Document?.GetHashCode() ?? 0;
    }

    /// <summary>Raised after a document opens.</summary>
    public class DocumentOpenedEventArgs : RevitAPIEventArgs
    {
        public DocumentOpenedEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }
}
