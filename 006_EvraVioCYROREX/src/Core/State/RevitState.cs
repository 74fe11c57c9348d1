/*
 * Keeps process-wide static state for the add-in: UI handles, the current and previous document,
 * the updater, the item list and the ribbon wrappers. It also turns Revit document-changed
 * notifications into RevitChangedEvent, carrying integer ids for added, modified and deleted
 * elements. Only undo and redo in the current Document are forwarded. Document and Updater must be
 * set before the handler runs. The updater is disabled while subscribers run, subscriber
 * exceptions are logged, and any other exception in the handler is swallowed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using EvraVio.CYROREX.Core.Elements;
using EvraVio.CYROREX.Core.RibbonManagement;
using EvraVio.CYROREX.Core.State.Events;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Task;
using System;
using System.Collections.Generic;
using System.Linq;


namespace EvraVio.CYROREX.Core.State
{
    public static class RevitState
    {

        public static UIApplication UiApplication { get; set; }
        public static UIControlledApplication UiControlledApplication { get; set; }
        public static Document Document { get; set; }
        public static Document PreviousDocument { get; set; }

        public static event EventHandler<CYROREXRevitChangedEventArgs> RevitChangedEvent;

        /// <summary>
        /// Reads straight from Document, so it throws if Document has not been assigned.
        /// </summary>
        public static DisplayUnit DisplayUnitSystem
        {
            get { return Document.DisplayUnitSystem; }
        }

        public static CYROREXUpdater Updater { get; set; }

        public static CYROREXItemList CYROREXItemList { get; set; }
        public static List<RibbonButtonTaskWrapper> RibbonButtonsTaskWrappers { get; set; } = new List<RibbonButtonTaskWrapper>();
        public static RibbonButtonTaskWrapper RibbonButtonClicked { get; set; }

        /// <summary>
        /// readonly fixes only the array reference; individual entries can still be reassigned by
        /// any caller.
        /// </summary>
        public static readonly BuiltInCategory[] TrackedCategories = {
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_ConduitFitting,
            BuiltInCategory.OST_ConduitRun,
            BuiltInCategory.OST_ElectricalCircuit,
            BuiltInCategory.OST_ElectricalEquipment,
            BuiltInCategory.OST_ElectricalFixtures,
            BuiltInCategory.OST_FabricationDuctwork,
            BuiltInCategory.OST_FabricationHangers,
            BuiltInCategory.OST_CableTray,
            BuiltInCategory.OST_CableTrayFitting,
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_ConduitFitting,
            BuiltInCategory.OST_DataDevices,
            BuiltInCategory.OST_Doors,
            BuiltInCategory.OST_DuctAccessory,
            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_DuctFitting,
            BuiltInCategory.OST_DuctSystem,
            BuiltInCategory.OST_DuctTerminal,
            BuiltInCategory.OST_ElectricalCircuit,
            BuiltInCategory.OST_ElectricalEquipment,
            BuiltInCategory.OST_ElectricalEquipment,
            BuiltInCategory.OST_ElectricalFixtures,
            BuiltInCategory.OST_ElectricalCircuit,
            BuiltInCategory.OST_FabricationDuctwork,
            BuiltInCategory.OST_FabricationHangers,
            BuiltInCategory.OST_FabricationHangerMissingMetadata,
            BuiltInCategory.OST_FabricationHangerRods,
            BuiltInCategory.OST_FireAlarmDevices,
            BuiltInCategory.OST_Floors,
            BuiltInCategory.OST_PipeAccessory,
            BuiltInCategory.OST_PipeCurves,
            BuiltInCategory.OST_PipeFitting,
            BuiltInCategory.OST_PipeSystem,
            BuiltInCategory.OST_PipingSystem,
            BuiltInCategory.OST_Rooms,
            BuiltInCategory.OST_SecurityDevices,
            BuiltInCategory.OST_Windows,
            BuiltInCategory.OST_TelephoneDevices,
            BuiltInCategory.OST_MechanicalEquipment,
        };

        public static void ApplicationOnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            try
            {

                //check document and undo type
                if ((e.Operation != UndoOperation.TransactionUndone &&
                     e.Operation != UndoOperation.TransactionRedone) ||
                    !e.IsValidObject ||
                    !e.GetDocument().Equals(Document))
                {
                    // Reached for any operation other than undo or redo, for an invalid event args
                    // object, or for a change in a document other than Document. For example, an
                    // ordinary committed transaction returns here, and so does every event while
                    // Document is null.
                    return;
                }

                // Updater must be non-null here; otherwise the NullReferenceException is swallowed
                // by the outer catch and no event is raised.
                Updater.DisableUpdater();

                // Select is deferred, so the integer conversion runs only when a subscriber
                // enumerates, which happens inside the invoke's own try block. If the Revit call
                // returns null, the ?. yields a null sequence.
                var added = e.GetAddedElementIds()?.Select(id => id.GetElementIdInteger());
                var modified = e.GetModifiedElementIds()?.Select(id => id.GetElementIdInteger());
                var deleted = e.GetDeletedElementIds()?.Select(id => id.GetElementIdInteger());





                InvokeCYROREXRevitChangedEvent(added, modified, deleted);
                // Still reached when a subscriber throws, because InvokeCYROREXRevitChangedEvent
                // catches and logs that failure instead of rethrowing.
                Updater.EnableUpdater();
            }
            catch (Exception) { }
        }

        internal static void InvokeCYROREXRevitChangedEvent(IEnumerable<int> addedElementIds, IEnumerable<int> modifiedElementIds, IEnumerable<int> deletedElementIds)
        {
            try
            {
                // Raised with a null sender. If one subscriber throws, later subscribers in the
                // invocation list are not called, and the exception is logged below.
                RevitChangedEvent?.Invoke(null, new CYROREXRevitChangedEventArgs(addedElementIds, modifiedElementIds, deletedElementIds));
            }
            catch (Exception ev)
            {
                AppLog log = new AppLog();
                log.Status = Status.Failed;
                log.AppAction = AppAction.EventHandlerFail;
                // The full exception text, including its stack trace, is stored so the failing
                // handler can be identified from the log.
                log.Notes = ev.ToString();
                CYROREXLogger.Log(log);
            }

        }

        /// <summary>
        /// Performs no check and returns true in every case.
        /// </summary>
        public static bool VerifyUser()
        {

            return true;
        }


    }
}
