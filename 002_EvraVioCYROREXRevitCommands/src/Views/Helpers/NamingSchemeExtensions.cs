/*
 * Builds a view or sheet name from a naming scheme's units, in their given order. Parameter units
 * read the value from the first element that has the parameter, with prohibited characters
 * replaced by '-'. User units add their literal text. Without separators, the parts are joined by
 * single spaces: for example, parts "Level 1" and "Plan" give "Level 1 Plan", and with AllCaps,
 * "LEVEL 1 PLAN".
 */
using Autodesk.Revit.DB;
using EvraVio.CYROREX.Core.Extensions;
using EvraVio.CYROREX.Core.Parameters;
using EvraVio.CYROREX.Model.Exceptions;
using EvraVio.CYROREX.Model.Logger;
using EvraVio.CYROREX.Model.Settings.NamingScheme;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Revit.Commands.Views.Helpers
{
    public static class NamingSchemeExtensions
    {
        public static string GetSettingString(this NamingScheme ns, params Element[] elements)
        {
            IList<string> viewNameParts = new List<string>();
            foreach (var namingUnit in ns.GetNamingSchemeUnits())
            {
                var namePart = "";
                if (namingUnit is ParameterNamingUnit pvm)
                {
                    Parameter parameter = GetParameterFromNamingUnit(pvm, elements);
                    // A parameter missing from every element is a hard failure: it is logged as a
                    // failed name change, then an exception ends naming.
                    if (parameter is null)
                    {
                        TaskLog log = new TaskLog
                        {
                            ElementAction = ElementAction.NameChanged,
                            Notes = $"Could not find parameter '{pvm.ParameterName}' for naming view.",
                            Status = Status.Failed
                        };
                        CYROREXLogger.Log(log);
                        throw new CYROREXException($"Could not find parameter '{pvm.ParameterName}' for naming view.");
                    }

                    var p2s = ParameterUtil.ParameterToString(parameter);
                    // A null value skips the unit entirely, so it adds neither a part nor a
                    // trailing space.
                    if (p2s is null)
                        continue;

                    namePart = new string(p2s.Select(c => NamingSchemeUtil.ProhibitedViewAndSheetNameCharacters.Contains(c) ? '-' : c).ToArray());
                }
                else if (namingUnit is UserNamingUnit unp)
                {
                    namePart = unp.Value;
                }
                // A unit of any other type still adds an empty part here, plus a space when
                // separators are off.
                viewNameParts.Add(namePart);
                if (!ns.UseSeparators)
                    viewNameParts.Add(" ");
            }
            // Drops the space added after the last part. The Count check keeps an empty scheme
            // from failing.
            if (!ns.UseSeparators && viewNameParts.Count > 0)
                viewNameParts.RemoveAt(viewNameParts.Count - 1);

            if (!ns.AllCaps)
                return string.Concat(viewNameParts);
            else
                return string.Concat(viewNameParts).ToUpper();
        }

        /// <summary>
        /// Checks the elements in argument order and returns the first match, or null if none has
        /// the id. elements must not be empty, since elements[0] is read.
        /// </summary>
        private static Parameter GetParameterFromNamingUnit(ParameterNamingUnit pvm, params Element[] elements)
        {
            var doc = elements[0].Document;
            var q = new Queue<Element>(elements);
            Parameter param = null;
            while (param is null && q.Count > 0)
                param = q.Dequeue().GetParameterById(pvm.ParameterId);
            return param;
        }
    }
}
