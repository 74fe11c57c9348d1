/*
 * Event data holding the integer ids of the elements added, modified and deleted in a Revit
 * change. The constructor copies each sequence into a list once, so later changes to the sources
 * do not alter this snapshot. Passing null for any sequence throws ArgumentNullException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace EvraVio.CYROREX.Core.State.Events
{
    public class CYROREXRevitChangedEventArgs : EventArgs
    {
        public IList<int> AddedElementIds { get; }
        public IList<int> ModifiedElementIds { get; }
        public IList<int> DeletedElementIds { get; }


        public CYROREXRevitChangedEventArgs(IEnumerable<int> addedElementIds, IEnumerable<int> modifiedElementIds, IEnumerable<int> deletedElementIds)
        {
            AddedElementIds = addedElementIds.ToList();
            ModifiedElementIds = modifiedElementIds.ToList();
            DeletedElementIds = deletedElementIds.ToList();
        }
    }
}
