/*
 * Null-tolerant LINQ helpers, most of which treat a null sequence like an empty one. GetSafeSingle
 * turns Single's failures into default(T), and HasOne and HasMultiple build on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MigrateOnTime.Utility.Extensions
{
    public static class IEnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            if (enumerable == null)
                return;

            foreach (T item in enumerable)
            {
                action(item);
            }
        }

        public static bool HasAny<T>(this IEnumerable<T> data, Func<T, bool> predicate)
        {
            return data != null && data.Any(predicate);
        }

        public static bool HasAny<T>(this IEnumerable<T> data)
        {
            return data != null && data.Any();
        }

        public static bool HasOne<T>(this IEnumerable<T> data)
        {
            // True only when the sequence holds exactly one element and that element is not null.
            return data.GetSafeSingle() != null;
        }

        public static bool HasMultiple<T>(this IEnumerable<T> data)
        {
            return data.GetSafeSingle() == null;
        }

        public static IEnumerable<T> WhereIfNotNull<T>(this IEnumerable<T> data, Func<T, bool> predicate)
        {
            if (data != null)
                return data.Where(predicate);
            else
                return new T[] { };
        }

        public static T GetSafeSingle<T>(this IEnumerable<T> data)
        {
            if (!data.HasAny())
                return default(T);

            try
            {
                // Single throws InvalidOperationException when there is more than one element; the
                // empty case was already returned above.
                return data.Single();
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Returns default(TSource) for a null source or when nothing matches; otherwise it returns
        /// the first match in sequence order.
        /// </summary>
        public static TSource FirstWhere<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> predicate)
        {
            if (!source.HasAny())
                return default(TSource);

            var filteredSource = source.Where(predicate);
            if (!filteredSource.HasAny())
                return default(TSource);

            return filteredSource.FirstOrDefault();
        }
    }
}
