/*
 * Base for manual-transaction, manual-regeneration commands that process element units; subclasses
 * must implement the three-argument Execute, which the grouped overload reaches by default.
 */
using Autodesk.Revit.Attributes;
using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.Models;
using System.Collections.Generic;
using System;

namespace EvraVio.CYROREX.Revit.Core.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public abstract class CYROREXExternalCommand : Model.Commands.ISDWExternalCommand
    {
        public abstract List<CYROREXElementUnit> Execute(ISDWTaskSettings settings, List<CYROREXElementUnit> elementLists, Action<int> updateProgressBar);

        public virtual List<CYROREXElementUnit> Execute(ISDWTaskSettings settings, List<CYROREXElementUnit> elementLists, CYROREXGroupElementUnits groupElementUnits, Action<int> updateProgressBar)
        {
            // The group data is dropped here; a subclass needing it must override this overload.
            return Execute(settings, elementLists, updateProgressBar);
        }
    }
}
