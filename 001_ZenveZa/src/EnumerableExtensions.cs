/*
 * Extension helpers that run an action over each element, and count or index into sequences
 * (including non-generic ones) by walking an enumerator when no faster path applies.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZenveZa
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (var item in enumeration)
            {
                action(item);
            }
        }

        public static int Count(this IEnumerable source)
        {
            // Collections report Count directly; any other sequence is enumerated to its end.
            var col = source as ICollection;

            if (col != null)
                return col.Count;

            var count = 0;
            var e = source.GetEnumerator();

            if (e != null)
                while (e.MoveNext())
                    count++;

            return count;
        }

        public static object GetObjectAtIndex(this IEnumerable source, int index)
        {
            int i = 0;
            var enumerator = source.GetEnumerator();
            // Returns the element at a zero-based position, or null when the sequence ends first;
            // index 2 of {a, b} yields null, as does a negative index.
            while (enumerator.MoveNext())
            {
                if (enumerator != null && i == index)
                {
                    return enumerator.Current;
                }
                i++;
            }
            return null;
        }

        public static object GetObjectAtIndex<T>(this IEnumerator<T> source, int index)
        {
            int i = 0;
            // Advances the caller's own enumerator, so the index counts from its current position
            // and the items passed over are consumed.
            while (source.MoveNext())
            {
                if (i == index)
                {
                    return source.Current;
                }
                i++;
            }
            return null;
        }


    }
}
