using EvraVio.CYROREX.Model.CommandSettings;
using EvraVio.CYROREX.Model.Models;

using System;
using System.Collections.Generic;

namespace EvraVio.CYROREX.Model.Commands
{
    /// <summary>
    /// The command a task runs: it takes the task's settings and the element units it works on, and
    /// returns the units it made.
    /// </summary>
    public interface ISDWExternalCommand
    {
        List<CYROREXElementUnit> Execute(ISDWTaskSettings settings, List<CYROREXElementUnit> elementLists, Action<int> updateProgressBar);

        List<CYROREXElementUnit> Execute(ISDWTaskSettings settings, List<CYROREXElementUnit> elementLists, CYROREXGroupElementUnits groupElementUnits, Action<int> updateProgressBar);
    }
}
