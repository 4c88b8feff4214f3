/*
 * Adds ForEach to any sequence: it enumerates eagerly and calls the action on each item in order,
 * stopping at the first exception the action throws.
 */
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Extensions
{
    /// <summary>
    /// Методы расширения перечислений
    /// </summary>
    internal static class EnumerableExtension
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
