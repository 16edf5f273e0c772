/*
 * Adds two extension helpers for lists. The first wraps a List<T> in the
 * ReorderableList.Of<T>.Adaptor type so calls can be chained from the list itself. The second
 * moves one element of any IList to a new index in place and returns the same list instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.ReorderableList.Helpers
{
    public static class ListExtensions
    {
        /// <summary>
        /// Fluent extension method that converts a List of T to the Adapter
        /// </summary>
        /// <typeparam name="T">The type of underlying collection.</typeparam>
        /// <param name="list">The list.</param>
        /// <returns>Adapter of type ReorderableList<T>.</returns>
        public static ReorderableList.Of<T>.Adaptor As<T>(this List<T> list)
        {
            return new ReorderableList.Of<T>.Adaptor(list);
        }


        /// <summary>Move an item within a <see cref="IList"/></summary>
        /// <param name="list">The list.</param>
        /// <param name="from">The index to move the item from.</param>
        /// <param name="to">The index to move the item to.</param>
        /// <returns>The from List.</returns>
        public static TList Move<TList>(this TList list, int from, int to)
        where TList : System.Collections.IList
        {
            // The target index counts positions after the removal: for [A,B,C,D], Move(1,3) takes
            // B, leaves [A,C,D], then inserts at 3 to give [A,C,D,B]. For a List<T>, valid values
            // run from 0 to Count-1 for both indices.
            var item = list[from];
            list.RemoveAt(from);
            list.Insert(to, item);
            return list;
        }
    }
}
