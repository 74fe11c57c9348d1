using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Model.Settings.NamingScheme
{
    public static class NamingSchemeUtil
    {
        /// <summary>
        /// Characters a view or sheet name may not hold; parameter values put into a name have
        /// each of them replaced.
        /// </summary>
        public static readonly char[] ProhibitedViewAndSheetNameCharacters =
        {
            '\\', ':', '{', '}', '[', ']', '|', ';', '<', '>', '?', '`', '~'
        };

        /// <summary>
        /// A scheme for the task object's category holding one parameter unit per default
        /// parameter of that object (e.g. room name and number for rooms), without separators.
        /// Objects without default parameters give an empty scheme.
        /// </summary>
        public static NamingScheme CreateDefaultNamingSchemeSetting(TaskObject taskObject)
        {
            NamingScheme scheme = new NamingScheme(taskObject.TaskObjectToRevitCategoryId());

            (IList<int> parameterIds, IList<string> parameterNames) = taskObject.GetDefaultParametersForNewNamingScheme();
            List<INamingUnit> units = new List<INamingUnit>();
            for (int i = 0; i < parameterIds.Count && i < parameterNames.Count; i++)
            {
                // Unmapped objects come back as id -1 with no name: no parameter to read.
                if (parameterIds[i] == -1 || parameterNames[i] == null)
                {
                    continue;
                }

                units.Add(new ParameterNamingUnit(parameterIds[i], parameterNames[i]));
            }

            scheme.UpdateNamingScheme(units);
            return scheme;
        }
    }
}
