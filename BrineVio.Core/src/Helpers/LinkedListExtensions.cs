/*
 * Adds a sequence of items to either end of a linked list, keeping the items in the sequence's
 * order.
 */
using System.Collections.Generic;

namespace BrineVio.Core.Helpers
{
    public static class LinkedListExtensions
    {
        public static void AppendRange<T>(this LinkedList<T> source, IEnumerable<T> items)
        {
            foreach (var item in items)
                source.AddLast(item);
        }

        /// <summary>
        /// Every item is inserted before the node that was first on entry, so adding a, b in front
        /// of x gives a, b, x. On an empty list the items go through AddLast in order.
        /// </summary>
        public static void PrependRange<T>(this LinkedList<T> source, IEnumerable<T> items)
        {
            var insertPoint = source.First;

            foreach (var item in items)
            {
                if (insertPoint is null)
                    source.AddLast(item);
                else
                    source.AddBefore(insertPoint, item);
            }
        }
    }
}
