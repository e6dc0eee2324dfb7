/*
 * Helpers for string-keyed object dictionaries: one copies entries from one dictionary into
 * another, the other runs an action on each entry.
 */
using System;
using System.Collections.Generic;

namespace MigrateOnTime.Utility.Extensions
{
    public static class IDictionaryExtensions
    {
        public static void Append(this IDictionary<string, object> dictionary, IDictionary<string, object> collection)
        {
            foreach (var item in collection)
            {
                // Uses Add, so with a Dictionary target a key that is already present throws and
                // leaves the copy part done.
                dictionary.Add(item);
            }
        }

        public static void ForEach(this IDictionary<string, object> dictionary, Action<KeyValuePair<string, object>> action)
        {
            // A null dictionary runs the action zero times.
            if (dictionary == null)
                return;

            foreach (var item in dictionary)
            {
                action(item);
            }
        }
    }
}
