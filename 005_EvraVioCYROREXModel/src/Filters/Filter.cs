/*
 * Supplies the comparison operators a filter may offer for a parameter, chosen by the parameter's
 * storage type.
 */
using System.Collections.Generic;
using EvraVio.CYROREX.Model.Enums;

namespace EvraVio.CYROREX.Model.Filters
{
    public static class Filter
    {
        private static IEnumerable<FilterEvaluator> stringEvaluators = new List<FilterEvaluator>
        {
            FilterEvaluator.Equals, FilterEvaluator.DoesNotEqual,
            FilterEvaluator.Contains, FilterEvaluator.DoesNotContain,
            FilterEvaluator.StartsWith, FilterEvaluator.EndsWith
        };

        private static IEnumerable<FilterEvaluator> doubleEvaluators = new List<FilterEvaluator>
        {
            FilterEvaluator.Equals, FilterEvaluator.DoesNotEqual,
            FilterEvaluator.GreaterThan, FilterEvaluator.LessThan
        };
        private static IEnumerable<FilterEvaluator> intEvaluators = new List<FilterEvaluator>
        {
            FilterEvaluator.Equals, FilterEvaluator.DoesNotEqual
        };


        /// <summary>
        /// Integer parameters get only equality tests, and Double adds greater-than and less-than.
        /// Every other storage type, string included, falls back to the text operators. The chosen
        /// shared list is copied into a new List, so callers can change the result without altering
        /// the static lists.
        /// </summary>
        public static List<FilterEvaluator> GetPossibleEvaluatorsForParameterType(StorageType currentParameterStorageType)
        {
            IEnumerable<FilterEvaluator> tempList;

            switch (currentParameterStorageType)
            {
                case StorageType.Integer:
                    tempList = intEvaluators;
                    break;

                case StorageType.Double:
                    tempList = doubleEvaluators;
                    break;

                default:
                    tempList = stringEvaluators;
                    break;
            }
            
            return new List<FilterEvaluator>(tempList);
        }

    }
}
