/*
 * Builds ObservableCollections from sequences and sorts them in place with Move, so bound views
 * see moves, not a reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvraVio.CYROREX.UI.ViewModel
{
    public static class ObservableCollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            // A null source gives an empty collection.
            return new ObservableCollection<T>(source ?? Enumerable.Empty<T>());
        }

        /// <summary>
        /// Sorts the collection in place by the key (stable), moving items so bound lists follow.
        /// </summary>
        public static void Sort<T, TKey>(this ObservableCollection<T> collection, Func<T, TKey> keySelector)
        {
            var sorted = collection.OrderBy(keySelector).ToList();
            for (var i = 0; i < sorted.Count; i++)
            {
                // E.g. sorting [c,a,b]: a moves from 1 to 0, giving [a,c,b], then b moves from 2
                // to 1.
                var oldIndex = collection.IndexOf(sorted[i]);
                if (oldIndex != i)
                {
                    collection.Move(oldIndex, i);
                }
            }
        }
    }
}
