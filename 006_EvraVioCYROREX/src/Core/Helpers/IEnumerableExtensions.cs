/*
 * LINQ-style helpers. MinBy walks a sequence once and returns the element with the smallest
 * projected key. ToHashSet builds a HashSet from a sequence, either from its elements directly or
 * from a projection of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraVio.CYROREX.Core.Helpers
{
    public static class IEnumerableExtensions
    {
        //https://stackoverflow.com/a/31865315
        public static tSource MinBy<tSource, tKey>(this IEnumerable<tSource> source, Func<tSource, tKey> selector)
        {
            // Delegates to the comparer overload, using the key type's default ordering.
            return MinBy(source, selector, Comparer<tKey>.Default);
        }

        //https://stackoverflow.com/a/31865315
        public static tSource MinBy<tSource, tKey>(this IEnumerable<tSource> source, Func<tSource, tKey> selector, IComparer<tKey> comparer)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (selector == null) throw new ArgumentNullException(nameof(selector));
            if (comparer == null) throw new ArgumentNullException(nameof(comparer));
            using (var sourceIterator = source.GetEnumerator())
            {
                // An empty sequence has no minimum, so the method throws here instead of returning
                // a default value.
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence was empty");
                }
                var min = sourceIterator.Current;
                var minKey = selector(min);
                while (sourceIterator.MoveNext())
                {
                    var candidate = sourceIterator.Current;
                    var candidateProjected = selector(candidate);
                    // Strict less-than keeps the earliest of tied minima; for keys 3, 1, 1 the
                    // second element is returned, not the third.
                    if (comparer.Compare(candidateProjected, minKey) < 0)
                    {
                        min = candidate;
                        minKey = candidateProjected;
                    }
                }
                return min;
            }
        }

        //https://stackoverflow.com/a/9543483
        public static HashSet<TElement> ToHashSet<TSource, TElement>(
            this IEnumerable<TSource> source,
            Func<TSource, TElement> elementSelector,
            IEqualityComparer<TElement> comparer)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (elementSelector == null)
            {
                throw new ArgumentNullException(nameof(elementSelector));
            }

            // When comparer is null, the HashSet uses the default equality comparer for TElement,
            // and duplicate projections collapse to a single entry.
            return new HashSet<TElement>(source.Select(elementSelector), comparer);
        }
        //https://stackoverflow.com/a/9543483
        public static HashSet<TSource> ToHashSet<TSource>(
            this IEnumerable<TSource> source)
        {
            // Uses an identity selector and a null comparer, so elements are deduplicated by their
            // default equality.
            return source.ToHashSet(item => item, null);
        }
    }
}
