/*
 * Base class for Revit dynamic updaters. The subclass supplies the id, name and Execute logic;
 * this class fixes the change priority, builds the additional information from the name, and
 * offers helpers that copy the added, deleted or modified element ids of an UpdaterData into new
 * lists.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Core.Application
{
    public abstract class EvraVioUpdater : IUpdater
    {

        public abstract UpdaterId UpdaterId { get; }

        public abstract void Execute(UpdaterData data);

        public abstract string GetUpdaterName();

        public UpdaterId GetUpdaterId()
        {
            return UpdaterId;
        }

        public ChangePriority GetChangePriority()
        {
            // Every subclass gets the Annotations priority; it cannot be overridden because this
            // method is not virtual.
            return ChangePriority.Annotations;
        }

        public virtual string GetAdditionalInformation()
        {
            return GetUpdaterName() + ", Example Software, LLC - www.software.example";
        }

        /// <summary>
        /// Ids are appended in added, deleted, modified order without removing duplicates, so an id
        /// reported in more than one set appears more than once.
        /// </summary>
        protected IList<ElementId> GetAnyChangedElementIds(UpdaterData data)
        {
            List<ElementId> retVal = new List<ElementId>();

            retVal.AddRange(data.GetAddedElementIds());
            retVal.AddRange(data.GetDeletedElementIds());
            retVal.AddRange(data.GetModifiedElementIds());

            return retVal;
        }

        /// <summary>
        /// Copies into a new List so callers may modify the result without touching the UpdaterData
        /// collections.
        /// </summary>
        protected IList<ElementId> GetAddedElementIds(UpdaterData data)
        {
            List<ElementId> retVal = new List<ElementId>();

            retVal.AddRange(data.GetAddedElementIds());

            return retVal;
        }

        protected IList<ElementId> GetDeletedElementIds(UpdaterData data)
        {
            List<ElementId> retVal = new List<ElementId>();

            retVal.AddRange(data.GetDeletedElementIds());

            return retVal;
        }

        protected IList<ElementId> GetModifiedElementIds(UpdaterData data)
        {
            List<ElementId> retVal = new List<ElementId>();

            retVal.AddRange(data.GetModifiedElementIds());

            return retVal;
        }
    }
}
