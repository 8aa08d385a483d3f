/*
 * Slices a list into consecutive sublists of at most sliceSize items, and finds the keys that more
 * than one item shares.
 */
using System.Collections.Generic;
using System.Linq;

namespace taltaTro.Hurricane.Extensions
{
    public static class BasicIennumerableExtensions
    {
        public static List<List<T>> Split<T>(this List<T> items,
            int sliceSize = 254)
        {
            var list = new List<List<T>>();

            for (var i = 0; i < items.Count; i += sliceSize)
            {
                // The last slice takes the remainder: 10 items with size 4 give slices of 4, 4 and
                // 2.
                list.Add(items.GetRange(i, System.Math.Min(sliceSize, items.Count - i)));
            }

            return list;
        }

        public static IEnumerable<U> FindDuplicates<T, U>(this List<T> list, System.Func<T, U> keySelector)
        {
            return list.GroupBy(keySelector)
                       .Where(group => group.Count() > 1)
                       .Select(group => group.Key)
                       .ToList();
        }
    }
}
